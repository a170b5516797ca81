/*
 * One history row of a flow instance, built by the FlowInstance methods into AddTransitionRows. It
 * records who acted, the node moved from and to, and whom to notify.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    /// <summary>
    /// 流程流转记录
    /// </summary>
    [Table("prirovia_flow_transition")]
    public class FlowTransition
    {
        [Key]
        [Required]
        [StringLength(50)]
        public string id { get; set; }
        [StringLength(10)]
        public string wkey { get; set; }
        [StringLength(50)]
        public string instance_id { get; set; }
        [StringLength(30)]
        public string from_id { get; set; }
        [StringLength(30)]
        public string from_name { get; set; }
        [StringLength(30)]
        public string to_id { get; set; }
        [StringLength(30)]
        public string to_name { get; set; }
        /// <summary>
        /// Values written by FlowInstance: -1 for the submit check, 0 for approvals, 1 for
        /// countersign rejects and rejects to a node, and 2 for returns to the initiator and
        /// refusals.
        /// </summary>
        public int state { get; set; }
        public int finish { get; set; }
        /// <summary>
        /// 日期
        /// </summary>
        public long create { get; set; }
        [StringLength(30)]
        public string userid { get; set; }
        [StringLength(30)]
        public string username { get; set; }
        public string remarks { get; set; }
        /// <summary>
        /// FlowInstance writes 0 at the submit check and 1 for the next pending user. It writes 2
        /// for the initiator on refusal and most rejects, and 3 for the initiator when nobody is
        /// pending.
        /// </summary>
        public int notice_type { get; set; }
        public long notice_time { get; set; }
        [StringLength(50)]
        public string notice_msgid { get; set; }
        [StringLength(50)]
        public string notice_userid { get; set; }
    }
}
