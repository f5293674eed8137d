/*
 * Reads and writes a public property of an object, chosen by name through reflection. Reads turn
 * the value into text, and writes convert the value into the property's type. Both paths look the
 * property up through GetPropertyInfo, which throws when the name is not found.
 */
using System;
using System.Reflection;

namespace BraraVik
{
    /// <summary>
    /// 属性读写辅助类
    /// </summary>
    public static class PropertyHelper
    {
        #region 读取属性

        /// <summary>
        /// 获取对象属性的值的文本
        /// </summary>
        /// <param name="o">对象</param>
        /// <param name="name">属性名</param>
        /// <returns>属性值的文本，null时为空文本</returns>
        public static string GetString(object o, string name)
        {
            return GetString(o, name, null);
        }

        /// <summary>
        /// 获取对象属性的值的文本
        /// </summary>
        /// <param name="o">对象</param>
        /// <param name="name">属性名</param>
        /// <param name="format">格式，如日期格式</param>
        /// <returns>属性值的文本，null时为空文本</returns>
        public static string GetString(object o, string name, string format)
        {
            object value = GetPropertyInfo(o, name).GetValue(o, null);
            IFormattable formattable = value as IFormattable;
            // A format is applied only to IFormattable values such as DateTime or int; a null
            // value or a string falls through to TypeHelper.GetString, where Convert.ToString
            // gives empty text for null.
            if (formattable != null && !string.IsNullOrEmpty(format))
            {
                return formattable.ToString(format, null);
            }
            return TypeHelper.GetString(value);
        }

        #endregion

        #region 设置属性

        /// <summary>
        /// 设置对象属性的值，值转换为属性的类型
        /// </summary>
        /// <param name="o">对象</param>
        /// <param name="name">属性名</param>
        /// <param name="value">值</param>
        public static void SetProperty(object o, string name, object value)
        {
            PropertyInfo pi = GetPropertyInfo(o, name);
            Type type = pi.PropertyType;
            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                // For a nullable property an empty string becomes null, so a blank date input
                // clears a DateTime? instead of failing to convert.
                if (value is string && ((string)value).Length == 0)
                {
                    value = null;
                }
                type = underlying;
            }
            if (value != null && !type.IsInstanceOfType(value))
            {
                // Convert.ChangeType parses text into the target type, e.g. "42" into int 42, and
                // throws FormatException for "abc".
                value = Convert.ChangeType(value, type);
            }
            pi.SetValue(o, value, null);
        }

        #endregion

        #region 辅助方法

        private static PropertyInfo GetPropertyInfo(object o, string name)
        {
            PropertyInfo pi = o.GetType().GetProperty(name);
            if (pi == null)
            {
                throw new Exception("属性不存在: " + name);
            }
            return pi;
        }

        #endregion
    }
}
