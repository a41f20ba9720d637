namespace MailSend.Other.Func
{
    /// <summary>
    /// String helpers.
    /// </summary>
    public static class CharVal
    {
        /// <summary>
        ///     是否为null或空字符串
        /// </summary>
        /// <param name="Str"></param>
        /// <returns></returns>
        public static bool NullOrEmpty(string Str)
        {
            return string.IsNullOrEmpty(Str);
        }
    }
}
