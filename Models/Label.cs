/*
 * Keeps a display label per wkey and key pair and resolves keys to labels. Add inserts or
 * overwrites a label in the caller's context or in its own. The two GetName overloads return the
 * stored label or fall back to the key: one reads the database every time, the other goes through
 * a one-day cache and creates missing rows. GetList lists all labels of a wkey. When no context is
 * passed, each method opens its own and disposes it at the end.
 */
using System;
using System.Linq;
using Welnonex;
using Welnonex.Caching;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;

namespace Models
{
    /// <summary>
    /// 标识符
    /// </summary>
    [Table("prirovia_label")]
    public class Label
    {
        [Key]
        [Required]
        [StringLength(50)]
        public string id { get; set; }
        /// <summary>
        /// [ ]参数需要 、 wKey 、 sKey  、 sid
        /// </summary>
        [Required]
        [StringLength(15)]
        public string wkey { get; set; }
        [StringLength(50)]
        public string app { get; set; }
        [Required]
        [StringLength(50)]
        public string key { get; set; }
        [Required]
        [StringLength(50)]
        public string label { get; set; }

        #region 自动产生关键词接口

        /// <summary>
        /// Upserts the label for the wkey and key pair: an existing row has its label overwritten,
        /// and a new row gets its id from db.NewId(). An empty label falls back to the key, and the
        /// row id is returned.
        /// </summary>
        internal static string Add(string wkey, string key, string label, MyContext db = null)
        {
            bool isDefatultDb = false;
            if (db == null)
            {
                isDefatultDb = true;
                db = new MyContext();
            }
            // Only a context created here is saved and disposed. With a caller's context the
            // change is tracked but left unsaved until the caller saves.
            using var own = isDefatultDb ? db : null;
            Label item = db.Label.Where(u => u.wkey == wkey && u.key == key).FirstOrDefault();
            if (item == null)
            {
                item = new Label()
                {
                    id = db.NewId(),
                    wkey = wkey,
                    key = key
                };
                item.key = key;
                item.label = string.IsNullOrEmpty(label) ? key : label;
                db.Add(item);
            }
            else
            {
                item.label = string.IsNullOrEmpty(label) ? key : label;
                db.Update(item);
            }
            if (isDefatultDb)
            {
                db.SaveChanges();
            }
            return item.id;
        }

        /// <summary>
        /// 获取名称，实时读数据库
        /// </summary>
        /// <param name="wkey"></param>
        /// <param name="key"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static string GetName(string wkey, string key, MyContext db = null)
        {
            if (string.IsNullOrEmpty(key))
            {
                return "";
            }
            // own is null when the caller passes db, so the caller's context is not disposed. A
            // key with no row is returned unchanged.
            using var own = db == null ? new MyContext() : null;
            if (db == null)
            {
                db = own;
            }
            var item = db.Label.Where(u => u.wkey == wkey && u.key == key).FirstOrDefault();
            if (item == null)
            {
                return key;
            }
            else
            {
                return item.label;
            }
        }

        /// <summary>
        /// 自动产生关键词（缓存1天）
        /// </summary>
        /// <param name="wkey"></param>
        /// <param name="key"></param>
        /// <param name="label"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static string GetName(string wkey, string key, string label, MyContext db = null)
        {
            if (string.IsNullOrEmpty(key))
            {
                return "";
            }
            // The cache key is wkey + "-label-" + key, for example "w1-label-k". An empty cached
            // value counts as a miss, so a key with an empty label goes to the database on every
            // call.
            string value = Cache.Get(wkey + "-label-" + key);
            if (string.IsNullOrEmpty(value))
            {
                using var own = db == null ? new MyContext() : null;
                if (db == null)
                {
                    db = own;
                }
                var item = db.Label.Where(u => u.wkey == wkey && u.key == key).FirstOrDefault();
                // A missing row is created with the given label. An existing row gets the given
                // label only when its own is empty, so a stored non-empty label always wins over
                // the argument.
                if (item == null)
                {
                    item = new Label
                    {
                        id = db.NewId(),
                        wkey = wkey,
                        key = key,
                        label = label
                    };
                    // Writes go through a second context rather than the one the row was read
                    // from. Because any failure is ignored, the in-memory label is still returned
                    // and cached even if the save failed.
                    try
                    {
                        using MyContext db2 = new MyContext();
                        db2.Add(item);
                        db2.SaveChanges();
                    }
                    catch
                    {
                        //指定在一个线程中进行了超时设置异常，不影响结果
                    }
                }
                else if (String.IsNullOrEmpty(item.label))
                {
                    item.label = label;
                    try
                    {
                        using MyContext db2 = new MyContext();
                        db2.Update(item);
                        db2.SaveChanges();
                    }
                    catch
                    {
                        //指定在一个线程中进行了超时设置异常，不影响结果
                    }
                }
                value = item.label;
                Cache.Set(wkey + "-label-" + key, value, 86400);
            }
            return value;
        }

        #endregion

        #region 自动产生下拉选项列表接口

        /// <summary>
        /// Returns every label of the wkey ordered by label text.
        /// </summary>
        public static List<Label> GetList(string wkey, string parent, MyContext db = null)
        {
            using var own = db == null ? new MyContext() : null;
            if (db == null)
            {
                db = own;
            }
            return db.Label.Where(c => c.wkey == wkey).
                                                OrderBy(c => c.label).ToList();
        }
        #endregion
    }
}
