// Stand-in support (not an outside service itself): the one JSON directory file that the stand-ins
// for DingTalk, WeChat Work and the WeChat official account read, named by the setting WLN_STUB_DIRECTORY
// (default stubs/directory.json under the content root). Read on each call; written back on creates.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Welnonex
{
    internal static class StubDirectory
    {
        private static readonly object locker = new object();

        internal static string FilePath
        {
            get
            {
                var file = Welnonex.Config.GetConfigs("WLN_STUB_DIRECTORY", "stubs/directory.json");
                return System.IO.Path.IsPathRooted(file) ? file : Welnonex.IO.PathTool.Map(file);
            }
        }

        private static JObject Load(string file)
        {
            return Welnonex.IO.FileEx.Exists(file) ? JObject.Parse(Welnonex.IO.FileEx.Read(file)) : new JObject();
        }

        /// <summary>
        /// 读取目录中的一节（dingtalk / wxwork / wx），没有时为空对象
        /// </summary>
        internal static JObject Read(string section)
        {
            lock (locker)
            {
                return Load(FilePath)[section] as JObject ?? new JObject();
            }
        }

        /// <summary>
        /// 修改目录中的一节，change 返回 true 时写回文件
        /// </summary>
        internal static void Update(string section, Func<JObject, bool> change)
        {
            lock (locker)
            {
                var file = FilePath;
                var root = Load(file);
                var node = root[section] as JObject;
                if (node == null)
                {
                    node = new JObject();
                    root[section] = node;
                }
                if (change(node))
                {
                    Welnonex.IO.FileEx.Write(file, root.ToString(Formatting.Indented));
                }
            }
        }
    }
}
