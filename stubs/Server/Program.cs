// Stand-in for the maker's two servers, which can't be had here; it runs on this machine only.
//   HTTP on 127.0.0.1:<port>, used by the programs as their HTTP proxy:
//     /validate/ver.asp        the newest version, read from version.txt beside this program
//     /validate/servertime.asp this machine's current time
//     anything else            404
//   Login server (the sign-in service of a licence): TCP 8599 answers Hello with OK and a new
//   Guid and refuses every Login; UDP 8598 prints Heartbeat, LoginOut and Goodbye.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using quaravel.Type;

namespace Server
{
    static class Program
    {
        static void Main(string[] args)
        {
            int httpPort = args.Length > 0 ? int.Parse(args[0]) : 8580;
            TcpListener http = new TcpListener(IPAddress.Loopback, httpPort);
            TcpListener login = new TcpListener(IPAddress.Loopback, 8599);
            UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 8598));
            http.Start();
            login.Start();
            new Thread(() => Accept(http, ServeHttp)) { IsBackground = true }.Start();
            new Thread(() => Accept(login, ServeLogin)) { IsBackground = true }.Start();
            Console.WriteLine("stand-in server: HTTP proxy on 127.0.0.1:{0}, login on TCP 8599 and UDP 8598", httpPort);
            Sockets sockets = new Sockets();
            while (true)
            {
                IPEndPoint from;
                TJsonObject_Send message = sockets.ReceiverData<TJsonObject_Send>(udp, out from);
                if (message != null) Console.WriteLine("UDP {0} {1}", message.Action, message.Guid);
                else Thread.Sleep(50);
            }
        }

        static void Accept(TcpListener listener, Action<TcpClient> serve)
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => { using (client) serve(client); }) { IsBackground = true }.Start();
            }
        }

        static void ServeHttp(TcpClient client)
        {
            NetworkStream stream = client.GetStream();
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            string[] requestLine = (reader.ReadLine() ?? "").Split(' ');
            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
            Uri url;
            if (requestLine.Length < 2 || !Uri.TryCreate(requestLine[1], UriKind.Absolute, out url)) return;
            string body = null;
            if (url.AbsolutePath == "/validate/ver.asp")
                body = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "version.txt")).Trim();
            else if (url.AbsolutePath == "/validate/servertime.asp")
                body = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            Console.WriteLine("HTTP {0} {1}", url, body == null ? "404" : body);
            byte[] content = Encoding.UTF8.GetBytes(body ?? "");
            byte[] head = Encoding.ASCII.GetBytes(string.Format("HTTP/1.1 {0}\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: {1}\r\nConnection: close\r\n\r\n",
                body == null ? "404 Not Found" : "200 OK", content.Length));
            stream.Write(head, 0, head.Length);
            stream.Write(content, 0, content.Length);
        }

        static void ServeLogin(TcpClient client)
        {
            Sockets sockets = new Sockets();
            while (client.Connected)
            {
                TJsonObject_Send message = sockets.ReceiverData<TJsonObject_Send>(client);
                if (message == null)
                {
                    if (client.Client.Poll(0, SelectMode.SelectRead) && client.Available == 0) break;
                    Thread.Sleep(50);
                    continue;
                }
                Console.WriteLine("TCP {0} {1}", message.Action, message.Guid);
                if (message.Action == "Hello")
                    sockets.SendData((object)new TJsonObject_Reply { Code = TJsonObject_Reply_Code.OK, Param = Guid.NewGuid().ToString() }, client);
                else if (message.Action == "Login")
                    sockets.SendData((object)new TJsonObject_Reply { Code = TJsonObject_Reply_Code.Error_Login_UserNameOrPasswordError }, client);
            }
        }
    }
}
