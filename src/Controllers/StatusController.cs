/*
 * Exposes the list of status values and each user's status per job offer. Reads come from lists
 * held by DataManager.Instance, while writes go straight to the MySQL tables Benutzer and
 * Benutzer_Stellenangebot, and each successful write is followed by
 * DataManager.Instance.GetData(). Users are identified by their WindowsUser name, which the SQL
 * turns into a Benutzer Id through a subquery. Writes that fail or change nothing are answered
 * with 304 instead of an error code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using RestAPI.Database;
using RestAPI.Models;
using Newtonsoft.Json;
using MySql.Data.MySqlClient;

namespace RestAPI.Controllers
{
    [Produces("application/json")]
    [Route("api/Status")]
    public class StatusController : Controller
    {
        // GET: api/Status LIEFERT ALLE MÖGLICHEN STATI
        [HttpGet]
        public IActionResult Get()
        {
            List<Status> collectionOfAllStatus = DataManager.Instance.Statuses;

            // An empty status list is answered with 204 rather than with an empty JSON array.
            if (collectionOfAllStatus.Count != 0)
            {
                string data = JsonConvert.SerializeObject(collectionOfAllStatus);
                return StatusCode(StatusCodes.Status200OK, data);//Status collection as json string
            }
            else
            {
                return StatusCode(StatusCodes.Status204NoContent);
            }
        }

        // GET api/status/5 Liefert NO_CONTENT wenn es keinen Status gibt
        [HttpGet("{id}")]
        public IActionResult Get(int id)
        {
            // The id is matched against Status.Id in the cached list, so no database query is
            // made.
            Status status = DataManager.Instance.Statuses.FirstOrDefault(e => e.Id == id);

            if (status == null)
            {
                return StatusCode(StatusCodes.Status204NoContent);
            }

            string data = JsonConvert.SerializeObject(status);

            return StatusCode(StatusCodes.Status200OK, data);
        }


        // GET api/status/username/joboffer/
        [HttpGet("{username}/{jobOfferId}")]
        public IActionResult GetUserStatus(string username, int jobOfferId)
        {
            // Both the job offer Id and the WindowsUser must match, and only the Status of the
            // first match is serialized, not the whole UserJobOffer.
            UserJobOffer userJobOffer = DataManager.Instance.UserJobOffers.FirstOrDefault(offer => offer.JobOffer.Id == jobOfferId && offer.User.WindowsUser == username);

            if (userJobOffer != null)
            {
                return StatusCode(StatusCodes.Status200OK, JsonConvert.SerializeObject(userJobOffer.Status));
            }
            return StatusCode(StatusCodes.Status204NoContent);
        }

        //Delete UserStatus
        [HttpDelete("{username}/{jobOfferId}")]
        public IActionResult DeleteUserStatus(string username, int jobOfferId)
        { 
            using (MySqlConnection connection = new MySqlConnection(DBZugriff.Instance.ConnectionString))
            {
                connection.Open();
                // The subquery turns the user name into a Benutzer Id, so a name without a
                // Benutzer row matches nothing and the delete affects zero rows.
                MySqlCommand cmd = new MySqlCommand
                {
                    CommandText = "DELETE FROM Benutzer_Stellenangebot WHERE Benutzer_Id = (SELECT Id FROM Benutzer WHERE Winuser = @Winuser) AND Stellenangobt_Id = @Stellenangobt_Id"
                };
                cmd.Parameters.AddWithValue("Winuser", username);
                cmd.Parameters.AddWithValue("Stellenangobt_Id", jobOfferId);
                cmd.Connection = connection;
                // Waiting on the task's Result keeps the action synchronous; zero deleted rows
                // leads to 304.
                int result = cmd.ExecuteNonQueryAsync().Result;
                if (result != 0)
                {
                    DataManager.Instance.GetData();
                    return StatusCode(StatusCodes.Status200OK);
                }
                else
                {
                    return StatusCode(StatusCodes.Status304NotModified);
                }
            }
        }

        //Speichert User Status, setzt Status wenn user noch keinen besitzt sonst ändert in den angegebenen Status
        [HttpPost("{username}/{jobOfferId}/{statusId}")]
        public IActionResult SetUserStatus(string username, int jobOfferId, int statusId)
        {


            using (MySqlConnection connection = new MySqlConnection(DBZugriff.Instance.ConnectionString))
            {
                connection.Open();

                var cmd = connection.CreateCommand();
                // One transaction covers the optional user insert and the following link insert or
                // update, so if the second statement fails, a Benutzer row added here is rolled
                // back as well.
                var transaction = connection.BeginTransaction();

                cmd.Connection = connection;
                cmd.Transaction = transaction;

                try
                {
                    // Whether the user exists is decided from the cached Users list, not from the
                    // database.
                    User user = DataManager.Instance.Users.FirstOrDefault(e => e.WindowsUser == username);
                    if (user == null)
                    {
                        /* Let Add User if not exist */
                        cmd.CommandText = "INSERT INTO Benutzer(Winuser) VALUES (@Winuser)";
                        cmd.Parameters.AddWithValue("Winuser", username);
                        cmd.ExecuteNonQuery();
                    }

                    // The same command object is reused for the next statement, so the Winuser
                    // parameter added above is cleared before it is added again.
                    cmd.Parameters.Clear();


                    // Insert or update is chosen from the cached UserJobOffers: a user with no row
                    // for job offer 7 gets a new row with the given status, while an existing row
                    // only has its Status_Id changed. The insert's subquery can see a Benutzer row
                    // inserted earlier in this same transaction.
                    if (DataManager.Instance.UserJobOffers.FirstOrDefault(userjoboffer => userjoboffer.JobOffer.Id == jobOfferId && userjoboffer.User.WindowsUser == username) == null)
                    {
                        cmd.CommandText = "INSERT INTO Benutzer_Stellenangebot(Benutzer_Id,Stellenangobt_Id,Status_Id) VALUES((SELECT Id FROM Benutzer WHERE Winuser = @Winuser),@Stellenangobt_Id,@Status_Id)";
                        cmd.Parameters.AddWithValue("Winuser", username);
                        cmd.Parameters.AddWithValue("Stellenangobt_Id", jobOfferId);
                        cmd.Parameters.AddWithValue("Status_ID", statusId);

                        cmd.ExecuteNonQuery();

                    }
                    else
                    {
                        cmd.CommandText = "UPDATE Benutzer_Stellenangebot SET Status_Id = @Status_Id WHERE Benutzer_Id =(SELECT Id FROM Benutzer WHERE Winuser = @Winuser) AND Stellenangobt_Id = @Stellenangobt_Id";
                        cmd.Parameters.AddWithValue("Winuser", username);
                        cmd.Parameters.AddWithValue("Stellenangobt_Id", jobOfferId);
                        cmd.Parameters.AddWithValue("Status_ID", statusId);

                        cmd.ExecuteNonQuery();
                    }

                    // GetData is reached only after the commit, so it never runs when any
                    // statement throws.
                    transaction.Commit();

                    DataManager.Instance.GetData();
                    return StatusCode(StatusCodes.Status200OK);
                }
                catch (Exception)
                {
                    // Errors from the rollback itself are swallowed so the catch block always ends
                    // with 304.
                    try
                    {
                        transaction.Rollback();
                    }
                    catch (Exception)
                    { }

                    return StatusCode(StatusCodes.Status304NotModified);
                }
            }
        }
    }
}
