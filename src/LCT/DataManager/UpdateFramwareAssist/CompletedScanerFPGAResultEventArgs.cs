using System;

namespace LCT.DataManager.UpdateFramwareAssist
{
    /// <summary>
    /// 发送扫描板FPGA程序成功
    /// </summary>
    public class CompletedScanerFPGAResultEventArgs : EventArgs
    {
        /// <summary>
        /// 编辑的成功
        /// </summary>
        public string StrScanerFPGAEditResult { get; set; }
    }
}
