using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace NShop.Funs
{
    public class Encodetool
    {
        /// <summary>
        /// Gzips the UTF-8 bytes of the text and returns them as Base64.
        /// </summary>
        public static string GZipCompressString(string value)
        {
            byte[] data = Encoding.UTF8.GetBytes(value);
            using (MemoryStream ms = new MemoryStream())
            {
                using (GZipStream zip = new GZipStream(ms, CompressionMode.Compress))
                {
                    zip.Write(data, 0, data.Length);
                }
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>
        /// The MD5 of the UTF-8 bytes as 32 lower-case hex digits.
        /// </summary>
        public static string Md5_32(string value)
        {
            using (MD5 md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(value)).Select(b => b.ToString("x2")));
            }
        }

        /// <summary>
        /// TripleDES in ECB mode with PKCS7 padding; the key is 24 ASCII characters; Base64 out.
        /// </summary>
        public static string DES3Encrypt(string data, string key)
        {
            using (TripleDES des = TripleDES.Create())
            {
                des.Key = Encoding.ASCII.GetBytes(key);
                des.Mode = CipherMode.ECB;
                des.Padding = PaddingMode.PKCS7;
                byte[] bytes = Encoding.UTF8.GetBytes(data);
                return Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }
    }
}
