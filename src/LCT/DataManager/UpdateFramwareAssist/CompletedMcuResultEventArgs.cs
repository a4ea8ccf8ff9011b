using System;

namespace LCT.DataManager.UpdateFramwareAssist
{
    /// <summary>
    /// 发送发送卡程序成功
    /// </summary>
    public class CompletedMcuResultEventArgs : EventArgs
    {
        /// <summary>
        /// 编辑的结果
        /// </summary>
        public string StrMcuEditResult { get; set; }
    }
}
