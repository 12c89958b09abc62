/*
 * Turns rows of three integer ids (user, job offer and status) into objects resolved from the
 * DataManager.Instance collections, so each part of a result is an instance from those
 * collections. ListMapping reads the rows and Mapping does the lookups, which need all three
 * collections loaded first; equality then compares those parts by reference.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using RestAPI.Database;

namespace RestAPI.Models
{
    public class UserJobOffer
    {
        public User User { get; set; }
        public JobOffer JobOffer { get; set; }
        public Status Status { get; set; }

        public UserJobOffer()
        {
        }

        public UserJobOffer(User user, JobOffer jobOffer, Status status)
        {
            User = user;
            JobOffer = jobOffer;
            Status = status;
        }

        public static List<UserJobOffer> ListMapping(DbDataReader dataReader)
        {
            var result = new List<UserJobOffer>();
            while (dataReader.Read())
            {
                result.Add(Mapping(dataReader.GetInt32(0), dataReader.GetInt32(1), dataReader.GetInt32(2)));
            }
            return result;
        }

        /// <summary>
        /// Each lookup uses First, so an id missing from its collection throws
        /// InvalidOperationException and stops mapping the rest of the reader.
        /// </summary>
        private static UserJobOffer Mapping(int userId, int jobOfferId, int statusId)
        {
            var user = DataManager.Instance.Users.First(u => u.Id == userId);
            var jobOffer = DataManager.Instance.JobOffers.First(offer => offer.Id == jobOfferId);
            var status = DataManager.Instance.Statuses.First(s => s.Id == statusId);

            return new UserJobOffer(user, jobOffer, status);
        }

        public override bool Equals(object obj)
        {
            var userJobOffer = obj as UserJobOffer;
            // Reference comparison holds because Mapping hands out the collection instances; a
            // copy with the same ids but new objects is not equal.
            return userJobOffer != null &&
                   ReferenceEquals(userJobOffer.JobOffer, JobOffer) &&
                   ReferenceEquals(userJobOffer.Status, Status) &&
                   ReferenceEquals(userJobOffer.User, User);
        }

        public override int GetHashCode()
        {
            // unchecked lets the 397 multiplications wrap on overflow instead of throwing in a
            // checked build.
            unchecked
            {
                var result = User != null ? User.GetHashCode() : 0;
                result = (result*397) ^ (JobOffer != null ? JobOffer.GetHashCode() : 0);
                result = (result*397) ^ (Status != null ? Status.GetHashCode() : 0);
                return result;
            }
        }

        public override string ToString()
        {
            return $"{nameof(User)}: {User}, {nameof(JobOffer)}: {JobOffer}, {nameof(Status)}: {Status}";
        }
    }
}
