// Stand-in for the head-office server, which can't be had here: it takes the uploads of
// NShop.sale.OrderTask, checks them (fields, md5, gzip, JSON) and answers "success", or an error.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Newtonsoft.Json.Linq;

namespace UploadServer
{
    public class Program
    {
        private static readonly Dictionary<string, string> DataFields = new Dictionary<string, string>
        {
            { "datatrans/uploadorder/upload", "ddxx" },
            { "datatrans/uploadgoods/upload", "spxx" },
            { "datatrans/uploadstorage/upload", "rkxx" }
        };

        /// <summary>
        /// Listens on the prefix given as the first argument, else on the ServerURL of App.config.
        /// </summary>
        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : qualevex.Param.Server.ServerURL;
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("listening on " + prefix);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string path = context.Request.Url.AbsolutePath.Substring(new Uri(prefix).AbsolutePath.Length);
                string field;
                string answer = "not found";
                if (context.Request.HttpMethod == "POST" && DataFields.TryGetValue(path, out field))
                    answer = Receive(path, field, context.Request);
                else
                    context.Response.StatusCode = 404;
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private static string Receive(string path, string field, HttpListenerRequest request)
        {
            try
            {
                Encoding gbk = Encoding.GetEncoding("GBK");
                NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(request.InputStream, gbk).ReadToEnd(), gbk);
                foreach (string name in new[] { field, "md5", "usertype", "useraccount" })
                {
                    if (string.IsNullOrEmpty(form[name]))
                        return "error: no " + name;
                }
                string data = form[field];
                string md5 = string.Concat(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(data)).Select(b => b.ToString("x2")));
                if (Decrypt(form["md5"]) != md5)
                    return "error: wrong md5";
                JArray records = JArray.Parse(Unzip(data));
                Console.WriteLine(path + " " + form["useraccount"] + " " + records.Count + " records");
                Console.WriteLine(records.ToString());
                return "success";
            }
            catch (Exception ex)
            {
                return "error: " + ex.Message;
            }
        }

        private static string Decrypt(string base64)
        {
            using (TripleDES des = TripleDES.Create())
            {
                des.Key = Encoding.ASCII.GetBytes(NShop.Funs.Constant.EncodePaswd.Substring(0, 24));
                des.Mode = CipherMode.ECB;
                des.Padding = PaddingMode.PKCS7;
                byte[] bytes = Convert.FromBase64String(base64);
                return Encoding.UTF8.GetString(des.CreateDecryptor().TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        private static string Unzip(string base64)
        {
            using (GZipStream zip = new GZipStream(new MemoryStream(Convert.FromBase64String(base64)), CompressionMode.Decompress))
            {
                return new StreamReader(zip, Encoding.UTF8).ReadToEnd();
            }
        }
    }
}
