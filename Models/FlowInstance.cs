/*
 * Holds one approval run of a flow scheme and moves it from node to node. CreateInstance copies a
 * FlowScheme, builds a FlowRuntime over the new instance, and sets the first pending node and its
 * approvers. NodeCheck validates the chosen approvers before submission. NodeVerify and NodeReject
 * act for the first pending approver, and NodeCancel lets the initiator withdraw. Each step
 * rewrites activity_id, activity_uidlist, previous_uidlist and finish, and appends FlowTransition
 * rows to AddTransitionRows without saving them. Methods return an empty string on success and a
 * non-empty string otherwise, while a broken scheme design throws.
 */
using System;
using ICSharpCode.SharpZipLib.Zip;
using System.Collections.Generic;
using System.Linq;
using Welnonex;
using Welnonex.Flow;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using Welnonex.Text;

namespace Models
{
    /// <summary>
    /// 流程实例
    /// </summary>
    [Table("prirovia_flow_instance")]
    public class FlowInstance
    {
        /// <summary>
        /// Callback that NodeVerify invokes with the instance id, once an approval has been
        /// recorded and scheme_content has been rewritten.
        /// </summary>
        public delegate void Notice(string id);

        [Key]
        [Required]
        [StringLength(50)]
        public string id { get; set; }
        [StringLength(10)]
        public string wkey { get; set; }
        [StringLength(50)]
        public string scheme_id { get; set; }
        [StringLength(30)]
        public string scheme_code { get; set; }
        [StringLength(50)]
        public string scheme_title { get; set; }
        /// <summary>
        /// Scheme text copied from FlowScheme.content at creation. It is replaced by
        /// FlowRuntime.ToSchemeJson() after every NodeVerify or NodeReject that gets past its
        /// permission checks.
        /// </summary>
        public string scheme_content { get; set; }
        [StringLength(50)]
        public string title { get; set; }
        [StringLength(500)]
        public string description { get; set; }
        [StringLength(250)]
        public string view_url { get; set; }
        /// <summary>
        /// 下一节点
        /// </summary>
        [StringLength(50)]
        public string activity_id { get; set; }
        /// <summary>
        /// 上一节
        /// </summary>
        [StringLength(50)]
        public string previous_id { get; set; }
        public int level { get; set; }
        /// <summary>
        /// A value above 0 marks a withdrawn instance; NodeCancel sets it to 2. GetStatus checks
        /// this before finish.
        /// </summary>
        public int state { get; set; }
        /// <summary>
        /// Outcome code. Values above 1 (2 approved, 3 refused, 4 rejected and ended) make
        /// NodeVerify and NodeReject refuse to act.
        /// </summary>
        public int finish { get; set; }
        /// <summary>
        /// create and trigger both receive the same DateTools.GetUnix() value in CreateInstance.
        /// </summary>
        public long create { get; set; }
        public long trigger { get; set; }
        /// <summary>
        /// The initiator. It is notified when nobody else is pending and is the only user
        /// NodeCancel accepts.
        /// </summary>
        [StringLength(50)]
        public string create_uid { get; set; }
        /// <summary>
        /// 已处理人员
        /// </summary>
        [StringLength(1500)]
        public string previous_uidlist { get; set; }
        /// <summary>
        /// 等待处理人员
        /// </summary>
        [StringLength(1500)]
        public string activity_uidlist { get; set; }
        [StringLength(50)]
        public string workrecord_id { get; set; }
        [StringLength(2000)]
        public string workrecord_list { get; set; }
        /// <summary>
        /// Not stored with the instance. NodeCheck, NodeReject and NodeVerify only append to this
        /// list; storing the rows is left to the caller.
        /// </summary>
        [NotMapped]
        public List<FlowTransition> AddTransitionRows = new List<FlowTransition>();
        /// <summary>
        /// Not stored. CreateInstance sets it and NodeCheck reads it as is, while NodeReject and
        /// NodeVerify replace it with a new FlowRuntime(this) on every call.
        /// </summary>
        [NotMapped]
        public FlowRuntime wfruntime { get; set; }

