using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http;
using Welnonex;
using Welnonex.Caching;
using Welnonex.Log;
using Welnonex.Text;
using Welnonex.IO;
using Welnonex.Mvc;
using Newtonsoft.Json;
using Welnonex.XServer;
using Microsoft.EntityFrameworkCore;

namespace WebSite.Controllers
{
    /// <summary>
    /// Shell pages for the main console: login and logout, profile, password, menu, uploads, app
    /// forwarding, and the transfer and console sign-in jumps.
    /// </summary>
    public class priroviaController : WebController
    {
        /// <summary>
        /// The empty script tag is the placeholder that each jsapi() branch replaces.
        /// </summary>
        const string txt = "<html><meta charset=\"utf-8\" /><head><script></script></head></html>";

        public IActionResult index()
        {
            var pr = Models.Account.Get(wkey.wkey, _sid);
            if (pr.success)
            {
                if (string.IsNullOrEmpty(pr.data.name))
                {
                    ViewBag.ShowName = pr.data.account;
                }
                else
                {
                    ViewBag.ShowName = pr.data.name;
                }
            }
            // Defaults to use when the EMain setting is empty or has no "#name" part.
            ViewBag.EMain = "";
            ViewBag.EMainName = "首页";
            ViewBag.LogoBar = Utility.OemAssets("logo-bar", wkey.oem);
            ViewBag.LogoMin = Utility.OemAssets("logo-min", wkey.oem);
            ViewBag.MinMenu = Models.Setting.Get(wkey.wkey, "MinMenu", db);
            ViewBag.ToHttps = Models.Setting.Get(wkey.wkey, "ToHttps", db);
            ViewBag.CheckCA = Models.Setting.Get(wkey.wkey, "CheckCA", db);
            ViewBag.ShowIDMark = Models.Setting.Get(wkey.wkey, "ShowIDMark", db);
            ViewBag.SystemName = Models.Setting.Get(wkey.wkey, "SystemName", db);
            // An unset SystemName falls back to a fixed title.
            if (string.IsNullOrEmpty(ViewBag.SystemName))
            {
                ViewBag.SystemName = "Emi业务管理系统";
            }
            //页首顶部栏
            var main = Models.Setting.Get(wkey.wkey, "EMain", db);
            if (!string.IsNullOrEmpty(main))
            {
                // EMain is stored as "url#name". For example "/dash#Dashboard" gives EMain "/dash"
                // and EMainName "Dashboard". A value without "#" keeps the default name.
                var bs = main.SplitBy("#");
                if (bs.Length > 0)
                {
                    ViewBag.EMain = bs[0];
                }
                if (bs.Length > 1)
                {
                    ViewBag.EMainName = bs[1];
                }
            }
            return View();
        }

