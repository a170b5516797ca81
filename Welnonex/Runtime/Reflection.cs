/*
 * Sets a public property by name through reflection, converting the value to the property type
 * first.
 */
using System;
using System.Globalization;

namespace Welnonex.Runtime
{
    /// <summary>
    /// 反射工具
    /// </summary>
    public static class Reflection
    {
        /// <summary>
        /// 给对象的公共属性赋值，值转换为属性类型；属性不存在或只读时不处理
        /// </summary>
        public static void SetPropertyValue(object obj, string propertyName, object value)
        {
            var prop = obj.GetType().GetProperty(propertyName);
            if (prop == null || !prop.CanWrite)
            {
                return;
            }
            // Nullable types are unwrapped, so "5" set on an int? property becomes 5.
            var type = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
            if (value != null && !type.IsInstanceOfType(value))
            {
                // The invariant culture makes "1.5" parse as 1.5 whatever the server culture; a
                // value that cannot be converted throws.
                value = System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            prop.SetValue(obj, value);
        }
    }
}
