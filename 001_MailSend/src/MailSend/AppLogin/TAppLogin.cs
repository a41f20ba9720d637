/*
 * Shows a modal login dialog that checks a username and password through
 * PublicValue.SolbeRia.Login and reports the outcome as a DialogResult. Callers set DataObj and
 * then call one of the ShowDialog overloads. These fill in the OEM title, links and skin before
 * the form's Load handler restores the last saved username and password from per-user settings,
 * unless a username was passed in. A successful login stores the username with a DPAPI-protected
 * password in those settings, while a failed one shows an error and leaves the dialog open. At
 * construction the hosts file is scanned for certain host names, and a match or a read error
 * disables the credential fields and takes away the login button.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using MailSend.AppObject;
using MailSend.Other;
using MailSend.Other.Func;
using MailSend.Other.Service;
using SolbeRiaLibrary.APISdk.EnumData;

namespace MailSend.AppLogin
{
    /// <summary>
    /// 验证登录
    /// </summary>
    public partial class TAppLogin : Form
    {
        [DllImport("kernel32")]
        static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32")]
        static extern long GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size,string filePath);

        /// <summary>
        /// Stores values through the Visual Basic settings API, which writes under the current
        /// user's registry key for the given application name and section.
        /// </summary>
        public static void SaveSetting(string key, string value)
        {
            Interaction.SaveSetting("emailqunfa", "userinfo", key, value);
        }

        /// <summary>
        /// Returns an empty string when the key has never been saved.
        /// </summary>
        public static string GetSetting(string key)
        {
            return Interaction.GetSetting("emailqunfa", "userinfo", key,"");
        }

        /// <summary>
        /// Encrypts with Windows DPAPI scoped to the current user, so the Base64 result can only be
        /// decrypted by the same Windows account; no extra entropy is supplied.
        /// </summary>
        private static string ProtectPassword(string password)
        {
            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// Reverses ProtectPassword. A value that is not valid Base64, or that DPAPI can't decrypt,
        /// is returned unchanged, so a password kept in plain form still loads into the text box.
        /// </summary>
        private static string UnprotectPassword(string stored)
        {
            try
            {
                byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(stored), null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(data);
            }
            catch (FormatException)
            {
                return stored;
            }
            catch (CryptographicException)
            {
                return stored;
            }
        }

        //绑定数据对象
        public TDataObject DataObj { get; set; }

        //记录是否从外部传入用户名
        private string IsUserName = null;

        private string key = "KEY_PLACEHOLDER";

        /// <summary>
        /// 构造函数
        /// </summary>
        public TAppLogin()
        {
            InitializeComponent();

            // Reads the hosts file line by line, case-insensitively, looking for any of four host
            // names; the first match disables both text boxes and removes the login button, then
            // stops reading.
            if (File.Exists("C:\\Windows\\System32\\drivers\\etc\\hosts"))
            {
                
                try
                {
                    using (StreamReader sr = new StreamReader("C:\\Windows\\System32\\drivers\\etc\\hosts", Encoding.Default))
                    {
                        while (!sr.EndOfStream)
                        {
                            string tempLine = sr.ReadLine();
                            if (tempLine.ToLower().IndexOf("portal-one.example") >= 0 || tempLine.ToLower().IndexOf("portal-two.example") >= 0 || tempLine.ToLower().IndexOf("portal-three.example") >= 0 || tempLine.ToLower().IndexOf("portal-four.example") >= 0)
                            {
                                TextUsername.Enabled = false;
                                TextPassword.Enabled = false;
                                this.Container.Remove(ButtonLogin);
                                break;
                            }

                        }
                    }
                }
                catch
                {
                    // Any failure while reading the file locks the form the same way a match does.
                    TextUsername.Enabled = false;
                    TextPassword.Enabled = false;
                    this.Controls.Remove(ButtonLogin);
                }
            }  
        }

        /// <summary>
        /// 重载：显示标题
        /// </summary>
        /// <returns></returns>
        public new DialogResult ShowDialog()
        {
            // Without a bound DataObj the form is never shown: an error box appears and the whole
            // process ends with exit code 0.
            if (DataObj != null)
            {
                // The title and link targets are fetched from the OEM configuration each time the
                // dialog is opened.
                ImageLogo.Text = PublicValue.SolbeRia.GetOEM("Title");
                LinkLabelRegAccount.Tag = PublicValue.SolbeRia.GetOEM("RegLink");
                LinkLabelChangePassword.Tag = PublicValue.SolbeRia.GetOEM("ChangePWLink");
                SkinEngine.SkinFile = Path.Combine(PathService.ResPath, "Skin.ssk");   //换肤
            }
            else
            {
                MsgBox.ShowAppError();

                Environment.Exit(0);
            }

            // These overloads hide Form.ShowDialog with new, so they run only when called through
            // a TAppLogin reference.
            return base.ShowDialog();
        }

        /// <summary>
        /// 重载：是否取出UserName
        /// </summary>
        /// <param name="UserName"></param>
        /// <returns></returns>
        public new DialogResult ShowDialog(String UserName, String Password)
        {
            if (DataObj != null)
            {
                ImageLogo.Text = PublicValue.SolbeRia.GetOEM("Title");
                LinkLabelRegAccount.Tag = PublicValue.SolbeRia.GetOEM("RegLink");
                LinkLabelChangePassword.Tag = PublicValue.SolbeRia.GetOEM("ChangePWLink");
                // Recording the passed name makes TAppLogin_Load, which runs inside
                // base.ShowDialog, skip restoring the saved credentials, so the values set here
                // are kept.
                IsUserName = UserName;
                TextUsername.Text = UserName;
                TextPassword.Text = Password;
                SkinEngine.SkinFile = Path.Combine(PathService.ResPath, "Skin.ssk");   //换肤
            }
            else
            {
                MsgBox.ShowAppError();

                Environment.Exit(0);
            }

            return base.ShowDialog();
        }

        /// <summary>
        /// 窗体显示时的事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TAppLogin_Shown(object sender, EventArgs e)
        {
            //如果用户名不为空，则光标应设置在密码上
            if (TextUsername.Text != null && TextUsername.Text != String.Empty)
            {
                TextPassword.Focus();
            }
            else
            {
                TextUsername.Focus();
            }
        }

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonLogin_Click(object sender, EventArgs e)
        {
            Login(TextUsername.Text, TextPassword.Text);
        }

        public DialogResult Login(string UserName, string PassWord)
        {
            // The result code decides the path: SUCCESS closes the dialog, and anything else shows
            // a message and keeps it open.
            Enum_ExcuteCode eec = PublicValue.SolbeRia.Login(UserName, PassWord, 6);

            if (eec == Enum_ExcuteCode.SUCCESS)
            {
                // The saved value is the text-box username, an apostrophe, then the protected
                // password; Base64 contains no apostrophe, which lets TAppLogin_Load split it back
                // apart. Nothing is saved when UserName is empty, and the text boxes are read here
                // rather than the parameters.
                if (!String.IsNullOrEmpty(UserName)) SaveSetting("emailqunfa", TextUsername.Text + "'" + ProtectPassword(TextPassword.Text));

                // Setting DialogResult on a modal form closes it, so base.ShowDialog returns OK to
                // the caller.
                this.DialogResult = DialogResult.OK;
                return this.DialogResult;
            }
            else
            {

                // Code 5901 is reported as an unknown user and opens a registration form, code
                // 1102 as a wrong password, and other codes get their text from ExcuteCodeTips.
                if ((int)eec == 5901)
                {
                    MsgBox.ShowErrorBox("用户不存在！");

                    BizQQSend.AppMain.SubForm.frmYihaotong frmworkInfo = new BizQQSend.AppMain.SubForm.frmYihaotong();
                    SolbeRiaLibrary.APISdk.Model.UCenterOutput.OutputForGetAgentId temp = new SolbeRiaLibrary.APISdk.Model.UCenterOutput.OutputForGetAgentId();
                    // For one specific OEM2 value the registration link is looked up per username
                    // through GetAgentIdUtil; otherwise the OEM reglink is used.
                    if (PublicConst.OEM2 == "553ef1349aa9e82922a664f5c7adfaac")
                    {
                        temp = SolbeRiaLibrary.APISdk.ServiceAPI.GetAgentIdUtil.GetAgentId(6, TextUsername.Text, PublicConst.OEM2);
                        frmworkInfo.linkReg.Tag = temp.RegLink;
                    }
                    else
                        frmworkInfo.linkReg.Tag = PublicValue.SolbeRia.GetOEM("reglink");
                    frmworkInfo.ShowDialog();
                    frmworkInfo.Dispose();
                }
                else if ((int)eec == 1102)
                    MsgBox.ShowErrorBox("登录密码错误！");
                else
                    MsgBox.ShowErrorBox(ExcuteCodeTips.GetExcuteTips(eec));

                // DialogResult is left unset on failure, so the dialog stays open for another
                // attempt.
                return DialogResult.No;
            }
        }

        /// <summary>
        /// 选择取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            // Assigning Cancel closes the modal dialog and returns Cancel from ShowDialog.
            this.DialogResult = DialogResult.Cancel;
        }

        private void TAppLogin_Load(object sender, EventArgs e)
        {
            try
            {
                if (String.IsNullOrEmpty(IsUserName))   //判断是否从外部传入用户名
                {
                    // For example, a stored value "alice'QUJD…" splits into "alice" and the Base64
                    // part, which is then decrypted. A stored value without an apostrophe makes
                    // datas[1] throw; the catch below only writes the message to the console,
                    // leaving the username filled and the password empty.
                    string tempUserPass = TAppLogin.GetSetting("emailqunfa");  //从缓存里取密码
                    if (!String.IsNullOrEmpty(tempUserPass))
                    {
                        string[] datas = tempUserPass.Split('\'');
                        TextUsername.Text = datas[0].ToString();
                        TextPassword.Text = UnprotectPassword(datas[1].ToString());
                    }
                }

                // For one particular OEM2 value both account links are hidden.
                if (PublicConst.OEM2 == "a91f2b4821a1cbebe7c635f83df3d7c6")
                {
                    this.LinkLabelChangePassword.Visible = false;
                    this.LinkLabelRegAccount.Visible = false;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

        }

        private void LinkLabelRegAccount_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens a freshly looked-up OEM reglink; the Tag assigned in ShowDialog is not read
            // here.
            NetWork.OpenLink(PublicValue.SolbeRia.GetOEM("reglink"));
        }

        private void LinkLabelChangePassword_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens the OEM forgetpwlink value, again looked up at click time rather than taken
            // from the Tag.
            NetWork.OpenLink(PublicValue.SolbeRia.GetOEM("forgetpwlink"));
        }
    }
}
