using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Models
{
    /// <summary>
    /// 机构岗位表
    /// </summary>
    [Table("prirovia_organrole")]
    public class OrganRole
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
        /// 机构编码
        /// </summary>
        [Required]
        [StringLength(30)]
        public string organ { get; set; }
        /// <summary>
        /// 账号Sid
        /// </summary>
        [Required]
        [StringLength(100)]
        public string sid { get; set; }
        /// <summary>
        /// 角色编码
        /// </summary>
        [Required]
        [StringLength(50)]
        public string role { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public long create { get; set; }
    }
}
