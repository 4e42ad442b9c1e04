using Microsoft.AspNetCore.Mvc;

namespace Prirenor.Cloud.Sites.Tests
{
    /// <summary>
    /// An MVC API action that the tests add to the host, to reach the global filters
    /// </summary>
    [Route("api/ping")]
    public class PingController : Controller
    {
        [HttpGet]
        [HttpPost]
        public string Ping()
        {
            return "pong";
        }
    }
}
