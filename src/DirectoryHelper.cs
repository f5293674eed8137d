using System.IO;

namespace BraraVik
{
    /// <summary>
    /// 目录辅助类
    /// </summary>
    public static class DirectoryHelper
    {
        #region 创建目录
        /// <summary>
        /// 创建文件所在的目录（不存在时）
        /// </summary>
        /// <param name="path">文件的物理路径</param>
        public static void CreateDir(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
        }
        #endregion
    }
}
