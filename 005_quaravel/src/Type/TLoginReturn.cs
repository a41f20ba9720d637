/*
 * Adds a result code to the login payload; Code starts as TimeOut until TClient.Login sets it.
 */
using System;
using quaravel.Func;

namespace quaravel.Type
{
    public class TLoginReturn : TJsonObject_Reply_Param_Login
    {
        public LoginReturnCode Code;

        public TLoginReturn()
        {
            this.Code = LoginReturnCode.TimeOut;
        }
    }
}
