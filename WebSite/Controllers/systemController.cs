/*
 * Serves the administration pages: accounts, organs, roles, permission points, per-user
 * permissions, apps and their menus, data dictionaries, labels, settings, DingTalk address-book
 * sync and operation logs. Most actions first check a permission code through Right, then branch
 * on method. An empty value renders the view, and each named value performs one JSON operation.
 * Queries and inserts are filtered by wkey.wkey, and changes go through the request's db, usually
 * committed by a single SaveChanges per operation. The private helpers at the end supply the
 * paging default, on/off parsing, lookups and the recursive tree builders shared by several
 * actions.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Welnonex;
using Welnonex.Caching;
using Welnonex.Dingtalk;
using Welnonex.Dingtalk.Models;
using Welnonex.Text;

namespace WebSite.Controllers
{
    /// <summary>
    /// 系统管理：账号、组织机构、角色权限、应用菜单、基础数据、系统设置、钉钉通讯录同步、操作日志
    /// </summary>
    public class systemController : WebController
    {
        /// <summary>
        /// 用户账号
        /// </summary>
        public IActionResult account()
        {
            // Every branch of this action, including the page itself and the role dropdown, needs
            // System_Account; there is no separate right per operation.
            if (!Right("System_Account"))
            {
                return NoRight();
            }
            if (method == "pager")
            {
                // pager: the page number and size come from the post (size defaults to 15 through
                // PageSize), and the optional key is handed to GetPager2 together with wkey.wkey.
                var res = Models.Account.GetPager2(db, PostRequestInt("page"), PageSize(), wkey.wkey, PostRequest("key", ""));
                // Maps organ id to name for the department column. Loading first and grouping in
                // memory lets a duplicated id keep its first name instead of making ToDictionary
                // throw, and a null id is stored under "".
                var organs = db.Organ.Where(a => a.wkey == wkey.wkey).ToList().GroupBy(a => a.id ?? "").ToDictionary(a => a.Key, a => a.First().name);
                // Role code to role name, built the same way, with the first name winning on a
                // duplicated code.
                var roles = db.Roles.Where(a => a.wkey == wkey.wkey).ToList().GroupBy(a => a.code).ToDictionary(a => a.Key, a => a.First().name);
                // index keeps counting across pages: with skip 15, the first row on the page is
                // 16. department is a comma list of organ ids, each shown by name, or by its raw
                // id when no organ has it. An unknown role code is shown as the code itself.
                var rows = res.rows.Select((a, i) => new
                {
                    index = res.skip + i + 1,
                    sid = a.sid,
                    account = a.account,
                    name = a.name,
                    position = a.position,
                    jobnumber = a.jobnumber,
                    dinguserid = a.dinguserid,
                    department = string.Join(",", a.department.SplitBy().Select(o => organs.ContainsKey(o) ? organs[o] : o)),
                    role = a.role != null && roles.ContainsKey(a.role) ? roles[a.role] : a.role,
                    state = a.state.ToString(),
                    create = a.create.FormatUnix("yyyy-MM-dd HH:mm"),
                }).ToList();
                // A message coming from the pager takes precedence. Otherwise an empty page gets
                // the no-data text and a non-empty one gets "".
                return Json(new { rows = rows, page = res.page, size = res.size, total = res.total, message = res.message ?? (rows.Count == 0 ? "暂无数据" : "") });
            }
            else if (method == "get")
            {
                // get: when the account is not found, only message is returned, with no success
                // flag.
                var res = Models.Account.Get(wkey.wkey, PostRequest("sid", ""), db);
                if (!res.success)
                {
                    return Json(new { message = res.message });
                }
                var a = res.data;
                // Builds organ id to parent id, so that each stored department id can be passed
                // with this map to Models.Organ.GetRoot for the edit form.
                var parents = db.Organ.Where(o => o.wkey == wkey.wkey).ToList().GroupBy(o => o.id ?? "").ToDictionary(o => o.Key, o => o.First().parent);
                return Json(new
                {
                    success = true,
                    message = "success",
                    sid = a.sid,
                    name = a.name ?? "",
                    account = a.account ?? "",
                    position = a.position ?? "",
                    department = a.department.SplitBy().Select(o => Models.Organ.GetRoot(parents, o)).ToList(),
                    jobnumber = a.jobnumber ?? "",
                    avatar = a.avatar ?? "",
                    role = a.role ?? "",
                    state = a.state > 0,
                });
            }
            else if (method == "set")
            {
                // set: an empty sid creates a new account and a non-empty one edits that account.
                // Both account and name are required after trimming.
                var sid = PostRequest("sid", "");
                var account = PostRequest("account", "").Trim();
                var name = PostRequest("name", "").Trim();
                if (string.IsNullOrEmpty(account) || string.IsNullOrEmpty(name))
                {
                    return Json(new { message = "请填写账号和姓名" });
                }
                Models.Account info;
                if (string.IsNullOrEmpty(sid))
                {
                    // Models.Account.Add receives the account, the posted role and the name, and
                    // returns a sid. The entity is then read back from db.Account.Local, the
                    // context's tracked entities, rather than by a database query.
                    sid = Models.Account.Add(wkey.wkey, account, PostRequest("role", ""), name, db);
                    info = db.Account.Local.FirstOrDefault(a => a.sid == sid);
                }
                else
                {
                    info = db.Account.Where(a => a.wkey == wkey.wkey && a.sid == sid).FirstOrDefault();
                    if (info == null)
                    {
                        return Json(new { message = "账号无效，请刷新后重试" });
                    }
                    // On edit, the account value must not belong to any other account under the
                    // same wkey; the account being edited is excluded by its sid.
                    if (db.Account.Any(a => a.wkey == wkey.wkey && a.sid != sid && a.account == account))
                    {
                        return Json(new { message = "账号【" + account + "】已存在，请更换" });
                    }
                }
                // Only the create path can arrive here with null, when no tracked entity carries
                // the returned sid. That case is reported with the duplicate-account message.
                if (info == null)
                {
                    return Json(new { message = "账号【" + account + "】已存在，请更换" });
                }
                info.account = account;
                info.name = name;
                info.position = PostRequest("position", "");
                // The posted department ids are passed through SplitBy and joined again with plain
                // commas before storing.
                info.department = string.Join(",", PostRequest("department", "").SplitBy());
                info.jobnumber = PostRequest("jobnumber", "");
                info.avatar = PostRequest("avatar", "");
                info.role = PostRequest("role", "");
                // Any state value other than "1" or "true" disables the account (state 0).
                info.state = IsOn(PostRequest("state", "")) ? 1 : 0;
                db.SaveChanges();
                // The log entry is attributed to the signed-in _sid and names the changed
                // account's sid. It is written only after SaveChanges returned, so a failed save
                // is not logged.
                Models.Logs.Add(wkey.wkey, _sid, "account", "set", info.sid, "保存账号【" + account + "】", ClientIP);
                return Json(new { success = true, message = "操作成功，账号信息已保存" });
            }
            else if (method == "del")
            {
                var sid = PostRequest("sid", "");
                var info = db.Account.Where(a => a.wkey == wkey.wkey && a.sid == sid).FirstOrDefault();
                if (info == null)
                {
                    return Json(new { message = "要删除的账号无效，请重新选择" });
                }
                // Neither the signed-in account nor the account named by the SuperSid setting can
                // be deleted. Existence is checked first, so an unknown sid gets its own message.
                if (sid == _sid || sid == Models.Setting.Get(wkey.wkey, "SuperSid", db))
                {
                    return Json(new { message = "系统管理员及当前登录账号不可删除" });
                }
                // The account, its explicit permission rows and its organ-role rows are removed
                // together and committed by one SaveChanges.
                db.Remove(info);
                db.Permission.RemoveRange(db.Permission.Where(a => a.wkey == wkey.wkey && a.sid == sid));
                db.OrganRole.RemoveRange(db.OrganRole.Where(a => a.wkey == wkey.wkey && a.sid == sid));
                db.SaveChanges();
                // info.account is still readable after Remove, because the entity object stays in
                // memory.
                Models.Logs.Add(wkey.wkey, _sid, "account", "del", sid, "删除账号【" + info.account + "】", ClientIP);
                return Json(new { success = true, message = "操作成功，所选账号已删除" });
            }
            else if (method == "roles")
            {
                // roles: options for base account roles (type 0), oldest first.
                return Json(RoleOptions(0));
            }
            return View();
        }

        /// <summary>
        /// 组织机构
        /// </summary>
        public IActionResult organs()
        {
            // Normally needs System_Organs. The filters call alone is also served to holders of
            // System_Account, so the account page can load its organ picker.
            if (!Right("System_Organs") && !(method == "filters" && Right("System_Account")))
            {
                return NoRight();
            }
            if (method == "pager")
            {
                var key = PostRequest("key", "");
                // AsNoTracking matters here: the parent fields are rewritten below for display
                // only, and those edits must not become tracked changes.
                var rows = db.Organ.AsNoTracking().Where(a => a.wkey == wkey.wkey).OrderByDescending(a => a.sort).ThenBy(a => a.id).ToList();
                // Null parents become "" so that GetChildren(rows, "") finds the top level.
                rows.ForEach(a => a.parent = a.parent ?? "");
                if (!string.IsNullOrEmpty(key))
                {
                    // With a search key the list is flattened. Every match gets parent "" and
                    // becomes a top-level row, so a match whose ancestors do not match is still
                    // shown.
                    rows = rows.Where(a => a.name.Contains(key) || (a.fullname ?? "").Contains(key)).ToList();
                    rows.ForEach(a => a.parent = "");
                }
                var tree = Models.Organ.GetChildren(rows, "");
                return Json(new { rows = tree, message = tree.Count == 0 ? "暂无组织机构，请先添加" : "" });
            }
            else if (method == "get")
            {
                var id = PostRequest("id", "");
                var info = db.Organ.Where(a => a.wkey == wkey.wkey && a.id == id).FirstOrDefault();
                if (info == null)
                {
                    return Json(new { message = "组织机构无效，请刷新后重试" });
                }
                // An empty or null parent name is displayed as "无".
                var parentName = Models.Organ.GetName(wkey.wkey, info.parent, db);
                return Json(new
                {
                    success = true,
                    message = "success",
                    id = info.id,
                    name = info.name,
                    fullname = info.fullname ?? "",
                    type = info.type ?? "",
                    sort = info.sort,
                    parent = info.parent ?? "",
                    parentName = string.IsNullOrEmpty(parentName) ? "无" : parentName,
                    state = info.state > 0,
                });
            }
            else if (method == "set")
            {
                // set: an empty id creates a child under the posted parent. An existing organ
                // keeps its id and parent, so editing never moves it in the tree.
                var id = PostRequest("id", "");
                var name = PostRequest("name", "").Trim();
                if (string.IsNullOrEmpty(name))
                {
                    return Json(new { message = "请填写组织机构名称" });
                }
                Models.Organ info;
                if (string.IsNullOrEmpty(id))
                {
                    var parent = PostRequest("parent", "");
                    // An empty parent creates a top-level organ; a non-empty one must already
                    // exist under the same wkey.
                    if (!string.IsNullOrEmpty(parent) && !db.Organ.Any(a => a.wkey == wkey.wkey && a.id == parent))
                    {
                        return Json(new { message = "上级组织机构无效" });
                    }
                    // The new id is the parent id plus the next sequence number. NewOrganId
                    // returns null once that number no longer fits its width.
                    id = NewOrganId(parent);
                    if (id == null)
                    {
                        return Json(new { message = "下级组织机构数量已达上限" });
                    }
                    // key is a separately generated identifier, while id carries the hierarchical
                    // code that children store as their parent.
                    info = new Models.Organ { key = db.NewId(), wkey = wkey.wkey, id = id, parent = parent, create = now };
                    db.Add(info);
                }
                else
                {
                    info = db.Organ.Where(a => a.wkey == wkey.wkey && a.id == id).FirstOrDefault();
                    if (info == null)
                    {
                        return Json(new { message = "组织机构无效，请刷新后重试" });
                    }
                }
                info.name = name;
                info.fullname = PostRequest("fullname", "");
                info.type = PostRequest("type", "");
                // Lists order organs by sort descending, so a larger sort value comes first among
                // siblings.
                info.sort = PostRequestInt("sort");
                info.state = IsOn(PostRequest("state", "")) ? 1 : 0;
                db.SaveChanges();
                // Refreshes the cached name of this organ for 3600 seconds, so code reading that
                // cache entry sees the new name.
                Cache.Set("organ-name-" + wkey.wkey + info.id, name, 3600);
                return Json(new { success = true, message = "操作成功，组织机构已保存", data = info.id });
            }
            else if (method == "del")
            {
                var id = PostRequest("id", "");
                var info = db.Organ.Where(a => a.wkey == wkey.wkey && a.id == id).FirstOrDefault();
                if (info == null)
                {
                    return Json(new { message = "要删除的组织机构无效，请重新选择" });
                }
                // An organ that still has children cannot be deleted; the children must be removed
                // first.
                if (db.Organ.Any(a => a.wkey == wkey.wkey && a.parent == id))
                {
                    return Json(new { message = "请先删除下级组织机构" });
                }
                // The SQL Contains is only a coarse prefilter; the exact test splits each
                // department list in memory. For id "0101", an account with department "010101"
                // passes the prefilter but is rejected by the exact match.
                if (db.Account.Where(a => a.wkey == wkey.wkey && a.department.Contains(id)).AsEnumerable().Any(a => a.department.SplitBy().Contains(id)))
                {
                    return Json(new { message = "该组织机构下还有用户账号，不能删除" });
                }
                db.Remove(info);
                // Organ-role assignments pointing at the removed organ go with it in the same
                // save.
                db.OrganRole.RemoveRange(db.OrganRole.Where(a => a.wkey == wkey.wkey && a.organ == id));
                db.SaveChanges();
                return Json(new { success = true, message = "操作成功，所选组织机构已删除" });
            }
            else if (method == "filters")
            {
                // filters: only enabled organs (state > 0), in the same order as the tree,
                // returned as nested value/label options.
                var rows = db.Organ.Where(a => a.wkey == wkey.wkey && a.state > 0).OrderByDescending(a => a.sort).ThenBy(a => a.id).ToList();
                return Json(OrganOptions(rows, ""));
            }
            // The labels of the OrganType dictionary serve as both label and value of the type
            // dropdown.
            var types = Models.Enum.GetList(wkey.wkey, "OrganType", db).Select(a => new { label = a.label, value = a.label });
            ViewBag.OrganType = JsonConvert.SerializeObject(types, new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeHtml });
            return View();
        }

        /// <summary>
        /// 角色管理
        /// </summary>
        public IActionResult role()
        {
            // Role management is gated by System_Account, the same right as accounts.
            if (!Right("System_Account"))
            {
                return NoRight();
            }
            if (method == "list")
            {
                var key = PostRequest("key", "");
                // The page is clamped to at least 1, and size comes from PageSize.
                var res = new Pager<object> { page = Math.Max(1, PostRequestInt("page")), size = PageSize() };
                var query = db.Roles.Where(a => a.wkey == wkey.wkey);
                if (!string.IsNullOrEmpty(key))
                {
                    // The search key matches either the role name or its code.
                    query = query.Where(a => a.name.Contains(key) || a.code.Contains(key));
                }
                res.total = query.Count();
                // Sorted by type, then by creation time; only the current page is loaded.
                foreach (var item in query.OrderBy(a => a.type).ThenBy(a => a.create).Skip(res.skip).Take(res.size).ToList())
                {
                    // The usage count adds the accounts holding the code as base role to the
                    // organ-role assignments using it. This costs two count queries per listed
                    // role.
                    var count = db.Account.Count(a => a.wkey == wkey.wkey && a.role == item.code) + db.OrganRole.Count(a => a.wkey == wkey.wkey && a.role == item.code);
                    res.rows.Add(new { code = item.code, name = item.name, type = item.type, count = count });
                }
                res.message = res.total == 0 ? "暂无角色" : "";
                return Json(res);
            }
            else if (method == "get")
            {
                var code = PostRequest("code", "");
                var info = db.Roles.Where(a => a.wkey == wkey.wkey && a.code == code).FirstOrDefault();
                if (info == null)
                {
                    return Json(new { message = "角色无效，请刷新后重试" });
                }
                // text describes the role kind: type 1 for roles held inside organs, and any other
                // type for base account roles.
                return Json(new { success = true, message = "success", code = info.code, name = info.name, type = info.type, text = info.type == 1 ? "用户在各组织机构中的角色及权限" : "用户账号的基础角色及权限" });
            }
            else if (method == "set")
            {
                // editcode selects the role to edit, and an empty one creates a new role with
                // code. The code of an existing role is never changed here.
                var editcode = PostRequest("editcode", "");
                var code = PostRequest("code", "").Trim();
                var name = PostRequest("name", "").Trim();
                // Any posted type other than 1 is stored as 0.
                var type = PostRequestInt("type") == 1 ? 1 : 0;
                if (string.IsNullOrEmpty(name) || (string.IsNullOrEmpty(editcode) && string.IsNullOrEmpty(code)))
                {
                    return Json(new { message = "请填写角色名称和编码" });
                }
                if (string.IsNullOrEmpty(editcode))
                {
                    if (db.Roles.Any(a => a.wkey == wkey.wkey && a.code == code))
                    {
                        return Json(new { message = "角色编码【" + code + "】已存在，请更换" });
                    }
                    // New roles start with an empty permission string.
                    Models.Roles.Add(wkey.wkey, code, name, type, "", db);
                }
                else
                {
                    var info = db.Roles.Where(a => a.wkey == wkey.wkey && a.code == editcode).FirstOrDefault();
                    if (info == null)
                    {
                        return Json(new { message = "角色无效，请刷新后重试" });
                    }
                    info.name = name;
                    info.type = type;
                }
                db.SaveChanges();
                return Json(new { success = true, message = "操作成功，角色已保存" });
            }
            else if (method == "del")
            {
                var code = PostRequest("code", "");
                var info = db.Roles.Where(a => a.wkey == wkey.wkey && a.code == code).FirstOrDefault();
                if (info == null)
                {
                    return Json(new { message = "要删除的角色无效，请重新选择" });
                }
                // Deletion is refused while any account or organ-role row still uses the code.
                if (db.Account.Any(a => a.wkey == wkey.wkey && a.role == code) || db.OrganRole.Any(a => a.wkey == wkey.wkey && a.role == code))
                {
                    return Json(new { message = "该角色已授权给用户，不能删除" });
                }
                db.Remove(info);
                db.SaveChanges();
                return Json(new { success = true, message = "操作成功，所选角色已删除" });
            }
            else if (method == "authority")
            {
                // authority: lists permission points for the role's kind, each flagged inlist when
                // its code is in the role's permission string.
                var info = db.Roles.Where(a => a.wkey == wkey.wkey && a.code == PostRequest("code", "")).FirstOrDefault();
                if (info == null)
                {
                    return Json(new { rows = new object[0], message = "角色无效，请刷新后重试" });
                }
                var codes = info.permission.SplitBy();
                // Organ roles (type 1) always list type-2 points; other roles list the posted
                // type, optionally filtered by app.
                var rows = Authorities(info.type == 1 ? 2 : PostRequestInt("type"), PostRequest("app", ""), "")
                    .Select(a => new { app = a.app, code = a.code, name = a.name, description = a.description, inlist = codes.Contains(a.code) }).ToList();
                return Json(new { rows = rows, message = rows.Count == 0 ? "暂无权限点" : "" });
            }
            else if (method == "setauthority")
            {
                var code = PostRequest("authority", "");
                var info = db.Roles.Where(a => a.wkey == wkey.wkey && a.code == PostRequest("code", "")).FirstOrDefault();
                if (info == null || string.IsNullOrEmpty(code))
                {
                    return Json(new { message = "角色或权限点无效，请刷新后重试" });
                }
                // Toggles one code. List.Remove returns true when the code was present, so the
                // same call both revokes it and reports which way the toggle went.
                var codes = info.permission.SplitBy().ToList();
                var inlist = codes.Remove(code);
                if (!inlist)
                {
                    codes.Add(code);
                }
                // Stored with a comma on each side: codes A and B become ",A,B,". An empty list is
                // stored as "".
                info.permission = codes.Count == 0 ? "" : "," + string.Join(",", codes) + ",";
                db.SaveChanges();
                return Json(new { success = true, message = inlist ? "操作成功，已取消授权" : "操作成功，已授权" });
            }
            // ViewBag.LabelOrgan gets the configured label for organs, with a default text, and
            // MoreOrgans tells the view whether any organ-type role exists.
            ViewBag.LabelOrgan = Models.Label.GetName(wkey.wkey, "organ", "机构", db);
            ViewBag.MoreOrgans = MoreOrgans();
            return View();
        }

        /// <summary>
        /// 权限点管理
        /// </summary>
        public IActionResult authority()
        {
            // Permission points are also managed under System_Account.
            if (!Right("System_Account"))
            {
                return NoRight();
            }
            if (method == "list")
            {
                var res = new Pager<object> { page = Math.Max(1, PostRequestInt("page")), size = PageSize() };
                // Filtering by type, app and key happens in Authorities; paging is then done in
                // memory on the full list.
                var list = Authorities(PostRequestInt("type"), PostRequest("app", ""), PostRequest("key", ""));
                var apps = AppNames();
                res.total = list.Count;
                foreach (var a in list.Skip(res.skip).Take(res.size))
                {
                    // appname falls back to the app code when no app has that code; "system"
                    // always resolves through AppNames.
                    res.rows.Add(new { app = a.app, appname = apps.ContainsKey(a.app) ? apps[a.app] : a.app, code = a.code, name = a.name, description = a.description });
                }
                res.message = res.total == 0 ? "暂无权限点" : "";
                return Json(res);
            }
            else if (method == "get")
            {
                // FindAuthority treats an empty app as "system", so system points can be fetched
                // without naming the app.
                var info = FindAuthority(PostRequest("app", ""), PostRequest("code", ""));
                if (info == null)
                {
                    return Json(new { message = "权限点无效，请刷新后重试" });
                }
                return Json(new { success = true, message = "success", name = info.name, code = info.code, type = info.type, description = info.description ?? "", text = "" });
            }
            else if (method == "set")
            {
                // editcode picks the point to edit, and an empty one creates a new point with
                // code. An existing point keeps its app and code; only name, description and type
                // change.
                var editcode = PostRequest("editcode", "");
                var app = PostRequest("app", "");
                var code = PostRequest("code", "").Trim();
                var name = PostRequest("name", "").Trim();
                if (string.IsNullOrEmpty(name) || (string.IsNullOrEmpty(editcode) && string.IsNullOrEmpty(code)))
                {
                    return Json(new { message = "请填写权限名称和编码" });
                }
                // An empty app means the built-in "system" app, matching the default inside
                // FindAuthority.
                if (string.IsNullOrEmpty(app))
                {
                    app = "system";
                }
                if (string.IsNullOrEmpty(editcode))
                {
                    // Codes are unique per app, so the same code may exist under two different
                    // apps.
                    if (FindAuthority(app, code) != null)
                    {
                        return Json(new { message = "权限编码【" + code + "】已存在，请更换" });
                    }
                    // Models.Authority.Add also takes the posted description and type.
                    Models.Authority.Add(wkey.wkey, app, code, name, PostRequest("description", ""), db, PostRequestInt("type"));
                }
                else
                {
                    var info = FindAuthority(app, editcode);
                    if (info == null)
                    {
                        return Json(new { message = "权限点无效，请刷新后重试" });
                    }
                    info.name = name;
                    info.description = PostRequest("description", "");
                    info.type = PostRequestInt("type");
                }
                db.SaveChanges();
                return Json(new { success = true, message = "操作成功，权限点已保存" });
            }
            else if (method == "del")
            {
                var info = FindAuthority(PostRequest("app", ""), PostRequest("code", ""));
                if (info == null)
                {
                    return Json(new { message = "要删除的权限点无效，请重新选择" });
                }
                db.Remove(info);
                db.SaveChanges();
                return Json(new { success = true, message = "操作成功，所选权限点已删除" });
            }
            ViewBag.MoreOrgans = MoreOrgans();
            return View();
        }

        /// <summary>
        /// 用户权限明细：/system/permission/{type0|type1|type2|organ}
        /// </summary>
        public IActionResult permission()
        {
            if (!Right("System_Account"))
            {
                return NoRight();
            }
            // sid is the account being inspected, not the signed-in user. organ is the organ scope
            // used for type-2 points.
            var sid = PostRequest("sid", "");
            var organ = PostRequest("organ", "");
            // Every JSON operation except roles needs an existing account under this wkey. This
            // check is why the organs branch below can safely use First().
            if (!string.IsNullOrEmpty(method) && method != "roles" && !db.Account.Any(a => a.wkey == wkey.wkey && a.sid == sid))
            {
                return Json(new { message = "用户账号无效，请重新选择" });
            }
            // For authority, change and remove, types 0 and 1 are account-wide points, so organ is
            // cleared and rows are stored with organ "". Type 2 keeps the posted organ.
            if ((method == "authority" || method == "change" || method == "remove") && PostRequestInt("type") < 2)
            {
                organ = "";
            }
            if (method == "roles")
            {
                return Json(RoleOptions(1));
            }
            else if (method == "authority")
            {
                var type = PostRequestInt("type");
                // Organ-level points cannot be listed without an organ.
                if (type == 2 && string.IsNullOrEmpty(organ))
                {
                    return Json(new { rows = new object[0], message = "请先选择组织机构" });
                }
                var rows = new List<object>();
                // exist holds the codes that have an explicit permission row for this account and
                // scope. In the result, empty marks points without such a row.
                var exist = db.Permission.Where(a => a.wkey == wkey.wkey && a.sid == sid && a.organ == organ).Select(a => a.code).ToList();
                var apps = AppNames();
                foreach (var a in Authorities(type, PostRequest("app", ""), PostRequest("key", "")))
                {
                    // inlist is the effective grant, from Permission.ForSystem when organ is empty
                    // and from Permission.ForOrgan otherwise.
                    var inlist = string.IsNullOrEmpty(organ) ? Models.Permission.ForSystem(wkey.wkey, sid, a.code, db) : Models.Permission.ForOrgan(wkey.wkey, sid, organ, a.code, db);
                    rows.Add(new { appname = apps.GetValueOrDefault(a.app, a.app), code = a.code, name = a.name, description = a.description, inlist = inlist, empty = !exist.Contains(a.code) });
                }
                return Json(new { rows = rows, message = rows.Count == 0 ? "暂无权限点" : "" });
            }
            else if (method == "change")
            {
                var code = PostRequest("code", "");
                if (string.IsNullOrEmpty(code))
                {
                    return Json(new { message = "权限点无效" });
                }
                // change: toggles the explicit row for this account, scope and code.
                var info = db.Permission.Where(a => a.wkey == wkey.wkey && a.sid == sid && a.organ == organ && a.code == code).FirstOrDefault();
                if (info == null)
                {
                    // With no row yet, one is created and seeded with the current effective grant,
                    // and the toggle below inverts it. An effective grant becomes a row with state
                    // 0, and a missing grant becomes a row with state 1.
                    var inlist = string.IsNullOrEmpty(organ) ? Models.Permission.ForSystem(wkey.wkey, sid, code, db) : Models.Permission.ForOrgan(wkey.wkey, sid, organ, code, db);
                    info = new Models.Permission { id = db.NewId(), wkey = wkey.wkey, sid = sid, organ = organ, code = code, state = inlist ? 1 : 0 };
                    db.Add(info);
                }
                info.state = info.state > 0 ? 0 : 1;
                db.SaveChanges();
                // The log records the target account, the code and the organ scope, attributed to
                // the signed-in user.
                Models.Logs.Add(wkey.wkey, _sid, "permission", "change", sid, (info.state > 0 ? "授予权限【" : "取消权限【") + code + "】" + organ, ClientIP);
                return Json(new { success = true, message = info.state > 0 ? "操作成功，已授权" : "操作成功，已取消授权" });
            }
            else if (method == "remove")
            {
                var code = PostRequest("code", "");
                // remove: deletes the explicit rows for this code and scope, leaving no explicit
                // override behind.
                db.Permission.RemoveRange(db.Permission.Where(a => a.wkey == wkey.wkey && a.sid == sid && a.organ == organ && a.code == code));
                db.SaveChanges();
                return Json(new { success = true, message = "操作成功，已恢复为角色权限" });
            }
            else if (method == "organs")
            {
                // organs: one row for each organ the account belongs to, either through its
                // department list or through an organ-role assignment.
                var account = db.Account.Where(a => a.wkey == wkey.wkey && a.sid == sid).First();
                var organRoles = db.OrganRole.Where(a => a.wkey == wkey.wkey && a.sid == sid).ToList();
                var rows = new List<object>();
                // Department ids and organ-role organs are merged and de-duplicated, so an organ
                // present in both appears once.
                foreach (var id in account.department.SplitBy().Concat(organRoles.Select(a => a.organ)).Distinct())
                {
                    // If several role rows exist for one organ, the first is shown; setrole below
                    // keeps at most one per organ.
                    var r = organRoles.FirstOrDefault(a => a.organ == id);
                    rows.Add(new
                    {
                        organ = id,
                        name = Utility.OrganPath(wkey.wkey, id),
                        role = r == null ? "" : r.role,
                        rolename = r == null ? "" : Models.Roles.GetName(wkey.wkey, r.role, db),
                        create = r == null ? "" : r.create.FormatUnix("yyyy-MM-dd HH:mm:ss"),
                    });
                }
                return Json(rows);
            }
            else if (method == "setrole")
            {
                var role = PostRequest("role", "");
                if (string.IsNullOrEmpty(organ) || !db.Organ.Any(a => a.wkey == wkey.wkey && a.id == organ))
                {
                    return Json(new { message = "组织机构无效，请重新选择" });
                }
                // setrole replaces any role rows for this account and organ, and an empty role
                // only removes them.
                var list = db.OrganRole.Where(a => a.wkey == wkey.wkey && a.sid == sid && a.organ == organ).ToList();
                db.OrganRole.RemoveRange(list);
                if (!string.IsNullOrEmpty(role))
                {
                    // Only organ-type roles (type 1) are accepted. On this return SaveChanges is
                    // not reached, so the pending removal above is not saved.
                    if (!db.Roles.Any(a => a.wkey == wkey.wkey && a.code == role && a.type == 1))
                    {
                        return Json(new { message = "角色无效，请重新选择" });
                    }
                    // The new row stores now as its creation time, which the organs branch shows.
                    db.Add(new Models.OrganRole { id = db.NewId(), wkey = wkey.wkey, sid = sid, organ = organ, role = role, create = now });
                }
                db.SaveChanges();
                return Json(new { success = true, message = string.IsNullOrEmpty(role) ? "操作成功，角色已移除" : "操作成功，角色已设置" });
            }
            ViewBag.MoreOrgans = MoreOrgans();
            return View();
        }

        /// <summary>
        /// 应用管理
        /// </summary>
        public IActionResult apps()
        {
            // Needs System_Apps; the filters list alone is also served to holders of
            // System_Account.
            if (!Right("System_Apps") && !(method == "filters" && Right("System_Account")))
            {
                return NoRight();
            }
            if (method == "filters")
            {
                // filters: the built-in "system" entry comes first, then this wkey's apps ordered
                // by sort.
                var list = new List<object> { new { text = "系统", value = "system" } };
                list.AddRange(db.App.Where(a => a.wkey == wkey.wkey).OrderBy(a => a.sort).Select(a => new { text = a.name, value = a.app }));
                return Json(list);
            }
            else if (method == "pager")
            {
                // pager: a single page of up to 1000 apps, so the list is effectively unpaged.
                var res = Models.App.GetPager(db, 1, 1000, wkey.wkey, PostRequest("key", ""));
                var rows = res.rows.Select(a => new { app = a.app, name = a.name, host = a.host, https = a.https, sort = a.sort }).ToList();
                return Json(new { rows = rows, message = res.message ?? (rows.Count == 0 ? "暂无应用" : "") });
            }
            else if (method == "newtoken")
            {
                // newtoken only generates a random 32-character string for the form; nothing is
                // stored until set or settoken.
                return Json(new { success = true, message = "success", token = StringUtil.CreateRndStrE(32) });
            }
            else if (method == "set" && string.IsNullOrEmpty(PostRequest("id", "")))
            {
                // set without id creates an app. Code and name are required, the code may not be a
                // reserved system code in any letter case, and it must be unused under this wkey.
                var code = PostRequest("app", "").Trim();
                if (string.IsNullOrEmpty(code) || string.IsNullOrEmpty(PostRequest("name", "").Trim()))
                {
                    return Json(new { message = "请填写应用编码和名称" });
                }
                if (Models.App.SystemApp.Contains(code.ToLower()))
                {
                    return Json(new { message = "应用编码【" + code + "】为系统保留字，请更换" });
                }
                if (db.App.Any(a => a.wkey == wkey.wkey && a.app == code))
                {
                    return Json(new { message = "应用编码【" + code + "】已存在，请更换" });
                }
                // The new entity is added before SaveApp, which fills the posted fields and saves.
                // Its own name check passes because name was verified above.
                var info = new Models.App { id = db.NewId(), wkey = wkey.wkey, app = code };
                db.Add(info);
                return SaveApp(info);
            }
            // The remaining operations need an existing app: set looks it up by id, and all others
            // by app code.
            if (!string.IsNullOrEmpty(method))
            {
                var code = PostRequest("app", "");
                var id = PostRequest("id", "");
                var query = db.App.Where(a => a.wkey == wkey.wkey);
                var info = method == "set" ? query.Where(a => a.id == id).FirstOrDefault() : query.Where(a => a.app == code).FirstOrDefault();
                if (info == null)
                {
                    return Json(new { message = "应用无效，请刷新后重试" });
                }
                if (method == "get")
                {
                    return Json(new { success = true, message = "success", id = info.id, app = info.app, name = info.name, host = info.host ?? "", token = info.token ?? "", https = info.https, sort = info.sort });
                }
                else if (method == "token")
                {
                    return Json(new { success = true, message = "success", token = info.token ?? "" });
                }
                else if (method == "settoken")
                {
                    // settoken stores the posted token trimmed; an empty value is accepted and
                    // clears it.
                    info.token = PostRequest("token", "").Trim();
                    db.SaveChanges();
                    return Json(new { success = true, message = "操作成功，Api Token已更新" });
                }
                else if (method == "https")
                {
                    // Toggles between 1 and 0, with any positive value counting as on.
                    info.https = info.https > 0 ? 0 : 1;
                    db.SaveChanges();
                    return Json(new { success = true, message = info.https > 0 ? "操作成功，已开启HTTPS访问" : "操作成功，已关闭HTTPS访问" });
                }
                else if (method == "state")
                {
                    // The sign of sort stores the enabled state, with negative meaning disabled.
                    // Toggling maps 5 to -5, -5 to 5, and 0 to -1, so an app disabled from sort 0
                    // comes back with sort 1.
                    info.sort = info.sort < 0 ? -info.sort : (info.sort == 0 ? -1 : -info.sort);
                    db.SaveChanges();
                    return Json(new { success = true, message = info.sort < 0 ? "操作成功，应用已停用" : "操作成功，应用已启用" });
                }
                else if (method == "set")
                {
                    // Editing through set never changes the app code.
                    return SaveApp(info);
                }
                else if (method == "del")
                {
                    db.Remove(info);
                    db.SaveChanges();
                    return Json(new { success = true, message = "操作成功，应用已移除" });
                }
            }
            // ViewBag.LabelApp gets the configured label for apps, with a default text.
            ViewBag.LabelApp = Models.Label.GetName(wkey.wkey, "app", "应用", db);
            return View();
        }

        /// <summary>
        /// 应用菜单：/system/appmenu/{app}
        /// </summary>
        public IActionResult appmenu()
        {
            // Menus are edited under System_Apps.
            if (!Right("System_Apps"))
            {
                return NoRight();
            }
            // The app code comes from the route value child, so /system/appmenu/crm works on app
            // "crm".
            var app = (RouteData.Values["child"] ?? "").ToString();
            if (!db.App.Any(a => a.wkey == wkey.wkey && a.app == app))
            {
                return string.IsNullOrEmpty(method) ? ErrorMsg("应用无效，请从应用管理进入") : Json(new { message = "应用无效" });
            }
            // menus is a composed query that is not yet executed; each branch below narrows it
            // further.
            var menus = db.AppMenu.Where(a => a.wkey == wkey.wkey && a.app == app);
            if (method == "list")
            {
                var key = PostRequest("key", "");
                // list: without key the top level is returned (parent null or ""); otherwise the
                // direct children of the menu whose code equals key are returned.
                var list = string.IsNullOrEmpty(key) ? menus.Where(a => a.parent == null || a.parent == "") : menus.Where(a => a.parent == key);
                // Materialized before projecting, because hasChildren runs one extra query per
                // row.
                var rows = list.OrderBy(a => a.sort).ToList().Select(a => new
                {
                    id = a.id,
                    code = a.code,
                    name = a.name,
                    link = a.link ?? "",
                    icon = a.icon ?? "",
                    sort = a.sort,
                    parent = a.parent ?? "",
                    hasChildren = menus.Any(o => o.parent == a.code),
                }).ToList();
                return Json(rows);
            }
            else if (method == "load")
            {
                var code = PostRequest("code", "");
                var info = menus.Where(a => a.code == code).FirstOrDefault();
                if (info == null)
                {
                    return Json(new { message = "菜单无效，请刷新后重试" });
                }
                // The parent is shown by name, or as "无" for a top-level menu or a parent that no
                // longer exists.
                var parent = string.IsNullOrEmpty(info.parent) ? null : menus.Where(a => a.code == info.parent).Select(a => a.name).FirstOrDefault();
                return Json(new { success = true, message = "success", id = info.id, code = info.code, name = info.name, link = info.link ?? "", icon = info.icon ?? "", parent = info.parent ?? "", parentName = parent ?? "无", sort = info.sort });
            }
            else if (method == "save")
            {
                // save: an empty id creates a menu with code and parent, and both are fixed from
                // then on. Editing only changes name, link, icon and sort.
                var id = PostRequest("id", "");
                var code = PostRequest("code", "").Trim();
                var name = PostRequest("name", "").Trim();
                if (string.IsNullOrEmpty(name) || (string.IsNullOrEmpty(id) && string.IsNullOrEmpty(code)))
                {
                    return Json(new { message = "请填写菜单编码和名称" });
                }
                Models.AppMenu info;
                if (string.IsNullOrEmpty(id))
                {
                    // Menu codes are unique within one app.
                    if (menus.Any(a => a.code == code))
                    {
                        return Json(new { message = "菜单编码【" + code + "】已存在，请更换" });
                    }
                    var parent = PostRequest("parent", "");
                    if (!string.IsNullOrEmpty(parent) && !menus.Any(a => a.code == parent))
                    {
                        return Json(new { message = "上级菜单无效" });
                    }
                    // 顶级菜单的 parent 为 null（门户菜单按 null 取顶级）
                    info = new Models.AppMenu { id = db.NewId(), wkey = wkey.wkey, app = app, code = code, parent = string.IsNullOrEmpty(parent) ? null : parent };
                    db.Add(info);
                }
                else
                {
                    info = menus.Where(a => a.id == id).FirstOrDefault();
                    if (info == null)
                    {
                        return Json(new { message = "菜单无效，请刷新后重试" });
                    }
                }
                info.name = name;
                info.link = PostRequest("link", "");
                info.icon = PostRequest("icon", "");
                info.sort = PostRequestInt("sort");
                db.SaveChanges();
                return Json(new { success = true, message = "操作成功，菜单已保存" });
            }
            else if (method == "del")
            {
                var code = PostRequest("code", "");
                var info = menus.Where(a => a.code == code).FirstOrDefault();
                if (info == null)
                {
                    return Json(new { message = "要删除的菜单无效，请重新选择" });
                }
                // A menu that still has children cannot be deleted.
                if (menus.Any(a => a.parent == code))
                {
                    return Json(new { message = "请先删除子菜单" });
                }
                db.Remove(info);
                db.SaveChanges();
                return Json(new { success = true, message = "操作成功，所选菜单已删除" });
            }
            return View();
        }

        /// <summary>
        /// 基础数据字典
        /// </summary>
        public IActionResult enums()
        {
            if (!Right("System_Enums"))
            {
                return NoRight();
            }
            // tree: returns one level of the dictionary per call, starting from the roots.
            if (method == "tree")
            {
                var app = PostRequest("app", "");
                var parent = PostRequest("parent", "");
                if (string.IsNullOrEmpty(app) && string.IsNullOrEmpty(parent))
                {
                    // 根节点：系统字段（_empty）及各应用
                    var roots = new List<object> { new { id = "", app = "", key = "_empty", label = "系统字段", description = "系统基础数据" } };
                    var apps = AppNames();
                    // Each app with at least one entry becomes a root node; entries with app ""
                    // sit under the system root.
                    foreach (var code in db.Enum.Where(a => a.wkey == wkey.wkey && a.app != "").Select(a => a.app).Distinct().ToList())
                    {
                        roots.Add(new { id = "", app = code, key = code, label = apps.GetValueOrDefault(code, code), description = "" });
                    }
                    return Json(roots);
                }
                // Root keys ("_empty" or the app code itself) turn into parent "", so the first
                // level consists of entries stored with an empty parent.
                parent = EnumParent(app, parent);
                var rows = db.Enum.Where(a => a.wkey == wkey.wkey && a.app == app && a.parent == parent).OrderBy(a => a.sort).ToList();
                return Json(rows.Select(a => new { id = a.id, app = a.app, key = a.key, label = a.label, description = a.description ?? "", sort = a.sort, state = a.state }));
            }
            else if (method == "get")
            {
                var id = PostRequest("id", "");
                var info = db.Enum.Where(a => a.wkey == wkey.wkey && a.id == id).FirstOrDefault();
                if (info == null)
                {
                    return Json(new { message = "数据无效，请刷新后重试" });
                }
                var parent = info.parent ?? "";
                // Keys are stored with the parent key as a prefix, and the form gets only the
                // short part: parent "color" with stored key "color-red" gives "red".
                var key = parent.Length > 0 && info.key.StartsWith(parent + "-") ? info.key.Substring(parent.Length + 1) : info.key;
                return Json(new { success = true, message = "success", id = info.id, app = info.app, key = key, label = info.label, description = info.description ?? "", parent = parent, sort = info.sort, state = info.state > 0 ? "1" : "0" });
            }
            else if (method == "set")
            {
                var id = PostRequest("id", "");
                var app = PostRequest("app", "");
                // parent is applied only to new entries; an edited entry keeps its own app and
                // parent.
                var parent = EnumParent(app, PostRequest("parent", ""));
                var key = PostRequest("key", "").Trim();
                var label = PostRequest("label", "").Trim();
                if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(label))
                {
                    return Json(new { message = "请填写Label名称和Key值" });
                }
                Models.Enum info;
                if (string.IsNullOrEmpty(id))
                {
                    // A new entry stores app as posted, so system entries carry app "".
                    info = new Models.Enum { id = db.NewId(), wkey = wkey.wkey, app = app, parent = parent };
                    db.Add(info);
                }
                else
                {
                    info = db.Enum.Where(a => a.wkey == wkey.wkey && a.id == id).FirstOrDefault();
                    if (info == null)
                    {
                        return Json(new { message = "数据无效，请刷新后重试" });
                    }
                }
                // The full key is rebuilt from the entry's own parent: parent "color" with key
                // "red" gives "color-red", while a top-level key stays as typed.
                var fullkey = string.IsNullOrEmpty(info.parent) ? key : info.parent + "-" + key;
                // Full keys must be unique within an app, ignoring the entry itself.
                if (db.Enum.Any(a => a.wkey == wkey.wkey && a.app == info.app && a.key == fullkey && a.id != info.id))
                {
                    return Json(new { message = "Key值【" + fullkey + "】已存在，请更换" });
                }
                info.key = fullkey;
                info.label = label;
                info.description = PostRequest("description", "");
                info.sort = PostRequestInt("sort");
                info.state = IsOn(PostRequest("state", "")) ? 1 : 0;
                db.SaveChanges();
                return Json(new { success = true, message = "操作成功，数据已保存", data = info.id });
            }
            else if (method == "del")
            {
                var id = PostRequest("id", "");
                var info = db.Enum.Where(a => a.wkey == wkey.wkey && a.id == id).FirstOrDefault();
                if (info == null)
                {
                    return Json(new { message = "要删除的数据无效，请重新选择" });
                }
                // Children refer to their parent by full key, so an entry that has children cannot
                // be deleted.
                if (db.Enum.Any(a => a.wkey == wkey.wkey && a.app == info.app && a.parent == info.key))
                {
                    return Json(new { message = "请先删除子字段" });
                }
                db.Remove(info);
                db.SaveChanges();
                return Json(new { success = true, message = "操作成功，所选数据已删除" });
            }
            return View();
        }

        /// <summary>
        /// 标签名称
        /// </summary>
        public IActionResult labels()
        {
            // Labels are managed under System_Apps.
            if (!Right("System_Apps"))
            {
                return NoRight();
            }
            if (method == "pager")
            {
                var key = PostRequest("key", "");
                // This list takes its page size from rows, falling back to size through PageSize.
                var size = PostRequestInt("rows");
                var res = new Pager<object> { page = Math.Max(1, PostRequestInt("page")), size = size > 0 ? size : PageSize() };
                // The whole label list is loaded, then filtered and paged in memory.
                var list = Models.Label.GetList(wkey.wkey, "", db).Where(a => string.IsNullOrEmpty(key) || a.key.Contains(key) || a.label.Contains(key)).ToList();
                res.total = list.Count;
                res.rows.AddRange(list.Skip(res.skip).Take(res.size).Select(a => new { key = a.key, label = a.label }));
                res.message = res.total == 0 ? "暂无标签" : "";
                return Json(res);
            }
            else if (method == "update")
            {
                var key = PostRequest("key", "");
                var label = PostRequest("label", "").Trim();
                // Only labels that already exist can be renamed, and the new text must not be
                // empty.
                if (string.IsNullOrEmpty(label) || !db.Label.Any(a => a.wkey == wkey.wkey && a.key == key))
                {
                    return Json(new { message = "标签或名称无效" });
                }
                Models.Label.Add(wkey.wkey, key, label, db);
                db.SaveChanges();
                // The cached label for this wkey and key is set to the new text for 86400 seconds,
                // so cached reads pick it up.
                Cache.Set(wkey.wkey + "-label-" + key, label, 86400);
                return Json(new { success = true, message = "操作成功，标签名称已保存" });
            }
            return View();
        }

        /// <summary>
        /// 系统设置
        /// </summary>
        public IActionResult setting()
        {
            // Every branch here needs System_Setting.
            if (!Right("System_Setting"))
            {
                return NoRight();
            }
            if (method == "load")
            {
                // load groups the values into the main config, other values, DingTalk credentials
                // and one entry per WxWork key.
                return Json(new
                {
                    cfg = new { system_name = Get("SystemName"), system_organ = Get("OrganName"), mobile_platform = Get("MobilePlatform") },
                    other = new { token = Get("Token"), miiticp = Get("MiitICP") },
                    dingtalk = new { ding_corpid = Get("DingCorpId"), ding_appkey = Get("DingAppKey"), ding_secret = Get("DingAppSecret") },
                    wxwork = WxWorkKeys.Select(a => new { key = a.Key, text = a.Value, value = Get(a.Key), required = true, message = "" }),
                });
            }
            else if (method == "set")
            {
                var key = PostRequest("key", "");
                // set writes a single value directly and accepts only the WxWork keys and
                // MobilePlatform; the other keys go through the save branches.
                if (!WxWorkKeys.ContainsKey(key) && key != "MobilePlatform")
                {
                    return Json(new { message = "参数无效" });
                }
                return Json(Models.Setting.Set(wkey.wkey, key, PostRequest("value", "").Trim(), ""));
            }
            else if (method == "save")
            {
                var name = PostRequest("system_name", "").Trim();
                var organ = PostRequest("system_organ", "").Trim();
                if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(organ))
                {
                    return Json(new { message = "请填写系统名称和组织名称" });
                }
                // save: the system and organ names are required, while MobilePlatform may be
                // empty.
                return SaveSettings(new Dictionary<string, string> { { "SystemName", name }, { "OrganName", organ }, { "MobilePlatform", PostRequest("mobile_platform", "") } });
            }
            else if (method == "other_save")
            {
                var token = PostRequest("token", "").Trim();
                if (string.IsNullOrEmpty(token))
                {
                    return Json(new { message = "请填写Api Token" });
                }
                // other_save: the API token is required, and the ICP text may be empty.
                return SaveSettings(new Dictionary<string, string> { { "Token", token }, { "MiitICP", PostRequest("miiticp", "").Trim() } });
            }
            else if (method == "dingtalk_check" || method == "dingtalk_save")
            {
                var corpid = PostRequest("ding_corpid", "").Trim();
                var appKey = PostRequest("ding_appkey", "").Trim();
                var appSecret = PostRequest("ding_secret", "").Trim();
                if (string.IsNullOrEmpty(corpid) || string.IsNullOrEmpty(appKey) || string.IsNullOrEmpty(appSecret))
                {
                    return Json(new { message = "请填写企业CorpId、应用AppKey和应用Secret" });
                }
                if (method == "dingtalk_save")
                {
                    // Before new credentials are saved, the cached DingTalk access token for this
                    // wkey is overwritten with "" for one second, so a token obtained with the old
                    // credentials is dropped.
                    Cache.Set(wkey.wkey + "_ding_access_token", "", 1);
                    return SaveSettings(new Dictionary<string, string> { { "DingCorpId", corpid }, { "DingAppKey", appKey }, { "DingAppSecret", appSecret } });
                }
                // dingtalk_check tests the posted key and secret without saving them, using the
                // stored DingApiServer. A non-empty token means the credentials work.
                var client = new ClientContact(appKey, appSecret, Get("DingApiServer"));
                if (!string.IsNullOrEmpty(client.GetToken()))
                {
                    return Json(new { success = true, message = "配置正确，Token获取成功" });
                }
                // Status 40089 gets a specific message about the AppKey or AppSecret; any other
                // failure shows the client's status text.
                return Json(new { message = client.StatusCode() == 40089 ? "您填写的AppKey或AppSecret无效，请检查输入是否正确" : "钉钉应用配置无效，错误提示：" + client.StatusInfo() });
            }
            ViewBag.SystemName = Get("SystemName");
            // The server's outbound IP is looked up through the DingWebroxy setting and passed to
            // the view.
            ViewBag.ServerIP = Utility.GetOutIP(Get("DingWebroxy"));
            return View();
        }

        /// <summary>
        /// 系统参数
        /// </summary>
        public IActionResult settings()
        {
            if (!Right("System_Setting"))
            {
                return NoRight();
            }
            // pager returns every matching setting ordered by key, without paging.
            if (method == "pager")
            {
                var key = PostRequest("key", "");
                var query = db.Setting.Where(a => a.wkey == wkey.wkey);
                if (!string.IsNullOrEmpty(key))
                {
                    query = query.Where(a => a.key.Contains(key) || a.description.Contains(key));
                }
                return Json(query.OrderBy(a => a.key).Select(a => new { key = a.key, description = a.description, value = a.value }).ToList());
            }
            else if (method == "update")
            {
                var key = PostRequest("key", "");
                // update only changes keys that already exist; new keys cannot be created here.
                if (string.IsNullOrEmpty(key) || !db.Setting.Any(a => a.wkey == wkey.wkey && a.key == key))
                {
                    return Json(new { message = "参数无效" });
                }
                return Json(Models.Setting.Set(wkey.wkey, key, PostRequest("value", ""), ""));
            }
            ViewBag.Wid = wkey.wkey;
            return View();
        }

        /// <summary>
        /// 钉钉通讯录同步：部门按名称、用户按手机号与本地比对
        /// </summary>
        public IActionResult sync_dingtalk()
        {
            // Address-book sync is gated by System_Account.
            if (!Right("System_Account"))
            {
                return NoRight();
            }
            // The page itself is rendered before any DingTalk client is built.
            if (string.IsNullOrEmpty(method))
            {
                return View();
            }
            // All sync calls use the stored DingAppKey, DingAppSecret and DingApiServer.
            var client = new ClientContact(Get("DingAppKey"), Get("DingAppSecret"), Get("DingApiServer"));
            if (method == "tree")
            {
                var depts = client.GetDepartments();
                var organs = db.Organ.Where(a => a.wkey == wkey.wkey).OrderByDescending(a => a.sort).ThenBy(a => a.id).ToList();
                // If the departments cannot be fetched, the tree is still built from local organs
                // alone, and the failure is returned in message.
                var dings = depts.success ? depts.data : new List<Department>();
                // The DingTalk top department is the one with parentid 0. Without it, the root has
                // ding "NONE" and no DingTalk children.
                var top = dings.FirstOrDefault(a => a.parentid == 0);
                // The root node pairs the top department with the local top level (organ ""), and
                // "TOP" marks it as having no parent on either side.
                var root = new
                {
                    value = "root",
                    label = Get("OrganName"),
                    ding = top == null ? "NONE" : top.id.ToString(),
                    organ = "",
                    work = "",
                    parentDing = "TOP",
                    parentOrgan = "TOP",
                    children = SyncChildren(dings, organs, top == null ? (long?)null : top.id, ""),
                };
                return Json(new { tree = new[] { root }, message = depts.success ? "" : "钉钉通讯录获取失败：" + depts.message });
            }
            else if (method == "user")
            {
                var key = PostRequest("key", "");
                // match accepts everything when key is empty; otherwise it needs a name or mobile
                // containing key.
                Func<string, string, bool> match = (name, mobile) => string.IsNullOrEmpty(key) || (name ?? "").Contains(key) || (mobile ?? "").Contains(key);
                var users = new List<UserDetail>();
                // ding is a comma list of DingTalk department ids; "NONE" and non-numeric values
                // are skipped.
                foreach (var id in PostRequest("ding", "").SplitBy().Where(a => a != "NONE"))
                {
                    long dept;
                    var res = long.TryParse(id, out dept) ? client.GetDepartmentUsers(dept) : null;
                    if (res != null && res.success)
                    {
                        // A user found in several departments is added only once, by userid.
                        users.AddRange(res.data.Where(a => match(a.name, a.mobile) && !users.Any(u => u.userid == a.userid)).ToList());
                    }
                }
                // Split(',') keeps empty items: a posted organ "" yields [""], which selects
                // accounts without a department below.
                var organs = PostRequest("organ", "").Split(',').Where(a => a != "NONE").ToArray();
                // The local candidates are accounts with state >= 0 that belong to any selected
                // organ, loaded first and then filtered in memory.
                var accounts = db.Account.Where(a => a.wkey == wkey.wkey && a.state >= 0).ToList()
                    .Where(a => a.department.SplitBy().Any(o => organs.Contains(o)) || (organs.Contains("") && string.IsNullOrEmpty(a.department))).ToList();
                var rows = new List<object>();
                foreach (var u in users)
                {
                    // A DingTalk user matches a local account by dinguserid, or by a mobile equal
                    // to the account's account or telphone; the first match is used.
                    var local = db.Account.Where(a => a.wkey == wkey.wkey && (a.dinguserid == u.userid || a.account == u.mobile || a.telphone == u.mobile)).FirstOrDefault();
                    rows.Add(new { id = local == null ? "" : local.sid, userid = u.userid, name = u.name, mobile = u.mobile, ding = true, organ = local != null });
                    // The matched account leaves the candidate list, so it is not listed a second
                    // time as local-only.
                    accounts.RemoveAll(a => local != null && a.sid == local.sid);
                }
                foreach (var a in accounts)
                {
                    // Local-only rows use account as the mobile when it is a mobile number, and
                    // telphone otherwise.
                    var mobile = StringUtil.IsMobile(a.account) ? a.account : a.telphone ?? "";
                    if (!match(a.name, mobile))
                    {
                        continue;
                    }
                    // ding is true when the local account is already linked to a DingTalk user.
                    rows.Add(new { id = a.sid, userid = a.dinguserid ?? "", name = a.name, mobile = mobile, ding = !string.IsNullOrEmpty(a.dinguserid), organ = true });
                }
                return Json(rows);
            }
            else if (method == "addlocal")
            {
                var userid = PostRequest("id", "");
                var mobile = PostRequest("mobile", "").Trim();
                var name = PostRequest("name", "").Trim();
                if (string.IsNullOrEmpty(mobile) || string.IsNullOrEmpty(name))
                {
                    return Json(new { message = "用户姓名或手机号无效" });
                }
                // addlocal: an account whose account equals the mobile is reused and only linked.
                // Otherwise a new account is created with the mobile as account and no role.
                var info = db.Account.Where(a => a.wkey == wkey.wkey && a.account == mobile).FirstOrDefault();
                if (info == null)
                {
                    var sid = Models.Account.Add(wkey.wkey, mobile, "", name, db);
                    info = db.Account.Local.First(a => a.sid == sid);
                    // Departments are set only on accounts created here, from the posted list
                    // without "NONE".
                    info.department = string.Join(",", PostRequest("department", "").SplitBy().Where(a => a != "NONE"));
                }
                info.dinguserid = userid;
                db.SaveChanges();
                return Json(new { success = true, message = "操作成功，内部账号已添加" });
            }
            else if (method == "addmobile")
            {
                // addmobile: only numeric department ids are sent to DingTalk; "NONE" and other
                // values are dropped.
                var depts = new List<long>();
                foreach (var id in PostRequest("department", "").SplitBy().Where(a => a != "NONE"))
                {
                    long dept;
                    if (long.TryParse(id, out dept))
                    {
                        depts.Add(dept);
                    }
                }
                // CreateUser gets the trimmed name and mobile and the parsed departments; on
                // failure nothing is changed locally.
                var res = client.CreateUser(new UserDetail { name = PostRequest("name", "").Trim(), mobile = PostRequest("mobile", "").Trim(), department = depts });
                if (!res.success)
                {
                    return Json(new { message = "钉钉账号添加失败：" + res.message });
                }
                var sid = PostRequest("id", "");
                // When a local sid is given, the new DingTalk user id from res.data is stored on
                // that account.
                var info = string.IsNullOrEmpty(sid) ? null : db.Account.Where(a => a.wkey == wkey.wkey && a.sid == sid).FirstOrDefault();
                if (info != null)
                {
                    info.dinguserid = res.data;
                    db.SaveChanges();
                }
                return Json(new { success = true, message = "操作成功，钉钉账号已添加" });
            }
            else if (method == "setdept")
            {
                long parent;
                // A non-numeric parent, such as the tree's "NONE", fails to parse and is reported
                // as a parent not yet added to DingTalk.
                if (!long.TryParse(PostRequest("parent", ""), out parent))
                {
                    return Json(new { message = "上级部门尚未添加到钉钉，请先添加" });
                }
                var res = client.CreateDepartment(PostRequest("name", "").Trim(), parent);
                return Json(new { success = res.success, message = res.success ? "操作成功，钉钉部门已添加" : "钉钉部门添加失败：" + res.message });
            }
            // Any other method value is rejected.
            return Json(new { message = "无效的操作" });
        }

        /// <summary>
        /// 操作日志（sid=my 为本人的日志）
        /// </summary>
        public IActionResult logs()
        {
            // sid=my is read through GetRequest. Viewing one's own logs needs no right, while
            // viewing all logs needs System_AccountLog.
            var my = GetRequest("sid", "") == "my";
            if (!my && !Right("System_AccountLog"))
            {
                return NoRight();
            }
            if (method == "pager")
            {
                var key = PostRequest("key", "");
                var res = new Pager<object> { page = Math.Max(1, PostRequestInt("page")), size = PageSize() };
                var query = db.Logs.Where(a => a.wkey == wkey.wkey);
                if (my)
                {
                    // With my set, only entries of the signed-in user are listed.
                    query = query.Where(a => a.sid == _sid);
                }
                if (!string.IsNullOrEmpty(key))
                {
                    query = query.Where(a => a.comments.Contains(key) || a.clientip.Contains(key));
                }
                res.total = query.Count();
                // Newest first; only the current page is loaded.
                var list = query.OrderByDescending(a => a.create).Skip(res.skip).Take(res.size).ToList();
                var sids = list.Select(a => a.sid).Distinct().ToList();
                // The names for all sids on the page come from a single query.
                var names = db.Account.Where(a => a.wkey == wkey.wkey && sids.Contains(a.sid)).Select(a => new { a.sid, a.name }).ToList();
                foreach (var a in list)
                {
                    // An entry whose account no longer exists shows the raw sid.
                    res.rows.Add(new { name = names.Where(o => o.sid == a.sid).Select(o => o.name).FirstOrDefault() ?? a.sid, model = a.model, method = a.method, comments = a.comments, clientip = a.clientip, create = a.create.FormatUnix("yyyy-MM-dd HH:mm:ss") });
                }
                res.message = res.total == 0 ? "暂无日志" : "";
                return Json(res);
            }
            return View();
        }

        /// <summary>
        /// 辅助功能：pinyin（名称转编码）
        /// </summary>
        public IActionResult helper()
        {
            // pinyin returns the initials of the posted string; this action checks no permission
            // code.
            if (method == "pinyin")
            {
                return Json(Welnonex.Text.Pinyin.Initials(PostRequest("str", "")));
            }
            return Json(new { message = "无效的操作" });
        }

        #region 辅助方法

        /// <summary>
        /// Maps each WxWork setting key to its form text. Setting load lists these keys, and
        /// setting set accepts only them plus MobilePlatform.
        /// </summary>
        private static readonly Dictionary<string, string> WxWorkKeys = new Dictionary<string, string>
        {
            { "WxWorkCorpId", "企业CorpId" }, { "WxWorkAgentId", "应用AgentId" }, { "WxWorkAgentSecret", "应用Secret" }
        };

        private string Get(string key)
        {
            // Reads one setting for this wkey through Models.Setting.Get.
            return Models.Setting.Get(wkey.wkey, key, db);
        }

        private int PageSize()
        {
            // size comes from the post and defaults to 15 when it is absent or not positive.
            var size = PostRequestInt("size");
            return size > 0 ? size : 15;
        }

        /// <summary>
        /// 开关值：页面提交 true/false 或 1/0
        /// </summary>
        private static bool IsOn(string value)
        {
            // "1", or "true" in any letter case, counts as on; every other value is off.
            return value == "1" || value.ToLower() == "true";
        }

        /// <summary>
        /// 是否启用组织机构角色（存在机构类角色）
        /// </summary>
        private bool MoreOrgans()
        {
            // True when this wkey has at least one organ-type role (type 1).
            return db.Roles.Any(a => a.wkey == wkey.wkey && a.type == 1);
        }

        private List<object> RoleOptions(int type)
        {
            // Options for one role type, oldest first, boxed as objects for JSON.
            return db.Roles.Where(a => a.wkey == wkey.wkey && a.type == type).OrderBy(a => a.create).Select(a => new { label = a.name, value = a.code }).ToList<object>();
        }

        private Dictionary<string, string> AppNames()
        {
            // Maps app code to name, with the first app winning on a duplicated code. "system" is
            // assigned last, so it always maps to the built-in name.
            var apps = db.App.Where(a => a.wkey == wkey.wkey).ToList().GroupBy(a => a.app).ToDictionary(a => a.Key, a => a.First().name);
            apps["system"] = "系统";
            return apps;
        }

        private Models.Authority FindAuthority(string app, string code)
        {
            // An empty app means "system", so system points are found without naming the app.
            return db.Authority.Where(a => a.wkey == wkey.wkey && a.app == (string.IsNullOrEmpty(app) ? "system" : app) && a.code == code).FirstOrDefault();
        }

        private List<Models.Authority> Authorities(int type, string app, string key)
        {
            // type must match exactly; app and key are optional filters, and key matches either
            // the name or the code.
            var query = db.Authority.Where(a => a.wkey == wkey.wkey && a.type == type);
            if (!string.IsNullOrEmpty(app))
            {
                query = query.Where(a => a.app == app);
            }
            if (!string.IsNullOrEmpty(key))
            {
                query = query.Where(a => a.name.Contains(key) || a.code.Contains(key));
            }
            return query.OrderBy(a => a.app).ThenBy(a => a.code).ToList();
        }

        /// <summary>
        /// 新的下级机构编号：上级编号 + 序号，总长度见 Utility.OrganChildLength
        /// </summary>
        private string NewOrganId(string parent)
        {
            // Worked example: if Utility.OrganChildLength gives 4 for parent "01", the suffix
            // width is 2. Existing children "0101" and "0103" give last 3, so the new id is
            // "0104". After "0199", the next suffix "100" is too wide and null is returned.
            var length = Utility.OrganChildLength(parent);
            var width = length - parent.Length;
            // StartsWith combined with the exact length keeps only direct children. A suffix that
            // is not a number counts as 0, and having no children gives 0, so the first child gets
            // 1, padded to the width.
            var last = db.Organ.Where(a => a.wkey == wkey.wkey && a.id.StartsWith(parent) && a.id.Length == length).Select(a => a.id).ToList()
                .Select(a => int.TryParse(a.Substring(parent.Length), out int n) ? n : 0).DefaultIfEmpty(0).Max();
            var next = (last + 1).ToString().PadLeft(width, '0');
            return next.Length > width ? null : parent + next;
        }

        /// <summary>
        /// Builds nested value/label options from a flat list; a node without children carries no
        /// children property.
        /// </summary>
        private static List<object> OrganOptions(List<Models.Organ> rows, string parent)
        {
            var list = new List<object>();
            foreach (var organ in rows.Where(a => (a.parent ?? "") == parent))
            {
                var children = OrganOptions(rows, organ.id);
                list.Add(children.Count > 0 ? new { value = organ.id, label = organ.name, children = children } : (object)new { value = organ.id, label = organ.name });
            }
            return list;
        }

        /// <summary>
        /// 同步树：钉钉部门与本地机构按名称合并
        /// </summary>
        private static List<object> SyncChildren(List<Department> dings, List<Models.Organ> organs, long? ding, string organ)
        {
            var list = new List<object>();
            // Takes the direct DingTalk children of ding, excluding the department itself. A null
            // ding means there is no DingTalk side, so there are none.
            var dchildren = ding == null ? new List<Department>() : dings.Where(a => a.parentid == ding && a.id != ding).ToList();
            // A null organ means there is no local counterpart, while "" means the local top
            // level.
            var ochildren = organ == null ? new List<Models.Organ>() : organs.Where(a => (a.parent ?? "") == organ).ToList();
            // Nodes are merged by name: each distinct name from either side becomes one node
            // pairing the first DingTalk item and the first local item with that name. DingTalk
            // "Sales" id 5 and local "Sales" id "0102" give a single node with value "d5", ding
            // "5" and organ "0102".
            foreach (var name in dchildren.Select(a => a.name).Concat(ochildren.Select(a => a.name)).Distinct())
            {
                var d = dchildren.FirstOrDefault(a => a.name == name);
                var o = ochildren.FirstOrDefault(a => a.name == name);
                // value prefers the DingTalk id (prefix "d") and falls back to the local id
                // (prefix "o"). "NONE" marks a missing side, and the recursion continues down
                // whichever side exists.
                list.Add(new
                {
                    value = d != null ? "d" + d.id : "o" + o.id,
                    label = name,
                    ding = d == null ? "NONE" : d.id.ToString(),
                    organ = o == null ? "NONE" : o.id,
                    work = "",
                    parentDing = ding == null ? "NONE" : ding.ToString(),
                    parentOrgan = organ ?? "NONE",
                    children = SyncChildren(dings, organs, d == null ? (long?)null : d.id, o == null ? null : o.id),
                });
            }
            return list;
        }

        /// <summary>
        /// Fills name, host, token, https and sort from the post and saves; it serves both new and
        /// existing apps.
        /// </summary>
        private IActionResult SaveApp(Models.App info)
        {
            var name = PostRequest("name", "").Trim();
            if (string.IsNullOrEmpty(name))
            {
                return Json(new { message = "请填写应用名称" });
            }
            info.name = name;
            info.host = PostRequest("host", "").Trim();
            info.token = PostRequest("token", "").Trim();
            // https is on for a positive number, or for "true" or "1".
            info.https = PostRequestInt("https") > 0 || IsOn(PostRequest("https", "")) ? 1 : 0;
            info.sort = PostRequestInt("sort");
            db.SaveChanges();
            return Json(new { success = true, message = "操作成功，应用信息已保存" });
        }

        private IActionResult SaveSettings(Dictionary<string, string> values)
        {
            foreach (var item in values)
            {
                // Each value is written through Models.Setting.Set with db, and all of them are
                // committed together by the single SaveChanges below.
                Models.Setting.Set(wkey.wkey, item.Key, item.Value, "", db);
            }
            db.SaveChanges();
            return Json(new { success = true, message = "操作成功，配置已保存" });
        }

        /// <summary>
        /// 数据字典的上级：_empty 与应用根节点表示顶级
        /// </summary>
        private static string EnumParent(string app, string parent)
        {
            // Example: app "crm" with parent "crm" gives "", parent "_empty" gives "", and parent
            // "color" stays "color".
            return parent == "_empty" || (!string.IsNullOrEmpty(app) && parent == app) ? "" : parent;
        }

        #endregion
    }
}
