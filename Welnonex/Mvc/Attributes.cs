using System;

namespace Welnonex.Mvc
{
    /// <summary>
    /// 无需登录即可访问
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
    public class NoLoginAttribute : Attribute
    {
    }

    /// <summary>
    /// 不检查登录状态（如安装页、域名验证文件）
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
    public class LogoutAttribute : Attribute
    {
    }
}
