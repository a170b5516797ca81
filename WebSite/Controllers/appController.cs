/*
 * Serves the API that registered apps call, with every lookup scoped to a tenant key resolved from
 * the request's host name. Each request first passes through OnActionExecuting. It reads the app
 * code, resolves the tenant key and, when that key reports no error, checks a time-stamped MD5
 * signature against the app's tokens before the action runs. Actions then read or write tenant
 * data through the shared Database context and fill the shared Result object. enroll creates or
 * updates an app together with its menus, authorities and enums; other actions resolve settings,
 * labels and enums, answer permission and account queries, list organs, and relay messages to
 * WeChat and DingTalk. The "userid@recordid" value returned by dingtalk_workrecord_add is the
 * record format that dingtalk_workrecord_update accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Welnonex;
using Welnonex.Dingtalk.Models;
using static Welnonex.OpenApi.Wx;
using WebSite.Models;

namespace WebSite.Controllers
{
    /// <summary>
    /// AppHub接口
    /// </summary>
    public class appController : XCoreController
    {
        /// <summary>
        /// App code taken from the "app" query parameter in OnActionExecuting; every action filters
        /// its rows by this code together with wkey.wkey.
        /// </summary>
        protected string iapp = "";
        /// <summary>
        /// Data context used by the filter and the action of the same request; actions call
        /// SaveChanges on it themselves.
        /// </summary>
        protected MyContext Database = new MyContext();
        /// <summary>
        /// Tenant key resolved from the request host. A non-empty Content is treated as an error
        /// text and stops the request, while wkey.wkey is the tenant value stored on every row.
        /// </summary>
        protected wKey wkey;
        /// <summary>
        /// Tokens of the calling app, loaded only on the signature path of the filter. check and
        /// enroll read index 1 as a second token that is appended after a colon in the cached token
        /// value.
        /// </summary>
        private string[] tokens = new string[0];
        /// <summary>
        /// Response object shared by most actions. ASP.NET Core creates a controller per request,
        /// so its contents belong to the current request only; it starts with success false and is
        /// filled in step by step.
        /// </summary>
        protected ApiResult<string> Result = new ApiResult<string>();
        /// <summary>
        /// 过滤器
        /// </summary>
        /// <param name="filterContext"></param>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // A missing "app" parameter leaves iapp empty, which is rejected below before the
            // tenant key is even looked at.
            iapp = Request.Query.ContainsKey("app") ? Request.Query["app"].ToString() : "";
            //根据当前访问的域名编码，用于区分wlniao/AppCenter中的OEM信息
            wkey = wKey.Get(Request.Host.Host, null);
            // Setting filterContext.Result in any branch short-circuits the action;
            // base.OnActionExecuting is reached only when the signature matches one of the app's
            // tokens.
            if (string.IsNullOrEmpty(iapp))
            {
                filterContext.Result = new JsonResult(new StatusResult<bool, string>(false, "应用标识无效，请确认xApp参数配置是否正确"));
            }
            else if (string.IsNullOrEmpty(wkey.Content))
            {
                // The timespan is a Unix time in seconds. A missing or non-numeric value is passed
                // to Welnonex.Convert.ToLong, which decides the result, and an old enough value is
                // rejected below.
                var timespan = Request.Query.ContainsKey("timespan") ? Request.Query["timespan"].ToString() : "";
                // Requests older than one hour are refused: with now at T, a timespan of T-3601
                // fails and T-3600 passes. No upper bound is checked, so a timespan in the future
                // is accepted.
                if (Welnonex.Convert.ToLong(timespan) < DateTools.GetUnix() - 3600)
                {
                    // This branch serialises Result as plain content instead of a JsonResult,
                    // unlike the other error branches.
                    Result.message = "request is expired";
                    ContentResult rlt = new ContentResult() { Content = Welnonex.Serialization.Json.ToString(Result) };
                    filterContext.Result = rlt;
                    return;
                }
                // The signature is compared as an exact, case-sensitive string, so the caller must
                // produce the same text form as Encryptor.Md5Encryptor32.
                var sig = Request.Query.ContainsKey("sig") ? Request.Query["sig"].ToString() : "";
                // Collects every query parameter, including sig itself, so that they can be put
                // into key order before building the string that is signed.
                var kv = new List<KeyValuePair<string, string>>();
                foreach (string k in Request.Query.Keys)
                {
                    kv.Add(new KeyValuePair<string, string>(k, Request.Query[k]));
                }
                // Keys are ordered with string.CompareTo, a culture-aware comparison. For query
                // app=crm&timespan=100&sig=x the order is app, sig, timespan.
                kv.Sort((KeyValuePair<string, string> small, KeyValuePair<string, string> big) =>
                {//使用自定义排序完成参数列表字母顺序排序
                    return small.Key.CompareTo(big.Key);
                });
                // Only the values are concatenated, without keys or separators. In the example
                // above, the check string becomes "crm100" because sig is skipped.
                var checkString = new System.Text.StringBuilder();
                foreach (KeyValuePair<string, string> p in kv)
                {//按顺续拼接参数
                    // Empty values are skipped as well as sig, so a parameter sent with an empty
                    // value does not change the signature.
                    if (!string.IsNullOrEmpty(p.Value) && p.Key != "sig")
                    {
                        checkString.Append(p.Value);
                    }
                }
                // The app's tokens come from Models.App for this tenant and app. An empty array
                // means the app has no token and the request is rejected.
                tokens = Models.App.GetToken(wkey.wkey, iapp, Database);
                var checkstr = checkString.ToString();
                // The signature must equal MD5(checkstring + tokens[0]); when that fails,
                // MD5(checkstring + tokens[1]) is tried as an alternative, so either of the two
                // tokens can sign a request.
                if (tokens.Length == 0)
                {
                    this.Result.message = "api token error";
                    filterContext.Result = new JsonResult(this.Result);
                }
                else if (sig != Encryptor.Md5Encryptor32(checkstr + tokens[0]))
                {
                    // Reached only when the first token did not match; a single-token app fails
                    // here at once because tokens.Length is below 2.
                    if (tokens.Length < 2 || sig != Encryptor.Md5Encryptor32(checkstr + tokens[1]))
                    {
                        this.Result.message = "api token error";
                        filterContext.Result = new JsonResult(this.Result);
                    }
                    else
                    {
                        // The second token matched, so the action runs just as it does on a
                        // first-token match.
                        base.OnActionExecuting(filterContext);
                    }
                }
                else
                {
                    base.OnActionExecuting(filterContext);
                }
            }
            else
            {//wkey无效
                // The text that the tenant key lookup reported is passed back to the caller as the
                // failure message.
                filterContext.Result = new JsonResult(new StatusResult<bool, string>(false, wkey.Content));
            }
        }
        /// <summary>
        /// 验证接口地址
        /// </summary>
        /// <returns></returns>
        public IActionResult check()
        {
            // success is true even when the app is not installed; the caller tells the cases apart
            // by message being "install" or "uninstall", and data always carries the tenant key.
            Result.success = true;
            Result.data = wkey.wkey;
            // An app counts as installed when a row exists for this tenant and app code; code then
            // carries the app's stored token.
            var app = Database.App.Where(a => a.wkey == wkey.wkey && a.app == iapp).FirstOrDefault();
            if (app == null)
            {
                Result.message = "uninstall";
            }
            else
            {
                Result.message = "install";
                Result.code = app.token;
                // Refreshes the cached token pair "apptoken:secondtoken" in Models.App.tokens. If
                // the app has fewer than two tokens, indexing tokens[1] throws, the empty catch
                // swallows it and the cache stays as it was.
                try
                {
                    Models.App.tokens[wkey.wkey + iapp] = app.token + ":" + tokens[1];
                }
                catch { }
            }
            return Json(Result);
        }
        /// <summary>
        /// 第三方应用注册接口方法
        /// </summary>
        /// <returns></returns>
        public IActionResult enroll()
        {
            // App codes listed in Models.App.SystemApp are refused, so an external app cannot
            // enroll under such a code.
            if (Models.App.SystemApp.Contains(iapp))
            {
                Result.message = "“" + iapp + "”为保留字段，不允许注册第三方应用";
                return Json(Result);
            }
            // Name, host, sort and https come from the request form; on update they overwrite the
            // stored values, including with empty strings.
            var name = PostRequest("name", "");
            var host = PostRequest("host", "");
            // A negative sort is stored as 0 in both the create and the update branch.
            var sort = PostRequestInt("sort");
            // Enrollment is an upsert keyed by tenant and app code. A new app gets a random
            // 32-character token, while an existing app keeps its token, so repeat enrollments do
            // not change the secret that clients hold.
            Models.App app = Database.App.Where(a => a.wkey == wkey.wkey && a.app == iapp).FirstOrDefault();
            if (app == null)
            {
                app = new Models.App()
                {
                    id = Database.NewId(),
                    wkey = wkey.wkey,
                    app = iapp,
                    name = name,
                    host = host,
                    sort = sort < 0 ? 0 : sort,
                    https = PostRequestInt("https"),
                    token = Welnonex.Text.StringUtil.CreateRndStrE(32)
                };
                Database.Add(app);
            }
            else
            {
                // Only descriptive fields are changed on re-enrollment; id, wkey, app and token
                // stay as they were.
                app.name = name;
                app.host = host;
                app.sort = sort < 0 ? 0 : sort;
                app.https = PostRequestInt("https");
                Database.Update(app);
            }
            // All menus and authorities of this app are removed before the request body is read,
            // so each enrollment replaces them completely. A request without a POST body therefore
            // leaves the app with no menus or authorities once the changes are saved.
            Database.AppMenu.RemoveRange(Database.AppMenu.Where(a => a.wkey == wkey.wkey && a.app == iapp).ToArray());
            Database.Authority.RemoveRange(Database.Authority.Where(a => a.wkey == wkey.wkey && a.app == iapp).ToArray());
            // The JSON body carries the enums, menus and authorities, each list optional; a null
            // list or a body that deserialises to null skips that part.
            if (Request.Body.CanRead && Request.Method == "POST")
            {
                // The types Enum, AppMenu and Authority here are the nested request classes
                // declared below; the database entities are written as Models.Enum, Models.AppMenu
                // and Models.Authority to tell them apart.
                var enroll = Newtonsoft.Json.JsonConvert.DeserializeObject<Enroll>(GetPostString());
                if (enroll != null && enroll.enums != null)
                {
                    // The sort counter restarts at 1 on every enrollment and advances only when a
                    // new enum is inserted, so existing enums keep their old sort and new ones are
                    // numbered in body order.
                    sort = 1;
                    foreach (Enum item in enroll.enums)
                    {
                        // Enums are upserted by key rather than deleted first, so keys missing
                        // from the body stay in the table with their previous state.
                        Models.Enum e = Database.Enum.Where(a => a.wkey == wkey.wkey && a.app == iapp && a.key == item.key).FirstOrDefault();
                        if (e == null)
                        {
                            // A new enum's parent is its key up to the last '-'. For example,
                            // "order-status-paid" gets parent "order-status", and "order" with no
                            // dash gets "". getenumlist relies on this to list sibling enums.
                            Database.Add(new Models.Enum()
                            {
                                id = Guid.NewGuid().ToString(),
                                wkey = wkey.wkey,
                                app = iapp,
                                key = item.key,
                                label = item.label,
                                description = item.description,
                                parent = item.key.IndexOf('-') < 0 ? "" : item.key.Substring(0, item.key.LastIndexOf('-')),
                                sort = sort++,
                                state = 1,
                                system = 1
                            });
                        }
                        else
                        {
                            // An existing enum gets its label and description refreshed and is
                            // switched back on with state 1; key, parent, sort and system are left
                            // as they are.
                            e.label = item.label;
                            e.description = item.description;
                            e.state = 1;
                            Database.Update(e);
                        }
                    }
                }
                // Menus are inserted fresh because the previous ones were removed above; each
                // missing field gets a default value.
                if (enroll != null && enroll.menus != null)
                {
                    foreach (AppMenu m in enroll.menus)
                    {
                        // A menu without a code gets a generated id as its code, and a link of "/"
                        // is stored as an empty link.
                        Database.Add(new Models.AppMenu()
                        {
                            id = Guid.NewGuid().ToString(),
                            app = iapp,
                            wkey = wkey.wkey,
                            code = string.IsNullOrEmpty(m.code) ? Database.NewId() : m.code,
                            name = string.IsNullOrEmpty(m.name) ? "xApp菜单" : m.name,
                            icon = string.IsNullOrEmpty(m.icon) ? "" : m.icon,
                            link = string.IsNullOrEmpty(m.link) || m.link == "/" ? "" : m.link,
                            appto = string.IsNullOrEmpty(m.appto) ? "" : m.appto,
                            parent = string.IsNullOrEmpty(m.parent) ? "" : m.parent,
                            authority = string.IsNullOrEmpty(m.authority) ? "" : m.authority,
                            sort = m.sort
                        });
                    }
                }
                //注册应用权限列表
                if (enroll != null && enroll.authoritys != null)
                {
                    // Authorities without a code are dropped. Any type other than 2 is stored as
                    // 1, and a missing name falls back to a fixed label.
                    foreach (Authority a in from a in enroll.authoritys where string.IsNullOrEmpty(a.code) == false select a)
                    {
                        Database.Add(new Models.Authority()
                        {
                            id = Guid.NewGuid().ToString(),
                            app = iapp,
                            wkey = wkey.wkey,
                            type = a.type == 2 ? 2 : 1,
                            code = a.code,
                            name = string.IsNullOrEmpty(a.name) ? "iApp权限点" : a.name,
                            description = string.IsNullOrEmpty(a.description) ? "" : a.description
                        });
                    }
                }
            }
            // SaveChanges returns the number of rows written, removals included; zero is reported
            // as a failed registration.
            if (Database.SaveChanges() > 0)
            {
                Result.success = true;
                Result.message = "应用注册成功";
                Result.data = app.token;
                // Updates the token cache just as check does: "apptoken:secondtoken" when the
                // caller's app has two tokens, otherwise the app token alone.
                Models.App.tokens[wkey.wkey + iapp] = tokens.Length > 1 ? app.token + ":" + tokens[1] : app.token;
            }
            else
            {
                Result.message = "应用注册失败";
            }
            return Json(Result);
        }
        /// <summary>
        /// Shape of the enrollment JSON body; the properties are matched by name when Newtonsoft
        /// deserialises the body.
        /// </summary>
        public class Enroll
        {
            public List<Enum> enums { get; set; }
            public List<AppMenu> menus { get; set; }
            public List<Authority> authoritys { get; set; }
        }
        /// <summary>
        /// Enum entry as sent by the app; parent, sort and state are worked out server-side.
        /// </summary>
        public class Enum
        {
            public string key { get; set; }
            public string label { get; set; }
            public string description { get; set; }
        }
        /// <summary>
        /// Menu entry as sent by the app; parent and authority are stored as given, and an empty
        /// value becomes "".
        /// </summary>
        public class AppMenu
        {
            public string code { get; set; }
            public string name { get; set; }
            public string icon { get; set; }
            public string link { get; set; }
            public string appto { get; set; }
            public string parent { get; set; }
            public string authority { get; set; }
            public int sort { get; set; }
        }
        /// <summary>
        /// Authority entry; type is normalised to 1 or 2 when it is stored.
        /// </summary>
        public class Authority
        {
            public int type { get; set; }
            public string code { get; set; }
            public string name { get; set; }
            public string description { get; set; }
        }
        /// <summary>
        /// 验证用户是否拥有指定权限代码对应的权限
        /// </summary>
        /// <returns></returns>
        public IActionResult permission()
        {
            // sid names the account to check; code may hold several authority codes, which are
            // split with SplitBy when the failure message is built.
            var sid = PostRequest("sid");
            var code = PostRequest("code");
            // Missing input returns success false, while a completed check always returns success
            // true with the verdict in data, so callers must read data rather than success.
            if (string.IsNullOrEmpty(sid))
            {
                return Json(new ApiResult<bool>() { message = "未指定要校验权限的账号" });
            }
            if (string.IsNullOrEmpty(code))
            {
                return Json(new ApiResult<bool>() { message = "未指定要校验的权限代码" });
            }
            // The system-level decision for this tenant is delegated entirely to
            // Models.Permission.ForSystem.
            var istate = Models.Permission.ForSystem(wkey.wkey, sid, code, Database);
            var msg = "权限验证通过";
            // On denial, the codes are turned into authority names of this tenant, across every
            // app, for the message. If no code matches a name, the raw code text is shown instead.
            if (!istate)
            {
                string[] codes = code.SplitBy();
                var codename = Welnonex.Text.StringUtil.Join((from o in Database.Authority where o.wkey == wkey.wkey && codes.Contains(o.code) select o.name).ToArray());
                msg = "您暂未获取“" + (string.IsNullOrEmpty(codename) ? code : codename) + "”权限，如需获取请联系管理员";
            }
            return Json(new ApiResult<bool>() { data = istate, success = true, message = msg });
        }
        /// <summary>
        /// 验证用户是否拥有指定机构编码下的某个宽泛权限代码对应的权限
        /// </summary>
        /// <returns></returns>
        public IActionResult permissionorgan()
        {
            // With no code, the endpoint checks whether the account may access the organ; with a
            // code, it checks that permission within the organ's scope.
            var sid = PostRequest("sid");
            var code = PostRequest("code");
            var iorgan = PostRequest("organ");
            if (string.IsNullOrEmpty(sid))
            {
                return Json(new ApiResult<bool>() { message = "未指定要校验权限的账号" });
            }
            if (string.IsNullOrEmpty(code))
            {//如果未指定权限代码，则验证账号是否有权访问该机构
                // The missing-organ message uses the tenant's own label for "organ" from
                // Models.Label, so the wording follows each tenant's naming.
                if (string.IsNullOrEmpty(iorgan))
                {
                    return Json(new ApiResult<bool>() { message = "未指定要校验的" + Models.Label.GetName(wkey.wkey, "organ") });
                }
                // The organ-only overload of ForOrgan is used when no code was sent; the result is
                // reported as data with success true.
                var istate = Models.Permission.ForOrgan(wkey.wkey, sid, iorgan, Database);
                var msg = "权限验证通过";
                if (!istate)
                {
                    // The denial message embeds the organ's name, which is empty when no organ
                    // with this id exists for the tenant.
                    msg = "您暂未获取" + Database.Organ.Where(o => o.id == iorgan && o.wkey == wkey.wkey).Select(o => o.name).FirstOrDefault() + "相关操作权限，如需获取请联系管理员";
                }
                return Json(new ApiResult<bool>() { data = istate, success = true, message = msg });
            }
            else
            {//否则验证账号是否拥有指定机构范围内某个权限代码对应的权限
                // In this branch the organ may be empty, because only the code was required above;
                // the outcome is left to the five-argument ForOrgan.
                var istate = Models.Permission.ForOrgan(wkey.wkey, sid, iorgan, code, Database);
                var msg = "权限验证通过";
                if (!istate)
                {
                    // Builds the same name-based denial message as permission, falling back to the
                    // raw code when no authority name matches.
                    string[] codes = code.SplitBy();
                    var codename = Welnonex.Text.StringUtil.Join((from o in Database.Authority where o.wkey == wkey.wkey && codes.Contains(o.code) select o.name).ToArray());
                    msg = "您暂未获取“" + (string.IsNullOrEmpty(codename) ? code : codename) + "”权限，如需获取请联系管理员";
                }
                return Json(new ApiResult<bool>() { data = istate, success = true, message = msg });
            }
        }
        /// <summary>
        /// 验证登录并获取sessionToken
        /// </summary>
        /// <returns></returns>
        public IActionResult login()
        {
            // pwdcode is passed on unchanged; how it is checked is decided by
            // Models.Account.Login.
            var account = PostRequest("account");
            var pwdcode = PostRequest("pwdcode");
            // An explicit clientip form value overrides the caller's own address, so a server that
            // proxies a user's login can pass on the user's IP.
            var clientip = PostRequest("clientip", ClientIP);
            // Returns the result of Models.Account.Login as is, with no wrapping.
            return Json(Models.Account.Login(wkey.wkey, account, pwdcode, clientip, this.Database));
        }
        /// <summary>
        /// 获取会话状态
        /// </summary>
        /// <returns></returns>
        public IActionResult wsession()
        {
            // key is the session key saved on the account; an account is found only within the
            // current tenant.
            var key = GetRequest("key");
            if (string.IsNullOrEmpty(key))
            {
                return Json(new StatusResult<bool, string>(false, "key is missing"));
            }
            // AsEnumerable makes FirstOrDefault run in memory after the database filter.
            var account = string.IsNullOrEmpty(key) ? null : Database.Account.Where(o => o.sessionkey == key && o.wkey == wkey.wkey).AsEnumerable().FirstOrDefault();
            if (account == null)
            {
                return Json(new StatusResult<bool, string>(false, "key is invalid"));
            }
            // sessiontos holds up to two values separated in the SplitBy format: the first is
            // returned as sessionto and the second as sessionfrom, and a missing part becomes "".
            var tos = string.IsNullOrEmpty(account.sessiontos) ? new string[0] : account.sessiontos.SplitBy();
            // The response is flat rather than an ApiResult, with success and message placed next
            // to the account fields.
            return Json(new
            {
                account.sid,
                account.name,
                account.wkey,
                account.account,
                account.department,
                sessionto = tos.Length > 0 ? tos[0] : "",
                sessionfrom = tos.Length > 1 ? tos[1] : "",
                message = "success",
                success = true
            });
        }
        /// <summary>
        /// 获取账号基本信息
        /// </summary>
        /// <returns></returns>
        public IActionResult getaccount()
        {
            // sid takes precedence; mobile is used only when sid is missing and is matched against
            // the account field, not against telphone.
            var sid = GetRequest("sid");
            Models.Account account = null;
            // When both sid and mobile are empty, account stays null and the failure branch below
            // answers.
            if (string.IsNullOrEmpty(sid))
            {
                string mobile = GetRequest("mobile");
                if (string.IsNullOrEmpty(mobile) == false)
                {
                    account = Database.Account.Where(o => o.account == mobile && o.wkey == wkey.wkey).AsEnumerable().FirstOrDefault();
                }
            }
            else
            {
                account = Database.Account.Where(o => o.sid == sid && o.wkey == wkey.wkey).AsEnumerable().FirstOrDefault();
            }
            // A row without a sid is treated the same as no row at all.
            if (account == null || string.IsNullOrEmpty(account.sid))
            {
                return Json(new ApiResult<object>() { message = "账号信息获取失败" });
            }
            var rlt = new ApiResult<object>() { success = true, message = "success" };
            // A null avatar falls back to a protocol-relative URL on the current host, so the
            // browser loads the default image over the page's own scheme.
            rlt.data = new
                {
                    account.sid,
                    account.name,
                    account.account,
                    account.position,
                    account.telphone,
                    account.department,
                    account.jobnumber,
                    account.wxopenid,
                    account.wxuserid,
                    account.dinguserid,
                    avatar = account.avatar ?? "//" + Request.Host.Host + "/oem/avatar.jpg"
                };
            return Json(rlt);
        }
        /// <summary>
        /// 获取应用域名
        /// </summary>
        /// <returns></returns>
        public IActionResult apphost()
        {
            // The app code is lower-cased before lookup, so stored app codes must be lower-case to
            // match here.
            var appcode = GetRequest("appcode").ToLower();
            // An app without a host is reported as not found, the same as a missing app.
            var app = Database.App.Where(a => a.wkey == wkey.wkey && a.app == appcode).FirstOrDefault();
            if (app == null || string.IsNullOrEmpty(app.host))
            {
                return Json(new ApiResult<string>() { message = "app not found" });
            }
            else
            {
                return Json(new ApiResult<string>() { success = true, message = "success", data = (app.https > 0 ? "https://" : "http://") + app.host + "?ihost=" + Request.Host.Host });
            }
        }
        /// <summary>
        /// 参数配置接口
        /// </summary>
        /// <returns></returns>
        public IActionResult setting()
        {
            // key selects the setting; value acts both as the initial value when the setting is
            // missing and as the fallback when the stored value is empty.
            var key = GetRequest("key");//参数键
            var value = GetRequest("value");//可选参数，缺失参数时添加参数
            if (string.IsNullOrEmpty(key))
            {
                Result.message = "key is missing";
            }
            else
            {
                // Lookup order is this app's own setting, then a common setting whose app is
                // empty, then a setting with this key under any other app; the first match wins.
                Models.Setting setting = Database.Setting.Where(o => o.wkey == wkey.wkey && o.key == key && o.app == iapp).FirstOrDefault();
                if (setting == null)
                {
                    setting = Database.Setting.Where(o => o.wkey == wkey.wkey && o.key == key && string.IsNullOrEmpty(o.app)).FirstOrDefault();
                    if (setting == null)
                    {//应用私有参数不存在，查找公共参数
                        setting = Database.Setting.Where(o => o.wkey == wkey.wkey && o.key == key && string.IsNullOrEmpty(o.app) == false).FirstOrDefault();
                    }
                }
                // An unknown key is created as a private setting of the calling app, so a later
                // call with a different value still returns the first one stored.
                if (setting == null)
                {
                    // Saved at once, because the action otherwise ends without calling
                    // SaveChanges.
                    Database.Add(new Models.Setting() { id = Database.NewId(), wkey = wkey.wkey, app = iapp, key = key, value = string.IsNullOrEmpty(value) ? "" : value, description = "" });
                    Database.SaveChanges();
                    Result.success = true;
                    Result.message = "";
                    Result.data = value;
                }
                else
                {
                    Result.success = true;
                    Result.message = setting.description;
                    // The stored description is returned as the message, and an empty stored value
                    // is replaced by the value sent by the caller.
                    Result.data = string.IsNullOrEmpty(setting.value) ? value : setting.value;
                }
                // The two payment keys get extra checks after the value has been resolved, so a
                // created or fallback value is checked too.
                if (key == "WxPayId" || key == "AliPayFor")
                {//收款账号验证
                    // An empty merchant value turns the result into a failure, even when the
                    // setting row has just been created.
                    if (string.IsNullOrEmpty(Result.data))
                    {
                        Result.success = false;
                        Result.message = "收款商户（" + key + "）未设置!";
                    }
                    else if (string.IsNullOrEmpty(wkey.wepay) == false && wkey.wepay.Contains(Result.data) == false)
                    {
                        // When the tenant key has a non-empty wepay list, the value must occur
                        // inside that text; string.Contains performs a substring test, not a
                        // comparison of list items.
                        Result.success = false;
                        Result.message = "商户号白名单验证失败，请检查（" + key + "）参数配置是否正确!";
                    }
                }
            }
            return Json(Result);
        }
        /// <summary>
        /// 获取标签
        /// </summary>
        /// <returns></returns>
        public IActionResult getlabel()
        {
            // label is optional and is used only to create a missing label or to fill in an empty
            // stored one.
            var key = GetRequest("key");
            var label = GetRequest("label");//可选参数，缺失标签时添加标签
            if (string.IsNullOrEmpty(key))
            {
                Result.message = "key is missing";
            }
            else
            {
                // Same three-step lookup as setting: the app's own label, then a common label,
                // then the same key under any other app.
                Models.Label data = Database.Label.Where(o => o.wkey == wkey.wkey && o.key == key && o.app == iapp).FirstOrDefault();
                if (data == null)
                {
                    data = Database.Label.Where(o => o.wkey == wkey.wkey && o.key == key && string.IsNullOrEmpty(o.app)).FirstOrDefault();
                    if (data == null)
                    {//应用私有标签不存在，查找公共标签
                        data = Database.Label.Where(o => o.wkey == wkey.wkey && o.key == key && string.IsNullOrEmpty(o.app) == false).FirstOrDefault();
                    }
                }
                if (data == null)
                {
                    // Without a label to create, a missing key still returns success true, with
                    // data left empty and message "not found key".
                    if (string.IsNullOrEmpty(label))
                    {
                        Result.success = true;
                        Result.message = "not found key";
                    }
                    else
                    {
                        // Creates the label under the calling app and saves it right away.
                        Database.Add(new Models.Label() { id = Database.NewId(), wkey = wkey.wkey, app = iapp, key = key, label = label });
                        Database.SaveChanges();
                        Result.success = true;
                        Result.message = "success";
                        Result.data = label;
                    }
                }
                else
                {
                    Result.success = true;
                    Result.message = "success";
                    // A stored empty label falls back to the label text sent by the caller.
                    Result.data = string.IsNullOrEmpty(data.label) ? label : data.label;
                }
            }
            return Json(Result);
        }
        /// <summary>
        /// 获取枚举
        /// </summary>
        /// <returns></returns>
        public IActionResult getenum()
        {
            // Only a single enum is returned; sibling lists are served by getenumlist.
            var key = GetRequest("key");
            if (string.IsNullOrEmpty(key))
            {
                Result.message = "key is missing";
            }
            else
            {
                // Uses the same three-step lookup as setting and getlabel. The state of the enum
                // is not checked, so disabled enums are returned as well.
                Models.Enum enumr = Database.Enum.Where(o => o.wkey == wkey.wkey && o.key == key && o.app == iapp).FirstOrDefault();
                if (enumr == null)
                {
                    enumr = Database.Enum.Where(o => o.wkey == wkey.wkey && o.key == key && string.IsNullOrEmpty(o.app)).FirstOrDefault();
                    if (enumr == null)
                    {//应用私有枚举不存在，查找公共枚举
                        enumr = Database.Enum.Where(o => o.wkey == wkey.wkey && o.key == key && string.IsNullOrEmpty(o.app) == false).FirstOrDefault();
                    }
                }
                // The enum is returned through a new ApiResult<object>, because Result is typed
                // for string data.
                if (enumr != null)
                {
                    return Json(new ApiResult<object>() { success = true, message = "success", data = new { enumr.app, enumr.key, enumr.label, enumr.description, enumr.sort } });
                }
                // Reached only when none of the three lookups found the key.
                Result.message = "key is not found";
            }
            return Json(Result);
        }
        /// <summary>
        /// 获取相同父级编码下的枚举列表
        /// </summary>
        /// <returns></returns>
        public IActionResult getenumlist()
        {
            string organ = GetRequest("organ");//未来版本功能扩展：新版本将支持租户机构层级的枚举定义
            // parent is the key prefix derived at enrollment, e.g. "order-status" lists
            // "order-status-paid" and its siblings.
            string parent = GetRequest("parent");
            if (string.IsNullOrEmpty(parent))
            {
                Result.message = "parent is missing";
            }
            else
            {
                // The base filter keeps enums of this tenant with the given parent and a positive
                // state; each lookup step adds an app condition with exp.And.
                Expression<Func<Models.Enum, bool>> exp = a => a.wkey == wkey.wkey && a.parent == parent && a.state > 0;
                //定义优化，必须系统先加载应用定义，每个wKey最后使用应用定义和通用定义替代缺省定义
                var list = Database.Enum.Where(exp.And(a => a.app == iapp)).ToList();
                // The fallback picks one whole tier: the app's own list if it has any rows, else
                // the common list, else other apps' lists; the tiers are never merged.
                if (list == null || list.Count == 0)
                {
                    list = Database.Enum.Where(exp.And(a => string.IsNullOrEmpty(a.app))).ToList();
                    if (list == null || list.Count == 0)
                    {
                        list = Database.Enum.Where(exp.And(a => string.IsNullOrEmpty(a.app) == false)).ToList();
                    }
                }
                var rows = new List<object>();
                // Rows are returned in ascending sort order, which for enrolled enums follows the
                // order in which they were first registered.
                foreach (Models.Enum row in list.OrderBy(a => a.sort))
                {
                    rows.Add(new { row.app, row.key, row.label, row.description, row.sort });
                }
                return Json(new ApiResult<object>() { success = true, message = "success", data = rows });
            }
            return Json(Result);
        }
        /// <summary>
        /// 获取机构信息
        /// </summary>
        /// <returns></returns>
        public IActionResult getorgan()
        {
            // id is the organ id; it is also sent back as code in the response.
            var id = GetRequest("id");
            if (string.IsNullOrEmpty(id))
            {
                Result.message = "organ id is missing";
            }
            else
            {
                // Ordering by state descending makes the row with the highest state win when
                // several rows share the id.
                var organ = Database.Organ.Where(a => a.wkey == wkey.wkey && a.id == id).OrderByDescending(a => a.state).FirstOrDefault();
                // A negative state is treated as deleted and reported as not found.
                if (organ == null || organ.state < 0)
                {
                    Result.message = "organ is not found";
                }
                else
                {
                    // A state of 1 is reported as "success" and any other non-negative state as
                    // "disabled", but the data is returned in both cases. An empty fullname falls
                    // back to name.
                    return Json(new ApiResult<object>() { success = true, message = organ.state == 1 ? "success" : "disabled", data = new { organ.id, organ.key, organ.name, code = organ.id, fullname = string.IsNullOrEmpty(organ.fullname) ? organ.name : organ.fullname, organ.parent, organ.type, organ.sort } });
                }
            }
            return Json(Result);
        }
        /// <summary>
        /// 获取机构名称
        /// </summary>
        /// <returns></returns>
        public IActionResult getorganname()
        {
            // ids is a list in the SplitBy format; organs are matched by id within the tenant.
            var ids = GetRequest("ids").SplitBy();
            // No ids gives success with empty data instead of an error.
            if (ids.Length == 0)
            {
                return Json(new { success = true, data = "" });
            }
            // Names are joined in the order the database returns them, which need not follow the
            // order of ids; unknown ids are left out.
            return Json(new { success = true, data = Welnonex.Text.StringUtil.Join((from a in Database.Organ where a.wkey == wkey.wkey && ids.Contains(a.id) select a.name).ToArray()) });
        }
        /// <summary>
        /// 获取机构列表
        /// </summary>
        /// <returns></returns>
        public IActionResult getorganlist()
        {
            // sid, if given, limits the result to organs the account is linked to; parent chooses
            // which organs are considered at all.
            var sid = PostRequest("sid");//用于指定查询指定用户有权限的机构列表
            var parent = PostRequest("parent");
            var list = new List<dynamic>();
            var organKeys = new List<string>();
            // Organs with a negative state, that is deleted ones, are always excluded.
            var organs = Database.Organ.Where(o => o.wkey == wkey.wkey && o.state >= 0);
            // An empty parent selects top-level organs, "all" selects every organ, and any other
            // value selects the children of that parent.
            if (string.IsNullOrEmpty(parent))
            {
                organs = organs.Where(o => string.IsNullOrEmpty(o.parent));//不指定父类的情况下，返回所以没有父类的（顶级）组织列表
            }
            else if (parent != "all")
            {
                // With a specific parent, extra ids can add organs from anywhere in the tree next
                // to the children.
                var ids = PostRequest("ids").SplitBy();
                if (ids.Length > 0)
                {
                    organs = organs.Where(o => o.parent == parent || ids.Contains(o.id));//查询指定父级下的组织列表，和指定关联的组织列表
                }
                else
                {
                    organs = organs.Where(o => o.parent == parent);
                }
            }
            // The query runs here; the permission checks below work on this in-memory list.
            var organList = organs.ToList();
            // Links are gathered in stages and a later stage runs only while fewer organs are
            // covered than were found. Stage one uses active permission rows, stage two organ role
            // rows, and stage three the account's own department.
            if (organList.Count > 0 && string.IsNullOrEmpty(sid) == false)
            {//指定账号时查询账号有权限的数据
                var organIds = (from o in organList select o.id).ToArray();
                // Only permissions with a positive state count; Distinct keeps each organ once in
                // this stage.
                organKeys.AddRange((from o in Database.Permission where o.sid == sid && organIds.Contains(o.organ) && o.wkey == wkey.wkey && o.state > 0 select o.organ).Distinct().ToArray());
                if (organKeys.Count < organList.Count)
                {
                    // The Distinct call covers only this stage, so the count on the next line
                    // applies Distinct again over both stages.
                    organKeys.AddRange((from o in Database.OrganRole where o.sid == sid && organIds.Contains(o.organ) && o.wkey == wkey.wkey select o.organ).Distinct().ToArray());
                }
                if (organKeys.Distinct().Count() < organList.Count)
                {
                    // The department is added without checking that it is in organList; the filter
                    // below only uses it when an organ with that id was found.
                    organKeys.Add((from o in Database.Account where o.sid == sid && o.wkey == wkey.wkey select o.department).FirstOrDefault());
                }
            }
            foreach (Models.Organ row in organList)
            {
                // Without sid every organ found is returned; with sid only the linked ones are
                // returned.
                if (string.IsNullOrEmpty(sid) || organKeys.Where(o => o == row.id).Count() > 0)
                {
                    list.Add(new { row.id, row.key, row.name, fullname = string.IsNullOrEmpty(row.fullname) ? row.name : row.fullname, row.parent, row.type, row.sort });
                }
            }
            // The second OrderBy becomes the primary key; since LINQ ordering is stable, the list
            // ends up sorted by sort with ties in id order.
            list = list.OrderBy(o => o.id).OrderBy(a => a.sort).ToList();
            return Json(new ApiResult<object>() { success = true, message = "success", data = list });
        }
        /// <summary>
        /// 通过微信公众号推送消息
        /// </summary>
        /// <returns></returns>
        public IActionResult wxpush()
        {
            // url is sent Base64-encoded and decoded here; it becomes the link of the template
            // message.
            var sid = GetRequest("sid");
            // The decoding itself is done by Encryptor.Base64Decrypt, whose result is used without
            // any further check.
            var url = Encryptor.Base64Decrypt(GetRequest("url"));
            var first = GetRequest("first");
            var remark = GetRequest("remark");
            var contents = GetRequest("contents");
            var template = GetRequest("template");
            // WeChat credentials are tenant-level settings read through Models.Setting.Get with
            // only the tenant key, without an app code.
            var AppId = Models.Setting.Get(wkey.wkey, "WxAppId");
            var AppSecret = Models.Setting.Get(wkey.wkey, "WxAppSecret");
            // The checks run in order and the first failure sets the message; Result.data stays
            // empty on these early failures.
            if (string.IsNullOrEmpty(sid))
            {
                Result.message = "消息接收人未指定";
            }
            else if (string.IsNullOrEmpty(AppId))
            {
                Result.message = "微信公众号AppId未设置";
            }
            else if (string.IsNullOrEmpty(AppSecret))
            {
                Result.message = "微信公众号AppAppSecret未设置";
            }
            else if (string.IsNullOrEmpty(first))
            {
                Result.message = "消息标题未提供";
            }
            else if (string.IsNullOrEmpty(template))
            {
                Result.message = "消息模板未指定";
            }
            else
            {
                var account = Database.Account.Where(a => a.wkey == wkey.wkey && a.sid == sid).FirstOrDefault();
                if (account == null || string.IsNullOrEmpty(account.wkey))
                {
                    Result.message = "Sid无效";
                }
                else if (string.IsNullOrEmpty(account.wxopenid))
                {
                    Result.data = "1";
                    Result.message = "用户未绑定微信账号";
                }
                else
                {
                    // Template fields are named keyword1, keyword2 and so on by position, plus
                    // first and remark, each with text and a colour.
                    var data = new Dictionary<string, TemplateData>();
                    // contents is split on "@@@" into keywords and each keyword on "@@" into text
                    // and colour. For example, "Shipped@@ff0000@@@No.12" gives keyword1 "Shipped"
                    // in "#ff0000" and keyword2 "No.12" in the default "#111111".
                    var keywords = contents.SplitBy("@@@");
                    for (var i = 0; i < keywords.Length; i++)
                    {
                        // A keyword that splits into more than two parts adds no entry, but the
                        // numbering of the following keywords still counts its position.
                        var words = keywords[i].SplitBy("@@");
                        // A single part means text only, so the default dark colour is used.
                        if (words.Length == 1)
                        {
                            data.Add("keyword" + (i + 1).ToString(), new TemplateData(words[0], "#111111"));
                        }
                        else if (words.Length == 2)
                        {
                            // Colour rule used for keywords, first and remark: seven characters
                            // starting with '#' are used as they are, six characters get '#' put
                            // in front, and anything else falls back to the default colour.
                            if (words[1].Length == 7 && words[1][0] == '#')
                            {
                                data.Add("keyword" + (i + 1).ToString(), new TemplateData(words[0], words[1]));
                            }
                            else if (words[1].Length == 6)
                            {
                                data.Add("keyword" + (i + 1).ToString(), new TemplateData(words[0], "#" + words[1]));
                            }
                            else
                            {
                                data.Add("keyword" + (i + 1).ToString(), new TemplateData(words[0], "#111111"));
                            }
                        }
                    }
                    if (string.IsNullOrEmpty(first) == false)
                    {
                        // first follows the same text@@colour format as keywords and becomes the
                        // template's first field.
                        string[] first_list = first.SplitBy("@@");
                        if (first_list.Length == 1)
                        {
                            data.Add("first", new TemplateData(first_list[0], "#111111"));
                        }
                        else if (first_list.Length == 2)
                        {
                            if (first_list[1].Length == 7 && first_list[1][0] == '#')
                            {
                                data.Add("first", new TemplateData(first_list[0], first_list[1]));
                            }
                            else if (first_list[1].Length == 6)
                            {
                                data.Add("first", new TemplateData(first_list[0], "#" + first_list[1]));
                            }
                            else
                            {
                                data.Add("first", new TemplateData(first_list[0], "#111111"));
                            }
                        }
                        // first is cut down to its text part; the value is not read again within
                        // this action.
                        first = first_list[0];
                    }
                    if (string.IsNullOrEmpty(remark) == false)
                    {
                        // remark uses the same format but defaults to the lighter "#999999".
                        string[] remark_list = remark.SplitBy("@@");
                        if (remark_list.Length == 1)
                        {
                            // A remark given as text only is shown in the lighter default colour.
                            data.Add("remark", new TemplateData(remark_list[0], "#999999"));
                        }
                        else if (remark_list.Length == 2)
                        {
                            if (remark_list[1].Length == 7 && remark_list[1][0] == '#')
                            {
                                data.Add("remark", new TemplateData(remark_list[0], remark_list[1]));
                            }
                            else if (remark_list[1].Length == 6)
                            {
                                data.Add("remark", new TemplateData(remark_list[0], "#" + remark_list[1]));
                            }
                            else
                            {
                                data.Add("remark", new TemplateData(remark_list[0], "#999999"));
                            }
                        }
                        remark = remark_list[0];
                    }
                    // A fresh access token is requested for every push; a failure returns the
                    // token call's own message.
                    ApiResult<string> apiR = Welnonex.OpenApi.Wx.GetAccessToken(AppId, AppSecret);
                    if (apiR.success)
                    {
                        try
                        {
                            // The body follows the WeChat template-message format: touser is the
                            // account's openid, template_id is the caller's template, and data
                            // holds the coloured fields.
                            var postData = Welnonex.Serialization.Json.ToString(new
                            {
                                touser = account.wxopenid,
                                template_id = template,
                                topcolor = "#999999",
                                url = url,
                                data = data
                            });
                            // The token is sent as a query parameter. An empty reply leaves
                            // success false with no message, while any exception is logged and its
                            // message returned.
                            var wxrlt = Welnonex.XServer.Common.PostResponseString("https://api.weixin.qq.com/cgi-bin/message/template/send?access_token=" + apiR.data, postData);
                            if (string.IsNullOrEmpty(wxrlt) == false)
                            {
                                var wxrltobj = Newtonsoft.Json.JsonConvert.DeserializeObject<dynamic>(wxrlt);
                                // Result.data holds a status code: "3" when sent, "1" when the
                                // user has no valid WeChat binding, and "2" for any other WeChat
                                // error, with WeChat's errmsg as the message.
                                if (wxrltobj.errcode == "0")
                                {
                                    Result.success = true;
                                    Result.message = wxrltobj.errmsg;
                                    Result.data = "3";
                                }
                                else if (wxrltobj.errcode == "40003")
                                {
                                    // Error code 40003 clears the stored openid and saves it, so
                                    // later pushes to this account stop early with data "1" and
                                    // make no WeChat call.
                                    Result.data = "1";
                                    Result.message = "用户未绑定微信账号";
                                    account.wxopenid = "";
                                    Database.Update(account);
                                    Database.SaveChanges();
                                }
                                else
                                {
                                    // Any other WeChat error code is passed through as errmsg.
                                    Result.data = "2";
                                    Result.message = wxrltobj.errmsg;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // The exception message is logged under a "WePush:" prefix and also
                            // returned to the caller.
                            Welnonex.Log.Loger.Error("WePush:" + e.Message);
                            Result.message = e.Message;
                        }
                    }
                    else
                    {
                        Result.message = apiR.message;
                    }
                }
            }
            return Json(Result);
        }
        /// <summary>
        /// 获取微信公众号Access Token
        /// </summary>
        /// <returns></returns>
        public IActionResult wxtoken()
        {
            // Uses the same tenant settings as wxpush; the token result of the WeChat call is
            // returned as is, with no wrapping.
            var AppId = Models.Setting.Get(wkey.wkey, "WxAppId");
            var AppSecret = Models.Setting.Get(wkey.wkey, "WxAppSecret");
            if (string.IsNullOrEmpty(AppId))
            {
                Result.message = "微信公众号AppId未设置";
            }
            else if (string.IsNullOrEmpty(AppSecret))
            {
                Result.message = "微信公众号AppAppSecret未设置";
            }
            else
            {
                // Hands back the ApiResult from GetAccessToken directly, so its success, message
                // and data come from that call.
                return Json(Welnonex.OpenApi.Wx.GetAccessToken(AppId, AppSecret));
            }
            return Json(Result);
        }
        /// <summary>
        /// 验证钉钉应用信息是否有效，并获取Access Token
        /// </summary>
        /// <returns></returns>
        public IActionResult dingtalk_token()
        {
            // These reads pass the current Database to Models.Setting.Get. DingApiServer may be
            // empty and is handed to the client as it is.
            var appKey = Models.Setting.Get(wkey.wkey, "DingAppKey", Database);
            var appSecret = Models.Setting.Get(wkey.wkey, "DingAppSecret", Database);
            var server = Models.Setting.Get(wkey.wkey, "DingApiServer", Database);
            // Checks the configuration by actually fetching a token; an empty token counts as
            // failure and the client's status is used to explain why.
            if (string.IsNullOrEmpty(appKey))
            {
                Result.message = "钉钉自建应用AppKey未填写，请填写";
            }
            else if (string.IsNullOrEmpty(appSecret))
            {
                Result.message = "钉钉自建应用Secret未填写，请填写";
            }
            else
            {
                try
                {
                    // Any exception from the client is caught below and returned with a fixed
                    // prefix.
                    var _client = new Welnonex.Dingtalk.ClientContact(appKey, appSecret, server);
                    var token = _client.GetToken();
                    // An empty token means the call failed; the client's status code and text
                    // explain the failure.
                    if (string.IsNullOrEmpty(token))
                    {
                        var code = _client.StatusCode();
                        var info = _client.StatusInfo();
                        // Status code 40089 is shown with a friendly message about invalid
                        // credentials; every other code shows the client's status text.
                        if (code == 40089)
                        {
                            Result.message = "您填写的AppKey或AppSecret无效，请检查输入是否正确";
                        }
                        else
                        {
                            Result.message = "钉钉应用配置无效，错误提示：" + _client.StatusInfo();
                        }
                    }
                    else
                    {
                        Result.success = true;
                        Result.data = token;
                        Result.message = "Token获取成功";
                    }
                }
                catch (Exception e)
                {
                    // The exception message is returned to the caller after a fixed prefix.
                    Result.message = "XCenter异常返回：" + e.Message;
                }
            }
            return Json(Result);
        }
        /// <summary>
        /// 创建钉钉待办事项
        /// </summary>
        /// <returns></returns>
        public IActionResult dingtalk_workrecord_add()
        {
            // exdata is a JSON array of form items that is deserialised into FormItemVo. url,
            // title and exdata are required, while userid is optional.
            string url = PostRequest("url"), title = PostRequest("title"), userid = PostRequest("userid"), data = PostRequest("exdata");
            if (string.IsNullOrEmpty(title))
            {
                Result.message = "待办事项推送标题未指定，请指定";
            }
            else if (string.IsNullOrEmpty(url))
            {
                Result.message = "待办事项跳转链接未指定，请指定";
            }
            else if (string.IsNullOrEmpty(data))
            {
                Result.message = "待办事项表单内容未指定，请指定";
            }
            else
            {
                // Without a DingTalk userid, the recipient is looked up in the tenant's accounts
                // and their dinguserid is used.
                if (string.IsNullOrEmpty(userid))
                {//如果未指定userid，应该从待办接收人账号配置信息中获取
                    Models.Account account = null;
                    var by = PostRequest("by");
                    // by="mobile" looks up by the account field; by="userid" looks up nothing; any
                    // other value, including none, looks up by sid.
                    if (by == "mobile")
                    {
                        var mobile = PostRequest("mobile");
                        account = string.IsNullOrEmpty(mobile) ? null : Database.Account.Where(a => a.account == mobile && a.wkey == wkey.wkey).FirstOrDefault();
                    }
                    else if (by != "userid")
                    {//默认指定sid
                        // The default branch matches by sid within the tenant; an empty sid leaves
                        // account null.
                        var sid = PostRequest("sid");
                        account = string.IsNullOrEmpty(sid) ? null : Database.Account.Where(a => a.sid == sid && a.wkey == wkey.wkey).FirstOrDefault();
                    }
                    // The missing-recipient test looks at sid and mobile together, whatever by
                    // says, and account null is reported only after it.
                    if (string.IsNullOrEmpty(PostRequest("sid") + PostRequest("mobile")))
                    {
                        Result.message = "未指定待办事项接收人";
                    }
                    else if (account == null)
                    {
                        Result.message = "指定待办接收人无效";
                    }
                    else if (string.IsNullOrEmpty(account.dinguserid))
                    {
                        Result.message = "接收人未绑定或同步钉钉账号";
                    }
                    else
                    {//获取到dinguserid
                        userid = account.dinguserid;
                    }
                }
                // Every failure above leaves userid empty, so the DingTalk call is skipped and the
                // message already set is returned.
                if (string.IsNullOrEmpty(userid) == false)
                {
                    // The form items must deserialise to a non-empty list; an empty JSON array is
                    // refused as well.
                    var items = Newtonsoft.Json.JsonConvert.DeserializeObject<List<FormItemVo>>(data);
                    if (items == null || items.Count == 0)
                    {
                        Result.message = "待办事项表单内容格式无效";
                    }
                    else
                    {
                        // DingTalk credentials are read again here, so the configuration is
                        // checked only when a recipient has been found.
                        var AppKey = Models.Setting.Get(wkey.wkey, "DingAppKey", Database);
                        var AppSecret = Models.Setting.Get(wkey.wkey, "DingAppSecret", Database);
                        var server = Models.Setting.Get(wkey.wkey, "DingApiServer", Database);
                        if (string.IsNullOrEmpty(AppKey) || string.IsNullOrEmpty(AppSecret))
                        {
                            Result.message = "钉钉参数配置无效，不可发送待办事项";
                        }
                        else
                        {
                            // The work record is created for the resolved userid with the title,
                            // link and form items.
                            var client = new Welnonex.Dingtalk.ClientWorker(AppKey, AppSecret, server);
                            var trlt = client.WorkRecordAdd(userid, title, url, items);
                            if (trlt.success)
                            {
                                Result.success = true;
                                // Returns "userid@recordid", the same format that the record
                                // parameter of dingtalk_workrecord_update splits back into its two
                                // parts.
                                Result.data = userid + "@" + trlt.data;
                            }
                            else
                            {
                                // On failure the shared Result is replaced by the client's result,
                                // so its message and code reach the caller unchanged.
                                Result = trlt;
                            }
                        }
                    }
                }
            }
            return Json(Result);
        }
        /// <summary>
        /// 设置钉钉待办事项状态为已完成
        /// </summary>
        /// <returns></returns>
        public IActionResult dingtalk_workrecord_update()
        {
            // The record can be given either as "userid@recordid" in record, as returned by
            // dingtalk_workrecord_add, or as separate userid and record_id.
            string record = PostRequest("record"), userid = PostRequest("userid"), record_id = PostRequest("record_id");
            // Without record, both userid and record_id are required; when record is present, both
            // checks are passed.
            if (string.IsNullOrEmpty(record) && string.IsNullOrEmpty(userid))
            {
                Result.message = "userid未指定，请指定";
            }
            else if (string.IsNullOrEmpty(record) && string.IsNullOrEmpty(record_id))
            {
                Result.message = "record_id未指定，请指定";
            }
            else if (string.IsNullOrEmpty(record) && string.IsNullOrEmpty(userid) && string.IsNullOrEmpty(record_id))
            {
                Result.message = "record未指定，请指定";
            }
            else
            {
                // A record value that splits into exactly two parts overrides any separate userid
                // and record_id parameters.
                if (string.IsNullOrEmpty(record) == false)
                {//如果指定了record参数用于拆解userid和recorid
                    // For example, "u1@r9" gives userid "u1" and record_id "r9".
                    var dt = record.SplitBy("@");
                    if (dt.Length == 2)
                    {
                        userid = dt[0]; record_id = dt[1];
                    }
                    else
                    {
                        // The message is set, but if separate userid and record_id were also sent,
                        // the update below still runs with them and its result replaces this
                        // message.
                        Result.message = "record无效";
                    }
                }
                // The update runs only when both parts are known, from record or from the separate
                // parameters.
                if (string.IsNullOrEmpty(userid) == false && string.IsNullOrEmpty(record_id) == false)
                {//如果指定了userid和recorid参数
                    var AppKey = Models.Setting.Get(wkey.wkey, "DingAppKey", Database);
                    var AppSecret = Models.Setting.Get(wkey.wkey, "DingAppSecret", Database);
                    var server = Models.Setting.Get(wkey.wkey, "DingApiServer", Database);
                    if (string.IsNullOrEmpty(AppKey) || string.IsNullOrEmpty(AppSecret))
                    {
                        Result.message = "钉钉参数配置无效，不可发送待办事项";
                    }
                    else
                    {
                        var client = new Welnonex.Dingtalk.ClientWorker(AppKey, AppSecret, server);
                        // The client's result replaces Result as a whole, so success, message and
                        // data come entirely from the DingTalk update.
                        Result = client.WorkRecordUpdate(userid, record_id);
                    }
                }
            }
            return Json(Result);
        }
    }
}
