/*
 * Maps one entry of the prirovia_enum table: a labelled key under a wkey, optionally tied to an
 * app, with a parent key, sort order, enabled state and system flag. Add inserts or refreshes the
 * app-independent entry for a key. GetName resolves a key to its label, falling back to other app
 * scopes when needed, and GetList returns the enabled children of a parent in sort order. The
 * static methods take an optional MyContext; when none is given, one is created and disposed
 * through a using declaration.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Linq.Expressions;
using Welnonex;
using Welnonex.Log;
using Welnonex.Data;

namespace Models
{
    /// <summary>
	/// EMI系统枚举信息表
	/// </summary>
    [Table("prirovia_enum")]
    public class Enum
    {
        [Key]
        [Required, StringLength(50)]
        public string id {get;set;}

        [Required, StringLength(15)]
        public string wkey {get;set;}

        [Required, StringLength(50)]
        public string app {get;set;}

        [Required, StringLength(50)]
        public string key {get;set;}

        [Required, StringLength(50)]
        public string label {get;set;}

        [StringLength(50)]
        public string parent {get;set;}

        [StringLength(300)]
        public string description {get;set;}

        public int sort {get;set;}

        /// <summary>
		/// 状态（0：禁用，1：启用）
		/// </summary>
		public int state {get;set;}

        /// <summary>
		/// 是否系统追加项（0：否，1：是）
		/// </summary>
		public int system {get;set;}

        /// <summary>
		/// 添加
		/// </summary>
		/// <param name="wkey"></param>
		/// <param name="key"></param>
		/// <param name="label"></param>
		/// <param name="db"></param>
		/// <returns></returns>
		internal static string Add(string wkey, string key, string label, MyContext db = null)
        {
            return Add(wkey, key, label, "", db);
        }

        internal static string Add(string wkey, string key, string label, string description, MyContext db = null)
        {
            bool isNew = false;
            if (db == null)
            {
                isNew = true;
                db = new MyContext();
            }
            using var own = isNew ? db : null;
            // Only rows with a null or empty app count as a match, so Add never touches
            // app-specific entries for the same key.
            var info = db.Enum.Where(a => a.wkey == wkey && a.key == key && string.IsNullOrEmpty(a.app)).FirstOrDefault();
            if (info == null)
            {
                // New entries are enabled, flagged system = 1 and given an empty app.
                info = new Enum()
                {
                    id = db.NewId(),
                    wkey = wkey,
                    app = "",
                    state = 1,
                    system = 1,
                };
                info.key = key;
                info.label = label;
                info.description = description;
                // The parent is the key up to its last hyphen: key a-b-c gives parent a-b, and a
                // key without a hyphen gets an empty parent, which makes it a root entry for
                // GetList.
                info.parent = key.IndexOf('-') < 0 ? "" : key.Substring(0, key.LastIndexOf('-'));
                db.Add(info);
            }
            else
            {
                // An existing entry gets its label and description replaced and is re-enabled; its
                // parent, sort and system flag stay as they were.
                info.label = label;
                info.description = description;
                info.state = 1;
                db.Update(info);
            }
            if (isNew)
                db.SaveChanges();
            // Returns the id of the new or existing row; with a caller's context, that row is not
            // saved yet.
            return info.id;
        }

        /// <summary>
		/// 获取枚举名称
		/// </summary>
		/// <param name="key"></param>
		/// <param name="wkey"></param>
		/// <param name="db"></param>
		public static string GetName(string wkey, string key, MyContext db = null)
        {
            return GetName(wkey, key, "", db);
        }

        public static string GetName(string wkey, string key, string app, MyContext db = null)
        {
            // A null or empty key returns an empty string without querying.
            if (string.IsNullOrEmpty(key))
            {
                return "";
            }
            using var own = db == null ? new MyContext() : null;
            if (db == null)
            {
                db = own;
            }
            if (string.IsNullOrEmpty(app))
            {
                app = "";
            }
            // Ordering by state descending prefers an enabled row (1) over a disabled one (0) when
            // several rows match.
            var info = db.Enum.Where(c => c.wkey == wkey && c.key == key && c.app == app).OrderByDescending(c => c.state).FirstOrDefault();
            if (info == null)
            {
                // Used when nothing matches the exact app. An empty app widens the search to the
                // key under any app, while a named app falls back to the app-independent entry.
                // Example: key x with app flow and no flow row returns the label of the x row
                // whose app is null or empty, if there is one.
                if (string.IsNullOrEmpty(app))
                {
                    info = db.Enum.Where(c => c.wkey == wkey && c.key == key).OrderByDescending(c => c.state).FirstOrDefault();
                }
                else
                {
                    info = db.Enum.Where(c => c.wkey == wkey && c.key == key && string.IsNullOrEmpty(c.app)).OrderByDescending(c => c.state).FirstOrDefault();
                }
            }
            if (info != null)
            {
                return info.label;
            }
            // No match in either step gives an empty string.
            return "";
        }

        /// <summary>
		/// 获取列表
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="wkey"></param>
		/// <param name="db"></param>
		/// <returns></returns>
		public static List<Enum> GetList(string wkey, string parent, MyContext db = null)
        {
            return GetList(wkey, parent, "", db);
        }

        public static List<Enum> GetList(string wkey, string parent, string app, MyContext db = null)
        {
            using var own = db == null ? new MyContext() : null;
            if (db == null)
            {
                db = own;
            }
            // Only enabled rows (state 1) whose parent and app match exactly are returned; an
            // empty parent lists the root entries that Add creates for keys without a hyphen.
            var result = db.Enum.Where(c => c.wkey == wkey && c.parent == parent && c.app == app && c.state == 1);
            foreach (var item in result)
            {
                if (item.state == 0)
                {
                    item.state = 999;
                }
            }
            // Ordering by sort is applied in the final query, and ToList materialises the result.
            return result.OrderBy(c => c.sort).ToList();
        }
    }
}
