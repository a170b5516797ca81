/*
 * Maps one permission row of the prirovia_authority table, matched in practice by wkey, app and
 * code, and offers an insert-or-update for it. Add either creates the row or refreshes name and
 * description on an existing one, and saves and disposes the context only when it created that
 * context itself. A static list of system permission codes is kept for use within the assembly.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Welnonex;
using Welnonex.Log;
using Welnonex.Data;
using System.Data;

namespace Models
{
    /// <summary>
	/// EMI功能权限表
	/// </summary>
    [Table("prirovia_authority")]
    public class Authority
    {
        [Key]
        [Required, StringLength(50)]
        public string id {get;set;}

        [Required, StringLength(15)]
        public string wkey {get;set;}

        public int type {get;set;}

        [Required, StringLength(50)]
        public string app {get;set;}

        [Required, StringLength(50)]
        public string code {get;set;}

        [Required, StringLength(50)]
        public string name {get;set;}

        [StringLength(300)]
        public string description {get;set;}

        /// <summary>
		/// 新增
		/// </summary>
		/// <param name="wkey"></param>
		/// <param name="app"></param>
		/// <param name="code"></param>
		/// <param name="name"></param>
		/// <param name="description"></param>
		/// <param name="db"></param>
		/// <param name="type"></param>
		public static void Add(string wkey, string app, string code, string name, string description, MyContext db = null, int type = 0)
        {
            bool isNew = false;
            if (db == null)
            {
                isNew = true;
                db = new MyContext();
            }
            // own holds the context only when it was created here, so the using declaration
            // disposes it at method end; a caller's context stays open and unsaved, and the caller
            // must call SaveChanges.
            using var own = isNew ? db : null;
            // Rows match on wkey, app and code together; type is written only for new rows and
            // left unchanged on updates.
            var info = db.Authority.Where(a => a.wkey == wkey && a.app == app && a.code == code).FirstOrDefault();
            if (info == null)
            {
                db.Add(new Authority() { id = db.NewId(), wkey = wkey, app = app, code = code, name = name, description = description, type = type });
            }
            else
            {
                info.name = name;
                info.description = description;
                db.Update(info);
            }
            if (isNew)
                db.SaveChanges();
        }

        /// <summary>
		/// 系统权限codes
		/// </summary>
		internal static string[] SystemAuthority = new string[] 
        { 
            "System_Flow","System_Setting","System_Enums","System_Organs","System_Account",
            "System_AccountLog","System_AccountPwd","System_Apps","System_AppControl","System_Flow"
        };
    }
}
