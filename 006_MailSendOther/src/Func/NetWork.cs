/*
 * HTTP and shell helpers. Every GetUrlText overload ends in the Uri, Encoding and timeout form,
 * filling in Encoding.Default and 30 seconds; the string forms parse the URL first. CreateRequest
 * only builds and configures an HttpWebRequest and leaves sending to the caller. GetUrlImage
 * downloads into a Bitmap, CheckQQOnline reads a presence reply through GetUrlText, and OpenLink
 * hands a string to the shell. Failures come back as empty strings, nulls or silence rather than
 * exceptions.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace MailSend.Other.Func
{
    public static class NetWork
    {
        /// <summary>
        ///     GET请求URL地址并返回文本
        /// </summary>
        /// <param name="Uri">URL地址</param>
        /// <returns>URL返回的文本</returns>
        public static string GetUrlText(Uri Uri)
        {
            return GetUrlText(Uri, Encoding.Default, 30);
        }


        /// <summary>
        ///     GET请求URL地址并返回文本
        /// </summary>
        /// <param name="Uri">URL地址</param>
        /// <param name="Coding">编码方式</param>
        /// <returns>URL返回的文本</returns>
        public static string GetUrlText(Uri Uri, Encoding Coding)
        {
            return GetUrlText(Uri, Coding, 30);
        }

        /// <summary>
        ///     GET请求URL地址并返回文本
        /// </summary>
        /// <param name="Uri">URL地址</param>
        /// <param name="TimeOut">连接超时时间(s)</param>
        /// <returns>URL返回的文本</returns>
        public static string GetUrlText(Uri Uri, int TimeOut)
        {
            return GetUrlText(Uri, Encoding.Default, TimeOut);
        }

        /// <summary>
        ///     GET请求URL地址并返回文本
        /// </summary>
        /// <param name="Uri">URL地址</param>
        /// <param name="Coding">编码方式</param>
        /// <param name="TimeOut">连接超时时间(s)</param>
        /// <returns>URL返回的文本</returns>
        public static string GetUrlText(Uri Uri, Encoding Coding, int TimeOut)
        {
            // Stays empty on every failure and for non-text content, so an empty result can't be
            // told apart from an empty page.
            var HtmlText = "";
            try
            {
                var Request = (HttpWebRequest) WebRequest.Create(Uri);
                Request.Accept = "text/html,*/*";
                Request.Headers.Add("Accept-Encoding", "deflate");
                // A server that honours the header answers compressed; this unpacks it.
                Request.AutomaticDecompression = DecompressionMethods.Deflate;
                Request.Headers.Add("Accept-Language", "zh-CN,zh;q=0.8");
                Request.KeepAlive = true;
                Request.UserAgent = "Mozilla/5.0 (compatible; MSIE 9.0; Windows NT 6.1; Trident/5.0)";
                // With no container, cookies in the response are neither kept nor sent again.
                Request.CookieContainer = null;
                // Seconds to milliseconds: the default 30 becomes 30000.
                Request.Timeout = TimeOut*1000;
                // GetResponse throws WebException for error statuses such as 404 as well as for
                // timeouts; the catch below turns all of these into an empty string.
                using (var Response = Request.GetResponse())
                {
                    var ContentType = Response.ContentType;
                    if (!ContentType.StartsWith("text/", StringComparison.OrdinalIgnoreCase)
                        && ContentType.IndexOf("javascript", StringComparison.OrdinalIgnoreCase) < 0)
                    {
                        HtmlText = "";
                    }
                    else
                    {
                        // The body is decoded with Coding alone; a charset in the Content-Type
                        // header is not consulted.
                        using (var sr = new StreamReader(Response.GetResponseStream(), Coding))
                        {
                            HtmlText = sr.ReadToEnd();
                        }
                    }
                }
            }
            catch
            {
                HtmlText = "";
            }
            return HtmlText;
        }

        /// <summary>
        ///     GET请求URL地址并返回文本
        /// </summary>
        /// <param name="Url">URL地址</param>
        /// <returns>URL返回的文本</returns>
        public static string GetUrlText(string Url)
        {
            return GetUrlText(Url, Encoding.Default, 30);
        }

        /// <summary>
        ///     GET请求URL地址并返回文本
        /// </summary>
        /// <param name="Url">URL地址</param>
        /// <param name="Coding">编码方式</param>
        /// <returns>URL返回的文本</returns>
        public static string GetUrlText(string Url, Encoding Coding)
        {
            return GetUrlText(Url, Coding, 30);
        }

        /// <summary>
        ///     GET请求URL地址并返回文本
        /// </summary>
        /// <param name="Url">URL地址</param>
        /// <param name="TimeOut">连接超时时间(s)</param>
        /// <returns>URL返回的文本</returns>
        public static string GetUrlText(string Url, int TimeOut)
        {
            return GetUrlText(Url, Encoding.Default, TimeOut);
        }

        /// <summary>
        ///     GET请求URL地址并返回文本
        /// </summary>
        /// <param name="Url">URL地址</param>
        /// <param name="Coding">编码方式</param>
        /// <param name="TimeOut">连接超时时间(s)</param>
        /// <returns>URL返回的文本</returns>
        public static string GetUrlText(string Url, Encoding Coding, int TimeOut)
        {
            Uri Uri;
            try
            {
                // A null or malformed Url lands in the catch and yields null, unlike the Uri form,
                // which reports failure as an empty string.
                Uri = new Uri(Url);
            }
            catch
            {
                return null;
            }
            return GetUrlText(Uri, Coding, TimeOut);
        }

        /// <summary>
        ///     创建请求
        /// </summary>
        /// <param name="Url">URL地址</param>
        /// <param name="Method">请求方式GET,POST</param>
        /// <returns>当前请求类</returns>
        public static HttpWebRequest CreateRequest(string Url, string Method)
        {
            return CreateRequest(Url, Method, "");
        }

        /// <summary>
        ///     创建请求类
        /// </summary>
        /// <param name="Url">URL地址</param>
        /// <param name="Method">请求方式GET,POST</param>
        /// <param name="BaseUrl">URL来源</param>
        /// <returns>当前请求类</returns>
        public static HttpWebRequest CreateRequest(string Url, string Method, string BaseUrl)
        {
            // Returns an unsent request, or null if building it throws: a malformed URL, a scheme
            // whose request is not an HttpWebRequest, or a null Method.
            try
            {
                //创建请求
                var Request = (HttpWebRequest) WebRequest.Create(Url);
                Request.AllowAutoRedirect = true;
                // Up to 9 redirects are followed inside GetResponse before it fails.
                Request.MaximumAutomaticRedirections = 9;
                Request.Timeout = 30000; //30s
                Request.Method = Method.ToUpper();
                // A POST body goes out at once instead of after a 100-Continue reply; the setting
                // lives on the ServicePoint, which requests to the same host share.
                Request.ServicePoint.Expect100Continue = false;
                //添加请求头
                Request.Accept = "text/html, application/xhtml+xml, */*";
                Request.Headers.Add("Accept-Language", "zh-Hans-CN,zh-Hans;q=0.5");
                Request.Headers.Add("Accept-Charset", "utf-8,GBK;q=0.7,*;q=0.3");
                Request.Headers.Add("Accept-Encoding", "deflate");
                Request.AutomaticDecompression = DecompressionMethods.Deflate;
                Request.UserAgent = "Mozilla/5.0 (compatible; MSIE 9.0; Windows NT 6.1; Trident/5.0)";
                // No Referer is sent when CharVal.NullOrEmpty reports BaseUrl as empty, as with
                // the "" passed by the two-argument overload.
                if (!CharVal.NullOrEmpty(BaseUrl))
                {
                    Request.Referer = BaseUrl;
                }
                if (Method.ToUpper() == "POST")
                {
                    // Only the header is set; the caller writes the form body to the request
                    // stream before reading the response.
                    Request.ContentType = "application/x-www-form-urlencoded";
                }
                return Request;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        ///     Url编码
        /// </summary>
        /// <param name="Str"></param>
        /// <returns></returns>
        public static string GetUrlEncode(string Str)
        {
            return GetUrlEncode(Str, Encoding.UTF8);
        }

        /// <summary>
        ///     Url编码
        /// </summary>
        /// <param name="Str"></param>
        /// <param name="encoding">编码类型</param>
        /// <returns></returns>
        public static string GetUrlEncode(string Str, Encoding encoding)
        {
            // Spaces become + and other unsafe bytes become lowercase %xx in the chosen encoding:
            // "a b" gives "a+b", and in UTF-8 "中" gives "%e4%b8%ad".
            return HttpUtility.UrlEncode(Str, encoding);
        }

        /// <summary>
        ///     打开网站
        /// </summary>
        /// <param name="Url"></param>
        public static void OpenLink(string Url)
        {
            // The cast selects the object overload; without it the call would resolve to this
            // method again and recurse.
            OpenLink((object) Url);
        }

        /// <summary>
        ///     打开连接
        /// </summary>
        /// <param name="Url">地址URL</param>
        public static void OpenLink(object Url)
        {
            try
            {
                // Process.Start with a string opens it through the shell, so a URL goes to the
                // default browser; a null Url or a start failure is swallowed.
                Process.Start(Url.ToString());
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        ///     获取网络图片
        /// </summary>
        /// <param name="Url">URL</param>
        /// <returns>处理后的图片数据信息</returns>
        public static Image GetUrlImage(string Url)
        {
            // Declared outside the try so the finally block can close whatever was opened.
            WebResponse Response = null;
            Stream Stream = null;
            try
            {
                var Request = (HttpWebRequest) WebRequest.Create(Url);
                Response = Request.GetResponse();
                // A non-image type returns null, and the finally block still closes the response.
                if (!Response.ContentType.ToLower().StartsWith("image/"))
                {
                    return null;
                }
                Stream = Response.GetResponseStream();
                // The image reads its stream for as long as it lives, and the response stream is
                // closed below, so the data is copied to a memory stream that stays open.
                var Data = new MemoryStream();
                Stream.CopyTo(Data);
                // Data that is not a readable image throws in the Bitmap constructor and falls to
                // the last catch.
                return new Bitmap(Data);
            }
            catch (WebException)
            {
                return null;
            }
            catch (IOException)
            {
                return null;
            }
            catch
            {
                return null;
            }
            finally
            {
                // Both are closed on every path, including the successful return; the image
                // keeps its own copy of the data.
                if (Stream != null)
                {
                    Stream.Close();
                }
                if (Response != null)
                {
                    Response.Close();
                }
            }
        }

        /// <summary>
        ///     检测QQ是否在线
        /// </summary>
        /// <param name="QQNumStr">QQ号码</param>
        /// <returns>在线返回true,不在线返回false</returns>
        public static bool CheckQQOnline(string QQNumStr)
        {
            // Accepts 5 to 12 digits with no leading zero: "10001" matches, while "01234" and
            // "1234" don't.
            var Reg = new Regex("^[1-9][0-9]{4,11}$");
            if (Reg.IsMatch(QQNumStr))
            {
                // The tick count makes each request URL unique.
                var RequestText =
                    GetUrlText("http://webpresence.qq.com/getonline?Type=1&" + QQNumStr + ":&t=" +
                               DateTime.Now.Ticks);
                if (RequestText != null)
                {
                    // Only this exact reply gives false. An invalid number, a failed request
                    // (empty text) or any other reply falls through to true.
                    if (RequestText == "online[0]=0;")
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
