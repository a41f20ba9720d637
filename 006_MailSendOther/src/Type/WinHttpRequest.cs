/*
 * Sends HTTP requests through the WinHttp COM object and follows redirects by hand. Instances are
 * set up by one of the Create methods (URL, referer, method, default headers), optionally given a
 * cookie collection and extra headers, and then read with ResponseText or ResponseBody, which send
 * the request on each call. The static Get and Post take per-call options, headers and cookies,
 * return a WinHttpResponseConfig for the last hop and raise the static OutResponseLog event. Every
 * path turns off WinHttp's own redirects so each hop's cookies are stored and looked up for the
 * next hop's URL.
 */
using System;
using System.Net;
using System.Text;
using WinHttp;

namespace MailSend.Other.Type
{
    /// <summary>
    ///     基于 COM 接口 WinHttp的HTTP访问支持
    /// </summary>
    public class WinHttpRequest
    {
        /// <summary>
        ///     响应日志
        /// </summary>
        /// <param name="Response"></param>
        public delegate void DOutResponseLog(WinHttpResponseConfig Response);

        /// <summary>
        ///     请求URL
        /// </summary>
        private Uri m_RequestUri;

        /// <summary>
        ///     引用URL
        /// </summary>
        private Uri m_Referer;

        /// <summary>
        ///     Cookie集合
        /// </summary>
        private WinHttpCookieCollection m_CookieCollection;

        /// <summary>
        ///     请求方式
        /// </summary>
        private string m_Method = "GET";

        /// <summary>
        ///     请求头集合
        /// </summary>
        private WebHeaderCollection m_RequestHeaders = new WebHeaderCollection();

