/*
 * Turns a workflow instance's scheme JSON into node and outgoing-line lookups, finds the current
 * and next node, and tallies votes on multi-person nodes. Vote counts and a fork's merged staff
 * are written onto node objects inside the deserialized scheme, and each new FlowRuntime starts
 * again from scheme_content, so they persist only if the caller saves ToSchemeJson back to the
 * instance.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Welnonex.Flow
{
    /// <summary>
    /// 流程运行时:由实例的 scheme_content 解析节点和连线,求出当前节点与下一节点
    /// </summary>
    public class FlowRuntime
    {
        private FlowScheme scheme;
        public string flowInstanceId { get; set; }
        /// <summary>
        /// 下一节点为结束节点时为 2(审批通过),否则为 0
        /// </summary>
        public int instanceState { get; set; }
        /// <summary>
        /// 节点列表,以节点id为键
        /// </summary>
        public Dictionary<string, FlowNode> Nodes { get; set; }
        /// <summary>
        /// 各节点流出的连线,以开始节点id为键
        /// </summary>
        public Dictionary<string, List<FlowLine>> FromNodeLines { get; set; }
        public string currentNodeId { get; set; }
        public FlowNode currentNode { get; set; }
        /// <summary>
        /// 下一节点id,找不到时为 "-1"
        /// </summary>
        public string nextNodeId { get; set; }
        public FlowNode nextNode { get; set; }
        public FlowNodeType nextNodeType { get; set; }

        public FlowRuntime(global::Models.FlowInstance instance)
        {
            scheme = JsonConvert.DeserializeObject<FlowScheme>(instance.scheme_content);
            flowInstanceId = instance.id;
            Nodes = scheme.nodes;
            // Each list keeps the order in which scheme.lines enumerates its lines, and that order
            // decides which line counts as first.
            FromNodeLines = scheme.lines.Values.GroupBy(a => a.from).ToDictionary(a => a.Key, a => a.ToList());
            // 尚未流转的实例从开始节点算起
            currentNodeId = string.IsNullOrEmpty(instance.activity_id) ? Nodes.First(a => a.Value.type.Contains("start")).Key : instance.activity_id;
            currentNode = Nodes[currentNodeId];
            // 分支节点的处理人是各分支节点的处理人(同 FlowInstance.GetNextMakers),按会签计票
            if (currentNode.type == FlowNode.FORK)
            {
                // Example: branches to A with staff "u1,u2" and B with "u3" give "u1,u2,u3"; a
                // fork with no outgoing lines throws here.
                currentNode.staff = string.Join(",", FromNodeLines[currentNodeId].Select(a => Nodes[a.to].staff));
            }
            nextNodeId = GetNextNodeId(currentNodeId);
            // On "-1", nextNode stays null and nextNodeType keeps its default, node, so
            // instanceState becomes 0.
            if (nextNodeId != "-1")
            {
                nextNode = Nodes[nextNodeId];
                nextNodeType = GetNodeType(nextNode);
            }
            instanceState = nextNodeType == FlowNodeType.endround ? 2 : 0;
        }

        /// <summary>
        /// 节点第一条流出连线所到的节点;分支节点则为其分支之后合并节点的下一节点。实例不带表单数据,所以不按连线条件(Compares)选择
        /// </summary>
        private string GetNextNodeId(string nodeId)
        {
            if (FromNodeLines.TryGetValue(nodeId, out var lines))
            {
                var line = lines.FirstOrDefault(a => Nodes.ContainsKey(a.to));
                if (line != null)
                {
                    // For fork F → A → J → N, the inner call moves from A to J and the outer from
                    // J to N; if the inner call gives "-1", the outer finds no lines for it and
                    // also gives "-1".
                    return Nodes[nodeId].type == FlowNode.FORK ? GetNextNodeId(GetNextNodeId(line.to)) : line.to;
                }
            }
            return "-1";
        }

        private static FlowNodeType GetNodeType(FlowNode node)
        {
            // Checked in this order, so a type containing both "start" and "end" counts as a start
            // node.
            if (node.type.Contains("start"))
            {
                return FlowNodeType.startround;
            }
            else if (node.type.Contains("end"))
            {
                return FlowNodeType.endround;
            }
            else if (node.type == FlowNode.FORK)
            {
                return FlowNodeType.confluence;
            }
            else if (node.type == FlowNode.JOIN)
            {
                return FlowNodeType.join;
            }
            return FlowNodeType.node;
        }

        public int GetNextNodeType()
        {
            // Enum order gives node 0, startround 1, confluence 2, join 3, endround 4.
            return (int)nextNodeType;
        }

        /// <summary>
        /// 多人节点计票,flag 1 通过、0 拒绝,staffCount 为节点处理人数。
        /// all(会签):一人拒绝即 "-1",全部通过返回下一节点;one(或签):一人通过即返回下一节点,全部拒绝为 "-1"。
        /// 未决时返回 "";已决则计数清零,驳回后再到此节点时重新计票
        /// </summary>
        public string NodeConfluence(string nodeId, int flag, int staffCount)
        {
            var node = Nodes[nodeId];
            if (flag == 1)
            {
                node.confluence_ok++;
            }
            else
            {
                node.confluence_no++;
            }
            string res;
            // Any value other than "one", null included, uses the all rule; any flag other than 1
            // counts as a rejection.
            if (node.confluence == "one")
            {
                res = node.confluence_ok > 0 ? GetNextNodeId(nodeId) : (node.confluence_no >= staffCount ? "-1" : "");
            }
            else
            {
                // Example with all and staffCount 3: the first two approvals return "", the third
                // returns the next node id, and one rejection at any point returns "-1".
                res = node.confluence_no > 0 ? "-1" : (node.confluence_ok >= staffCount ? GetNextNodeId(nodeId) : "");
            }
            if (res != "")
            {
                node.confluence_ok = 0;
                node.confluence_no = 0;
            }
            return res;
        }

        /// <summary>
        /// 驳回目标:当前节点 reject 为 "0"(上一步)时取连到它的上一节点,上一节点是开始节点则为 "";
        /// 其余("1" 回到开始、"3" 拒绝终止)返回 rejectNodeId,空即回到开始
        /// </summary>
        public string RejectNode(string rejectNodeId)
        {
            if (currentNode.reject == "0")
            {
                var line = scheme.lines.Values.FirstOrDefault(a => a.to == currentNodeId && Nodes.ContainsKey(a.from));
                if (line != null && !Nodes[line.from].type.Contains("start"))
                {
                    return line.from;
                }
            }
            return rejectNodeId ?? "";
        }

        /// <summary>
        /// 连同会签计数写回流程JSON
        /// </summary>
        public string ToSchemeJson()
        {
            return JsonConvert.SerializeObject(scheme);
        }
    }
}
