/*
 * Gates every action of derived controllers behind a session cookie and runs the DingTalk in-app
 * sign-in when there is no session. The filter decrypts the "token" cookie into a sid and an
 * expiry. If the cookie is still valid, it stores the sid in _sid and sets no result, so the
 * action runs. Otherwise it sets filterContext.Result, which replaces the action. Inside DingTalk,
 * the "check" method trades an auth code for an Account, issues a fresh sessionkey and writes a
 * new token cookie; other clients are sent to /login.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Welnonex;
using Welnonex.Dingtalk;
using Welnonex.Dingtalk.Models;
using Welnonex.XServer;
namespace WebSite.Controllers
{
    public class AuthController : BaseController
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            base.OnActionExecuting(filterContext);
            try
            {
                // The cookie plaintext is "sid#expiry". Any exception from reading, decrypting or
                // parsing it is swallowed by the empty catch below, so _sid keeps whatever value
                // it had.
                var tks = Encryptor.AesDecrypt(base.GetCookies("token"), Utility.SessionEncryptKey).SplitBy("#");
                // Exactly two parts are required, so a sid that itself contains '#' is never
                // accepted.
                if (tks.Length == 2)
                {
                    // A cookie written when now was 1000 carries 8200 and is accepted only while
                    // now stays below 8200.
                    if (now < tks[1].ToLong())
                    {
                        _sid=tks[0];
                    }
                }
            }
            catch
            {

            }
            // An empty _sid means no valid session: the stale cookie is dropped, and every branch
            // below sets a result, so the requested action never runs.
            if (string.IsNullOrEmpty(_sid))
            {
                Response.Cookies.Delete("token");
                #region dingtalk扫码授权登录/
                if (UserAgent.ToLower().Contains("dingtalk"))
                {
                    // check is the sign-in call: it receives a posted DingTalk auth code and
                    // always answers with JSON.
                    if (method == "check")
                    {
                        var code= PostRequest("code", "");
                        if (string.IsNullOrEmpty(code))
                        {
                            filterContext.Result = Json(new MessageResult<string>("未读取到用户授权信息"));
                            return;
                        }
                        var DingAppKey = Models.Setting.Get(wkey.wkey, "DingAppKey", db);
                        var DingAppSecret = Models.Setting.Get(wkey.wkey, "DingAppSecret", db);
                        var DingApiServer = Models.Setting.Get(wkey.wkey, "DingApiServer", db);
                        Welnonex.Dingtalk.ClientContact client = new Welnonex.Dingtalk.ClientContact(DingAppKey, DingAppSecret, DingApiServer);
                        // Exchanges the one-time code for the DingTalk user id; the account is
                        // then matched on that id within the current wkey only.
                        ApiResult<AuthUser> rlt = client.GetAuthUserByCode(code);
                        if (rlt.success)
                        {
                            var user = client.GetUser(rlt.data.userid);
                            var ctx = new Models.MyContext();
                            var account = ctx.Account.Where(a=>a.dinguserid==rlt.data.userid && a.wkey==wkey.wkey).AsEnumerable().FirstOrDefault();
                            if (account == null)
                            {
                                // The literal "nouser", like "nojoin" below, equals a method value
                                // handled further down that renders the matching error page.
                                filterContext.Result = Json(new MessageResult<string>("nouser"));
                                return;
                            }
                            // Name and avatar are refreshed only when the profile lookup succeeds;
                            // a failed lookup does not stop the sign-in.
                            if (user.success && user.data != null)
                            {
                                account.avatar = user.data.avatar;
                                account.name = user.data.name;
                            }
                            account.sessiontos = "";
                            // Each sign-in gets a new sessionkey in "N" format (32 hex digits, no
                            // hyphens), which DingtalkAuthController forwards to apps as wsession.
                            account.sessionkey = Guid.NewGuid().ToString("N");
                            ctx.Update(account);
                            ctx.SaveChangesAsync();
                            // The new token expires 7200 after now and is encrypted with the same
                            // key the filter decrypts with above.
                            filterContext.HttpContext.Response.Cookies.Append("token", Encryptor.AesEncrypt(account.sid + "#" + (now+7200).ToString(), Utility.SessionEncryptKey));
                            filterContext.Result = Json(new ValueResult<bool>(true));
                            return;
                        }
                        else
                        {
                            // An error message containing 1002 is rewritten to "nojoin", the
                            // method value that selects the not-a-member page.
                            if (rlt.message.Contains("1002"))
                            {
                                rlt.message = "nojoin";
                            }
                            filterContext.Result = Json(new MessageResult<string>(rlt.message));
                            return;
                        }
                    }
                    else if (method == "nojoin")
                    {
                        filterContext.Result = ErrorMsg("您还不是当前组织的内部成员");
                        return;
                    }
                    else if (method == "nouser")
                    {
                        filterContext.Result = ErrorMsg("您暂未开通内部系统账号，请联系管理员开通");
                        return;
                    }
                    else
                    {
                        // Any other method renders the DingTalk sign-in view, which cannot work
                        // without the corp id from settings.
                        ViewBag.DingCorpId = Models.Setting.Get(wkey.wkey, "DingCorpId", db);
                        if (string.IsNullOrEmpty(ViewBag.DingCorpId))
                        {
                            filterContext.Result = ErrorMsg("钉钉企业CorpId未配置，请配置");
                            return;
                        }
                        filterContext.Result = View("~/Views/auth/dingtalk_auth.cshtml");
                        return;
                    }
                }
                #endregion
                // Outside DingTalk, the qrscan action gets an error page instead of the login
                // redirect, because the QR code is meant to be scanned inside DingTalk.
                if (_Action== "qrscan")
                {
                    filterContext.Result = ErrorMsg("当前二维码仅支持钉钉扫描");
                }
                else
                {
                    filterContext.Result = new RedirectResult("/login");
                }
            }
        }
    }
}
