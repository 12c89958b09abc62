/*
 * Describes one job offer and builds offers from rows of the job offer table. The mapping reads
 * columns by position, attaches the matching job type from DataManager's cached list, and gives
 * company and PDF only their ids. It leaves the three child lists unset, and DataManager fills
 * them afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using RestAPI.Database;

namespace RestAPI.Models
{
    public class JobOffer
    {
        public int Id { get; set; }
        public Company Company { get; set; }
        public JobType JobType { get; set; }
        public DateTime DateOfEmployment { get; set; }
        public JobOfferPdf Pdf { get; set; }
        /// <summary>
        /// Null while the offer is active. The tests show it set to the day of deactivation.
        /// </summary>
        public DateTime? Disabled { get; set; }
        public List<Graduation> Graduations { get; set; }
        public List<FieldOfActivity> FieldsOfActivities { get; set; }
        public List<Slogan> Slogans { get; set; }

        /// <summary>
        /// Expects the columns Id, Firma_Id, Stellenart_Id, Einstelldatum, PDF_Id and Deaktiviert in
        /// that order. The job type is taken from the cached list; company and PDF hold their ids.
        /// </summary>
        public static List<JobOffer> ListMapping(DbDataReader dataReader)
        {
            var result = new List<JobOffer>();
            while (dataReader.Read())
            {
                // Read once into a local, so the search below compares every cached type against
                // this row's value. First throws InvalidOperationException when no cached type has
                // this id.
                int jobTypeId = dataReader.GetInt32(2);
                // A NULL in column 5 becomes a null Disabled, because GetDateTime would throw on
                // it.
                result.Add(new JobOffer
                {
                    Id = dataReader.GetInt32(0),
                    Company = new Company {Id = dataReader.GetInt32(1)},
                    JobType = DataManager.Instance.JobTypes.First(type => type.Id == jobTypeId),
                    DateOfEmployment = dataReader.GetDateTime(3),
                    Pdf = new JobOfferPdf {Id = dataReader.GetInt32(4)},
                    Disabled = dataReader.IsDBNull(5) ? (DateTime?) null : dataReader.GetDateTime(5)
                });
            }
            return result;
        }
    }
}
