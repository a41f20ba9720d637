using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    /// <summary>
    /// An HTTP proxy on 127.0.0.1 that answers every request itself, so that no test reaches a
    /// host the code names. While it lives, WebRequest.DefaultWebProxy points at it.
    /// </summary>
    public sealed class HttpStub : IDisposable
    {
        /// <summary>
        /// A null contentType answers 404 and body is not sent. Otherwise body must not be null.
        /// </summary>
        public delegate void Answer(Uri url, out string contentType, out byte[] body);

        /// <summary>
        /// Port 0 lets the system choose a free port, which is read back from LocalEndpoint after
        /// Start.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly Answer answer;
        /// <summary>
        /// DefaultWebProxy is process-wide, which is why the assembly turns off parallel tests. It
        /// is captured here so Dispose can put it back.
        /// </summary>
        private readonly IWebProxy previous = WebRequest.DefaultWebProxy;
        public readonly List<Uri> Requests = new List<Uri>();
        /// <summary>Sent as the Content-Encoding header when set.</summary>
        public string ContentEncoding;

        public HttpStub(Answer answer)
        {
            this.answer = answer;
            listener.Start();
            // This is a background thread, so a blocked AcceptTcpClient never keeps the test
            // process alive.
            new Thread(Serve) { IsBackground = true }.Start();
            // This is set only after Start, when the port is known. From here on, every request
            // that uses the default proxy comes here, whatever host it names.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/");
        }

        /// <summary>Answers every request with the same text; null answers 404.</summary>
        public static HttpStub Text(string text)
        {
            return new HttpStub((Uri url, out string type, out byte[] body) =>
            {
                type = text == null ? null : "text/html";
                body = text == null ? null : Encoding.UTF8.GetBytes(text);
            });
        }

        private void Serve()
        {
            // When Dispose stops the listener, AcceptTcpClient throws, and that ends this loop
            // quietly.
            try
            {
                while (true)
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream())
                    {
                        StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                        string requestLine = reader.ReadLine();
                        // Headers are skipped up to the blank line. A request body is never read.
                        while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                        // Through a proxy the request line holds the absolute URL, so host, path
                        // and query all parse.
                        Uri url = new Uri(requestLine.Split(' ')[1]);
                        lock (Requests) Requests.Add(url);
                        answer(url, out string type, out byte[] body);
                        // There is one answer per connection, with Connection: close. The using
                        // blocks then close the socket.
                        string head = type == null
                            ? "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"
                            : "HTTP/1.1 200 OK\r\nContent-Type: " + type + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n"
                              + (ContentEncoding == null ? "" : "Content-Encoding: " + ContentEncoding + "\r\n") + "\r\n";
                        byte[] headBytes = Encoding.ASCII.GetBytes(head);
                        stream.Write(headBytes, 0, headBytes.Length);
                        if (type != null) stream.Write(body, 0, body.Length);
                    }
                }
            }
            catch (Exception) { }
        }

        public void Dispose()
        {
            WebRequest.DefaultWebProxy = previous;
            listener.Stop();
        }
    }
}
