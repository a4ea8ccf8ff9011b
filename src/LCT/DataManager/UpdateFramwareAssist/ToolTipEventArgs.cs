using Nova.Control;

namespace LCT.DataManager.UpdateFramwareAssist
{
    /// <summary>
    /// 气泡信息
    /// </summary>
    public class ToolTipEventArgs
    {
        /// <summary>
        /// 气泡控件
        /// </summary>
        public CustomToolTip ToolTip { get; set; }

    }
}
