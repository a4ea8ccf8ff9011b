/*
 * Receives Windows messages with id 74, the WM_COPYDATA value that XcenterMessageAPI sends as
 * XCENTERID, and hands each one to the ReceiveMessage subscribers wrapped in
 * ReceiveMessageEventArgs. The subscriber's return value becomes the message result. Other message
 * ids go to the default window procedure, and any exception during handling is logged and answered
 * with 2.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Nova.LCT.GigabitSystem.Log;
using LCT.Service.MessageCommonXcenter.Model;

namespace LCT.Service.MessageCommonXcenter
{
    public class XcenterMessageReceiveForm : Form
    {

        #region Message parsing and relaying events

        public event ReceiveMessageDelegate ReceiveMessage = null;

        private IContainer components = null;

        /// <summary>
        /// Returns 0 when nothing subscribes, so a copy-data message is still answered rather than
        /// passed on to the base procedure.
        /// </summary>
        private int OnReceiveMessage(object sender, ReceiveMessageEventArgs e)
        {
            if (null != ReceiveMessage)
            {
                return ReceiveMessage(sender, e);
            }
            return 0;
        }

        #endregion

        #region win消息响应

        protected override void DefWndProc(ref Message m)
        {
            try
            {
                switch (m.Msg)
                {
                    case 74:
                        {
                            SystemLogCtrl.Info(string.Format("WIN消息处理:窗体【{0}】；消息类型【{1}】；", m.HWnd, m.Msg));

                            ReceiveMessageEventArgs receiveMessageArgs = new ReceiveMessageEventArgs(ref m);
                            // With several subscribers, the multicast delegate returns the last
                            // one's value, and that value becomes m.Result.
                            m.Result = (IntPtr)OnReceiveMessage(this, receiveMessageArgs);

                            SystemLogCtrl.Info(string.Format("WIN消息处理:窗体【{0}】；消息类型【{1}】；返回【{2}】", m.HWnd, m.Msg, m.Result));
                        }
                        break;

                    default:
                        base.DefWndProc(ref m);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Set before logging so the log line shows the error result 2.
                m.Result = (IntPtr)2;

                SystemLogCtrl.Error(string.Format("WIN消息处理异常:窗体【{0}】；消息类型【{1}】；返回【{2}】{3}；", m.HWnd, m.Msg, m.Result, ex.Message));
            }
        }

        #endregion

        #region INIT

        public XcenterMessageReceiveForm()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(140, 26);
            this.Name = "XcenterMessageReceiveForm";
            this.Text = "XcenterMessageReceiveForm";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