        /// <summary>
        /// 登录
        /// </summary>
        [NoLogin]
        public IActionResult login()
        {
            // 登录页以 POST 提交到 location.pathname，不带 do 参数
            if (method == "login" || (string.IsNullOrEmpty(method) && Request.Method == "POST"))
            {
                try
                {
                    var account = PostRequest("account", "");
                    var password = PostRequest("password", "");
                    // An empty message means no input check failed. Any text stops the login call
                    // below.
                    var pr = new Welnonex.ApiResult<Models.Account>() { message = "" };
                    var ini_verifycode = Models.Setting.Get(wkey.wkey, "VerifyCode", "false", db);
                    if (string.IsNullOrEmpty(account))
                    {
                        pr.message = "请先填写登录账号";
                    }
                    else if (password == "386F26316D888736B7EA69CF0CBBDFD2")
                    {
                        pr.message = "请先填写登录密码";
                    }
                    else if (ini_verifycode == "true" && (PostRequest("verifycode", "").ToLower() != Encryptor.AesDecrypt(GetCookies("verifycode"), Utility.SessionEncryptKey).ToLower() || Welnonex.Caching.Cache.GetAllowNull("verifycode_" + GetCookies("verifycode")) != null))
                    {
                        // This rejects a typed code that differs from the one in the verifycode
                        // cookie. It also rejects a cookie value already in the cache, which marks
                        // it as used.
                        pr.message = "验证码错误，请重新填写";
                        pr.code = "101";
                    }
                    else if (ini_verifycode == "true" && string.IsNullOrEmpty(PostRequest("verifycode", "")))
                    {
                        pr.message = "请先填写登录验证码";
                    }
                    if (string.IsNullOrEmpty(pr.message))
                    {
                        if (ini_verifycode == "true")
                        {
                            //验证码只用于一次登录尝试
                            Welnonex.Caching.Cache.Set("verifycode_" + GetCookies("verifycode"), "", 30 * 24 * 3600);
                            Response.Cookies.Delete("verifycode");
                        }
                        pr = Models.Account.Login(wkey.wkey, account, password, ClientIP, db);
                        if (pr.success)
                        {
                            // The ticket lasts 14400 s (4 h). Ticking autologin adds 2592000 s (30
                            // days), giving 2606400 s.
                            var et = now + 14400;
                            var autologin = PostRequest("autologin", "");
                            if (!string.IsNullOrEmpty(autologin))
                            {
                                et += 30 * 24 * 60 * 60;
                            }
                            Response.Cookies.Delete("session");
                            // The ticket lifetime is et − now, so only the seconds computed above
                            // count.
                            Response.Cookies.Append("ticket", pr.data.GenTicket("prirovia", null, (int)(et - now)).ToString());
                            // Writes an empty entry under "{wkey}_permission_{sid}" for 86400 s.
                            // For example wkey "w1" and sid "s9" give the key "w1_permission_s9".
                            Welnonex.Caching.Cache.Set(wkey.wkey + "_permission_" + pr.data.sid, "", 24 * 3600);
                            db.SaveChanges();
                        }
                        else if (db.Account.Where(a => a.wkey == wkey.wkey).Count() == 0)
                        {
                            // A failed login is re-explained only when the wkey has no accounts at
                            // all. A non-empty XCenter selects the "not initialised" text over the
                            // "deploy unfinished" text.
                            if (!string.IsNullOrEmpty(wKey.XCenter))
                            {
                                pr.message = "系统暂未初始化，请先执行初始化操作";
                            }
                            else
                            {
                                pr.message = "程序部署未完成，请先执行安装程序完成初始化配置";
                            }
                        }
                    }
                    return Json(pr);
                }
                catch (Exception ex)
                {
                    // Any exception is logged and returned as a failed JSON result with its
                    // message.
                    Welnonex.Log.Loger.Error(ex.Message);
                    return Json(new { success = false, message = ex.Message });
                }
            }
            else if (method == "qrtoken")
            {
                using var mc = new Models.MyContext();
                var code = PostRequest("code", "");
                // An empty code skips the query. Used codes are reset to "", so querying with ""
                // would match every account that already scanned.
                var ac = string.IsNullOrEmpty(code) ? null : mc.Account.Where(a => a.qrtoken == code && a.wkey == wkey.wkey).AsEnumerable().FirstOrDefault();
                if (ac == null || string.IsNullOrEmpty(ac.sid))
                {
                    return Json(new { success = false });
                }
                else
                {
                    var key = Models.Setting.Get(wkey.wkey, "Token", "", mc);
                    // Clearing qrtoken makes each QR code single-use.
                    ac.qrtoken = "";
                    ac.sessiontos = "";
                    // The new sessionkey is the SM4 hex of sid plus the current time, keyed by the
                    // Token setting, so every scan yields a different key.
                    ac.sessionkey = Welnonex.Encryptor.SM4EncryptECBToHex(ac.sid + Welnonex.DateTools.Format("yyyy-MM-dd HH:mm:ss"), key, true).ToLower();
                    mc.Update(ac);
                    Models.Logs.Add(wkey.wkey, ac.sid, "account", "login", ac.sid, "用户【" + ac.account + "】扫码登录！", ClientIP, mc);
                    mc.SaveChanges();
                    Response.Cookies.Delete("session");
                    // The token cookie carries "sid#expiry" with an expiry of now + 7200 s, while
                    // the ticket lasts 14400 s.
                    Response.Cookies.Append("token", Encryptor.AesEncrypt(ac.sid + "#" + (now + 7200).ToString(), Utility.SessionEncryptKey));
                    Response.Cookies.Append("ticket", ac.GenTicket("prirovia", null, 14400).ToString());
                    Welnonex.Caching.Cache.Set(wkey.wkey + "_permission_" + ac.sid, "", 24 * 3600);
                    return Json(new { success = true });
                }
            }
            else if (method == "verifycode")
            {
                // Four characters are drawn into a 100×38 PNG. Only the AES-encrypted text goes to
                // the client, in the cookie.
                var src = Utility.VerifyCode(4);
                System.IO.MemoryStream ms = new System.IO.MemoryStream(Utility.GenerateValidateCode(100, 38, src));
                Response.Cookies.Append("verifycode", Encryptor.AesEncrypt(src, Utility.SessionEncryptKey));
                return new FileStreamResult(ms, "image/png");
            }
            var miit = Models.Setting.Get(wkey.wkey, "MiitICP", db);
            var stype = Models.Setting.Get(wkey.wkey, "LoginStyle", "", db);
            var bgimg = Models.Setting.Get(wkey.wkey, "LoginBgUrl", "", db);
            ViewBag.Version = "&nbsp;<a href=\"https://www.vendor.example/solution/prirovia/\" target=\"_blank\">Emi版本:" + "v2311" + "</a>";
            // The login view is told an install is still pending exactly when this wkey has no
            // account.
            ViewBag.IsInstall = (db.Account.Where(a => a.wkey == wkey.wkey).Count() > 0) ? "false" : "true";
            ViewBag.ToHttps = Models.Setting.Get(wkey.wkey, "ToHttps", "false", db);
            ViewBag.OrganName = Models.Setting.Get(wkey.wkey, "OrganName", "示例软件", db);
            ViewBag.VerifyCode = Models.Setting.Get(wkey.wkey, "VerifyCode", "false", db);
            ViewBag.SystemName = Models.Setting.Get(wkey.wkey, "SystemName", "EMI业务管理系统", db);
            ViewBag.Assets = Utility.CdnAssets(wkey.wkey, Request.Host.ToString());
            // LoginBgUrl wins when set. Otherwise the OEM background is used only with the default
            // style (empty LoginStyle), and other styles get "".
            ViewBag.LoginBg = string.IsNullOrEmpty(bgimg) ? string.IsNullOrEmpty(stype) ? Utility.OemAssets("loginbg", wkey.oem) : "" : bgimg;
            ViewBag.MiitICP = string.IsNullOrEmpty(miit) ? "" : " &nbsp;<a href=\"https://beian.miit.gov.cn\" target=\"_blank\">" + miit + "</a>";
            // LoginStyle picks the view, e.g. "2" renders "login2".
            return View("login" + stype);
        }

        /// <summary>
        /// 退出
        /// </summary>
        [NoLogin]
        public IActionResult logout()
        {
            // A missing account still has its cookies cleared.
            var model = db.Account.Where(o => o.sid == _sid && o.wkey == wkey.wkey).AsEnumerable().FirstOrDefault();
            if (model != null)
            {
                model.sessiontos = "";
                model.sessionkey = "";
                db.Account.Update(model);
                db.SaveChanges();
            }
            Response.Cookies.Delete("ticket");
            Response.Cookies.Delete("session");
            Response.Cookies.Delete("dingtalk");
            return Redirect("/login");
        }

        [Logout]
        public IActionResult verify()
        {
            var path = Request.Path.Value;
            // Returns the text between "verify_" (7 characters) and ".txt", e.g. "/verify_abc.txt"
            // gives "abc".
            return Content(path.Substring(path.IndexOf("verify_") + 7).Replace(".txt", ""));
        }

