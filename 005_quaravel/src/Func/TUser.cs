/*
 * Holds one user's name, password, account type, login time and expiry; UserCheck.Login fills it
 * from the licence service reply.
 */
using System;

namespace quaravel.Func
{
    public class TUser
    {
        public string Username;
        public string Password;
        public UserType Type;
        public DateTime LoginTime;
        public DateTime Expire;

        /// <summary>
        /// Defaults to an empty Test user whose times are DateTime.MinValue.
        /// </summary>
        public TUser()
        {
            Username = "";
            Password = "";
            this.Type = UserType.Test;
            LoginTime = DateTime.MinValue;
            Expire = DateTime.MinValue;
        }
    }
}
