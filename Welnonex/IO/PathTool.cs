/*
 * Builds file paths from segments, with Map anchoring them under the process's current directory.
 */
using System.Collections.Generic;
using System.IO;

namespace Welnonex.IO
{
    /// <summary>
    /// 路径工具
    /// </summary>
    public static class PathTool
    {
        /// <summary>
        /// 映射到当前目录（内容根目录）下，各段开头的'/'会去掉
        /// </summary>
        public static string Map(params string[] paths)
        {
            var parts = new List<string> { Directory.GetCurrentDirectory() };
            foreach (var p in paths)
            {
                // Path.Combine drops every earlier part when a later one is rooted, so without
                // trimming, Map("/wwwroot", "a.txt") would ignore the current directory; null
                // segments become "".
                parts.Add((p ?? "").TrimStart('/', '\\'));
            }
            return Path.Combine(parts.ToArray());
        }

        public static string JoinPath(params string[] paths)
        {
            return Path.Combine(paths);
        }
    }
}
