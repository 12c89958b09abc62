/*
 * Reads the program's tables over one MySQL connection and keeps them as replaceable lists on a
 * single shared instance. Read runs one command, optionally binding an offer id to @Id, and hands
 * its open reader to a model's mapping, which turns the rows into a list. Each offer gets three
 * child lists: two come from one query per offer, and the slogans come from filtering link rows
 * that are read once.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Runtime.CompilerServices;
using MySql.Data.MySqlClient;
using RestAPI.Models;

namespace RestAPI.Database
{
    /// <summary>
    /// Caches every table that the routes read. GetData reloads all lists, one call at a time; the
    /// models' mappings look up the lists loaded before them through Instance. The job offers are
    /// handed out once their lists are filled, so JobOfferSlogan still sees the previous ones.
    /// </summary>
    public class DataManager
    {
        public static DataManager Instance { get; } = new DataManager();

        public List<JobType> JobTypes { get; private set; } = new List<JobType>();
        public List<Status> Statuses { get; private set; } = new List<Status>();
        public List<User> Users { get; private set; } = new List<User>();
        public List<Slogan> Slogans { get; private set; } = new List<Slogan>();
        public List<JobOffer> JobOffers { get; private set; } = new List<JobOffer>();
        public List<UserJobOffer> UserJobOffers { get; private set; } = new List<UserJobOffer>();

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void GetData()
        {
            using (MySqlConnection connection = DBZugriff.Instance.GetMySqlConnection())
            {
                connection.Open();
                // One snapshot for all reads, so no link names a row that was added after its table was read.
                connection.BeginTransaction();
                // Job types must come first, because JobOffer.ListMapping searches this list for
                // each offer's type and throws when none matches.
                JobTypes = Read(connection, "SELECT Id, Bezeichnung FROM Stellenart", JobType.ListMapping);
                Statuses = Read(connection, "SELECT Id, Bezeichnung FROM Status", Status.ListMapping);
                Users = Read(connection, "SELECT Id, Winuser FROM Benutzer", User.ListMapping);
                Slogans = Read(connection, "SELECT Id, Wort FROM Schluesselwort", Slogan.ListMapping);
                List<JobOffer> jobOffers = Read(connection,
                    "SELECT Id, Firma_Id, Stellenart_Id, Einstelldatum, PDF_Id, Deaktiviert FROM Stellenangebot",
                    JobOffer.ListMapping);

                // All link rows are read in one query and filtered per offer below, instead of
                // running one slogan query per offer.
                List<JobOfferSlogan> jobOfferSlogans = Read(connection,
                    "SELECT Stellenangebot_Id, Schluesselwort_Id FROM Stellenangebot_Schluesselwort",
                    JobOfferSlogan.ListMapping);
                // Each offer costs two more queries, so 50 offers mean 100 extra round trips on
                // this connection.
                foreach (JobOffer jobOffer in jobOffers)
                {
                    // With no matching rows the mapping returns an empty list, not null.
                    jobOffer.Graduations = Read(connection,
                        "SELECT Abschluss_Id FROM Stellenangebot_Abschluss WHERE Stellenangebot_Id = @Id",
                        Graduation.ListMapping, jobOffer.Id);
                    jobOffer.FieldsOfActivities = Read(connection,
                        "SELECT Taetigkeitsfeld_Id FROM Stellenangebot_Taetigkeitsfeld WHERE Stellenangebot_Id = @Id",
                        FieldOfActivity.ListMapping, jobOffer.Id);
                    // Keeps the link rows whose offer id equals this offer's and takes their
                    // slogans, so an offer without links gets an empty list.
                    jobOffer.Slogans = jobOfferSlogans.Where(link => link.JobOffer.Id == jobOffer.Id)
                        .Select(link => link.Slogan).ToList();
                }
                JobOffers = jobOffers;

                UserJobOffers = Read(connection,
                    "SELECT Benutzer_Id, Stellenangobt_Id, Status_Id FROM Benutzer_Stellenangebot",
                    UserJobOffer.ListMapping);
            }
        }

        /// <summary>
        /// The mapping must finish with the reader before the reader is disposed, so it returns a
        /// built List and not a lazy sequence.
        /// </summary>
        private static List<T> Read<T>(MySqlConnection connection, string commandText,
            Func<DbDataReader, List<T>> listMapping, int? jobOfferId = null)
        {
            MySqlCommand command = new MySqlCommand(commandText, connection);
            // Only the per-offer queries pass an id, and the name Id binds to @Id in their text. A
            // null id adds no parameter.
            if (jobOfferId != null)
                command.Parameters.AddWithValue("Id", jobOfferId);
            // Disposing the reader frees the connection for the next command, since MySQL allows
            // only one open reader per connection.
            using (MySqlDataReader reader = command.ExecuteReader())
            {
                return listMapping(reader);
            }
        }
    }
}
