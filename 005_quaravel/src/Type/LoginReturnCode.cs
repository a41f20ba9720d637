using System;

namespace quaravel.Type
{
    /// <summary>
    /// 登录返回代码
    /// </summary>
    public enum LoginReturnCode
    {
        /// <summary>
        /// 登录成功
        /// </summary>
        OK = 0,

        /// <summary>
        /// 错误登录
        /// </summary>
        Error = 1,

        /// <summary>
        /// 登录超时
        /// </summary>
        TimeOut = 2,

        /// <summary>
        /// 无法连接主机
        /// </summary>
        CantLink = 3,

        /// <summary>
        /// 用户名或密码错误
        /// </summary>
        UserNameOrPasswordError = 4,

        /// <summary>
        /// 用户名在线
        /// </summary>
        UserNameOnline = 5,

        /// <summary>
        /// 用户已经登录
        /// </summary>
        Logged = 6,

        /// <summary>
        /// 管理员登录
        /// </summary>
        Admin = 7,
    }
}
