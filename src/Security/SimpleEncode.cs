/*
 * Reversibly scrambles text. It URL-encodes the text, then replaces each resulting character with
 * the one a fixed number of places further along a configurable character set, wrapping at the
 * end. Decode shifts backwards by the same amount and URL-decodes the result, so a value
 * round-trips only when both sides use the same Characters and Offset. Both directions look
 * characters up through FromString, so any character missing from the set makes them throw.
 */
using System;
using System.Web;

namespace BraraVik.Security
{
    /// <summary>
    /// 密码混淆编码处理类
    /// </summary>
    public class SimpleEncode
    {
        #region 构造方法
        /// <summary>
        /// 构造 SimpleEncode 类
        /// </summary>
        public SimpleEncode()
        { }
        /// <summary>
        /// 构造 SimpleEncode 类
        /// </summary>
        /// <param name="characters">混淆字符集</param>
        public SimpleEncode(string characters)
        {
            Characters = characters;
        }
        /// <summary>
        /// 构造 SimpleEncode 类
        /// </summary>
        /// <param name="offset">混淆偏移数</param>
        public SimpleEncode(int offset)
        {
            Offset = offset;
        }
        /// <summary>
        /// 构造 SimpleEncode 类
        /// </summary>
        /// <param name="characters">混淆字符集</param>
        /// <param name="offset">混淆偏移数</param>
        public SimpleEncode(string characters, int offset)
        {
            Characters = characters;
            Offset = offset;
        }
        #endregion

        #region 构造字段
        /// <summary>
        /// Default character set, where each character's position is its code. Only the first
        /// occurrence of a repeated character counts, because FromString uses IndexOf.
        /// </summary>
        private string _characters = "FGUD12EuvIJKbc6efgPzAVW9a034wxCRdklmXBrstLH8nySThij7MNOopq5QYZ~!@$^*()_`-={}[]:\"\\;'<>,./|#%&+";
        /// <summary>
        /// Characters:混淆字符集
        /// </summary>
        public string Characters
        {
            get { return _characters; }
            set { _characters = value; }
        }
        /// <summary>
        /// Length:混淆字符集的混淆字符个数
        /// </summary>
        public int Length
        {
            get
            {
                if (this.Characters != null)
                    return this.Characters.Length;
                return 0;
            }
        }
        private int _offset = 8;
        /// <summary>
        /// Offset:混淆偏移数
        /// </summary>
        public int Offset
        {
            get
            {
                // Clamps the offset to at most Length - 1. For offsets from 0 up, index + Offset
                // then stays below 2 × Length, so the single wrap in Encode is enough. Reading
                // this with Characters null throws.
                if (_offset < Characters.Length)
                    return _offset;
                return Characters.Length - 1;
            }
            set { _offset = value; }
        }
        #endregion

        #region 实现混淆编码

        /// <summary>
        /// 加密文本明码
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public string Encode(string str)
        {
            str = HttpUtility.UrlEncode(str);
            string strOut = "";
            for (int x = 0; x < str.Length; x++)
            {
                char ch = str[x];
                // Shifts forward and wraps once. For example, with a 10-character set and Offset
                // 8, index 5 gives 13, which wraps to 3.
                int k = this.FromString(ch) + this.Offset;
                if (k >= this.Length)
                    k -= this.Length;
                strOut += this.Characters[k];

            }
            return strOut;
        }

        /// <summary>
        /// 解密加密后的文本
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public string Decode(string str)
        {
            string strOut = "";
            for (int x = 0; x < str.Length; x++)
            {
                char ch = str[x];
                // Inverse shift: with the same 10-character set and Offset 8, index 3 gives -5,
                // which wraps to 5 and recovers the original character.
                int k = this.FromString(ch) - this.Offset;
                if (k < 0)
                    k += this.Length;
                strOut += this.Characters[k];

            }
            strOut = HttpUtility.UrlDecode(strOut);
            return strOut;
        }
        #endregion


        #region 辅助方法
        /// <summary>
        /// 获取字符对应的索引
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public int FromString(char ch)
        {
            int i = 0;
            // Rejects any character outside the set. In Encode this includes any character of the
            // URL-encoded text, such as '%' or '+', that the set lacks.
            if (this.Characters.Contains(ch.ToString()))
            {
                i = this.Characters.IndexOf(ch);
            }
            else
                throw new Exception("字符集中没有的字符: \"" + ch.ToString() + "\"");
            return i;
        }

        #endregion
    }
}
