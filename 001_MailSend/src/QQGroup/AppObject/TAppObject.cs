using System;
using System.IO;
using quaravel.Func;
using quaravel.Type;

namespace QQGroup.AppObject
{
    /// <summary>
    /// 程序共用的数据对象
    /// </summary>
    public class TAppObject
    {
        /// <summary>
        /// 程序数据目录(以分隔符结尾)
        /// </summary>
        public static string DataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data") + Path.DirectorySeparatorChar;

        public TOEM OEM { get; set; }
        public TSetting Setting { get; set; }
        public TClient Client { get; set; }
        public TUser LoginUser { get; set; }
        public TDBUser DBUser { get; set; }

        /// <summary>
        /// 初始化：创建客户端，加载OEM文件和设置
        /// </summary>
        /// <returns>OEM文件无法加载时返回false</returns>
        public bool Init()
        {
            Client = new TClient();
            OEM = new TOEM();
            // DataDir is joined by plain concatenation, so it must end with a separator. Without a
            // readable OEM file Init returns here, leaving Setting null while Client is already
            // made.
            if (!OEM.LoadFile(DataDir + "OEM.dat")) return false;
            Setting = SettingMag.LoadSetting(DataDir + "Setting.cfg");
            return true;
        }
    }
}
