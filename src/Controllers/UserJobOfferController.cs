/*
 * Returns user job offer links from DataManager.Instance.UserJobOffers as JSON text, either all of
 * them or only those of one job offer. An empty selection is answered with 204, and no database
 * access happens here.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using RestAPI.Models;
using RestAPI.Database;
using Newtonsoft.Json;

namespace RestAPI.Controllers
{
    [Produces("application/json")]
    [Route("api/UserJobOffer")]
    public class UserJobOfferController : Controller
    {
        // GET api/userjoboffer liefert alle userjoboffers
        [HttpGet]
        public IActionResult Get()
        {
            List<UserJobOffer> collectionOfAllUserJobOffers = DataManager.Instance.UserJobOffers;

            // An empty list gives 204 rather than an empty array.
            if (collectionOfAllUserJobOffers.Count != 0)
            {
                return StatusCode(StatusCodes.Status200OK, JsonConvert.SerializeObject(collectionOfAllUserJobOffers)); //collectionOfAllUserJobOffers as json as string
            }
            else
            {
                return StatusCode(StatusCodes.Status204NoContent);
            }
        }




        // GET api/userjoboffer/5 Liefert nur joboffers für die id  LIEFERT ALLE UserJobOffers vom JOBOFFER
        [HttpGet("{id}")]
        public IActionResult Get(int id)
        {
            // The id is a job offer Id; the filter is lazy, so each ToList below enumerates the
            // cached list again.
            var userJobOffers = DataManager.Instance.UserJobOffers.Where(userJobOffer => userJobOffer.JobOffer.Id == id);

            if (userJobOffers.ToList().Count != 0)
            {
                return StatusCode(StatusCodes.Status200OK, JsonConvert.SerializeObject(userJobOffers.ToList()));
            }
            else
            {
                return StatusCode(StatusCodes.Status204NoContent);
            }
        }
    }
}
