/*
 * Serves PDF records linked to job offers. GET finds a job offer in the DataManager cache and
 * reads its PDF row from MySQL, while POST inserts a new PDF row from the request body. Each
 * action opens its own MySqlConnection through DBZugriff, and only a found PDF is returned as JSON
 * text.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using RestAPI.Database;
using RestAPI.Models;
using System.IO;
using System.Linq;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;

namespace RestAPI.Controllers
{
    [Produces("application/json")]
    [Route("api/Pdf")]
    public class PdfController : Controller
    {
        // GET api/PDF/5 Liefert NO_CONTENT wenn es kein Stellenangebot gibt
        [HttpGet("{id}")]
        public IActionResult Get(int id)
        {
            // The route id is a job offer's Id, not a PDF Id; the PDF row is found through
            // job.Pdf.Id below.
            JobOffer job = DataManager.Instance.JobOffers.FirstOrDefault(offer => offer.Id == id);
            if (job != null)
            {
                using (MySqlConnection con = new MySqlConnection(DBZugriff.Instance.ConnectionString))
                {
                    using (MySqlCommand cmd = con.CreateCommand())
                    {
                        con.Open();
                        cmd.CommandText = "SELECT * FROM PDF WHERE Id = @Id";
                        cmd.Parameters.AddWithValue("Id", job.Pdf.Id);
                        // The open reader goes straight to JobOfferPdf.Mapping and the result is
                        // serialized to a JSON string; the using blocks dispose reader, command
                        // and connection only after that return value is built.
                        using (var reader = cmd.ExecuteReader())
                        {
                            return StatusCode(StatusCodes.Status200OK, JsonConvert.SerializeObject(JobOfferPdf.Mapping(reader)));
                        }
                    }

                }


            }
            else
            {
                return StatusCode(StatusCodes.Status204NoContent);
            }

        }

        // POST api/Pdf
        [HttpPost]
        public IActionResult Post([FromBody]JobOfferPdf value)
        {
            using (MySqlConnection connection = DBZugriff.Instance.GetMySqlConnection())
            {
                connection.Open();
                MySqlCommand cmd = new MySqlCommand
                {
                    CommandText = "INSERT INTO PDF (Datei) VALUES (@data)"
                };
                cmd.Parameters.AddWithValue("data", value.File);
                cmd.Connection = connection;
                // Zero affected rows means nothing was stored and is answered with 304 rather than
                // an error; DataManager.Instance.GetData() is called only after a row was
                // inserted.
                if (cmd.ExecuteNonQuery() == 0)
                {
                    return StatusCode(StatusCodes.Status304NotModified);
                }
                else
                {
                    DataManager.Instance.GetData();
                    return StatusCode(StatusCodes.Status200OK);
                }
            }
        }


    }
}
