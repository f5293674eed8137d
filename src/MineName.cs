/*
 * Builds relative upload paths from the local clock: a yyyyMMdd directory ending in a slash,
 * optionally followed by an HHmmssfff file name without extension.
 */
using System;

namespace BraraVik
{
    /// <summary>
    /// 上传文件命名类
    /// </summary>
    public static class MineName
    {
        #region 获取名称
        /// <summary>
        /// 以当天日期命名的目录，如 20261213/
        /// </summary>
        /// <returns>目录名，以/结尾</returns>
        public static string GetDateTimeDir()
        {
            return GetDateTimeDir(DateTime.Now);
        }

        /// <summary>
        /// 以当天日期命名的目录加上以当前时间（到毫秒）命名的文件名，如 20261213/175344123
        /// </summary>
        /// <returns>不带扩展名的路径</returns>
        public static string GetDateTimePath()
        {
            // Reading Now once keeps the directory and the file name on one instant, which two
            // separate reads around midnight would not.
            DateTime now = DateTime.Now;
            return GetDateTimeDir(now) + now.ToString("HHmmssfff");
        }

        private static string GetDateTimeDir(DateTime now)
        {
            return now.ToString("yyyyMMdd") + "/";
        }
        #endregion
    }
}
