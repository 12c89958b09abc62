using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Testing;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using RestAPI.Models;
using Xunit;

namespace RestAPI.Tests
{
    /// <summary>
    /// Starts the program against the database restapi_test, loaded fresh from schema.sql.
    /// The cache is one per process, so every test class shares this fixture in one collection.
    /// </summary>
    public class ApiFixture
    {
        public const string ConnectionString =
            "Server=localhost;Port=3306;Database=restapi_test;Uid=restapi;Pwd=restapi;";

        public ApiFixture()
        {
            using (MySqlConnection connection = new MySqlConnection(ConnectionString))
            {
                connection.Open();
                new MySqlCommand("DROP DATABASE restapi_test; CREATE DATABASE restapi_test; USE restapi_test; " +
                                 File.ReadAllText("schema.sql"), connection).ExecuteNonQuery();
            }
            Client = new WebApplicationFactory<Program>()
                .WithWebHostBuilder(builder => builder.UseSetting("ConnectionStrings:RestAPI", ConnectionString))
                .CreateClient();
        }

        public HttpClient Client { get; }

        public static StringContent Json(string json)
        {
            return new StringContent(json, Encoding.UTF8, "application/json");
        }

        /// <summary>The controllers hand a JSON text to StatusCode, which sends it as a JSON string.</summary>
        public static async Task<T> Read<T>(HttpResponseMessage response)
        {
            return JsonConvert.DeserializeObject<T>(
                JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync()));
        }

        /// <summary>Creates an offer for the company and gives it back as the teachers' list shows it.</summary>
        public async Task<JobOffer> CreateOffer(int companyId, string slogans = "{\"word\":\"C#\"}")
        {
            HttpResponseMessage response = await Client.PostAsync("api/JobOffer", Json(
                "{\"company\":{\"id\":" + companyId + "},\"jobType\":{\"id\":1},\"dateOfEmployment\":\"2027-08-01\"," +
                "\"pdf\":{\"file\":\"JVBERi0xLjQK\"},\"graduations\":[{\"id\":1},{\"id\":2}]," +
                "\"fieldsOfActivities\":[{\"id\":3}],\"slogans\":[" + slogans + "]}"));
            Assert.Equal(201, (int) response.StatusCode);
            return await FindOffer(companyId);
        }

        public async Task<JobOffer> FindOffer(int companyId)
        {
            return (await Read<JobOffer[]>(await Client.GetAsync("api/JobOffer/Teacher")))
                .Single(offer => offer.Company.Id == companyId);
        }
    }

    [CollectionDefinition("Api")]
    public class ApiCollection : ICollectionFixture<ApiFixture>
    {
    }
}
