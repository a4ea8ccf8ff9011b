using System;

namespace LCT.DataManager.UpdateFramwareAssist
{
    /// <summary>
    /// 更新程序进度的事件参数
    /// </summary>
    public class CompletedLoadProgramProgressEventArgs : EventArgs
    {
        /// <summary>
        /// 更新进度（已更新进度＋_eventArgs.UpdateMinValue）
        /// </summary>
        public double LoadProgramProgress { get; set; }
    }
}
