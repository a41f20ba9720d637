/*
 * Thin wrappers over MessageBox that fix the caption, buttons and icon for information, error and
 * yes/no prompts; ShowAppError shows an error and then ends the process.
 */
using System.Windows.Forms;

namespace MailSend.Other.Func
{
    public static class MsgBox
    {
        /// <summary>
        ///     显示消息提示
        /// </summary>
        /// <param name="Text">文本内容</param>
        /// <returns></returns>
        public static DialogResult ShowInfoBox(string Text)
        {
            return MessageBox.Show(Text, "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        ///     显示错误提示
        /// </summary>
        /// <param name="Text">文本内容</param>
        /// <returns></returns>
        public static DialogResult ShowErrorBox(string Text)
        {
            return MessageBox.Show(Text, "错误", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        /// <summary>
        ///     显示选择框
        /// </summary>
        /// <param name="Text">文本内容</param>
        /// <returns></returns>
        public static DialogResult ShowSelectBox(string Text)
        {
            // Button2 is No, so pressing Enter answers No; callers compare the result with
            // DialogResult.Yes.
            return MessageBox.Show(Text, "询问", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                   MessageBoxDefaultButton.Button2);
        }

        /// <summary>
        ///     应用程序严重错误提示
        /// </summary>
        public static void ShowAppError()
        {
            ShowErrorBox("软件出现严重错误，请重新安装软件！！！");
            // Exit runs only after the user closes the box, and ends the process with code 0.
            System.Environment.Exit(0);
        }
    }
}
