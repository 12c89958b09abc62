/*
 * Serves job types from the cached DataManager.Instance.JobTypes list, either all of them or one
 * by id, without querying the database; an empty list answers 204.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using RestAPI.Database;
using RestAPI.Models;
using Newtonsoft.Json;

namespace RestAPI.Controllers
{
    [Produces("application/json")]
    [Route("api/JobType")]
    public class JobTypeController : Controller
    {
        [HttpGet]
        public IActionResult GetAll()
        {
            List<JobType> jobTypes = DataManager.Instance.JobTypes;
            if (jobTypes.Count > 0)
                return StatusCode(StatusCodes.Status200OK, JsonConvert.SerializeObject(jobTypes));
            return StatusCode(StatusCodes.Status204NoContent);
        }

        [HttpGet("{id}")]
        public IActionResult Get(int id)
        {
            // An unknown id leaves this null, which is answered with 204 No Content rather than an
            // error status.
            JobType jobType = DataManager.Instance.JobTypes.FirstOrDefault(type => type.Id == id);
            if (jobType != null)
                return StatusCode(StatusCodes.Status200OK, JsonConvert.SerializeObject(jobType));
            return StatusCode(StatusCodes.Status204NoContent);
        }
    }
}
