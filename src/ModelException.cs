using System;

namespace BraraVik
{
    /// <summary>
    /// Model拒绝属性值时抛出的异常，Message为提示信息
    /// </summary>
    public class ModelException : Exception
    {
        #region 构造方法
        /// <summary>
        /// 构造 ModelException 类
        /// </summary>
        /// <param name="message">提示信息</param>
        public ModelException(string message)
            : base(message)
        { }
        #endregion
    }
}
