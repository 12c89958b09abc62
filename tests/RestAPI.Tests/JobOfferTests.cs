/*
 * Exercises the job offer routes end to end against the shared test database through the fixture's
 * HTTP client. Each test creates offers under its own company ids, in the range 101 to 117, and
 * finds them again by that id, so the Single lookup in FindOffer meets exactly one offer. Most
 * read-backs go through the teachers' list, which includes disabled offers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using MySql.Data.MySqlClient;
using RestAPI.Models;
using Xunit;

namespace RestAPI.Tests
{
    [Collection("Api")]
    public class JobOfferTests
    {
        private readonly ApiFixture _api;

        public JobOfferTests(ApiFixture api)
        {
            _api = api;
        }

        [Fact]
        public async Task Create_StoresOfferWithItsLists()
        {
            JobOffer offer = await _api.CreateOffer(101, "{\"word\":\"C#\"},{\"word\":\"SQL\"}");

            Assert.Equal("Ausbildung", offer.JobType.Description);
            Assert.Equal(new DateTime(2027, 8, 1), offer.DateOfEmployment);
            // A nonzero PDF id shows that the posted file was stored under a new row.
            Assert.NotEqual(0, offer.Pdf.Id);
            Assert.Null(offer.Disabled);
            Assert.Equal(new[] {1, 2}, offer.Graduations.Select(graduation => graduation.Id));
            Assert.Equal(new[] {3}, offer.FieldsOfActivities.Select(field => field.Id));
            // The slogan order is not asserted, so the words are sorted before comparing.
            Assert.Equal(new[] {"C#", "SQL"}, offer.Slogans.Select(slogan => slogan.Word).OrderBy(word => word));
        }

        [Fact]
        public async Task Create_Concurrently_LinksEachOfferToItsOwnRows()
        {
            // Range(110, 8) gives company ids 110 to 117. The eight creates run at the same time,
            // each with its own word, e.g. company 113 sends Word113.
            JobOffer[] offers = await Task.WhenAll(Enumerable.Range(110, 8)
                .Select(companyId => _api.CreateOffer(companyId, "{\"word\":\"Word" + companyId + "\"}")));

            // Eight distinct PDF ids mean no two concurrent offers were linked to the same stored
            // file.
            Assert.Equal(8, offers.Select(offer => offer.Pdf.Id).Distinct().Count());
            // Each offer must carry exactly one slogan, the one named after its own company id.
            Assert.All(offers, offer => Assert.Equal("Word" + offer.Company.Id, Assert.Single(offer.Slogans).Word));
        }

        [Fact]
        public async Task ListActive_LeavesOutDisabledOffers()
        {
            JobOffer active = await _api.CreateOffer(102);
            JobOffer disabled = await _api.CreateOffer(103);
            // Deleting only deactivates the offer, so it stays in the teachers' list.
            await _api.Client.DeleteAsync("api/JobOffer/" + disabled.Id);

            HttpResponseMessage response = await _api.Client.GetAsync("api/JobOffer");

            JobOffer[] offers = await ApiFixture.Read<JobOffer[]>(response);
            Assert.Equal(200, (int) response.StatusCode);
            // The active list may hold other tests' offers, so the test checks only that the
            // active one is present and that no disabled one appears.
            Assert.Contains(offers, offer => offer.Id == active.Id);
            Assert.All(offers, offer => Assert.Null(offer.Disabled));
        }

        [Fact]
        public async Task ListTeacher_ShowsDisabledOffersToo()
        {
            JobOffer offer = await _api.CreateOffer(104);
            await _api.Client.DeleteAsync("api/JobOffer/" + offer.Id);

            HttpResponseMessage response = await _api.Client.GetAsync("api/JobOffer/Teacher");

            Assert.Equal(200, (int) response.StatusCode);
            Assert.Contains(await ApiFixture.Read<JobOffer[]>(response),
                listed => listed.Id == offer.Id && listed.Disabled != null);
        }

        [Fact]
        public async Task Update_ChangesOfferAndAddsAndRemovesListEntries()
        {
            // Company 105 shares the words C# and Java with the updated offer. The update must
            // then relink words without deleting or duplicating rows that 105 still uses.
            await _api.CreateOffer(105, "{\"word\":\"Java\"},{\"word\":\"C#\"}");
            JobOffer offer = await _api.CreateOffer(106, "{\"word\":\"C#\"},{\"word\":\"SQL\"}");

            // "Java" and the removed "C#" are also another offer's words.
            HttpResponseMessage response = await _api.Client.PutAsync("api/JobOffer/" + offer.Id, ApiFixture.Json(
                "{\"id\":" + offer.Id + ",\"company\":{\"id\":107},\"jobType\":{\"id\":3}," +
                "\"dateOfEmployment\":\"2027-10-01\",\"pdf\":{\"id\":" + offer.Pdf.Id + ",\"file\":\"JVBERi0xLjYK\"}," +
                "\"graduations\":[{\"id\":2},{\"id\":4}],\"fieldsOfActivities\":[{\"id\":5}]," +
                "\"slogans\":[{\"word\":\"SQL\"},{\"word\":\"Java\"}]}"));

            // The update moves the offer to company 107, so it is looked up there, and 106 no
            // longer matches any offer.
            JobOffer updated = await _api.FindOffer(107);
            Assert.Equal(200, (int) response.StatusCode);
            Assert.Equal(offer.Id, updated.Id);
            Assert.Equal(3, updated.JobType.Id);
            Assert.Equal(new DateTime(2027, 10, 1), updated.DateOfEmployment);
            // Graduation order is not asserted after the update, so the ids are sorted first.
            Assert.Equal(new[] {2, 4}, updated.Graduations.Select(graduation => graduation.Id).OrderBy(id => id));
            Assert.Equal(new[] {5}, updated.FieldsOfActivities.Select(field => field.Id));
            Assert.Equal(new[] {"Java", "SQL"}, updated.Slogans.Select(slogan => slogan.Word).OrderBy(word => word));
            // Offer 105 keeps C# even though the updated offer dropped it.
            Assert.Equal(new[] {"C#", "Java"},
                (await _api.FindOffer(105)).Slogans.Select(slogan => slogan.Word).OrderBy(word => word));
            using (MySqlConnection connection = new MySqlConnection(ApiFixture.ConnectionString))
            {
                connection.Open();
                // One row per word is expected, so a count of 2 shows Java was not stored twice
                // and C# was not removed. COUNT comes back as a long, hence 2L.
                Assert.Equal(2L, new MySqlCommand("SELECT COUNT(*) FROM Schluesselwort WHERE Wort IN ('C#', 'Java')",
                    connection).ExecuteScalar());
            }
        }

        [Fact]
        public void Slogans_WithTheSameWord_AreOneSetEntry()
        {
            // The ids differ and only the word matches, so the set finding the new slogan means
            // Slogan equality goes by its word.
            Assert.Contains(new Slogan(2, "C#"), new HashSet<Slogan> {new Slogan(1, "C#")});
        }

        [Fact]
        public async Task Deactivate_SetsDisabledToToday()
        {
            JobOffer offer = await _api.CreateOffer(108);

            HttpResponseMessage response = await _api.Client.DeleteAsync("api/JobOffer/" + offer.Id);

            Assert.Equal(200, (int) response.StatusCode);
            // The deactivation date carries no time of day and must equal today at midnight.
            Assert.Equal(DateTime.Today, (await _api.FindOffer(108)).Disabled);
        }

        [Fact]
        public async Task Activate_ClearsDisabled()
        {
            JobOffer offer = await _api.CreateOffer(109);
            await _api.Client.DeleteAsync("api/JobOffer/" + offer.Id);

            // The activate route takes no body, so null content is sent.
            HttpResponseMessage response = await _api.Client.PutAsync("api/JobOffer/activate/" + offer.Id, null);

            Assert.Equal(200, (int) response.StatusCode);
            Assert.Contains(await ApiFixture.Read<JobOffer[]>(await _api.Client.GetAsync("api/JobOffer")),
                listed => listed.Id == offer.Id);
        }

        [Fact]
        public async Task DeactivateAndActivate_UnknownId_Answer304()
        {
            // Id 9999 matches no offer, and both routes answer 304 rather than 404.
            Assert.Equal(304, (int) (await _api.Client.DeleteAsync("api/JobOffer/9999")).StatusCode);
            Assert.Equal(304, (int) (await _api.Client.PutAsync("api/JobOffer/activate/9999", null)).StatusCode);
        }
    }
}
