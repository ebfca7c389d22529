/*
 * DES encryption of UTF-8 text to Base64 and back, in ECB mode with PKCS7 padding. The UTF-8 bytes
 * of the key string are used directly as the DES key.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Windows;

namespace welmetix.Utils
{
    /// <summary>
    /// DES 加解密
    /// </summary>
    public class DesUtil
    {
        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="text">加密字符</param>
        /// <param name="Key">加密的key</param>
        /// <returns></returns>
        public static string Encrypt(string text, string Key)
        {
            SymmetricAlgorithm des = new DESCryptoServiceProvider();
            des.Mode = CipherMode.ECB;
            des.Padding = PaddingMode.PKCS7;


            // The key must encode to exactly 8 UTF-8 bytes. Any other length makes the Key setter
            // throw, and in Encrypt that exception reaches the caller.
            des.Key = Encoding.UTF8.GetBytes(Key);

            ICryptoTransform ct = des.CreateEncryptor();

            byte[] byt = Encoding.UTF8.GetBytes(text);
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, ct, CryptoStreamMode.Write);
            cs.Write(byt, 0, byt.Length);
            cs.FlushFinalBlock();
            cs.Close();
            // ToArray still works after the streams are closed. For example, 5 bytes of text give
            // 8 cipher bytes, which encode to 12 Base64 characters.
            return Convert.ToBase64String(ms.ToArray());
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="ciphertext">解密字符</param>
        /// <param name="Key">解密key</param>
        /// <returns></returns>
        public static string Decrypt(string ciphertext, string Key)
        {
            SymmetricAlgorithm des = new DESCryptoServiceProvider();
            des.Mode = CipherMode.ECB;
            des.Padding = PaddingMode.PKCS7;
           

            des.Key = Encoding.UTF8.GetBytes(Key);

            // The decryptor receives the generated IV, which ECB ignores. A bad key length still
            // throws at the Key assignment above, before the try.
            ICryptoTransform ct = des.CreateDecryptor(des.Key, des.IV);
            MemoryStream ms;
            CryptoStream cs;
            try
            {
                byte[] coder = Convert.FromBase64String(ciphertext);
                ms = new MemoryStream();
                cs = new CryptoStream(ms, ct, CryptoStreamMode.Write);
                cs.Write(coder, 0, coder.Length);
                cs.FlushFinalBlock();
            }
            catch (Exception ex)
            {

                // Invalid Base64, a wrong key and bad padding all return the literal "error". A
                // caller cannot tell this from a plaintext that is itself "error".
                return "error";
            }
            

            cs.Close();
            return Encoding.UTF8.GetString(ms.ToArray());
        }

    }
}
