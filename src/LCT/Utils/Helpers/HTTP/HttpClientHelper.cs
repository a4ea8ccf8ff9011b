/*
 * Wraps HttpWebRequest to send GET, POST and PUT calls, most with UTF-8 JSON bodies, and returns
 * the response body as a string. Every public method builds a fresh request and passes it through
 * HttpCer, which attaches the client certificate once SetCert509 has loaded one. Each method then
 * sets the verb, headers and body and hands the request to HttpResponseResult. HttpResponseResult
 * reads the body only for 2xx statuses; it logs and returns null for other statuses or a
 * WebException. The certificate and the haveCer flag are instance state shared by every request
 * made through one helper, so SetCert509 must run before the requests that need it.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Text;
using Newtonsoft.Json;
using Nova.LCT.GigabitSystem.Log;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace LCT.Utils.Helpers.HTTP
{
    public class HttpClientHelper
    {
        /// <summary>
        /// Get请求
        /// </summary>
        /// <param name="url">url</param>
        /// <param name="token">请求的token</param>
        /// <returns></returns>
        public string Get(string url, string token = "")
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            // HttpCer must run before the request is sent; until SetCert509 has been called it
            // leaves the request unchanged.
            HttpCer(request);
            request.Method = "Get";

            // A null or empty token sends no Authorization header; otherwise the header value is
            // "Bearer " followed by the token.
            if (!String.IsNullOrEmpty(token))
            {
                request.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + token);
            }

            // Callers must handle null, which stands for any failed status or WebException.
            return HttpResponseResult(request);
        }


        /// <summary>
        /// 带有body的Get请求
        /// </summary>
        /// <param name="url">请求URL</param>
        /// <param name="body">请求body</param>
        /// <returns></returns>
        public string GetByBody(string url, string body)
        {
            // Builds a GET that carries a JSON body; the body must be fully written before
            // HttpResponseResult calls GetResponse.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            HttpCer(request);
            request.Method = "GET";
            request.ContentType = "application/json";
            //设置body的内容
            byte[] bs = Encoding.UTF8.GetBytes(body);
            // ContentLength is the UTF-8 byte count, not the character count, so one CJK character
            // counts as 3 bytes.
            request.ContentLength = bs.Length;
            // Exceptions from opening or writing the request stream are not caught here and reach
            // the caller, unlike failures inside HttpResponseResult.
            using (Stream reqStream = request.GetRequestStream())
            {
                reqStream.Write(bs, 0, bs.Length);
                reqStream.Close();
            }
            return HttpResponseResult(request);
        }


        /// <summary>
        /// 带有body和header的Get请求
        /// </summary>
        /// <param name="url">请求URL</param>
        /// <param name="body">请求body</param>
        /// <returns></returns>
        public string GetByBodyAndHeader(string url, string body)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            HttpCer(request);
            request.Method = "GET";
            // Same flow as GetByBody, plus a fixed Device-Key header with the value "All".
            request.Headers["Device-Key"] = "All";
            request.ContentType = "application/json";
            //设置body的内容
            byte[] bs = Encoding.UTF8.GetBytes(body);
            request.ContentLength = bs.Length;
            using (Stream reqStream = request.GetRequestStream())
            {
                reqStream.Write(bs, 0, bs.Length);
                reqStream.Close();
            }
            return HttpResponseResult(request);
        }

        /// <summary>
        /// Posts content as a UTF-8 JSON body without any Authorization header.
        /// </summary>
        public string Post(string url, string content)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            HttpCer(request);
            request.Method = "POST";
            request.ContentType = "application/json";
            //设置编写input的内容
            byte[] bs = Encoding.UTF8.GetBytes(content);
            request.ContentLength = bs.Length;
            using (Stream reqStream = request.GetRequestStream())
            {
                reqStream.Write(bs, 0, bs.Length);
                reqStream.Close();
            }

            return HttpResponseResult(request);
        }


        public string Post(string url, string content, string token)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            HttpCer(request);
            request.Method = "POST";
            request.ContentType = "application/json";
            // Unlike Get and PUT, the token is sent exactly as given, with no "Bearer " prefix, so
            // the caller supplies the full header value.
            request.Headers.Add("Authorization", token);
            //设置编写input的内容
            byte[] bs = Encoding.UTF8.GetBytes(content);
            request.ContentLength = bs.Length;
            using (Stream reqStream = request.GetRequestStream())
            {
                reqStream.Write(bs, 0, bs.Length);
                reqStream.Close();
            }

            return HttpResponseResult(request);
        }
        /// <summary>
        /// Sends a POST with no body and no ContentType; only the raw token goes into the
        /// Authorization header.
        /// </summary>
        public string PostLoad(string url, string token)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            HttpCer(request);
            request.Method = "POST";
            request.Headers.Add("Authorization", token);
            return HttpResponseResult(request);
        }

        /// <summary>
        /// 特殊接口ConnectID
        /// </summary>
        /// <param name="url"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public string PostAddHeaders(string url, string content)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            HttpCer(request);
            request.Method = "POST";
            request.ContentType = "application/json";
            // Adds a fixed Device-ID header with the value "ALL"; otherwise this matches the
            // two-argument Post.
            request.Headers.Add("Device-ID", "ALL");
            //设置编写input的内容
            byte[] bs = Encoding.UTF8.GetBytes(content);
            request.ContentLength = bs.Length;
            using (Stream reqStream = request.GetRequestStream())
            {
                reqStream.Write(bs, 0, bs.Length);
                reqStream.Close();
            }

            return HttpResponseResult(request);
        }

        /// <summary>
        /// PUT 请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public string PUT(string url, string content, string token = "")
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            HttpCer(request);
            request.Method = "PUT";
            request.ContentType = "application/json";

            // Token handling matches Get: an empty token omits the header, and a non-empty one is
            // prefixed with "Bearer ".
            if (!String.IsNullOrEmpty(token))
            {
                request.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + token);
            }

            //设置编写input的内容
            byte[] bs = Encoding.UTF8.GetBytes(content);
            request.ContentLength = bs.Length;
            using (Stream reqStream = request.GetRequestStream())
            {
                reqStream.Write(bs, 0, bs.Length);
                reqStream.Close();
            }

            return HttpResponseResult(request);
        }

        /// <summary>
        /// 获取请求结果
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private string HttpResponseResult(HttpWebRequest request)
        {
            //设置接收返回的结果
            try
            {
                // The using block disposes the response on every path, including the null return
                // for a non-2xx status.
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    // Only statuses 200 through 299 count as success; a 204, for example, returns
                    // an empty string rather than null.
                    if ((int)response.StatusCode >= 200 && (int)response.StatusCode < 300)
                    {
                        using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                        {
                            return reader.ReadToEnd();
                        }
                    }

                    // Reached only when GetResponse returns a response outside the 2xx range
                    // without throwing.
                    SystemLogCtrl.Error("HttpClientHelper >> HttpResponseResult >> 请求失败，状态码：" + response.StatusCode);

                    return null;
                }
            }
            catch (WebException ex)
            {
                // Only WebException is caught, so callers get null for network errors and for
                // error statuses that GetResponse reports by throwing; other exception types
                // propagate.
                SystemLogCtrl.Error("HttpClientHelper >> HttpResponseResult >> 请求过程中出现错误：" + ex.Message);
                return null;
            }
        }


        /// <summary>
        /// http证书
        /// </summary>
        X509Certificate2 _cert509 = null;
        /// <summary>
        /// Set by SetCert509 and never cleared, so after the first call every later request carries
        /// _cert509.
        /// </summary>
        bool haveCer = false;

        /// <summary>
        /// 设置证书
        /// </summary>
        /// <param name="buffer">证书数据</param>
        public void SetCert509(byte[] buffer)
        {
            // Each call replaces the stored certificate, which is loaded from the raw certificate
            // bytes in buffer.
            haveCer = true;
            _cert509 = new X509Certificate2(buffer);
            // ServicePointManager is process-wide, so this callback governs server certificate
            // checks for every HttpWebRequest in the process; it accepts a server certificate only
            // when there are no SSL policy errors.
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) =>
            {
                return sslPolicyErrors == SslPolicyErrors.None;
            };
        }

        /// <summary>
        /// 设置证书
        /// </summary>
        /// <param name="client"></param>
        private void HttpCer(HttpWebRequest client)
        {
            // Without a loaded certificate, requests go out with no client certificate.
            if (!haveCer)
                return;

            if (client.ClientCertificates == null)
            {
                client.ClientCertificates = new X509CertificateCollection();
            }

            // Each request gets the same X509Certificate2 instance added once, because HttpCer is
            // called exactly once per request.
            client.ClientCertificates.Add(_cert509);
        }
    }
}