        /// <summary>
        /// 管理个人资料
        /// </summary>
        public IActionResult profile()
        {
            if (method == "get")
            {
                var model = db.Account.Where(a => a.wkey == wkey.wkey && a.sid == _sid).FirstOrDefault();
                if (model == null)
                {
                    return base.Json(new { success = false, message = "您的登录已超时，请重新登录!!!" });
                }
                // Only the id of the configured MobilePlatform is shown. Any other platform leaves
                // userid "".
                var platform = Models.Setting.Get(wkey.wkey, "MobilePlatform", db);
                var userid = "";
                if (platform == "dingtalk")
                {
                    userid = model.dinguserid;
                }
                if (platform == "wxwork")
                {
                    userid = model.wxuserid;
                }
                return base.Json(new
                {
                    success = true,
                    sid = model.sid,
                    name = model.name,
                    account = model.account,
                    telphone = model.telphone,
                    jobnumber = model.jobnumber,
                    picurl = model.avatar ?? Utility.OemAssets("avatar", wkey.oem),
                    plfbind = "default".Equals(platform) || string.IsNullOrEmpty(platform) ? "" : platform,
                    userid = userid,
                    unionid = Encryptor.SM4EncryptECBToHex(model.sid + "#" + XCore.NowUnix.ToString(), Utility.SessionEncryptKey),
                    showps = true
                });
            }
            else if (method == "unbind")
            {
                var model = db.Account.Where(a => a.wkey == wkey.wkey && a.sid == _sid).FirstOrDefault();
                if (model == null)
                {
                    return base.Json(new { success = false, message = "您的登录已超时，请重新登录!!!" });
                }
                var platform = Models.Setting.Get(wkey.wkey, "MobilePlatform", db);
                // Only the id for the configured platform is cleared. With another platform the
                // row is saved unchanged.
                if (platform == "dingtalk")
                {
                    model.dinguserid = "";
                }
                else if (platform == "wxwork")
                {
                    model.wxuserid = "";
                }
                db.Account.Update(model);
                db.SaveChanges();
                return base.Json(new { success = true, message = "账号解绑成功，可重新扫码绑定" });
            }
            else if (method == "update")
            {
                var model = db.Account.Where(a => a.wkey == wkey.wkey && a.sid == _sid).FirstOrDefault();
                if (model == null)
                {
                    return base.Json(new { success = false, message = "您的账号无效，请重新登录" });
                }
                model.name = PostRequest("name", "");
                model.telphone = PostRequest("telphone", "");
                model.jobnumber = PostRequest("jobnumber", "");
                db.Account.Update(model);
                // Success is judged by SaveChanges reporting at least one changed row.
                if (db.SaveChanges() > 0)
                {
                    return base.Json(new { success = true, message = "个人资料更新成功" });
                }
                else
                {
                    return base.Json(new { success = false, message = "操作失败，请尝试重新提交" });
                }
            }
            return View();
        }

        public IActionResult ca()
        {
            return ErrorMsg("请先安装CA证书");
        }

        public IActionResult app()
        {
            // Request.Path keeps %2F encoded, so it is turned into '/' before splitting. The first
            // segment is the action, the second the app key, and the rest the path inside the app.
            var bs = Request.Path.Value.Replace("%2F", "/").Replace("%2f", "/").SplitBy("/").Skip(1).ToArray();
            var app = bs.FirstOrDefault();
            var path = string.Join('/', bs.Skip(1).ToArray());
            var appinfo = string.IsNullOrEmpty(app) ? null : db.App.Where(a => a.wkey == wkey.wkey && a.app == app).AsEnumerable().FirstOrDefault();
            if (appinfo == null)
            {
                return ErrorMsg("您访问的页面无效");
            }
            var param = new List<KeyValuePair<string, string>>();
            // A '?' inside the path carries extra pairs that are forwarded along with the real
            // query string.
            if (path.IndexOf('?') > 0)
            {
                var pairs = path.Substring(path.IndexOf('?') + 1).SplitBy("&");
                path = path.Substring(0, path.IndexOf('?'));
                foreach (var pairText in pairs)
                {
                    var pair = pairText.SplitBy("=");
                    param.Add(new KeyValuePair<string, string>(pair[0], pair[1]));
                }
            }
            foreach (var key in Request.Query.Keys)
            {
                // ehost and wsession are set below and back is read here, so the caller's values
                // for these are not forwarded. The other listed names are dropped as well.
                if (key != "sig" && key != "wsession" && key != "xstime" && key != "xsappid" && key != "xsdomain" && key != "ehost" && key != "back")
                {
                    param.Add(new KeyValuePair<string, string>(key, Request.Query[key]));
                }
            }
            var back = GetRequest("back", "");
            var host = string.IsNullOrEmpty(appinfo.host) ? "https://" + UrlDomain + "/" + appinfo.app : appinfo.host;
            var keystr = Models.Setting.Get(wkey.wkey, "Token", "", db);
            var account = db.Account.Where(o => o.sid == _sid && o.wkey == wkey.wkey).AsEnumerable().FirstOrDefault();
            param.Add(new KeyValuePair<string, string>("ehost", UrlDomain));
            param.Add(new KeyValuePair<string, string>("wsession", account.sessionkey));
            // The per-app ticket is valid for 3600 s. It is keyed by the lowercase 16-character
            // MD5 of "{app}:{Token}", so changing Token changes every app key.
            param.Add(new KeyValuePair<string, string>("xsession", account.GenTicket(appinfo.app, Encryptor.Md5Encryptor16(appinfo.app + ":" + keystr).ToLower(), 3600).ToString()));
            var url = Welnonex.XServer.Common.CreateUrl(true, app, host, "/" + path, param.ToArray());
            //back 带着会话参数打开，只能是本站或该应用自己的地址
            if (!string.IsNullOrEmpty(back) && Uri.TryCreate(new Uri(Request.Scheme + "://" + Request.Host), back, out var backuri) && (backuri.Host == UrlDomain || (Uri.TryCreate(host.Contains("://") ? host : "http://" + host.TrimStart('/'), UriKind.Absolute, out var apphost) && apphost.Host == backuri.Host)))
            {
                // The back address gets the generated URL's query string, which holds the session
                // parameters.
                ViewBag.NoHttps = "back";
                ViewBag.BackUrl = backuri.AbsoluteUri + url.Substring(url.LastIndexOf('?'));
                ViewBag.AppUrl = backuri.AbsoluteUri + url.Substring(url.LastIndexOf('?'));
                return View();
            }
            // With https 0 on an https page, dropping the five characters of "http:" leaves a
            // scheme-relative "//host/…". NoHttps keeps the full URL for the view.
            if (appinfo.https == 0 && UrlReferer.StartsWith("https://"))
            {
                ViewBag.NoHttps = url;
                url = url.Substring(5);
                ViewBag.AppUrl = url;
                return View();
            }
            else if ((appinfo.https == 2 || (appinfo.https == 1 && UrlReferer.StartsWith("https://"))))
            {
                // https 2 always forces https. https 1 forces it only when the referring page was
                // https.
                if (url.StartsWith("http://"))
                {
                    url = "https://" + url.Substring(7);
                }
                else if (url.IndexOf("://") < 0)
                {
                    url = "https://" + url;
                }
            }
            return Redirect(url);
        }

