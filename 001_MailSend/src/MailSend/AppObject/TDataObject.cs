using System.IO;
using MailSend.Other.Service;

namespace MailSend.AppObject
{
    /// <summary>
    /// 窗体共用的数据对象
    /// </summary>
    public class TDataObject
    {
        /// <summary>
        /// 加载全部数据
        /// </summary>
        /// <returns>程序的Res目录不存在时返回false</returns>
        public bool LoadAllData()
        {
            // This only checks that the folder exists. PathService.InitService must run first to
            // set ResPath.
            return Directory.Exists(PathService.ResPath);
        }
    }
}
