// Stand-in for the DingTalk open-platform SDK (Welnonex.Dingtalk.*): no network. It answers from the "dingtalk"
// section of the stub directory file (setting WLN_STUB_DIRECTORY): a token only for the appKey/appSecret there
// (tokens kept in memory), "codes" maps a sign-in code to a userid, "departments"/"users" are the contacts
// directory (creating a user or department writes the file back).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Welnonex.Dingtalk.Models;

namespace Welnonex.Dingtalk
{
    public static class Settings
    {
        /// <summary>
        /// 代理地址（设置 DingWebroxy）
        /// </summary>
        public static string Webroxy
        {
            get { return Welnonex.Config.GetConfigs("DingWebroxy", ""); }
        }
    }

    /// <summary>
    /// 替身的公用部分：发 token、查授权码、查用户
    /// </summary>
    internal static class DingStub
    {
        private static readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
        internal const string BadKey = "不合法的corpid或corpsecret";

        internal static ApiResult<T> Fail<T>(int errcode, string errmsg)
        {
            return new ApiResult<T> { success = false, code = errcode.ToString(), message = errmsg + "(" + errcode + ")" };
        }

        // appKey/appSecret 与目录一致时发 token（同一 appKey 复用），否则 40089
        internal static ApiResult<string> Token(string appKey, string appSecret)
        {
            var dir = StubDirectory.Read("dingtalk");
            if (string.IsNullOrEmpty(appKey) || appKey != (string)dir["appKey"] || appSecret != (string)dir["appSecret"])
            {
                return Fail<string>(40089, BadKey);
            }
            lock (tokens)
            {
                if (!tokens.ContainsKey(appKey))
                {
                    tokens[appKey] = Guid.NewGuid().ToString("N");
                }
                return new ApiResult<string> { success = true, code = "0", message = "ok", data = tokens[appKey] };
            }
        }

        internal static bool ValidToken(string token)
        {
            lock (tokens)
            {
                return !string.IsNullOrEmpty(token) && tokens.ContainsValue(token);
            }
        }

        internal static JObject FindUser(JObject dir, string userid)
        {
            var users = dir["users"] as JArray ?? new JArray();
            return users.OfType<JObject>().FirstOrDefault(u => (string)u["userid"] == userid);
        }

        // 授权码换 userid：未知码 40078；userid 不在通讯录里 1002（非本组织成员）
        internal static ApiResult<string> UserIdByCode(string code)
        {
            var dir = StubDirectory.Read("dingtalk");
            var userid = string.IsNullOrEmpty(code) ? null : (string)dir["codes"]?[code];
            if (string.IsNullOrEmpty(userid))
            {
                return Fail<string>(40078, "不存在的临时授权码");
            }
            if (FindUser(dir, userid) == null)
            {
                return Fail<string>(1002, "用户不是当前组织的成员");
            }
            return new ApiResult<string> { success = true, code = "0", message = "ok", data = userid };
        }
    }

    public class Context
    {
        private readonly Dictionary<string, string> config;
        internal string AccessToken;
        public string Webroxy { get; set; }

        public Context(Dictionary<string, string> config)
        {
            this.config = config ?? new Dictionary<string, string>();
            Webroxy = Settings.Webroxy;
        }

        public Context(string accessToken, string webroxy)
        {
            config = new Dictionary<string, string>();
            AccessToken = accessToken;
            Webroxy = webroxy;
        }

        /// <summary>
        /// 获取应用 token，data = (token, 有效秒数)
        /// </summary>
        public ApiResult<Tuple<string, int>> GetAppToken()
        {
            string appKey, appSecret;
            config.TryGetValue("appKey", out appKey);
            config.TryGetValue("appSecret", out appSecret);
            var res = DingStub.Token(appKey, appSecret);
            if (!res.success)
            {
                return new ApiResult<Tuple<string, int>> { success = false, code = res.code, message = res.message };
            }
            AccessToken = res.data;
            // The 7200 is fixed, and in this stub the in-memory token never expires, unlike
            // DingTalk, whose access tokens lapse after that many seconds.
            return new ApiResult<Tuple<string, int>> { success = true, code = "0", message = "ok", data = Tuple.Create(res.data, 7200) };
        }
    }