        public IActionResult error()
        {
            if (Request.Query.ContainsKey("message"))
            {
                // A message in the query replaces any error text already set.
                this.errorMsg = (string)Request.Query["message"];
            }
            return Content(this.errorMsg);
        }

        /// <summary>
        /// 密码修改
        /// </summary>
        public IActionResult passwd()
        {
            if ("save".Equals(method))
            {
                var opwd = PostRequest("opwd", "");
                var npwd = PostRequest("npwd", "");
                var npwd2 = PostRequest("rpwd", "");
                var model = db.Account.Where(a => a.sid == _sid && a.wkey == wkey.wkey).FirstOrDefault();
                if (model == null)
                {
                    return base.Json(new { message = "登录超时，请重新登录" });
                }
                if (opwd.IsNullOrEmpty())
                {
                    return base.Json(new { message = "旧密码未填写，请填写" });
                }
                if (npwd.IsNullOrEmpty())
                {
                    return base.Json(new { message = "新密码未填写，请填写" });
                }
                if (npwd != npwd2)
                {
                    return base.Json(new { message = "两次输入的密码不一致" });
                }
                opwd = Encryptor.Md5Encryptor32(opwd, 2);
                npwd = Encryptor.Md5Encryptor32(npwd, 2);
                // A failed comparison is tolerated only for an account with no stored password,
                // checked against the DefaultPwd setting.
                if (model.password != opwd)
                {
                    if (string.IsNullOrEmpty(model.password) && opwd == Encryptor.Md5Encryptor32(Models.Setting.Get(wkey.wkey, "DefaultPwd"), 5))
                    {

                    }
                    else
                    {
                        return base.Json(new { message = "您输入的原密码错误" });
                    }
                }
                model.password = npwd;
                db.Update(model);
                if (db.SaveChanges() > 0)
                {
                    return base.Json(new { success = true });
                }
                return base.Json(new { message = "提交失败，密码未修改" });
            }
            return View();
        }

