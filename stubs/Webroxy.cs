// Stand-in for the outside IP-lookup proxy that Utility.GetOutIP asks at {DingWebroxy}/webroxy/getip (with an X-Webroxy
// header naming the lookup service). Served by this same app: point the setting DingWebroxy at it
// (e.g. http://127.0.0.1:{WLN_PORT}); it answers the address the request came from.
using Microsoft.AspNetCore.Mvc;

namespace Stubs
{
    public class WebroxyStubController : Controller
    {
        [Route("webroxy/getip")]
        public IActionResult getip()
        {
            var ip = HttpContext.Connection.RemoteIpAddress;
            return Content(ip.IsIPv4MappedToIPv6 ? ip.MapToIPv4().ToString() : ip.ToString());
        }
    }
}
