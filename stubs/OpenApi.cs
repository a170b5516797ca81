// Stand-ins for two outside services, no network:
// - Welnonex.OpenApi.Common: the "xsapp" licence service. It ALWAYS refuses (success=false); it never grants a licence.
// - Welnonex.OpenApi.Wx: the WeChat official account API. A token only for the appId/appSecret in the "wx" section of
//   the stub directory file (setting WLN_STUB_DIRECTORY), kept in memory; Wx.TemplateSend stands in for the
//   template-message send endpoint: it accepts messages to the openids listed there and keeps them in Wx.Sent.
// - WxApiController: that endpoint served over HTTP by this app (POST /cgi-bin/message/template/send?access_token=…,
//   answered by Wx.TemplateSend); the setting WLN_WX_API points the app's calls at it (e.g. http://127.0.0.1:5000).
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Welnonex.OpenApi
{
    public static class Common
    {
        /// <summary>
        /// 调用 xsapp 服务：本替身一律拒绝
        /// </summary>
        public static ApiResult<T> Get<T>(string app, string method, params KeyValuePair<string, string>[] parameters)
        {
            return new ApiResult<T> { success = false, message = "服务拒绝了请求：" + app + "/" + method + " 未获授权" };
        }
    }

    public class Wx
    {
        private static readonly Dictionary<string, string> tokens = new Dictionary<string, string>();

        /// <summary>
        /// 已发送的模板消息（请求体）
        /// </summary>
        public static readonly List<string> Sent = new List<string>();

        public class TemplateData
        {
            public string value { get; set; }
            public string color { get; set; }

            public TemplateData(string value, string color)
            {
                this.value = value;
                this.color = color;
            }
        }

        /// <summary>
        /// 获取公众号 access_token（同一 appId 复用）
        /// </summary>
        public static ApiResult<string> GetAccessToken(string appId, string appSecret)
        {
            var dir = StubDirectory.Read("wx");
            if (string.IsNullOrEmpty(appId) || appId != (string)dir["appId"])
            {
                return new ApiResult<string> { success = false, code = "40013", message = "invalid appid(40013)" };
            }
            if (appSecret != (string)dir["appSecret"])
            {
                return new ApiResult<string> { success = false, code = "40125", message = "invalid appsecret(40125)" };
            }
            lock (tokens)
            {
                if (!tokens.ContainsKey(appId))
                {
                    tokens[appId] = Guid.NewGuid().ToString("N");
                }
                return new ApiResult<string> { success = true, code = "0", message = "ok", data = tokens[appId] };
            }
        }

        /// <summary>
        /// 模板消息发送接口的替身，返回接口的 JSON 应答
        /// </summary>
        public static string TemplateSend(string accessToken, string body)
        {
            lock (tokens)
            {
                if (string.IsNullOrEmpty(accessToken) || !tokens.ContainsValue(accessToken))
                {
                    return Answer(40001, "invalid credential, access_token is invalid or not latest");
                }
            }
            JObject msg;
            try
            {
                msg = JObject.Parse(body);
            }
            catch (JsonException)
            {
                return Answer(47001, "data format error");
            }
            var openids = StubDirectory.Read("wx")["openids"] as JArray ?? new JArray();
            var touser = (string)msg["touser"];
            if (string.IsNullOrEmpty(touser) || !openids.Any(o => (string)o == touser))
            {
                return Answer(40003, "invalid openid");
            }
            int msgid;
            lock (Sent)
            {
                Sent.Add(body);
                msgid = Sent.Count;
            }
            var ok = new JObject { ["errcode"] = 0, ["errmsg"] = "ok", ["msgid"] = msgid };
            return ok.ToString(Formatting.None);
        }

        private static string Answer(int errcode, string errmsg)
        {
            return new JObject { ["errcode"] = errcode, ["errmsg"] = errmsg }.ToString(Formatting.None);
        }
    }

    public class WxApiController : Controller
    {
        /// <summary>
        /// 模板消息发送接口（替身）
        /// </summary>
        [HttpPost("cgi-bin/message/template/send")]
        public async System.Threading.Tasks.Task<IActionResult> send(string access_token)
        {
            using (var reader = new System.IO.StreamReader(Request.Body))
            {
                return Content(Wx.TemplateSend(access_token, await reader.ReadToEndAsync()), "application/json");
            }
        }
    }
}
