/*
 * Checks the job type list, single job type lookups and the PDF store and read routes through the
 * shared fixture. Stored files are confirmed directly in the test database. The fixed ids and
 * names come from the schema that the fixture loads fresh.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using MySql.Data.MySqlClient;
using RestAPI.Models;
using Xunit;

namespace RestAPI.Tests
{
    [Collection("Api")]
    public class JobTypeAndPdfTests
    {
        private readonly ApiFixture _api;

        public JobTypeAndPdfTests(ApiFixture api)
        {
            _api = api;
        }

        [Fact]
        public async Task JobTypes_ReadAllOneAndUnknown()
        {
            // Ids 1 to 3 and their names are the rows loaded from schema.sql when the fixture
            // recreates the database.
            Assert.Equal(new[] {1, 2, 3},
                (await ApiFixture.Read<JobType[]>(await _api.Client.GetAsync("api/JobType"))).Select(type => type.Id));
            Assert.Equal("Praktikum",
                (await ApiFixture.Read<JobType>(await _api.Client.GetAsync("api/JobType/2"))).Description);
            // An unknown id answers 204 No Content, not 404.
            Assert.Equal(204, (int) (await _api.Client.GetAsync("api/JobType/99")).StatusCode);
        }

        [Fact]
        public async Task StorePdf_AddsRow()
        {
            HttpResponseMessage response =
                await _api.Client.PostAsync("api/Pdf", ApiFixture.Json("{\"file\":\"JVBERi0xLjcK\"}"));

            Assert.Equal(200, (int) response.StatusCode);
            using (MySqlConnection connection = new MySqlConnection(ApiFixture.ConnectionString))
            {
                connection.Open();
                // Takes the PDF row with the highest id as the one just posted.
                object file = new MySqlCommand("SELECT Datei FROM PDF ORDER BY Id DESC LIMIT 1", connection)
                    .ExecuteScalar();
                // The JSON file field is Base64, and the column holds the decoded bytes.
                Assert.Equal(Convert.FromBase64String("JVBERi0xLjcK"), (byte[]) file);
            }
        }

        [Fact]
        public async Task ReadPdf_OfOfferOrUnknownOffer()
        {
            JobOffer offer = await _api.CreateOffer(301);

            // The route takes the offer id, and the answer carries that offer's PDF id and bytes.
            HttpResponseMessage response = await _api.Client.GetAsync("api/Pdf/" + offer.Id);

            JobOfferPdf pdf = await ApiFixture.Read<JobOfferPdf>(response);
            Assert.Equal(200, (int) response.StatusCode);
            Assert.Equal(offer.Pdf.Id, pdf.Id);
            Assert.Equal(Convert.FromBase64String("JVBERi0xLjQK"), pdf.File);
            // An offer id with no offer answers 204.
            Assert.Equal(204, (int) (await _api.Client.GetAsync("api/Pdf/9999")).StatusCode);
        }
    }
}
