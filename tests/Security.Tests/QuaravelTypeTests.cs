using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using quaravel.Func;
using quaravel.Type;
using Xunit;

namespace Security.Tests
{
    public class AnnouncementTests
    {
        [Fact]
        public void LoadAnnouncementParsesNameValueItems()
        {
            // Items are {name}value pairs. The trailing {broken} has no value and is not counted,
            // so there are 2 items.
            using (HttpStub.Text("{公告}今天维护{url}http://a.example/{broken}"))
            {
                TAnnouncement a = TAnnouncement.LoadAnnouncement("1", "oem");
                Assert.Equal(2, a.Count);
                Assert.Equal("公告", a[0].Name);
                Assert.Equal("http://a.example/", a[1].Value);
                // An index past the end gives an item with an empty name rather than throwing.
                Assert.Equal("", a[5].Name);
            }
        }
    }

    public class OEMTests
    {
        /// <summary>Writes a file in the layout TOEM.LoadFile reads.</summary>
        public static byte[] MakeOemFile(IList<KeyValuePair<string, string>> strings, string imageKey, Image image)
        {
            MemoryStream plain = new MemoryStream();
            // Each text fills a zero-padded field of fixed length in Encoding.Default. Text longer
            // than the field makes CopyTo throw, so keys must stay within 50 bytes and values
            // within 500.
            Action<string, int> fixedText = (text, length) =>
            {
                byte[] field = new byte[length];
                Encoding.Default.GetBytes(text).CopyTo(field, 0);
                plain.Write(field, 0, length);
            };
            // The layout is the string count, then a 50-byte key and a 500-byte value per string,
            // then the image count, a 50-byte key, a byte length and the PNG bytes. Two strings
            // take 4 + 2 × 550 = 1104 bytes before the images.
            plain.Write(BitConverter.GetBytes(strings.Count), 0, 4);
            foreach (KeyValuePair<string, string> s in strings)
            {
                fixedText(s.Key, 50);
                fixedText(s.Value, 500);
            }
            MemoryStream png = new MemoryStream();
            image.Save(png, ImageFormat.Png);
            // The file always holds exactly one image.
            plain.Write(BitConverter.GetBytes(1), 0, 4);
            fixedText(imageKey, 50);
            plain.Write(BitConverter.GetBytes((int)png.Length), 0, 4);
            plain.Write(png.ToArray(), 0, (int)png.Length);
            return BinHash.AES_Encrypt(plain.ToArray(), "AES_KEY_PLACEHOLDER", "AES_IV_PLACEHOLDER");
        }

