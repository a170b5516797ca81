/*
 * Decides whether an account (sid) in a tenant (wkey) holds a permission code, checking in layers:
 * direct Permission rows first, then codes granted through the account's roles in the Roles table,
 * then, for the account named by the tenant's SuperSid setting, the built-in
 * Authority.SystemAuthority list. Most matching is by prefix, so a request for "sys" is met by a
 * held "sys.user". Every method takes an optional MyContext, building and disposing its own when
 * none is passed. ForSystem and ForSystemList ignore organ-scoped rows, while both ForOrgan
 * overloads work only with organ-scoped rows and organ roles.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Welnonex;
using Welnonex.Text;

namespace Models
{
    /// <summary>
    /// 账号权限表
    /// </summary>
    [Table("prirovia_permission")]
    public class Permission
    {
        /// <summary>
        /// 数据Id
        /// </summary>
        [Key]
        [Required]
        [StringLength(50)]
        public string id { get; set; }
        /// <summary>
        /// 租户Id
        /// </summary>
        [Required]
        [StringLength(15)]
        public string wkey { get; set; }
        /// <summary>
        /// 账号Sid
        /// </summary>
        [Required]
        [StringLength(50)]
        public string sid { get; set; }
        /// <summary>
        /// 权限编码
        /// </summary>
        [Required]
        [StringLength(50)]
        public string code { get; set; }
        /// <summary>
        /// 机构编码
        /// </summary>
        [Required]
        [StringLength(50)]
        public string organ { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public int state { get; set; }

        /// <summary>
        /// 判断管理后台菜单权限
        /// </summary>
        /// <param name="wkey"></param>
        /// <param name="sid"></param>
        /// <param name="code"></param>
        /// <param name="existCodes"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static bool ForMenu(string wkey, string sid, string code, string[] existCodes, MyContext db = null)
        {
            // A null or empty tenant or account returns false without querying the database.
            if (Welnonex.StringExtend.IsNotNullAndEmpty(wkey) && Welnonex.StringExtend.IsNotNullAndEmpty(sid))
            {
                // own is non-null only when this method creates the context, so the using disposes
                // only that context and never one supplied by the caller.
                using var own = db == null ? new MyContext() : null;
                if (db == null)
                {
                    db = own;
                }
                // code may hold several comma-separated codes; null is treated as an empty string.
                var codes = (code ?? "").SplitBy(",");
                Permission permission = null;
                // With a single code the first matching row is taken whatever its state, so an
                // explicit row with state 0 ends in a denial without any role fallback.
                if (codes.Length == 1)
                {
                    permission = db.Permission.Where(a => a.wkey == wkey && a.sid == sid && a.code.StartsWith(code)).FirstOrDefault();
                }
                else
                {
                    // The loop stops at the first row with a positive state; if none has one,
                    // permission keeps the last code's result, so the outcome then depends only on
                    // the last code.
                    foreach (var item in codes)
                    {
                        permission = db.Permission.Where(a => a.wkey == wkey && a.sid == sid && a.code.StartsWith(item)).FirstOrDefault();
                        if (permission != null && permission.state > 0)
                        {
                            break;
                        }
                    }
                }
                
                if (permission == null)
                {
                    // existCodes must not be null; when it is empty the codes are loaded here from
                    // the account's own role plus every role it holds in any organ.
                    if (existCodes.Length == 0)
                    {
                        var role = db.Account.Where(a => a.wkey == wkey && a.sid == sid).Select(a => a.role).FirstOrDefault();
                        var roles = db.OrganRole.Where(a => a.wkey == wkey && a.sid == sid).Select(a => a.role).ToList();
                        if(!string.IsNullOrEmpty(role))
                        {
                            roles.Add(role);
                        }
                        if (roles.Count() > 0)
                        {
                            // The matching roles' comma-separated permission strings are joined,
                            // split on commas and deduplicated into one list of held codes.
                            existCodes = db.Roles.Where(a => a.wkey == wkey && roles.Distinct().ToArray().Contains(a.code)).Select(a => a.permission).ToArray().Join().SplitBy(",").Distinct().ToArray();
                        }
                    }
                    if (existCodes.Length > 0)
                    {
                        foreach (var item in codes)
                        {
                            // Prefix test: requested "sys" is granted by a held "sys.user".
                            if (existCodes.Where(a => a.StartsWith(item)).Count() > 0)
                            {
                                return true;
                            }
                        }
                    }
                    // Last resort: the SuperSid account is granted any requested code that
                    // prefixes a built-in system authority.
                    var superSid = Setting.Get(wkey, "SuperSid", "", db);
                    if (sid == superSid)
                    {
                        foreach (var item in code.SplitBy(","))
                        {
                            if (Authority.SystemAuthority.Where(o => o.StartsWith(item)).Count() > 0)
                            {
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    // A matched row decides alone: a positive state grants, zero or below denies.
                    return permission.state > 0;
                }
            }
            return false;
        }
        /// <summary>
        /// 判断系统权限
        /// </summary>
        /// <param name="wkey"></param>
        /// <param name="sid"></param>
        /// <param name="code"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static bool ForSystem(string wkey, string sid, string code, MyContext db = null)
        {
            // Unlike ForMenu, empty tenant or account values are not rejected up front.
            using var own = db == null ? new MyContext() : null;
            if (db == null)
            {
                db = own;
            }
            var codes = (code ?? "").SplitBy(",");
            Permission permission = null;
            if (codes.Length == 1)
            {
                // Only rows with an empty organ count as system permissions. The single-code query
                // does not filter on state, so a state-0 row here denies.
                permission = db.Permission.Where(a => a.wkey == wkey && a.sid == sid && a.code.StartsWith(code) && string.IsNullOrEmpty(a.organ)).FirstOrDefault();
            }
            else
            {
                foreach (var item in codes)
                {
                    // The multi-code query already requires a positive state, so any row found
                    // here grants.
                    permission = db.Permission.Where(a => a.wkey == wkey && a.sid == sid && a.state > 0 && a.code.StartsWith(item) && string.IsNullOrEmpty(a.organ)).FirstOrDefault();
                    if (permission != null)
                    {
                        break;
                    }
                }
            }
            // Role fallback uses only the account's own role, joined to that tenant's Roles rows,
            // not its organ roles.
            if (permission == null)
            {
                //账号角色
                var exist = db.Account.Where(t => t.sid == sid && t.wkey == wkey).Join(db.Roles, t => t.role, r => r.code, (t, r) => new { t, r })
                                      .Where(h => h.r.wkey == wkey).Select(h => h.r.permission).ToArray();
                foreach (var item in exist)
                {
                    foreach (var code1 in codes)
                    {
                        if (item.SplitBy(",").Where(o => o.StartsWith(code1)).Any())
                        {
                            return true;
                        }
                    }
                }
                //系统管理员
                var superSid = Setting.Get(wkey, "SuperSid", "", db);
                // Unlike the prefix tests, the SuperSid grant needs a requested code that exactly
                // equals a system authority.
                if (sid == superSid && Authority.SystemAuthority.Where(o => codes.Contains(o)).Any())
                {
                    return true;
                }
            }
            else
            {
                return permission.state > 0;
            }
            return false;
        }
        /// <summary>
        /// 系统权限列表
        /// </summary>
        /// <param name="wkey"></param>
        /// <param name="sid"></param>
        /// <param name="code"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static Dictionary<string, bool> ForSystemList(string wkey, string sid, string code, MyContext db = null)
        {
            using var own = db == null ? new MyContext() : null;
            if (db == null)
            {
                db = own;
            }
            // Only granted codes are stored, each as true; a code that is not granted is absent
            // rather than false.
            var dic = new Dictionary<string, bool>();
            var codes = (code ?? "").SplitBy(",");
            foreach (var item in codes)
            {
                if (db.Permission.Where(a => a.wkey == wkey && a.sid == sid && a.state > 0 && a.code.StartsWith(item) && string.IsNullOrEmpty(a.organ)).Any())
                {
                    // TryAdd makes duplicate codes in the request harmless.
                    dic.TryAdd(item, true);
                }
            }
            // Role and SuperSid lookups run only while some requested code is still missing; with
            // "a,a" both granted, Count is 1 against Length 2, so the lookups still run but add
            // nothing.
            if (codes.Length > dic.Count)
            {
                //账户角色
                var exist = db.Account.Where(t => t.sid == sid && t.wkey == wkey).Join(db.Roles, t => t.role, r => r.code, (t, r) => new { t, r })
                                      .Where(h => h.r.wkey == wkey).Select(h => h.r.permission).ToArray();
                foreach (var item in exist)
                {
                    foreach (var code1 in codes)
                    {
                        if (item.SplitBy(",").Where(o => o.StartsWith(code1)).Any())
                        {
                            dic.TryAdd(code1, true);
                        }
                    }
                }
                //系统管理员
                var superSid = Setting.Get(wkey, "SuperSid", "", db);
                if (sid == superSid)
                {
                    // The SuperSid account gets only codes that exactly match a system authority.
                    foreach (var o in Authority.SystemAuthority.Where(o => codes.Contains(o)))
                    {
                        dic.TryAdd(o, true);
                    }
                }
            }
            return dic;
        }
        /// <summary>
        /// 判断机构权限
        /// </summary>
        /// <param name="wkey"></param>
        /// <param name="sid"></param>
        /// <param name="organ"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static bool ForOrgan(string wkey, string sid, string organ, MyContext db = null)
        {
            if (Welnonex.StringExtend.IsNotNullAndEmpty(wkey) && Welnonex.StringExtend.IsNotNullAndEmpty(sid))
            {
                using var own = db == null ? new MyContext() : null;
                if (db == null)
                {
                    db = own;
                }
                // Holding any role in this organ is enough, whatever permissions that role
                // carries.
                if(db.OrganRole.Where(a => a.sid == sid && a.wkey == wkey && a.organ == organ).Select(a => a.role).Count() > 0)
                {
                    return true;
                }
                // Otherwise a positive-state direct row for this organ with a non-empty code also
                // grants.
                if (db.Permission.Where(a => a.sid == sid && a.wkey == wkey && a.organ == organ && a.state > 0 && !string.IsNullOrEmpty(a.code)).Count() > 0)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 判断机构管理权限
        /// </summary>
        /// <param name="wkey"></param>
        /// <param name="sid"></param>
        /// <param name="organ"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        public static bool ForOrgan(string wkey, string sid, string organ, string code, MyContext db = null)
        {
            // This overload also requires a non-empty organ.
            if (Welnonex.StringExtend.IsNotNullAndEmpty(wkey) && 
                Welnonex.StringExtend.IsNotNullAndEmpty(sid) &&
                Welnonex.StringExtend.IsNotNullAndEmpty(organ))
            {
                using var own = db == null ? new MyContext() : null;
                if (db == null)
                {
                    db = own;
                }
                // These two literal organ values switch to a check across every organ-scoped row
                // and organ role of the account instead of one organ.
                if (organ == "organs" || organ == "empty")
                {
                    var codes = code.SplitBy();
                    // Here a row counts only when its state is exactly 1, unlike the
                    // positive-state tests elsewhere.
                    var permission = db.Permission.Where(o => o.wkey == wkey && o.sid == sid && o.state == 1 && !string.IsNullOrEmpty(o.organ))
                                       .Select(o => o.code).Distinct().ToList();
                    // Roles from every organ the account belongs to are merged into the same list
                    // of held codes.
                    var exist = db.OrganRole.Where(t => t.sid == sid && t.wkey == wkey).Join(db.Roles, t => t.role, r => r.code, (t, r) => new { t, r })
                                      .Where(h => h.r.wkey == wkey).Select(h => h.r.permission).ToArray();
                    foreach (var x in exist)
                    {
                        permission.AddRange(x.SplitBy(","));
                    }
                    foreach (var item in codes)
                    {
                        if (permission.Where(a => a.StartsWith(item)).Count() > 0)
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    var codes = code.SplitBy(",");
                    // All rows for this organ are loaded, including state-0 ones, because those
                    // act as denials below.
                    var dic = db.Permission.Where(o => o.wkey == wkey && o.sid == sid && o.organ == organ).Select(o => new { code = o.code, state = o.state }).ToList();
                    // The permission strings of the roles held in this organ are joined into one
                    // string and later split on commas.
                    var exist = db.OrganRole.Where(t => t.sid == sid && t.wkey == wkey && t.organ == organ).Join(db.Roles, t => t.role, r => r.code, (t, r) => new { t, r })
                                      .Where(h => h.r.wkey == wkey).Select(h => h.r.permission).ToArray().Join();
                    foreach (var item in codes)
                    {
                        // An exact row with state 0 vetoes that code for both direct rows and
                        // roles. With rows ("a",0) and ("a.b",1), a request for "a" is vetoed,
                        // while "a.b" passes on its own row.
                        if (dic.Where(o =>o.code == item && o.state == 0).Count() <= 0)
                        {
                            if (dic.Where(o => o.code.StartsWith(item) && o.state > 0).Count() > 0)
                            {
                                return true;
                            }
                            // A role held in this organ grants by prefix, just as direct rows do.
                            if (!string.IsNullOrEmpty(exist) && exist.SplitBy(",").Where(a => a.StartsWith(item)).Count() > 0)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
    }
}
