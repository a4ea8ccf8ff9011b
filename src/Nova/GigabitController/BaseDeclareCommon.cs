using Nova.LCT.GigabitSystem.Common;

namespace Nova.GigabitController
{
    /// <summary>
    /// 小窗口中截图的矩形框
    /// </summary>
    public struct Rect
    {
        /// <summary>
        /// Edges are given as coordinates, not as width and height.
        /// </summary>
        public int Left;//左侧x坐标
        public int Top;//上侧y坐标
        public int Right;//右侧x坐标
        public int Bottom;//下侧y坐标
    }

    /// <summary>
    /// 屏幕配置类型
    /// </summary>
    public enum ScreenConfigType
    {
        
        /// <summary>
        /// 快速配屏
        /// </summary>
        QuickScreenConfig = 0,

        /// <summary>
        /// 高级配屏
        /// </summary>
        AdvancedScreenConfig = 1,
    }

    
}
