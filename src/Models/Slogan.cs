/*
 * Maps id and word rows from a reader into Slogan objects and defines equality by the word text,
 * ignoring the id.
 */
using System.Collections.Generic;
using System.Data.Common;

namespace RestAPI.Models
{
    public class Slogan
    {
        public Slogan()
        {
        }

        public Slogan(int id, string word)
        {
            Id = id;
            Word = word;
        }

        public int Id { get; set; }
        public string Word { get; set; }

        public static List<Slogan> ListMapping(DbDataReader dataReader)
        {
            var result = new List<Slogan>();
            while (dataReader.Read())
            {
                result.Add(new Slogan(dataReader.GetInt32(0), dataReader.GetString(1)));
            }
            return result;
        }

        #region Equals

        /// <summary>
        /// Slogan(1, "x") and Slogan(2, "x") are equal, and two null words are equal too.
        /// </summary>
        protected bool Equals(Slogan other)
        {
            return string.Equals(Word, other.Word);
        }

        public override bool Equals(object obj)
        {
            return obj is Slogan && Equals((Slogan) obj);
        }

        public override int GetHashCode()
        {
            // Hashes Word alone to match Equals; a null word hashes to 0.
            return Word != null ? Word.GetHashCode() : 0;
        }

        public static bool operator ==(Slogan left, Slogan right)
        {
            // The static object.Equals gives true for two nulls and false when only one side is
            // null, before it calls the override, so these operators do not throw on null.
            return Equals(left, right);
        }

        public static bool operator !=(Slogan left, Slogan right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            return $"{nameof(Id)}: {Id}, {nameof(Word)}: {Word}";
        }

        #endregion
    }
}
