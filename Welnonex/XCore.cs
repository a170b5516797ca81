/*
 * Exposes process-wide settings that are read through Config on every access, with a fallback when
 * a setting is missing, plus the current Unix time taken from DateTools.
 */
namespace Welnonex
{
    /// <summary>
    /// 运行环境
    /// </summary>
    public static class XCore
    {
        public static object Lock = new object();
        /// <summary>
        /// 监听端口，环境变量WLN_PORT，默认5000
        /// </summary>
        public static int ListenPort
        {
            get
            {
                int port;
                // WLN_PORT is read again on each get. A missing or non-numeric value, such as
                // "abc", falls back to 5000.
                return int.TryParse(Config.GetConfigs("WLN_PORT"), out port) ? port : 5000;
            }
        }
        /// <summary>
        /// 当前Unix时间（秒）
        /// </summary>
        public static long NowUnix
        {
            get { return DateTools.GetUnix(); }
        }
        /// <summary>
        /// 节点名，环境变量WLN_WEBNODE
        /// </summary>
        public static string WebNode
        {
            get { return Config.GetConfigs("WLN_WEBNODE", "node"); }
        }
        /// <summary>
        /// 站点主机名，环境变量WLN_WEBHOST
        /// </summary>
        public static string WebHost
        {
            get { return Config.GetConfigs("WLN_WEBHOST", "localhost"); }
        }
    }
}
