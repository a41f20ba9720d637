using System.Windows.Forms;
using MailSend.AppObject;
using MailSend.Other;

namespace MailSend.AppMain
{
    /// <summary>
    /// 主界面
    /// </summary>
    public class TAppMain : Form
    {
        //绑定数据对象
        public TDataObject DataObj { get; set; }

        public TAppMain()
        {
            this.ClientSize = new System.Drawing.Size(640, 480);
            this.StartPosition = FormStartPosition.CenterScreen;
        }

        /// <summary>
        /// 初始化窗体：显示标题
        /// </summary>
        public void InitFrom()
        {
            // PublicValue.SolbeRia must be ready before this runs, because the title is read from
            // it.
            this.Text = PublicValue.SolbeRia.GetOEM("Title");
        }
    }
}
