using System;

namespace LCT.DataManager.UpdateFramwareAssist
{
    /// <summary>
    /// 发送发送卡程序成功
    /// </summary>
    public class UpdateProgramNewEventArgs : EventArgs
    {
        /// <summary>
        /// 当前连接卡的端口号
        /// </summary>
        public string Comport { get; set; }

        /// <summary>
        /// True when the update on Comport succeeded.
        /// </summary>
        public bool IsSuccess { get; set; }
    }
}
