/*
 * Sends form posts over HTTP and reads the replies. CreatePostHttpResponse builds a URL-encoded
 * POST, writes the body and returns the server's response. getResponseString then reads that
 * response's body to the end as text.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

namespace NDolls.Core.Util
{
    public class HttpWebResponseUtility
    {
        /// <summary>
        /// Posts the parameters as an application/x-www-form-urlencoded body, each value URL-encoded
        /// in requestEncoding.
        /// </summary>
        public static HttpWebResponse CreatePostHttpResponse(string url, IDictionary<string, string> parameters, int? timeout, string userAgent, Encoding requestEncoding, CookieCollection cookies)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            if (userAgent != null)
                request.UserAgent = userAgent;
            if (timeout.HasValue)
                request.Timeout = timeout.Value;
            if (cookies != null)
            {
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(cookies);
            }
            // Only values are URL-encoded and keys are joined as given, so keys must already be
            // URL-safe. For example, {"a": "x y"} gives "a=x+y", because UrlEncode turns a space
            // into "+". A null parameters dictionary throws here.
            string body = string.Join("&", parameters.Select(p => p.Key + "=" + HttpUtility.UrlEncode(p.Value, requestEncoding)));
            // After URL-encoding the body holds only ASCII characters, so any ASCII-compatible
            // requestEncoding gives the same bytes.
            byte[] data = requestEncoding.GetBytes(body);
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }
            // GetResponse throws a WebException for error status codes. The caller owns the
            // returned response and must dispose it.
            return (HttpWebResponse)request.GetResponse();
        }

        public static string getResponseString(HttpWebResponse response)
        {
            // The reader assumes UTF-8 unless a byte order mark says otherwise, whatever charset
            // the response declares. Disposing the reader also closes the response stream.
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
