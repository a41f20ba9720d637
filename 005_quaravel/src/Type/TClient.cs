/*
 * Client side of a session with a server, using TCP for request and reply and UDP for one-way
 * notices. Connection opens both sockets and sends a Hello over TCP whose OK reply assigns the
 * client Guid. Login then sends credentials on the same TCP link, while heartbeats, LoginOut and
 * Goodbye go over UDP tagged with that Guid. Replies are awaited by polling Available every 200 ms
 * until a deadline, not by blocking reads. The Guid and the UDP socket are shared with a
 * background heartbeat thread, which stops once m_Client_UDP is replaced or cleared.
 */
using System;
using System.Net.Sockets;
using quaravel.Func;
using System.Threading;
using System.Windows.Forms;

namespace quaravel.Type
{
    public class TClient
    {
        private Guid m_ClientGuid = Guid.Empty;
        private Sockets Sockets = new Sockets();
        private TcpClient m_Client;
        /// <summary>
        /// Set only after the server's OK reply to Hello; IsConn needs it as well as a connected
        /// TCP socket.
        /// </summary>
        private bool ShakeHands = false;
        private UdpClient m_Client_UDP;

        public bool IsConn
        {
            get
            {
                return m_Client != null && m_Client.Connected && this.ShakeHands;
            }
        }

        public bool Connection(string Host, int Port_TCP, int Port_UDP)
        {
            // Disconnection clears the Guid, so the Hello below goes out with Guid.Empty. A failed
            // earlier attempt leaves its sockets assigned, so this step also closes them.
            if (m_Client != null)
            {
                this.Disconnection();
            }
            try
            {
                this.ShakeHands = false;
                m_Client = new TcpClient();
                m_Client.Connect(Host, Port_TCP);
                m_Client_UDP = new UdpClient();
                m_Client_UDP.DontFragment = false;
                m_Client_UDP.EnableBroadcast = false;
                m_Client_UDP.ExclusiveAddressUse = false;
                m_Client_UDP.MulticastLoopback = false;
                m_Client_UDP.Ttl = 128;
                // UDP Connect only fixes the default remote end point for later sends; no packet
                // is exchanged.
                m_Client_UDP.Connect(Host, Port_UDP);
                // On OK, the server's reply carries the new client Guid as text in Param. An
                // Error_Init_GuidErrer reply gives false at once; any other reply is skipped, and
                // waiting continues for up to 15 s or until the TCP link drops.
                if (this.Sockets.SendData(new TJsonObject_Send { Action = "Hello", Guid = this.m_ClientGuid, Param = null }, m_Client))
                    {
                        DateTime S = DateTime.Now;
                        while (m_Client.Connected && Time.TimeDiffMilli(S) < 15000)
                        {
                            if (m_Client.Available > 0)
                            {
                                TJsonObject_Reply R = this.Sockets.ReceiverData<TJsonObject_Reply>(m_Client);
                                if (R != null)
                                {
                                    switch (R.Code)
                                    {
                                        case TJsonObject_Reply_Code.OK:
                                            this.m_ClientGuid = new Guid(R.Param.ToString());
                                            // The heartbeat thread starts just before ShakeHands
                                            // is set, and IsBackground keeps it from holding the
                                            // process open.
                                            Thread t = new Thread(HeartbeatFunc) { IsBackground = true };
                                            t.Start();
                                            this.ShakeHands = true;
                                            return true;
                                        case TJsonObject_Reply_Code.Error_Init_GuidErrer:
                                            this.m_ClientGuid = Guid.Empty;
                                            return false;
                                    }
                                }
                            }
                            Thread.Sleep(200);
                        }
                    }

                
            }
            catch
            {
            }
            // A timeout, a dropped link, an unreachable host or a Param that is not a Guid all end
            // here with false. The sockets stay open until the next Connection or Disconnection.
            return false;
        }

