using quaravel.Func;

namespace QQGroup.AppObject
{
    /// <summary>
    /// 程序设置
    /// </summary>
    public class TSetting
    {
        /// <summary>
        /// 上次登录的用户名
        /// </summary>
        public string LoginUsername = "";
    }

    /// <summary>
    /// 设置的读写(XML)
    /// </summary>
    public static class SettingMag
    {
        /// <summary>
        /// 读取设置，文件不存在时返回新设置
        /// </summary>
        public static TSetting LoadSetting(string FilePath)
        {
            return Config.XmlDeserialize<TSetting>(FilePath) ?? new TSetting();
        }

        /// <summary>
        /// 保存设置
        /// </summary>
        public static bool SaveSetting(TSetting Setting, string FilePath)
        {
            return Config.XmlSerialize(FilePath, Setting);
        }
    }
}