        public IActionResult menu()
        {
            var miniapp = Models.Setting.Get(wkey.wkey, "MiniApp");
            var group = false;
            var controlmenu = new List<object>() { };
            var controlmore = new List<object>() { };
            var datasource = new List<object>() { };
            // The mobile flag decides which menus qualify by platform and whether the system menus
            // are added.
            var mobile = PostRequest("mobile", "").ToLower() == "true";
            // Grouping is on unless the setting is exactly "false".
            var groupmenu = Models.Setting.Get(wkey.wkey, "GroupMenu") != "false";
            var cmenus = Models.Setting.Get(wkey.wkey, "ControlMenus", db).ToLower().SplitBy();
            var role = db.Account.Where(a => a.wkey == wkey.wkey && a.sid == _sid).Select(a => a.role).FirstOrDefault();
            // The effective roles are the organ roles plus the account's own role.
            var roles = db.OrganRole.Where(a => a.wkey == wkey.wkey && a.sid == _sid).Select(a => a.role).ToList();
            if (!string.IsNullOrEmpty(role))
            {
                roles.Add(role);
            }
            // Permission codes are the comma-split union of all role permission strings, with
            // duplicates removed.
            var codes = StringUtil.Join(db.Roles.Where(a => a.wkey == wkey.wkey && roles.Contains(a.code)).Select(a => a.permission).ToArray()).SplitBy(",").Distinct().ToArray();
            // With no role codes the menu is empty, even if the user holds personal permissions.
            var appkeys = codes.Length < 1 ? new List<string>() : db.Permission.Where(a => a.wkey == wkey.wkey && a.state == 1 && a.sid == _sid).Select(a => a.code).AsEnumerable().Concat(codes).Distinct().ToList();
            // Apps that have any menu with an authority join the candidate list. Their items are
            // filtered per menu below.
            appkeys = appkeys.Count < 1 ? new List<string>() : db.AppMenu.Where(a => a.wkey == wkey.wkey && !string.IsNullOrEmpty(a.app) && !string.IsNullOrEmpty(a.authority)).Select(a => a.app).AsEnumerable().Concat(appkeys).Distinct().ToList();
            // An app with a negative sort is never listed. The rest keep their sort order.
            var apps = appkeys.Count < 1 ? new Models.App[] { } : db.App.Where(a => a.wkey == wkey.wkey && a.sort >= 0 && appkeys.Contains(a.app)).OrderBy(a => a.sort).AsEnumerable().ToArray();
            var menus = apps.Length < 1 ? new Models.AppMenu[] { } : db.AppMenu.Where(a => a.wkey == wkey.wkey && appkeys.Contains(a.app)).OrderBy(a => a.sort).AsEnumerable().ToArray();
            if (menus.Length > 0 && apps.Length > 0)
            {
                foreach (var app in apps)
                {
                    if (!appkeys.Contains(app.app) && db.AppMenu.Where(a => a.wkey == wkey.wkey && a.app == app.app && !string.IsNullOrEmpty(a.authority)).Count() <= 0)
                    {
                        continue;
                    }
                    var host = app.host.IndexOf("://") < 0 ? app.host : app.host.Substring(app.host.IndexOf("://") + 3);
                    if (miniapp == "auto")
                    {
                        if (!mobile && !string.IsNullOrEmpty(app.mini_host))
                        {
                            host = app.mini_host.IndexOf("://") < 0 ? app.mini_host : app.mini_host.Substring(app.mini_host.IndexOf("://") + 3);
                            host = (app.mini_https > 0 ? "//" : "http://") + host;
                        }
                        else
                        {
                            host = (app.https > 0 ? "//" : "http://") + host;
                        }
                    }
                    else
                    {
                        host = (app.https > 0 ? "//" : "http://") + host;
                    }
                    var children = new List<object>() { };
                    foreach (var menu in menus.Where(a => a.parent == null && a.app == app.app))
                    {
                        // On mobile a menu needs "mobile" in platform. On desktop an empty
                        // platform or one containing "pc" passes.
                        if (mobile && (string.IsNullOrEmpty(menu.platform) || menu.platform.IndexOf("mobile") < 0))
                        {
                            continue;
                        }
                        if (!mobile && !string.IsNullOrEmpty(menu.platform) && menu.platform.IndexOf("pc") < 0)
                        {
                            continue;
                        }
                        if (!string.IsNullOrEmpty(menu.authority) && !Models.Permission.ForMenu(wkey.wkey, _sid, menu.authority, codes, db))
                        {
                            continue;
                        }
                        var submenus = menus.Where(a => a.parent == menu.code && a.app == app.app).ToArray();
                        if (submenus.Count() > 0)
                        {
                            var subchildren = new List<object>() { };
                            foreach (var submenu in submenus)
                            {
                                if (mobile && (string.IsNullOrEmpty(submenu.platform) || submenu.platform.IndexOf("mobile") < 0))
                                {
                                    continue;
                                }
                                if (!mobile && !string.IsNullOrEmpty(submenu.platform) && submenu.platform.IndexOf("pc") < 0)
                                {
                                    continue;
                                }
                                if (!string.IsNullOrEmpty(submenu.authority) && !Models.Permission.ForMenu(wkey.wkey, _sid, submenu.authority, codes, db))
                                {
                                    continue;
                                }
                                if (mobile && !string.IsNullOrEmpty(submenu.mobi_link))
                                {
                                    submenu.link = submenu.mobi_link;
                                }
                                Models.AppMenu linkMenu;
                                if (miniapp == "auto" && !mobile && !string.IsNullOrEmpty(submenu.mini_link))
                                {
                                    linkMenu = submenu;
                                }
                                else
                                {
                                    linkMenu = submenu.miniFrom(host);
                                }
                                var item = new
                                {
                                    name = submenu.name,
                                    icon = string.IsNullOrEmpty(submenu.icon) ? "none" : submenu.icon.IndexOf("//") < 0 ? host + submenu.icon : submenu.icon,
                                    link = string.IsNullOrEmpty(submenu.link) || submenu.link[0] == '/' ? "/app/" + (string.IsNullOrEmpty(submenu.appto) ? app.app : submenu.appto) + linkMenu.link : linkMenu.link
                                };
                                // An item whose own code or parent code is in ControlMenus moves
                                // to the control panel and is left out of its group.
                                if (cmenus.Contains(submenu.code.ToLower()) || cmenus.Contains(menu.code.ToLower()))
                                {
                                    controlmenu.Add(item);
                                }
                                else
                                {
                                    subchildren.Add(item);
                                }
                                if (!group)
                                {
                                    datasource.Add(item);
                                }
                            }
                            // A parent is listed only if at least one child stays in the group. A
                            // parent whose children all moved to the control panel disappears.
                            if (subchildren.Count > 0)
                            {
                                if (mobile && !string.IsNullOrEmpty(menu.mobi_link))
                                {
                                    menu.link = menu.mobi_link;
                                }
                                Models.AppMenu linkMenu;
                                if (miniapp == "auto" && !mobile && !string.IsNullOrEmpty(menu.mini_link))
                                {
                                    linkMenu = menu;
                                }
                                else
                                {
                                    linkMenu = menu.miniFrom(host);
                                }
                                children.Add(new
                                {
                                    name = menu.name,
                                    icon = string.IsNullOrEmpty(menu.icon) ? "/svg/app.svg" : menu.icon.IndexOf("//") < 0 ? host + menu.icon : menu.icon,
                                    link = string.IsNullOrEmpty(menu.link) || menu.link[0] == '/' ? "/app/" + (string.IsNullOrEmpty(menu.appto) ? app.app : menu.appto) + linkMenu.link : linkMenu.link,
                                    children = subchildren
                                });
                            }
                        }
                        else
                        {
                            if (mobile && !string.IsNullOrEmpty(menu.mobi_link))
                            {
                                menu.link = menu.mobi_link;
                            }
                            Models.AppMenu linkMenu;
                            if (miniapp == "auto" && !mobile && !string.IsNullOrEmpty(menu.mini_link))
                            {
                                linkMenu = menu;
                            }
                            else
                            {
                                linkMenu = menu.miniFrom(host);
                            }
                            children.Add(new
                            {
                                name = menu.name,
                                bgc = menu.mobi_bgc,
                                icon = string.IsNullOrEmpty(menu.icon) ? "/svg/app.svg" : menu.icon.IndexOf("//") < 0 ? host + menu.icon : menu.icon,
                                link = string.IsNullOrEmpty(menu.link) || menu.link[0] == '/' ? "/app/" + (string.IsNullOrEmpty(menu.appto) ? app.app : menu.appto) + linkMenu.link : linkMenu.link
                            });
                        }
                    }
                    if (children.Count > 0)
                    {
                        // Once an app lists "{app}|" in https_apps, miniapp stays "auto" for every
                        // later app in this loop.
                        miniapp = (!string.IsNullOrEmpty(app.https_apps) && app.https_apps.IndexOf(app.app + "|") >= 0) ? "auto" : miniapp;
                        if (miniapp == "auto" && !mobile && app.mini_https > 0 && app.mini_host.Length > 0)
                        {
                            app.https = app.mini_https;
                            host = app.mini_host.IndexOf("://") < 0 ? app.mini_host : app.mini_host.Substring(app.mini_host.IndexOf("://") + 3);
                            host = (app.mini_https > 0 ? "//" : "http://") + host;
                        }
                        controlmore.Add(new
                        {
                            name = app.name,
                            list = children
                        });
                        // The flat datasource collects each group's top entries after its
                        // individual items.
                        datasource = datasource.Concat(children).ToList();
                    }
                }
            }
            if (!mobile)
            {
                var myMenu = new List<object>()
                {
                };
                // The to-do group appears only with DevTest. Flow design inside it also needs
                // System_Flow.
                if (Models.Permission.ForMenu(wkey.wkey, _sid, "DevTest", codes, db))
                {
                    var doTask = new List<object>()
                    {
                        new { icon ="/svg/user.svg",name="我的待办",link="/flow/flows" }
                    };
                    if (Models.Permission.ForMenu(wkey.wkey, _sid, "System_Flow", codes, db))
                    {
                        doTask.Add(new { icon = "/svg/flows.svg", name = "流程设计", link = "/flow/scheme" });
                    }
                    myMenu.Add(new { icon = "/svg/my.svg", name = "待办业务", list = doTask });
                }
                var manageMenus = new List<object>() { };
                if (Models.Permission.ForMenu(wkey.wkey, _sid, "System_Setting", codes, db))
                {
                    manageMenus.Add(new { icon = "/svg/system.svg", name = "系统设置", link = "/system/setting" });
                }
                if (Models.Permission.ForMenu(wkey.wkey, _sid, "System_Enums", codes, db))
                {
                    manageMenus.Add(new { icon = "/svg/data.svg", name = "基础数据", link = "/system/enums" });
                }
                if (Models.Permission.ForMenu(wkey.wkey, _sid, "System_Organs", codes, db))
                {
                    manageMenus.Add(new { icon = "/svg/organ.svg", name = "组织架构", link = "/system/organs" });
                }
                if (Models.Permission.ForMenu(wkey.wkey, _sid, "System_Account", codes, db))
                {
                    manageMenus.Add(new { icon = "/svg/users.svg", name = "用户账号", link = "/system/account" });
                }
                if (Models.Permission.ForMenu(wkey.wkey, _sid, "System_AccountLog", codes, db))
                {
                    manageMenus.Add(new { icon = "/svg/logs.svg", name = "操作日志", link = "/system/logs" });
                }
                if (Models.Permission.ForMenu(wkey.wkey, _sid, "System_Apps", codes, db))
                {
                    manageMenus.Add(new { icon = "/svg/apps.svg", name = "应用管理", link = "/system/apps" });
                }
                if (controlmenu.Count > 0)
                {
                    myMenu.Add(new { icon = "/svg/control.svg", name = "控制面板", list = controlmenu });
                }
                if (manageMenus.Count > 0)
                {
                    // needcheck tells the client whether the CheckCode setting is "true".
                    myMenu.Add(new { icon = "/svg/setting.svg", name = "管理中心", list = manageMenus, needcheck = Models.Setting.Get(wkey.wkey, "CheckCode") == "true" });
                }
                var userMenu = new List<object>()
                {
                    new { icon ="/svg/user.svg",name="个人档案",link="/prirovia/profile" },
                    new { icon ="/svg/lock.svg",name="密码修改",link="/prirovia/passwd" },
                    new { icon ="/svg/logs.svg",name="操作日志",link="/system/logs?sid=my" }
                };
                myMenu.Add(new { icon = "/svg/my.svg", name = "用户中心", list = userMenu });
                datasource = datasource.Concat(myMenu).ToList();
                // Grouped mode appends a "系统" group. Ungrouped mode throws away all groups for a
                // single flat "功能菜单" list.
                if (groupmenu)
                {
                    controlmore.Add(new { name = "系统", list = myMenu });
                }
                else
                {
                    controlmore = new List<object>() { };
                    controlmore.Add(new { name = "功能菜单", list = datasource });
                }
            }
            if (!mobile)
            {
                // 首页视图按 title/items/sublist/action 读取菜单
                var groups = Newtonsoft.Json.Linq.JArray.FromObject(controlmore).Select(g => new { title = (string)g["name"], items = g["list"].Select(i => new { name = (string)i["name"], icon = (string)i["icon"], action = (string)i["link"], sublist = (i["list"] ?? i["children"])?.Select(a => new { name = (string)a["name"], icon = (string)a["icon"], action = (string)a["link"] }) }) });
                // Desktop gets the reshaped groups. Mobile gets controlmore as built.
                return base.Json(groups);
            }
            return base.Json(controlmore);
        }

