/*
 * Wraps TcpClient and UdpClient traffic in send and receive overloads for raw bytes, UTF-8 strings
 * and JSON objects. Each overload calls the one below it, and caught exceptions are reported as
 * false, null or default(T). Each instance keeps running totals of bytes sent and received. For
 * TCP it also keeps unread bytes in a buffer, so CRLF-terminated JSON messages are taken out one
 * per call. The classes at the end are the payload types carried as JSON.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization.Formatters;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using quaravel.Func;

namespace quaravel.Type
{
    #region 封装Socket

    #region Sockets类
    /// <summary>
    /// 封装Socket
    /// </summary>
    public class Sockets
    {
        #region 发送接收线程锁
        /// <summary>
        /// The two totals use separate locks, so a send update never waits on a receive update.
        /// </summary>
        private const string SendBytesLock = "SendBytesLock";
        /// <summary>
        /// 连接总发送数据量
        /// </summary>
        public UInt64 AllSendBytes { get; private set; }

        /// <summary>
        /// 为发送数据量增加
        /// </summary>
        /// <param name="AddNum">数量</param>
        private void AddSendBytes(UInt32 AddNum)
        {
            // Adding to a 64-bit value is not atomic on its own; the lock keeps concurrent senders
            // from losing updates.
            lock (SendBytesLock) AllSendBytes += AddNum;
        }

        /// <summary>
        /// 连接总接收数据量
        /// </summary>
        public UInt64 AllReceiverBytes { get; private set; }
        private const string ReceiverBytesLock = "ReceiverBytesLock";

        /// <summary>
        /// 为接收数据量增加
        /// </summary>
        /// <param name="AddNum">数量</param>
        private void AddReceiverBytes(UInt32 AddNum)
        {
            lock (ReceiverBytesLock) AllReceiverBytes += AddNum;
        }
        #endregion

        #region TcpClient 发送
        /// <summary>
        /// TCP接口发送二进制数据
        /// </summary>
        /// <param name="SendData">发送的二进制</param>
        /// <param name="Client">TCP接口</param>
        /// <returns>是否发送成功</returns>
        public Boolean SendData(Byte[] SendData, TcpClient Client)
        {
            try
            {
                // Nothing is sent, and false is returned, when the client is null or disconnected
                // or the data is null.
                if (Client != null && SendData != null && Client.Connected)
                {
                    // Write blocks for at most 10 seconds; a timeout throws and gives false.
                    Client.SendTimeout = 10000;
                    NetworkStream SendStream = Client.GetStream();
                    SendStream.Write(SendData, 0, SendData.Length);
                    // Only completed writes add to AllSendBytes.
                    AddSendBytes((uint)SendData.Length);
                    return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// TCP接口发送字符串(UTF-8方式编码)
        /// </summary>
        /// <param name="SendData">发送的字符串</param>
        /// <param name="Client">TCP接口</param>
        /// <returns>是否发送成功</returns>
        public bool SendData(string SendData, TcpClient Client)
        {
            return this.SendData(Encoding.UTF8.GetBytes(SendData), Client);
        }

        /// <summary>
        /// TCP接口发送对象(序列化为Json发送)
        /// </summary>
        /// <param name="SendData">发送的对象</param>
        /// <param name="Client">TCP接口</param>
        /// <returns>是否发送成功</returns>
        public bool SendData(object SendData, TcpClient Client)
        {
            // A call with a string or byte[] argument binds to those overloads, so only other
            // types reach this JSON path. The appended CRLF marks where each message ends for
            // ReceiverData<T>.
            return this.SendData(JsonConvert.SerializeObject(SendData, JsonSet) + "\r\n", Client);
        }
        #endregion

        #region TcpClient 接收
        /// <summary>
        /// 接收缓冲：ReceiverClient上尚未取出的数据
        /// </summary>
        private Byte[] ReceiverBuffer;
        /// <summary>
        /// The client whose bytes ReceiverBuffer holds; receiving from a different client discards
        /// the buffer.
        /// </summary>
        private TcpClient ReceiverClient;

        /// <summary>
        /// TCP接口接收数据二进制
        /// </summary>
        /// <param name="Client">TCP接口</param>
        /// <returns>返回接收到的二进制数据</returns>
        public Byte[] ReceiverData_B(TcpClient Client)
        {
            try
            {
                // Returns null at once when no bytes are waiting, so callers poll instead of
                // blocking.
                if (Client != null && Client.Connected && Client.Available > 0)
                {
                    Client.ReceiveTimeout = 10000;
                    // Available is read once, so bytes that arrive after this point wait for the
                    // next call.
                    Int32 RByte_Len = Client.Available;
                    Byte[] BString = new Byte[RByte_Len];
                    NetworkStream RecStream = Client.GetStream();
                    RecStream.Read(BString, 0, RByte_Len);
                    AddReceiverBytes((uint)BString.Length);
                    return BString;
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// TCP接口接收数据字符串(以UTF-8方式编码)
        /// </summary>
        /// <param name="Client">TCP接口</param>
        /// <returns>返回接收到的字符串数据</returns>
        public String ReceiverData_S(TcpClient Client)
        {
            Byte[] RecData = ReceiverData_B(Client);
            String RetVal = null;
            if (RecData != null)
            {
                try { RetVal = Encoding.UTF8.GetString(RecData); }
                catch { }
            }
            return RetVal;
        }

        /// <summary>
        /// TCP接口接收数据象（序列化为Json接收）
        /// </summary>
        /// <typeparam name="T">接收对象类型匹配</typeparam>
        /// <param name="Client">TCP接口</param>
        /// <returns>返回接收到的对象数据</returns>
        public T ReceiverData<T>(TcpClient Client)
        {
            //每条消息以\r\n结尾：一次收到的多条逐条取出，收到一半的留到下次接着收
            if (Client != ReceiverClient) { ReceiverClient = Client; ReceiverBuffer = null; }
            // The result of BinArraySum becomes the new buffer, holding bytes left from earlier
            // calls along with those just read.
            ReceiverBuffer = BinHash.BinArraySum(ReceiverBuffer, ReceiverData_B(Client));
            // Only the first '\n' is used, so when one read brings two messages the second stays
            // buffered for a later call.
            Int32 End = Array.IndexOf(ReceiverBuffer, (Byte)'\n');
            // The text stops before '\n' but keeps the '\r' added by SendData(object). With 10
            // buffered bytes and '\n' at index 6, s is bytes 0 to 5 and the buffer keeps bytes 7
            // to 9.
            String s = End < 0 ? null : Encoding.UTF8.GetString(ReceiverBuffer, 0, End);
            if (End >= 0) ReceiverBuffer = ReceiverBuffer.Skip(End + 1).ToArray();
            T RetVal = default(T);
            if(s != null)
            {
                // Bad JSON, or a $type the binder rejects, gives default(T), and that message has
                // still been taken from the buffer.
                try { RetVal = JsonConvert.DeserializeObject<T>(s, JsonSet); }
                catch { }
            }
            return RetVal;
        }
        #endregion

        #region UdpClient 发送
        /// <summary>
        /// UDP接口发送二进制数据
        /// </summary>
        /// <param name="SendData">发送的二进制</param>
        /// <param name="Client">UDP接口</param>
        /// <returns>是否发送成功</returns>
        public Boolean SendData(Byte[] SendData, UdpClient Client)
        {
            try
            {
                // UdpClient.Send without an endpoint needs a client already connected to a default
                // remote host; otherwise it throws and false is returned.
                if (Client != null && SendData != null)
                {
                    Client.Send(SendData, SendData.Length);
                    AddSendBytes((uint)SendData.Length);
                    return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// UDP接口发送字符串(以UTF-8方式编码)
        /// </summary>
        /// <param name="SendData">发送的字符串</param>
        /// <param name="Client">UDP接口</param>
        /// <returns>是否发送成功</returns>
        public Boolean SendData(String SendData, UdpClient Client)
        {
            return this.SendData(Encoding.UTF8.GetBytes(SendData), Client);
        }

        /// <summary>
        /// UDP接口发送对象(以Json方式序列化后发送)
        /// </summary>
        /// <param name="SendData">发送的对象</param>
        /// <param name="Client">UDP接口</param>
        /// <returns>是否发送成功</returns>
        public Boolean SendData(Object SendData, UdpClient Client)
        {
            // The UDP receive path does not split on the CRLF: each datagram is parsed as one
            // message, and the JSON parser accepts the trailing whitespace.
            return this.SendData(JsonConvert.SerializeObject(SendData, JsonSet)+"\r\n", Client);
        }
        #endregion

        #region UdpClient 接收
        /// <summary>
        /// UDP接口接收数据二进制
        /// </summary>
        /// <param name="Client">UDP接口</param>
        /// <param name="RemoteEndPoint">远程连接IPEndPoint</param>
        /// <returns>返回接收到的二进制数据</returns>
        public Byte[] ReceiverData_B(UdpClient Client, out IPEndPoint RemoteEndPoint)
        {
            // The sender starts as IPAddress.Any on port 0 and is copied to RemoteEndPoint in the
            // finally block, so callers see that value when nothing was received.
            IPEndPoint riPEndPoint = new IPEndPoint(IPAddress.Any, 0);
            try
            {
                if (Client != null)
                {
                    // Checking Available first keeps the blocking Receive from waiting when no
                    // datagram is queued.
                    if (Client.Available > 0)
                    {
                        Byte[] RecData = Client.Receive(ref riPEndPoint);
                        AddReceiverBytes((uint)RecData.Length);
                        return RecData;
                    }
                }
            }
            catch { }
            finally { RemoteEndPoint = riPEndPoint; }
            return null;
        }

        /// <summary>
        /// UDP接口接收数据字符串(以UTF-8方式编码)
        /// </summary>
        /// <param name="Client">UDP接口</param>
        /// <param name="RemoteEndPoint">远程连接IPEndPoint</param>
        /// <returns>返回接收到的字符串数据</returns>
        public String ReceiverData_S(UdpClient Client, out IPEndPoint RemoteEndPoint)
        {
            IPEndPoint riPEndPoint = new IPEndPoint(IPAddress.Any, 0);
            Byte[] RecData = ReceiverData_B(Client, out riPEndPoint);
            String RetVal = null;
            if (RecData != null)
            {
                try { RetVal = Encoding.UTF8.GetString(RecData); }
                catch { }
            }
            RemoteEndPoint = riPEndPoint;
            return RetVal;
        }

        /// <summary>
        /// UDP接口接收数据对象(先Json序列化，再接收）
        /// </summary>
        /// <typeparam name="T">接收对象类型匹配</typeparam>
        /// <param name="Client">UDP接口</param>
        /// <param name="RemoteEndPoint">远程连接IPEndPoint</param>
        /// <returns></returns>
        public T ReceiverData<T>(UdpClient Client, out IPEndPoint RemoteEndPoint)
        {
            IPEndPoint riPEndPoint = new IPEndPoint(IPAddress.Any, 0);
            String s = ReceiverData_S(Client, out riPEndPoint);
            T RetVal = default(T);
            if(s != null)
            {
                try { RetVal = JsonConvert.DeserializeObject<T>(s, JsonSet); }
                catch { }
            }
            RemoteEndPoint = riPEndPoint;
            return RetVal;
        }
        #endregion

        #region 参数存取
        /// <summary>
        /// Every JSON send and receive of this instance shares these settings. TypeNameHandling.All
        /// writes a $type entry with the type name and the assembly name without version, and on
        /// receipt that entry chooses the class to create.
        /// </summary>
        private JsonSerializerSettings JsonSet = new JsonSerializerSettings
        {
            //忽略NULL类型值
            NullValueHandling = NullValueHandling.Ignore,
            //忽略默认(本地)类型值的序列化，接收时把省略的值还原为默认值(如 Code = OK)
            DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate,
            //序列化时写入所有对象和数组的类型
            TypeNameHandling = TypeNameHandling.All,
            //对象类型的程序集格式为简单（仅含dll名没有版本等信息）
            TypeNameAssemblyFormat = FormatterAssemblyStyle.Simple,
            //接收时只认本程序集(quaravel)的消息类型
            SerializationBinder = new TMessageBinder()
        };

        /// <summary>
        /// 只解析本程序集中的类型名，对端给出的其他类型一律拒绝
        /// </summary>
        private class TMessageBinder : DefaultSerializationBinder
        {
            public override System.Type BindToType(string assemblyName, string typeName)
            {
                // A type named with any other assembly throws; the receive methods catch that and
                // return default(T). Allowed names still go through the default resolution.
                if (assemblyName != typeof(Sockets).Assembly.GetName().Name) throw new JsonSerializationException(typeName);
                return base.BindToType(assemblyName, typeName);
            }
        }
        #endregion
    }
    #endregion

    #region JsonObject
    /// <summary>
    /// 发送消息类型实例
    /// </summary>
    public class TJsonObject_Send
    {
        /// <summary>
        /// 动作
        /// </summary>
        public String Action { get; set; }

        /// <summary>
        /// 连接时对端给的GUID
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// 代参数
        /// </summary>
        public Object Param { get; set; }

        /// <summary>
        /// 发送消息类型实例
        /// </summary>
        public TJsonObject_Send()
        {
            // Guid.Empty is the type default, so under IgnoreAndPopulate it is left out of the
            // JSON and restored on receipt.
            Action = "";
            Guid = Guid.Empty;
            // Param is declared as object, so $type decides its class on receipt; a parameter such
            // as the login type must come from this assembly to pass the binder.
            Param = null;
        }
    }

    /// <summary>
    /// 发送消息 参数：登录
    /// </summary>
    public class TJsonObject_Send_Param_Login
    {
        /// <summary>
        /// 用户名
        /// </summary>
        public String UserName;

        /// <summary>
        /// 密码
        /// </summary>
        public String Password;

        /// <summary>
        /// 参数 登录
        /// </summary>
        public TJsonObject_Send_Param_Login()
        {
            // An empty string is not the type default (null), so both fields are written even when
            // blank.
            UserName = "";
            Password = "";
        }
    }

    /// <summary>
    /// 返回消息类型实例
    /// </summary>
    public class TJsonObject_Reply
    {
        /// <summary>
        /// 返回代码
        /// </summary>
        public TJsonObject_Reply_Code Code;

        /// <summary>
        /// 返回消息
        /// </summary>
        public String Message;

        /// <summary>
        /// 返回数据
        /// </summary>
        public Object Param { get; set; }

        /// <summary>
        /// 返回消息类型实例
        /// </summary>
        public TJsonObject_Reply()
        {
            // Nothing is -1, not the enum default 0, so it is written whenever set. OK is 0, so it
            // is left out on send and put back on receipt.
            Code = TJsonObject_Reply_Code.Nothing;
            Message = "";
            Param = null;
        }
    }

    /// <summary>
    /// 返回消息代码
    /// </summary>
    public enum TJsonObject_Reply_Code
    {
        /// <summary>
        /// 无任何回复
        /// </summary>
        Nothing = -1,
        /// <summary>
        /// 返回成功
        /// </summary>
        OK = 0,
        /// <summary>
        /// 初始化 错误 GUID不匹配
        /// </summary>
        Error_Init_GuidErrer = 1001,
        /// <summary>
        /// 错误 登录
        /// </summary>
        Error_Login_Error = 2001,
        /// <summary>
        /// 超时 登录
        /// </summary>
        Error_Login_Timeout = 2002,
        /// <summary>
        /// 错误 用户名或密码
        /// </summary>
        Error_Login_UserNameOrPasswordError = 2003,
        /// <summary>
        /// 错误 用户名在线
        /// </summary>
        Error_Login_UserNameOnline = 2004,
        /// <summary>
        /// 错误 已经登录
        /// </summary>
        Error_Login_Logged = 2005,
    }
    #endregion

    #region 登录
    /// <summary>
    /// 包含所有数据库账户的类型
    /// </summary>
    public class TDBUser
    {
        /// <summary>
        /// 群数据库账户
        /// </summary>
        public TMySQLUser QunDBUser { get; set; }

        /// <summary>
        /// QQ数据库账户
        /// </summary>
        public TMySQLUser QQDBUser { get; set; }

        /// <summary>
        /// 初始化包含所有数据库账户的类型
        /// </summary>
        public TDBUser()
        {
            // Both accounts exist after construction, so callers can set their fields without null
            // checks.
            QunDBUser = new TMySQLUser();
            QQDBUser = new TMySQLUser();
        }
    }

    /// <summary>
    /// 包含数据库账户的类型
    /// </summary>
    public class TMySQLUser
    {
        /// <summary>
        /// 数据库账户
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 数据库密码
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 初始化包含数据库账户的类型
        /// </summary>
        public TMySQLUser()
        {
            UserName = "";
            Password = "";
        }
    }
    #endregion
    #endregion
}