        /// <summary>
        /// Maps finish to a hex color string. finish 1 and 4 share one color, and any value outside
        /// 1 to 4 gets the default. state is ignored, so a withdrawn instance keeps the color of
        /// its finish value while GetStatus reports it as withdrawn.
        /// </summary>
        public string GetColor()
        {
            if (this.finish == 1)
            {
                return "#f44336";
            }
            else if (this.finish == 2)
            {
                return "#4caf50";
            }
            else if (this.finish == 3)
            {
                return "#ff9800";
            }
            else if (this.finish == 4)
            {
                return "#f44336";
            }
            return "#409EFF";
        }

        /// <summary>
        /// Checks state before finish, so a withdrawn instance reads as withdrawn whatever its
        /// finish is. finish 1 to 4 map to rejected for re-review, approved, refused, and rejected
        /// and ended; any other value reads as waiting.
        /// </summary>
        public string GetStatus()
        {
            if (this.state > 0)
            {
                return "已撤销";
            }
            else if (this.finish == 1)
            {
                return "驳回复审";
            }
            else if (this.finish == 2)
            {
                return "审批通过";
            }
            else if (this.finish == 3)
            {
                return "审批被拒";
            }
            else if (this.finish == 4)
            {
                return "驳回终止";
            }
            return "等待处理";
        }

        /// <summary>
        /// 获取下一节点允许参与审核的人员列表，多个以逗号分隔
        /// </summary>
        /// <returns></returns>
        private static string GetNextMakers(FlowRuntime wfruntime)
        {
            // A next node id of "-1" stops the flow with an exception instead of returning an
            // empty list.
            string makers = "";
            if (wfruntime.nextNodeId == "-1")
            {
                throw new Exception("无法寻找到下一个节点");
            }
            // For a confluence next node, the approvers come from every node its outgoing lines
            // lead to, joined with commas. For example, appoint targets with staff "a,b" and "c"
            // give "a,b,c". Each target must give a non-empty value other than "1", or the whole
            // call throws.
            if (wfruntime.nextNodeType == FlowNodeType.confluence)
            {
                var list = wfruntime.FromNodeLines[wfruntime.nextNodeId].Select(u => u.to).ToList();
                string maker = "";
                foreach (var targetNodeId in list)
                {
                    //会签节点的值代表会签处理人用逗号隔开
                    maker = GetNodeMakers(wfruntime.Nodes[targetNodeId]);
                    if (maker == "")
                    {
                        throw new Exception("无法寻找到会签节点的审核者,请查看流程设计是否有问题!");
                    }
                    else if (maker == "1")
                    {
                        throw new Exception("会签节点的审核者不能为所有人,请查看流程设计是否有问题!");
                    }
                    if (makers != "")
                    {
                        makers += ",";
                    }
                    makers += maker;
                }
                return makers;
            }
            else if (wfruntime.nextNodeType != FlowNodeType.endround)
            {
                return GetNodeMakers(wfruntime.nextNode);
            }
            return makers;
        }

        /// <summary>
        /// Only the appoint mode returns something other than an empty string here: the node's
        /// staff string, unchanged.
        /// </summary>
        private static string GetNodeMakers(FlowNode node)
        {
            string makers = "";
            if (node.mode == "appoint")
            {
                makers = node.staff;
            }
            else if (node.mode == "director")
            {
                makers = "";
            }
            else if (node.mode == "select")
            {
                //列表选择
                makers = "";
            }
            else if (node.mode == "self")
            {
                //发起者
                makers = "";
            }
            else if (node.mode == "role")
            {
                //角色
                var roleMakers = new String[0];
                makers = string.Join(",", roleMakers);
            }
            return makers;
        }