        /// <summary>
        ///     请求方式(GET或POST)
        /// </summary>
        public string Method
        {
            get { return m_Method; }
            // Stores the upper-case form, so "post" becomes "POST"; null or empty throws
            // ArgumentNullException, and anything else, such as "PUT", throws
            // ArgumentOutOfRangeException.
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("Method");
                }
                var Method2 = value.ToUpper();
                if ((Method2 != "GET") && (Method2 != "POST"))
                {
                    throw new ArgumentOutOfRangeException("Method", "只能为GET或POST");
                }
                m_Method = Method2;
            }
        }

        /// <summary>
        ///     请求头集合
        /// </summary>
        public WebHeaderCollection RequestHeaders
        {
            // Returns the live collection, so headers added through it are sent on every hop of
            // every later ResponseText or ResponseBody call.
            get { return m_RequestHeaders; }
        }

        /// <summary>
        ///     COOKIE集合
        /// </summary>
        public WinHttpCookieCollection CookieCollection
        {
            // Null by default, which turns cookie handling off. A set collection is read and
            // filled in place on every hop, so sharing one instance between requests carries a
            // session along.
            get { return m_CookieCollection; }
            set { m_CookieCollection = value; }
        }

        /// <summary>
        /// Sends a request without a body using the configured method and returns the final
        /// response as text.
        /// </summary>
        public string ResponseText()
        {
            return ResponseText(null);
        }

        public string ResponseText(string PostData, Encoding Encode)
        {
            // A null PostData or Encode throws here; an empty string encodes to zero bytes and is
            // sent as no body.
            return ResponseText(Encode.GetBytes(PostData));
        }

        /// <summary>
        /// The instance keeps no response, so each call sends the request again from the first URL.
        /// </summary>
        public string ResponseText(byte[] PostData)
        {
            // m_RequestUri is null when the two-string Create got an empty URL; that case surfaces
            // here, not in Create.
            if (m_RequestUri == null)
            {
                throw new Exception("未设置正确的网络地址");
            }
            //==[创建请求实例]================================================================
            var WinHttp_Request = new WinHttpRequestClass();
            // With WinHttp's own redirects off, the loop below sees every 3xx response and can
            // store its cookies.
            WinHttp_Request.Option[WinHttpRequestOption.WinHttpRequestOption_EnableRedirects] =
                false;
            WinHttp_Request.Option[WinHttpRequestOption.WinHttpRequestOption_EnableHttp1_1] = true;
            //==============================================================================
            string _Tmp;
            // URL is the hop to send next; Method and PostData are local, so a 302 or 303 changes
            // them without touching the instance.
            var URL = m_RequestUri.AbsoluteUri;
            var Method = m_Method;
            // No hop count is kept: the loop runs until a response is not 3xx or a call throws.
            while (!string.IsNullOrEmpty(URL))
            {
                //==[请求开始]================================================================
                WinHttp_Request.Open(Method, URL, System.Type.Missing);
                //设置来源URL
                if (m_Referer != null)
                {
                    // The same Referer goes on every hop, not the URL of the hop before.
                    WinHttp_Request.SetRequestHeader("Referer", m_Referer.AbsoluteUri);
                }
                //==[COOKIE支持]==============================================================
                if (m_CookieCollection != null)
                {
                    //写入COOKIE
                    _Tmp = m_CookieCollection.GetCookies(URL);
                    // The current hop's URL is passed, so a redirect to another path or host gets
                    // its own cookie lookup.
                    if (!string.IsNullOrEmpty(_Tmp))
                    {
                        WinHttp_Request.SetRequestHeader("Cookie", _Tmp);
                    }
                }
                //==[写入请求头]==============================================================
                foreach (var _HeaderKey in m_RequestHeaders.AllKeys)
                {
                    // Headers are set again after each Open, and entries with an empty value are
                    // skipped.
                    _Tmp = m_RequestHeaders[_HeaderKey];
                    if (!string.IsNullOrEmpty(_Tmp))
                    {
                        WinHttp_Request.SetRequestHeader(_HeaderKey, _Tmp);
                    }
                }
                //==============================================================================
                if ((PostData == null) || (PostData.Length < 1))
                {
                    // Type.Missing leaves out the optional body argument of the COM Send.
                    WinHttp_Request.Send(System.Type.Missing);
                }
                else
                {
                    // The same body is sent again on later hops unless a 302 or 303 has cleared
                    // it, as happens after a 307.
                    WinHttp_Request.Send(PostData);
                }
                // Any 3xx status leads to the Location header, taken relative to the current URL;
                // integer division maps 301, 302, 303 and 307 to 3. Anything else empties URL and
                // ends the loop.
                URL = (WinHttp_Request.Status/100 == 3
                           ? new Uri(new Uri(URL), WinHttp_Request.GetResponseHeader("Location")).AbsoluteUri
                           : "");
                // As browsers do, the new location of a 302 or 303 is fetched with GET and no data.
                if (WinHttp_Request.Status == 302 || WinHttp_Request.Status == 303)
                {
                    Method = "GET";
                    PostData = null;
                }
                //==[写入COOKIE]==============================================================
                if (m_CookieCollection != null)
                {
                    // Cookies from each response, redirects included, are stored before the next
                    // hop calls GetCookies.
                    m_CookieCollection.AddCookieByResponseHeaders(
                        WinHttp_Request.GetAllResponseHeaders());
                }
                //==============================================================================
            }
            // The text of the final non-3xx response; an error status such as 404 still returns
            // its body without throwing, while network errors from Send propagate to the caller.
            return WinHttp_Request.ResponseText;
        }

        public byte[] ResponseBody()
        {
            return ResponseBody(null);
        }

        public byte[] ResponseBody(string PostData, Encoding Encode)
        {
            return ResponseBody(Encode.GetBytes(PostData));
        }

        /// <summary>
        /// Same request and redirect loop as ResponseText(byte[]); only the final read differs.
        /// </summary>
        public byte[] ResponseBody(byte[] PostData)
        {
            if (m_RequestUri == null)
            {
                throw new Exception("未设置正确的网络地址");
            }
            //==[创建请求实例]================================================================
            var WinHttp_Request = new WinHttpRequestClass();
            WinHttp_Request.Option[WinHttpRequestOption.WinHttpRequestOption_EnableRedirects] =
                false;
            WinHttp_Request.Option[WinHttpRequestOption.WinHttpRequestOption_EnableHttp1_1] = true;
            //==============================================================================
            string _Tmp;
            var URL = m_RequestUri.AbsoluteUri;
            var Method = m_Method;
            while (!string.IsNullOrEmpty(URL))
            {
                //==[请求开始]================================================================
                WinHttp_Request.Open(Method, URL, System.Type.Missing);
                //设置来源URL
                if (m_Referer != null)
                {
                    WinHttp_Request.SetRequestHeader("Referer", m_Referer.AbsoluteUri);
                }
                //==[COOKIE支持]==============================================================
                if (m_CookieCollection != null)
                {
                    //写入COOKIE
                    _Tmp = m_CookieCollection.GetCookies(URL);
                    if (!string.IsNullOrEmpty(_Tmp))
                    {
                        WinHttp_Request.SetRequestHeader("Cookie", _Tmp);
                    }
                }
                //==[写入请求头]==============================================================
                foreach (var _HeaderKey in m_RequestHeaders.AllKeys)
                {
                    _Tmp = m_RequestHeaders[_HeaderKey];
                    if (!string.IsNullOrEmpty(_Tmp))
                    {
                        WinHttp_Request.SetRequestHeader(_HeaderKey, _Tmp);
                    }
                }
                //==============================================================================
                if ((PostData == null) || (PostData.Length < 1))
                {
                    WinHttp_Request.Send(System.Type.Missing);
                }
                else
                {
                    WinHttp_Request.Send(PostData);
                }
                // Any 3xx status leads to the Location header, taken relative to the current URL.
                // Any other status ends the loop.
                URL = (WinHttp_Request.Status/100 == 3
                           ? new Uri(new Uri(URL), WinHttp_Request.GetResponseHeader("Location")).AbsoluteUri
                           : "");
                // The two loops are kept in step: changing redirect handling in one means changing
                // it in the other.
                if (WinHttp_Request.Status == 302 || WinHttp_Request.Status == 303)
                {
                    Method = "GET";
                    PostData = null;
                }
                //==[写入COOKIE]==============================================================
                if (m_CookieCollection != null)
                {
                    m_CookieCollection.AddCookieByResponseHeaders(
                        WinHttp_Request.GetAllResponseHeaders());
                }
                //==============================================================================
            }
            // The raw bytes of the final response, with no decoding; WinHttp returns them as an
            // object holding a byte array, hence the cast.
            return (byte[]) WinHttp_Request.ResponseBody;
        }

        /// <summary>
        ///     设置请求头参数
        /// </summary>
        /// <param name="HeaderName"></param>
        /// <param name="HeaderValue"></param>
        public void SetRequestHeader(string HeaderName, string HeaderValue)
        {
            // Set replaces any value already stored under that name, so this is the way to
            // override a default added by the three-argument Create.
            m_RequestHeaders.Set(HeaderName, HeaderValue);
        }

        /// <summary>
        ///     设置请求头
        /// </summary>
        /// <param name="HeaderName"></param>
        /// <param name="HeaderValue"></param>
        public void SetRequestHeader(HttpRequestHeader HeaderName, string HeaderValue)
        {
            m_RequestHeaders.Set(HeaderName, HeaderValue);
        }


        /// <summary>
        ///     实例化Http(仅GET方式)
        /// </summary>
        /// <returns></returns>
        public static WinHttpRequest Create(string RequestURL, string RefererURL)
        {
            // No default headers, and the method stays GET. An empty URL gives a null m_RequestUri
            // that only fails when a response is asked for, while a malformed non-empty URL throws
            // UriFormatException here.
            return new WinHttpRequest
                {
                    m_RequestUri = (!string.IsNullOrEmpty(RequestURL) ? new Uri(RequestURL) : null),
                    m_Referer = (!string.IsNullOrEmpty(RefererURL) ? new Uri(RefererURL) : null)
                };
        }

        public static WinHttpRequest Create(Uri RequestUri, Uri RefererUri)
        {
            // Both Uris are kept as given, null included; a null referer means no Referer header.
            return new WinHttpRequest {m_RequestUri = RequestUri, m_Referer = RefererUri};
        }

        public static WinHttpRequest Create(string RequestURL, string Method, string RefererURL)
        {
            //==[检测合法性]==============================================
            if (string.IsNullOrEmpty(RequestURL))
            {
                throw new ArgumentNullException("RequestURL");
            }
            if (string.IsNullOrEmpty(Method))
            {
                throw new ArgumentNullException("Method");
            }
            // Upper-casing first lets "post" pass and match the POST test further down.
            Method = Method.ToUpper();
            if ((Method != "GET") && (Method != "POST"))
            {
                throw new ArgumentOutOfRangeException("Method", "只能为GET或POST");
            }
            //==[实例化结构]==============================================
            var winHttpRequest = new WinHttpRequest
                {
                    m_RequestUri = (!string.IsNullOrEmpty(RequestURL) ? new Uri(RequestURL) : null),
                    m_Referer = (!string.IsNullOrEmpty(RefererURL) ? new Uri(RefererURL) : null),
                    m_Method = Method
                };
            //==[写入头文件]==============================================
            winHttpRequest.RequestHeaders.Add(HttpRequestHeader.Accept,
                                              "text/html, application/xhtml+xml, */*");
            // Add appends to a header already present as a comma-separated value; SetRequestHeader
            // replaces these defaults instead.
            winHttpRequest.RequestHeaders.Add(HttpRequestHeader.AcceptLanguage,
                                              "zh-Hans-CN,zh-Hans;q=0.5");
            winHttpRequest.RequestHeaders.Add(HttpRequestHeader.AcceptCharset,
                                              "utf-8,GBK;q=0.7,*;q=0.3");
            winHttpRequest.RequestHeaders.Add(HttpRequestHeader.AcceptEncoding, "deflate");
            winHttpRequest.RequestHeaders.Add(HttpRequestHeader.UserAgent,
                                              "Mozilla/5.0 (compatible; MSIE 9.0; Windows NT 6.1; Trident/5.0)");
            // Only POST gets the form content type; GET instances send none.
            if (Method == "POST")
            {
                winHttpRequest.RequestHeaders.Add(HttpRequestHeader.ContentType,
                                                  "application/x-www-form-urlencoded");
            }
            //==[返回实例]================================================
            return winHttpRequest;
        }

        /// <summary>
        /// Static, so one handler list serves every instance and thread. Only Get and Post raise
        /// it, once per call with the last hop's response.
        /// </summary>
        public static event DOutResponseLog OutResponseLog;


        /// <summary>
        ///     使用指定参数请求URL
        /// </summary>
        /// <param name="url">地址</param>
        /// <param name="Cookies">COOKIE容器</param>
        /// <param name="Option">Option参数</param>
        /// <param name="Header">Header参数</param>
        /// <returns></returns>
        public static WinHttpResponseConfig Get(string url, WinHttpCookieCollection Cookies,
                                                WinHttpRequestOptionConfig[] Option,
                                                WinHttpRequestHeaderConfig[] Header)
        {
            //==[检测合法性]==============================================
            Uri url2 = null;
            // A null or malformed url leaves url2 null and is reported by the generic Exception
            // below.
            try
            {
                url2 = new Uri(url);
            }
            catch
            {
            }
            if (url2 == null)
            {
                throw new Exception("未设置正确的网络地址");
            }
            //==[实例化请求实例]==========================================
            var WinHttp_Request = new WinHttpRequestClass();
            //==[Option]==================================================
            if (Option != null)
            {
                foreach (var _Tmp in Option)
                {
                    // Caller options go in first, so the two assignments after the loop always win
                    // for HTTP/1.1 and redirects.
                    WinHttp_Request.Option[_Tmp.Option] = _Tmp.Value;
                }
            }
            WinHttp_Request.Option[WinHttpRequestOption.WinHttpRequestOption_EnableHttp1_1] = true;
            WinHttp_Request.Option[WinHttpRequestOption.WinHttpRequestOption_EnableRedirects] =
                false;
            //==[请求实例]================================================
            var Response = new WinHttpResponseConfig();
            // RURL is the hop to send next; Get uses GET on every hop.
            var RURL = url2.AbsoluteUri;
            while (!string.IsNullOrEmpty(RURL))
            {
                WinHttp_Request.Open("GET", RURL, System.Type.Missing);
                //==[COOKIE支持]======================================
                if (Cookies != null)
                {
                    var _Tmp = Cookies.GetCookies(RURL);
                    if (!string.IsNullOrEmpty(_Tmp))
                    {
                        WinHttp_Request.SetRequestHeader("Cookie", _Tmp);
                    }
                }
                if (Header != null)
                {
                    foreach (var _Tmp in Header)
                    {
                        // Written as given, with no check for empty values, unlike the instance
                        // methods; they go on every hop.
                        WinHttp_Request.SetRequestHeader(_Tmp.Header, _Tmp.Value);
                    }
                }
                //==[发送请求]========================================
                try
                {
                    // A failed Send is swallowed here; whether the call counts as failed is
                    // decided by the reads in the next block, whose exceptions mark the response.
                    WinHttp_Request.Send(System.Type.Missing);
                }
                catch
                {
                }
                //==[写入信息]========================================
                Response = new WinHttpResponseConfig();
                try
                {
                    // Response is rebuilt on each hop, so only the last hop's status, headers and
                    // body are returned; redirect responses leave behind only their cookies.
                    Response.Status = WinHttp_Request.Status;
                    Response.StatusText = WinHttp_Request.StatusText;
                    Response.Headers = WinHttp_Request.GetAllResponseHeaders();
                    Response.Body = (byte[]) WinHttp_Request.ResponseBody;
                    // Location is resolved against the current hop: from /x/y on a host, "/login"
                    // gives /login on that host, "next" gives /x/next, and an absolute URL
                    // replaces the whole address.
                    RURL = (WinHttp_Request.Status/100 == 3
                                ? new Uri(new Uri(RURL), WinHttp_Request.GetResponseHeader("Location")).AbsoluteUri
                                : "");
                    //==[写入COOKIE]======================================
                    if (Cookies != null)
                    {
                        // Stored after each hop, so a cookie set by a redirect is sent on the hop
                        // it points to.
                        Cookies.AddCookieByResponseHeaders(
                            WinHttp_Request.GetAllResponseHeaders());
                    }
                }
                catch
                {
                    // A status of -1 means no usable response was read. Headers and Body are null
                    // in that case, so callers must check Status before using them. There is no
                    // next hop, so the loop ends.
                    RURL = "";
                    Response.Status = -1;
                    // The text is the same for every failure, not only a timeout.
                    Response.StatusText = "Timerout";
                    Response.Headers = null;
                    Response.Body = null;
                }
            }
            // Raised once, after the loop, on the calling thread.
            if (OutResponseLog != null)
            {
                OutResponseLog(Response);
            }
            // Never null: either the last hop's data or the -1 failure marker.
            return Response;
        }

        /// <summary>
        ///     使用指定参数请求URL
        /// </summary>
        /// <param name="url">地址</param>
        /// <param name="data">发送数据</param>
        /// <param name="Cookies">COOKIE容器</param>
        /// <param name="Option">Option参数</param>
        /// <param name="Header">Header参数</param>
        /// <returns></returns>
        public static WinHttpResponseConfig Post(string url, byte[] data,
                                                 WinHttpCookieCollection Cookies,
                                                 WinHttpRequestOptionConfig[] Option,
                                                 WinHttpRequestHeaderConfig[] Header)
        {
            //==[检测合法性]==============================================
            Uri url2 = null;
            // Parsed and checked as in Get.
            try
            {
                url2 = new Uri(url);
            }
            catch
            {
            }
            if (url2 == null)
            {
                throw new Exception("未设置正确的网络地址");
            }
            //==[实例化请求实例]==========================================
            var WinHttp_Request = new WinHttpRequestClass();
            //==[Option]==================================================
            if (Option != null)
            {
                // As in Get, the fixed HTTP/1.1 and redirect settings after this loop override the
                // caller's.
                foreach (var _Tmp in Option)
                {
                    WinHttp_Request.Option[_Tmp.Option] = _Tmp.Value;
                }
            }
            WinHttp_Request.Option[WinHttpRequestOption.WinHttpRequestOption_EnableHttp1_1] = true;
            WinHttp_Request.Option[WinHttpRequestOption.WinHttpRequestOption_EnableRedirects] =
                false;
            //==[请求实例]================================================
            var Response = new WinHttpResponseConfig();
            var RURL = url2.AbsoluteUri;
            // Besides RURL, Method and data are the only state that changes between hops.
            var Method = "POST";
            while (!string.IsNullOrEmpty(RURL))
            {
                // Every hop is sent as POST with the same data, including hops reached through
                // 307 redirects. As browsers do, the new location of a 302 or 303 is fetched with
                // GET and no data.
                WinHttp_Request.Open(Method, RURL, System.Type.Missing);
                // The form content type is set on every hop, including GET hops after a 302 or 303
                // and requests without data.
                WinHttp_Request.SetRequestHeader("Content-Type",
                                                 "application/x-www-form-urlencoded");
                //==[COOKIE支持]======================================
                if (Cookies != null)
                {
                    var _Tmp = Cookies.GetCookies(RURL);
                    if (!string.IsNullOrEmpty(_Tmp))
                    {
                        WinHttp_Request.SetRequestHeader("Cookie", _Tmp);
                    }
                }
                if (Header != null)
                {
                    foreach (var _Tmp in Header)
                    {
                        WinHttp_Request.SetRequestHeader(_Tmp.Header, _Tmp.Value);
                    }
                }
                //==[发送请求]========================================
                try
                {
                    // Null or empty data still sends a POST, just without a body.
                    if ((data != null) && (data.Length > 0))
                    {
                        WinHttp_Request.Send(data);
                    }
                    else
                    {
                        WinHttp_Request.Send(System.Type.Missing);
                    }
                }
                catch
                {
                }
                //==[写入信息]========================================
                Response = new WinHttpResponseConfig();
                try
                {
                    Response.Status = WinHttp_Request.Status;
                    Response.StatusText = WinHttp_Request.StatusText;
                    Response.Headers = WinHttp_Request.GetAllResponseHeaders();
                    Response.Body = (byte[]) WinHttp_Request.ResponseBody;
                    RURL = (WinHttp_Request.Status/100 == 3
                                ? new Uri(new Uri(RURL), WinHttp_Request.GetResponseHeader("Location")).AbsoluteUri
                                : "");
                    // Response.Status holds the status just read, so this is the same test as in
                    // the instance methods.
                    if (Response.Status == 302 || Response.Status == 303)
                    {
                        Method = "GET";
                        data = null;
                    }
                    //==[写入COOKIE]======================================
                    if (Cookies != null)
                    {
                        Cookies.AddCookieByResponseHeaders(
                            WinHttp_Request.GetAllResponseHeaders());
                    }
                }
                catch
                {
                    // Same failure marking as Get: -1 status, null headers and body, loop ends.
                    RURL = "";
                    Response.Status = -1;
                    Response.StatusText = "Timerout";
                    Response.Headers = null;
                    Response.Body = null;
                }
            }
            if (OutResponseLog != null)
            {
                OutResponseLog(Response);
            }
            // The last hop's response, or the -1 marker if reading it failed.
            return Response;
        }
    }
}