        public IActionResult idmark()
        {
            try
            {
                var account = db.Account.Where(a => a.wkey == wkey.wkey && a.sid == _sid).AsEnumerable().FirstOrDefault();
                if (account != null)
                {
                    // The watermark text is name followed by login account. Any failure yields
                    // success false.
                    var waterMark = account.name + account.account;
                    return base.Json(new { success = true, message = "data:image/png;base64," + System.Convert.ToBase64String(Utility.GenerateWaterMark(waterMark)) });
                }
            }
            catch
            {
            }
            return base.Json(new { success = false });
        }

        [NoLogin]
        public IActionResult upload()
        {
            var xsession = _sid;
            var result = new Welnonex.ApiResult<string>();
            var token = PostRequest("token", "");
            var folder = PostRequest("folder", "uploads");
            var storage = Models.Setting.Get(wkey.wkey, "UploadSaveto", db);
            // A token is tried only without a logged-in sid. Its SM4 plain text must be a unix
            // time still in the future, and a failed decrypt leaves xsession empty.
            if (!string.IsNullOrEmpty(token) && string.IsNullOrEmpty(xsession))
            {
                try
                {
                    var key = Models.Setting.Get(wkey.wkey, "Token", "", db);
                    xsession = string.IsNullOrEmpty(key) ? "" : Encryptor.SM4DecryptECBFromHex(token, key, true);
                    if (Welnonex.Convert.ToLong(xsession) <= XCore.NowUnix)
                    {
                        xsession = "";
                    }
                }
                catch
                {
                }
                if (string.IsNullOrEmpty(xsession))
                {
                    // The fallback accepts a token equal to an account's current sessionkey.
                    xsession = db.Account.Where(o => o.sessionkey == token && o.wkey == wkey.wkey).Select(o => o.sid).AsEnumerable().FirstOrDefault();
                }
            }
            // Any origin may read the response, because uploads can come from other app hosts.
            Response.Headers.Append("Access-Control-Allow-Origin", "*");
            if (string.IsNullOrEmpty(xsession))
            {
                result.message = "您未登录或已失效，禁止上传";
            }
            else if (this.Request.Method != "POST" || this.Request.Form.Files == null || this.Request.Form.Files.Count == 0)
            {
                result.message = "未选择要上传的文件，请选择要上传的文件";
            }
            else if (string.IsNullOrEmpty(storage))
            {
                result.message = "系统未开启文件上传功能，请联系管理员开通";
            }
            else if (this.Request.Form.Files[0].Length > 4 * 1024 * 1024)
            {
                result.message = "所选文件大小超限，单个文件必须小于4M";
            }
            else if (!System.IO.Path.GetFullPath(PathTool.Map("/upload", folder, "x")).StartsWith(PathTool.Map("upload") + System.IO.Path.DirectorySeparatorChar))
            {
                result.message = "上传目录无效，请检查folder参数";
            }
            else
            {
                var bucket = Models.Setting.Get(wkey.wkey, "UploadBucket", db);
                var domain = Models.Setting.Get(wkey.wkey, "UploadDomain", db);
                var accessKeyId = Models.Setting.Get(wkey.wkey, "UploadAccessKeyId", db);
                var accessSecret = Models.Setting.Get(wkey.wkey, "UploadAccessSecret", db);
                var accessdomain = Models.Setting.Get(wkey.wkey, "UploadAccessDomain", db);
                if (string.IsNullOrEmpty(accessdomain) && storage != "local")
                {
                    accessdomain = "https://" + domain;
                }
                var formFile = this.Request.Form.Files[0];
                var bytes = Welnonex.Convert.ToBytes(formFile.OpenReadStream());
                var ext = formFile.FileName.LastIndexOf('.') < 0 ? "" : formFile.FileName.Substring(formFile.FileName.LastIndexOf('.')).ToLower();
                // The path is "{folder}/{yyyyMMdd}/{10 random chars}{ext}", where ext is lowercase
                // and keeps its dot.
                var path = folder + "/" + DateTools.GetNow().ToString("yyyyMMdd") + "/" + StringUtil.CreateRndStrE(10) + ext;
                if (storage == "local")
                {
                    // Local disk is used only when XCenter is empty.
                    if (string.IsNullOrEmpty(wKey.XCenter))
                    {
                        var file = PathTool.Map("/upload", path);
                        var dir = System.IO.Path.GetDirectoryName(file);
                        if (!System.IO.Directory.Exists(dir))
                        {
                            System.IO.Directory.CreateDirectory(dir);
                        }
                        // CreateNew throws if the file already exists, so an existing file is
                        // never overwritten.
                        using (var fs = new System.IO.FileStream(file, System.IO.FileMode.CreateNew))
                        {
                            fs.Write(bytes, 0, bytes.Length);
                            result.success = true;
                        }
                    }
                    else
                    {
                        result.message = "Saas服务不支持磁盘存储模式，请联系管理员修改文件上传功能";
                    }
                }
                else if (storage == "aliyun")
                {
                    var ali = new Welnonex.XServer.XStorage.Aliyun(bucket, domain, accessKeyId, accessSecret);
                    if (ali.isUsing)
                    {
                        string msg;
                        result.success = ali.writeFile("/" + path, bytes, out msg);
                        result.message = msg;
                    }
                    else
                    {
                        result.message = "文件上传失败，请稍后再试";
                    }
                }
                else if (storage == "qcloud")
                {
                    var qcl = new Welnonex.XServer.XStorage.QCloud(bucket, domain, accessKeyId, accessSecret);
                    if (qcl.isUsing)
                    {
                        string msg;
                        result.success = qcl.writeFile("/" + path, bytes, out msg);
                        result.message = msg;
                    }
                    else
                    {
                        result.message = "文件上传失败，请稍后再试";
                    }
                }
                // An unknown UploadSaveto value leaves success false with an empty message.
                if (result.success) //上传成功立即返回
                {
                    return base.Json(new
                    {
                        success = true,
                        message = "SUCCESS",
                        name = formFile.FileName,
                        size = formFile.Length.ToString(),
                        type = ext,
                        path = "/" + path,
                        url = accessdomain + "/" + path
                    });
                }
            }
            return base.Json(result);
        }

