/*
 * Sends one HTTP request and returns the response body as text, using the caller's charset both to
 * encode the form body and to decode the reply. A non-empty post string makes the request a
 * form-encoded POST; otherwise it is a GET. Passing a shared CookieContainer carries cookies
 * across calls. The result is null when the request fails, and an empty string when the status is
 * not OK.
 */
using System.Net;
using System.Text;
using System.IO;

namespace SmallCorpManage
{
    class HttpWebRequestHelper
    {
        /// <summary>
        /// 获取HttpWebRequest请求的返回内容
        /// </summary>
        /// <param name="url">请求地址</param>
        /// <param name="post">参加的参数字符串</param>
        /// <param name="charset">编码格式</param>
        /// <param name="cookieContainer">Cookie容器</param>
        /// <returns></returns>
        public static string GetXMLurl(string url, string post, string charset, CookieContainer cookieContainer)
        {
            // Uses a default timeout of 10000 ms, which is 10 seconds.
            return GetXMLurl(url, post, charset, cookieContainer, 10000);
        }

        /// <summary>
        /// 获取HttpWebRequest请求的返回内容
        /// </summary>
        /// <param name="url">请求地址</param>
        /// <param name="post">参加的参数字符串</param>
        /// <param name="charset">编码格式</param>
        /// <param name="cookieContainer">Cookie容器</param>
        /// <param name="timeout">超时设置，毫秒为单位  </param>
        /// <returns></returns>
        public static string GetXMLurl(string url, string post, string charset, CookieContainer cookieContainer, int timeout)
        {
            bool isOk = false;
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.AllowAutoRedirect = true;
            req.UserAgent = ".NET CLR 2.0.50727 (MSIE 6.0; MSIE 7.0;MSIE 8.0;Windows NT 5.2; SV1; .NET CLR 1.1.4322; Mozilla/4.0)";
            req.KeepAlive = false;
            req.Timeout = timeout;
            if (cookieContainer != null)
            {
                req.CookieContainer = cookieContainer;
            }
            // Both null and "" select GET.
            if (!string.IsNullOrEmpty(post))
            {
                //post方法的参数连接
                req.Method = "POST";
                // The text is encoded once into memory only to count its bytes, so ContentLength
                // matches the bytes written below in any charset.
                MemoryStream countStream = new MemoryStream();
                StreamWriter countWriter = new StreamWriter(countStream, Encoding.GetEncoding(charset));
                countWriter.Write(post);
                countWriter.Flush();
                long length = countStream.Length;
                countWriter.Close();
                countStream.Close();
                req.ContentType = "application/x-www-form-urlencoded";
                req.ContentLength = length;
                // This call is outside the try, so its exceptions reach the caller instead of
                // becoming null.
                Stream newStream = req.GetRequestStream();
                StreamWriter sw = new StreamWriter(newStream, Encoding.GetEncoding(charset));
                sw.Write(post);
                sw.Close();
                newStream.Close();

            }
            else
            {
                //get方法没有参数，所以不需要添加参数
                req.Method = "GET";
            }

            string text = string.Empty;

            HttpWebResponse response = null;


            try
            {
                response = (HttpWebResponse)req.GetResponse();
                isOk = true;
                // A successful non-200 status skips the read and returns the empty text.
                if (response.StatusCode != HttpStatusCode.OK) { isOk = false; }

                if (isOk)
                {
                    Stream responseStream = response.GetResponseStream();
                    // The reply is decoded with the caller's charset; the response's own encoding
                    // header is not used.
                    StreamReader reader = new StreamReader(responseStream, Encoding.GetEncoding(charset));
                    text = reader.ReadToEnd();
                    reader.Close();
                }

            }
            catch
            {
                // An unknown charset on a GET also ends here, returning null.
                return null;
            }
            finally
            {
                if (response != null)
                    response.Close();
            }


            return text;
        }
    }
}
