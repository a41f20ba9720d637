using System.Windows.Forms;
using MailSend.Other.Func;

namespace BizQQSend.AppMain.SubForm
{
    /// <summary>
    /// 用户不存在时的注册窗口
    /// </summary>
    public class frmYihaotong : Form
    {
        /// <summary>
        /// 注册链接，Tag为注册地址
        /// </summary>
        public LinkLabel linkReg;

        public frmYihaotong()
        {
            this.linkReg = new LinkLabel();
            this.linkReg.AutoSize = true;
            this.linkReg.Location = new System.Drawing.Point(20, 20);
            this.linkReg.Text = "注册账号";
            this.linkReg.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkReg_LinkClicked);
            this.ClientSize = new System.Drawing.Size(240, 60);
            this.Controls.Add(this.linkReg);
            // A fixed dialog with no maximize or minimize box keeps the 240x60 layout as it is.
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "注册";
        }

        private void linkReg_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The address is read from Tag, not from the label text, so whoever shows this form
            // must set linkReg.Tag to the registration address first.
            NetWork.OpenLink(linkReg.Tag);
        }
    }
}
