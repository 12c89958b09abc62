/*
 * Holds one field-of-activity id. ListMapping turns each row of a reader into one instance.
 * Equality and hashing both use that id, so equal instances collapse in sets and dictionaries.
 */
using System.Collections.Generic;
using System.Data.Common;

namespace RestAPI.Models
{
    public class FieldOfActivity
    {
        public FieldOfActivity()
        {
        }

        public FieldOfActivity(int id)
        {
            Id = id;
        }

        public int Id { get; set; }

        /// <summary>
        /// Expects column 0 to be the field of activity id.
        /// </summary>
        public static List<FieldOfActivity> ListMapping(DbDataReader dataReader)
        {
            var result = new List<FieldOfActivity>();
            while (dataReader.Read())
            {
                result.Add(new FieldOfActivity(dataReader.GetInt32(0)));
            }
            return result;
        }

        /// <summary>
        /// Identity is the Id alone.
        /// </summary>
        public override bool Equals(object obj)
        {
            // The type check makes null and objects of other types compare unequal.
            return obj is FieldOfActivity && (obj as FieldOfActivity)?.Id == Id;
        }

        public override int GetHashCode()
        {
            // Using the id as the hash keeps equal instances together, e.g. two objects with Id 3
            // both hash to 3.
            return Id;
        }
    }
}
