/*
 * Runs the startup sequence of the mail-sending application. It relaunches itself under a fixed
 * launcher file name, runs the native update checks, strips matching hosts entries, resets the
 * system clock from a server time, and loads or fetches the version-info text. After checking
 * where it runs from, it initializes the SolbeRia service with that text, optionally decodes login
 * details from the command line, and shows the login form and then the main form. The static
 * MainForm field links Main to the LoginOut handler, which closes that form and ends the process.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using MailSend.Other;
using MailSend.Other.Service;
using MailSend.Other.Func;
using MailSend.AppObject;

namespace MailSend.AppStart
{
    static class Program
    {
        // UpdateLabDLL函数（用于升级程序）
        [DllImport("UpdateLab.dll", EntryPoint = "CheckUpdateV2W", CharSet = CharSet.Unicode)]
        public static extern void CheckUpdateV2(IntPtr Handle, StringBuilder CheckURL, StringBuilder BasePath,
                        StringBuilder MainProgramName, StringBuilder RestartProgramName, StringBuilder RestartParam,
                        bool ForcedUpdate, bool ShutdownProgram, bool AutoComplete);
        [DllImport("UpdateLab.dll", EntryPoint = "GetUpdateStats")]
        private static extern bool GetUpdateStats();


        // 主界面对象
        static MailSend.AppMain.TAppMain MainForm;

        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        public static void Main(string[] Args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Any exception thrown by a startup step ends up in the catch as an error box. The
            // early returns inside this block still pass through finally, so SolbeRia.End runs on
            // them too.
            try
            {
                // 初始化路径服务
                PathService.InitService(Application.StartupPath, "Public");

                // 检查更新
                CheckUpdate(Args);

                // 检查hosts
                CheckHosts();

                CheckTime();

                // OEM2 is the cached form of the version text and is read as UTF-8 when present.
                // Otherwise the OEM file's text is converted through GetNewOem and the result is
                // cached to OEM2.
                string oem2Path = Path.Combine(PathService.ResPath, "OEM2");
                if (!File.Exists(oem2Path))
                {
                    string oemPath = Path.Combine(PathService.ResPath, "OEM");
                    if (!File.Exists(oemPath))
                    {
                        // With neither file present startup stops here, though finally still ends
                        // the service session.
                        MessageBox.Show("未发现版本信息文件，程序停止运行，请联系客服索要或到官网下载最新软件安装包使用！");
                        return;
                    }

                    var ret = SolbeRiaLibrary.APISdk.ServiceAPI.getNewOem.GetNewOem(File.ReadAllText(oemPath), 6);
                    // An empty conversion result writes no cache and leaves PublicConst.OEM2
                    // unchanged, and startup continues.
                    if (!string.IsNullOrEmpty(ret.NewOem))
                    {
                        File.WriteAllText(oem2Path, ret.NewOem, Encoding.UTF8);
                        PublicConst.OEM2 = ret.NewOem;
                    }
                }
                else
                {
                    PublicConst.OEM2 = File.ReadAllText(oem2Path, Encoding.UTF8);
                }

                // A startup path under the temp folder is rejected, which covers archive tools
                // that extract the program to temp before running it.
                if (Application.StartupPath.Contains(Path.GetTempPath()))
                {
                    MessageBox.Show("不要在压缩包中直接运行主程序文件，请解压后使用！", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                string SysPath = System.Environment.SystemDirectory;
                string AppPath = Application.StartupPath;
                Version Ver = System.Environment.OSVersion.Version;
                Version CheckVer = new Version("6.2");

                // The first three characters are the drive root, such as "C:\". Padding the system
                // directory with three NULs keeps Substring from throwing when it is shorter than
                // that. The warning only appears on OS version 6.2 and later (Windows 8 onward).
                if ((SysPath + "\0\0\0").Substring(0, 3) == AppPath.Substring(0, 3) && Ver.CompareTo(CheckVer) >= 0)
                {
                    if (MessageBox.Show("检测到您的软件在系统盘下运行，可能会导致部分功能失效。若出现这种情况，请将软件文件夹移动到非系统盘下使用！是否继续运行", "检测到您的软件在系统盘下运行", MessageBoxButtons.YesNo) == DialogResult.No)
                    {
                        return;
                    }
                }

                PublicValue.SolbeRia.Init(null, 6, "emailqunfa", PublicConst.OEM2, 86400);

                // A lookup of the "Title" entry serves as the check that Init worked, and an empty
                // value stops startup.
                var runOK = PublicValue.SolbeRia.GetOEM("Title");
                if (string.IsNullOrEmpty(runOK))
                {
                    MsgBox.ShowErrorBox("获取版本信息失败，请稍后重试！");
                    return;
                }

                string strLoginURL = "";
                string uName = "";
                string password = "";
                bool IsWebLogin = true;

                // Arguments are concatenated with no separator, so a single Base64 token split by
                // spaces comes back whole. The decoded text, read with the default code page, must
                // hold at least three comma fields. For example, "name,secret,1" selects the login
                // dialog, while any third field other than "1" selects silent login. Fewer than
                // three fields throw, and the catch shows that as an error box.
                if (Args.Length > 0)
                {
                    foreach (string m in Args)
                        strLoginURL = strLoginURL + m;

                    byte[] bytes = Convert.FromBase64String(strLoginURL);
                    strLoginURL = Encoding.Default.GetString(bytes);

                    string[] tempArr = strLoginURL.Split(',');
                    uName = tempArr[0];
                    password = tempArr[1];

                    IsWebLogin = tempArr[2] == "1" ? true : false;
                }

                // 软件过期退出程序
                PublicValue.SolbeRia.LoginOut += new SolbeRiaLibrary.Service.LoginOutHandle(SolbeRia_LoginOut);

                TDataObject DataObj = new TDataObject();
                // A failed data load only reports an error, and startup continues with the same
                // object.
                if (!DataObj.LoadAllData())
                {
                    MsgBox.ShowAppError();
                }

                // The login form and the main form share one TDataObject instance.
                AppLogin.TAppLogin LoginForm = new AppLogin.TAppLogin()
{
    DataObj = DataObj
};

                if (IsWebLogin)
                {
                    // With no command-line data the plain dialog is shown; otherwise the overload
                    // that receives the decoded name and password is used.
                    if ((string.IsNullOrEmpty(strLoginURL) ? LoginForm.ShowDialog() : LoginForm.ShowDialog(uName, password)) == DialogResult.OK)
                    {
                        MainForm = new AppMain.TAppMain()
{
    DataObj = DataObj
                        };

                        MainForm.InitFrom();
                        MainForm.ShowDialog();
                        // Clearing the field after the dialog closes makes a later LoginOut skip
                        // the Invoke and just exit.
                        MainForm = null;
                    }
                }
                else
                {
                    // Silent login path, which shows the main form only when Login returns OK.
                    if (LoginForm.Login(uName, password) == DialogResult.OK)
                    {
                        MainForm = new AppMain.TAppMain()
{
    DataObj = DataObj
                        };

                        MainForm.InitFrom();
                        MainForm.ShowDialog();
                        MainForm = null;
                    }
                }
            }
            catch (Exception ex)
            {
                MsgBox.ShowErrorBox(ex.Message);
            }
            finally
            {
                PublicValue.SolbeRia.End();
            }
        }


        /// <summary>
        /// 软件过期退出程序
        /// </summary>
        private static void SolbeRia_LoginOut(SolbeRiaLibrary.Enumeration.EnumerationOutCauses OutCode)
        {
            // MainForm is null before the main form exists and after it has closed, and in that
            // case the handler only exits.
            if (MainForm != null)
            {
                // Invoke runs Close on the thread that owns the form rather than on the thread
                // raising the event.
                MainForm.Invoke(new Action(MainForm.Close));

                // Causes not listed here close the form without showing a message.
                switch (OutCode)
                {
                    case SolbeRiaLibrary.Enumeration.EnumerationOutCauses.ClientAuthExpires:	// 试用时间到
                        MessageBox.Show("试用时间已到，请购买......",
                                            "提示",
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Asterisk);
                        break;
                    case SolbeRiaLibrary.Enumeration.EnumerationOutCauses.ClientFailureCommunication:	// 通讯错误
                        MessageBox.Show("通讯错误。",
                                            "提示",
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Asterisk);
                        break;
                    case SolbeRiaLibrary.Enumeration.EnumerationOutCauses.ClientLoginOut:	// 你已被迫下线
                        MessageBox.Show("您的登录密码可能被修改或不正确，您被迫下线！请重新登录软件，如还有问题请与管理员联系！",
                                        "提示",
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Asterisk);
                        break;
                }
            }

            // The process ends for every cause, whether or not a form was open.
            Environment.Exit(0);
        }

        private static void CheckHosts()
        {
            if (File.Exists(@"C:\Windows\System32\drivers\etc\hosts"))
            {
                try
                {
                    StringBuilder okString = new StringBuilder();
                    bool IsChange = false;
                    using (StreamReader sr = new StreamReader(@"C:\Windows\System32\drivers\etc\hosts", Encoding.Default))
                    {
                        while (!sr.EndOfStream)
                        {
                            string str = sr.ReadLine();
                            // Each line is lowercased before matching, so the domain fragments
                            // match in any case. A line containing any of them is dropped, and
                            // every other line is kept in okString in order.
                            if (str.ToLower().IndexOf("vendor-a.example") >= 0 ||
                                str.ToLower().IndexOf("vendor-b.example") >= 0 ||
                                str.ToLower().IndexOf("vendor-c.example") >= 0 ||
                                str.ToLower().IndexOf("vendor-d.example") >= 0 ||
                                str.ToLower().IndexOf("vendor-e.example") >= 0 ||
                                str.ToLower().IndexOf("vendor-f.example") >= 0 ||
                                str.ToLower().IndexOf("vendor-g.example") >= 0)
                            {
                                IsChange = true;
                            }
                            else
                            {
                                okString.AppendLine(str);
                            }
                        }
                    }

                    // The file is rewritten, in the same default encoding, only when at least one
                    // line was dropped. Read or write failures, such as missing rights, fall into
                    // the catch below.
                    if (IsChange)
                    {
                        MessageBox.Show("官方检测到您的系统hosts文件被盗版、破解版软件劫持，可能导致软件无法正常运行或软件官网无法打开。\n点击确定后将自动修复，若360等杀毒软件拦截，请允许操作，以便软件可以正常使用！！！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        using (StreamWriter sw = new StreamWriter(@"C:\Windows\System32\drivers\etc\hosts", false, Encoding.Default))
                        {
                            sw.Write(okString.ToString());
                        }
                    }
                }
                catch
                {
                    MessageBox.Show("软件无法恢复您被劫持的hosts文件，请确认是否已经关闭电脑上的杀毒软件或系统感染病毒！\n若还是无法修复，请尝试用360等工具修复一下系统！", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private static void CheckTime()
        {
            // DateTime.MinValue from GetServerTime is treated as "no server time", and no check is
            // made.
            DateTime dt = quaravel.Func.Time.GetServerTime();
            if (dt != DateTime.MinValue)
            {
                // Ticks are 100 ns, so dividing by 10,000,000 gives seconds, and 86400 seconds is
                // one day. For example, a clock 25 hours behind gives 90000 seconds, which
                // triggers the reset.
                long ts = Math.Abs((dt - DateTime.Now).Ticks);
                if ((ts / 10000000L) >= 86400)
                {
                    MsgBox.ShowInfoBox("软件检测到您的系统时间异常。\n这可能会造成您使用软件时发生未知错误，造成软件无法正常使用。\n点击确定后软件将自动帮助你校对系统时间。\n若360等杀毒软件拦截，请允许操作，以便软件可以正常使用！！！");
                    Other.Func.Datetime.SetDate(dt);
                }
            }
        }

        private static void CheckUpdate(string[] args)
        {
            // First stage of a two-step relaunch. When running under any other name, the program
            // copies itself and its config to the launcher name, records its own path in
            // ExecutablePath.txt, starts the copy with the same arguments and exits.
            if (!string.Equals(Path.GetFileName(Application.ExecutablePath), "启动程序.exe", StringComparison.OrdinalIgnoreCase))
            {
                // Old copies are deleted first because File.Copy without overwrite throws when the
                // target exists.
                if (File.Exists(Application.StartupPath + @"\启动程序.exe".ToLower()))
                    File.Delete(Application.StartupPath + @"\启动程序.exe");

                if (File.Exists(Application.StartupPath + @"\启动程序.exe.config".ToLower()))
                    File.Delete(Application.StartupPath + @"\启动程序.exe.config");

                try
                {
                    // Copy failures are only written to the console, so the launch below still
                    // runs and uses whatever copy is present.
                    File.Copy(Application.ExecutablePath, Application.StartupPath + @"\启动程序.exe");
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }

                try
                {
                    File.Copy(Application.ExecutablePath + ".config", Application.StartupPath + @"\启动程序.exe.config");
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }

                File.WriteAllText(Application.StartupPath + @"\ExecutablePath.txt", Application.ExecutablePath, Encoding.UTF8);

                // The arguments are joined with spaces, and Main later concatenates them back into
                // the Base64 token.
                System.Diagnostics.Process.Start(Application.StartupPath + @"\启动程序.exe", String.Join(" ", args));
                Environment.Exit(0);
                return;
            }
            else
            {
                // Second stage, inside the launcher copy. It reads the recorded path and deletes
                // the original executable, its config and the record file, and each failure is
                // only logged.
                if (File.Exists(Application.StartupPath + @"\ExecutablePath.txt"))
                {
                    string tempExecutablePath = File.ReadAllText(Application.StartupPath + @"\ExecutablePath.txt");
                    if (!string.IsNullOrWhiteSpace(tempExecutablePath))
                    {
                        try
                        {
                            File.Delete(tempExecutablePath.ToLower());
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }

                        try
                        {
                            File.Delete(tempExecutablePath + ".config".ToLower());
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }

                        try
                        {
                            File.Delete(Application.StartupPath + @"\ExecutablePath.txt");
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }
                    }
                }
            }

            // Only the launcher copy reaches this point. This call checks the main program with
            // forced update and shutdown enabled, and restarts it under its own file name with the
            // same arguments. AutoComplete is on only when ServiceLoc equals ChinaLocationAli.
            CheckUpdateV2(IntPtr.Zero, new StringBuilder("http://update.vendor-e.example/CheckUpdate.php?skey=yjqf"), new StringBuilder(Application.StartupPath + "\\"),
                           new StringBuilder(Path.GetFileName(Application.ExecutablePath)), new StringBuilder(Path.GetFileName(Application.ExecutablePath)),
                           new StringBuilder(String.Join(" ", args)), true, true, PublicValue.SolbeRia.ServiceLoc == SolbeRiaLibrary.Enumeration.EnumerationServerLoc.ChinaLocationAli);

            // The second call updates the Res\Routers folder with empty program names and no
            // shutdown, so no program is restarted for it.
            CheckUpdateV2(IntPtr.Zero, new StringBuilder("http://update.vendor-e.example/CheckUpdate.php?skey=router"), new StringBuilder(Application.StartupPath + "\\Res\\Routers\\"),
                           new StringBuilder(""), new StringBuilder(""),
                           new StringBuilder(""), true, false, true);
        }
    }
}