        /// <summary>
        /// 提交前检查
        /// </summary>
        /// <param name="activityUsers">当前执行人列表，多个以逗号分隔</param>
        public string NodeCheck(string activityUsers)
        {
            // Relies on wfruntime already being set, as CreateInstance does; this method does not
            // rebuild it. activityUsers is split into the candidate approvers.
            var nextList = StringExtend.SplitBy(activityUsers);
            // When the next node lets the submitter select, the prefix of its staff value sets the
            // count. "one" allows at most one user and "more" needs at least two, so "u1" alone
            // against "more…" is refused. An empty choice returns the bare word "select" rather
            // than a message.
            if (wfruntime.nextNode.mode == "select")
            {
                if (nextList.Length == 0)
                {
                    return "select";
                }
                else if (wfruntime.nextNode.staff.StartsWith("one") && nextList.Length > 1)
                {
                    return "流程校验失败，一次只能选择一个执行人";
                }
                else if (wfruntime.nextNode.staff.StartsWith("more") && nextList.Length < 2)
                {
                    return "流程校验失败，请至少选择两个及两个以上人员";
                }
                // Only the select path overwrites activity_uidlist; other modes keep the list
                // CreateInstance computed.
                this.activity_uidlist = StringUtil.Join(nextList);
            }
            else if (!string.IsNullOrEmpty(this.activity_uidlist))
            {
                nextList = StringExtend.SplitBy(this.activity_uidlist);
            }
            // After CreateInstance, activity_id and wfruntime.nextNode refer to the same node, so
            // from_id and from_name describe one node. The first approver is notified with
            // notice_type 0. With no approvers the type is 3 and the user is empty. State -1 sets
            // this submit row apart from the rows NodeVerify and NodeReject write.
            this.AddTransitionRows.Add(new FlowTransition()
            {
                id = Guid.NewGuid().ToString(),
                create = DateTools.GetUnix(),
                userid = create_uid,
                remarks = "",
                username = "",
                instance_id = this.id,
                from_id = activity_id,
                from_name = wfruntime.nextNode.name,
                to_id = "",
                to_name = "",
                notice_type = nextList.Length > 0 ? 0 : 3,
                notice_userid = nextList.Length > 0 ? nextList[0] : "",
                finish = 0,
                state = -1
            });
            return "";
        }

        /// <summary>
        /// 撤销申请
        /// </summary>
        /// <param name="activityUsers">当前执行人列表，多个以逗号分隔</param>
        public string NodeCancel(string activityUsers)
        {
            // Only finish 2 and 3 block withdrawal. An instance with finish 1 or 4 can still be
            // withdrawn, but only by its initiator, compared by exact string.
            if (this.finish == 2)
            {
                return "操作失败，禁止撤销已处理完成的记录";
            }
            else if (this.finish == 3)
            {
                return "操作失败，禁止撤销已处理完成的记录";
            }
            else if (this.create_uid != activityUsers)
            {
                return "操作失败，您只能撤销自己发起的流程";
            }
            // Withdrawal only sets state: finish and both user lists stay as they were, and no
            // transition row is added.
            this.state = 2;
            return "";
        }

