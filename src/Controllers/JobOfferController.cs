/*
 * Serves job offers over HTTP: reads come from the in-memory lists of DataManager.Instance, while
 * writes go straight to MySQL and are followed by DataManager.Instance.GetData() so later reads
 * see the change. Creating an offer writes a PDF row, then the offer row that points at it, then
 * link rows for graduations, fields of activity and keywords keyed by the new offer id. Updating
 * diffs the submitted offer against the cached one and only inserts or deletes the links that
 * differ. Deactivation and reactivation set or clear a date column instead of removing the row.
 * Each step opens its own connection, and when a step's row count is off the request ends with 304
 * while rows written by earlier steps stay in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using RestAPI.Database;
using RestAPI.Models;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;

namespace RestAPI.Controllers
{
    [Produces("application/json")]
    [Route("api/JobOffer")]
    public class JobOfferController : Controller
    {
        /// <summary>
        /// Returns only offers whose Disabled value is null, so offers stamped by Delete are
        /// hidden; when nothing remains the answer is 204 with no body rather than an empty JSON
        /// array.
        /// </summary>
        [HttpGet]
        public IActionResult Get()
        {
            List<JobOffer> jobOffers =
                DataManager.Instance.JobOffers.Where(jobOffer => jobOffer.Disabled == null).ToList();
            if (jobOffers.Count > 0)
                return StatusCode(StatusCodes.Status200OK, JsonConvert.SerializeObject(jobOffers));
            return StatusCode(StatusCodes.Status204NoContent);
        }

        /// <summary>
        /// Returns every cached offer, deactivated ones included, so offers hidden from Get can
        /// still be found and passed to Activate.
        /// </summary>
        [HttpGet("Teacher")]
        public IActionResult TeacherGet()
        {
            List<JobOffer> jobOffers = DataManager.Instance.JobOffers;

            if (jobOffers.Count > 0)
                return StatusCode(StatusCodes.Status200OK, JsonConvert.SerializeObject(jobOffers));
            return StatusCode(StatusCodes.Status204NoContent);
        }

        [HttpPost]
        public IActionResult Post([FromBody] JobOffer value)
        {
            // The PDF row has to be written first because the offer row stores its generated id in
            // PDF_Id.
            using (MySqlConnection connection = new MySqlConnection(DBZugriff.Instance.ConnectionString))
            {
                connection.Open();
                MySqlCommand sqlCommandPdf = new MySqlCommand
                {
                    CommandText = "INSERT INTO PDF(Datei) VALUES(@Datei)"
                };
                sqlCommandPdf.Parameters.AddWithValue("Datei", value.Pdf.File);
                sqlCommandPdf.Connection = connection;

                // Any count other than exactly one inserted row stops with 304 before the offer
                // row is written.
                if (sqlCommandPdf.ExecuteNonQuery() != 1)
                    return StatusCode(StatusCodes.Status304NotModified);
                // LastInsertedId is the auto-increment key of this insert; keeping it on value.Pdf
                // lets the next command reference it.
                value.Pdf.Id = (int) sqlCommandPdf.LastInsertedId;
            }

            using (MySqlConnection connection = new MySqlConnection(DBZugriff.Instance.ConnectionString))
            {
                connection.Open();
                // Deaktiviert is written as NULL, so a new offer counts as active and appears in
                // Get.
                MySqlCommand sqlCommand = new MySqlCommand
                {
                    CommandText =
                        "INSERT INTO Stellenangebot(Firma_Id,Stellenart_Id,Einstelldatum,PDF_Id,Deaktiviert) VALUES(@Firma_Id,@Stellenart_Id,@Einstelldatum,@PDF_Id,NULL)"
                };
                sqlCommand.Parameters.AddWithValue("Firma_Id", value.Company.Id);
                sqlCommand.Parameters.AddWithValue("Stellenart_Id", value.JobType.Id);
                sqlCommand.Parameters.AddWithValue("Einstelldatum", value.DateOfEmployment);
                sqlCommand.Parameters.AddWithValue("PDF_Id", value.Pdf.Id);
                sqlCommand.Connection = connection;

                if (sqlCommand.ExecuteNonQuery() != 1)
                    return StatusCode(StatusCodes.Status304NotModified);
                // The new offer id becomes Stellenangebot_Id for every link row inserted below.
                value.Id = (int) sqlCommand.LastInsertedId;

                // The cache is reloaded once the offer row exists and again after all link rows
                // are added, just before returning 201.
                DataManager.Instance.GetData();
            }
            // Graduations, FieldsOfActivities and Slogans are dereferenced without null checks, so
            // the request body must supply these lists, even if empty.
            if (value.Graduations.Any())
            {
                using (MySqlConnection connection = new MySqlConnection(DBZugriff.Instance.ConnectionString))
                {
                    connection.Open();
                    MySqlCommand sqlCommand = new MySqlCommand();
                    // Builds one multi-row insert that appends "(@Stellenangebot_Id,<id>)," per
                    // graduation; ids 3 and 5 give
                    // "...VALUES(@Stellenangebot_Id,3),(@Stellenangebot_Id,5)," and the next line
                    // cuts the trailing comma. Every row shares the one offer-id parameter.
                    string command = value.Graduations.Aggregate("INSERT INTO Stellenangebot_Abschluss (Stellenangebot_Id,Abschluss_Id) VALUES",
                        (current, graduation) =>
                            current + "(@Stellenangebot_Id," + graduation.Id + "),");
                    command = command.Remove(command.Length - 1);
                    sqlCommand.CommandText = command;
                    sqlCommand.Parameters.AddWithValue("Stellenangebot_Id", value.Id);
                    sqlCommand.Connection = connection;

                    // The affected row count must equal the number of graduations, otherwise the
                    // request ends with 304.
                    if (sqlCommand.ExecuteNonQuery() != value.Graduations.Count())
                        return StatusCode(StatusCodes.Status304NotModified);
                }
            }
            if (value.FieldsOfActivities.Any())
            {
                using (MySqlConnection connection = new MySqlConnection(DBZugriff.Instance.ConnectionString))
                {
                    connection.Open();
                    MySqlCommand sqlCommand = new MySqlCommand();
                    // Same multi-row pattern as for graduations, one row per field of activity,
                    // with the row count checked against the list size.
                    string command = value.FieldsOfActivities.Aggregate("INSERT INTO Stellenangebot_Taetigkeitsfeld (Stellenangebot_Id,Taetigkeitsfeld_Id) VALUES",
                        (current, fieldOfActivity) =>
                            current + "(@Stellenangebot_Id," + fieldOfActivity.Id + "),");
                    command = command.Remove(command.Length - 1);
                    sqlCommand.CommandText = command;
                    sqlCommand.Parameters.AddWithValue("Stellenangebot_Id", value.Id);
                    sqlCommand.Connection = connection;

                    if (sqlCommand.ExecuteNonQuery() != value.FieldsOfActivities.Count())
                        return StatusCode(StatusCodes.Status304NotModified);
                }
            }
            // Post blocks on the task from CreateSlogan through Result; a false result ends with
            // 304 and skips the final cache reload.
            if (value.Slogans.Any() && !CreateSlogan(value).Result)
                return StatusCode(StatusCodes.Status304NotModified);

            DataManager.Instance.GetData();
            return StatusCode(StatusCodes.Status201Created);
        }

        /// <summary>
        /// Stores keywords in two passes: first it inserts the words not yet in the cached Slogans
        /// list, then it links every submitted word to the offer by looking up its id by text. It
        /// returns false when either insert affects a different number of rows than it built.
        /// </summary>
        private async Task<bool> CreateSlogan(JobOffer value)
        {
            List<Slogan> newSlogans = value.Slogans.Where(slogan => !DataManager.Instance.Slogans.Contains(slogan)).ToList();
            using (MySqlConnection connection = new MySqlConnection(DBZugriff.Instance.ConnectionString))
            {
                connection.Open();
                MySqlCommand sqlCommand = new MySqlCommand
                {
                    Connection = connection
                };
                string sqlCommandText = "INSERT INTO Schluesselwort(Wort) VALUES";
                // Each new word gets its own parameter @Wort0, @Wort1 and so on; two new words
                // give "VALUES(@Wort0),(@Wort1)" once the trailing comma is removed.
                for (int i = 0; i < newSlogans.Count; i++)
                {
                    sqlCommandText += "(@Wort" + i + "),";
                    sqlCommand.Parameters.AddWithValue("Wort" + i, newSlogans[i].Word);
                }
                // With no new words this leaves the bare "...VALUES" text, which is never run
                // because of the count check below.
                sqlCommand.CommandText = sqlCommandText.Remove(sqlCommandText.Length - 1);

                // The count test short-circuits, so with no new words nothing is executed and the
                // method goes straight to linking.
                if (newSlogans.Count != 0 && await sqlCommand.ExecuteNonQueryAsync() != newSlogans.Count)
                    return false;
            }

            using (MySqlConnection connection = new MySqlConnection(DBZugriff.Instance.ConnectionString))
            {
                connection.Open();
                MySqlCommand sqlCommand = new MySqlCommand
                {
                    Connection = connection
                };
                string sqlCommandText = "INSERT INTO Stellenangebot_Schluesselwort(Stellenangebot_Id,Schluesselwort_Id) VALUES";
                // Parameter names can restart at @Wort0 because this is a new command on a new
                // connection.
                sqlCommand.Parameters.AddWithValue("Stellenangebot_Id", value.Id);
                for (int i = 0; i < value.Slogans.Count; i++)
                {
                    // The subquery resolves each word to a single Schluesselwort id, so linking
                    // works both for words inserted just above and for words that already existed.
                    sqlCommandText += "(@Stellenangebot_Id,(SELECT ID FROM Schluesselwort WHERE Wort = @Wort" + i + " LIMIT 1)),";
                    sqlCommand.Parameters.AddWithValue("Wort" + i, value.Slogans[i].Word);
                }
                sqlCommandText = sqlCommandText.Remove(sqlCommandText.Length - 1);
                sqlCommand.CommandText = sqlCommandText;

                // Exactly one link row per submitted keyword is expected.
                if (await sqlCommand.ExecuteNonQueryAsync() != value.Slogans.Count)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The route id overrides any Id in the body. The PDF and offer rows are updated first and
        /// the cache is reloaded; the cached offer, whose links are still the old ones, is then
        /// diffed against the request to choose which link rows to add and remove.
        /// </summary>
        [HttpPut("{id}")]
        public IActionResult Put(int id, [FromBody] JobOffer value)
        {
            value.Id = id;
            using (MySqlConnection connection = new MySqlConnection(DBZugriff.Instance.ConnectionString))
            {
                connection.Open();
                MySqlCommand sqlCommand = new MySqlCommand
                {
                    CommandText = "UPDATE PDF SET Datei = @Datei WHERE Id = @Id"
                };
                sqlCommand.Parameters.AddWithValue("Datei", value.Pdf.File);
                sqlCommand.Parameters.AddWithValue("Id", value.Pdf.Id);
                sqlCommand.Connection = connection;

                // Zero affected rows ends with 304 before the offer row is touched.
                if(sqlCommand.ExecuteNonQuery() == 0)
                    return StatusCode(StatusCodes.Status304NotModified);
            }
            using (MySqlConnection connection = new MySqlConnection(DBZugriff.Instance.ConnectionString))
            {
                connection.Open();
                MySqlCommand sqlCommand = new MySqlCommand
                {
                    CommandText = "UPDATE Stellenangebot SET Firma_Id = @Firma_Id, Einstelldatum = @Einstelldatum, PDF_Id = @PDF_Id , Stellenart_Id =@Stellenart_Id WHERE Id = @Id"
                };
                sqlCommand.Parameters.AddWithValue("Firma_Id", value.Company.Id);
                sqlCommand.Parameters.AddWithValue("Einstelldatum", value.DateOfEmployment);
                sqlCommand.Parameters.AddWithValue("Stellenart_Id", value.JobType.Id);
                sqlCommand.Parameters.AddWithValue("PDF_Id", value.Pdf.Id);
                sqlCommand.Parameters.AddWithValue("Id", value.Id);
                sqlCommand.Connection = connection;

                if (sqlCommand.ExecuteNonQuery() == 0)
                    return StatusCode(StatusCodes.Status304NotModified);

                // This reload runs before the link diffs below, so the cached offer still carries
                // the links as they are in the database before this request changes them.
                DataManager.Instance.GetData();
            }
            // Deleted links are cached ones missing from the request, inserted links are requested
            // ones missing from the cache; cached {1,2} and submitted {2,3} give delete {1} and
            // insert {3}.
            List<Graduation> deletedGraduations =
                DataManager.Instance.JobOffers.Find(offer => offer.Id == value.Id).Graduations.Where(
                    graduation => !value.Graduations.Contains(graduation)).ToList();
            List<Graduation> insertedGraduations = value.Graduations.Where(graduation => !DataManager.Instance.JobOffers.Find(offer => offer.Id == value.Id).Graduations.Contains(graduation)).ToList();
            if (insertedGraduations.Count != 0)
            {
                using (MySqlConnection connection = new MySqlConnection(DBZugriff.Instance.ConnectionString))
                {
                    connection.Open();
                    MySqlCommand sqlCommand = new MySqlCommand();
                    // One multi-row insert with the offer id and each graduation id written into
                    // the statement text, for example "(7,3),(7,5)" before the trailing comma is
                    // cut.
                    string command = insertedGraduations.Aggregate("INSERT INTO Stellenangebot_Abschluss(Stellenangebot_Id,Abschluss_Id) VALUES",
                        (current, graduation) =>
                            current + "(" + value.Id + "," + graduation.Id + "),");
                    command = command.Remove(command.Length - 1);
                    sqlCommand.CommandText = command;
                    sqlCommand.Connection = connection;

                    // Here only zero rows counts as failure, unlike Post, which demands an exact
                    // row count.
                    if (sqlCommand.ExecuteNonQuery() == 0)
                        return StatusCode(StatusCodes.Status304NotModified);
                }
            }
            if (deletedGraduations.Count != 0)
            {
                using (MySqlConnection connection = new MySqlConnection(DBZugriff.Instance.ConnectionString))
                {
                    connection.Open();
                    MySqlCommand sqlCommand = new MySqlCommand();
                    // For offer 7 and removed ids 1 and 4 this builds "DELETE ... WHERE
                    // Stellenangebot_Id = 7 AND Abschluss_Id IN (1,4)"; the last comma is dropped
                    // before the closing parenthesis is added.
                    string command = "DELETE FROM Stellenangebot_Abschluss WHERE Stellenangebot_Id = " + value.Id +
                                     " AND Abschluss_Id IN (";
                    command = deletedGraduations.Aggregate(command, (current, graduation) => current + graduation.Id + ",");
                    command = command.Remove(command.Length - 1);
                    command += ")";
                    sqlCommand.CommandText = command;
                    sqlCommand.Connection = connection;

                    if (sqlCommand.ExecuteNonQuery() == 0)
                        return StatusCode(StatusCodes.Status304NotModified);
                }
            }
            // Same cached-versus-submitted diff as for graduations, applied to fields of activity.
            List<FieldOfActivity> deletedFieldsOfActivities =
                DataManager.Instance.JobOffers.Find(offer => offer.Id == value.Id).FieldsOfActivities.Where(
                    activity => !value.FieldsOfActivities.Contains(activity)).ToList();
            List<FieldOfActivity> insertedFieldsOfActivities = value.FieldsOfActivities.Where(activity => !DataManager.Instance.JobOffers.Find(offer => offer.Id == value.Id).FieldsOfActivities.Contains(activity)).ToList();
            if (insertedFieldsOfActivities.Count != 0)
            {
                using (MySqlConnection connection = new MySqlConnection(DBZugriff.Instance.ConnectionString))
                {
                    connection.Open();
                    MySqlCommand sqlCommand = new MySqlCommand();
                    string command = insertedFieldsOfActivities.Aggregate("INSERT INTO Stellenangebot_Taetigkeitsfeld(Stellenangebot_Id,Taetigkeitsfeld_Id) VALUES",
                        (current, fieldOfActivity) =>
                            current + "(" + value.Id + "," + fieldOfActivity.Id + "),");
                    command = command.Remove(command.Length - 1);
                    sqlCommand.CommandText = command;
                    sqlCommand.Connection = connection;

                    if (sqlCommand.ExecuteNonQuery() == 0)
                        return StatusCode(StatusCodes.Status304NotModified);
                }
            }
            if (deletedFieldsOfActivities.Count != 0)
            {
                using (MySqlConnection connection = new MySqlConnection(DBZugriff.Instance.ConnectionString))
                {
                    connection.Open();
                    MySqlCommand sqlCommand = new MySqlCommand();
                    string command = "DELETE FROM Stellenangebot_Taetigkeitsfeld WHERE Stellenangebot_Id = " + value.Id +
                                     " AND Taetigkeitsfeld_Id IN (";
                    // Appends "<id>," per removed field; the trailing comma is removed after the
                    // loop.
                    foreach (FieldOfActivity fieldOfActivity in deletedFieldsOfActivities)
                    {
                        command += fieldOfActivity.Id + ",";
                    }
                    command = command.Remove(command.Length - 1);
                    command += ")";
                    sqlCommand.CommandText = command;
                    sqlCommand.Connection = connection;

                    if (sqlCommand.ExecuteNonQuery() == 0)
                        return StatusCode(StatusCodes.Status304NotModified);
                }
            }
            // Same diff again for keywords, using whatever equality Slogan has under Contains.
            List<Slogan> deletedSlogans =
                DataManager.Instance.JobOffers.Find(offer => offer.Id == value.Id).Slogans.Where(
                    slogan => !value.Slogans.Contains(slogan)).ToList();
            List<Slogan> insertedSlogans = value.Slogans.Where(slogan => !DataManager.Instance.JobOffers.Find(offer => offer.Id == value.Id).Slogans.Contains(slogan)).ToList();

            if (insertedSlogans.Count != 0)
            {
                // Only words absent from the global cached keyword list go into Schluesselwort;
                // words that already exist are only linked.
                List<Slogan> newSlogans = insertedSlogans.Where(slogan => !DataManager.Instance.Slogans.Contains(slogan)).ToList();
                using (MySqlConnection connection = new MySqlConnection(DBZugriff.Instance.ConnectionString))
                {
                    connection.Open();
                    MySqlCommand sqlCommand = new MySqlCommand();
                    string command = "INSERT INTO Schluesselwort(Wort) VALUES";
                    for (int i = 0; i < newSlogans.Count; i++)
                    {
                        command += "(@Wort" + i + "),";
                        sqlCommand.Parameters.AddWithValue("Wort" + i, newSlogans[i].Word);
                    }
                    command = command.Remove(command.Length - 1);
                    sqlCommand.CommandText = command;
                    sqlCommand.Connection = connection;

                    // As in CreateSlogan, the count test keeps the empty "...VALUES" statement
                    // from running.
                    if (newSlogans.Count != 0 && sqlCommand.ExecuteNonQuery() == 0)
                        return StatusCode(StatusCodes.Status304NotModified);
                }
                using (MySqlConnection connection = new MySqlConnection(DBZugriff.Instance.ConnectionString))
                {
                    connection.Open();
                    MySqlCommand sqlCommand = new MySqlCommand();
                    string command = "INSERT INTO Stellenangebot_Schluesselwort(Stellenangebot_Id,Schluesselwort_Id) VALUES";
                    for (int i = 0; i < insertedSlogans.Count; i++)
                    {
                        // Each link row finds its keyword id by text through a subquery, so the
                        // words inserted just above are found too.
                        command += "(" + value.Id + ",(SELECT ID FROM Schluesselwort WHERE Wort = @Wort" + i + " LIMIT 1)),";
                        sqlCommand.Parameters.AddWithValue("Wort" + i, insertedSlogans[i].Word);
                    }
                    command = command.Remove(command.Length - 1);
                    sqlCommand.CommandText = command;
                    sqlCommand.Connection = connection;

                    if (sqlCommand.ExecuteNonQuery() == 0)
                        return StatusCode(StatusCodes.Status304NotModified);
                }
            }
            if (deletedSlogans.Count != 0)
            {
                using (MySqlConnection connection = new MySqlConnection(DBZugriff.Instance.ConnectionString))
                {
                    connection.Open();
                    MySqlCommand sqlCommand = new MySqlCommand();
                    // Deletes by word text: the inner subquery maps the removed words to keyword
                    // ids, and only this offer's links to them are removed while the keyword rows
                    // themselves stay.
                    string command = "DELETE FROM Stellenangebot_Schluesselwort WHERE Stellenangebot_Id = @Stellenangebot_Id AND Schluesselwort_Id IN (SELECT Id FROM Schluesselwort WHERE Wort IN (";
                    sqlCommand.Parameters.AddWithValue("Stellenangebot_Id", value.Id);
                    for (int i = 0; i < deletedSlogans.Count; i++)
                    {
                        command += "@Wort" + i + ",";
                        sqlCommand.Parameters.AddWithValue("Wort" + i, deletedSlogans[i].Word);
                    }
                    command = command.Remove(command.Length - 1);
                    // Two closing parentheses end both the word list and the subquery.
                    command += "))";
                    sqlCommand.CommandText = command;
                    sqlCommand.Connection = connection;

                    if (sqlCommand.ExecuteNonQuery() == 0)
                        return StatusCode(StatusCodes.Status304NotModified);
                }
            }

            // Final reload so the cache reflects the link changes before 200 is returned.
            DataManager.Instance.GetData();
            return StatusCode(StatusCodes.Status200OK);
        }

        /// <summary>
        /// Sets Deaktiviert back to NULL, which brings the offer back into Get; 304 when no row
        /// matches the id.
        /// </summary>
        [HttpPut("activate/{id}")]
        public IActionResult Activate(int id)
        {
            using (MySqlConnection connection = DBZugriff.Instance.GetMySqlConnection())
            {
                connection.Open();
                MySqlCommand sqlCommandActivateJobOffer = new MySqlCommand
                {
                    CommandText = "UPDATE Stellenangebot SET Deaktiviert = @Deaktiviert WHERE Id = @Id"
                };
                sqlCommandActivateJobOffer.Parameters.AddWithValue("Id", id);
                sqlCommandActivateJobOffer.Parameters.AddWithValue("Deaktiviert", DBNull.Value);
                sqlCommandActivateJobOffer.Connection = connection;

                if (sqlCommandActivateJobOffer.ExecuteNonQuery() == 0)
                    return StatusCode(StatusCodes.Status304NotModified);
                DataManager.Instance.GetData();
                return StatusCode(StatusCodes.Status200OK);
            }
        }

        /// <summary>
        /// Soft delete that stamps today's date into Deaktiviert instead of removing the row, so
        /// the offer drops out of Get but stays in TeacherGet and can be restored with Activate.
        /// </summary>
        [HttpDelete("{id}")]
        public IActionResult Delete(int id)
        {
            using (MySqlConnection connection = DBZugriff.Instance.GetMySqlConnection())
            {
                connection.Open();
                MySqlCommand sqlCommandDeactivateJobOffer = new MySqlCommand
                {
                    CommandText = "UPDATE Stellenangebot SET Deaktiviert = @Deaktiviert WHERE Id = @Id"
                };
                sqlCommandDeactivateJobOffer.Parameters.AddWithValue("Id", id);
                sqlCommandDeactivateJobOffer.Parameters.AddWithValue("Deaktiviert", DateTime.Today);
                sqlCommandDeactivateJobOffer.Connection = connection;

                if (sqlCommandDeactivateJobOffer.ExecuteNonQuery() == 0)
                    return StatusCode(StatusCodes.Status304NotModified);
                DataManager.Instance.GetData();
                return StatusCode(StatusCodes.Status200OK);
            }
        }
    }
}
