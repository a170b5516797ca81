/*
 * Stores organisation units and builds lookups and trees over them. Rows are keyed by key, while
 * id and parent link units together. GetList picks active units whose id starts with a prefix, and
 * GetTree and GetChildren nest rows by matching parent to id. GetRoot walks a parent map to the
 * top, and GetName resolves an id to its name through an hour-long cache.
 */
using System;
using ICSharpCode.SharpZipLib.Zip;
using System.Collections.Generic;
using System.Linq;
using Welnonex;
using Welnonex.Caching;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    /// <summary>
    /// 组织机构
    /// </summary>
    [Table("prirovia_organ")]
    public class Organ
    {
        /// <summary>
        /// KEY
        /// </summary>
        [Key]
        [Required]
        [StringLength(50)]
        public string key { get; set; }
        /// <summary>
        /// 系统标识符
        /// </summary>
        [Required]
        [StringLength(15)]
        public string wkey { get; set; }
        /// <summary>
        /// id is separate from the primary key: GetList matches it by prefix, and GetTree,
        /// GetChildren and GetName look units up by it; parent holds another unit's id.
        /// </summary>
        [StringLength(50)]
        public string id { get; set; }
        /// <summary>
        /// 组织机构名称
        /// </summary>
        [Required]
        [StringLength(30)]
        public string name { get; set; }
        /// <summary>
        /// 全称
        /// </summary>
        [StringLength(100)]
        public string fullname { get; set; }
        /// <summary>
        /// 类别：公司、部门、组
        /// </summary>
        [StringLength(50)]
        public string type { get; set; }
        /// <summary>
        /// 父节点
        /// </summary>
        [StringLength(50)]
        public string parent { get; set; }
        /// <summary>
        /// 排序
        /// </summary>
        public int sort { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public int state { get; set; }
        public long create { get; set; }

        #region 自动产生关键词接口

        public static string GetName(string wkey, string id, MyContext db = null)
        {
            // Returns "" for an empty wkey or id and for an id without a name. Only found names
            // are cached, so a missing id queries the database on every call. The cache key joins
            // wkey and id with no separator.
            if (!string.IsNullOrEmpty(wkey) && !string.IsNullOrEmpty(id))
            {
                string value = Cache.Get("organ-name-" + wkey + id);
                if (string.IsNullOrEmpty(value))
                {
                    using var own = db == null ? new MyContext() : null;
                    if (db == null)
                    {
                        db = own;
                    }
                    value = db.Organ.Where(a => a.wkey == wkey && a.id == id).Select(a => a.name).FirstOrDefault();
                    if (!string.IsNullOrEmpty(value))
                    {
                        Cache.Set("organ-name-" + wkey + id, value, 3600);
                        return value;
                    }
                }
                else
                {
                    return value;
                }
            }
            return "";
        }

        #endregion

        #region 自动产生列表接口

        public static List<Organ> GetList(string wkey, string organ, MyContext db = null)
        {
            using var own = db == null ? new MyContext() : null;
            if (db == null)
            {
                db = own;
            }
            // Prefix match on id, so organ "01" selects both "01" and "0105". Only rows with state
            // 1 are returned.
            var trows = db.Organ.Where(o => o.wkey == wkey && o.id.StartsWith(organ) && o.state == 1).OrderByDescending(o => o.id).ToList();
            foreach (var t in trows)
            {
                // A sort of 0 means unset. It is raised to int.MaxValue so such rows come after
                // every set value, then restored to 0 before returning. For example, sorts 3, 0, 1
                // come out as 1, 3, 0.
                if (t.sort == 0)
                {
                    t.sort = int.MaxValue;
                }
            }
            // List.Sort is not stable, so rows with equal sort do not necessarily keep the
            // descending id order from the query.
            trows.Sort(delegate(Organ small, Organ big)
            {
                return small.sort - big.sort;
            });
            foreach (var t in trows)
            {
                if (t.sort == int.MaxValue)
                {
                    t.sort = 0;
                }
            }
            return trows;
        }

        /// <summary>
        /// 寻找Organ组织机构的根
        /// </summary>
        /// <param name="cache">Dictionary<string, string>缓存表 KEY=节点Id，Value=上级Id</param>
        /// <param name="id">节点Id</param>
        /// <returns>var</returns>
        public static List<string> GetRoot(Dictionary<string, string> cache, string id)
        {
            // Builds the path root first by inserting each parent at the front: with cache {c:b,
            // b:a} and id c, the result is [a, b, c]. The walk stops at an id missing from the
            // cache or with an empty parent. The starting id is always included, even when it is
            // empty.
            var rt = new List<string>() { id };
            while (!string.IsNullOrEmpty(id))
            {
                if (cache.ContainsKey(id))
                {
                    id = cache[id];
                    if (!string.IsNullOrEmpty(id))
                    {
                        rt.Insert(0, id);
                    }
                }
                else
                {
                    id = "";
                }
            }
            return rt;
        }

        /// <summary>
        /// 获取组织机构树型列表
        /// </summary>
        /// <param name="rows">Organ列表</param>
        /// <param name="parent">父节点</param>
        /// <returns></returns>
        public static List<object> GetTree(List<Organ> rows, string parent)
        {
            // Recurses on each row whose parent equals the given value. A unit with children gets
            // them under c, while a leaf has no c property, and each level scans the whole list.
            List<object> RT = new List<object>();
            foreach (var organ in rows.Where(a => a.parent == parent))
            {
                var list = GetTree(rows, organ.id);
                if (list.Count > 0)
                {
                    RT.Add(new { v = organ.id, l = organ.name, c = list });
                }
                else
                {
                    RT.Add(new { v = organ.id, l = organ.name });
                }
            }
            return RT;
        }

        /// <summary>
        /// 获取下级信息列表
        /// </summary>
        /// <param name="rows">Organ列表</param>
        /// <param name="parent">父节点</param>
        /// <returns></returns>
        public static List<object> GetChildren(List<Organ> rows, string parent)
        {
            // Same recursion as GetTree but with more fields per unit. children is always present
            // and is an empty list for a leaf.
            List<object> RT = new List<object>();
            foreach (var organ in rows.Where(a => a.parent == parent))
            {
                var list = GetChildren(rows, organ.id);
                RT.Add(new { id = organ.id, name = organ.name, type = organ.type, fullname = organ.fullname, sort = organ.sort, state = organ.state, children = list });
            }
            return RT;
        }

        #endregion

    }
}
