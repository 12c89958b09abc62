/*
 * Holds a status id and description, builds a list from reader rows with an int in column 0 and a
 * string in column 1, and compares statuses by Id only.
 */
using System.Collections.Generic;
using System.Data.Common;

namespace RestAPI.Models
{
    public class Status
    {
        public int Id { get; set; }
        public string Description { get; set; }

        public Status()
        {
        }

        public Status(int id, string description)
        {
            Id = id;
            Description = description;
        }

        public static List<Status> ListMapping(DbDataReader dataReader)
        {
            var result = new List<Status>();
            while (dataReader.Read())
            {
                result.Add(new Status(dataReader.GetInt32(0), dataReader.GetString(1)));
            }
            return result;
        }

        public override bool Equals(object obj)
        {
            // A null or non-Status argument gives false; two statuses with the same Id but
            // different descriptions are equal, and GetHashCode returns that Id.
            return obj != null && obj is Status && (obj as Status).Id == Id;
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
