/*
 * Sends blocking HTTP requests through HttpWebRequest and returns the response body as text. Both
 * methods add a non-empty token as a ?token= query parameter. Failures are logged rather than
 * thrown. Post writes a UTF-8 JSON body and decodes the reply bytes gathered by ReadFully.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Nova.LCT.GigabitSystem.Log;

namespace LCT.Utils.Helpers
{
    /// <summary>
    /// 请求Http类
    /// </summary>
    public static class HttpHelper
    {
        /// <summary>
        /// 请求get方法
        /// </summary>
        /// <param name="url"></param>
        /// <param name="token"></param>
        /// <param name="method">Get方式请求填Get</param>
        /// <param name="contentType">请求的ContentType</param>
        /// <returns></returns>
        public static string HttpGet(string url, string token, string method = "GET", string contentType = "application/json")
        {
            string result = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(token))
                {
                    // The token is appended as is, without URL encoding.
                    url = url + "?token=" + token;
                }
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                // 20 s for the whole request; Post allows 10 s.
                request.Timeout = 20000;
                request.Method = method;
                request.ContentType = contentType;
                // Non-success status codes surface as a WebException and land in the catch.
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                // The reader assumes UTF-8 unless the body starts with a byte order mark.
                StreamReader sr = new StreamReader(response.GetResponseStream());
                result = sr.ReadToEnd();
                response.Close();
                return result;
            }
            catch (Exception ex)
            {
                SystemLogCtrl.Error("Get失败！: " + ex.Message);
                // Still empty unless the failure came after the body was read.
                return result;
            }
        }

        /// <summary>
        /// post请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="paramString"></param>
        /// <returns></returns>
        public static string Post(string url, string paramString, string token = "")
        {
            try
            {
                string result = string.Empty;
                byte[] byteArray = Encoding.UTF8.GetBytes(paramString);

                if (!string.IsNullOrEmpty(token))
                {
                    url = url + "?token=" + token;
                }

                WebRequest webRequest = WebRequest.Create(url);
                webRequest.Method = "POST";
                // Taken from the encoded bytes rather than the string length, so multi-byte
                // characters are counted correctly.
                webRequest.ContentLength = byteArray.Length;
                webRequest.ContentType = "application/json";
                webRequest.Timeout = 10000;

                using (Stream reqstream = webRequest.GetRequestStream())
                {
                    reqstream.Write(byteArray, 0, byteArray.Length);
                    reqstream.Close();
                }

                using (HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse())
                {
                    Stream str = response.GetResponseStream();
                    byte[] bytes = ReadFully(str);
                    str.Close();
                    result = Encoding.UTF8.GetString(bytes);
                }
                return result;
            }
            catch (Exception ex)
            {
                SystemLogCtrl.Error("Post失败！: " + ex.Message);
                // Post gives an empty string for every failure, so it cannot be told apart from an
                // empty body.
                return string.Empty;
            }
        }

        /// <summary>
        /// 用于将stream转换成Byte[]
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static byte[] ReadFully(Stream stream)
        {
            // Copies in 512-byte chunks until Read reports no data, then returns everything read.
            // The stream is left open for the caller.
            byte[] buffer = new byte[512];
            using (MemoryStream ms = new MemoryStream())
            {
                while (true)
                {
                    int read = stream.Read(buffer, 0, buffer.Length);
                    if (read <= 0)
                        return ms.ToArray();
                    ms.Write(buffer, 0, read);
                }
            }
        }
    }
}