        [Fact]
        public void LoadFileReadsStringsAndImagesByKeyAndIndex()
        {
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, MakeOemFile(new[]
            {
                new KeyValuePair<string, string>("regurl", "http://reg.example/"),
                new KeyValuePair<string, string>("名称", "群成员提取"),
            }, "loginpic", new Bitmap(35, 7)));
            TOEM oem = new TOEM();
            Assert.True(oem.LoadFile(path));
            File.Delete(path);
            Assert.Equal(2, oem.StrListCount);
            Assert.Equal("群成员提取", oem.GetStr("名称"));
            Assert.Equal("http://reg.example/", oem.GetStr(0));
            Assert.Equal(new Size(35, 7), oem.GetImage("loginpic").Size);
            // Lookup by key and by index return the same Image instance.
            Assert.Same(oem.GetImage("loginpic"), oem.GetImage(0));
            // A missing string gives an empty string, and a missing image key or index gives null.
            Assert.Equal("", oem.GetStr("missing"));
            Assert.Null(oem.GetImage("missing"));
            Assert.Null(oem.GetImage(1));
            // The file was deleted above, so a second load gives false.
            Assert.False(oem.LoadFile(path));
            // Bytes that do not decrypt to this layout give false.
            Assert.False(oem.LoadFile(new byte[] { 1, 2, 3 }));
        }
    }

    /// <summary>
    /// A login server on 127.0.0.1 that answers Hello with OK and a Guid, and Login with a
    /// given refusal, through quaravel's own Sockets.
    /// </summary>
    public sealed class LoginServerStub : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        public readonly Guid Guid = Guid.NewGuid();
        public readonly List<TJsonObject_Send> Received = new List<TJsonObject_Send>();
        public TJsonObject_Reply_Code LoginAnswer = TJsonObject_Reply_Code.Error_Login_UserNameOrPasswordError;
        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public LoginServerStub()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Only one connection is served. ReceiverData gives null until a whole line has arrived,
        /// so this polls every 20 ms.
        /// </summary>
        private void Serve()
        {
            Sockets sockets = new Sockets();
            try
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    while (client.Connected)
                    {
                        TJsonObject_Send message = sockets.ReceiverData<TJsonObject_Send>(client);
                        if (message == null) { Thread.Sleep(20); continue; }
                        lock (Received) Received.Add(message);
                        // Hello returns the Guid the client must send back with Login. Every other
                        // action gets LoginAnswer.
                        TJsonObject_Reply reply = message.Action == "Hello"
                            ? new TJsonObject_Reply { Code = TJsonObject_Reply_Code.OK, Param = Guid.ToString() }
                            : new TJsonObject_Reply { Code = LoginAnswer };
                        sockets.SendData((object)reply, client);
                    }
                }
            }
            catch (Exception) { }
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }

    public class TClientTests
    {
        [Fact]
        public void ConnectionShakesHandsAndLoginIsRefused()
        {
            using (LoginServerStub server = new LoginServerStub())
            {
                TClient client = new TClient();
                Assert.True(client.Connection("127.0.0.1", server.Port, server.Port));
                Assert.True(client.IsConn);
                Assert.Equal(LoginReturnCode.UserNameOrPasswordError, client.Login("name", "password").Code);
                // Received[0] is the Hello handshake, so the login is the second message.
                TJsonObject_Send login = server.Received[1];
                Assert.Equal("Login", login.Action);
                // The Guid from the handshake must come back with the login.
                Assert.Equal(server.Guid, login.Guid);
                Assert.Equal("name", ((TJsonObject_Send_Param_Login)login.Param).UserName);
                client.Disconnection();
                Assert.False(client.IsConn);
            }
        }

        [Theory]
        [InlineData(TJsonObject_Reply_Code.Error_Login_Error, LoginReturnCode.Error)]
        [InlineData(TJsonObject_Reply_Code.Error_Login_Timeout, LoginReturnCode.TimeOut)]
        [InlineData(TJsonObject_Reply_Code.Error_Login_UserNameOnline, LoginReturnCode.UserNameOnline)]
        public void LoginMapsEachRefusalCode(TJsonObject_Reply_Code answer, LoginReturnCode expected)
        {
            using (LoginServerStub server = new LoginServerStub { LoginAnswer = answer })
            {
                TClient client = new TClient();
                Assert.True(client.Connection("127.0.0.1", server.Port, server.Port));
                Assert.Equal(expected, client.Login("name", "password").Code);
                client.Disconnection();
            }
        }

        [Fact]
        public void AnEmptyNameOrPasswordIsRefusedWithoutAskingTheServer()
        {
            using (LoginServerStub server = new LoginServerStub())
            {
                TClient client = new TClient();
                Assert.True(client.Connection("127.0.0.1", server.Port, server.Port));
                Assert.Equal(LoginReturnCode.UserNameOrPasswordError, client.Login("name", "").Code);
                Assert.Equal(LoginReturnCode.UserNameOrPasswordError, client.Login(null, "password").Code);
                // Only Hello arrived, so empty or null credentials are refused without a message.
                Assert.Single(server.Received);
                client.Disconnection();
            }
        }

        [Fact]
        public void ReceiverDataTakesOneLineDelimitedMessageAtATime()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using (TcpClient client = new TcpClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port))
            using (TcpClient peer = listener.AcceptTcpClient())
            {
                Sockets sockets = new Sockets();
                Action<string> send = text =>
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(text);
                    peer.GetStream().Write(bytes, 0, bytes.Length);
                    while (client.Available < bytes.Length) Thread.Sleep(10);
                };
                // Two whole lines and part of a third arrive in one write. Each read takes one
                // line and leaves the rest buffered.
                send("{\"Code\":2003}\r\n{\"Code\":2001}\r\n{\"Code\":20");
                Assert.Equal(TJsonObject_Reply_Code.Error_Login_UserNameOrPasswordError, sockets.ReceiverData<TJsonObject_Reply>(client).Code);
                Assert.Equal(TJsonObject_Reply_Code.Error_Login_Error, sockets.ReceiverData<TJsonObject_Reply>(client).Code);
                // An incomplete line gives null and is kept until the rest arrives.
                Assert.Null(sockets.ReceiverData<TJsonObject_Reply>(client));
                send("05}\r\n");
                // The buffered 20 and the new 05 join into 2005.
                Assert.Equal(TJsonObject_Reply_Code.Error_Login_Logged, sockets.ReceiverData<TJsonObject_Reply>(client).Code);
            }
            listener.Stop();
        }

        [Fact]
        public void LoginWhileNotConnectedCantLink()
        {
            // A client that never connected gives CantLink.
            Assert.Equal(LoginReturnCode.CantLink, new TClient().Login("name", "password").Code);
        }
    }
}
