namespace MailSend.AppLogin
{
    partial class TAppLogin
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TAppLogin));
            this.GroupBoxLogin = new System.Windows.Forms.GroupBox();
            this.LinkLabelRegAccount = new System.Windows.Forms.LinkLabel();
            this.LinkLabelChangePassword = new System.Windows.Forms.LinkLabel();
            this.LabelPassword = new System.Windows.Forms.Label();
            this.LabelUsername = new System.Windows.Forms.Label();
            this.TextPassword = new System.Windows.Forms.TextBox();
            this.TextUsername = new System.Windows.Forms.TextBox();
            this.ButtonLogin = new System.Windows.Forms.Button();
            this.ButtonCancel = new System.Windows.Forms.Button();
            this.SkinEngine = new Sunisoft.IrisSkin.SkinEngine(((System.ComponentModel.Component)(this)));
            this.ImageLogo = new MyPicBox();
            this.GroupBoxLogin.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ImageLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // GroupBoxLogin
            // 
            this.GroupBoxLogin.Controls.Add(this.LinkLabelRegAccount);
            this.GroupBoxLogin.Controls.Add(this.LinkLabelChangePassword);
            this.GroupBoxLogin.Controls.Add(this.LabelPassword);
            this.GroupBoxLogin.Controls.Add(this.LabelUsername);
            this.GroupBoxLogin.Controls.Add(this.TextPassword);
            this.GroupBoxLogin.Controls.Add(this.TextUsername);
            this.GroupBoxLogin.Location = new System.Drawing.Point(12, 76);
            this.GroupBoxLogin.Name = "GroupBoxLogin";
            this.GroupBoxLogin.Size = new System.Drawing.Size(325, 96);
            this.GroupBoxLogin.TabIndex = 0;
            this.GroupBoxLogin.TabStop = false;
            // 
            // LinkLabelRegAccount
            // 
            this.LinkLabelRegAccount.AutoSize = true;
            this.LinkLabelRegAccount.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.LinkLabelRegAccount.LinkColor = System.Drawing.Color.Blue;
            this.LinkLabelRegAccount.Location = new System.Drawing.Point(90, 73);
            this.LinkLabelRegAccount.Name = "LinkLabelRegAccount";
            this.LinkLabelRegAccount.Size = new System.Drawing.Size(53, 12);
            this.LinkLabelRegAccount.TabIndex = 0;
            this.LinkLabelRegAccount.TabStop = true;
            this.LinkLabelRegAccount.Tag = "http://validate.vendor-site.example/reg.asp?softid=emailqunfa";
            this.LinkLabelRegAccount.Text = "注册账号";
            this.LinkLabelRegAccount.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLabelRegAccount_LinkClicked);
            // 
            // LinkLabelChangePassword
            // 
            this.LinkLabelChangePassword.AutoSize = true;
            this.LinkLabelChangePassword.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.LinkLabelChangePassword.Location = new System.Drawing.Point(229, 73);
            this.LinkLabelChangePassword.Name = "LinkLabelChangePassword";
            this.LinkLabelChangePassword.Size = new System.Drawing.Size(53, 12);
            this.LinkLabelChangePassword.TabIndex = 0;
            this.LinkLabelChangePassword.TabStop = true;
            this.LinkLabelChangePassword.Tag = "http://validate.vendor-site.example/user.asp?softid=emailqunfa";
            this.LinkLabelChangePassword.Text = "找回密码";
            this.LinkLabelChangePassword.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLabelChangePassword_LinkClicked);
            // 
            // LabelPassword
            // 
            this.LabelPassword.Location = new System.Drawing.Point(6, 47);
            this.LabelPassword.Name = "LabelPassword";
            this.LabelPassword.Size = new System.Drawing.Size(80, 20);
            this.LabelPassword.TabIndex = 3;
            this.LabelPassword.Text = "密  码：";
            this.LabelPassword.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LabelUsername
            // 
            this.LabelUsername.Location = new System.Drawing.Point(6, 21);
            this.LabelUsername.Name = "LabelUsername";
            this.LabelUsername.Size = new System.Drawing.Size(80, 20);
            this.LabelUsername.TabIndex = 2;
            this.LabelUsername.Text = "用户名：";
            this.LabelUsername.TextAlign= System.Drawing.ContentAlignment.MiddleRight;
            // 
            // TextPassword
            // 
            this.TextPassword.Location = new System.Drawing.Point(92, 46);
            this.TextPassword.MaxLength = 0;
            this.TextPassword.Name = "TextPassword";
            this.TextPassword.PasswordChar = '*';
            this.TextPassword.Size = new System.Drawing.Size(190, 21);
            this.TextPassword.TabIndex = 1;
            // 
            // TextUsername
            // 
            this.TextUsername.Location = new System.Drawing.Point(92, 19);
            this.TextUsername.MaxLength = 0;
            this.TextUsername.Name = "TextUsername";
            this.TextUsername.Size = new System.Drawing.Size(190, 21);
            this.TextUsername.TabIndex = 0;
            // 
            // ButtonLogin
            // 
            this.ButtonLogin.Location = new System.Drawing.Point(104, 178);
            this.ButtonLogin.Name = "ButtonLogin";
            this.ButtonLogin.Size = new System.Drawing.Size(190, 23);
            this.ButtonLogin.TabIndex = 2;
            this.ButtonLogin.Text = "登录";
            this.ButtonLogin.UseVisualStyleBackColor = true;
            this.ButtonLogin.Click += new System.EventHandler(this.ButtonLogin_Click);
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.Location = new System.Drawing.Point(12, 178);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(75, 23);
            this.ButtonCancel.TabIndex = 3;
            this.ButtonCancel.Text = "取消";
            this.ButtonCancel.UseVisualStyleBackColor = true;
            this.ButtonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
            // 
            // SkinEngine
            // 
            this.SkinEngine.SerialNumber = "";
            this.SkinEngine.SkinDialogs = false;
            this.SkinEngine.SkinFile = null;
            // 
            // ImageLogo
            // 
            this.ImageLogo.BackgroundImage = global::MailSend.AppLogin.Properties.Resources.NewBanners;
            this.ImageLogo.Font = new System.Drawing.Font("楷体", 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.ImageLogo.Location = new System.Drawing.Point(0, 0);
            this.ImageLogo.Name = "ImageLogo";
            this.ImageLogo.Size = new System.Drawing.Size(350, 70);
            this.ImageLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.ImageLogo.TabIndex = 12;
            this.ImageLogo.TabStop = false;
            this.ImageLogo.TextColor = System.Drawing.Color.White;
            this.ImageLogo.TextRectangle = new System.Drawing.Rectangle(0, 0, 300, 70);
            // 
            // TAppLogin
            // 
            this.AcceptButton = this.ButtonLogin;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(349, 207);
            this.Controls.Add(this.ButtonLogin);
            this.Controls.Add(this.ButtonCancel);
            this.Controls.Add(this.GroupBoxLogin);
            this.Controls.Add(this.ImageLogo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TAppLogin";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "登录";
            this.Load += new System.EventHandler(this.TAppLogin_Load);
            this.Shown += new System.EventHandler(this.TAppLogin_Shown);
            this.GroupBoxLogin.ResumeLayout(false);
            this.GroupBoxLogin.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ImageLogo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        System.Windows.Forms.GroupBox GroupBoxLogin;
        System.Windows.Forms.Label LabelPassword;
        System.Windows.Forms.Label LabelUsername;
        System.Windows.Forms.TextBox TextPassword;
        System.Windows.Forms.TextBox TextUsername;
        System.Windows.Forms.LinkLabel LinkLabelChangePassword;
        System.Windows.Forms.Button ButtonLogin;
        System.Windows.Forms.Button ButtonCancel;
        System.Windows.Forms.LinkLabel LinkLabelRegAccount;
        /// <summary>
        /// 图像Logo
        /// </summary>
        private MyPicBox ImageLogo;
        private Sunisoft.IrisSkin.SkinEngine SkinEngine;
    }
}