        [NoLogin]
        [Microsoft.AspNetCore.Mvc.Route("transfer/{uid?}/{code?}")]
        [Microsoft.AspNetCore.Mvc.Route("transfer/{uid}/{code}/{path0}")]
        [Microsoft.AspNetCore.Mvc.Route("transfer/{uid}/{code}/{path0}/{path1}")]
        [Microsoft.AspNetCore.Mvc.Route("transfer/{uid}/{code}/{path0}/{path1}/{path2}")]
        public IActionResult transfer()
        {
            // The first segment is "transfer", then uid and code. The remainder becomes the
            // redirect path.
            var urls = Request.Path.Value.SplitBy("/");
            var uid = urls.Length > 1 ? urls[1] : "";
            var code = urls.Length > 2 ? urls[2] : "";
            var keystr = Models.Setting.Get(wkey.wkey, "Token", "", db);
            // For example "/transfer/u1/abc/sys/home" gives topath "/sys/home".
            var topath = Request.Path.Value.Replace("/transfer/" + uid + "/" + code, "").TrimEnd('/');
            // The expected code is the lowercase 16-character MD5 of uid + topath + Token, so the
            // code only fits that exact path.
            var sign = Encryptor.Md5Encryptor16(uid + topath + keystr).ToLower();
            if (string.IsNullOrEmpty(uid))
            {
                errorTitle = "缺少“uid”参数";
                return ErrorMsg("格式：transfer/{uid}/{code}/{path1}/{path2}/{path3}");
            }
            if (string.IsNullOrEmpty(code))
            {
                errorTitle = "缺少“code”参数";
                return ErrorMsg("格式：transfer/{uid}/{code}/{path1}/{path2}/{path3}");
            }
            // An empty Token setting refuses every transfer.
            if (string.IsNullOrEmpty(keystr) || code.ToLower() != sign)
            {
                Welnonex.Log.Loger.Error("授权验证失败:" + topath);
                var organ = Models.Setting.Get(wkey.wkey, "OrganName", "", db);
                return ErrorMsg("授权验证失败，请检查平台Api Token是否一致" + (string.IsNullOrEmpty(organ) ? "" : "<br/>【" + organ + "】"));
            }
            // Among accounts sharing a login name, the newest create wins.
            var model = db.Account.Where(a => a.account == uid && a.wkey == wkey.wkey).OrderByDescending(o => o.create).AsEnumerable().FirstOrDefault();
            if (model == null)
            {
                var organ = Models.Setting.Get(wkey.wkey, "OrganName", "", db);
                return ErrorMsg("账号“" + uid + "”未获得本系统授权" + (string.IsNullOrEmpty(organ) ? "" : "<br/>【" + organ + "】"));
            }
            if (model.state < 1)
            {
                var organ = Models.Setting.Get(wkey.wkey, "OrganName", "", db);
                return ErrorMsg("账号“" + uid + "”当前处于停用状态" + (string.IsNullOrEmpty(organ) ? "" : "<br/>【" + organ + "】"));
            }
            model.sessiontos = "";
            // A fresh 32-hex-character sessionkey replaces the old one, so keys issued earlier
            // stop matching.
            model.sessionkey = System.Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(16)).ToLower();
            db.Update(model);
            db.SaveChanges();
            Response.Cookies.Delete("session");
            // The ticket lasts 86400 s (one day).
            Response.Cookies.Append("ticket", model.GenTicket("prirovia", null, 86400 * 1).ToString());
            var url = string.IsNullOrEmpty(topath) ? "/" : topath;
            return Redirect(url);
        }