    public class ClientContact
    {
        private readonly string appKey;
        private readonly string appSecret;
        private int statusCode;
        private string statusInfo = "";

        // apiServer：替身不走网络，不使用
        public ClientContact(string appKey, string appSecret, string apiServer)
        {
            this.appKey = appKey;
            this.appSecret = appSecret;
        }

        private ApiResult<T> Fail<T>(int errcode, string errmsg)
        {
            statusCode = errcode;
            statusInfo = errmsg;
            return DingStub.Fail<T>(errcode, errmsg);
        }

        private ApiResult<T> Ok<T>(T data)
        {
            statusCode = 0;
            statusInfo = "ok";
            return new ApiResult<T> { success = true, code = "0", message = "ok", data = data };
        }

        /// <summary>
        /// 获取 token，失败时为空，原因见 StatusCode()/StatusInfo()（40089 = AppKey/AppSecret 无效）
        /// </summary>
        public string GetToken()
        {
            var res = DingStub.Token(appKey, appSecret);
            statusCode = int.Parse(res.code);
            statusInfo = res.success ? "ok" : DingStub.BadKey;
            return res.success ? res.data : "";
        }

        public int StatusCode()
        {
            return statusCode;
        }

        public string StatusInfo()
        {
            return statusInfo;
        }

        public ApiResult<AuthUser> GetAuthUserByCode(string code)
        {
            if (string.IsNullOrEmpty(GetToken()))
            {
                return Fail<AuthUser>(statusCode, statusInfo);
            }
            var res = DingStub.UserIdByCode(code);
            if (!res.success)
            {
                statusCode = int.Parse(res.code);
                statusInfo = res.message;
                return new ApiResult<AuthUser> { success = false, code = res.code, message = res.message };
            }
            return Ok(new AuthUser { userid = res.data });
        }

        public ApiResult<UserDetail> GetUser(string userid)
        {
            if (string.IsNullOrEmpty(GetToken()))
            {
                return Fail<UserDetail>(statusCode, statusInfo);
            }
            var user = DingStub.FindUser(StubDirectory.Read("dingtalk"), userid);
            if (user == null)
            {
                return Fail<UserDetail>(60121, "找不到该用户");
            }
            return Ok(user.ToObject<UserDetail>());
        }

        /// <summary>
        /// 全部部门
        /// </summary>
        public ApiResult<List<Department>> GetDepartments()
        {
            if (string.IsNullOrEmpty(GetToken()))
            {
                return Fail<List<Department>>(statusCode, statusInfo);
            }
            var depts = StubDirectory.Read("dingtalk")["departments"] as JArray ?? new JArray();
            return Ok(depts.ToObject<List<Department>>());
        }

        /// <summary>
        /// 部门下的用户
        /// </summary>
        public ApiResult<List<UserDetail>> GetDepartmentUsers(long deptId)
        {
            if (string.IsNullOrEmpty(GetToken()))
            {
                return Fail<List<UserDetail>>(statusCode, statusInfo);
            }
            var dir = StubDirectory.Read("dingtalk");
            if (!HasDepartment(dir, deptId))
            {
                return Fail<List<UserDetail>>(60003, "部门不存在");
            }
            var users = (dir["users"] as JArray ?? new JArray()).ToObject<List<UserDetail>>();
            return Ok(users.Where(u => u.department != null && u.department.Contains(deptId)).ToList());
        }

