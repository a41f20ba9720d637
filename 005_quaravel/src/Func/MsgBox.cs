/*
 * Wraps MessageBox.Show in info, error and yes/no dialogs with fixed captions, and adds a
 * fatal-error path that shows the error dialog and then ends the process.
 */
using System;
using System.Windows.Forms;

namespace quaravel.Func
{
    public static class MsgBox
    {
        /// <summary>
        /// 显示一个提示框
        /// </summary>
        /// <param name="Text">文字</param>
        /// <returns></returns>
        public static DialogResult ShowInfoBox(string Text)
        {
            return MessageBox.Show(Text, "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// 显示一个错误框
        /// </summary>
        /// <param name="Text">文字</param>
        /// <returns></returns>
        public static DialogResult ShowErrorBox(string Text)
        {
            return MessageBox.Show(Text, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// 显示一个选择框
        /// </summary>
        /// <param name="Text">文字</param>
        /// <returns></returns>
        public static DialogResult ShowSelectBox(string Text)
        {
            // Button2 makes No the default, so pressing Enter answers No.
            return MessageBox.Show(Text, "询问", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
        }

        /// <summary>
        /// 软件出现致命问题的时候
        /// </summary>
        public static void ShowAppError()
        {
            ShowErrorBox(@"软件出现严重错误，请重新安装软件！！！");
            // This runs only after the user closes the dialog, because Show blocks until then; the
            // process then exits with code 0.
            Environment.Exit(0);
        }
    }
}
