/*
 * Calls a remote licence service over HTTP to log in, log out and check a session, and turns its
 * text replies into LoginRet or bool results. Login parses a '|'-separated reply into a status, a
 * paid flag and three timestamps, then builds the TUser for the session.
 */
using System;

namespace quaravel.Func
{
    public class UserCheck
    {
        public enum LoginStatus
        {
            OK,
            UserNameOrPasswordError,
            TimeOut,
            Error
        }

        /// <summary>
        /// Status defaults to OK as the first enum member, so Login sets it explicitly on every
        /// path. LoginUser stays null unless Status is OK.
        /// </summary>
        public struct LoginRet
        {
            public LoginStatus Status;
            public TUser LoginUser;
            public bool Charges;
            public DateTime ExpireTime;
            public DateTime LastCheckTime;
            public DateTime LoginTime;
        }

        public static LoginRet Login(string UserName, string Password, string SoftID)
        {
            string h = NetWork.GetUrlText(string.Format("http://www.licence-server.example/validate/update.asp?username={0}&password={1}&softid={2}", UserName, Password, SoftID));
            LoginRet ret = new LoginRet();
            // An empty or null reply counts as TimeOut, and a first field other than "1" as
            // UserNameOrPasswordError. A first field of "1" with fewer than five fields gives
            // Error, while "1|1|<expire>|<last check>|<login time>" gives OK with Charges true.
            if (!string.IsNullOrEmpty(h))
            {
                string[] ts = h.Split('|');
                if (h != "0" && ts[0] == "1")
                {
                    if (ts != null && ts.Length >= 5)
                    {
                        ret.Status = LoginStatus.OK;
                        ret.Charges = ts[1] == "1";
                        // Unparseable timestamps fall back to DateTime.MinValue, except the login
                        // time, which falls back to the current time.
                        try { ret.ExpireTime = Convert.ToDateTime(ts[2]); }
                        catch { ret.ExpireTime = DateTime.MinValue; }
                        try { ret.LastCheckTime = Convert.ToDateTime(ts[3]); }
                        catch { ret.LastCheckTime = DateTime.MinValue; }
                        try { ret.LoginTime = Convert.ToDateTime(ts[4]); }
                        catch { ret.LoginTime = DateTime.Now; }
                        TUser u = new TUser();
                        u.Username = UserName;
                        u.Password = Password;
                        // Paid accounts become UserType.Normal and keep the server's expiry;
                        // others become Test, with Expire left at MinValue.
                        u.Type = ret.Charges ? UserType.Normal : UserType.Test;
                        u.LoginTime = ret.LoginTime;
                        u.Expire = ret.Charges ? ret.ExpireTime : DateTime.MinValue;
                        ret.LoginUser = u;
                    }
                    else
                    {
                        ret.Status = LoginStatus.Error;
                    }
                }
                else
                {
                    ret.Status = LoginStatus.UserNameOrPasswordError;
                }
            }
            else
            {
                ret.Status = LoginStatus.TimeOut;
            }
            return ret;
        }

        public static bool LoginOut(string UserName, string Password, string SoftID)
        {
            string h = NetWork.GetUrlText(string.Format("http://www.licence-server.example/validate/checklogin.asp?pattern=2&username={0}&password={1}&softid={2}", UserName, Password, SoftID));
            // Returns true only when the service sends back nothing.
            return string.IsNullOrEmpty(h);
        }

        public static bool LoginCheck(string UserName, string Password, string SoftID)
        {
            string h = NetWork.GetUrlText(string.Format("http://www.licence-server.example/validate/checklogin.asp?pattern=1&username={0}&password={1}&softid={2}", UserName, Password, SoftID));
            // Only the exact reply "0" reports a failed check; an empty or null reply, like any
            // other text, counts as still logged in.
            return string.IsNullOrEmpty(h) || h != "0";
        }


    }
}
