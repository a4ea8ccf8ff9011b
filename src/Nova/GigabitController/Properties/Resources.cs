/*
 * Each property read creates a new blank 32 by 32 bitmap, so every caller gets its own image.
 */
using System.Drawing;

namespace Nova.GigabitController.Properties
{
    /// <summary>
    /// 程序资源（原 Resources.resx）；图片是空白占位图
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap 注册 { get { return new Bitmap(32, 32); } }
        internal static Bitmap 注册_eng { get { return new Bitmap(32, 32); } }
    }
}
