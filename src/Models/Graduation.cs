/*
 * Holds one graduation id and builds instances from reader rows, one per row. Two instances with
 * the same id are equal and hash alike, so lookups and Contains match by id.
 */
using System.Collections.Generic;
using System.Data.Common;

namespace RestAPI.Models
{
    public class Graduation
    {
        public Graduation()
        {
        }

        public Graduation(int id)
        {
            Id = id;
        }

        public int Id { get; set; }

        /// <summary>
        /// Expects column 0 to be the graduation id.
        /// </summary>
        public static List<Graduation> ListMapping(DbDataReader dataReader)
        {
            var result = new List<Graduation>();
            // Moves the reader forward until it returns false, so an empty result gives an empty
            // list.
            while (dataReader.Read())
            {
                result.Add(new Graduation(dataReader.GetInt32(0)));
            }
            return result;
        }

        /// <summary>
        /// Identity is the Id alone.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is Graduation && (obj as Graduation)?.Id == Id;
        }

        public override int GetHashCode()
        {
            // Equal ids give equal hashes, as Equals requires, e.g. Id 2 hashes to 2.
            return Id;
        }
    }
}