        public TLoginReturn Login(string UserName, string Password)
        {
            TLoginReturn ret = null;
            try
            {
                if (this.IsConn)
                {
                    // Empty credentials are rejected as UserNameOrPasswordError without contacting
                    // the server.
                    if (!string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(Password))
                    {
                        TJsonObject_Send_Param_Login M1 = new TJsonObject_Send_Param_Login { UserName = UserName, Password = Password };
                        if (this.Sockets.SendData(new TJsonObject_Send { Action = "Login", Guid = this.m_ClientGuid, Param = M1 }, m_Client))
                        {
                            DateTime S = DateTime.Now;
                            // Polls every 200 ms for up to 30 s and, unlike Connection, does not
                            // stop early when the TCP link drops. Reply codes not listed below are
                            // skipped and waiting goes on.
                            while (ret == null && Time.TimeDiffMilli(S) < 30000)
                            {
                                if (m_Client.Available > 0)
                                {
                                    TJsonObject_Reply R = this.Sockets.ReceiverData<TJsonObject_Reply>(m_Client);
                                    if (R != null)
                                    {
                                        switch (R.Code)
                                        {
                                            case TJsonObject_Reply_Code.OK:
                                            // A reply saying the user is already logged in is
                                            // treated as success and still carries the user data.
                                            case TJsonObject_Reply_Code.Error_Login_Logged:
                                                // If Param is not a TJsonObject_Reply_Param_Login,
                                                // the cast throws and the outer catch returns Error.
                                                TJsonObject_Reply_Param_Login T = (TJsonObject_Reply_Param_Login)R.Param;
                                                ret = new TLoginReturn { Code = LoginReturnCode.OK, LoginUser = T.LoginUser, DBUser = T.DBUser };
                                                break;
                                            case TJsonObject_Reply_Code.Error_Login_Error:
                                                ret = new TLoginReturn { Code = LoginReturnCode.Error };
                                                break;
                                            case TJsonObject_Reply_Code.Error_Login_Timeout:
                                                ret = new TLoginReturn { Code = LoginReturnCode.TimeOut };
                                                break;
                                            case TJsonObject_Reply_Code.Error_Login_UserNameOnline:
                                                ret = new TLoginReturn { Code = LoginReturnCode.UserNameOnline };
                                                break;
                                            case TJsonObject_Reply_Code.Error_Login_UserNameOrPasswordError:
                                                ret = new TLoginReturn { Code = LoginReturnCode.UserNameOrPasswordError };
                                                break;
                                        }
                                    }
                                }
                                Thread.Sleep(200);
                            }
                            // ret can still be null here only when the 30 s deadline ran out.
                            if (ret == null && Time.TimeDiffMilli(S) >= 30000)
                            {
                                ret = new TLoginReturn { Code = LoginReturnCode.TimeOut };
                            }
                        }
                        else
                        {
                            ret = new TLoginReturn { Code = LoginReturnCode.CantLink };
                        }
                    }
                    else
                    {
                        ret = new TLoginReturn { Code = LoginReturnCode.UserNameOrPasswordError };
                    }
                }
                else
                {
                    // Without a completed handshake the result is CantLink, the same as a failed
                    // send.
                    ret = new TLoginReturn { Code = LoginReturnCode.CantLink };
                }
            }
            catch
            {
                ret = new TLoginReturn { Code = LoginReturnCode.Error };
            }
            return ret;
        }

        public void Disconnection()
        {
            // Goodbye is sent before the Guid is cleared, because the Guid identifies the session.
            // Nulling m_Client_UDP afterwards also stops the heartbeat thread within about a
            // second.
            this.Sockets.SendData(new TJsonObject_Send { Action = "Goodbye", Guid = this.m_ClientGuid, Param = null }, m_Client_UDP);
            m_ClientGuid = Guid.Empty;
            ShakeHands = false;
            if (m_Client != null) m_Client.Close();
            m_Client = null;            
            if (m_Client_UDP != null) m_Client_UDP.Close();
            m_Client_UDP = null;
        }

        public void LoginOut()
        {
            if (m_Client_UDP != null)
            {
                // Sent twice because UDP does not confirm delivery, so losing one datagram still
                // leaves the other. The sockets and Guid are kept; Disconnection closes them.
                this.Sockets.SendData(new TJsonObject_Send { Action = "LoginOut", Guid = this.m_ClientGuid, Param = null }, m_Client_UDP);
                this.Sockets.SendData(new TJsonObject_Send { Action = "LoginOut", Guid = this.m_ClientGuid, Param = null }, m_Client_UDP);
            }
        }

        private void HeartbeatFunc()
        {
            //只为启动时的连接发心跳，断开或重新连接后结束
            UdpClient Client_UDP = m_Client_UDP;
            // The loop ends when the field no longer refers to the socket captured at start. A
            // heartbeat goes out about every 3 s, reading the current Guid each time, and the
            // check after each one-second sleep lets the thread quit within about a second.
            while (Client_UDP != null && m_Client_UDP == Client_UDP)
            {
                this.Sockets.SendData(new TJsonObject_Send { Action = "Heartbeat", Guid = this.m_ClientGuid, Param = null }, Client_UDP);
                for (int i = 0; i < 3; i++)
                {
                    if(m_Client_UDP!=Client_UDP)
                        break;
                    Thread.Sleep(1000);
                }
            }
        }
    }
}
