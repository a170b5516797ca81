/*
 * Response envelopes serialized as JSON with their lowercase names unchanged: a general result
 * with data, code and node, a failure carrying a message, and a success carrying a value.
 */
namespace Welnonex
{
    /// <summary>
    /// 接口返回结果（属性名小写，直接序列化给前端）
    /// </summary>
    public class ApiResult<T>
    {
        public bool success { get; set; }
        public string message { get; set; }
        public T data { get; set; }
        public string code { get; set; }
        public string node { get; set; }
    }

    /// <summary>
    /// 失败消息：{ success:false, message }
    /// </summary>
    public class MessageResult<T>
    {
        public MessageResult(T message)
        {
            this.message = message;
        }
        /// <summary>
        /// Left at false, the bool default, so a MessageResult reads as a failure unless a caller
        /// sets it.
        /// </summary>
        public bool success { get; set; }
        public T message { get; set; }
    }

    /// <summary>
    /// 成功值：{ success:true, value }
    /// </summary>
    public class ValueResult<T>
    {
        public ValueResult(T value)
        {
            this.value = value;
        }
        public bool success { get; set; } = true;
        public T value { get; set; }
    }
}
