using System;
using System.Windows.Forms;
using QQGroup.AppObject;
using QQGroup.AppLogin;
using QQGroup.AppMain;
using quaravel.Func;
using quaravel.Update;
using Sunisoft.IrisSkin;
using quaravel.Type;

namespace QQGroup.AppStart
{
    static class Program
    {
        /// <summary>
        ///  应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            TAppObject appObj = new TAppObject();
            
            if (!appObj.Init())
                MsgBox.ShowAppError();

            TUpdate.CheckUpdate(0, (appObj.OEM as TOEM).GetStr("officalurl"));

            // Returning here, before the try block, means Disconnection runs only after a
            // successful connection.
            if (!appObj.Client.Connection("login.server.example", 8599, 8598))
            {
                MsgBox.ShowErrorBox("无法连接登录服务器。请联系管理员");
                return;
            }

            try
            {
                using (SkinEngine se = new SkinEngine())
                {
                    se.SkinFile = TAppObject.DataDir + @"skin.ssk";
                    se.SkinDialogs = false;
                    using (TLogin fLogin = new TLogin())
                    {
                        fLogin.AppObj = appObj;
                        fLogin.Init();
                        // Any result other than OK ends the program without opening the main
                        // window.
                        if (fLogin.ShowDialog() == DialogResult.OK)
                        {
                            using (TMainForm fMain = new TMainForm())
                            {
                                fMain.AppObj = appObj;
                                // Both menu strips are registered with the skin engine before the
                                // main window is shown, so they are skinned too.
                                se.AddContextMenuStrip(fMain.Group_cms);
                                se.AddContextMenuStrip(fMain.QQ_cms);
                                fMain.Init();
                                fMain.ShowDialog();
                            }
                        }
                    }
                }
            }
            finally
            {
                // Runs whether the dialogs close normally or throw.
                appObj.Client.Disconnection();
            }
        }
    }
}
