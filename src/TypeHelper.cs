using System;

namespace BraraVik
{
    /// <summary>
    /// 类型转换辅助类
    /// </summary>
    public static class TypeHelper
    {
        #region 转换为文本
        /// <summary>
        /// 获取值的文本
        /// </summary>
        /// <param name="value">值</param>
        /// <returns>值的文本，null时为空文本</returns>
        public static string GetString(object value)
        {
            return Convert.ToString(value);
        }
        #endregion
    }
}
