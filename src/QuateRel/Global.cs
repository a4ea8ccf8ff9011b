/*
 * Process-wide static settings with defaults, plus two helpers. One checks for an InnerTest marker
 * file in the program folder; the other starts a program and returns null when the program file is
 * missing.
 */
using System.Diagnostics;
using System.IO;
using SelveTra;

namespace QuateRel
{
    /// <summary>
    /// 程序全局状态
    /// </summary>
    public static partial class Global
    {
        public static SystemType G_SystemType { get; set; } = SystemType.MERCURY;
        public static bool isSupportVirtualScreen { get; set; } = false;
        /// <summary>图像质量引擎是否为演示模式（"Demo" / " "）</summary>
        public static string ImagequityIsDemo { get; set; } = " ";
        /// <summary>已启动的图像质量引擎进程号，0 为未启动</summary>
        public static int ImagequalityEditPID { get; set; } = 0;
        public static string Form_ProcessingEx_LangFileName { get; set; } = string.Empty;
        public static string CurrentLanguage { get; set; } = "zh-CN";

        /// <summary>内部测试版（程序目录下有 InnerTest 标记文件）</summary>
        public static bool IsInnerTest()
        {
            return File.Exists(Path.Combine(System.Windows.Forms.Application.StartupPath, "InnerTest"));
        }

        /// <summary>启动外部程序；文件不存在时返回 null</summary>
        public static Process StartProcess(string path, string args, bool waitForExit)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            Process p = Process.Start(path, args);
            // With waitForExit true the calling thread blocks until the program exits; on the UI
            // thread this freezes the window meanwhile.
            if (waitForExit)
            {
                p.WaitForExit();
            }
            return p;
        }
    }
}
