// Stand-in for the console sign-in server that /console/{app}?xsession=K asks at {ConsoleUrl}/api/xsession?key=K.
// Served by this same app at /stubs/console/api/xsession (point the tenant setting ConsoleUrl at
// http://127.0.0.1:{WLN_PORT}/stubs/console); it answers from the "console" section of the stub directory file
// (setting WLN_STUB_DIRECTORY): "keys": { key: { sid, account, truename, platform, platformId, timeout } }.
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class ConsoleStubController : Controller
    {
        /// <summary>
        /// 会话key换取控制台用户；未知key返回 success=false
        /// </summary>
        [Route("stubs/console/api/xsession")]
        public IActionResult xsession(string key)
        {
            var user = Welnonex.StubDirectory.Read("console")["keys"]?[key ?? ""] as JObject;
            var result = user == null ? new JObject { ["success"] = false, ["message"] = "会话key无效或已过期" } : new JObject(user) { ["success"] = true };
            return Content(result.ToString(Newtonsoft.Json.Formatting.None), "application/json; charset=utf-8");
        }
    }
}
