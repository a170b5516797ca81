/*
 * Stores a tenant's roles, each keyed by code and carrying a comma-separated permission string
 * that the Permission checks split and match. Add returns the id of the role for a tenant and
 * code, creating it only when none exists, and GetName returns a role's display name. Both take an
 * optional context, creating and disposing their own when it is null.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Welnonex;

namespace Models
{
    /// <summary>
    /// 角色表
    /// </summary>
    [Table("prirovia_roles")]
    public class Roles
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
        /// 角色类型
        /// </summary>
        public int type { get; set; }
        /// <summary>
        /// 编码
        /// </summary>
        [Required]
        [StringLength(30)]
        public string code { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        [Required]
        [StringLength(50)]
        public string name { get; set; }
        /// <summary>
        /// 权限
        /// </summary>
        [Required]
        [StringLength(4000)]
        public string permission { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public long create { get; set; }

        /// <summary>
        /// 添加角色
        /// </summary>
        /// <param name="wkey"></param>
        /// <param name="code"></param>
        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        internal static string Add(string wkey, string code, string name, int type, string permission, MyContext db = null)
        {
            // When Add creates its own context it also saves; with a caller's context the new role
            // is only added, and the caller must call SaveChanges.
            var isNew = false;
            if (db == null)
            {
                isNew = true;
                db = new MyContext();
            }
            // own is set only for a context made here, so the using disposes it at the end, after
            // the save.
            using var own = isNew ? db : null;
            // An existing role with the same tenant and code is returned untouched: the name, type
            // and permission arguments are ignored, so repeated calls yield the same id.
            var m = db.Roles.Where(a => a.wkey == wkey && a.code == code).FirstOrDefault();
            if (m == null)
            {
                // The id is set here rather than by the database, so the returned id is usable
                // before the caller saves.
                m = new Roles
                {
                    id = db.NewId(),
                    wkey = wkey,
                    code = code,
                    name = name,
                    type = type,
                    create = Welnonex.DateTools.GetUnix(),
                };
                m.permission = permission;
                db.Add(m);
            }
            if (isNew)
            {
                db.SaveChanges();
            }
            return m.id;
        }
        /// <summary>
        /// 获取角色名称
        /// </summary>
        /// <param name="code"></param>
        /// <param name="wkey"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static string GetName(string wkey, string code, MyContext db)
        {
            // db has no default value, but null is still accepted and replaced with a context
            // owned by this method.
            using var own = db == null ? new MyContext() : null;
            if (db == null)
            {
                db = own;
            }
            var m = db.Roles.Where(a => a.wkey == wkey && a.code == code).FirstOrDefault();
            if (m != null)
            {
                return m.name;
            }
            // A missing role yields an empty string, not null.
            return "";
        }
    }
}
