/*
 * Runs the signed-in operations shell: the home page, the profile and password pages, the JSON
 * menu tree, file upload and the hand-off to external applications, plus every way of signing in
 * and out. Each sign-in path (form login, QR token, signed transfer link, console session) ends by
 * deleting the "session" cookie and writing an AES-encrypted "token" cookie that holds
 * "sid#expiry", with expiry in seconds. The QR, transfer and console paths also draw a fresh
 * random sessionkey, which OpenApp later passes to applications as "wsession" and logout clears.
 * Actions read the tenant through wkey, the current account through _sid and the database through
 * db, all inherited from WebController. Many actions branch on the inherited method value, so one
 * URL serves several JSON operations and falls back to rendering its view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net.Http;
using System.ComponentModel.DataAnnotations;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Welnonex;
using Welnonex.Log;
using Welnonex.Text;
using Welnonex.Mvc;
using Welnonex.Caching;
using Welnonex.XServer;
using WebSite.Models;

namespace WebSite.Controllers
{
    /// <summary>
    /// 运营中心 Controller
    /// </summary>
    public class xcenterController : WebController
    {
        /// <summary>
        /// Minimal HTML shell for JsApi, which swaps the literal "&lt;script&gt;&lt;/script&gt;"
        /// for a generated script, so that exact text must stay in this constant or the page is
        /// sent with no script.
        /// </summary>
        private const string txt = "<html><meta charset=\"utf-8\" /><head><script></script></head></html>";
        /// <summary>
        /// Read once, when the class is first used, from wwwroot/_jsapi.js. JsApi substitutes the
        /// request host into its "var ehost = '';" line, so that exact text must stay in the file
        /// or the host is never filled in.
        /// </summary>
        private static readonly string js = Welnonex.IO.FileEx.Read(Welnonex.IO.PathTool.Map("wwwroot", "_jsapi.js"));
        /// <summary>
        /// Action:index
        /// </summary>
        public IActionResult index()
        {
            // When the account lookup fails, ShowName stays unset and the view must cope without
            // it.
            var r = Models.Account.Get(wkey.wkey, _sid, null);
            if (r.success)
            {
                // An empty display name falls back to the login account name.
                if (string.IsNullOrEmpty(r.data.name))
                {
                    ViewBag.ShowName = r.data.account;
                }
                else
                {
                    ViewBag.ShowName = r.data.name;
                }
            }
            // Defaults for the home tab, which a non-empty EMain setting overrides below.
            ViewBag.EMain = "";
            ViewBag.EMainName = "首页";
            // Without an oem value the shared logo under /oem is used, otherwise Utility.OemAssets
            // builds the path from the asset name, the oem value and the extension.
            ViewBag.LogoBar = string.IsNullOrEmpty(wkey.oem) ? "/oem/logo-bar.png" : Utility.OemAssets("logo-bar", wkey.oem, ".png");
            ViewBag.LogoMin = string.IsNullOrEmpty(wkey.oem) ? "/oem/logo-min.png" : Utility.OemAssets("logo-min", wkey.oem, ".png");
            ViewBag.MinMenu = Models.Setting.Get(wkey.wkey, "MinMenu", db);
            ViewBag.SystemName = Models.Setting.Get(wkey.wkey, "SystemName", db);
            // EMain is stored as "url#title": "/crm/dash#看板" sets EMain to "/crm/dash" and
            // EMainName to "看板", while a value with no '#' only sets the url and keeps the "首页"
            // title.
            var emain = Models.Setting.Get(wkey.wkey, "EMain", db);
            // Applies the default system name when the setting is missing or empty.
            if (string.IsNullOrEmpty(ViewBag.SystemName))
            {
                ViewBag.SystemName = "Emi业务管理系统";
            }

            if (!string.IsNullOrEmpty(emain))
            {
                var emains = emain.SplitBy("#");
                if (emains.Length > 0)
                {
                    ViewBag.EMain = emains[0];
                }
                if (emains.Length > 1)
                {
                    ViewBag.EMainName = emains[1];
                }
            }
            return View();
        }
        /// <summary>
        /// Action:login
        /// </summary>
        [NoLogin]
        public IActionResult login()
        {
            // QR login: the posted code must match an account's qrtoken in this tenant, and the
            // token is blanked afterwards so the same code cannot sign in twice.
            if (method == "qrtoken")
            {
                using var db = new MyContext();
                var qrcode = PostRequest("code", "");
                // An empty code short-circuits to null, so accounts whose qrtoken is already blank
                // are never matched by an empty post.
                Account account = string.IsNullOrEmpty(qrcode) ? null : db.Account.Where(a => a.qrtoken == qrcode && a.wkey == wkey.wkey).AsEnumerable().FirstOrDefault();
                // An account without a sid cannot be placed in the token cookie, so it is refused
                // like an unknown code.
                if (account == null || string.IsNullOrEmpty(account.sid))
                {
                    return Json(new { success = false });
                }
                account.qrtoken = "";
                account.sessiontos = "";
                // A fresh sessionkey of 16 random bytes becomes 32 lowercase hex characters. Any
                // wsession handed to an application before this point no longer matches the
                // account.
                account.sessionkey = System.Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(16)).ToLower();
                db.Update(account);
                // The log entry is given the same context before SaveChanges, so it is saved in
                // the same call as the account change.
                Models.Logs.Add(wkey.wkey, account.sid, "account", "login", account.sid, "用户【" + account.account + "】扫码登录！", ClientIP, db);
                db.SaveChanges();
                Response.Cookies.Delete("session");
                // The cookie value is "sid#expiry" with expiry now + 7200, two hours ahead,
                // encrypted with Utility.CookieSafe.
                Response.Cookies.Append("token", (account.sid + "#" + (now + 7200)).AesEncrypt(Utility.CookieSafe));
                // Blanks the cached permission entry for this account for one day (86400 seconds).
                Cache.Set(wkey.wkey + "_permission_" + account.sid, "", 86400);
                return Json(new { success = true });
            }
            else if (method == "verifycode")
            {
                // Captcha: a 4-character random code is drawn as a 100x36 PNG, and only its
                // encrypted form goes to the client in the "verifycode" cookie, which the login
                // check decrypts again.
                var code = StringUtil.CreateRndStrE(4);
                var stm = new MemoryStream(Utility.GenerateCaptchaImage(100, 36, code));
                Response.Cookies.Append("verifycode", code.AesEncrypt(Utility.CookieSafe));
                return new FileStreamResult(stm, "image/png");//指定输出格式为图片
            }
            // Form login. A request with no account field is treated as a request for the login
            // page itself.
            var account1 = PostRequest("account", "");
            var passwd = PostRequest("password", "");
            // Captcha checking is on only when the VerifyCode setting is exactly the string
            // "true".
            var vcheck = Models.Setting.Get(wkey.wkey, "VerifyCode", "false", db);
            if (string.IsNullOrEmpty(account1))
            {
                string miitICP = Models.Setting.Get(wkey.wkey, "MiitICP", db);
                ViewBag.LoginBg = string.IsNullOrEmpty(wkey.oem) ? "/oem/loginbg.jpg" : Utility.OemAssets("loginbg", wkey.oem, ".jpg");
                ViewBag.OrganName = Models.Setting.Get(wkey.wkey, "OrganName", "示例科技", db);
                ViewBag.SystemName = Models.Setting.Get(wkey.wkey, "SystemName", "EMI业务管理系统", db);
                ViewBag.VerifyCode = vcheck;
                // A non-empty MiitICP value is inserted into a link to the MIIT filing site, and
                // the view receives it as an HTML fragment.
                ViewBag.MiitICP = string.IsNullOrEmpty(miitICP) ? "" : " &nbsp;<a style=\"color:#868686;text-decoration:none\" href=\"http://beian.miit.gov.cn\" target=\"_blank\">" + miitICP + "</a>";
                return View("login");
            }
            try
            {
                // An empty message means no check has failed yet, and the login goes ahead only
                // while it stays empty.
                ApiResult<string> result = new ApiResult<string>() { message = "" };
                if (vcheck == "true")
                {
                    // vcheck is reused to hold the posted captcha text once the setting has been
                    // read.
                    vcheck = PostRequest("verifycode", "");
                    // A posted password equal to this fixed constant is answered as if the
                    // password field were empty.
                    if (passwd == "386F26316D888736B7EA69CF0CBBDFD2")
                    {
                        result.message = "请先填写登录密码";
                    }
                    else if (string.IsNullOrEmpty(vcheck))
                    {
                        result.message = "请先填写登录验证码";
                    }
                    else if (vcheck.ToLower() != GetCookies("verifycode").AesDecrypt(Utility.CookieSafe).ToLower() || Cache.GetAllowNull("verifycode_" + GetCookies("verifycode")) != null)
                    {
                        // The captcha is refused when it differs, ignoring case, from the
                        // decrypted cookie, or when the cookie's ciphertext is already cached as
                        // used. Code "101" marks this case for the client.
                        result.message = "验证码错误，请重新填写";
                        result.code = "101";
                    }
                }
                if (string.IsNullOrEmpty(result.message))
                {
                    // The cookie's ciphertext is marked as used for 30 days before the password is
                    // checked, so a captcha is spent even when the password turns out to be wrong.
                    if (Models.Setting.Get(wkey.wkey, "VerifyCode", "false", db) == "true")
                    {
                        //验证码只用于一次登录尝试
                        Cache.Set("verifycode_" + GetCookies("verifycode"), "", 30 * 86400);
                        Response.Cookies.Delete("verifycode");
                    }
                    // On success, data carries the account sid that goes into the token cookie.
                    result = Account.Login(wkey.wkey, account1, passwd, ClientIP, db);
                    if (result.success)
                    {
                        // The default session lasts 14400 seconds (4 hours). Any non-empty
                        // autologin field adds 2592000 more, giving 2606400 seconds in total.
                        long expires = now + 14400;
                        if (!string.IsNullOrEmpty(PostRequest("autologin", "")))
                        {
                            expires = expires + 30 * 86400;//30天免登录
                        }
                        Response.Cookies.Delete("session");
                        Response.Cookies.Append("token", (result.data + "#" + expires).AesEncrypt(Utility.CookieSafe));
                        Cache.Set(wkey.wkey + "_permission_" + result.data, "", 86400);
                        // Saves whatever Account.Login left tracked on db.
                        db.SaveChanges();
                    }
                    else if (db.Account.Where(a => a.wkey == wkey.wkey).Count() == 0)
                    {
                        // When the tenant has no accounts yet, a request to /install is fired and
                        // the user is asked to retry. The task is not awaited, so this response
                        // never waits for it or sees its result.
                        var url = "http://" + wkey.Domain;
                        if (wkey.Domain == "127.0.0.1" || wkey.Domain == "localhost")
                        {
                            // For local hosts the request port is appended so the install call
                            // reaches this same process.
                            url += ":" + Request.Host.Port;
                        }
                        new System.Net.Http.HttpClient().GetAsync(url + "/install");
                        result.message = "系统正在初始化，请3至5分钟后再操作!";
                    }
                }
                return Json(result);
            }
            catch (Exception ex)
            {
                // Any exception is logged and its message is returned to the client as the failure
                // text.
                Loger.Error(ex.Message);
                return Json(new { success = false, message = ex.Message });
            }
        }
        /// <summary>
        /// Action:logout
        /// </summary>
        [NoLogin]
        public IActionResult logout()
        {
            // Clearing sessionkey and sessiontos means any wsession already given to an
            // application stops matching. Without a matching account, only the cookies are
            // removed.
            var account = db.Account.Where(o => o.sid == _sid && o.wkey == wkey.wkey).AsEnumerable().FirstOrDefault();
            if (account != null)
            {
                account.sessiontos = "";
                account.sessionkey = "";
                db.Update(account);
                db.SaveChanges();
            }
            Response.Cookies.Delete("token");
            Response.Cookies.Delete("session");
            return Redirect("/login");
        }
        /// <summary>
        /// Action:empty
        /// </summary>
        public IActionResult empty()
        {
            return View();
        }
        /// <summary>
        /// Action:profile
        /// </summary>
        public IActionResult profile()
        {
            // "get" returns the profile as JSON, "update" saves it, and any other method renders
            // the page.
            if (method == "get")
            {
                var account = db.Account.Where(a => a.wkey == wkey.wkey && a.sid == _sid).FirstOrDefault();
                if (account == null)
                {
                    return Json(new { message = "您的登录已超时，请重新登录!!!" });
                }
                // The default avatar under /oem is used when the stored avatar is null. An empty
                // string is returned as is.
                return Json(new
                {
                    sid = account.sid,
                    name = account.name,
                    account = account.account,
                    telphone = account.telphone,
                    jobnumber = account.jobnumber,
                    avatar = account.avatar ?? "/oem/avatar.jpg",
                    success = true
                });
            }
            else if (method == "update")
            {
                var account = db.Account.Where(a => a.wkey == wkey.wkey && a.sid == _sid).FirstOrDefault();
                if (account == null)
                {
                    return Json(new { message = "您的账号无效，请重新登录" });
                }
                // Fields missing from the post are saved as empty strings rather than left
                // unchanged.
                account.name = PostRequest("name", "");
                account.telphone = PostRequest("telphone", "");
                account.jobnumber = PostRequest("jobnumber", "");
                db.Update(account);
                if (db.SaveChanges() > 0)
                {
                    return Json(new { success = true, message = "个人资料更新成功" });
                }
                else
                {
                    return Json(new { message = "操作失败，请尝试重新提交" });
                }
            }
            return View();
        }
        /// <summary>
        /// Action:app
        /// </summary>
        [ActionName("app")]
        public IActionResult OpenApp()
        {
            // Encoded slashes are turned into real separators before splitting. The first segment
            // names the app, and up to three further segments form the link, so any segments after
            // the fourth are dropped. Segments crm, order, list give app "crm" and link
            // "/order/list".
            PathString requestPs = Request.Path;
            var request = requestPs.Value.Replace("%2F", "/").Replace("%2f", "/").SplitBy("/");
            var app = request.Length == 0 ? "" : request[0];
            var p0 = request.Length > 1 ? request[1] : "";
            var p1 = request.Length > 2 ? request[2] : "";
            var p2 = request.Length > 3 ? request[3] : "";
            var link = "";
            // The app must exist in this tenant, and an empty app name skips the query entirely.
            var appData = string.IsNullOrEmpty(app) ? null : db.App.Where(a => a.wkey == wkey.wkey && a.app == app).FirstOrDefault();
            if (appData == null)
            {
                return ErrorMsg("您访问的页面无效");
            }
            if (!string.IsNullOrEmpty(p0))
            {
                link += "/" + p0;
            }
            if (!string.IsNullOrEmpty(p1))
            {
                link += "/" + p1;
            }
            if (!string.IsNullOrEmpty(p2))
            {
                link += "/" + p2;
            }
            List<KeyValuePair<string, string>> pars = new List<KeyValuePair<string, string>>();
            // A '?' inside the rebuilt path, for example one that arrived encoded, is split off.
            // Each "k=v" piece becomes a parameter, taking the first two parts of its split on
            // '='.
            if (link.IndexOf('?') > 0)
            {
                var pairs = link.Substring(link.IndexOf('?') + 1).SplitBy("&");
                link = link.Substring(0, link.IndexOf('?'));
                foreach (var pairText in pairs)
                {
                    var pair = pairText.SplitBy("=");
                    pars.Add(new KeyValuePair<string, string>(pair[0], pair[1]));
                }

            }
            // The real query string comes next, so its keys follow any that were embedded in the
            // path.
            foreach (var k in this.Request.Query.Keys)
            {
                pars.Add(new KeyValuePair<string, string>(k, this.Request.Query[k]));
            }
            // The current account's sessionkey is sent as "wsession" and the request host as
            // "ehost", so the app receives both alongside the caller's parameters.
            string session = this.db.Account.Where(o => o.sid == _sid && o.wkey == wkey.wkey).Select(o => o.sessionkey).AsEnumerable().FirstOrDefault();
            pars.Add(new KeyValuePair<string, string>("ehost", this.Request.Host.Value));
            pars.Add(new KeyValuePair<string, string>("wsession", session));
            link = XServer.Common.CreateUrl(true, app, appData.host, link, pars.ToArray());
            // https setting: with 0 and an https referer, the view is shown with the link in
            // NoHttps instead of redirecting. With 2 https is always forced, and with 1 it is
            // forced only when the referer is https.
            if (appData.https == 0 && UrlReferer.StartsWith("https://"))
            {
                ViewBag.NoHttps = link;
                return View();
            }
            else if (appData.https == 2 || (appData.https == 1 && UrlReferer.StartsWith("https://")))
            {
                if (link.StartsWith("http://"))
                {
                    link = "https://" + link.Substring(7);
                }
                else if (link.IndexOf("://") < 0)
                {
                    link = "https://" + link;
                }
            }
            return Redirect(link);
        }
        /// <summary>
        /// Action:error
        /// </summary>
        [Route("error")]
        public IActionResult error()
        {
            // A "message" query value replaces errorMsg and is sent back as plain content.
            if (Request.Query.ContainsKey("message"))
            {
                errorMsg = (string)Request.Query["message"];
            }
            return Content(errorMsg);
        }
        /// <summary>
        /// Action:passwd
        /// </summary>
        public IActionResult passwd()
        {
            // Checks run in order: the account exists, the old password is filled, the new
            // password is filled, and both new entries match. The first failing check is the only
            // message returned.
            if (method == "save")
            {
                string post_opwd = PostRequest("opwd", "");
                string post_npwd = PostRequest("npwd", "");
                string post_rpwd = PostRequest("rpwd", "");
                var account = db.Account.Where(a => a.sid == _sid && a.wkey == wkey.wkey).FirstOrDefault();
                if (account == null)
                {
                    return Json(new { message = "登录超时，请重新登录" });
                }
                if (post_opwd.IsNullOrEmpty())
                {
                    return Json(new { message = "旧密码未填写，请填写" });
                }
                if (post_npwd.IsNullOrEmpty())
                {
                    return Json(new { message = "新密码未填写，请填写" });
                }
                if (post_npwd != post_rpwd)
                {
                    return Json(new { message = "两次输入的密码不一致" });
                }
                // Both passwords are hashed with Md5Encryptor32(2) before comparing, since the
                // stored password is kept in that form.
                post_opwd = post_opwd.Md5Encryptor32(2);
                post_npwd = post_npwd.Md5Encryptor32(2);
                if (account.password != post_opwd)
                {
                    // A wrong old password is accepted only when the stored password is empty and
                    // the hashed old password equals the DefaultPwd setting passed through
                    // Md5Encryptor32(5).
                    if ((!string.IsNullOrEmpty(account.password)) || post_opwd != Models.Setting.Get(wkey.wkey, "DefaultPwd", (MyContext)null).Md5Encryptor32(5))
                    {
                        return Json(new { message = "您输入的原密码错误" });
                    }
                }
                account.password = post_npwd;
                db.Update(account);
                if (db.SaveChanges() > 0)
                {
                    return Json(new { success = true });
                }
                else
                {
                    return Json(new { message = "提交失败，密码未修改" });
                }
            }
            return View();
        }
        /// <summary>
        /// Action:menu
        /// </summary>
        [ActionName("menu")]
        public IActionResult BuildMenu()
        {
            // Roles come from the account's own role plus its OrganRole rows. Their
            // comma-separated permission strings are merged and split on commas, then
            // de-duplicated.
            List<object> apps = new List<object>();
            var role = db.Account.Where(a => a.wkey == wkey.wkey && a.sid == _sid).Select(a => a.role).AsEnumerable().FirstOrDefault();
            List<string> roleList = new List<string>();
            roleList.AddRange(db.OrganRole.Where(a => a.wkey == wkey.wkey && a.sid == _sid).Select(a => a.role).ToList());
            if (!string.IsNullOrEmpty(role))
            {
                roleList.Add(role);
            }
            var roles = roleList.ToArray();
            var codes = StringUtil.Join(db.Roles.Where(a => a.wkey == wkey.wkey && roles.Contains(a.code)).Select(a => a.permission).ToArray()).SplitBy(",").Distinct().ToArray();
            // Permissions granted directly to the account with state 1 are added to the role
            // permissions.
            codes = db.Permission.Where(a => a.wkey == wkey.wkey && a.state == 1 && a.sid == _sid).Select(a => a.code).AsEnumerable().Concat(codes).Distinct().ToArray();
            // Authority rows whose code is held map to app keys. When no code is held, the query
            // is skipped.
            var authorities = codes.Length == 0 ? new List<string>() : db.Authority.Where(a => a.wkey == wkey.wkey && !string.IsNullOrEmpty(a.app) && codes.Contains(a.code))
                .Select(a => a.app).ToList();
            // Apps that have any menu entry with no authority are open to everyone, so they join
            // the list regardless of permissions.
            var appkeys = authorities.Concat(db.AppMenu.Where(a => a.wkey == wkey.wkey && !string.IsNullOrEmpty(a.app) && string.IsNullOrEmpty(a.authority)).Select(a => a.app).ToArray()).Distinct().ToList();
            // Apps with a negative sort are hidden, and the rest keep their sort order in the
            // result.
            var appapps = appkeys.Count == 0 ? new App[0] : db.App.Where(a => a.wkey == wkey.wkey && a.sort >= 0 && appkeys.Contains(a.app)).OrderBy(a => a.sort).ToArray();
            var allmenus = appapps.Length == 0 ? new AppMenu[0] : db.AppMenu.Where(a => a.wkey == wkey.wkey && appkeys.Contains(a.app)).OrderBy(a => a.sort).ToArray();
            if (appapps.Length != 0)
            {
                foreach (var app0 in appapps)
                {
                    //排除没有业务权限的应用主菜单
                    if (!appkeys.Contains(app0.app) && db.AppMenu.Where(a => a.wkey == wkey.wkey && a.app == app0.app && string.IsNullOrEmpty(a.authority)).Count() <= 0)
                    {
                        continue;
                    }
                    var host = app0.host.IndexOf("://") < 0 ? app0.host : app0.host.Substring(app0.host.IndexOf("://") + 3);
                    host = (app0.https > 0 ? "//" : "http://") + host;
                    var menus = new List<object>();
                    // Only top-level entries (empty parent) are walked, each with a single level
                    // of children. An entry is shown when it has no authority or
                    // Permission.ForMenu allows it.
                    foreach (var menu in allmenus.Where(a => a.app == app0.app && string.IsNullOrEmpty(a.parent)))
                    {
                        if (string.IsNullOrEmpty(menu.authority) || Permission.ForMenu(wkey.wkey, _sid, menu.authority, codes, db))
                        {
                            var child = allmenus.Where(a => a.parent == menu.code && a.app == app0.app).ToArray();
                            if (child.Count() > 0)
                            {
                                var childmenus = new List<object>();
                                foreach (var c in child)
                                {
                                    if (string.IsNullOrEmpty(c.authority) || Permission.ForMenu(wkey.wkey, _sid, c.authority, codes, db))
                                    {
                                        childmenus.Add(new
                                        {
                                            name = c.name,
                                            icon = string.IsNullOrEmpty(c.icon) ? "none" : (c.icon.IndexOf("//") < 0 ? host + c.icon : c.icon),
                                            link = (string.IsNullOrEmpty(c.link) || c.link[0] == '/') ? "/" + (string.IsNullOrEmpty(c.appto) ? app0.app : c.appto) + c.link : c.link
                                        });
                                    }
                                }
                                // A parent that has children is shown only if at least one child
                                // survives the permission check.
                                if (childmenus.Count > 0)
                                {
                                    menus.Add(new
                                    {
                                        name = menu.name,
                                        icon = string.IsNullOrEmpty(menu.icon) ? "/svg/app.svg" : (menu.icon.IndexOf("//") < 0 ? host + menu.icon : menu.icon),
                                        link = (string.IsNullOrEmpty(menu.link) || menu.link[0] == '/') ? "/" + (string.IsNullOrEmpty(menu.appto) ? app0.app : menu.appto) + menu.link : menu.link,
                                        child = childmenus
                                    });
                                }
                            }
                            else
                            {
                                menus.Add(new
                                {
                                    name = menu.name,
                                    icon = string.IsNullOrEmpty(menu.icon) ? "/svg/app.svg" : (menu.icon.IndexOf("//") < 0 ? host + menu.icon : menu.icon),
                                    link = (string.IsNullOrEmpty(menu.link) || menu.link[0] == '/') ? "/" + (string.IsNullOrEmpty(menu.appto) ? app0.app : menu.appto) + menu.link : menu.link
                                });
                            }
                        }
                    }
                    // An app with no visible menus is left out entirely.
                    if (menus.Count > 0)
                    {
                        apps.Add(new { name = app0.name, menus = menus });
                    }
                }
            }
            List<object> myMenu = new List<object>();
            // Only the "flow" oem gets the to-do group, and flow design inside it needs
            // System_Flow.
            if (this.wkey.oem == "flow")
            {
                List<object> doTask = new List<object>();
                doTask.Add(new { icon = "/svg/user.svg", name = "我的待办", link = "/flow/flows" });
                if (Permission.ForMenu(wkey.wkey, _sid, "System_Flow", codes, db))
                {
                    doTask.Add(new { icon = "/svg/flows.svg", name = "流程设计", link = "/flow/scheme" });
                }
                myMenu.Add(new { icon = "/svg/my.svg", name = "待办业务", menus = doTask });
            }
            List<object> manageMenus = new List<object>();
            if (Permission.ForMenu(wkey.wkey, _sid, "System_Setting", codes, db))
            {
                manageMenus.Add(new { icon = "/svg/system.svg", name = "系统设置", link = "/system/setting" });
            }
            if (Permission.ForMenu(wkey.wkey, _sid, "System_Enums", codes, db))
            {
                manageMenus.Add(new { icon = "/svg/data.svg", name = "基础数据", link = "/system/enums" });
            }
            // The organisation menu is hidden when the tenant's organ value is 1, whatever the
            // permissions say.
            if (this.wkey.organ != 1 && Permission.ForMenu(wkey.wkey, _sid, "System_Organs", codes, db))
            {
                manageMenus.Add(new { icon = "/svg/organ.svg", name = "组织机构", link = "/system/organs" });
            }
            if (Permission.ForMenu(wkey.wkey, _sid, "System_Account", codes, db))
            {
                manageMenus.Add(new { icon = "/svg/users.svg", name = "用户账号", link = "/system/account" });
            }
            if (Permission.ForMenu(wkey.wkey, _sid, "System_Apps", codes, db))
            {
                manageMenus.Add(new { icon = "/svg/apps.svg", name = "应用管理", link = "/system/apps" });
            }
            if (manageMenus.Count > 0)
            {
                myMenu.Add(new { icon = "/svg/setting.svg", name = "管理中心", menus = manageMenus });
            }
            // The user centre group is always present, so the "系统" group is never empty and is
            // always added last.
            List<object> userMenu = new List<object>();
            userMenu.Add(new { icon = "/svg/user.svg", name = "个人档案", link = "/xcenter/profile" });
            userMenu.Add(new { icon = "/svg/lock.svg", name = "密码修改", link = "/xcenter/passwd" });
            myMenu.Add(new { icon = "/svg/my.svg", name = "用户中心", menus = userMenu });
            apps.Add(new { name = "系统", menus = myMenu });
            return Json(apps);
        }
        /// <summary>
        /// 云存储上传接口
        /// </summary>
        public IActionResult upload()
        {
            // Only the first uploaded file is stored. Its lowercased extension, including the dot,
            // is kept, and the name becomes "yyyyMM/MMdd/" plus 8 random characters plus that
            // extension.
            ApiResult<string> result = new ApiResult<string>();
            if (Request.Form.Files != null && Request.Form.Files.Count > 0)
            {
                var file = Request.Form.Files[0];
                var extname = file.FileName.LastIndexOf('.') < 0 ? "" : file.FileName.Substring(file.FileName.LastIndexOf('.')).ToLower();
                string path = DateTools.GetNow().ToString("yyyyMM") + "/" + DateTools.GetNow().ToString("MMdd") + "/" + StringUtil.CreateRndStrE(8) + extname;
                if (XStorage.Upload(path, file.OpenReadStream()))
                {
                    return Json(new
                    {
                        success = true,
                        code = "SUCCESS",
                        message = file.FileName,
                        name = file.Name,
                        size = file.Length.ToString(),
                        uri = XStorage.ConvertUrlToFullUrl(path),
                        path = "/" + path,
                        extension = extname
                    });
                }
                // When the upload fails and local storage is not in use, the UploadPath hint is
                // returned. Otherwise the result goes back with no message.
                if (!XStorage.Local.Using)
                {
                    result.message = "请先设置参数“UploadPath”";
                }
            }
            else
            {
                result.message = "请先选择要上传的文件";
            }
            return Json(result);
        }

        /// <summary>
        /// Action:transfer
        /// </summary>
        [NoLogin]
        [Route("transfer/{uid}/{code}")]
        [Route("transfer/{uid}/{code}/{path0}")]
        [Route("transfer/{uid}/{code}/{path0}/{path1}")]
        [Route("transfer/{uid}/{code}/{path0}/{path1}/{path2}")]
        public IActionResult transfer()
        {
            // Signed entry link: code must equal the lowercase 16-character MD5 of uid, then the
            // remaining path, then the Token setting. For "/transfer/u1/<code>/crm/list", p is
            // "/crm/list" and the hashed text is "u1/crm/list" followed by the secret.
            var uid = Request.RouteValues.ContainsKey("uid") ? Request.RouteValues["uid"].ToString() : "";
            var code = Request.RouteValues.ContainsKey("code") ? Request.RouteValues["code"].ToString() : "";
            var secret = Models.Setting.Get(wkey.wkey, "Token", "",db);

            PathString requestPs = Request.Path;
            var p = requestPs.Value.Replace("/transfer/" + uid + "/" + code, "").TrimEnd('/');
            var md5 = (uid + p + secret).Md5Encryptor16().ToLower();
            if (string.IsNullOrEmpty(uid))
            {
                errorTitle = "缺少“uid”参数";
                return this.ErrorMsg("格式：transfer/{uid}/{code}/{path0}/{path1}/{path2}");
            }
            if (string.IsNullOrEmpty(code))
            {
                errorTitle = "缺少“code”参数";
                return this.ErrorMsg("格式：transfer/{uid}/{code}/{path0}/{path1}/{path2}");
            }
            // An empty Token setting rejects every link, whatever code is supplied.
            if (string.IsNullOrEmpty(secret) || code.ToLower() != md5)
            {
                Loger.Error("transfer:" + p);
                var organName = Models.Setting.Get(wkey.wkey, "OrganName", "", db);
                return ErrorMsg("授权验证失败，请检查平台Api Token是否一致" + (string.IsNullOrEmpty(organName) ? "" : "<br/>【" + organName + "】"));
            }
            // With duplicate login names, the most recently created account wins.
            var account = db.Account.Where(a => a.account == uid && a.wkey == wkey.wkey).OrderByDescending(o => o.create).AsEnumerable().FirstOrDefault();
            if (account == null)
            {
                var organName = Models.Setting.Get(wkey.wkey, "OrganName", "", db);
                return ErrorMsg("账号“" + uid + "”未获得本系统授权" + (string.IsNullOrEmpty(organName) ? "" : "<br/>【" + organName + "】"));
            }
            // A state below 1 marks the account as disabled.
            if (account.state < 1)
            {
                var organName = Models.Setting.Get(wkey.wkey, "OrganName", "", db);
                return ErrorMsg("账号“" + uid + "”当前处于停用状态" + (string.IsNullOrEmpty(organName) ? "" : "<br/>【" + organName + "】"));
            }
            // Rotates the sessionkey, issues a two-hour token and redirects to the signed path, or
            // to "/" when there is none.
            account.sessiontos = "";
            account.sessionkey = System.Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(16)).ToLower();
            db.Update(account);
            db.SaveChanges();
            Response.Cookies.Delete("session");
            Response.Cookies.Append("token", (account.sid + "#" + (now + 7200)).AesEncrypt(Utility.CookieSafe));
            var url = string.IsNullOrEmpty(p) ? "/" : p;

            return Redirect(url);
        }

        /// <summary>
        /// Action:console
        /// </summary>
        [NoLogin]
        [Route("console/{app}")]
        [Route("console/{app}/{path0}")]
        [Route("console/{app}/{path0}/{path1}")]
        [Route("console/{app}/{path0}/{path1}/{path2}")]
        public IActionResult console()
        {
            // The xsession value is checked against ConsoleUrl + "/api/xsession?key=", and only a
            // response whose success field equals "True" signs the user in.
            var xsession = Request.Query.ContainsKey("xsession") ? Request.Query["xsession"].ToString() : "";
            var app = Request.RouteValues.ContainsKey("app") ? Request.RouteValues["app"].ToString() : "";
            var console = Models.Setting.Get(wkey.wkey, "ConsoleUrl", "", db);
            if (string.IsNullOrEmpty(app))
            {
                errorTitle = "缺少“app”参数";
                return this.ErrorMsg("格式：console/{app}/{path0}/{path1}/{path2}");
            }
            if (string.IsNullOrEmpty(xsession))
            {
                errorTitle = "缺少“xsession”参数";
                return this.ErrorMsg("格式：console/{app}/{path0}/{path1}/{path2}?xsession=xxxxxx");
            }
            if (string.IsNullOrEmpty(console))
            {
                errorTitle = "ConsoleUrl参数未配置";
                return this.ErrorMsg("ConsoleUrl参数未配置，请到系统设置中设置");
            }
            var url = console + "/api/xsession?key=" + xsession;
            // "/console/crm/list" becomes "/crm/list", and a trailing slash is removed.
            var p = Request.Path.Value.Replace("/console/", "/").TrimEnd('/');
            var text = XServer.Common.GetResponseString(url, 0, 10);
            var json = Newtonsoft.Json.JsonConvert.DeserializeObject<dynamic>(text);
            if (json.success == "True")
            {
                string sid = (string)json.sid;
                string uid = (string)json.account.ToString();
                string truename = (string)json.truename.ToString();
                string platform = (string)json.platform.ToString();
                string platformId = (string)json.platformId.ToString();
                bool istimeout = json.timeout.ToString().ToLower() == "true";
                // The account is found by the login name from the console response, newest first,
                // and is subject to the same authorisation and disabled checks as transfer.
                var account = db.Account.Where(a => a.account == uid && a.wkey == wkey.wkey).OrderByDescending(o => o.create).AsEnumerable().FirstOrDefault();
                if (account == null)
                {
                    var organName = Models.Setting.Get(wkey.wkey, "OrganName", "", db);
                    return ErrorMsg("账号“" + uid + "”未获得本系统授权" + (string.IsNullOrEmpty(organName) ? "" : "<br/>【" + organName + "】"));
                }
                if (account.state < 1)
                {
                    var organName = Models.Setting.Get(wkey.wkey, "OrganName", "", db);
                    return ErrorMsg("账号“" + uid + "”当前处于停用状态" + (string.IsNullOrEmpty(organName) ? "" : "<br/>【" + organName + "】"));
                }
                account.sessiontos = "";
                account.sessionkey = System.Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(16)).ToLower();
                db.Update(account);
                db.SaveChanges();
                Response.Cookies.Delete("session");
                Response.Cookies.Append("token", (account.sid + "#" + (now + 7200)).AesEncrypt(Utility.CookieSafe));
                // The target path carries the platform and platformId values from the console
                // response as "platform" and "point". An empty path redirects to "/" with no
                // parameters.
                var url1 = string.IsNullOrEmpty(p) ? "/" : (p + "?platform=" + platform + "&point=" + platformId);

                return Redirect(url1);
            }
            else
            {
                errorTitle = "会话无效";
                return this.ErrorMsg("授权无效，请通过控制台菜单访问当前页面");
            }
        }

        /// <summary>
        /// Action:jsapi
        /// </summary>
        [NoLogin]
        [ActionName("jsapi")]
        public IActionResult JsApi()
        {
            // Each value is passed through JavaScriptEncoder before being placed in a
            // single-quoted JavaScript string, so quotes and other special characters in it are
            // escaped.
            var result = new ContentResult();
            result.ContentType = "text/html";
            if (method == "post")
            {
                var data = GetRequest("data", "");
                // "post" forwards the data to the top window with postMessage, using '*' as the
                // target origin.
                result.Content = txt.Replace("<script></script>", "<script>top.postMessage('" + JavaScriptEncoder.Default.Encode(data) + "', '*')</script>");
            }
            else if (method == "open")
            {
                // The url is URL-decoded first, then encoded again for the script, so a url sent
                // percent-encoded reaches openTab in its plain form.
                var url = StringUtil.UrlDecode(GetRequest("url", ""));
                var name = GetRequest("name", "");
                // The open, back and close operations call openTab, activeTab and closeTab on the
                // frame two levels up.
                result.Content = txt.Replace("<script></script>", "<script>window.parent.parent.openTab('" + JavaScriptEncoder.Default.Encode(url) + "', '" + JavaScriptEncoder.Default.Encode(name) + "')</script>");
            }
            else if (method == "back")
            {
                var name = GetRequest("name", "");
                result.Content = txt.Replace("<script></script>", "<script>window.parent.parent.activeTab('" + JavaScriptEncoder.Default.Encode(name) + "')</script>");
            }
            else if (method == "close")
            {
                var name = GetRequest("name", "");
                result.Content = txt.Replace("<script></script>", "<script>window.parent.parent.closeTab('" + JavaScriptEncoder.Default.Encode(name) + "')</script>");
            }
            else if (method == "tologin")
            {
                result.Content = txt.Replace("<script></script>", "<script>top.location.href='/login'</script>");
            }
            else
            {
                // Any other method returns the _jsapi.js script, with ehost set to the request
                // host name and no port.
                result.ContentType = "text/javascript";
                result.Content = js.Replace("var ehost = '';", "var ehost = '" + Request.Host.Host + "';");
            }
            return result;
        }
    }
}
