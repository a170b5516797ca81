/*
 * Gates every action of this controller on a session, then routes the signed-in user.
 * OnActionExecuting runs before each action and fills _sid from either a QR "bind" path token or
 * the "ticket" cookie. When no session results, it either signs the user in from a DingTalk
 * authorization code, stores the platform user id in a cookie for a pending bind, or ends the
 * request with a JSON reply, an error page, the DingTalk login view or a redirect to /login.
 * Setting filterContext.Result skips the action, so auth2 runs only when no result was set. auth2
 * then finishes a bind or forwards the user to a registered app or a built-in route.
 */
using Common;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using System;
using System.Collections.Generic;
using System.Linq;
using Welnonex;
using Welnonex.Dingtalk.User;
using Welnonex.Text;
using Welnonex.XServer;

namespace WebSite.Controllers
{
    public class OAuthController : BaseController
    {
        /// <summary>
        /// Set to "dingtalk" only when the user agent contains that word. It also names the cookie
        /// that holds the encrypted platform user id.
        /// </summary>
        protected string platform = "";
        /// <summary>
        /// Platform user id, taken either from the bind cookie or from the DingTalk code lookup.
        /// auth2 reads it to decide whether a bind can be completed.
        /// </summary>
        protected string platformId = "";
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // Stays "oauth" unless a valid, unexpired bind token switches it to "bind".
            var mode = "oauth";
            // Starts as the "msg" request value, and QR errors below overwrite it. If no session
            // is found, it decides which error page is shown.
            var state = GetRequest("msg", "");
            var tos = Request.Path.Value.SplitBy("/");
            if(UserAgent.ToLower().Contains("dingtalk"))
            {
                platform = "dingtalk";
            }
            // The empty catch swallows any decoding or decryption failure, so _sid keeps its
            // previous value and the request falls into the no-session handling.
            try
            {
                if (tos.Length == 3 && tos[1] == "bind")
                {
                    // The decrypted token must split on "#" into exactly two parts: the sid at
                    // index 0 and a unix time at index 1.
                    var vcode = Encryptor.SM4DecryptECBFromHex(tos[2], Utility.SessionEncryptKey, true).SplitBy("#");
                    if (vcode.Length != 2)
                    {
                        state = "二维码无效，请重新获取二维码";
                    }
                    else if (Welnonex.Convert.ToLong(vcode[1]) < XCore.NowUnix - 600)
                    {
                        // Tokens older than 600 seconds are rejected. For example, a token stamped
                        // 1000 read at 1601 gives 1000 < 1001, so it has expired.
                        state = "二维码已过期，请刷新后重新扫码";
                    }
                    else
                    {
                        mode = "bind";
                        // Reads the encrypted platform id cookie that an earlier "check" request
                        // wrote below. If that cookie is absent, _sid stays empty so the DingTalk
                        // code can be resolved first.
                        platformId = Encryptor.SM4DecryptECBFromHex(GetCookies(platform), Utility.SessionEncryptKey, true);
                        if(!string.IsNullOrEmpty(platformId))
                        {
                            // _sid is set to the QR's sid only once the platform id is known, so
                            // auth2 can write that id onto the QR's account.
                            _sid = vcode[0];
                        }
                    }
                }
                else
                {
                    _sid = PriroviaTicket.Decode(GetCookies("ticket"), null).Check();
                }
            }
            catch { }
            base.OnActionExecuting(filterContext);
            if (string.IsNullOrEmpty(_sid))
            {
                // Only a "check" request from the DingTalk client can turn a posted authorization
                // code into platformId.
                if (method == "check" && platform == "dingtalk")
                {
                    var code = PostRequest("code", "");
                    if (string.IsNullOrEmpty(code))
                    {
                        filterContext.Result = Json(new { message = "未读取到用户授权信息" });
                    }
                    else
                    {
                        // Exchanges the code for the DingTalk user id, using the cached token for
                        // this wkey.
                        var res = UserInfo.GetByCode(new Welnonex.Dingtalk.Context(Caches.GetDingToken(wkey.wkey, db), null), code);
                        if (res.success)
                        {
                            platformId = res.data.UserId;
                        }
                        else
                        {
                            filterContext.Result = Json(new { message = res.message });
                        }
                    }
                    
                }
                if (!string.IsNullOrEmpty(platformId))
                {
                    // In bind mode this point is reached only when the cookie was empty. The id
                    // just obtained is stored encrypted, so the next bind request picks it up.
                    if(mode == "bind")
                    {
                        filterContext.HttpContext.Response.Cookies.Append(platform, Encryptor.SM4EncryptECBToHex(platformId, Utility.SessionEncryptKey, true));
                        filterContext.Result = Json(new { success = true });
                    }
                    else
                    {
                        Models.Account account = null;
                        if (platform == "dingtalk")
                        {
                            // Only DingTalk ids are looked up, and only within this wkey. For any
                            // other platform account stays null and the reply is "nouser".
                            account = db.Account.Where(a => a.dinguserid == platformId && a.wkey == wkey.wkey).FirstOrDefault();
                        }
                        if (account == null)
                        {
                            // "nouser" and "idstop" are the same strings that the msg branch below
                            // turns into error pages.
                            filterContext.Result = Json(new { message = "nouser" });
                        }
                        else if (account.state == 0)
                        {
                            filterContext.Result = Json(new { message = "idstop" });
                        }
                        else
                        {
                            //使用业务系统基础凭证，随机生成会话凭证
                            account.sessiontos = "";
                            // 16 random bytes give a 32-character lowercase hex session key, which
                            // replaces the previous key. auth2 passes this key to apps as
                            // "wsession".
                            account.sessionkey = System.Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(16)).ToLower();
                            db.Update(account);
                            db.SaveChanges();
                            filterContext.HttpContext.Response.Cookies.Append("ticket", account.GenTicket("prirovia", null, 14400));
                            filterContext.Result = Json(new { success = true });
                        }
                    }
                }
                else if (filterContext.Result == null)
                {
                    if (state == "nojoin")
                    {
                        filterContext.Result = ErrorMsg("您还不是当前组织的内部成员");
                    }
                    else if (state == "idstop")
                    {
                        filterContext.Result = ErrorMsg("您的内部账号已停用，请联系管理员恢复");
                    }
                    else if (state == "nouser")
                    {
                        filterContext.Result = ErrorMsg("账号暂未绑定，请在Web端个人档案中绑定");
                    }
                    else if (!string.IsNullOrEmpty(state))
                    {
                        // Any other msg, including the QR errors set earlier, is shown verbatim.
                        filterContext.Result = ErrorMsg(state);
                    }

                    else if (platform == "dingtalk")
                    {
                        var CorpId = Models.Setting.Get(wkey.wkey, "DingCorpId", db);
                        if (string.IsNullOrEmpty(CorpId))
                        {
                            filterContext.Result = ErrorMsg("钉钉组织CorpId未配置，请配置");
                        }
                        else
                        {
                            ViewBag.DingCorpId = CorpId;
                            // Clears stale session and bind cookies before the DingTalk sign-in
                            // page runs.
                            Response.Cookies.Delete("ticket");
                            Response.Cookies.Delete("dingtalk");
                            filterContext.Result = View("~/Views/oauth/dingtalk.cshtml");
                        }
                    }
                    else
                    {
                        filterContext.Result = new RedirectResult("/login");
                    }
                }
            }
        }
        public IActionResult auth2()
        {
            // url drops tos[0] and rejoins the remaining elements. For example, elements a, b, c
            // give "/b/c".
            var tos = Request.Path.Value.SplitBy("/");
            // The app is matched by its name in tos[1], scoped to this wkey.
            var app = tos.Length <= 1 ? null : db.App.Where(a => a.wkey == wkey.wkey && a.app == tos[1]).AsEnumerable().FirstOrDefault();
            var url = "/" + StringUtil.Join("/", tos.Skip(1).ToArray());
            // A bind completes only on a bind path where OnActionExecuting resolved platformId and
            // set _sid from the QR.
            if (tos.Length == 3 && tos[1] == "bind" && !string.IsNullOrEmpty(platformId))
            {
                //扫码绑定：平台用户ID记到二维码所属的账号
                var account = db.Account.Where(a => a.sid == _sid && a.wkey == wkey.wkey).FirstOrDefault();
                if (account == null)
                {
                    return ErrorMsg("二维码无效，请重新获取二维码");
                }
                account.dinguserid = platformId;
                // The account was loaded by this context, so change tracking saves the new
                // dinguserid without an explicit Update.
                db.SaveChanges();
                return ErrorMsg("账号绑定成功");
            }
            if (app == null)
            {
                if (tos.Length == 1)
                {
                    return Redirect("/");
                }
                else if (tos[1] == "prirovia" || tos[1] == "system" || tos[1] == "flow")
                {
                    return Redirect(url);
                }
                return ErrorMsg("暂未找到您访问的应用");
            }
            else
            {
                var tks = new List<KeyValuePair<string, string>>();
                // The session key was generated at sign-in. It is sent with the request host so
                // the target app can identify the session.
                var key = db.Account.Where(o => o.sid == _sid && o.wkey == wkey.wkey).Select(o => o.sessionkey).AsEnumerable().FirstOrDefault();
                tks.Add(new KeyValuePair<string, string>("ehost", Request.Host.Value));
                tks.Add(new KeyValuePair<string, string>("wsession", key));
                url = Welnonex.XServer.Common.CreateUrl(true, app.app, app.host, url, tks.ToArray());
                return Redirect(url);
            }
        }
    }
}
