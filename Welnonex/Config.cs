/*
 * Reads settings from environment variables and exposes the database connection values as static
 * fields filled once, when DbConnectInfo is first used, so later changes to the environment are
 * not seen.
 */
using System;

namespace Welnonex
{
    /// <summary>
    /// 配置参数，全部来自环境变量
    /// </summary>
    public static class Config
    {
        /// <summary>
        /// 读取环境变量key；未设置时返回defaultValue，不返回null（设置为空串时返回空串）
        /// </summary>
        public static string GetConfigs(string key, string defaultValue = null)
        {
            var value = Environment.GetEnvironmentVariable(key);
            if (value == null)
            {
                value = defaultValue;
            }
            // With no default given, an unset variable comes back as "", so callers never receive
            // null.
            return value ?? "";
        }
    }

    /// <summary>
    /// 数据库连接信息（同名环境变量）
    /// </summary>
    public static class DbConnectInfo
    {
        public static string WLN_CONNSTR = Config.GetConfigs("WLN_CONNSTR");
        /// <summary>
        /// EF MySQL连接串，未设置时使用WLN_CONNSTR
        /// </summary>
        public static string WLN_CONNSTR_MYSQL = string.IsNullOrEmpty(Config.GetConfigs("WLN_CONNSTR_MYSQL")) ? WLN_CONNSTR : Config.GetConfigs("WLN_CONNSTR_MYSQL");
        public static string WLN_CONNSTR_TYPE = Config.GetConfigs("WLN_CONNSTR_TYPE");
        public static string WLN_CONNSTR_NAME = Config.GetConfigs("WLN_CONNSTR_NAME");
    }
}
