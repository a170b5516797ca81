/*
 * Serves JSON endpoints over the organisation data of the current wkey: a department-and-staff
 * tree for a picker, permission checks, a department list and a department's accounts. contact
 * loads the active organs once, then JoinDeptChildren recurses over that list in memory.
 * JoinUserChildren attaches staff only to departments whose ids were requested. The id "1" stands
 * for the root: organs with an empty parent and accounts with an empty department.
 */
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Models;
using Welnonex;

namespace WebSite.Controllers
{
    public class ajaxController : WebController
    {
        #region

        /// <summary>
        /// 获取联系人总表数据
        /// </summary>
        public IActionResult contact()
        {
            var list = new List<object>();
            // With an empty dept the whole tree is built from the ids in depts. A non-root dept
            // returns only its staff. A dept of "1" falls through both branches, so the list stays
            // empty and success is false.
            var dept = PostRequest("dept", "");
            var depts = PostRequest("depts", "");
            if (string.IsNullOrEmpty(dept))
            {
                var depIdArr = depts.SplitBy();
                // Loaded once so the recursion filters in memory instead of querying each level.
                var allorgans = db.Organ.Where(o => o.wkey == wkey.wkey && o.state > 0).ToList();
                var users = new List<object>();

                // Root-level staff, those with no department, are included only when "1" is among
                // the requested ids.
                if (depIdArr.Contains("1"))
                {
                    users = JoinUserChildren(db, "1");
                }
                list = JoinDeptChildren(db, allorgans, "1", depIdArr);
                // With method "tree", the departments and then the root staff are wrapped under a
                // single root node.
                // Otherwise the root node goes first in a flat list, with the root staff as its
                // children.
                if (method == "tree")
                {
                    list = new List<object>() { new { value = "1", label = Models.Setting.Get(wkey.wkey, "OrganName", "组织架构", db), children = list.Concat(users).ToList() } };
                }
                else
                {
                    list.Insert(0, new { value = "1", label = Models.Setting.Get(wkey.wkey, "OrganName", "组织架构", db), children = users });
                }
            }
            else if (dept != "1")
            {
                list = JoinUserChildren(db, dept);
            }
            // success is true exactly when the list is non-empty, and the message is sent only
            // then. The full-tree branch always adds the root node, so it always succeeds.
            return Json(new { depts = list, success = (list.Count > 0), message = list.Count == 0 ? "钉钉未开通或配置无效，请管理人员检查配置是否正确" : "" });
        }

        /// <summary>
        /// 权限检查
        /// </summary>
        public IActionResult permission()
        {
            var json = new Hashtable();
            // Each resulting code becomes its own key in the reply, so a repeated code, or one
            // spelled "success", makes Hashtable.Add throw.
            var codes = PostRequest("code", "").SplitBy(",", "|");
            var organ = PostRequest("organ", "");
            if (codes.Length == 0)
            {
                json.Add("success", false);
            }
            else if (String.IsNullOrEmpty(organ))
            {
                // With no organ, each code is checked system-wide; otherwise the else branch
                // checks each against that organ.
                for (var i = 0; i < codes.Length; i++)
                {
                    var success = Models.Permission.ForSystem(wkey.wkey, _sid, codes[i], db);
                    json.Add(codes[i], success);
                    if (i == 0)
                    {
                        // The overall success flag mirrors only the first code's result.
                        json.Add("success", success);
                    }
                }
            }
            else
            {
                for (var i = 0; i < codes.Length; i++)
                {
                    var success = Models.Permission.ForOrgan(wkey.wkey, _sid, organ, codes[i], db);
                    json.Add(codes[i], success);
                    if (i == 0)
                    {
                        json.Add("success", success);
                    }
                }
            }
            return base.Json(json);
        }

        /// <summary>
        /// 获取部门，配合钉钉前端选择器
        /// </summary>
        public IActionResult departments()
        {
            var departments = new List<object>();
            // ToList moves the sorting into memory, and each later OrderBy is the primary key
            // while the stable sort keeps earlier orders as tie-breakers. Departments named 其他
            // therefore come last, 其它 just before them, and the rest go by id length, shorter
            // first.
            var deps = db.Organ.Where(o => o.wkey == wkey.wkey && o.state > 0).ToList().OrderBy(a => a.id.Length).OrderBy(a => a.name == "其它").OrderBy(a => a.name == "其他");
            foreach (var dep in deps)
            {
                departments.Add(new { id = dep.id, name = dep.name });
            }
            return Json(departments);
        }

        /// <summary>
        /// 获取部门的用户列表，配合钉钉前端选择器
        /// </summary>
        public IActionResult departmentusers()
        {
            var users = new List<object>();
            string depId = PostRequest("dept", "");
            var query = db.Account.Where(o => o.wkey == wkey.wkey && o.state > 0);
            //按部门查询 没有子部门参数
            if (string.IsNullOrEmpty(depId) || depId == "1")
            {
                // Empty or root id selects accounts with no department at all.
                query = query.Where(o => string.IsNullOrEmpty(o.department));
            }
            else
            {
                // department holds comma-separated ids; the whole id is matched.
                query = query.Where(o => ("," + o.department + ",").Contains("," + depId + ","));
            }
            var accounts = query.ToList();
            if (accounts!=null&&accounts.Count>0)
            {
                foreach (var acc in accounts)
                {
                    users.Add(new { sid = acc.sid, name = acc.name });
                }
            }
            return Json(users);
        }
        #endregion

        #region
        /// <summary>
        /// 拼接子部门与人员 Vue
        /// </summary>
        private List<object> JoinUserChildren(MyContext db ,string depId) {
            var users = new List<object>();
            var query = db.Account.Where(o => o.wkey == wkey.wkey && o.state > 0);
            //按部门查询 没有子部门参数
            if (string.IsNullOrEmpty(depId) || depId == "1")
            {
                query = query.Where(o=> string.IsNullOrEmpty(o.department));
            }
            else
            {
                query = query.Where(o => ("," + o.department + ",").Contains("," + depId + ","));
            }
            // Same department filter as departmentusers, but shaped as picker nodes.
            var accounts = query.ToList();
            if (accounts.Count > 0)
            {
                foreach (var acc in accounts)
                {
                    // Staff values carry the sid_ prefix, which keeps them distinct from
                    // department ids in the same tree. leaf marks them as end nodes.
                    users.Add(new { value = "sid_" + acc.sid, label = acc.name, leaf = "leaf" });
                }
            }
            return users;
        }
        /// <summary>
        /// 拼接子部门与人员 Vue
        /// </summary>
        private List<object> JoinDeptChildren(MyContext db, List<Models.Organ> list , string parent,string[] ids)
        {
            var rows = new List<object>();
            if (list != null)
            {
                foreach (var organ in string.IsNullOrEmpty(parent) || parent == "1" ? list.Where(o => string.IsNullOrEmpty(o.parent)) : list.Where(o => o.parent == parent))
                {
                    // Subdepartments are built for every organ, so the tree shape does not depend
                    // on ids; only the staff attachment does.
                    var children = JoinDeptChildren(db, list, organ.id, ids);
                    if (ids.Contains(organ.id)) {
                        children = children.Concat(JoinUserChildren(db, organ.id)).ToList();
                        rows.Add(new { value = organ.id, label = organ.name, children = children });
                    }
                    else
                    {
                        rows.Add(new { value = organ.id, label = organ.name, children = children });
                    }
                }
            }
            return rows;
        }
        #endregion
    }
}
