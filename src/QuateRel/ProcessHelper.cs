/*
 * Keeps one shared modal progress dialog at a time: callers open it with a message and an optional
 * cancel button, may change its text while it is shown, and close it. Opening first closes any
 * dialog already held, so the static field holds at most one. ShowDialog blocks the caller until
 * the dialog closes, so text changes and closing must come from code that runs while it is open.
 */
using System.Windows.Forms;
using Nova.LCT.GigabitSystem.Log;
using QuateRel.UI;
using System;

namespace QuateRel
{
    /// <summary>
    /// 进度条帮助类
    /// </summary>
    public class ProcessHelper
    {
        /// <summary>
        /// The single dialog shared by all methods; null when none is held.
        /// </summary>
        private static Form_ProcessingEx _processForm;
        /// <summary>
        /// 显示进度条
        /// </summary>
        /// <param name="owner">父窗体</param>
        /// <param name="msg">提示内容</param>
        /// <param name="isShowCancelButton">是否有取消按钮</param>
        public static void ShowProcessForm(Form owner, string msg, bool isShowCancelButton)
        {
            try
            {
                // Closing first replaces a dialog that is still open instead of stacking a second
                // one.
                CloseProcessForm();
                _processForm = new Form_ProcessingEx { Owner = owner, StartPosition = FormStartPosition.CenterParent, IsShowCancelButton = isShowCancelButton, ProcessText = msg };
                // Blocks until the dialog closes; any exception while creating or showing it is
                // only logged.
                _processForm.ShowDialog();

            }
            catch (Exception e)
            {
                SystemLogCtrl.Error(e.ToString());
            }
        }

        public static void ShowTopMostProcessForm(Form owner, string msg, bool isShowCancelButton)
        {
            try
            {
                CloseProcessForm();
                // Same as ShowProcessForm except that TopMost keeps the dialog above other
                // windows.
                _processForm = new Form_ProcessingEx { Owner = owner, StartPosition = FormStartPosition.CenterParent, IsShowCancelButton = isShowCancelButton, TopMost = true, ProcessText = msg };
                _processForm.ShowDialog();

            }
            catch (Exception e)
            {
                SystemLogCtrl.Error(e.ToString());
            }
        }

        /// <summary>
        /// 关闭进度条
        /// </summary>
        public static void CloseProcessForm()
        {
            // The IsDisposed check makes repeated calls do nothing.
            if (_processForm != null && !_processForm.IsDisposed)
            {
                _processForm.Close();
                _processForm.Dispose();
                // Clearing the field makes ResetProcessFormText ignore later messages.
                _processForm = null;
            }
        }

        /// <summary>
        /// 重置提示信息
        /// </summary>
        /// <param name="msg">提示内容</param>
        public static void ResetProcessFormText(string msg)
        {
            // With no open dialog the new text is dropped.
            if (_processForm != null && !_processForm.IsDisposed)
            {
                _processForm.ProcessText = msg;
            }
        }

        /// <summary>
        /// 用来代理ShowProcessForm函数，用于异步显示进度条
        /// </summary>
        protected delegate void ShowProcessFormDele(string msg, bool isShowCancelButton);
    }
}
