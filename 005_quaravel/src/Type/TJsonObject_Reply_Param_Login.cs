/*
 * Carries the login reply payload, a TUser and a TDBUser, both null until set; TLoginReturn
 * extends it with a result code.
 */
using System;
using quaravel.Func;

namespace quaravel.Type
{
    public class TJsonObject_Reply_Param_Login
    {
        public TUser LoginUser;
        public TDBUser DBUser;

        public TJsonObject_Reply_Param_Login()
        {
            this.LoginUser = null;
            this.DBUser = null;
        }
    }
}
