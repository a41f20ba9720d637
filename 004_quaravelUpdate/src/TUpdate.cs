/*
 * Runs an update check: fetches a version string over HTTP, parses it invariantly and compares it
 * with the compiled-in Var. A strictly higher server version shows a notice, opens WebUrl, starts
 * update.exe from the startup folder and exits the process. An empty or unparsable reply is
 * handled as a connection failure, which shows an error and also exits.
 */
using System;
using System.Net;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;

namespace quaravel.Update
{
    public class TUpdate
    {
        /// <summary>
        /// Compared against the server reply: 1.2 triggers an update, while 1.1 or lower does not.
        /// </summary>
        public const Double Var = 1.1;

        private static string GetUrlText(Uri Uri, Encoding Coding, int TimeOut)
        {
            try
            {
                HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(Uri);
                // TimeOut is given in seconds and Timeout takes milliseconds, so 30 becomes 30000.
                Request.Timeout = TimeOut * 1000;
                using (StreamReader reader = new StreamReader(Request.GetResponse().GetResponseStream(), Coding))
                {
                    return reader.ReadToEnd();
                }
            }
            catch
            {
                // Every failure, such as a timeout, DNS or HTTP error, becomes an empty string,
                // which CheckUpdate reads as no connection.
                return "";
            }
        }

        ///打开一个外部程序
        private static void Execute(string cmd, string arg, string confirm)
        {
            try
            {
                Process P = new System.Diagnostics.Process();
                P.StartInfo.FileName = cmd;
                P.StartInfo.Arguments = arg;
                P.StartInfo.UseShellExecute = false;
                P.StartInfo.RedirectStandardInput = false;
                P.StartInfo.RedirectStandardOutput = false;
                P.StartInfo.RedirectStandardError = false;
                P.StartInfo.CreateNoWindow = true;
                P.Start();
                // Close releases only this handle without waiting, and the started program keeps
                // running.
                P.Close();
            }
            catch
            {
            }
        }

        public static void CheckUpdate(int AppID, string WebUrl)
        {
            string Verfile = "http://www.softhost.example/validate/ver.asp?softid=qunchengyuan";
            string Version = GetUrlText(new Uri(Verfile), Encoding.Default, 30);
            //版本号按固定格式(小数点)解析，与本机区域设置无关；不是数字的回复按连接失败处理
            Double ServerVar;
            if (Version != null && Version != "" && Double.TryParse(Version, NumberStyles.Float, CultureInfo.InvariantCulture, out ServerVar))
            {
                // An equal or lower server version falls through, and the application continues
                // normally.
                if (ServerVar > Var)
                {
                    MessageBox.Show(String.Format("软件已升级到 {0} 版，点击确定后软件将自动升级到最新版本。", Version));
                    try
                    {
                        Process.Start(WebUrl);
                    }
                    catch {
                    }

                    // Passes one argument: the archive URL and the running executable's file name,
                    // joined by '|'.
                    Execute(Application.StartupPath + @"\update.exe", "http://download.softhost.example/tqqcy_update.rar|" + Path.GetFileName(Application.ExecutablePath), null);
                    Environment.Exit(0);
                }
            }
            else
            {
                MessageBox.Show("不能连接到服务器,请联系管理员","错误",MessageBoxButtons.OK,MessageBoxIcon.Error);
                // An unreachable server ends the program, so it never runs past this check
                // offline.
                Environment.Exit(0);
            }
        }
    }
}
