using System;

namespace LCT.DataManager.UpdateFramwareAssist
{
    /// <summary>
    /// 发送Lattice Fpga程序成功
    /// </summary>
    public class CompletedFPGAResultEventArgs : EventArgs
    {
        /// <summary>
        /// 编辑的成功
        /// </summary>
        public string StrFPGAEditResult { get; set; }
    }
}
