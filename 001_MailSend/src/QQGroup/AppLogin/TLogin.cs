/*
 * A modal login dialog. The caller sets AppObj, calls Init to fill the banner, the link targets
 * and the remembered username, and then calls ShowDialog. Both the login button and the trial
 * button go through Login, which calls AppObj.Client.Login and turns each failure code into an
 * error box. On success, Login stores the returned user objects on AppObj and the handler sets
 * DialogResult to OK, which closes the form. Settings are saved only when the dialog ends with OK.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using quaravel.Func;
using quaravel.Type;
using QQGroup.AppObject;

namespace QQGroup.AppLogin
{
    public class TLogin : Form
    {
        #region 自动生成代码
        private IContainer components = null;
        private GroupBox grp_Login;
        private LinkLabel lbl_Reg;
        private LinkLabel lbl_ChangePassword;
        private Label lbl_Password;
        private Label lbl_Username;
        private TextBox txt_Password;
        private TextBox txt_Username;
        private PictureBox img_Banners;
        private Button btn_Try;
        private Button btn_Login;
        private Button btn_Cancel;
        #endregion
        #region 代码录入区域
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }
        // 由窗体设计器使用的方法 - 不要用代码编辑器修改它的内容。
        private void InitializeComponent()
        {
            //窗口-----------------------------------------------
            this.grp_Login = new GroupBox();
            this.lbl_Reg = new LinkLabel();
            this.lbl_ChangePassword = new LinkLabel();
            this.lbl_Password = new Label();
            this.lbl_Username = new Label();
            this.txt_Password = new TextBox();
            this.txt_Username = new TextBox();
            this.img_Banners = new PictureBox();
            this.btn_Try = new Button();
            this.btn_Login = new Button();
            this.btn_Cancel = new Button();
            this.grp_Login.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)( this.img_Banners )).BeginInit();
            this.SuspendLayout();
            this.grp_Login.Controls.Add(this.lbl_Reg);
            this.grp_Login.Controls.Add(this.lbl_ChangePassword);
            this.grp_Login.Controls.Add(this.lbl_Password);
            this.grp_Login.Controls.Add(this.lbl_Username);
            this.grp_Login.Controls.Add(this.txt_Password);
            this.grp_Login.Controls.Add(this.txt_Username);
            this.grp_Login.Location = new Point(12, 79);
            this.grp_Login.Name = "grp_Login";
            this.grp_Login.Size = new Size(326, 96);
            this.grp_Login.TabIndex = 13;
            this.grp_Login.TabStop = false;
            //lbl_Reg
            this.lbl_Reg.AutoSize = true;
            this.lbl_Reg.LinkBehavior = LinkBehavior.HoverUnderline;
            this.lbl_Reg.Location = new Point(175, 73);
            this.lbl_Reg.Name = "lbl_Reg";
            this.lbl_Reg.Size = new Size(107, 12);
            this.lbl_Reg.TabIndex = 0;
            this.lbl_Reg.TabStop = true;
            this.lbl_Reg.Tag = "";
            this.lbl_Reg.Text = "注册账号/找回密码";
            this.lbl_Reg.LinkClicked += new LinkLabelLinkClickedEventHandler(this.LinkLabel_LinkClicked);
            //lbl_ChangePassword
            this.lbl_ChangePassword.AutoSize = true;
            this.lbl_ChangePassword.LinkBehavior = LinkBehavior.HoverUnderline;
            this.lbl_ChangePassword.Location = new Point(92, 73);
            this.lbl_ChangePassword.Name = "lbl_ChangePassword";
            this.lbl_ChangePassword.Size = new Size(53, 12);
            this.lbl_ChangePassword.TabIndex = 0;
            this.lbl_ChangePassword.TabStop = true;
            this.lbl_ChangePassword.Tag = "";
            this.lbl_ChangePassword.Text = "修改密码";
            this.lbl_ChangePassword.LinkClicked += new LinkLabelLinkClickedEventHandler(this.LinkLabel_LinkClicked);
            //lbl_Password
            this.lbl_Password.Location = new Point(6, 47);
            this.lbl_Password.Name = "lbl_Password";
            this.lbl_Password.Size = new Size(80, 20);
            this.lbl_Password.TabIndex = 3;
            this.lbl_Password.Text = "密  码：";
            this.lbl_Password.TextAlign = ContentAlignment.MiddleRight;
            //lbl_Username
            this.lbl_Username.Location = new Point(6, 21);
            this.lbl_Username.Name = "lbl_Username";
            this.lbl_Username.Size = new Size(80, 20);
            this.lbl_Username.TabIndex = 2;
            this.lbl_Username.Text = "用户名：";
            this.lbl_Username.TextAlign = ContentAlignment.MiddleRight;
            //txt_Password
            this.txt_Password.Location = new Point(92, 46);
            this.txt_Password.Name = "txt_Password";
            this.txt_Password.PasswordChar = '*';
            this.txt_Password.Size = new Size(190, 21);
            this.txt_Password.TabIndex = 1;
            //txt_Username
            this.txt_Username.Location = new Point(92, 19);
            this.txt_Username.Name = "txt_Username";
            this.txt_Username.Size = new Size(190, 21);
            this.txt_Username.TabIndex = 0;
            //img_Banners
            this.img_Banners.Location = new Point(0, 0);
            this.img_Banners.Name = "img_Banners";
            this.img_Banners.Size = new Size(350, 70);
            this.img_Banners.SizeMode = PictureBoxSizeMode.AutoSize;
            this.img_Banners.TabIndex = 17;
            this.img_Banners.TabStop = false;
            //btn_Try
            this.btn_Try.Location = new Point(12, 181);
            this.btn_Try.Name = "btn_Try";
            this.btn_Try.Size = new Size(75, 23);
            this.btn_Try.TabIndex = 15;
            this.btn_Try.Text = "免费试用";
            this.btn_Try.UseVisualStyleBackColor = true;
            this.btn_Try.Click += new EventHandler(this.ButtonTry_Click);
            //btn_Login
            this.btn_Login.Location = new Point(182, 181);
            this.btn_Login.Name = "btn_Login";
            this.btn_Login.Size = new Size(75, 23);
            this.btn_Login.TabIndex = 14;
            this.btn_Login.Text = "登录";
            this.btn_Login.UseVisualStyleBackColor = true;
            this.btn_Login.Click += new EventHandler(this.ButtonLogin_Click);
            //btn_Cancel
            this.btn_Cancel.DialogResult = DialogResult.Cancel;
            this.btn_Cancel.Location = new Point(263, 181);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new Size(75, 23);
            this.btn_Cancel.TabIndex = 16;
            this.btn_Cancel.Text = "取消";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            //TLogin
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(350, 207);
            this.Controls.Add(this.grp_Login);
            this.Controls.Add(this.img_Banners);
            this.Controls.Add(this.btn_Try);
            this.Controls.Add(this.btn_Login);
            this.Controls.Add(this.btn_Cancel);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = Resource.AppIco;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TLogin";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "登录";
            this.AcceptButton = this.btn_Login;
            this.CancelButton = this.btn_Cancel;
            this.Shown += new EventHandler(this.TLogin_Shown);
            this.grp_Login.ResumeLayout(false);
            this.grp_Login.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)( this.img_Banners )).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        //Class---------------------------------------------------
        public TAppObject AppObj { get; set; }
        public TLogin()
        {
            InitializeComponent();
        }
        public void Init()
        {
            if (AppObj == null || AppObj.OEM == null || AppObj.Setting == null || AppObj.Client == null) MsgBox.ShowAppError();
            img_Banners.Image = AppObj.OEM.GetImage("loginpic");
            // Each link label keeps its target URL in Tag, and LinkLabel_LinkClicked reads it from
            // there.
            lbl_Reg.Tag = AppObj.OEM.GetStr("regurl");
            lbl_ChangePassword.Tag = AppObj.OEM.GetStr("modifyuser");
            txt_Username.Text = AppObj.Setting.LoginUsername;
        }
        public new DialogResult ShowDialog()
        {
            DialogResult Result = base.ShowDialog();
            // Settings, including the username set in ButtonLogin_Click, reach disk only on OK, so
            // a cancelled dialog keeps the saved file unchanged.
            if (Result == DialogResult.OK) SettingMag.SaveSetting(AppObj.Setting, TAppObject.DataDir + "Setting.cfg");
            return Result;
        }
        //Event------------------------------------------------
        void TLogin_Shown(object sender, EventArgs e)
        {
            // If a username was remembered, focus skips straight to the password box.
            if (string.IsNullOrEmpty(txt_Username.Text)) txt_Username.Focus();
            else txt_Password.Focus();
        }
        void LinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            LinkLabel LinkLabel_Item = (LinkLabel)sender;
            // Tag starts as "" from the designer, so a link that Init gave no URL opens nothing.
            string Url = LinkLabel_Item.Tag.ToString();
            if (!string.IsNullOrEmpty(Url)) NetWork.OpenLink(Url);
        }
        void ButtonTry_Click(object sender, EventArgs e)
        {
            MsgBox.ShowInfoBox("免费试用用户只可以“连续使用5分钟、限制提取10个群的群成员、不支持导出数据功能”，若想无限制使用请联系客服购买。");
            // The trial logs in with a fixed account and, unlike ButtonLogin_Click, does not store
            // a username in Setting.
            if (Login("Test", "Test")) DialogResult = DialogResult.OK;
        }
        void ButtonLogin_Click(object sender, EventArgs e)
        {
            if (Login(txt_Username.Text, txt_Password.Text))
            {
                AppObj.Setting.LoginUsername = txt_Username.Text;
                // AppObj.LoginUser was set inside Login, so this check sees the account that just
                // logged in.
                if (AppObj.LoginUser.Type == UserType.Test) MsgBox.ShowInfoBox("普通注册用户只可以“连续使用5分钟、限制提取10个群的群成员、不支持导出数据功能”，若想无限制使用请联系客服购买。");
                DialogResult = DialogResult.OK;
            }
        }
        //Function----------------------------------------------
        bool Login(string UserName, string Password)
        {
            TLoginReturn LoginResult = AppObj.Client.Login(UserName, Password);
            switch (LoginResult.Code)
            {
                case LoginReturnCode.CantLink:
                    MsgBox.ShowErrorBox("连接登录服务器失败");
                    return false;
                case LoginReturnCode.Error:
                    MsgBox.ShowErrorBox("登录失败");
                    return false;
                case LoginReturnCode.TimeOut:
                    MsgBox.ShowErrorBox("登录超时");
                    return false;
                case LoginReturnCode.UserNameOnline:
                    MsgBox.ShowErrorBox("登录的用户已在线\n同一帐号同一时间只能一人登录！\n如果您上次异常退出程序，请2-3分钟后尝试重新登录。");
                    return false;
                case LoginReturnCode.UserNameOrPasswordError:
                    MsgBox.ShowErrorBox("用户名或密码错误");
                    return false;
                // OK and Admin share the success path, and the result object is cast to the login
                // reply type to read the user objects.
                case LoginReturnCode.OK:
                case LoginReturnCode.Admin:
                    TJsonObject_Reply_Param_Login RetData = (TJsonObject_Reply_Param_Login)LoginResult;
                    AppObj.LoginUser = RetData.LoginUser;
                    AppObj.DBUser = RetData.DBUser;
                    return true;
                // Any other code fails without showing a message.
                default:
                    return false;
            }
        }
        #endregion
    }
}
