// Stand-in for the WeChat Work (企业微信) API client (Welnonex.WxWork.*): no network. It answers from the "wxwork"
// section of the stub directory file (setting WLN_STUB_DIRECTORY): a token only for its corpId/secret (kept in memory),
// "codes" maps a sign-in code to a userid (a member in "users") or, for a non-member, straight to an openid,
// and "users" gives each member's openid. new Client() uses the corpId/agentId/secret of that section.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Welnonex.WxWork.Response;

namespace Welnonex.WxWork
{
    public class Client
    {
        private static readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
        private readonly string corpId;
        private readonly string secret;

        public Client()
        {
            var dir = StubDirectory.Read("wxwork");
            corpId = (string)dir["corpId"];
            secret = (string)dir["secret"];
        }

        // agentId：取 token 只看 corpId 与 secret
        public Client(string corpId, string agentId, string secret)
        {
            this.corpId = corpId;
            this.secret = secret;
        }

        /// <summary>
        /// 访问凭证，corpId/secret 与目录不符时为空
        /// </summary>
        public string AccessToken
        {
            get
            {
                var dir = StubDirectory.Read("wxwork");
                if (string.IsNullOrEmpty(corpId) || corpId != (string)dir["corpId"] || secret != (string)dir["secret"])
                {
                    return "";
                }
                lock (tokens)
                {
                    var key = corpId + "#" + secret;
                    if (!tokens.ContainsKey(key))
                    {
                        tokens[key] = Guid.NewGuid().ToString("N");
                    }
                    return tokens[key];
                }
            }
        }

        public bool HasAccessToken
        {
            get { return !string.IsNullOrEmpty(AccessToken); }
        }

        /// <summary>
        /// 用授权码取成员 UserId（非成员取 OpenId）
        /// </summary>
        public ApiResult<GetUserinfoResponse> GetUserinfo(string code)
        {
            if (!HasAccessToken)
            {
                return new ApiResult<GetUserinfoResponse> { success = false, code = "40001", message = "invalid credential(40001)" };
            }
            var dir = StubDirectory.Read("wxwork");
            var value = string.IsNullOrEmpty(code) ? null : (string)dir["codes"]?[code];
            if (string.IsNullOrEmpty(value))
            {
                return new ApiResult<GetUserinfoResponse> { success = false, code = "40029", message = "invalid code(40029)" };
            }
            var data = FindUser(dir, value) != null ? new GetUserinfoResponse { UserId = value, OpenId = "" } : new GetUserinfoResponse { UserId = "", OpenId = value };
            return new ApiResult<GetUserinfoResponse> { success = true, code = "0", message = "ok", data = data };
        }

        /// <summary>
        /// 成员 userid 转 openid，失败为空
        /// </summary>
        public string ConvertToOpenid(string userid)
        {
            if (!HasAccessToken)
            {
                return "";
            }
            var user = FindUser(StubDirectory.Read("wxwork"), userid);
            return user == null ? "" : (string)user["openid"] ?? "";
        }

        private static JObject FindUser(JObject dir, string userid)
        {
            var users = dir["users"] as JArray ?? new JArray();
            return users.OfType<JObject>().FirstOrDefault(u => (string)u["userid"] == userid);
        }
    }
}

namespace Welnonex.WxWork.Response
{
    public class GetUserinfoResponse
    {
        public string UserId { get; set; }
        public string OpenId { get; set; }
    }
}