        /// <summary>
        /// 驳回申请
        /// </summary>
        /// <param name="userid">执行操作的用户</param>
        /// <param name="remarks">备注</param>
        /// <param name="rejectNodeId">驳回节点</param>
        public string NodeReject(string userid, string remarks, string rejectNodeId, string username = "")
        {
            // Only the first pending approver may act. With activity_uidlist "a,b", user "a"
            // passes through the "a," prefix, while "b" is refused. A finish above 1 means the
            // instance has already ended.
            if (activity_uidlist != userid && !(activity_uidlist.StartsWith(userid + ",")))
            {
                return "您并非此流程当前执行人，无权操作";
            }
            else if (finish > 1)
            {
                return "此流程已" + (finish == 2 ? "完成" : "终止") + "，不可驳回";
            }
            // A fresh runtime is built from the instance on every reject, replacing any wfruntime
            // set earlier.
            wfruntime = new FlowRuntime(this);
            // When no target is given, FlowRuntime.RejectNode picks one. An empty result is
            // handled below as a return to the initiator.
            string nextNode = string.IsNullOrEmpty(rejectNodeId) ? wfruntime.RejectNode(rejectNodeId) : rejectNodeId;
            // A node whose staff lists more than one user is a countersign node and goes through
            // NodeConfluence, with 0 marking a reject. A single-user node rejects at once.
            string[] next = wfruntime.currentNode.staff.SplitBy();
            if (next.Length > 1)
            {
                //多人
                var confluence = wfruntime.NodeConfluence(wfruntime.currentNodeId, 0, next.Length);
                // Only a "-1" answer makes the reject take effect. The node's reject setting "1"
                // gives finish 4, "3" gives 3, and anything else gives 1.
                if (confluence == "-1")
                {
                    // 设置驳回，并且将当前节点设置未已完成
                    this.finish = wfruntime.currentNode.reject == "1" ? 4 : wfruntime.currentNode.reject == "3" ? 3 : 1;
                    // With an empty target the instance stays on its node. The acting user is
                    // appended to previous_uidlist, and the initiator is notified with notice_type
                    // 2.
                    if (string.IsNullOrEmpty(nextNode))
                    {
                        previous_uidlist = "," + StringUtil.Join(previous_uidlist.SplitBy()) + "," + userid + ",";
                        AddTransitionRows.Add(new FlowTransition()
                        {
                            id = Guid.NewGuid().ToString(),
                            create = DateTools.GetUnix(),
                            userid = userid,
                            remarks = remarks,
                            username = username,
                            instance_id = this.id,
                            from_id = activity_id,
                            from_name = wfruntime.currentNode.name,
                            to_id = "",
                            to_name = "",
                            notice_type = 2,
                            notice_userid = this.create_uid,
                            finish = 1,
                            state = 2
                        });
                    }
                    else
                    {
                        // Rejecting to a named node makes that node's approvers the new pending
                        // list. The first of them is notified with notice_type 1, or the initiator
                        // if the list is empty. The row's finish is 1 only when the reject setting
                        // is "3", and afterwards the instance's finish is set to 1 whatever the
                        // setting chose.
                        string activity_next_uidlist = GetNodeMakers(wfruntime.Nodes[nextNode]);
                        var uids = activity_next_uidlist.SplitBy().ToArray();
                        AddTransitionRows.Add(new FlowTransition()
                        {
                            id = Guid.NewGuid().ToString(),
                            create = DateTools.GetUnix(),
                            userid = userid,
                            remarks = remarks,
                            username = username,
                            instance_id = this.id,
                            from_id = activity_id,
                            from_name = wfruntime.currentNode.name,
                            to_id = nextNode,
                            to_name = wfruntime.Nodes[nextNode].name,
                            notice_type = 1,
                            notice_userid = uids.Length > 0 ? uids[0] : this.create_uid,
                            finish = wfruntime.currentNode.reject != "3" ? 0 : 1,
                            state = 1
                        });
                        // 将当前流程状态设为被驳回,设置上一节点为当前节点，将下一节点设置为目标节点
                        this.finish = 1;
                        this.previous_id = activity_id;
                        this.activity_id = nextNode;
                        this.activity_uidlist = activity_next_uidlist;
                        this.previous_uidlist = "," + StringUtil.Join(previous_uidlist.SplitBy()) + "," + userid + ",";
                    }
                }
                else
                {
                    // 设置复审通过
                    string[] userIdlist_temp = activity_uidlist.SplitBy().Skip(1).ToArray();
                    // Skip(1) drops the acting user, whom the check at the top keeps first. For
                    // example, "a,b,c" acted on by "a" leaves "b,c", and "b" is notified with type
                    // 1; an emptied list notifies the initiator with type 3. finish is left
                    // unchanged on this path.
                    this.activity_uidlist = StringUtil.Join(userIdlist_temp);
                    //加入已审批名单
                    this.previous_uidlist = "," + StringUtil.Join(previous_uidlist.SplitBy()) + "," + userid + ",";
                    AddTransitionRows.Add(new FlowTransition()
                    {
                        id = Guid.NewGuid().ToString(),
                        create = DateTools.GetUnix(),
                        userid = userid,
                        remarks = remarks,
                        username = username,
                        instance_id = wfruntime.flowInstanceId,
                        from_id = wfruntime.currentNodeId,
                        from_name = wfruntime.currentNode.name,
                        to_id = wfruntime.currentNodeId,
                        to_name = wfruntime.currentNode.name,
                        notice_type = userIdlist_temp.Length > 0 ? 1 : 3,
                        notice_userid = userIdlist_temp.Length > 0 ? userIdlist_temp[0] : this.create_uid,
                        finish = 0,
                        state = 1
                    });
                }
            }
            else
            {
                //设置驳回，并且将当前节点设置未已完成
                if (wfruntime.currentNode.reject == "3")
                {
                    this.finish = 3;
                }
                else if (wfruntime.currentNode.reject == "1")
                {
                    this.finish = 4;
                }
                else
                {
                    this.finish = 1;
                }
                if (string.IsNullOrEmpty(nextNode))
                {
                    // 到开始节点时退回
                    previous_uidlist = "," + StringUtil.Join(previous_uidlist.SplitBy()) + "," + userid + ",";
                    AddTransitionRows.Add(new FlowTransition()
                    {
                        id = Guid.NewGuid().ToString(),
                        create = DateTools.GetUnix(),
                        userid = userid,
                        remarks = remarks,
                        username = username,
                        instance_id = this.id,
                        from_id = activity_id,
                        from_name = wfruntime.currentNode.name,
                        to_id = "",
                        to_name = "",
                        notice_type = 2,
                        notice_userid = this.create_uid,
                        finish = 1,
                        state = 2
                    });
                }
                else
                {
                    //驳回到非开始节点
                    string activity_next_uidlist = GetNodeMakers(wfruntime.Nodes[nextNode]);
                    // Unlike the countersign path, a single-user reject to a named node keeps the
                    // finish chosen from the reject setting. It notifies the initiator with
                    // notice_type 2 rather than the new approvers.
                    var uids = activity_next_uidlist.SplitBy().ToArray();
                    AddTransitionRows.Add(new FlowTransition()
                    {
                        id = Guid.NewGuid().ToString(),
                        create = DateTools.GetUnix(),
                        userid = userid,
                        remarks = remarks,
                        username = username,
                        instance_id = this.id,
                        from_id = activity_id,
                        from_name = wfruntime.currentNode.name,
                        to_id = nextNode,
                        to_name = wfruntime.Nodes[nextNode].name,
                        notice_type = 2,
                        notice_userid = this.create_uid,
                        finish = wfruntime.currentNode.reject != "3" ? 0 : 1,
                        state = 1
                    });
                    // 设置上一节点为当前节点，将下一节点设置为目标节点
                    this.previous_id = this.activity_id;
                    this.activity_id = nextNode;
                    this.activity_uidlist = activity_next_uidlist;

                    this.previous_uidlist = "," + StringUtil.Join(previous_uidlist.SplitBy()) + "," + userid + ",";
                }
            }
            this.scheme_content = wfruntime.ToSchemeJson(); // 同 NodeVerify，写回会签计数
            return "";
        }

