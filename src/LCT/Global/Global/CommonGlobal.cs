/*
 * Keeps process-wide settings in static properties that any code can read or overwrite at any
 * time, with no locking between threads. Language file paths start empty and feature flags start
 * false. The credentials, file paths and font start null until something assigns them. Two
 * readonly strings act as fixed tags for monitor data sending, and the enum below lists the
 * choices for TwoMillionMode.
 */
using System.Drawing;

namespace LCT.Global.Global
{
    public static class CommonGlobal
    {
        public static bool IsTest { get; set; } = false; //是否开启调试
        public static string DistributorLangFile { get; set; } = string.Empty; //专业版多语言保存的文件
        public static string Sender3DLangFile { get; set; } = string.Empty; //3D发送卡多语言保存的文件
        public static string HwInfoFile { get; set; } = string.Empty;
        public static string ProHDLangFile { get; set; } = string.Empty; //高清版多语言保存的文件
        public static string ProtocalLangFile { get; set; } = string.Empty; //3G协议多语言保存的文件
        public static string LedScreenConfigLangFile { get; set; } = string.Empty;//Led配置多语言保存的文件
        public static bool IsSenderEnable { get; set; } = false; //所选控制器的状态
        /// <summary>
        /// Starts at Mode65W, the enum's zero value.
        /// </summary>
        public static CurWorkMode TwoMillionMode { get; set; } = CurWorkMode.Mode65W; //200万单色发送卡类型
        public static readonly string ResumeMonitorDataSendTag = "FormMain->OnOpenUIStopMonitor";        // 恢复监控数据发送使用的tag（打开界面需要停止监控）
        public static readonly string MonitorDataSendTag = "LoadProgramsControl";
        public static bool IsVisiable { get; set; } = false; //3D面板是否支持隐藏
        public static bool IsSupportTwoMillionSend { get; set; } = false; //是否支持200万单色卡发送
        public static bool IsSupportTwoMillionScan { get; set; } = false; //是否支持200万单色卡回读
        public static bool IsSupportScanCBB { get; set; } = false; //是否支持回读单色卡相关
        public static bool IsSupportChipAutoRate { get; set; } = false; //是否支持芯片自适应
        public static bool IsSupportTBS6330 { get; set; } = false; //是否支持TBS6330
        public static bool IsPingDrLogin { get; set; } = false; //是否在PingDr账号下
        /// <summary>
        /// This and the next four properties have no initializer, so code that reads them early
        /// gets null.
        /// </summary>
        public static string PingDrUserName { get; set; }
        public static string PingDrPassword { get; set; }
        public static string SaveFilePath { get; set; }
        public static string ReceiveFilePath { get; set; }
        public static Font SoftwareFont { get; set; }
    }

    /// <summary>
    /// Each member has an explicit number, so its stored value stays the same if members are
    /// reordered.
    /// </summary>
    public enum CurWorkMode
    {
       Mode65W = 0,
       Mode220W = 1,
       ArchitectureMode = 2,
    }
}
