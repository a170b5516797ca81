/*
 * Adds a login gate and permission helpers on top of BaseController. Once _sid is known, every
 * action without [NoLogin] or [Logout] is refused when nobody is signed in.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace WebSite.Controllers
{
    /// <summary>
    /// 需要登录的页面控制器基类（[NoLogin]、[Logout] 除外）
    /// </summary>
    public class WebController : BaseController
    {
        public string UrlReferer
        {
            get { return Request.Headers["Referer"].ToString(); }
        }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            base.OnActionExecuting(filterContext);
            if (string.IsNullOrEmpty(_sid) && !HasAttribute<Welnonex.Mvc.NoLoginAttribute>(filterContext) && !HasAttribute<Welnonex.Mvc.LogoutAttribute>(filterContext))
            {
                // Pages are redirected to /login, while AJAX calls get a JSON failure instead.
                filterContext.Result = string.IsNullOrEmpty(method) ? Redirect("/login") : Json(new { success = false, message = "登录已失效，请重新登录" });
            }
        }

        /// <summary>
        /// 当前用户是否拥有系统权限
        /// </summary>
        public bool Right(string code)
        {
            return Models.Permission.ForSystem(wkey.wkey, _sid, code, db);
        }

        public IActionResult NoRight()
        {
            // errorTitle is set first because ErrorMsg reads it for both the page title and the
            // heading.
            errorTitle = "无权访问";
            return string.IsNullOrEmpty(method) ? ErrorMsg("您没有访问当前页面的权限") : Json(new { success = false, message = "您没有执行当前操作的权限" });
        }
    }
}
