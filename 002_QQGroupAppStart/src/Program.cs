/*
 * Starts the desktop client by initializing the shared app object, checking for updates,
 * connecting to the login gateway, then showing the login dialog and, only if it returns OK, the
 * main form. The same app object is handed to both forms, and the client connection is closed in a
 * finally block however the forms end.
 */
using System;
using System.Windows.Forms;

using QQGroup.AppObject;
using quaravel.Func;
using QQGroup.AppLogin;
using QQGroup.AppMain;
using Sunisoft.IrisSkin;

namespace QQGroup.AppStart
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Visual styles and text rendering must be set before any window is created.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            TAppObject appObj = new TAppObject();
            if (!appObj.Init())
            {
                MsgBox.ShowAppError();
            }
            quaravel.Update.TUpdate.CheckUpdate(0, appObj.OEM.GetStr("officalurl"));
            appObj.Client.Connection("gate1.example", 8599, 8598);
            // Only the result of this second connection attempt decides whether startup continues.
            if (!(appObj.Client.Connection("gate2.example", 8599, 8598)))
            {
                MsgBox.ShowErrorBox("无法连接登录服务器。请联系管理员");
                return;
            }
            try
            {
                // Disposing the skin engine at the end of this block removes the skin after both
                // forms have closed.
                using (SkinEngine SkinEngine = new SkinEngine())
                {
                    SkinEngine.SkinFile = TAppObject.DataDir + "skin.ssk";
                    SkinEngine.SkinDialogs = false;
                    using (TLogin login = new TLogin())
                    {
                        login.AppObj = appObj;
                        login.Init();
                        if (login.ShowDialog() == DialogResult.OK)
                        {
                            using (AppMain.TMainForm MainForm = new TMainForm())
                            {
                                MainForm.AppObj = appObj;
                                // The main form's context menus are registered with the skin
                                // before the form is initialized and shown.
                                SkinEngine.AddContextMenuStrip(MainForm.Group_cms);
                                SkinEngine.AddContextMenuStrip(MainForm.QQ_cms);
                                MainForm.Init();
                                MainForm.ShowDialog();
                            }
                        }
                    }
                }
            }
            finally
            {
                // This also runs when login is cancelled or a form throws.
                appObj.Client.Disconnection();
            }
        }
    }
}
