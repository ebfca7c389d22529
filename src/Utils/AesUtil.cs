/*
 * AES-128 helpers built on RijndaelManaged. The byte-level Encrypt and Decrypt take an AesModel,
 * turn its string key and IV into exactly 16 bytes each, and run the data through a CryptoStream;
 * they return null when the transform throws. The string overloads fix ECB mode with PKCS7
 * padding, convert UTF-8 text to and from Base64, and map a null result to an empty string.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace welmetix.Utils
{
    public class AesUtil
    {
        /// <summary>
        /// Parameter bag for the byte-level methods; Key and IV are strings that get padded or cut
        /// to 16 UTF-8 bytes.
        /// </summary>
        public class AesModel
        {
            public byte[] Data { get; set; }
            public string Key { get; set; }
            public string IV { get; set; }  // 16 bytes
            public CipherMode Mode { get; set; }
            public PaddingMode Padding { get; set; }
        }
        public static byte[] Encrypt(AesModel aesModel)
        {
            byte[] aesKey = new byte[16];
            // Padding with spaces and then copying the first 16 bytes fixes the key length. "abc"
            // becomes "abc" plus 13 spaces, and a 20-character key keeps only its first 16 bytes;
            // a multibyte UTF-8 character can be split at the cut. A null Key throws here, outside
            // the try.
            byte[] tempKey = Encoding.UTF8.GetBytes(aesModel.Key.PadRight(aesKey.Length));
            Array.Copy(tempKey, aesKey, aesKey.Length);

            byte[] aesIV = new byte[16];
            // The IV is normalised the same way. In ECB mode, which the string overloads use, the
            // IV is set but takes no part in the transform.
            byte[] tempIV = Encoding.UTF8.GetBytes(aesModel.IV.PadRight(aesIV.Length));
            Array.Copy(tempIV, aesIV, aesIV.Length);

            RijndaelManaged aes = new RijndaelManaged();
            aes.Mode = aesModel.Mode;
            aes.Padding = aesModel.Padding;
            aes.Key = aesKey;
            aes.IV = aesIV;

            byte[] dataBytes = null;
            try
            {
                using (MemoryStream outputStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(outputStream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(aesModel.Data, 0, aesModel.Data.Length);
                        // FlushFinalBlock writes the last padded block, so ToArray must come after
                        // it. With PKCS7, 5 input bytes give 16 output bytes and 16 input bytes
                        // give 32.
                        cryptoStream.FlushFinalBlock();
                        dataBytes = outputStream.ToArray();
                    }
                }
            }
            catch
            {
             
            }
            // Null when the transform threw, for example with PaddingMode.None and data that is
            // not a multiple of 16 bytes.
            return dataBytes;
        }
        public static byte[] Decrypt(AesModel aesModel)
        {
            byte[] aesKey = new byte[16];
            byte[] tempKey = Encoding.UTF8.GetBytes(aesModel.Key.PadRight(aesKey.Length));
            Array.Copy(tempKey, aesKey, aesKey.Length);

            byte[] aesIV = new byte[16];
            byte[] tempIV = Encoding.UTF8.GetBytes(aesModel.IV.PadRight(aesIV.Length));
            Array.Copy(tempIV, aesIV, aesIV.Length);

            RijndaelManaged aes = new RijndaelManaged();
            aes.Mode = aesModel.Mode;
            aes.Padding = aesModel.Padding;
            aes.Key = aesKey;
            aes.IV = aesIV;

            byte[] dataBytes = null;
            try
            {
                using (MemoryStream destream = new MemoryStream(aesModel.Data))
                {
                    using (CryptoStream cryptStream = new CryptoStream(destream, aes.CreateDecryptor(), CryptoStreamMode.Read))
                    {
                        using (MemoryStream outputStream = new MemoryStream())
                        {
                            // Plaintext is copied out in 1 MiB chunks until Read returns 0. A
                            // wrong key or corrupt input typically fails the PKCS7 padding check
                            // on the last block, which throws and leaves the result null.
                            byte[] bBuffer = new byte[1048576];
                            int readCount;
                            while ((readCount = cryptStream.Read(bBuffer, 0, bBuffer.Length)) > 0)
                            {
                                outputStream.Write(bBuffer, 0, readCount);
                            }
                            dataBytes = outputStream.ToArray();
                        }
                    }
                }
            }
            catch
            {
                
            }
            return dataBytes;
        }
        public static string Encrypt(string data, string key, string iv = "")
        {
            byte[] dataBytes = Encoding.UTF8.GetBytes(data);
            // ECB with PKCS7 is fixed here, so the iv argument has no effect on the output. The
            // default empty iv becomes 16 spaces.
            byte[] resultBytes = Encrypt(new AesModel()
            {
                Data = dataBytes,
                Key = key,
                IV = iv,
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            });


            if (resultBytes == null)
            {
               
                return "";
            }
            return Convert.ToBase64String(resultBytes);

        }
        public static string Decrypt(string data, string key, string iv = "")
        {
            // FromBase64String sits outside any try, so malformed Base64 throws to the caller
            // instead of returning an empty string.
            byte[] dataBytes = Convert.FromBase64String(data);
            byte[] resultBytes = Decrypt(new AesModel()
            {
                Data = dataBytes,
                Key = key,
                IV = iv,
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            });
            if (resultBytes == null)
            {
                
                return "";
            }
            return Encoding.UTF8.GetString(resultBytes);
        }
    }
}
