/*
 * Maps one row of the prirovia_app table, an application registered under a wkey with its host,
 * https flag, sort order and token, and provides a paged, searchable listing of those rows. Three
 * extra properties are not mapped to columns and exist only on loaded objects. A fixed list of
 * application codes is kept alongside for use within the assembly.
 */
using System;
using System.Collections.Generic;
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
	/// EMI系统应用信息表
	/// </summary>
    [Table("prirovia_app")]
    public class App
    {
        [Key]
        [Required, StringLength(50)]
        public string id {get;set;}

        [Required, StringLength(15)]
        public string wkey {get;set;}

        [Required, StringLength(50)]
        public string app {get;set;}

        [StringLength(30)]
        public string name {get;set;}

        [StringLength(50)]
        public string host {get;set;}

        public int https {get;set;}
        public int sort {get;set;}

        [StringLength(50)]
        public string token {get;set;}

        /// <summary>
        /// NotMapped: never read from or written to the table; values live only on the object
        /// instance.
        /// </summary>
        [NotMapped]
        public string mini_host {get;set;}
        [NotMapped]
        public int mini_https {get;set;}
        [NotMapped]
        public string https_apps {get;set;}

        /// <summary>
		/// 列表
		/// </summary>
		/// <param name="db"></param>
		/// <param name="page"></param>
		/// <param name="size"></param>
		/// <param name="wkey"></param>
		/// <param name="SearchKey"></param>
		/// <param name="OrderBy"></param>
		/// <param name="OrderSort"></param>
		/// <returns></returns>
		public static Pager<App> GetPager(MyContext db, int page, int size, string wkey, string SearchKey = "", string OrderBy = "", string OrderSort = "")
        {
            // Ordering defaults to Id descending; GetOrderQuery resolves the name and direction
            // pair.
            OrderBy = OrderBy.IsNullOrEmpty() ? "Id" : OrderBy;
            OrderSort = OrderSort.IsNullOrEmpty() ? "Desc" : OrderSort;
            Pager<App> pager = new Pager<App>() { page = page, size = size };
            try
            {
                System.Linq.Expressions.Expression<Func<App, bool>> wherelambda = a => a.wkey == wkey;
                if (!string.IsNullOrEmpty(SearchKey))
                {
                    // Names equal to SearchKey or containing it match, within the wkey filter.
                    wherelambda = wherelambda.And(a => a.name == SearchKey || a.name.Contains(SearchKey));
                }
                // The total counts the filtered set before Skip/Take. An exception is logged and
                // its message stored on the pager instead of being thrown.
                pager.total = db.App.Count(wherelambda);
                pager.rows = db.App.Where(wherelambda)
                    .GetOrderQuery(new KeyValuePair<string, string>(OrderBy, OrderSort))
                    .Skip(pager.skip).Take(pager.size).ToList();
            }
            catch (Exception ex)
            {
                Loger.Error(ex.Message);
                pager.message = ex.Message;
            }
            return pager;
        }


        /// <summary>
        /// Sixteen application codes, static and internal, so one array is shared by all App
        /// instances and is visible only inside this assembly.
        /// </summary>
        internal static string[] SystemApp = new string[] 
        { 
            "app", "prirovia", "auth", "draw", "flow", "jsapi", "login", "system", "mobile", "qrscan", 
            "install", "desktop", "authify", "console", "xchange","transfer"
        };
    }
}
