/*
 * Maps one menu entry of the prirovia_appmenu table, scoped by wkey and app. Each entry carries
 * desktop and mobile links, a parent code for nesting, platform and authority strings, and a sort
 * order. The class has no queries of its own, and mini_link is not mapped, so it exists only in
 * memory.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Models
{
    /// <summary>
	/// EMI系统应用菜单表
	/// </summary>
    [Table("prirovia_appmenu")]
    public class AppMenu
    {
        [Key]
        [Required, StringLength(50)]
        public string id {get;set;}

        [Required, StringLength(15)]
        public string wkey {get;set;}

        [StringLength(50)]
        public string app {get;set;}

        [StringLength(50)]
        public string code {get;set;}

        [StringLength(30)]
        public string name {get;set;}

        [StringLength(150)]
        public string icon {get;set;}
        
		[StringLength(50)]
        public string link {get;set;}

        [StringLength(10)]
        public string mobi_bgc {get;set;}

        [StringLength(50)]
        public string mobi_link {get;set;}

        [StringLength(50)]
        public string appto {get;set;}

        [StringLength(50)]
        public string parent {get;set;}
        
        [StringLength(100)]
        public string platform {get;set;}

        [StringLength(100)]
        public string authority {get;set;}

        public int sort {get;set;}

        [NotMapped]
        public string mini_link {get;set;}

        /// <summary>
        /// 小程序链接：沿用菜单本身，不论是否设置mini_link
        /// </summary>
        public AppMenu miniFrom(string host)
        {
            // host is never read, and the caller gets this same instance back, so any change made
            // through the result also changes this menu.
            return this;
        }
    }
}