        /// <summary>
        /// 新建用户，data = userid（未提供时自动生成）
        /// </summary>
        public ApiResult<string> CreateUser(UserDetail user)
        {
            if (string.IsNullOrEmpty(GetToken()))
            {
                return Fail<string>(statusCode, statusInfo);
            }
            ApiResult<string> result = null;
            StubDirectory.Update("dingtalk", dir =>
            {
                var users = dir["users"] as JArray;
                if (users == null)
                {
                    users = new JArray();
                    dir["users"] = users;
                }
                var userid = string.IsNullOrEmpty(user.userid) ? Guid.NewGuid().ToString("N").Substring(0, 12) : user.userid;
                if (string.IsNullOrEmpty(user.name) || string.IsNullOrEmpty(user.mobile) || user.department == null || user.department.Count == 0)
                {
                    result = Fail<string>(40035, "缺少参数 name/mobile/department");
                }
                else if (user.department.Any(d => !HasDepartment(dir, d)))
                {
                    result = Fail<string>(60003, "部门不存在");
                }
                else if (FindByMobile(users, user.mobile) != null)
                {
                    result = Fail<string>(60104, "手机号码在公司中已注册");
                }
                else if (DingStub.FindUser(dir, userid) != null)
                {
                    result = Fail<string>(60102, "UserID在公司中已存在");
                }
                else
                {
                    user.userid = userid;
                    users.Add(JObject.FromObject(user));
                    result = Ok(userid);
                    return true;
                }
                return false;
            });
            return result;
        }

        /// <summary>
        /// 新建部门，data = 部门 id
        /// </summary>
        public ApiResult<long> CreateDepartment(string name, long parentid)
        {
            if (string.IsNullOrEmpty(GetToken()))
            {
                return Fail<long>(statusCode, statusInfo);
            }
            ApiResult<long> result = null;
            StubDirectory.Update("dingtalk", dir =>
            {
                var depts = dir["departments"] as JArray;
                if (depts == null)
                {
                    depts = new JArray();
                    dir["departments"] = depts;
                }
                if (string.IsNullOrEmpty(name))
                {
                    result = Fail<long>(40035, "缺少参数 name");
                }
                else if (!HasDepartment(dir, parentid))
                {
                    result = Fail<long>(60004, "父部门不存在");
                }
                else if (depts.Any(d => (long)d["parentid"] == parentid && (string)d["name"] == name))
                {
                    result = Fail<long>(60008, "父部门下该部门名称已存在");
                }
                else
                {
                    var id = depts.Select(d => (long)d["id"]).DefaultIfEmpty(0).Max() + 1;
                    depts.Add(JObject.FromObject(new Department { id = id, name = name, parentid = parentid }));
                    result = Ok(id);
                    return true;
                }
                return false;
            });
            return result;
        }

        private static bool HasDepartment(JObject dir, long id)
        {
            var depts = dir["departments"] as JArray ?? new JArray();
            return depts.Any(d => (long)d["id"] == id);
        }

        private static JToken FindByMobile(JArray users, string mobile)
        {
            return users.FirstOrDefault(u => (string)u["mobile"] == mobile);
        }
    }
}

namespace Welnonex.Dingtalk.Models
{
    public class AuthUser
    {
        public string userid { get; set; }
    }

    public class UserDetail
    {
        public string userid { get; set; }
        public string name { get; set; }
        public string mobile { get; set; }
        public string avatar { get; set; }
        public string unionid { get; set; }
        public List<long> department { get; set; }
    }

    public class Department
    {
        public long id { get; set; }
        public string name { get; set; }
        public long parentid { get; set; }
    }
}

namespace Welnonex.Dingtalk.User
{
    public class UserInfo
    {
        public string UserId { get; set; }

        /// <summary>
        /// 用免登授权码取 userid，context 需带本替身发出的 token
        /// </summary>
        public static ApiResult<UserInfo> GetByCode(Context context, string code)
        {
            if (context == null || !DingStub.ValidToken(context.AccessToken))
            {
                return DingStub.Fail<UserInfo>(40014, "不合法的access_token");
            }
            var res = DingStub.UserIdByCode(code);
            if (!res.success)
            {
                return new ApiResult<UserInfo> { success = false, code = res.code, message = res.message };
            }
            return new ApiResult<UserInfo> { success = true, code = "0", message = "ok", data = new UserInfo { UserId = res.data } };
        }
    }
}
