namespace Welnonex.Flow
{
    /// <summary>
    /// 流程节点类型,由 FlowNode.type 对应而来
    /// </summary>
    public enum FlowNodeType
    {
        /// <summary>
        /// 业务节点 (node)
        /// </summary>
        node,
        /// <summary>
        /// 开始节点 (start round mix)
        /// </summary>
        startround,
        /// <summary>
        /// 会签分支节点 (fork),其后各分支的处理人一并等待处理
        /// </summary>
        confluence,
        /// <summary>
        /// 合并节点 (join)
        /// </summary>
        join,
        /// <summary>
        /// 结束节点 (end round mix)
        /// </summary>
        endround
    }
}