        /// <summary>
        /// 审核通过
        /// </summary>
        /// <param name="userid">执行操作的用户</param>
        /// <param name="remarks">备注</param>
        public string NodeVerify(string userid, string remarks, string username, Notice notice = null)
        {
            // Same first-approver and finish checks as NodeReject.
            if (activity_uidlist != userid && !(activity_uidlist.StartsWith(userid + ",")))
            {
                return "您并非此流程当前执行人，无权操作";
            }
            else if (finish > 1)
            {
                return "此流程已" + (finish == 2 ? "完成" : "终止") + "，不可审核";
            }
            wfruntime = new FlowRuntime(this);
            var next = wfruntime.currentNode.staff.SplitBy();
            // Countersign nodes call NodeConfluence with 1 for an approval and branch on the
            // answer. "-1" refuses the instance, an empty answer keeps the node waiting for the
            // remaining approvers, and anything else moves on.
            if (next.Length > 1)
            {
                //多人审核
                var confluence = wfruntime.NodeConfluence(wfruntime.currentNodeId, 1, next.Length);
                if (confluence == "-1")
                {
                    // 设置审核未通过
                    this.finish = 3;
                    // A refusal sets finish 3 and notifies the initiator, leaving activity_id and
                    // activity_uidlist as they were. finish 3 then blocks any further verify or
                    // reject.
                    AddTransitionRows.Add(new FlowTransition()
                    {
                        id = Guid.NewGuid().ToString(),
                        create = DateTools.GetUnix(),
                        userid = userid,
                        remarks = remarks,
                        username = username,
                        instance_id = this.id,
                        from_id = this.activity_id,
                        from_name = wfruntime.currentNode.name,
                        to_id = "",
                        to_name = "",
                        notice_type = 2,
                        notice_userid = this.create_uid,
                        finish = 1,
                        state = 2
                    });
                }
                else if (string.IsNullOrEmpty(confluence))
                {
                    // 设置复审通过
                    string[] userIdlist_temp = activity_uidlist.SplitBy().Skip(1).ToArray();
                    // As in NodeReject, the acting user is dropped from the front of the pending
                    // list. This row has state 0 and stays on the current node.
                    this.activity_uidlist = StringUtil.Join(userIdlist_temp);
                    //加入已审批名单
                    this.previous_uidlist = "," + StringUtil.Join(previous_uidlist.SplitBy()) + "," + userid + ",";
                    AddTransitionRows.Add(new FlowTransition()
                    {
                        id = Guid.NewGuid().ToString(),
                        create = DateTools.GetUnix(),
                        userid = userid,
                        remarks = remarks,
                        username = username,
                        instance_id = wfruntime.flowInstanceId,
                        from_id = wfruntime.currentNodeId,
                        from_name = wfruntime.currentNode.name,
                        to_id = wfruntime.currentNodeId,
                        to_name = wfruntime.currentNode.name,
                        notice_type = userIdlist_temp.Length > 0 ? 1 : 3,
                        notice_userid = userIdlist_temp.Length > 0 ? userIdlist_temp[0] : this.create_uid,
                        finish = 0,
                        state = 0
                    });
                }
                else
                {
                    //进入下一节点
                    string activity_next_uidlist = GetNextMakers(wfruntime);
                    // The first new approver is notified with notice_type 1. When the list is
                    // empty, as for an end node, the initiator gets type 3. The row's finish is 1
                    // only when the next node is the end.
                    var maker = activity_next_uidlist.SplitBy();
                    AddTransitionRows.Add(new FlowTransition()
                    {
                        id = Guid.NewGuid().ToString(),
                        create = DateTools.GetUnix(),
                        userid = userid,
                        remarks = remarks,
                        username = username,
                        instance_id = wfruntime.flowInstanceId,
                        from_id = wfruntime.currentNodeId,
                        from_name = wfruntime.currentNode.name,
                        to_id = wfruntime.nextNodeId,
                        to_name = wfruntime.nextNode.name,
                        finish = wfruntime.nextNodeType == FlowNodeType.endround ? 1 : 0,
                        notice_type = maker.Length > 0 ? 1 : 3,
                        notice_userid = maker.Length > 0 ? maker[0] : this.create_uid,
                        state = 0
                    });
                    //加入审批名单
                    this.previous_id = this.activity_id;
                    // activity_id moves to the runtime's next node, and finish is copied from its
                    // instanceState, so FlowRuntime decides when the instance is complete.
                    this.activity_id = wfruntime.nextNodeId;
                    this.activity_uidlist = activity_next_uidlist;
                    //加入已审批名单
                    this.previous_uidlist = "," + StringUtil.Join(previous_uidlist.SplitBy()) + "," + userid + ",";
                    //加入下一步审核人名单
                    this.finish = wfruntime.instanceState;
                }
            }
            else
            {
                // A single-user node advances at once. If GetNextMakers throws, nothing on the
                // instance has changed yet in this branch.
                string activity_next_uidlist = GetNextMakers(wfruntime);
                //加入流转记录
                var maker = activity_next_uidlist.SplitBy();
                AddTransitionRows.Add(new FlowTransition()
                {
                    id = Guid.NewGuid().ToString(),
                    create = DateTools.GetUnix(),
                    userid = userid,
                    remarks = remarks,
                    username = username,
                    instance_id = wfruntime.flowInstanceId,
                    from_id = wfruntime.currentNodeId,
                    from_name = wfruntime.currentNode.name,
                    to_id = wfruntime.nextNodeId,
                    to_name = wfruntime.nextNode.name,
                    notice_type = maker.Length > 0 ? 1 : 3,
                    notice_userid = maker.Length > 0 ? maker[0] : this.create_uid,
                    finish = wfruntime.nextNodeType == FlowNodeType.endround ? 1 : 0,
                    state = 0
                });
                //加入审批名单
                this.previous_id = this.activity_id;
                this.activity_id = wfruntime.nextNodeId;
                this.activity_uidlist = activity_next_uidlist;
                //加入已审批名单
                this.previous_uidlist = "," + StringUtil.Join(previous_uidlist.SplitBy()) + "," + userid + ",";
                //加入下一步审核人名单
                this.finish = wfruntime.instanceState;
            }
            // Reached only after a branch completes. Early returns for permission or finish skip
            // both this write-back and the notice callback.
            this.scheme_content = wfruntime.ToSchemeJson();
            if (notice != null)
            {
                notice.Invoke(this.id);
            }
            return "";
        }

