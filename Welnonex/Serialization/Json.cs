/*
 * Serializes objects with Newtonsoft.Json default settings, so property names keep their declared
 * case.
 */
using Newtonsoft.Json;

namespace Welnonex.Serialization
{
    /// <summary>
    /// JSON序列化
    /// </summary>
    public static class Json
    {
        public static string ToString(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
