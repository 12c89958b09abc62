/*
 * Turns rows of two integer ids, a job offer id then a slogan id, into pairs of objects looked up
 * in the shared DataManager.Instance collections, and gives those pairs value equality over both
 * members. ListMapping reads the rows and hands each one to Mapping, so those collections must be
 * filled before a reader is mapped.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using RestAPI.Database;

namespace RestAPI.Models
{
    public class JobOfferSlogan
    {
        public JobOfferSlogan(JobOffer jobOffer, Slogan slogan)
        {
            JobOffer = jobOffer;
            Slogan = slogan;
        }

        public JobOffer JobOffer { get; set; }
        public Slogan Slogan { get; set; }

        /// <summary>
        /// Calls Read itself until it returns false, so the reader must still be before its first
        /// row; an empty result set gives an empty list.
        /// </summary>
        public static List<JobOfferSlogan> ListMapping(DbDataReader dataReader)
        {
            var result = new List<JobOfferSlogan>();
            while (dataReader.Read())
            {
                result.Add(Mapping(dataReader.GetInt32(0), dataReader.GetInt32(1)));
            }
            return result;
        }

        private static JobOfferSlogan Mapping(int jobOfferId, int sloganId)
        {
            var jobOffer = DataManager.Instance.JobOffers.FirstOrDefault(offer => offer.Id == jobOfferId);
            // An unknown job offer id does not fail the row: it becomes a bare JobOffer that
            // carries only that id.
            if (jobOffer == null)
            {
                jobOffer = new JobOffer {Id = jobOfferId};
            }
            // Unlike the job offer, a slogan id with no match makes First throw
            // InvalidOperationException, which stops the whole list.
            var slogan = DataManager.Instance.Slogans.First(s => s.Id == sloganId);
            return new JobOfferSlogan(jobOffer, slogan);
        }

        #region Equals

        protected bool Equals(JobOfferSlogan other)
        {
            return Equals(JobOffer, other.JobOffer) && Equals(Slogan, other.Slogan);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((JobOfferSlogan) obj);
        }

        public override int GetHashCode()
        {
            return ((JobOffer != null ? JobOffer.GetHashCode() : 0)*397) ^ (Slogan != null ? Slogan.GetHashCode() : 0);
        }

        public static bool operator ==(JobOfferSlogan left, JobOfferSlogan right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(JobOfferSlogan left, JobOfferSlogan right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            return $"{nameof(JobOffer)}: {JobOffer}, {nameof(Slogan)}: {Slogan}";
        }

        #endregion
    }
}
