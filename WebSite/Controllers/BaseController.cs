/*
 * Runs ahead of every action of derived controllers. It opens a new MyContext, resolves wkey from
 * the request domain, reads the do parameter into method and stamps now. A non-empty wkey.Content
 * stops the request with that text. Otherwise the ticket cookie is decoded into _sid, unless the
 * action carries [Logout]. Across the controllers, an empty method means a page request answered
 * with HTML, and a non-empty one means an AJAX call answered with JSON.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Welnonex;

namespace WebSite.Controllers
{
    /// <summary>
    /// 项目控制器基类：租户授权、数据库、会话与请求参数
    /// </summary>
    public class BaseController : XCoreController
    {
        public Models.MyContext db;
        public wKey wkey;
        public string _sid = "";
        public string _Action = "";
        public string method = "";
        public long now;
        public string errorTitle = "提示";
        public string errorMsg = "";

        public string UserAgent
        {
            get { return Request.Headers["User-Agent"].ToString(); }
        }

        /// <summary>
        /// 授权检查先于子类的 OnActionExecuting：未授权的域名一律返回授权提示
        /// </summary>
        public sealed override Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
        {
            db = new Models.MyContext();
            wkey = wKey.Get(UrlDomain, db);
            method = GetRequest("do", "");
            now = XCore.NowUnix;
            _Action = context.RouteData.Values["action"] == null ? "" : context.RouteData.Values["action"].ToString();
            if (!string.IsNullOrEmpty(wkey.Content))
            {
                // Setting context.Result and returning without calling next short-circuits the
                // action. The same text goes out as an HTML page or as a JSON failure, depending
                // on method.
                context.Result = string.IsNullOrEmpty(method) ? ErrorMsg(wkey.Content) : Json(new { success = false, message = wkey.Content });
                return Task.CompletedTask;
            }
            if (!HasAttribute<Welnonex.Mvc.LogoutAttribute>(context))
            {
                try
                {
                    // A null token makes the ticket fall back to Utility.SessionEncryptKey. Any
                    // undecodable, user-less or expired cookie leaves _sid empty.
                    _sid = Common.PriroviaTicket.Decode(GetCookies("ticket"), null).Check();
                }
                catch
                {
                    _sid = "";
                }
            }
            return base.OnActionExecutionAsync(context, next);
        }

        protected static bool HasAttribute<T>(ActionExecutingContext context)
        {
            var action = context.ActionDescriptor as ControllerActionDescriptor;
            // Only attributes on the action method itself are found, not those placed on the
            // controller class.
            return action != null && action.MethodInfo.GetCustomAttributes(typeof(T), true).Any();
        }

        public string GetCookies(string name)
        {
            return Request.Cookies[name] ?? "";
        }

        /// <summary>
        /// 错误提示页（消息可含 &lt;br/&gt; 等 HTML）
        /// </summary>
        public IActionResult ErrorMsg(string message)
        {
            // errorTitle is HTML-encoded, while message is written as given, so markup inside
            // message is rendered.
            return Content("<html><head><meta charset=\"utf-8\" /><title>" + System.Net.WebUtility.HtmlEncode(errorTitle) + "</title></head><body><h3>" + System.Net.WebUtility.HtmlEncode(errorTitle) + "</h3><p>" + message + "</p></body></html>", "text/html; charset=utf-8");
        }
    }
}
