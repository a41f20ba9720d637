using System;

namespace quaravel.Func
{
    /// <summary>
    /// 用户类型
    /// </summary>
    public enum UserType
    {
        /// <summary>
        /// 测试用户
        /// </summary>
        Test = 0,

        /// <summary>
        /// 正常用户
        /// </summary>
        Normal = 1,

        /// <summary>
        /// VIP用户
        /// </summary>
        VIP = 255,
    }
}
