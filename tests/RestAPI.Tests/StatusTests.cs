/*
 * Checks the status routes: status listing and lookups, setting, reading and deleting one user's
 * status on one offer, and the user-offer link lists. Each test uses its own offer and user name,
 * so links made by one test cannot change another's answers. A status is set at
 * api/Status/{user}/{offer}/{status}, and the same path without the status reads or deletes it.
 */
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using RestAPI.Models;
using Xunit;

namespace RestAPI.Tests
{
    [Collection("Api")]
    public class StatusTests
    {
        private readonly ApiFixture _api;

        public StatusTests(ApiFixture api)
        {
            _api = api;
        }

        /// <summary>
        /// Awaits the request and returns only its numeric status code, so each check fits one
        /// assertion.
        /// </summary>
        private async Task<int> Code(Task<HttpResponseMessage> request)
        {
            return (int) (await request).StatusCode;
        }

        [Fact]
        public async Task Statuses_ReadAllOneAndUnknown()
        {
            Assert.Equal(new[] {1, 2, 3},
                (await ApiFixture.Read<Status[]>(await _api.Client.GetAsync("api/Status"))).Select(status => status.Id));
            Assert.Equal("Beworben",
                (await ApiFixture.Read<Status>(await _api.Client.GetAsync("api/Status/2"))).Description);
            Assert.Equal(204, await Code(_api.Client.GetAsync("api/Status/99")));
        }

        [Fact]
        public async Task SetUserStatus_AddsUserThenChangesStatus()
        {
            JobOffer offer = await _api.CreateOffer(201);

            // The first post also brings in the new user anna. The second replaces her status, so
            // the read below yields status 2.
            Assert.Equal(200, await Code(_api.Client.PostAsync("api/Status/anna/" + offer.Id + "/1", null)));
            Assert.Equal(200, await Code(_api.Client.PostAsync("api/Status/anna/" + offer.Id + "/2", null)));

            HttpResponseMessage response = await _api.Client.GetAsync("api/Status/anna/" + offer.Id);
            Assert.Equal(200, (int) response.StatusCode);
            Assert.Equal(2, (await ApiFixture.Read<Status>(response)).Id);
        }

        [Fact]
        public async Task SetUserStatus_UnknownStatus_Answers304AndRoutesGoOn()
        {
            JobOffer offer = await _api.CreateOffer(202);

            // Status 99 does not exist and is refused with 304. The calls after it show that no
            // link was made and that the routes still answer normally.
            Assert.Equal(304, await Code(_api.Client.PostAsync("api/Status/bert/" + offer.Id + "/99", null)));

            Assert.Equal(204, await Code(_api.Client.GetAsync("api/Status/bert/" + offer.Id)));
            Assert.Equal(200, await Code(_api.Client.PostAsync("api/Status/bert/" + offer.Id + "/3", null)));
            Assert.Equal(200, await Code(_api.Client.GetAsync("api/JobOffer/Teacher")));
        }

        [Fact]
        public async Task GetUserStatus_UserWithoutStatus_Answers204()
        {
            JobOffer offer = await _api.CreateOffer(203);

            // The user nobody never got a status on this offer, so there is nothing to return.
            Assert.Equal(204, await Code(_api.Client.GetAsync("api/Status/nobody/" + offer.Id)));
        }

        [Fact]
        public async Task DeleteUserStatus_RemovesItOnce()
        {
            JobOffer offer = await _api.CreateOffer(204);
            await _api.Client.PostAsync("api/Status/carl/" + offer.Id + "/1", null);

            Assert.Equal(200, await Code(_api.Client.DeleteAsync("api/Status/carl/" + offer.Id)));
            Assert.Equal(204, await Code(_api.Client.GetAsync("api/Status/carl/" + offer.Id)));
            // The link is already gone, so the second delete changes nothing and answers 304.
            Assert.Equal(304, await Code(_api.Client.DeleteAsync("api/Status/carl/" + offer.Id)));
        }

        [Fact]
        public async Task UserJobOffers_ListAllAndOneOffersOrNone()
        {
            JobOffer offer = await _api.CreateOffer(205);
            JobOffer other = await _api.CreateOffer(206);
            await _api.Client.PostAsync("api/Status/dora/" + offer.Id + "/2", null);

            UserJobOffer[] all = await ApiFixture.Read<UserJobOffer[]>(await _api.Client.GetAsync("api/UserJobOffer"));
            UserJobOffer[] ofOffer =
                await ApiFixture.Read<UserJobOffer[]>(await _api.Client.GetAsync("api/UserJobOffer/" + offer.Id));

            // The all-list may hold other tests' links, so it is only searched. The per-offer list
            // must hold dora's link alone.
            Assert.Contains(all, link => link.User.WindowsUser == "dora" && link.JobOffer.Id == offer.Id);
            UserJobOffer only = Assert.Single(ofOffer);
            Assert.Equal("dora", only.User.WindowsUser);
            Assert.Equal(2, only.Status.Id);
            // An offer without links answers 204 instead of an empty list.
            Assert.Equal(204, await Code(_api.Client.GetAsync("api/UserJobOffer/" + other.Id)));
        }
    }
}
