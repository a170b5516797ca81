/*
 * Serves DingTalk users who have already passed the session filter inherited from AuthController.
 * One action hands the signed-in user off to a registered app; the other binds a scanned QR code
 * to the user's account. Both read rows scoped to the current wkey and to the account found by
 * _sid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Welnonex;
using Welnonex.Dingtalk;
using Welnonex.Dingtalk.Models;
using Welnonex.XServer;
namespace WebSite.Controllers
{
    public class DingtalkAuthController : AuthController
    {
        [Route("dingtalk")]
        [Route("dingtalk/{path0}")]
        [Route("dingtalk/{path0}/{path1}")]
        [Route("dingtalk/{path0}/{path1}/{path2}")]
        [Route("dingtalk/{path0}/{path1}/{path2}/{path3}")]
        public IActionResult auth()
        {
            // Missing route segments become empty strings, so the checks below treat them
            // uniformly.
            var path0 = Request.RouteValues.ContainsKey("path0") ? Request.RouteValues["path0"].ToString() : "";
            var path1 = Request.RouteValues.ContainsKey("path1") ? Request.RouteValues["path1"].ToString() : "";
            var path2 = Request.RouteValues.ContainsKey("path2") ? Request.RouteValues["path2"].ToString() : "";
            var path3 = Request.RouteValues.ContainsKey("path3") ? Request.RouteValues["path3"].ToString() : "";
            var redirect = Request.Path.Value.Replace("/auth", "").TrimEnd('/');
            if (string.IsNullOrEmpty(redirect))
            {
                redirect = "/";
            }
            else if (string.IsNullOrEmpty(path0))
            {
                redirect = "/";
            }
            else
            {
                // path0 names the target app, which must exist for the current wkey; the remaining
                // segments become the path inside that app.
                var app = db.App.Where(a => a.wkey == wkey.wkey && a.app == path0).AsEnumerable().FirstOrDefault();
                if (app==null)
                {
                    return ErrorMsg("暂未找到您访问的应用");
                }
                #region build redirect
                // For example, /dingtalk/crm/orders/list resolves app crm with path /orders/list;
                // a bare /dingtalk/crm leaves the path empty.
                redirect = "";
                if (!string.IsNullOrEmpty(path1))
                {
                    redirect += "/" + path1;
                }
                if (!string.IsNullOrEmpty(path2))
                {
                    redirect += "/" + path2;
                }
                if (!string.IsNullOrEmpty(path3))
                {
                    redirect += "/" + path3;
                }
                var pars = new List<KeyValuePair<string, string>>();
                // The sessionkey issued at DingTalk sign-in is passed on as wsession, along with
                // the host the request arrived on; wsession is null when no account matches _sid.
                var wsession = db.Account.Where(o => o.sid == _sid && o.wkey == wkey.wkey).Select(o=>o.sessionkey).AsEnumerable().FirstOrDefault();
                pars.Add(new KeyValuePair<string, string>("ehost", Request.Host.Value));
                pars.Add(new KeyValuePair<string, string>("wsession", wsession));
                // CreateUrl builds the final address from the app name, its stored host, the inner
                // path and these two parameters.
                redirect = Welnonex.XServer.Common.CreateUrl(true, app.app, app.host, redirect, pars.ToArray());
                #endregion
            }
            return Redirect(redirect);
        }

        
        [Route("dingtalk/qrscan/{code}")]
        public IActionResult qrscan()
        {
            // Without method confirm, the action only renders the scan page; a request with method
            // confirm does the binding.
            var code = Request.RouteValues.ContainsKey("code") ? Request.RouteValues["code"].ToString() : "";
            if (method == "confirm")
            {
                var account = db.Account.Where(a => a.sid == _sid && a.wkey == wkey.wkey).AsEnumerable().FirstOrDefault();
                if (account == null)
                {
                    return Json(new MessageResult<string>("您暂未开通内部系统账号，请联系管理员开通"));
                }
                // Binding the code here and clearing it from every other account in the same wkey
                // leaves the code attached to at most one account after the save.
                account.qrtoken = code;
                db.Update(account);
                foreach (var rem in db.Account.Where(a => a.qrtoken == code && a.sid != _sid && a.wkey == wkey.wkey).ToList())
                {
                    rem.qrtoken = "";
                    db.Update(rem);
                }
                // One SaveChanges commits the binding and the clearing together; zero affected
                // rows is reported as failure.
                if (db.SaveChanges() > 0)
                {
                    return Json(new ValueResult<bool>(true));
                }
                else
                {
                    return Json(new MessageResult<string>("操作失败,请尝试再次提交"));
                }
            }
            else
            {
                return View("~/Views/auth/dingtalk_qrscan.cshtml");
            }
        }
    }
}
