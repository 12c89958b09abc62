/*
 * Holds a user id and Windows account name, maps reader rows with the id in column 0 and the name
 * in column 1, and treats users with the same Id as equal.
 */
using System.Collections.Generic;
using System.Data.Common;

namespace RestAPI.Models
{
    public class User
    {
        public int Id { get; set; }
        public string WindowsUser { get; set; }

        public User()
        {
        }

        public User(int id, string windowsUser)
        {
            Id = id;
            WindowsUser = windowsUser;
        }

        public static List<User> ListMapping(DbDataReader dataReader)
        {
            var result = new List<User>();
            while (dataReader.Read())
            {
                result.Add(new User(dataReader.GetInt32(0), dataReader.GetString(1)));
            }
            return result;
        }

        public override bool Equals(object obj)
        {
            return obj is User && (obj as User)?.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id;
        }

        public override string ToString()
        {
            // Returns the account name alone, so a user with a null name prints as empty text in
            // an interpolated string.
            return WindowsUser;
        }
    }
}
