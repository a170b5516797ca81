/*
 * Validates a designed flow graph of nodes and lines, returning an ApiResult whose message names
 * the first rule that fails; success is set only when every rule passes. Node kinds are recognised
 * by substring of type, so "start round mix" counts as a start node. Lines contribute only their
 * from and to ids, matched against the nodes dictionary keys rather than each node's id property.
 * lines, nodes and every node's type must be non-null, or Check throws.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Welnonex.Flow
{
    /// <summary>
    /// 流程管理类
    /// </summary>
    public class FlowScheme
    {
        public string id { get; set; }
        public string code { get; set; }
        public string title { get; set; }
        public int initNum { get; set; }
        /// <summary>
        /// 流程线列表
        /// </summary>
        public Dictionary<string, FlowLine> lines { get; set; }
        /// <summary>
        /// 流程节点列表
        /// </summary>
        public Dictionary<string, FlowNode> nodes { get; set; }


        public ApiResult<string> Check()
        {
            var result = new ApiResult<string>();
            // Only membership is used, so duplicate endpoints and lines to unknown nodes are
            // ignored.
            List<string> rel_to = new List<string>();
            List<string> rel_from = new List<string>();
            foreach (var line in lines.Values)
            {
                rel_to.Add(line.to);
                rel_from.Add(line.from);
            }
            // Count rules come first: exactly one start, at least one end, then as many forks as
            // joins.
            if (nodes.Count(a => a.Value.type.Contains("start")) == 0)
            {
                result.message = "流程必须有开始节点";
            }
            else if (nodes.Count(a => a.Value.type.Contains("start")) > 1)
            {
                result.message = "流程只能有一个开始节点";
            }
            else if (nodes.Count(a => a.Value.type.Contains("end")) == 0)
            {
                result.message = "流程必须有结束节点";
            }
            else if (nodes.Count(a => a.Value.type == FlowNode.FORK) != nodes.Count(a => a.Value.type == FlowNode.JOIN))
            {
                result.message = "分支/合并节点数量必须一致";
            }
            else
            {
                // A start node needs an outgoing line and no incoming one, an end node the
                // reverse, any other node both; the first failing node in dictionary order decides
                // the message.
                foreach (var item in nodes)
                {
                    if (item.Value.type.Contains("start"))
                    {
                        if (rel_to.Contains(item.Key))
                        {
                            result.message = "禁止从其它节点流转到开始节点";
                            return result;
                        }
                        else if (!rel_from.Contains(item.Key))
                        {
                            result.message = "开始节点无法流转到下一个节点";
                            return result;
                        }
                    }
                    else if (item.Value.type.Contains("end"))
                    {
                        if (rel_from.Contains(item.Key))
                        {
                            result.message = "禁止从结束节点流转到其它节点";
                            return result;
                        }
                        else if (!rel_to.Contains(item.Key))
                        {
                            result.message = "无法流转到结束节点";
                            return result;
                        }
                    }
                    else
                    {
                        if (!rel_to.Contains(item.Key))
                        {
                            result.message = "节点 " + item.Value.name + " 未指定上一步流程";
                            return result;
                        }
                        else if (!rel_from.Contains(item.Key))
                        {
                            result.message = "节点 " + item.Value.name + " 未指定下一步流程";
                            return result;
                        }
                    }
                }
                foreach (var item in nodes)
                {
                    // Only "appoint" nodes need staff; fork and join types lack "node" and are
                    // skipped.
                    if (item.Value.type.Contains("node") && item.Value.mode == "appoint" && string.IsNullOrEmpty(item.Value.staff))
                    {
                        result.message = "节点 " + item.Value.name + " 未指定处理人员，请指定";
                        return result;
                    }
                }
                result.success = true;
                result.message = "流程检验通过";
            }
            return result;
        }
    }
}
