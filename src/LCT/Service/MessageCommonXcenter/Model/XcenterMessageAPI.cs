using Nova.LCT.GigabitSystem.Log;
using System;
using System.Runtime.InteropServices;
using System.Text;


namespace LCT.Service.MessageCommonXcenter.Model
{
    /// <summary>
    /// Sends UTF-8 text to another window as a WM_COPYDATA message. The receiving form handles the
    /// same message id.
    /// </summary>
    public static class XcenterMessageAPI
    {
        #region 接收端消息枚举

        /// <summary>
        /// 消息接收句柄
        /// </summary>
        public static readonly int XCENTERID = 74;
        /// <summary>
        /// X-CENRER接收WINMESSAGE参数
        /// </summary>
        public static readonly int WPARAM = 100;
        #endregion

        #region 请求/响应消息类型

        /// <summary>
        /// CALL请求消息
        /// </summary>
        public static readonly string MSG_REQUEST = "request";
        /// <summary>
        /// CALL响应消息
        /// </summary>
        public static readonly string MSG_RESPONSE = "response";
        /// <summary>
        /// 事件消息
        /// </summary>
        public static readonly string MSG_EVENT = "event";

        #endregion

        #region Win Message API

        /// <summary>
        /// [WINDOWS API]查找进程窗口
        /// </summary>
        /// <param name="lpClassName"></param>
        /// <param name="lpWindowName"></param>
        /// <returns></returns>
        [DllImport("User32.dll", EntryPoint = "FindWindow")]
        public static extern int FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// [WINDOWS API]是否存在
        /// </summary>
        /// <param name="hWnd"></param>
        /// <returns></returns>
        [DllImport("User32.dll", EntryPoint = "IsWindow")]
        private static extern int IsWindow(int hWnd);

        /// <summary>
        /// [WINDOWS API]进程消息发送
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="Msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(int hWnd, int Msg, int wParam, ref COPYDATASTRUCT lParam);

        /// <summary>
        /// 包装WIN消息结构体
        /// </summary>
        /// <param name="ptr"></param>
        /// <param name="buffer"></param>
        /// <param name="utf8Bytes"></param>
        /// <param name="cds"></param>
        private static void PackMessageStruct(IntPtr ptr, IntPtr buffer, byte[] utf8Bytes, ref COPYDATASTRUCT cds)
        {
            // The buffer must hold at least utf8Bytes.Length bytes. cbData includes the trailing
            // null byte.
            int bufferSize = utf8Bytes.Length;
            Marshal.Copy(utf8Bytes, 0, buffer, bufferSize);

            // dwData carries the sender's window handle, not a number code.
            cds.dwData = ptr;
            cds.lpData = buffer;
            cds.cbData = bufferSize;
        }

        #endregion

        #region 发送消息


        /// <summary>
        /// 发送窗体消息
        /// </summary>
        /// <param name="souWndHandle"></param>
        /// <param name="desWndName"></param>
        /// <param name="para"></param>
        /// <param name="cds"></param>
        /// <returns></returns>
        public static int SendMessage(IntPtr souWndHandle, string desWndName, string para, ref COPYDATASTRUCT cds)
        {
            // A null class name matches by title only. With no matching window, FindWindow returns
            // 0, IsWindow then fails, and the call returns -1.
            int desWndHandle = FindWindow(null, desWndName);
            return SendMessage(souWndHandle, desWndHandle, para, ref cds);
        }

        /// <summary>
        /// 发送窗体消息
        /// </summary>
        /// <param name="souWndHandle"></param>
        /// <param name="desWndHandle"></param>
        /// <param name="para"></param>
        /// <param name="cds"></param>
        /// <returns></returns>
        public static int SendMessage(IntPtr souWndHandle, int desWndHandle, string para, ref COPYDATASTRUCT cds)
        {
            // -1 means the target window was not found. Otherwise this is whatever the target
            // window procedure returns, for example 2 from XcenterMessageReceiveForm after an
            // exception.
            int result = -1;
            if (IsWindow(desWndHandle) == 0)
            {
                SystemLogCtrl.Info("XcenterMessageAPI >> SendMessage >>未找到目标句柄！");
                return result;
            }

            // Null-terminates the text so the receiver can read it as a C string. For example,
            // "abc" becomes 4 bytes and "中" becomes 3 + 1 = 4 bytes.
            para += '\0';

            byte[] utf8Bytes = Encoding.UTF8.GetBytes(para);
            int bufferSize = utf8Bytes.Length;

            // Unmanaged memory keeps a fixed address while the pointer sits in cds.
            IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(bufferSize);

            try
            {
                PackMessageStruct(souWndHandle, buffer, utf8Bytes, ref cds);

                // SendMessage blocks until the target has processed the message, so the buffer is
                // still valid while the data is read.
                result = SendMessage(desWndHandle, XCENTERID, WPARAM, ref cds);

                return result;
            }
            // Free the allocated memory.

            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
            }
        }

        #endregion
    }

}
