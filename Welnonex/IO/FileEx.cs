/*
 * UTF-8 text file helpers that treat a missing file as empty on read.
 */
using System.IO;
using System.Text;

namespace Welnonex.IO
{
    /// <summary>
    /// 文件读写（UTF-8）
    /// </summary>
    public static class FileEx
    {
        public static bool Exists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// 读取文本，文件不存在时返回空串
        /// </summary>
        public static string Read(string path)
        {
            return File.Exists(path) ? File.ReadAllText(path, Encoding.UTF8) : "";
        }

        /// <summary>
        /// 写入文本，目录不存在时创建
        /// </summary>
        public static void Write(string path, string content)
        {
            var dir = Path.GetDirectoryName(path);
            // GetDirectoryName returns "" for a bare file name, so nothing is created and the file
            // lands in the current directory.
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }
            // Overwrites any existing file, writes no byte order mark, and null content gives an
            // empty file.
            File.WriteAllText(path, content ?? "", new UTF8Encoding(false));
        }
    }
}
