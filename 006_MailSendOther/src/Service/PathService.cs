using System.IO;

namespace MailSend.Other.Service
{
    /// <summary>
    /// 程序路径服务
    /// </summary>
    public static class PathService
    {
        /// <summary>
        ///     程序资源目录(启动目录下的Res)
        /// </summary>
        public static string ResPath { get; private set; }

        /// <summary>
        ///     初始化路径服务
        /// </summary>
        /// <param name="StartPath">启动目录</param>
        /// <param name="Name">名称</param>
        public static void InitService(string StartPath, string Name)
        {
            ResPath = Path.Combine(StartPath, "Res");
        }
    }
}
