using System;

namespace LCT.DataManager.UpdateFramwareAssist
{
    /// <summary>
    /// 扫描MCU返回值事件
    /// </summary>
    public class CompletedScanerMCUResultEventArgs : EventArgs
    {
        /// <summary>
        /// 编辑的成功
        /// </summary>
        public string StrScanerMCUEditResult { get; set; }
    }
}
