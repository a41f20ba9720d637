/*
 * Static HTTP helpers that report failure as null instead of throwing. The text-download overloads
 * all fill in defaults and lead to the Uri-based GetUrlText; besides that there is image download,
 * request building with browser-like headers, URL encoding and link opening. Two methods query
 * remote endpoints through GetUrlText and read meaning from the reply text, and GetLoaclIPAddress
 * joins fixed addresses to the local DNS result. No state is kept between calls.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;
using System.IO;
using System.Drawing;
using System.Web;
// ReSharper disable UnusedMember.Global

namespace quaravel.Func
{
    /// <summary>
    /// 包含网络操作函数的类
    /// </summary>
    public static class NetWork
    {
        /// <summary>
        /// 获取Url地址的HTML文本
        /// </summary>
        /// <param name="Uri">Url地址</param>
        /// <returns>如果成功返回HTML文本，否则返回null</returns>
        public static String GetUrlText(Uri Uri)
        {
            // The shorthand overloads default to Encoding.Default and a 30-second timeout; the
            // string overloads also go through Uri parsing first.
            return GetUrlText(Uri, Encoding.Default, 30);
        }

        /// <summary>
        /// 获取Url地址的HTML文本
        /// </summary>
        /// <param name="Uri">Url地址</param>
        /// <param name="Coding">编码方式</param>
        /// <returns>如果成功返回HTML文本，否则返回null</returns>
        public static String GetUrlText(Uri Uri, Encoding Coding)
        {
            return GetUrlText(Uri, Coding, 30);
        }

        /// <summary>
        /// 获取Url地址的HTML文本
        /// </summary>
        /// <param name="Uri">Url地址</param>
        /// <param name="TimeOut">超时时间(单位/秒)</param>
        /// <returns>如果成功返回HTML文本，否则返回null</returns>
        public static String GetUrlText(Uri Uri, Int32 TimeOut)
        {
            return GetUrlText(Uri, Encoding.Default, TimeOut);
        }

        /// <summary>
        /// 获取Url地址的HTML文本
        /// </summary>
        /// <param name="Uri">Url地址</param>
        /// <param name="Coding">编码方式</param>
        /// <param name="TimeOut">超时时间(单位/秒)</param>
        /// <returns>如果成功返回HTML文本，否则返回null</returns>
        public static String GetUrlText(Uri Uri, Encoding Coding, Int32 TimeOut)
        {
            // Resp and Read are declared outside the try so the finally block can close whatever
            // was opened before a failure.
            WebResponse Resp = null;
            StreamReader Read = null;
            try
            {
                HttpWebRequest Req = (HttpWebRequest)HttpWebRequest.Create(Uri);
                // With no CookieContainer, cookies the server sends are not kept.
                Req.CookieContainer = null;
                // TimeOut is in seconds and Timeout takes milliseconds, so 30 becomes 30000.
                Req.Timeout = TimeOut * 1000;
                // Any exception returns null, such as the WebException for a timeout, an HTTP
                // error status or an unreachable host.
                Resp = Req.GetResponse();
                if (!Resp.ContentType.ToLower().StartsWith(@"text/") && Resp.ContentType.ToLower().IndexOf(@"javascript") < 0) return null;
                // The body is decoded with the given Coding, whatever charset the server declares.
                Read = new StreamReader(Resp.GetResponseStream(), Coding);
                return Read.ReadToEnd();
            }
            catch { return null; }
            finally
            {
                // The finally block also runs after the early null return for a rejected content
                // type, so an opened response gets closed on that path too.
                if (Read != null) { Read.Close(); Read.Dispose(); Read = null; }
                if (Resp != null) { Resp.Close(); Resp = null; }
            }
        }

        /// <summary>
        /// 获取Url地址的HTML文本
        /// </summary>
        /// <param name="Url">Url地址</param>
        /// <returns>如果成功返回HTML文本，否则返回null</returns>
        public static String GetUrlText(String Url)
        {
            return GetUrlText(Url, Encoding.Default, 30);
        }

        /// <summary>
        /// 获取Url地址的HTML文本
        /// </summary>
        /// <param name="Url">Url地址</param>
        /// <param name="Coding">编码方式</param>
        /// <returns>如果成功返回HTML文本，否则返回null</returns>
        public static String GetUrlText(String Url, Encoding Coding)
        {
            return GetUrlText(Url, Coding, 30);
        }

        /// <summary>
        /// 获取Url地址的HTML文本
        /// </summary>
        /// <param name="Url">Url地址</param>
        /// <param name="TimeOut">超时时间(单位/秒)</param>
        /// <returns>如果成功返回HTML文本，否则返回null</returns>
        public static String GetUrlText(String Url, Int32 TimeOut)
        {
            return GetUrlText(Url, Encoding.Default, TimeOut);
        }

        /// <summary>
        /// 获取Url地址的HTML文本
        /// </summary>
        /// <param name="Url">Url地址</param>
        /// <param name="Coding">编码方式</param>
        /// <param name="TimeOut">超时时间(单位/秒)</param>
        /// <returns>如果成功返回HTML文本，否则返回null</returns>
        public static String GetUrlText(String Url, Encoding Coding, Int32 TimeOut)
        {
            Uri tUri;
            try
            {
                // A relative or malformed URL makes the Uri constructor throw; that becomes null
                // before any request is made.
                tUri = new Uri(Url);
            }
            catch { return null; }
            return GetUrlText(tUri, Coding, TimeOut);
        }

        /// <summary>
        /// 创建请求
        /// </summary>
        /// <param name="Url">要创建的URL</param>
        /// <param name="Method">请求方式</param>
        /// <returns>返回 HttpWebRequest 对象</returns>
        public static HttpWebRequest CreateRequest(String Url, String Method)
        {
            return CreateRequest(Url, Method, "");
        }

        /// <summary>
        /// 创建请求
        /// </summary>
        /// <param name="Url">要创建的URL</param>
        /// <param name="Method">请求方式</param>
        /// <param name="BaseUrl">Base页面URL</param>
        /// <returns>返回 HttpWebRequest 对象</returns>
        public static HttpWebRequest CreateRequest(String Url, String Method, String BaseUrl)
        {
            // The request is built and configured but not sent: the caller writes any body and
            // calls GetResponse. An invalid URL or a null Method throws inside the try and gives
            // null.
            try
            {
                HttpWebRequest Req = (HttpWebRequest)WebRequest.Create(Url);
                Req.AllowAutoRedirect = true;
                Req.MaximumAutomaticRedirections = 9;
                Req.Timeout = 30000;
                // Method is upper-cased, so "post" and "POST" both get the form content type
                // below.
                Req.Method = Method.ToUpper();
                Req.Accept = "*/*";
                if (!String.IsNullOrEmpty(BaseUrl)) Req.Referer = BaseUrl;
                Req.UserAgent = @"Mozilla/5.0 (compatible; MSIE 9.0; Windows NT 6.1; Trident/5.0)";
                if (Method.ToUpper() == @"POST") Req.ContentType = @"application/x-www-form-urlencoded";
                Req.Headers.Add("Accept-Language", "zh-CN");
                Req.Headers.Add("Accept-Charset", "GBK,utf-8");
                // Only deflate is advertised, and the matching AutomaticDecompression setting
                // inflates such bodies, so callers read plain content.
                Req.Headers.Add("Accept-Encoding", "deflate");
                Req.AutomaticDecompression = DecompressionMethods.Deflate;
                Req.Headers.Add("Cache-Control", "no-cache");

                return Req;
            }
            catch { return null; }
        }

        /// <summary>
        /// 使用UTF-8编码获取一个字符串的Url编码
        /// </summary>
        /// <param name="Str">字符串</param>
        /// <returns>返回一个Url编码</returns>
        public static String GetUrlEncode(String Str)
        {
            return GetUrlEncode(Str, Encoding.UTF8);
        }

        /// <summary>
        /// 使用指定编码方式获取一个字符串的Url编码
        /// </summary>
        /// <param name="Str">字符串</param>
        /// <param name="encoding">编码方式</param>
        /// <returns>返回一个Url编码</returns>
        public static String GetUrlEncode(String Str, Encoding encoding)
        {
            // HttpUtility.UrlEncode writes spaces as '+' and other unsafe characters as percent
            // bytes in the given encoding. With UTF-8, "a b" becomes "a+b" and "中" becomes
            // "%e4%b8%ad".
            return HttpUtility.UrlEncode(Str, encoding);
        }

        /// <summary>
        /// 将一个String数据用浏览器打开
        /// </summary>
        /// <param name="Url">Url地址</param>
        public static void OpenLink(Object Url)
        {
            // Url.ToString() lets callers pass any object. Process.Start hands the text to the
            // shell, and any failure, including a null Url, is ignored.
            try { System.Diagnostics.Process.Start(Url.ToString()); }
            catch { }
        }

        /// <summary>
        /// 获取Url地址的图像
        /// </summary>
        /// <param name="Url">Url地址</param>
        /// <returns>如果成功返回Image，否则返回null</returns>
        public static Image GetUrlImage(String Url)
        {
            WebResponse Resp = null;
            Stream Stream = null;
            try
            {
                // WebException, IOException and every other exception all give null. This includes
                // a body that is not a valid image, which makes the Bitmap constructor throw.
                HttpWebRequest Req = (HttpWebRequest)WebRequest.Create(Url);
                Resp = Req.GetResponse();
                if (!Resp.ContentType.ToLower().StartsWith(@"image/")) return null;
                Stream = Resp.GetResponseStream();
                //图像在其生存期内都要读取它的数据流，网络流在下面关闭，所以先复制到内存流
                MemoryStream Data = new MemoryStream();
                Stream.CopyTo(Data);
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
                if (Stream != null) Stream.Close();
                if (Resp != null) Resp.Close();
            }
        }

        /// <summary>
        /// 返回QQ是否在线
        /// </summary>
        /// <param name="QQNumStr">QQ号码</param>
        /// <returns>返回QQ在线状态,具体看QQ在线状态列表</returns>
        public static Boolean CheckQQOnline(String QQNumStr)
        {
            // The pattern accepts 5 to 12 digits with no leading zero: "10001" matches, while
            // "01234" and "1234" do not.
            Regex QQNumReg = new Regex(@"^[1-9][0-9]{4,11}$");
            if (QQNumReg.IsMatch(QQNumStr))
            {
                // The tick count makes each request URL different.
                String Rest = GetUrlText(@"http://webpresence.qq.com/getonline?Type=1&" + QQNumStr + @":&t=" + DateTime.Now.Ticks.ToString());
                // Only a reply exactly equal to this text counts as offline. A number that fails
                // the pattern, a failed request or any other reply leaves the result true.
                if (Rest != null) if (Rest == @"online[0]=0;") return false;
            }
            return true;
        }

        /// <summary>
        /// 获取本地所有地址列表
        /// </summary>
        /// <returns></returns>
        public static IPAddress[] GetLoaclIPAddress()
        {
            IPAddress[] LocalAddrS = null;
            IPAddress[] RetVal = null;
            try
            {
                LocalAddrS = System.Net.Dns.GetHostAddresses(System.Net.Dns.GetHostName());
            }
            catch { }

            // Two extra slots hold the fixed entries. With three DNS addresses the result has 5
            // items; if the lookup fails it holds only the 2 fixed ones.
            RetVal = new IPAddress[LocalAddrS == null ? 2 : LocalAddrS.Length + 2];
            RetVal[0] = IPAddress.Parse("0.0.0.0");
            RetVal[1] = IPAddress.Parse("127.0.0.1");
            if (LocalAddrS != null)
            {
                for (int i = 0; i < LocalAddrS.Length; i++)
                {
                    RetVal[i + 2] = LocalAddrS[i];
                }
            }
            return RetVal;
        }

        /// <summary>
        /// 获取互联网IP
        /// </summary>
        /// <returns>互联网IP</returns>
        public static IPAddress GetNetIPAddress()
        {
            String RetText = GetUrlText(@"http://www.softhost.example/validate/ipaddress.asp?time=" + Time.TimestampStr());
            IPAddress RetVal;
            // The reply is trimmed so surrounding whitespace does not fail TryParse. An empty
            // reply or text that is not an address gives null.
            if (String.IsNullOrEmpty(RetText) || !IPAddress.TryParse(RetText.Trim(), out RetVal)) return null;
            return RetVal;
        }
    }
}