        /// <summary>
        /// 控制台转跳
        /// </summary>
        [NoLogin]
        [Microsoft.AspNetCore.Mvc.Route("console/{app?}")]
        [Microsoft.AspNetCore.Mvc.Route("console/{app}/{path0}")]
        [Microsoft.AspNetCore.Mvc.Route("console/{app}/{path0}/{path1}")]
        [Microsoft.AspNetCore.Mvc.Route("console/{app}/{path0}/{path1}/{path2}")]
        public IActionResult console()
        {
            var urls = Request.Path.Value.SplitBy("/");
            var xapp = urls.Length > 1 ? urls[1] : "";
            var stoken = Request.Query.ContainsKey("xsession") ? Request.Query["xsession"].ToString() : "";
            var consoleUrl = Models.Setting.Get(wkey.wkey, "ConsoleUrl", "", db);
            if (string.IsNullOrEmpty(xapp))
            {
                errorTitle = "缺少“app”参数";
                return ErrorMsg("格式：console/{app}/{path0}/{path1}/{path2}");
            }
            if (string.IsNullOrEmpty(stoken))
            {
                errorTitle = "缺少“xsession”参数";
                return ErrorMsg("格式：console/{app}/{path0}/{path1}/{path2}?xsession=xxxxxx");
            }
            if (string.IsNullOrEmpty(consoleUrl))
            {
                errorTitle = "ConsoleUrl参数未配置";
                return ErrorMsg("ConsoleUrl参数未配置，请到系统设置中设置");
            }
            // The xsession is checked by the configured console's "/api/xsession" endpoint. The
            // response decides who is signed in.
            var checkUrl = consoleUrl + "/api/xsession?key=" + stoken;
            // For example "/console/crm/list" gives "/crm/list".
            var topath = Request.Path.Value.Replace("/console/", "/").TrimEnd('/');
            var tresult = Newtonsoft.Json.JsonConvert.DeserializeObject<dynamic>(Welnonex.XServer.Common.GetResponseString(checkUrl));
            if (tresult.success == "True")
            {
                var sid = tresult.sid.ToString();
                string uid = tresult.account.ToString();
                var name = tresult.truename.ToString();
                string plat = tresult.platform.ToString();
                string pid = tresult.platformId.ToString();
                var istimeout = tresult.timeout.ToString().ToLower().Equals("true");
                var model = db.Account.Where(a => a.account == uid && a.wkey == wkey.wkey).OrderByDescending(o => o.create).AsEnumerable().FirstOrDefault();
                if (model == null)
                {
                    var organ = Models.Setting.Get(wkey.wkey, "OrganName", "", db);
                    return ErrorMsg("账号“" + uid + "”未获得本系统授权" + (string.IsNullOrEmpty(organ) ? "" : "<br/>【" + organ + "】"));
                }
                if (model.state < 1)
                {
                    var organ = Models.Setting.Get(wkey.wkey, "OrganName", "", db);
                    return ErrorMsg("账号“" + uid + "”当前处于停用状态" + (string.IsNullOrEmpty(organ) ? "" : "<br/>【" + organ + "】"));
                }
                model.sessiontos = "";
                model.sessionkey = System.Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(16)).ToLower();
                db.Update(model);
                db.SaveChanges();
                Response.Cookies.Delete("session");
                // The token and ticket both last 7200 s.
                Response.Cookies.Append("token", Encryptor.AesEncrypt(model.sid + "#" + (now + 7200).ToString(), Utility.SessionEncryptKey));
                Response.Cookies.Append("ticket", model.GenTicket("prirovia", null, 7200).ToString());
                // The platform and point values from the console are appended to the redirect.
                var url = string.IsNullOrEmpty(topath) ? "/" : topath + "?platform=" + plat + "&point=" + pid;
                return Redirect(url);
            }
            errorTitle = "会话无效";
            return ErrorMsg("授权无效，请通过控制台菜单访问当前页面");
        }

        /// <summary>
        /// _jsapi.js is read once, when the type is first used. Edits to the file need a restart to
        /// show.
        /// </summary>
        static readonly string js = Welnonex.IO.FileEx.Read(PathTool.Map("wwwroot", "_jsapi.js"));

        /// <summary>
        /// Encodes a value for a single-quoted JavaScript string. Null becomes "".
        /// </summary>
        private static string JsString(string value)
        {
            return System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(value ?? "");
        }

        [Welnonex.Mvc.NoLogin]
        public IActionResult jsapi()
        {
            var contentResult = new ContentResult() { ContentType = "text/html" };
            if (method == "post")
            {
                var data = GetRequest("data", "");
                contentResult.Content = txt.Replace("<script></script>", "<script>top.postMessage('" + JsString(data) + "', '*')</script>");
            }
            else if (method == "open")
            {
                var url = StringUtil.UrlDecode(GetRequest("url"));
                var name = GetRequest("name");
                contentResult.Content = txt.Replace("<script></script>", "<script>window.parent.parent.openTab('" + JsString(url) + "', '" + JsString(name) + "')</script>");
            }
            else if (method == "back")
            {
                var name = GetRequest("name");
                contentResult.Content = txt.Replace("<script></script>", "<script>window.parent.parent.activeTab('" + JsString(name) + "')</script>");
            }
            else if (method == "close")
            {
                var name = GetRequest("name");
                contentResult.Content = txt.Replace("<script></script>", "<script>window.parent.parent.closeTab('" + JsString(name) + "')</script>");
            }
            else if (method == "tologin")
            {
                contentResult.Content = txt.Replace("<script></script>", "<script>top.location.href='/login'</script>");
            }
            else
            {
                contentResult.ContentType = "text/javascript";
                // Only the exact text "var ehost = '';" is replaced. If the file words it
                // differently, ehost stays empty.
                contentResult.Content = js.Replace("var ehost = '';", "var ehost = '" + UrlDomain + "';");
            }
            return contentResult;
        }
    }
}
