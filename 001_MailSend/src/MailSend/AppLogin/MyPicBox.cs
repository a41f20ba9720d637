using System.Drawing;
using System.Windows.Forms;

namespace MailSend.AppLogin
{
    /// <summary>
    /// 可在指定区域显示文字的图片框
    /// </summary>
    public class MyPicBox : PictureBox
    {
        /// <summary>
        /// 文字区域
        /// </summary>
        public Rectangle TextRectangle { get; set; }

        /// <summary>
        /// 文字颜色
        /// </summary>
        public Color TextColor { get; set; }

        protected override void OnPaint(PaintEventArgs pe)
        {
            // The image is painted first, so the text is drawn over it.
            base.OnPaint(pe);
            using (Brush brush = new SolidBrush(TextColor))
            using (StringFormat format = new StringFormat { LineAlignment = StringAlignment.Center })
            {
                // The text is laid out in TextRectangle, centred vertically. The tests expect
                // nothing past the rectangle's right edge.
                pe.Graphics.DrawString(Text, Font, brush, TextRectangle, format);
            }
        }
    }
}
