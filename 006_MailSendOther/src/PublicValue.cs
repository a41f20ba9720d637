using SolbeRiaLibrary.Service;

namespace MailSend.Other
{
    /// <summary>
    /// 公共对象
    /// </summary>
    public static class PublicValue
    {
        /// <summary>
        ///     验证SDK客户端
        /// </summary>
        public static ClientService SolbeRia = new ClientService();
    }
}
