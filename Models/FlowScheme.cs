/*
 * Stored flow definition. FlowInstance.CreateInstance copies its id, title and content onto each
 * new instance.
 */
using ICSharpCode.SharpZipLib.Zip;
using Welnonex;
using Welnonex.Flow;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    /// <summary>
    /// 流程方案
    /// </summary>
    [Table("prirovia_flow_scheme")]
    public class FlowScheme
    {
        [Key]
        [Required]
        [StringLength(50)]
        public string id { get; set; }
        [StringLength(10)]
        public string wkey { get; set; }
        [StringLength(30)]
        public string code { get; set; }
        [StringLength(10)]
        public string type { get; set; }
        [StringLength(50)]
        public string title { get; set; }
        /// <summary>
        /// Unlike the other string columns, content has no length limit; it becomes the instance's
        /// scheme_content.
        /// </summary>
        public string content { get; set; }
        public long create { get; set; }
        public long update { get; set; }
    }
}
