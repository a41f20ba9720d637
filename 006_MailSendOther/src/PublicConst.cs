namespace MailSend.Other
{
    /// <summary>
    /// 公共常量
    /// </summary>
    public static class PublicConst
    {
        /// <summary>
        ///     OEM标识
        /// </summary>
        public static string OEM2 = "";
    }
}
