/*
 * Holds one id and description row, maps reader rows with an int in column 0 and a string in
 * column 1 into a list, and bases identity on Id alone.
 */
using System.Collections.Generic;
using System.Data.Common;

namespace RestAPI.Models
{
    public class JobType
    {
        public JobType()
        {
        }

        public JobType(int id, string description)
        {
            Id = id;
            Description = description;
        }

        public int Id { get; set; }
        public string Description { get; set; }

        public static List<JobType> ListMapping(DbDataReader dataReader)
        {
            var result = new List<JobType>();
            while (dataReader.Read())
            {
                result.Add(new JobType(dataReader.GetInt32(0), dataReader.GetString(1)));
            }
            return result;
        }

        public override bool Equals(object obj)
        {
            // Only Id is compared, so JobType(1, "a") equals JobType(1, "b"); GetHashCode returns
            // that Id to stay consistent.
            return obj is JobType && (obj as JobType)?.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id;
        }

        public override string ToString()
        {
            return Description;
        }
    }
}
