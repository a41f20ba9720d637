using System.ComponentModel;
using System.Windows.Forms;
using QQGroup.AppObject;

namespace QQGroup.AppMain
{
    /// <summary>
    /// 主窗口
    /// </summary>
    public class TMainForm : Form
    {
        /// <summary>
        /// Both context menus are added to this container, so disposing it in Dispose frees them
        /// with the form.
        /// </summary>
        private IContainer components = new Container();

        /// <summary>
        /// 群的菜单
        /// </summary>
        public ContextMenuStrip Group_cms;

        /// <summary>
        /// QQ号码的菜单
        /// </summary>
        public ContextMenuStrip QQ_cms;

        public TAppObject AppObj { get; set; }

        public TMainForm()
        {
            this.Group_cms = new ContextMenuStrip(this.components);
            this.QQ_cms = new ContextMenuStrip(this.components);
            this.ClientSize = new System.Drawing.Size(640, 480);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Icon = Resource.AppIco;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// 在标题栏显示登录用户的用户名、类型和到期时间
        /// </summary>
        public void Init()
        {
            // AppObj.LoginUser must be set before this call. The date shows as, for example,
            // 2027-01-31.
            this.Text = string.Format("用户：{0}  类型：{1}  到期：{2:yyyy-MM-dd}", AppObj.LoginUser.Username, AppObj.LoginUser.Type, AppObj.LoginUser.Expire);
        }
    }
}
