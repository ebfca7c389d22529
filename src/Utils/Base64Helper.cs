/*
 * Base64 helpers for text. They encode the string's bytes in a chosen encoding (UTF-8 by default)
 * and decode back, returning the input unchanged when a conversion throws.
 */
using System;
using System.Text;

namespace welmetix.Utils
{
    public class Base64Helper
    {

        /// <summary>
        /// 编码本质上是把任意长度的2进制转为64种字符组成的文本
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string Base64Encode(string source)
        {
            return Base64Encode(Encoding.UTF8, source);
        }

        /// <summary>
        /// 指定编码格式
        /// </summary>
        /// <param name="encodeType"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string Base64Encode(Encoding encodeType, string source)
        {
            string encode = string.Empty;
            byte[] bytes = encodeType.GetBytes(source);
            try
            {
                encode = Convert.ToBase64String(bytes);
            }
            catch
            {
                // A null source throws in GetBytes above, outside the try, so it never reaches
                // this fallback.
                encode = source;
            }
            return encode;
        }

        /// <summary>
        /// 解码是把文本再转换为原来的2进制格式
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public static string Base64Decode(string result)
        {
            return Base64Decode(Encoding.UTF8, result);
        }


        public static string Base64Decode(Encoding encodeType, string result)
        {
            string decode = string.Empty;
            try
            {
                byte[] bytes = Convert.FromBase64String(result);
                decode = encodeType.GetString(bytes);
            }
            catch
            {
                // Invalid Base64, such as "abc" whose length is not a multiple of 4, returns the
                // input itself. Callers therefore cannot tell decoded text from undecodable input
                // by the result.
                decode = result;
            }
            return decode;
        }

    }
}
