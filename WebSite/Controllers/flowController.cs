/*
 * Serves the flow-design admin pages of the current wkey, behind the "System_Apps" right. Each
 * action dispatches on method, and falls back to its view when method matches no branch. scheme
 * pages through and deletes stored schemes. design saves a posted flow chart and loads one by id
 * or code. Each branch opens its own MyContext, which the using declaration disposes when the
 * branch returns. Callers without the right get NoRight.
 */
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Welnonex;
using Welnonex.Dingtalk.User;
using Welnonex.Flow;
using Welnonex.Mvc;
using Welnonex.OpenApi;
using Welnonex.Text;

namespace WebSite.Controllers
{
    public class flowController : WebController
    {
        public IActionResult scheme()
        {
            if (Right("System_Apps"))
            {
                if (method == "pager")
                {
                    using Models.MyContext db = new Models.MyContext();
                    // page and size come straight from the post. res.skip is then used to offset
                    // the query.
                    Pager<object> res = new Pager<object>()
                    {
                        page = PostRequestInt("page"),
                        size = PostRequestInt("size")
                    };
                    var key = PostRequest("key", "");
                    try
                    {
                        var queryable = db.FlowScheme.Where(a => a.wkey == wkey.wkey);
                        if (!string.IsNullOrEmpty(key))
                        {
                            // Keyword search matches the title or the raw stored JSON, so text
                            // inside node definitions also matches.
                            queryable = queryable.Where(a => a.title.Contains(key) || a.content.Contains(key));
                        }
                        // The total is counted before paging, so the client sees the full match
                        // count.
                        res.total = queryable.Count();
                        // Newest-created schemes come first. Only the listed fields are returned,
                        // not the content.
                        foreach (var item in queryable.OrderByDescending(a => a.create).Skip(res.skip).Take(res.size).ToList())
                        {
                            res.rows.Add(new
                            {
                                id = item.id,
                                type = item.type,
                                code = item.code ?? "",
                                title = item.title,
                                update = item.update.FormatUnix("yyyy-MM-dd HH:mm:ss"),
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        // Query errors return inside the same pager object with an empty or
                        // partial rows list.
                        res.message = ex.Message;
                    }
                    return Json(res);
                }
                else if (method == "del")
                {
                    using Models.MyContext db = new Models.MyContext();
                    var id = PostRequest("id", "");
                    // Scoped to this wkey, so an id belonging to another wkey is treated as not
                    // found.
                    var flow = db.FlowScheme.Where(a => a.id == id && a.wkey == wkey.wkey).FirstOrDefault();
                    if (flow == null)
                    {
                        return Json(new { message = "要删除的流程无效，请重新选择" });
                    }
                    db.Remove(flow);
                    // A save that affects zero rows is reported as a failure.
                    if (db.SaveChanges() > 0)
                    {
                        return Json(new { message = "操作成功，所选流程已删除", success = true });
                    }
                    else
                    {
                        return Json(new { message = "操作失败，请尝试重新提交" });
                    }
                }
                return View();
            }
            return NoRight();
        }
        public IActionResult design()
        {
            if (Right("System_Apps"))
            {
                if (method == "save")
                {
                    using Models.MyContext db = new Models.MyContext();
                    // The raw body is both parsed and later stored unchanged as the flow's
                    // content.
                    var json = GetPostString();
                    if (string.IsNullOrEmpty(json))
                    {
                        return Json(new { message = "流程图获取失败，请尝试重新提交" });
                    }
                    var scheme = JsonConvert.DeserializeObject<FlowScheme>(json);
                    // A chart must have non-null nodes and lines collections before it is
                    // validated.
                    if (scheme == null || scheme.nodes == null || scheme.lines == null)
                    {
                        return Json(new { message = "流程图数据格式无效" });
                    }
                    if (string.IsNullOrEmpty(scheme.title))
                    {
                        return Json(new { message = "未设置流程名称,请先设置" });
                    }
                    // Check validates the chart, and its result object doubles as the response. On
                    // failure it is returned unchanged.
                    var check = scheme.Check();
                    if (check.success)
                    {
                        Models.FlowScheme flow = null;
                        // A given id must match an existing scheme in this wkey. Without an id, a
                        // matching code reuses that scheme, and otherwise a new one is created.
                        if (!string.IsNullOrEmpty(scheme.id))
                        {
                            flow = db.FlowScheme.Where(a => a.id == scheme.id && a.wkey == wkey.wkey).FirstOrDefault();
                            if (flow == null)
                            {
                                return Json(new { message = "您正在编辑的流程设计无效" });
                            }
                        }
                        else if (!string.IsNullOrEmpty(scheme.code))
                        {
                            flow = db.FlowScheme.Where(a => a.code == scheme.code && a.wkey == wkey.wkey).FirstOrDefault();
                        }
                        if (flow == null)
                        {
                            // Only new schemes get wkey and a create time. Existing ones keep
                            // theirs.
                            flow = new Models.FlowScheme
                            {
                                wkey = wkey.wkey,
                                create = DateTools.GetUnix(),
                            };
                        }
                        // code is overwritten on every save, even with null.
                        flow.code = scheme.code;
                        flow.title = scheme.title;
                        flow.content = json;
                        flow.update = DateTools.GetUnix();
                        // Only a brand-new scheme lacks an id. A scheme found by code already has
                        // one and is updated instead.
                        if (string.IsNullOrEmpty(flow.id))
                        {
                            flow.id = Guid.NewGuid().ToString();
                            db.Add(flow);
                        }
                        else
                        {
                            db.Update(flow);
                        }
                        if (db.SaveChanges() > 0)
                        {
                            check.success = true;
                            check.message = "操作成功，流程设计已保存";
                            // Returns the id so the client can keep editing the same record.
                            check.data = flow.id;
                        }
                        else
                        {
                            check.message = "保存失败，请尝试重新提交";
                        }
                    }
                    return Json(check);
                }
                else if (method == "get")
                {
                    using Models.MyContext db = new Models.MyContext();
                    var id = PostRequest("id", "");
                    var code = PostRequest("code", "");
                    if (string.IsNullOrEmpty(id) && string.IsNullOrEmpty(code))
                    {
                        return Json(new { message = "请指定id或code" });
                    }
                    var queryable = db.FlowScheme.Where(a => a.wkey == wkey.wkey);
                    if(string.IsNullOrEmpty(code))
                    {
                        queryable = queryable.Where(a => a.id == id);
                    }
                    else if(string.IsNullOrEmpty(id))
                    {
                        queryable = queryable.Where(a => a.code == code);
                    }
                    else
                    {
                        // When both are given, && binds tighter than ||. A scheme matches by code,
                        // or by id only if it has no code. For example, with id "a" and code "c",
                        // a scheme coded "c" and a code-less scheme "a" both match.
                        queryable = queryable.Where(a => a.code == code || a.id == id && string.IsNullOrEmpty(a.code));
                    }
                    // Among several matches, the most recently updated scheme wins.
                    var flow = queryable.OrderByDescending(a => a.update).FirstOrDefault();
                    if (flow == null)
                    {
                        return Json(new { message = "流程图无效，请重新加载" });
                    }
                    return Json(new { id = flow.id, title = flow.title, content = flow.content, message = "操作成功，流程图载入完成", success = true });
                }
                return View();
            }
            return NoRight();
        }
    }
}
