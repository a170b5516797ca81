namespace Welnonex.Flow
{
    /// <summary>
    /// 流程节点配置
    /// </summary>
    public class FlowNode
    {
        /// <summary>
        /// 开始类型节点
        /// </summary>
        public const string START = "start round mix";
        /// <summary>
        /// 结束类型节点
        /// </summary>
        public const string END = "end round mix";
        /// <summary>
        /// 业务类型节点
        /// </summary>
        public const string NODE = "node";
        /// <summary>
        /// 判断类型节点
        /// </summary>
        public const string FORK = "fork";
        /// <summary>
        /// 合并类型节点
        /// </summary>
        public const string JOIN = "join";
        /// <summary>
        /// 节点ID
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// 节点标题
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 节点类型
        /// </summary>
        public string type { get; set; }
        /// <summary>
        /// 通知类型
        /// </summary>
        public string notify { get; set; }
        /// <summary>
        /// 执行类型
        /// </summary>
        public string mode { get; set; }
        /// <summary>
        /// 执行员工
        /// </summary>
        public string staff { get; set; }
        /// <summary>
        /// 执行员工名称
        /// </summary>
        public string names { get; set; }
        /// <summary>
        /// 审核不通过时的处理
        /// </summary>
        public string reject { get; set; }
        /// <summary>
        /// 审核策略,OR或
        /// </summary>
        public string confluence { get; set; }
        /// <summary>
        /// 如会签模式,审核通过数量
        /// </summary>
        public int confluence_ok { get; set; }
        /// <summary>
        /// 如会签模式,审核拒绝数量
        /// </summary>
        public int confluence_no { get; set; }
        /// <summary>
        /// 往左坐标
        /// </summary>
        public int left { get; set; }
        /// <summary>
        /// 往顶部坐标
        /// </summary>
        public int top { get; set; }
        /// <summary>
        /// 宽度
        /// </summary>
        public int width { get; set; }
        /// <summary>
        /// 高度
        /// </summary>
        public int height { get; set; }
        /// <summary>
        /// 转交状态
        /// </summary>
        public bool alt { get; set; }
    }

    /// <summary>
    /// Designation targets for a node, held as three separate arrays of users, roles and
    /// organizations. Any array left unset is null.
    /// </summary>
    public class Nodedesignatedata
    {
        /// <summary>
        /// 定岗
        /// </summary>
        public string[] users { get; set; }
        /// <summary>
        /// 定角色
        /// </summary>
        public string[] roles { get; set; }
        /// <summary>
        /// 定机构
        /// </summary>
        public string[] orgs { get; set; }
    }
}
