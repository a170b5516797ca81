/*
 * Signs WeChat Work users in by OAuth and keeps their identity in encrypted cookies. On every
 * request, the filter loads openid and userid from cookies, plus the corp and agent settings. When
 * no openid is present, it saves the query string in a cookie and redirects to the in-app OAuth
 * page or the QR login page; their callbacks land on auth or webauth. Those callbacks trade the
 * code for the user's ids, write the cookies and send the user back to the original path and
 * query.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Welnonex;
using Welnonex.Text;
using Welnonex.XServer;
using Welnonex.WxWork;
using Welnonex.WxWork.Response;
namespace WebSite.Controllers
{
    public class workController : BaseController
    {
        /// <summary>
        /// Per-request identity, filled by OnActionExecuting from the cookies and replaced by the
        /// auth callbacks.
        /// </summary>
        protected string openid = "";
        protected string userid = "";
        /// <summary>
        /// Read from settings with an empty default; the redirect URLs and webauth's client use
        /// them.
        /// </summary>
        protected string WxWorkCorpId = "";
        protected string WxWorkAgentId = "";
        protected string WxWorkAgentSecret = "";

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            base.OnActionExecuting(filterContext);
            openid = Encryptor.AesDecrypt(GetCookies("openid"), Utility.SessionEncryptKey);
            userid = Encryptor.AesDecrypt(GetCookies("userid"), Utility.SessionEncryptKey);
            WxWorkCorpId = Models.Setting.Get(wkey.wkey, "WxWorkCorpId", "", db);
            WxWorkAgentId = Models.Setting.Get(wkey.wkey, "WxWorkAgentId", "", db);
            WxWorkAgentSecret = Models.Setting.Get(wkey.wkey, "WxWorkAgentSecret", "", db);
            // Action names containing "auth" (both auth and webauth) are exempt; otherwise the
            // callback would itself be redirected before it could set the cookie.
            if (string.IsNullOrEmpty(openid) && _Action.IndexOf("auth") < 0)
            {
                // Only a request without a method value is redirected; any other request gets the
                // plain text "noauth".
                if (string.IsNullOrEmpty(method))
                {
                    var Agent = UserAgent.ToLower();
                    var ppath = Request.Path.Value.TrimEnd('/');
                    var qstr = Request.QueryString.ToString();
                    if(!string.IsNullOrEmpty(qstr))
                    {
                        // The query string is kept in a cookie because redirect_uri carries only
                        // the path. For example, /orders/list?id=5 comes back to
                        // /work_auth/orders/list, and the callback then redirects to
                        // /orders/list?id=5.
                        Response.Cookies.Append("query", qstr.UrlEncode());
                    }
                    // The WeChat and WeChat Work in-app browsers take the OAuth authorize flow
                    // back to work_auth; any other browser goes to the QR login, which returns to
                    // work_webauth.
                    if (Agent.Contains("micromessenger") || Agent.Contains("wxwork"))
                    {
                        //微信来源执行OAuth2.0
                        var redirect = "https://open.weixin.qq.com/connect/oauth2/authorize?appid=" + WxWorkCorpId + "&redirect_uri=" + (Utility.WebHost(Request) + "/work_auth" + ppath).UrlEncode() + "&response_type=code&scope=snsapi_base&state=STATE#wechat_redirect";
                        filterContext.Result = new RedirectResult(redirect);
                    }
                    else
                    {
                        //非微信来源执行ScanCode
                        var redirect = "https://open.work.weixin.qq.com/wwopen/sso/qrConnect?appid=" + WxWorkCorpId + "&agentid=" + WxWorkAgentId + "&redirect_uri=" + (Utility.WebHost(Request) + "/work_webauth" + ppath).UrlEncode() + "&state=STATE";
                        filterContext.Result = new RedirectResult(redirect);
                    }
                }
                else
                {
                    filterContext.Result = new ContentResult() { Content = "noauth" };
                }
            }
        }

        [Route("work_auth")]
        [Route("work_auth/{path0}")]
        [Route("work_auth/{path0}/{path1}")]
        public IActionResult auth()
        {
            // Unlike webauth, this client is created without the corp settings.
            var client = new Client();
            var rltUserinfo = client.GetUserinfo(GetRequest("code", ""));
            if (rltUserinfo.success && rltUserinfo.data!=null)
            {
                // When only a UserId comes back, it is converted so that an openid is still
                // available.
                if(string.IsNullOrEmpty(rltUserinfo.data.OpenId) && !string.IsNullOrEmpty(rltUserinfo.data.UserId))
                {
                    rltUserinfo.data.OpenId = client.ConvertToOpenid(rltUserinfo.data.UserId);
                }
                openid = rltUserinfo.data.OpenId;
                userid = rltUserinfo.data.UserId;
            }
            // If the lookup fails, openid keeps the value the filter read from the cookie, so only
            // a request that has neither is rejected.
            if (string.IsNullOrEmpty(openid))
            {
                return ErrorMsg("微信授权获取失败");
            }
            Response.Cookies.Append("openid", Encryptor.AesEncrypt(openid, Utility.SessionEncryptKey));
            if(string.IsNullOrEmpty(userid))
            {
                // An empty userid deletes the cookie, so an earlier user's id does not stay paired
                // with this openid.
                Response.Cookies.Delete("userid");
            }
            else
            {
                Response.Cookies.Append("userid", Encryptor.AesEncrypt(userid, Utility.SessionEncryptKey));
            }
            string query = GetCookies("query");
            // The routes allow at most two segments after work_auth, so only that much of the
            // original path is restored.
            var path = Request.Path.Value.Replace("/work_auth", "").TrimEnd('/');
            var redirect = string.IsNullOrEmpty(path)?"/":path;
            if(!string.IsNullOrEmpty(query))
            {
                Response.Cookies.Delete("query");
                query = query.UrlDecode();
                redirect += query;
            }
            // The rebuilt address must be a local URL; anything IsLocalUrl rejects falls back to
            // /.
            if (!Url.IsLocalUrl(redirect))
            {
                redirect = "/";
            }
            return Redirect(redirect);
        }

        /// <summary>
        /// WEB授权
        /// </summary>
        /// <returns></returns>
        [Route("work_webauth")]
        [Route("work_webauth/{path0}")]
        [Route("work_webauth/{path0}/{path1}")]
        public IActionResult webauth()
        {
            // Same steps as auth, for codes coming from the QR login; here the client is given the
            // corp id, agent id and secret.
            var client = new Client(WxWorkCorpId, WxWorkAgentId, WxWorkAgentSecret);
            var rltUserinfo = client.GetUserinfo(GetRequest("code", ""));
            if (rltUserinfo.success && rltUserinfo.data!=null)
            {
                if(string.IsNullOrEmpty(rltUserinfo.data.OpenId) && !string.IsNullOrEmpty(rltUserinfo.data.UserId))
                {
                    rltUserinfo.data.OpenId = client.ConvertToOpenid(rltUserinfo.data.UserId);
                }
                openid = rltUserinfo.data.OpenId;
                userid = rltUserinfo.data.UserId;
            }
            if (string.IsNullOrEmpty(openid))
            {
                return ErrorMsg("微信授权获取失败");
            }
            Response.Cookies.Append("openid", Encryptor.AesEncrypt(openid, Utility.SessionEncryptKey));
            if (string.IsNullOrEmpty(userid))
            {
                Response.Cookies.Delete("userid");
            }
            else
            {
                Response.Cookies.Append("userid", Encryptor.AesEncrypt(userid, Utility.SessionEncryptKey));
            }
            string query = GetCookies("query");
            var path = Request.Path.Value.Replace("/work_webauth", "").TrimEnd('/');
            var redirect = string.IsNullOrEmpty(path) ? "/" : path;
            if (!string.IsNullOrEmpty(query))
            {
                Response.Cookies.Delete("query");
                query = query.UrlDecode();
                redirect += query;
            }
            if (!Url.IsLocalUrl(redirect))
            {
                redirect = "/";
            }
            return Redirect(redirect);
        }

        public IActionResult RedirectToSiteLogin()
        {
            // Only one fixed userid gets a login token for the external site; every other user is
            // sent to its home page.
            if (userid!= "SyteTra")
            {
                return Redirect("https://kod.example");
            }
            var user = "devuser";
            var password = "YOUR_LOGIN_PASSWORD";
            // The token is the Base64 of the user name, a '|', and the lowercase Md5Encryptor32
            // digest of the password, URL-encoded into login_token.
            var token = Encryptor.Base64Encrypt(user) + "|" + Encryptor.Md5Encryptor32(password).ToLower();
            return Redirect("https://kod.example/?user/loginSubmit&login_token=" + token.UrlEncode());
        }
    }
}
