/*
 * Serves a signed JSON API for other applications, scoped to the wkey resolved from the request
 * domain and to an application code taken from the app query parameter. OnActionExecuting runs
 * before every action here. It rejects a request that has no app code, has a stale timestamp, or
 * has a sig that does not match an MD5 over the sorted query values and the wkey's Token setting.
 * Only after these checks does it let the action run. The actions use one MyContext per controller
 * instance to read and write application registrations, logs, permissions, accounts, settings,
 * labels, enums and organ records, and to send WeChat template messages. Most actions report
 * through the shared _rlt result and set success only on paths that succeed. Setting, label and
 * enum lookups fall back from the calling app to rows with no app, and then to rows of any app.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Models;
using Newtonsoft.Json;
using Welnonex;
using Welnonex.OpenApi;

namespace WebSite.Controllers
{
    /// <summary>
    /// Every action relies on OnActionExecuting having set iapp and wkey first, and the queries
    /// below filter on wkey.wkey.
    /// </summary>
    public class apiController : Welnonex.XCoreController
    {
        /// <summary>
        /// Resolved from UrlDomain in OnActionExecuting; a non-empty Content blocks the request,
        /// and its wkey value scopes all data access.
        /// </summary>
        protected wKey wkey;
        /// <summary>
        /// Application code from the app query parameter; the filter stops requests without it, so
        /// it is non-empty whenever an action runs.
        /// </summary>
        protected string iapp = "";
        /// <summary>
        /// One database context per controller instance; actions stage adds, updates and removals
        /// on it and commit them with a single SaveChanges call.
        /// </summary>
        protected Models.MyContext db = new Models.MyContext();
        /// <summary>
        /// Result object shared by the filter and most actions; failure paths set only message, so
        /// success stays as constructed unless a path sets it to true.
        /// </summary>
        protected Welnonex.ApiResult<string> _rlt = new Welnonex.ApiResult<string>();
        /// <summary>
        /// 控制器预处理
        /// </summary>
        /// <param name="filterContext"></param>
        public override void OnActionExecuting(Microsoft.AspNetCore.Mvc.Filters.ActionExecutingContext filterContext)
        {
            // Read from the query string only, even for actions that take their other inputs from
            // the POST body.
            iapp = Request.Query.ContainsKey("app") ? Request.Query["app"].ToString() : "";
            wkey = wKey.Get(UrlDomain);
            // Checks run in a fixed order: missing app code, then a blocking wkey.Content, then
            // timestamp age, then token presence, then signature. Setting filterContext.Result at
            // any step short-circuits the action.
            if (string.IsNullOrEmpty(iapp))
            {
                filterContext.Result = new JsonResult(new { success = false, message = "应用标识无效，请确认eApp参数配置是否正确" });
            }
            else if (string.IsNullOrEmpty(wkey.Content))
            {
                var timespan = Request.Query.ContainsKey("timespan") ? Request.Query["timespan"].ToString() : "";
                // Rejects timestamps more than 3600 seconds older than the current Unix time. For
                // example, with the clock at 10000 a timespan of 6399 fails and 6400 passes.
                if (Welnonex.Convert.ToLong(timespan) < Welnonex.DateTools.GetUnix() - 3600)
                {
                    _rlt.message = "request is expired";
                    var result = new Microsoft.AspNetCore.Mvc.ContentResult();
                    result.Content = Welnonex.Serialization.Json.ToString(_rlt);
                    filterContext.Result = result;
                }
                else
                {
                    // sig is excluded from the signed string below, but its key still takes part
                    // in the sort.
                    var sig = Request.Query.ContainsKey("sig") ? Request.Query["sig"].ToString() : "";
                    var ps = new List<KeyValuePair<String, String>>();
                    //按照参数名的大小排序
                    foreach (var key in Request.Query.Keys) { ps.Add(new KeyValuePair<String, String>(key, Request.Query[key])); }
                    // Sorts by key with string.CompareTo, which is culture-sensitive; the caller
                    // must build its string in the same order for the digest to match.
                    ps.Sort(delegate (KeyValuePair<String, String> small, KeyValuePair<String, String> big)
                    {
                        return small.Key.CompareTo(big.Key);
                    });
                    //拼接验证参数
                    var checkString = new System.Text.StringBuilder();
                    // Worked example: for app=demo&timespan=5000&x=&y=7&sig=… the sorted keys are
                    // app, sig, timespan, x, y. sig and the empty x are skipped, giving checkstr
                    // "demo50007".
                    foreach (var p in ps)
                    {
                        if (!string.IsNullOrEmpty(p.Value) && p.Key != "sig")
                        {
                            checkString.Append(p.Value);
                        }
                    }
                    //验证参数签名
                    var checkstr = checkString.ToString();
                    // The Token setting of this wkey is the shared signing secret; the setting
                    // action refuses to return a row with this key.
                    var docToken = Models.Setting.Get(wkey.wkey, "Token", "", db);
                    // Without a token no signature can be checked, so the request is refused
                    // rather than passed through.
                    if (string.IsNullOrEmpty(docToken))
                    {
                        _rlt.message = "prirovia token empty";
                        filterContext.Result = new JsonResult(_rlt);
                    }
                    else if (sig != Welnonex.Encryptor.Md5Encryptor32(checkstr + docToken) && sig != Welnonex.Encryptor.Md5Encryptor32(checkstr + Welnonex.Encryptor.Md5Encryptor16(iapp + ":" + docToken).ToLower()))
                    {
                        // Reached when sig matches neither accepted form. One form is the
                        // 32-character MD5 of checkstr plus the raw token. The other is the
                        // 32-character MD5 of checkstr plus the lower-cased 16-character MD5 of
                        // iapp + ":" + token, so a caller can sign with a per-app derived value
                        // instead of the raw token.
                        _rlt.message = "api token error";
                        filterContext.Result = new JsonResult(_rlt);
                    }
                    else
                    {
                        // Only a request that passes every check reaches the base filter and then
                        // the action.
                        base.OnActionExecuting(filterContext);
                    }
                }
            }
            else
            {
                // A non-empty wkey.Content is returned verbatim as the failure message, and no
                // action runs.
                filterContext.Result = new JsonResult(new { success = false, message = wkey.Content });
            }
        }
        /// <summary>
        /// iApp接入校验
        /// </summary>
        /// <returns></returns>
        public IActionResult check()
        {
            // Reports "uninstall" when no App row exists for this wkey and app code, and "install"
            // with CDN asset information otherwise; both answers carry success true.
            var app = db.App.Where(a => a.wkey == wkey.wkey && a.app == iapp).FirstOrDefault();
            if (app == null)
            {
                _rlt.success = true;
                _rlt.node = wkey.wkey;
                _rlt.message = "uninstall";
                return Json(_rlt);
            }
            return Json(new { success = true, message = "install", node = wkey.wkey, ext = new { assets = Utility.CdnAssets(wkey.wkey, UrlDomain) } });
        }
        /// <summary>
        /// App日志
        /// </summary>
        /// <returns></returns>
        public IActionResult log()
        {
            // Builds a log row from POST fields, fills defaults and validates before adding it.
            // Nothing is written unless sid and comments are present and comments fits the length
            // limit.
            var model = new Models.Logs();
            model.id = db.NewId();
            model.wkey = wkey.wkey;
            model.sid = PostRequest("sid", "");
            model.key = PostRequest("key", "");
            model.organ = PostRequest("organ", "");
            model.model = PostRequest("model", "");
            model.method = PostRequest("method", "");
            model.comments = PostRequest("comments", "");
            model.clientip = PostRequest("clientip", "");
            model.create = XCore.NowUnix;
            // When the caller names none of model, method or key, the entry is attributed to this
            // app as model "app", method "log", with key set to the app code. If any one of them
            // is given, the others stay empty.
            if (string.IsNullOrEmpty(model.model) && string.IsNullOrEmpty(model.method) && string.IsNullOrEmpty(model.key))
            {
                model.model = "app";
                model.method = "log";
                model.key = iapp;
            }
            if (string.IsNullOrEmpty(model.sid))
            {
                _rlt.message = "未指定用户Sid";
            }
            else if (string.IsNullOrEmpty(model.comments))
            {
                _rlt.message = "日志内容不能为空";
            }
            else if (model.comments.Length > 300)
            {
                // The limit is checked on string Length, so it counts characters: 300 characters
                // pass, 301 fail.
                _rlt.message = "日志内容过长，请控制在300字节以内";
            }
            else
            {
                db.Add(model);
                // SaveChanges returns the number of rows written; zero is reported as a failure.
                if (db.SaveChanges() > 0)
                {
                    _rlt.success = true;
                    _rlt.message = "日志记录成功";
                }
                else
                {
                    _rlt.message = "日志记录失败";
                }
            }
            return Json(_rlt);
        }
        /// <summary>
        /// 应用初始化
        /// </summary>
        /// <returns></returns>
        public IActionResult enroll()
        {
            // Registers or refreshes this app. It upserts the App row, deletes all of its menus
            // and authorities, recreates them from the JSON body and upserts its enums, committing
            // everything in one SaveChanges. Reserved codes in Models.App.SystemApp are refused
            // before anything is touched.
            if (Models.App.SystemApp.Contains(iapp))
            {
                _rlt.message = "“" + iapp + "”为保留字段，不允许注册第三方应用";
                return Json(_rlt);
            }
            // name, host, sort and https are read with PostRequest, while the enum, menu and
            // authority lists come from the JSON text returned by GetPostString below.
            var name = PostRequest("name", "");
            var host = PostRequest("host", "");
            // A negative sort is stored as 0 in both the insert and update branches; for example,
            // -3 becomes 0 and 4 stays 4.
            var sort = PostRequestInt("sort");
            var app = db.App.Where(a => a.wkey == wkey.wkey && a.app == iapp).FirstOrDefault();
            if (app == null)
            {
                app = new Models.App()
                {
                    id = db.NewId(),
                    wkey = wkey.wkey,
                    app = iapp,
                    name = name,
                    host = host,
                    sort = sort < 0 ? 0 : sort,
                    https = PostRequestInt("https"),
                };
                // New rows are only staged here; nothing reaches the database until the
                // SaveChanges at the end.
                db.Add(app);
            }
            else
            {
                app.name = name;
                app.host = host;
                app.sort = sort < 0 ? 0 : sort;
                app.https = PostRequestInt("https");
                db.Update(app);
            }
            //清空菜单和权限重新录入
            db.AppMenu.RemoveRange(db.AppMenu.Where(a => a.wkey == wkey.wkey && a.app == iapp).ToArray());
            db.Authority.RemoveRange(db.Authority.Where(a => a.wkey == wkey.wkey && a.app == iapp).ToArray());
            // Only a readable POST body is parsed; for other methods the call still saves the App
            // row and the removals.
            if (Request.Body.CanRead && Request.Method == "POST")
            {
                // Deserializes into the nested Enroll type; a null result skips all list handling.
                Enroll enroll = JsonConvert.DeserializeObject<Enroll>(GetPostString());
                if (enroll != null)
                {
                    if (enroll.enums != null)
                    {
                        // The sort variable is reused here: it restarts at 1 and increases only
                        // for newly added enums, so existing enums keep their stored order. For
                        // example, three new enums get 1, 2 and 3.
                        sort = 1;
                        foreach (var item in enroll.enums)
                        {
                            // Enums are matched by key within this wkey and app; a match gets the
                            // new label and description and is set back to state 1.
                            var entity = db.Enum.Where(a => a.wkey == wkey.wkey && a.app == iapp && a.key == item.key).FirstOrDefault();
                            if (entity == null)
                            {
                                // The parent is the key up to its last hyphen: "a-b-c" gets "a-b",
                                // "a-b" gets "a", and a key without a hyphen gets "".
                                db.Add(new Models.Enum()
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
                                    system = 1,
                                });
                            }
                            else
                            {
                                entity.label = item.label;
                                entity.description = item.description;
                                entity.state = 1;
                                db.Update(entity);
                            }
                        }
                    }
                    if (enroll.menus != null)
                    {
                        // Every menu is inserted as a new row. An empty code gets a new id and an
                        // empty name gets a default label. A link of "/" becomes "", and an empty
                        // parent becomes null rather than "".
                        foreach (var entity in enroll.menus)
                        {
                            db.Add(new Models.AppMenu()
                            {
                                id = Guid.NewGuid().ToString(),
                                app = iapp,
                                wkey = wkey.wkey,
                                code = string.IsNullOrEmpty(entity.code) ? db.NewId() : entity.code,
                                name = string.IsNullOrEmpty(entity.name) ? "xApp菜单" : entity.name,
                                icon = string.IsNullOrEmpty(entity.icon) ? "" : entity.icon,
                                link = string.IsNullOrEmpty(entity.link) || entity.link == "/" ? "" : entity.link,
                                appto = string.IsNullOrEmpty(entity.appto) ? "" : entity.appto,
                                parent = string.IsNullOrEmpty(entity.parent) ? null : entity.parent,
                                authority = string.IsNullOrEmpty(entity.authority) ? "" : entity.authority,
                                sort = entity.sort,
                            });
                        }
                    }
                    if (enroll.authoritys != null)
                    {
                        // Authorities without a code are dropped; type 2 is kept, and any other
                        // type becomes 1.
                        foreach (var entity in enroll.authoritys.Where(a => !string.IsNullOrEmpty(a.code)))
                        {
                            db.Add(new Models.Authority()
                            {
                                id = Guid.NewGuid().ToString(),
                                app = iapp,
                                wkey = wkey.wkey,
                                type = entity.type == 2 ? 2 : 1,
                                code = entity.code,
                                name = string.IsNullOrEmpty(entity.name) ? "iApp权限点" : entity.name,
                                description = string.IsNullOrEmpty(entity.description) ? "" : entity.description,
                            });
                        }
                    }
                }
            }
            // This single call commits the App upsert, the deletions, the enum changes and all
            // inserts together.
            if (db.SaveChanges() > 0)
            {
                _rlt.success = true;
                _rlt.message = "应用注册成功";
            }
            else
            {
                _rlt.message = "应用注册失败";
            }
            return Json(_rlt);
        }

        /// <summary>
        /// 功能权限验证
        /// </summary>
        /// <returns></returns>
        public IActionResult permission()
        {
            // Identifies the account by sid. When sid is empty, it uses the sid of an account with
            // state > 0 whose account field equals uid.
            var sid = PostRequest("sid", "");
            var code = PostRequest("code", "");
            var uid = PostRequest("uid", "");
            if (string.IsNullOrEmpty(sid) && !string.IsNullOrEmpty(uid))
            {
                sid = db.Account.Where(o => o.account == uid && o.wkey == wkey.wkey && o.state > 0).Select(o => o.sid).FirstOrDefault();
            }
            // If uid matched no such account, sid stays null and the request is refused here.
            if (string.IsNullOrEmpty(sid))
            {
                return Json(new Welnonex.ApiResult<bool>() { message = "未指定要校验权限的账号" });
            }
            else if (string.IsNullOrEmpty(code))
            {
                return Json(new Welnonex.ApiResult<bool>() { message = "未指定要校验的权限代码" });
            }
            else
            {
                // ForSystem decides the verdict. The response carries success true whether or not
                // permission is granted, and data holds the result.
                var data = Models.Permission.ForSystem(wkey.wkey, sid, code, db);
                var message = "权限验证通过";
                if (!data)
                {
                    // On denial, the code string is split with SplitBy and the matching authority
                    // names are joined into the message; if none match, the raw code string is
                    // shown instead.
                    var codes = code.SplitBy();
                    var name = db.Authority.Where(o => o.wkey == wkey.wkey && codes.Contains(o.code)).Select(o => o.name).ToArray().Join();
                    message = "您暂未获取“" + (string.IsNullOrEmpty(name) ? code : name) + "”权限，如需获取请联系管理员";
                }
                return Json(new Welnonex.ApiResult<bool>() { data = data, success = true, message = message });
            }
        }
        /// <summary>
        /// 批量权限验证
        /// </summary>
        /// <returns></returns>
        public IActionResult permission_list()
        {
            // Uses the same account resolution as permission, but reads the codes field and
            // returns ForSystemList's dictionary from code to verdict without a denial message.
            var sid = PostRequest("sid", "");
            var code = PostRequest("codes", "");
            var uid = PostRequest("uid", "");
            if (string.IsNullOrEmpty(sid) && !string.IsNullOrEmpty(uid))
            {
                sid = db.Account.Where(o => o.account == uid && o.wkey == wkey.wkey && o.state > 0).Select(o => o.sid).FirstOrDefault();
            }
            if (string.IsNullOrEmpty(sid))
            {
                return Json(new Welnonex.ApiResult<bool>() { message = "未指定要校验权限的账号" });
            }
            else if (string.IsNullOrEmpty(code))
            {
                return Json(new Welnonex.ApiResult<bool>() { message = "未指定要校验的权限代码" });
            }
            else
            {
                var data = Models.Permission.ForSystemList(wkey.wkey, sid, code, db);
                return Json(new Welnonex.ApiResult<Dictionary<string, bool>>() { data = data, success = true, message = "权限验证完成" });
            }
        }

        /// <summary>
        /// 组织权限验证
        /// </summary>
        /// <returns></returns>
        public IActionResult permissionorgan()
        {
            // sid takes priority over uid. A sid lookup accepts any state, while a uid lookup
            // requires state > 0.
            var uid = PostRequest("uid", "");
            var sid = PostRequest("sid", "");
            var code = PostRequest("code", "");
            var organ = PostRequest("organ", "");
            Account account = null;
            if (!string.IsNullOrEmpty(sid))
            {
                account = db.Account.Where(o => o.sid == sid && o.wkey == wkey.wkey).FirstOrDefault();
            }
            else if (!string.IsNullOrEmpty(uid))
            {
                account = db.Account.Where(o => o.account == uid && o.wkey == wkey.wkey && o.state > 0).FirstOrDefault();
            }
            if (account == null)
            {
                return Json(new Welnonex.ApiResult<bool>() { message = "未指定要校验权限的账号" });
            }
            else if (account.state == 0)
            {
                // An account with state 0 can only reach this branch through the sid lookup,
                // because the uid lookup already excludes it.
                return Json(new Welnonex.ApiResult<bool>() { message = "校验的用户账号未启用" });
            }
            else
            {
                // The account's own sid is used from here on, so a caller identified by uid is
                // checked by sid as well.
                sid = account.sid;
            }
            // Without a code, the question is whether the account may act on the organ at all;
            // with a code, it is whether the account holds that code within the organ.
            if (string.IsNullOrEmpty(code))
            {
                if (string.IsNullOrEmpty(organ))
                {
                    return Json(new Welnonex.ApiResult<bool>() { message = "未指定要校验的" + Models.Label.GetName(wkey.wkey, "organ", "机构", db) });
                }
                else
                {
                    //判断用户是否有该机构或机构的上下级权限，有则默认返回true，没有并不默认返回false
                    if (account.department.SplitBy().Contains(organ))
                    {
                        // If the organ is among the entries of the account's department field,
                        // access is granted without consulting the permission tables.
                        return Json(new Welnonex.ApiResult<bool>() { data = true, success = true, message = "权限验证通过" });
                    }
                    else
                    {
                        // Otherwise ForOrgan decides from the permission data for that sid and
                        // organ.
                        var data = Models.Permission.ForOrgan(wkey.wkey, sid, organ, db);
                        var message = "权限验证通过";
                        if (!data)
                        {
                            // The organ name is looked up only for the message; an unknown organ
                            // leaves the name part empty.
                            message = "您暂未获取" + db.Organ.Where(o => o.id == organ && o.wkey == wkey.wkey).Select(o => o.name).FirstOrDefault() + "相关操作权限，如需获取请联系管理员";
                        }
                        return Json(new Welnonex.ApiResult<bool>() { data = data, success = true, message = message });
                    }
                }
            }
            else
            {
                //有组织则验证组织权限
                var data = string.IsNullOrEmpty(organ) ? false : Models.Permission.ForOrgan(wkey.wkey, sid, organ, code, db);
                //用户所属机构刚好也是权限组织则验证系统权限
                if (!data && !string.IsNullOrEmpty(account.department))
                {
                    // Fallback: when the organ check fails and the organ is among the account's
                    // department entries, a system-level grant of the code is accepted instead, so
                    // ForSystem returning true turns data to true.
                    if (account.department.SplitBy().Contains(organ))
                    {
                        data = Models.Permission.ForSystem(wkey.wkey, sid, code, db);
                    }
                }
                var message = "权限验证通过";
                if (!data)
                {
                    // The denial message is built the same way as in permission.
                    var codes = code.SplitBy();
                    var name = db.Authority.Where(o => o.wkey == wkey.wkey && codes.Contains(o.code)).Select(o => o.name).ToArray().Join();
                    message = "您暂未获取“" + (string.IsNullOrEmpty(name) ? code : name) + "”权限，如需获取请联系管理员";
                }
                return Json(new Welnonex.ApiResult<bool>() { data = data, success = true, message = message });
            }
        }
        /// <summary>
        /// 账号登录
        /// </summary>
        /// <returns></returns>
        public IActionResult login()
        {
            // Delegates to Account.Login. The response body is just the sid as a JSON string on
            // success, or an empty string on failure, with no message.
            var account = PostRequest("account", "");
            var pwdcode = PostRequest("pwdcode", "");
            // The caller may pass the end user's IP in clientip; otherwise the IP of the calling
            // connection is used.
            var clientip = PostRequest("clientip", ClientIP);
            var rlt = Account.Login(wkey.wkey, account, pwdcode, clientip, db);
            return Json(rlt.success ? rlt.data.sid : "");
        }
        /// <summary>
        /// 根据Sesison获取Sid
        /// </summary>
        /// <returns></returns>
        public IActionResult wsession()
        {
            // Exchanges a session key for account details by matching it against sessionkey within
            // this wkey.
            var key = GetRequest("key", "");
            if (string.IsNullOrEmpty(key))
            {
                return Json(new { success = false, message = "key is missing" });
            }
            var account = string.IsNullOrEmpty(key) ? null : db.Account.Where(o => o.sessionkey == key && o.wkey == wkey.wkey).AsEnumerable().FirstOrDefault();
            if (account == null)
            {
                return Json(new { success = false, message = "key is invalid" });
            }
            // Only the first two parts of sessiontos are used: the first becomes sip and the
            // second tip, each "" when missing.
            var ip = string.IsNullOrEmpty(account.sessiontos) ? new string[0] : account.sessiontos.SplitBy();
            return Json(new { sid = account.sid, name = account.name, wkey = account.wkey, user = account.account, dept = account.department, sip = ip.Length > 0 ? ip[0] : "", tip = ip.Length > 1 ? ip[1] : "", message = "success", success = true });
        }
        public IActionResult getaccount()
        {
            // Finds the account by sid, or, if sid is empty, by a mobile value. With neither,
            // account stays null and the failure reply is sent.
            var sid = GetRequest("sid", "");
            Account account = null;
            if (string.IsNullOrEmpty(sid))
            {
                var mobile = GetRequest("mobile", "");
                if (!string.IsNullOrEmpty(mobile))
                {
                    // The mobile value is compared with the account field, so only accounts whose
                    // account value equals it are found.
                    account = db.Account.Where(o => o.account == mobile && o.wkey == wkey.wkey).AsEnumerable().FirstOrDefault();
                }
            }
            else
            {
                account = db.Account.Where(o => o.sid == sid && o.wkey == wkey.wkey).AsEnumerable().FirstOrDefault();
            }
            if (account == null || string.IsNullOrEmpty(account.sid))
            {
                return Json(new Welnonex.ApiResult<object>() { message = "账号信息获取失败" });
            }
            else
            {
                Welnonex.ApiResult<object> rlt = new Welnonex.ApiResult<object>() { success = true, message = "success" };
                // The short property names are the response format: n name, a account, p position,
                // t telphone, d department (null becomes ""), v avatar. v falls back to a
                // protocol-relative path on the current domain when no avatar is stored.
                rlt.data = new { sid = account.sid, n = account.name, a = account.account, p = account.position, t = account.telphone
                    , jobnumber = account.jobnumber
                    , wxopenid = account.wxopenid, wxuserid = account.wxuserid, dinguserid = account.dinguserid
                    , d = account.department == null ? "" : account.department
                    , v = account.avatar ?? ("//" + UrlDomain + "/oem/avatar.jpg") };
                return Json(rlt);
            }
        }

        public IActionResult getaccountlist()
        {
            // Pages through this wkey's accounts with optional filters: key matches name or
            // account by substring, while role and department must be equal.
            var key = PostRequest("key", "");
            var role = PostRequest("role", "");
            var department = PostRequest("department", "");
            var skip = PostRequestInt("skip");
            var size = PostRequestInt("size");
            // A missing or non-positive size defaults to 50, and skip is used as given. For
            // example, skip 100 with size 0 returns rows 101 to 150.
            if (size <= 0)
            {
                size = 50;
            }
            var query = db.Account.Where(o => o.wkey == wkey.wkey);
            if (!string.IsNullOrEmpty(key))
            {
                query = query.Where(o => o.name.Contains(key) || o.account.Contains(key));
            }
            if (!string.IsNullOrEmpty(role))
            {
                query = query.Where(o => o.role == role);
            }
            if (!string.IsNullOrEmpty(department))
            {
                query = query.Where(o => o.department == department);
            }
            // Ordering by create gives the paging a fixed order by creation time before Skip and
            // Take apply.
            var list = query.OrderBy(o => o.create).Skip(skip).Take(size).ToList();
            List<Object> items = new List<object>();
            foreach (var account in list)
            {
                items.Add(new { sid = account.sid, role = account.role, n = account.name, a = account.account, p = account.position, d = account.department });
            }
            return Json(new Welnonex.ApiResult<List<Object>>() { success = true, message = "success", data = items });
        }
        public IActionResult apphost()
        {
            // The app code is lower-cased before lookup, so only App rows whose code is stored in
            // lower case can match.
            var appcode = GetRequest("appcode", "").ToLower();
            var app = db.App.Where(a => a.wkey == wkey.wkey && a.app == appcode).FirstOrDefault();
            if (app == null || string.IsNullOrEmpty(app.host))
            {
                return Json(new Welnonex.ApiResult<string>() { message = "app not found" });
            }
            else
            {
                return Json(new Welnonex.ApiResult<string>() { success = true, message = "success", data = (app.https > 0 ? "https://" : "http://") + app.host + "?ihost=" + UrlDomain });
            }
        }
        /// <summary>
        /// The new modifier hides an inherited member named setting.
        /// </summary>
        public new IActionResult setting()
        {
            // Both the key and a default value come from the query string.
            var key = GetRequest("key", "");
            var value = GetRequest("value", "");
            if (string.IsNullOrEmpty(key))
            {
                _rlt.message = "key is missing";
            }
            else
            {
                // Lookup order is a row for this app, then a row with no app, then a row of any
                // other app; the first hit wins.
                var data = db.Setting.Where(o => o.wkey == wkey.wkey && o.key == key && o.app == iapp).FirstOrDefault();
                if (data == null)
                {
                    data = db.Setting.Where(o => o.wkey == wkey.wkey && o.key == key && string.IsNullOrEmpty(o.app)).FirstOrDefault();
                    if (data == null)
                    {
                        data = db.Setting.Where(o => o.wkey == wkey.wkey && o.key == key && !string.IsNullOrEmpty(o.app)).FirstOrDefault();
                    }
                }
                // An unknown key is created for this app with the supplied default (or ""), and
                // the default is returned as data.
                if (data == null)
                {
                    db.Add(new Models.Setting()
                    {
                        id = db.NewId(),
                        wkey = wkey.wkey,
                        app = iapp,
                        key = key,
                        value = string.IsNullOrEmpty(value) ? "" : value,
                        description = "",
                    });
                    db.SaveChanges();
                    _rlt.success = true;
                    _rlt.message = "";
                    _rlt.data = value;
                }
                else if (data.key.Equals("Token", StringComparison.OrdinalIgnoreCase))
                {
                    // The Token setting signs requests in OnActionExecuting, so it is never
                    // returned here, whatever its letter case.
                    _rlt.message = "key is not allowed";
                }
                else
                {
                    _rlt.success = true;
                    _rlt.message = data.description;
                    // A stored empty value falls back to the caller's default, and the row's
                    // description is returned as the message.
                    _rlt.data = string.IsNullOrEmpty(data.value) ? value : data.value;
                }
                // Payment merchant keys get an extra check on the resolved value: it must not be
                // empty, and when wkey.wepay is set, it must contain the value. Either failure
                // turns the result into an error.
                if (key == "WxPayId" || key == "AliPayFor")
                {
                    //spm_App(wxpayid/AlipayFor) Setting验证
                    if (string.IsNullOrEmpty(_rlt.data))
                    {
                        _rlt.success = false;
                        _rlt.message = "收款商户（" + key + "）未设置!";
                    }
                    else if (!string.IsNullOrEmpty(wkey.wepay) && !wkey.wepay.Contains(_rlt.data))
                    {
                        _rlt.success = false;
                        _rlt.message = "商户号白名单验证失败，请检查（" + key + "）参数配置是否正确!";
                    }
                }
            }
            return Json(_rlt);
        }
        /// <summary>
        /// Uses the same three-step lookup as setting, applied to labels. An unknown key with a
        /// supplied label creates that label for this app, while an unknown key without one still
        /// answers success with no data.
        /// </summary>
        public IActionResult getlabel()
        {
            var key = GetRequest("key", "");
            var label = GetRequest("label", "");
            if (string.IsNullOrEmpty(key))
            {
                _rlt.message = "key is missing";
            }
            else
            {
                var data = db.Label.Where(o => o.wkey == wkey.wkey && o.key == key && o.app == iapp).FirstOrDefault();
                if (data == null)
                {
                    data = db.Label.Where(o => o.wkey == wkey.wkey && o.key == key && string.IsNullOrEmpty(o.app)).FirstOrDefault();
                    if (data == null)
                    {
                        data = db.Label.Where(o => o.wkey == wkey.wkey && o.key == key && !string.IsNullOrEmpty(o.app)).FirstOrDefault();
                    }
                }
                if (data == null)
                {
                    if (string.IsNullOrEmpty(label))
                    {
                        _rlt.success = true;
                        _rlt.message = "not found key";
                    }
                    else
                    {
                        db.Add(new Models.Label()
                        {
                            id = db.NewId(),
                            wkey = wkey.wkey,
                            app = iapp,
                            key = key,
                            label = label,
                        });
                        db.SaveChanges();
                        _rlt.success = true;
                        _rlt.message = "success";
                        _rlt.data = label;
                    }
                }
                else
                {
                    _rlt.success = true;
                    _rlt.message = "success";
                    // A stored empty label falls back to the one the caller supplied.
                    _rlt.data = string.IsNullOrEmpty(data.label) ? label : data.label;
                }
            }
            return Json(_rlt);
        }
        /// <summary>
        /// Uses the same three-step lookup on enums. Rows of any state are returned, unlike
        /// getenumlist, which requires state &gt; 0.
        /// </summary>
        public IActionResult getenum()
        {
            var key = GetRequest("key", "");
            if (string.IsNullOrEmpty(key))
            {
                _rlt.message = "key is missing";
            }
            else
            {
                var data = db.Enum.Where(o => o.wkey == wkey.wkey && o.key == key && o.app == iapp).FirstOrDefault();
                if (data == null)
                {
                    data = db.Enum.Where(o => o.wkey == wkey.wkey && o.key == key && string.IsNullOrEmpty(o.app)).FirstOrDefault();
                    if (data == null)
                    {
                        data = db.Enum.Where(o => o.wkey == wkey.wkey && o.key == key && !string.IsNullOrEmpty(o.app)).FirstOrDefault();
                    }
                }
                if (data != null)
                {
                    return Json(new Welnonex.ApiResult<Object>()
                    {
                        success = true,
                        message = "success",
                        data = new { app = data.app, key = data.key, label = data.label, description = data.description, sort = data.sort },
                    });
                }
                else
                {
                    _rlt.message = "key is not found";
                }
            }
            return Json(_rlt);
        }
        public IActionResult getenumlist()
        {
            var organ = GetRequest("organ", "");
            var parent = GetRequest("parent", "");
            if (string.IsNullOrEmpty(parent))
            {
                _rlt.message = "parent is missing";
            }
            else
            {
                // The shared condition (wkey, parent, state > 0) is extended with And for each of
                // the three app scopes. The first scope that yields rows is used, so rows from
                // different scopes are never mixed.
                System.Linq.Expressions.Expression<Func<Models.Enum, bool>> exp = a => a.wkey == wkey.wkey && a.parent == parent && a.state > 0;
                var list = db.Enum.Where(exp.And(a => a.app == iapp)).ToList();
                if (list == null || list.Count == 0)
                {
                    list = db.Enum.Where(exp.And(a => string.IsNullOrEmpty(a.app))).ToList();
                    if (list == null || list.Count == 0)
                    {
                        list = db.Enum.Where(exp.And(a => !string.IsNullOrEmpty(a.app))).ToList();
                    }
                }
                var rows = new List<Object>();
                // Sorting by sort happens in memory after the scope is chosen.
                foreach (var row in list.OrderBy(a => a.sort))
                {
                    rows.Add(new { app = row.app, key = row.key, label = row.label, description = row.description, sort = row.sort });
                }
                return Json(new Welnonex.ApiResult<Object>()
                {
                    success = true,
                    message = "success",
                    data = rows,
                });
            }
            return Json(_rlt);
        }

        /// <summary>
        /// 设置组织
        /// </summary>
        /// <returns></returns>
        public IActionResult setorgan()
        {
            // Creates or renames the organ with the caller's id within this wkey.
            var id = GetRequest("id", "");
            var name = GetRequest("name", "");
            var fullname = GetRequest("fullname", "");
            if (string.IsNullOrEmpty(id))
            {
                _rlt.message = "organ id is missing";
            }
            else if (string.IsNullOrEmpty(name))
            {
                _rlt.message = "organ name is missing";
            }
            else
            {
                var entity = db.Organ.Where(a => a.wkey == wkey.wkey && a.id == id).FirstOrDefault();
                if (entity == null)
                {
                    entity = new Models.Organ()
                    {
                        id = id,
                        key = "",
                        type = "",
                        wkey = wkey.wkey,
                        parent = "",
                        state = 1,
                    };
                }
                // name is always overwritten, but fullname only when supplied, so an empty
                // fullname keeps the stored one.
                entity.name = name;
                if (!string.IsNullOrEmpty(fullname))
                {
                    entity.fullname = fullname;
                }
                // An empty key marks the row for insertion: it receives a new GUID key and is
                // added. A row that already has a key is updated.
                if (string.IsNullOrEmpty(entity.key))
                {
                    entity.key = db.NewGuid();
                    db.Add(entity);
                }
                else
                {
                    db.Update(entity);
                }
                if (db.SaveChanges() > 0)
                {
                    // The response returns the organ's key under the name organ.
                    return Json(new { success = true, message = "提交成功，组织架构已保存", organ = entity.key });
                }
                else
                {
                    return Json(new { message = "提交失败，您的操作未保存" });
                }
            }
            return Json(_rlt);
        }
        /// <summary>
        /// 获取组织信息
        /// </summary>
        /// <returns></returns>
        public IActionResult getorgan()
        {
            var id = GetRequest("id", "");
            if (string.IsNullOrEmpty(id))
            {
                _rlt.message = "organ id is missing";
            }
            else
            {
                // If several rows share the id, the one with the highest state is taken; a
                // negative state counts as not found.
                var entity = db.Organ.Where(a => a.wkey == wkey.wkey && a.id == id).OrderByDescending(a => a.state).FirstOrDefault();
                if (entity == null || entity.state < 0)
                {
                    _rlt.message = "organ is not found";
                }
                else
                {
                    // state 1 reports "success" and any other non-negative state reports
                    // "disabled", but data is returned either way. title falls back to name when
                    // fullname is empty.
                    return Json(new Welnonex.ApiResult<Object>()
                    {
                        success = true,
                        message = entity.state == 1 ? "success" : "disabled",
                        data = new
                        {
                            id = entity.id,
                            key = entity.key,
                            name = entity.name,
                            value = entity.id,
                            title = string.IsNullOrEmpty(entity.fullname) ? entity.name : entity.fullname,
                            parent = entity.parent,
                            type = entity.type,
                            sort = entity.sort,
                        },
                    });
                }
            }
            return Json(_rlt);
        }

        /// <summary>
        /// 获取组织名称
        /// </summary>
        /// <returns></returns>
        public IActionResult getorganname()
        {
            // Splits ids with SplitBy and returns the matching organ names joined into one string,
            // in the order the query returns them. No ids gives an empty string with success.
            var ids = GetRequest("ids", "").SplitBy();
            if (ids.Length == 0)
            {
                return Json(new { success = true, data = "" });
            }
            return Json(new { success = true, data = db.Organ.Where(a => a.wkey == wkey.wkey && ids.Contains(a.id)).Select(a => a.name).ToArray().Join() });
        }
        /// <summary>
        /// 获取可用组织列表
        /// </summary>
        /// <returns></returns>
        public IActionResult getorganids()
        {
            // Collects every organ the account is linked to: organs from its permission rows with
            // state 1, organs from OrganRole, and its department.
            var sid = PostRequest("sid", "");
            var rlt = new List<string>();
            if (!string.IsNullOrEmpty(sid))
            {
                rlt.AddRange(db.Permission.Where(o => o.sid == sid && o.state == 1 && o.wkey == wkey.wkey && o.state > 0).Select(a => a.organ).Distinct().ToArray());
                // OrganRole links are taken without any state filter.
                rlt.AddRange(db.OrganRole.Where(o => o.sid == sid && o.wkey == wkey.wkey).Select(a => a.organ).Distinct().ToArray());
                rlt.Add(db.Account.Where(o => o.sid == sid && o.wkey == wkey.wkey).Select(o => o.department).FirstOrDefault());
            }
            // Empty entries, including a null department, are removed, and the rest are sorted,
            // de-duplicated and joined into one string. Without sid the string is empty.
            return Json(new Welnonex.ApiResult<string>() { success = true, message = "success", data = rlt.Where(o => !string.IsNullOrEmpty(o)).OrderBy(o => o).Distinct().ToArray().Join() });
        }
        /// <summary>
        /// 获取可用组织列表
        /// </summary>
        /// <returns></returns>
        public IActionResult getorganlist()
        {
            // Lists organs under a parent, optionally restricted to those the sid is linked to.
            var sid = PostRequest("sid", "");
            var parent = PostRequest("parent", "");
            var rows = new List<Object>();
            var organs = new List<string>();
            var query = db.Organ.Where(o => o.wkey == wkey.wkey && o.state >= 0);
            // An empty parent lists top-level organs, and "all" lists every organ with state >= 0.
            // Any other value lists that parent's children plus any organs named in ids.
            if (string.IsNullOrEmpty(parent))
            {
                query = query.Where(o => string.IsNullOrEmpty(o.parent));
            }
            else if (parent != "all")
            {
                var idsList = PostRequest("ids", "").SplitBy();
                if (idsList.Length > 0)
                {
                    query = query.Where(o => o.parent == parent || idsList.Contains(o.id));
                }
                else
                {
                    query = query.Where(o => o.parent == parent);
                }
            }
            var list = query.ToList();
            // The three sources are queried in turn, and later ones are skipped once enough ids
            // cover the list. For example, with three listed organs and permission rows for all
            // three, neither OrganRole nor the department is read.
            if (list.Count > 0 && !string.IsNullOrEmpty(sid))
            {
                var organKeys = list.Select(o => o.id).ToArray();
                // Permission rows count only with state 1 and only for organs in the current list.
                organs.AddRange(db.Permission.Where(o => o.sid == sid && o.state == 1 && organKeys.Contains(o.organ) && o.wkey == wkey.wkey && o.state > 0).Select(a => a.organ).Distinct().ToArray());
                if (organs.Count < list.Count)
                {
                    organs.AddRange(db.OrganRole.Where(o => o.sid == sid && organKeys.Contains(o.organ) && o.wkey == wkey.wkey).Select(a => a.organ).Distinct().ToArray());
                }
                if (organs.Distinct().Count() < list.Count)
                {
                    organs.Add(db.Account.Where(o => o.sid == sid && o.wkey == wkey.wkey).Select(o => o.department).FirstOrDefault());
                }
            }
            foreach (var row in list)
            {
                // Without sid every listed organ is returned; with sid, only organs whose id
                // appears among the collected ids.
                if (string.IsNullOrEmpty(sid) || organs.Count(o => o == row.id) > 0)
                {
                    rows.Add(new { id = row.id, key = row.key, name = row.name, title = string.IsNullOrEmpty(row.fullname) ? row.name : row.fullname, parent = row.parent, type = row.type, sort = row.sort });
                }
            }
            // LINQ's OrderBy is stable, so the final order is by sort, with ties kept in id order.
            rows = rows.OrderBy(o => ((dynamic)o).id).OrderBy(a => ((dynamic)a).sort).ToList();
            return Json(new Welnonex.ApiResult<Object>()
            {
                success = true,
                message = "success",
                data = rows,
            });
        }

        /// <summary>
        /// 获取组织树
        /// </summary>
        /// <returns></returns>
        public IActionResult getorgantree()
        {
            // Loads all organs of this wkey with state >= 0, with sort as the last ordering
            // applied. It hands them to Models.Organ.GetTree starting from an empty parent.
            var list = db.Organ.Where(c => c.wkey == wkey.wkey && c.state >= 0).OrderBy(o => o.id).OrderBy(o => o.sort).ToList();
            var rlt = Models.Organ.GetTree(list, "");
            return Json(new Welnonex.ApiResult<Object>()
            {
                success = true,
                message = "success",
                data = rlt
            });
        }
        #region 微信开发相关
        /// <summary>
        /// 消息推送
        /// </summary>
        /// <returns></returns>
        public IActionResult wxpush()
        {
            // Sends a WeChat template message to the account named by sid, and data reports the
            // outcome. "1" means the user has no usable openid, "2" means WeChat returned another
            // error, and "3" means sent.
            var sid = GetRequest("sid", "");
            // url arrives Base64-encoded and is decoded before it is placed in the message.
            var url = Encryptor.Base64Decrypt(GetRequest("url", ""));
            var first = GetRequest("first", "");
            var remark = GetRequest("remark", "");
            var contents = GetRequest("contents", "");
            var template = GetRequest("template", "");
            var appid = Models.Setting.Get(wkey.wkey, "WxAppId");
            var secret = Models.Setting.Get(wkey.wkey, "WxAppSecret");
            // Inputs are validated in order, and only the first problem is reported.
            if (string.IsNullOrEmpty(sid))
            {
                _rlt.message = "消息接收人未指定";
            }
            else if (string.IsNullOrEmpty(appid))
            {
                _rlt.message = "微信公众号AppId未设置";
            }
            else if (string.IsNullOrEmpty(secret))
            {
                _rlt.message = "微信公众号AppAppSecret未设置";
            }
            else if (string.IsNullOrEmpty(first))
            {
                _rlt.message = "消息标题未提供";
            }
            else if (string.IsNullOrEmpty(template))
            {
                _rlt.message = "消息模板未指定";
            }
            else
            {
                var entity = db.Account.Where(a => a.wkey == wkey.wkey && a.sid == sid).FirstOrDefault();
                if (entity == null || string.IsNullOrEmpty(entity.wkey))
                {
                    _rlt.message = "Sid无效";
                }
                else if (string.IsNullOrEmpty(entity.wxopenid))
                {
                    _rlt.data = "1";
                    _rlt.message = "用户未绑定微信账号";
                }
                else
                {
                    Dictionary<string, Welnonex.OpenApi.Wx.TemplateData> keyword = new Dictionary<string, Welnonex.OpenApi.Wx.TemplateData>();
                    // contents holds keyword items separated by "@@@"; each becomes keyword1,
                    // keyword2 and so on, by position.
                    var keywords = contents.SplitBy("@@@");
                    for (var i = 0; i < keywords.Length; i++)
                    {
                        // An item is text, optionally followed by "@@" and a colour. A 7-character
                        // value starting with '#' is used as is, a 6-character value gets '#'
                        // prefixed, and anything else falls back to #111111. Items with more than
                        // one "@@" are left out but still use up a number. Example:
                        // "Paid@@ff0000@@@Done" gives keyword1 Paid in #ff0000 and keyword2 Done
                        // in #111111.
                        var words = keywords[i].SplitBy("@@");
                        if (words.Length == 1)
                        {
                            keyword.Add("keyword" + (i + 1), new Welnonex.OpenApi.Wx.TemplateData(words[0], "#111111"));
                        }
                        else if (words.Length == 2)
                        {
                            if (words[1].Length == 7 && words[1][0] == '#')
                            {
                                keyword.Add("keyword" + (i + 1), new Welnonex.OpenApi.Wx.TemplateData(words[0], words[1]));
                            }
                            else if (words[1].Length == 6)
                            {
                                keyword.Add("keyword" + (i + 1), new Welnonex.OpenApi.Wx.TemplateData(words[0], "#" + words[1]));
                            }
                            else
                            {
                                keyword.Add("keyword" + (i + 1), new Welnonex.OpenApi.Wx.TemplateData(words[0], "#111111"));
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(first))
                    {
                        // The title line follows the same text@@colour rule under the key "first",
                        // defaulting to #111111.
                        var first_list = first.SplitBy("@@");
                        if (first_list.Length == 1)
                        {
                            keyword.Add("first", new Welnonex.OpenApi.Wx.TemplateData(first_list[0], "#111111"));
                        }
                        else if (first_list.Length == 2)
                        {
                            if (first_list[1].Length == 7 && first_list[1][0] == '#')
                            {
                                keyword.Add("first", new Welnonex.OpenApi.Wx.TemplateData(first_list[0], first_list[1]));
                            }
                            else if (first_list[1].Length == 6)
                            {
                                keyword.Add("first", new Welnonex.OpenApi.Wx.TemplateData(first_list[0], "#" + first_list[1]));
                            }
                            else
                            {
                                keyword.Add("first", new Welnonex.OpenApi.Wx.TemplateData(first_list[0], "#111111"));
                            }
                        }
                        first = first_list[0];
                    }
                    if (!string.IsNullOrEmpty(remark))
                    {
                        // The remark follows the same rule under the key "remark", but defaults to
                        // #999999.
                        var remark_list = remark.SplitBy("@@");
                        if (remark_list.Length == 1)
                        {
                            keyword.Add("remark", new Welnonex.OpenApi.Wx.TemplateData(remark_list[0], "#999999"));
                        }
                        else if (remark_list.Length == 2)
                        {
                            if (remark_list[1].Length == 7 && remark_list[1][0] == '#')
                            {
                                keyword.Add("remark", new Welnonex.OpenApi.Wx.TemplateData(remark_list[0], remark_list[1]));
                            }
                            else if (remark_list[1].Length == 6)
                            {
                                keyword.Add("remark", new Welnonex.OpenApi.Wx.TemplateData(remark_list[0], "#" + remark_list[1]));
                            }
                            else
                            {
                                keyword.Add("remark", new Welnonex.OpenApi.Wx.TemplateData(remark_list[0], "#999999"));
                            }
                        }
                        remark = remark_list[0];
                    }
                    // If no access token can be obtained, its failure message is returned and
                    // nothing is sent.
                    var token_rlt = Welnonex.OpenApi.Wx.GetAccessToken(appid, secret);
                    if (token_rlt.success)
                    {
                        try
                        {
                            var postData = Welnonex.Serialization.Json.ToString(new
                            {
                                touser = entity.wxopenid,
                                template_id = template,
                                topcolor = "#999999",
                                url = url,
                                data = keyword,
                            });
                            // The API base comes from the WLN_WX_API configuration and defaults to
                            // the public WeChat API host.
                            var data = Welnonex.XServer.Common.PostResponseString(Config.GetConfigs("WLN_WX_API", "https://api.weixin.qq.com") + "/cgi-bin/message/template/send?access_token=" + token_rlt.data, postData);
                            // An empty response leaves _rlt unchanged, so the caller sees a
                            // failure without a message.
                            if (!string.IsNullOrEmpty(data))
                            {
                                dynamic wx_rlt = Newtonsoft.Json.JsonConvert.DeserializeObject<dynamic>(data);
                                // errcode 0 means sent. The code treats 40003 as the user not
                                // being bound: it clears the stored wxopenid, so later pushes stop
                                // at the unbound-user check without calling WeChat.
                                if (wx_rlt.errcode == "0")
                                {
                                    _rlt.success = true;
                                    _rlt.message = wx_rlt.errmsg;
                                    _rlt.data = "3";
                                }
                                else if (wx_rlt.errcode == "40003")
                                {
                                    _rlt.data = "1";
                                    _rlt.message = "用户未绑定微信账号";
                                    entity.wxopenid = "";
                                    db.Update(entity);
                                    db.SaveChanges();
                                }
                                else
                                {
                                    _rlt.data = "2";
                                    _rlt.message = wx_rlt.errmsg;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Exceptions from building, sending or parsing are logged, and their
                            // message is returned as a failure.
                            Welnonex.Log.Loger.Error("WePush:" + ex.Message);
                            _rlt.message = ex.Message;
                        }
                    }
                    else
                    {
                        _rlt.message = token_rlt.message;
                    }
                }
            }
            return Json(_rlt);
        }

        /// <summary>
        /// 获取微信公众号AccessToken
        /// </summary>
        /// <returns></returns>
        public IActionResult wxtoken()
        {
            // Returns the GetAccessToken result unchanged for the configured WeChat app, or a
            // failure naming the missing setting.
            var appid = Models.Setting.Get(wkey.wkey, "WxAppId");
            var secret = Models.Setting.Get(wkey.wkey, "WxAppSecret");
            if (string.IsNullOrEmpty(appid))
            {
                _rlt.message = "微信公众号AppId未设置";
            }
            else if (string.IsNullOrEmpty(secret))
            {
                _rlt.message = "微信公众号AppAppSecret未设置";
            }
            else
            {
                return Json(Welnonex.OpenApi.Wx.GetAccessToken(appid, secret));
            }
            return Json(_rlt);
        }
        #endregion

        /// <summary>
        /// Body shape read by enroll. These nested types hide Models.Enum, Models.AppMenu and
        /// Models.Authority inside this controller, which is why the actions name the database
        /// models with the Models prefix.
        /// </summary>
        public class Enroll
        {
            public List<Enum> enums { get; set; }
            public List<AppMenu> menus { get; set; }
            public List<Authority> authoritys { get; set; }
        }
        public class Enum
        {
            /// <summary>
            /// Hyphens structure the key: enroll derives the parent from the part before the last
            /// hyphen.
            /// </summary>
            public string key { get; set; }
            public string label { get; set; }
            public string description { get; set; }
        }
        public class AppMenu
        {
            public string code { get; set; }
            public string name { get; set; }
            public string icon { get; set; }
            public string link { get; set; }
            public string appto { get; set; }
            /// <summary>
            /// enroll stores an empty parent as null.
            /// </summary>
            public string parent { get; set; }
            public string authority { get; set; }
            /// <summary>
            /// Copied unchanged by enroll; unlike App.sort, it is not clamped at 0.
            /// </summary>
            public int sort { get; set; }
        }
        public class Authority
        {
            /// <summary>
            /// enroll keeps 2 and maps every other value to 1.
            /// </summary>
            public int type { get; set; }
            /// <summary>
            /// Entries with an empty code are skipped by enroll.
            /// </summary>
            public string code { get; set; }
            public string name { get; set; }
            public string description { get; set; }
        }
    }
}
