/*
 * Static helpers that keep settings in three stores: XML files through XmlSerializer, values under
 * one fixed HKEY_LOCAL_MACHINE subkey, and INI files through the kernel32 profile-string
 * functions. The XML and registry methods catch every exception. They report failure as
 * default(T), false or an empty string, or, in WriteReg, not at all. The INI methods pass values
 * straight to kernel32 and ignore its return codes.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using System.Runtime.InteropServices;

namespace quaravel.Func
{
    public class Config
    {
        #region XML配置操作函数
        /// <summary>
        /// 将XML文件反序列化为对象。必须写明T参数类型
        /// </summary>
        /// <typeparam name="T">输出类型</typeparam>
        /// <param name="FilePath">XML文件路径</param>
        /// <returns>反序列化后类型对象</returns>
        public static T XmlDeserialize<T>(string FilePath)
        {
            return XmlDeserialize<T>(FilePath, System.Text.Encoding.UTF8);
        }

        /// <summary>
        /// 将XML文件反序列化为对象。必须写明T参数类型
        /// </summary>
        /// <typeparam name="T">输出类型</typeparam>
        /// <param name="FilePath">XML文件路径</param>
        /// <param name="FileEncoding">XML文件编码</param>
        /// <returns>反序列化后类型对象</returns>
        public static T XmlDeserialize<T>(string FilePath, System.Text.Encoding FileEncoding)
        {
            try
            {
                // A missing file, malformed XML or XML for another type all end in default(T),
                // which is null for reference types, so callers must check the result.
                if (File.Exists(FilePath))
                {
                    XmlSerializer mySerializer = new XmlSerializer(typeof(T));
                    using (StreamReader myWriter = new StreamReader(FilePath, FileEncoding))
                    {
                        return (T)mySerializer.Deserialize(myWriter);
                    }
                }
            }
            catch
            {
            }
            return default(T);
        }

        /// <summary>
        /// 将一个对象序列化为XML格式
        /// </summary>
        /// <param name="FilePath">输出XML文件路径</param>
        /// <param name="SerializeObj">要序列化的对象</param>
        /// <returns>若失败则返回false</returns>
        public static bool XmlSerialize<T>(string FilePath, T SerializeObj)
        {
            return XmlSerialize<T>(FilePath, SerializeObj, System.Text.Encoding.UTF8);
        }

        /// <summary>
        /// 将一个对象序列化为XML格式
        /// </summary>
        /// <param name="FilePath">输出XML文件路径</param>
        /// <param name="SerializeObj">要序列化的对象</param>
        /// <param name="FileEncoding">XML文件编码</param>
        /// <returns>若失败则返回false</returns>
        public static bool XmlSerialize<T>(string FilePath, T SerializeObj, System.Text.Encoding FileEncoding)
        {
            try
            {
                //创建序列化对象
                XmlSerializer serializer = new XmlSerializer(typeof(T));

                // append false replaces any existing file rather than adding to it. Any exception,
                // including one from an XmlSerializer that cannot handle T, gives false.
                using (StreamWriter sw = new StreamWriter(FilePath, false, FileEncoding))
                {
                    //序列化对象
                    serializer.Serialize(sw, SerializeObj);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region 注册表函数
        public static string ReadReg(string name)
        {
            try
            {
                // When the subkey does not exist, OpenSubKey returns null and key.GetValue throws.
                // The catch turns this, like any access error, into "", the same result as a
                // missing value.
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\ixnobex\\youjianqunfa"))
                {
                    object keyValues = key.GetValue(name);
                    return keyValues != null ? keyValues.ToString() : "";
                }
            }
            catch
            {
                return "";
            }
        }

        public static void WriteReg(string name, string value)
        {
            try
            {
                // CreateSubKey opens the subkey or creates it. Writing under HKEY_LOCAL_MACHINE
                // usually needs administrator rights, and any failure is silently ignored.
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("SOFTWARE\\ixnobex\\youjianqunfa"))
                {
                    key.SetValue(name, value);
                }
            }
            catch
            {
            }
        }
        #endregion

        #region 读取ini文件内容
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        /// <summary>
        /// 读取指定节和关键字
        /// </summary>
        /// <param name="section">要读取的键所在的节</param>
        /// <param name="key">自定义的关键字</param>
        /// <param name="spath">ini文件路径</param>
        public static string ReadIniValue(string section, string key, string spath)
        {
            // The 1024-char buffer caps the value, so longer values come back cut to 1023
            // characters. A missing section or key yields the default "", and a file name without
            // a directory is looked up by the API in the Windows directory.
            System.Text.StringBuilder temp = new System.Text.StringBuilder(1024);
            GetPrivateProfileString(section, key, "", temp, 1024, spath);
            return temp.ToString();
        }

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, System.Text.StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// 写指定节和关键字
        /// </summary>
        /// <param name="section">要写入的键所在的节</param>
        /// <param name="key">自定义的关键字</param>
        /// <param name="value">要写入的键值</param>
        /// <param name="spath">ini文件路径</param>
        public static void WriteIniValue(string section, string key, string value, string spath)
        {
            // The API's return value is dropped, so a failed write is not reported.
            WritePrivateProfileString(section, key, value, spath);
        }
        #endregion
    }
}
