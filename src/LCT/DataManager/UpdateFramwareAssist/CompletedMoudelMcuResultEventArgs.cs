using System;

namespace LCT.DataManager.UpdateFramwareAssist
{
    /// <summary>
    /// 模组MCU返回值事件
    /// </summary>
    public class CompletedMoudelMcuResultEventArgs : EventArgs
    {
        /// <summary>
        /// 编辑的成功
        /// </summary>
        public string StrMoudelMcuEditResult { get; set; }
    }
}