        /// <summary>
        /// 创建新实例
        /// </summary>
        /// <param name="scheme"></param>
        /// <param name="userid"></param>
        /// <returns></returns>
        public static FlowInstance CreateInstance(FlowScheme scheme, string userid)
        {
            // Nothing is saved here. The returned instance carries its runtime in wfruntime, which
            // NodeCheck needs; scheme_code and title are left unset.
            long now = DateTools.GetUnix();
            //创建实例
            FlowInstance fim = new FlowInstance()
            {
                id = Guid.NewGuid().ToString(),
                scheme_id = scheme.id,
                scheme_title = scheme.title,
                scheme_content = scheme.content,
            };
            FlowRuntime frt = new FlowRuntime(fim);

            fim.create = now;
            fim.create_uid = userid;
            // previous_id takes the runtime's current node and activity_id its next node, so a new
            // instance already waits at the following step with an empty previous_uidlist.
            fim.previous_id = frt.currentNodeId;
            fim.previous_uidlist = "";

            fim.activity_id = frt.nextNodeId;
            // An end next node gets no approvers. Otherwise GetNextMakers fills the list and may
            // throw on a bad design, in which case no instance is returned.
            fim.activity_uidlist = frt.GetNextNodeType() != (int)FlowNodeType.endround ? GetNextMakers(frt) : "";
            // finish starts from the runtime's instanceState rather than a fixed 0.
            fim.finish = frt.instanceState;
            fim.trigger = now;
            fim.wfruntime = frt;
            return fim;
        }
    }
}
