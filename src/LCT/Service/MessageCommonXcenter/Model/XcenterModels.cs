/*
 * Defines the Win32 WM_COPYDATA layout and turns a received message into event arguments. The
 * struct is read from the message's LParam, then cbData bytes are copied from lpData and decoded
 * as UTF-8.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace LCT.Service.MessageCommonXcenter.Model
{
    /// <summary>
    /// WM_COPYDATA 数据结构
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct COPYDATASTRUCT
    {
        public IntPtr dwData;
        public int cbData;
        public IntPtr lpData;
    }

    /// <summary>
    /// 应答通知：与请求同一消息ID
    /// </summary>
    public class XcenterNotify : XcenterPackage
    {
    }

    /// <summary>
    /// 请求执行结果
    /// </summary>
    public class RequestResult
    {
    }

    public delegate int ReceiveMessageDelegate(object sender, ReceiveMessageEventArgs e);

    /// <summary>
    /// 收到的 WM_COPYDATA 消息，Text 为其 UTF-8 文本
    /// </summary>
    public class ReceiveMessageEventArgs : EventArgs
    {
        public ReceiveMessageEventArgs(ref Message m)
        {
            COPYDATASTRUCT cds = (COPYDATASTRUCT)Marshal.PtrToStructure(m.LParam, typeof(COPYDATASTRUCT));
            SourceHwnd = cds.dwData;
            byte[] bytes = new byte[cds.cbData];
            Marshal.Copy(cds.lpData, bytes, 0, cds.cbData);
            // Trailing NUL bytes, as sent by C-style senders, are stripped; a zero cbData gives an
            // empty Text.
            Text = Encoding.UTF8.GetString(bytes).TrimEnd('\0');
        }

        public IntPtr SourceHwnd { get; private set; }

        public string Text { get; private set; }
    }
}
