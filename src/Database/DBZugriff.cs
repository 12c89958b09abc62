/*
 * Hands out a fresh, unopened MySQL connection built from one shared connection string on every
 * call.
 */
using MySql.Data.MySqlClient;

namespace RestAPI.Database
{
    public class DBZugriff
    {
        public static DBZugriff Instance { get; } = new DBZugriff();

        public string ConnectionString { get; set; }

        public MySqlConnection GetMySqlConnection()
        {
            return new MySqlConnection(ConnectionString);
        }
    }
}
