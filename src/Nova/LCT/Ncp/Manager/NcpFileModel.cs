namespace Nova.LCT.Ncp.Manager
{
    /// <summary>
    /// NCP 文件相关模型（只含 DataFromScannerForNcp、NcpSendHelper 与 FormMain 用到的部分）
    /// </summary>
    public partial class NcpFileModel
    {
        /// <summary>
        /// 接收卡页面显示方式：CurNcpFile 卡内是 NCP 文件，CurRcfgxOther 其它文件
        /// </summary>
        public enum ScanBdShowType
        {
            Show,
            Hidden,
            CurNcpFile,
            CurRcfgxOther
        }

        /// <summary>
        /// NCP 操作类型：NCP 文件下发 / 参数调整
        /// </summary>
        public enum NcpOptType
        {
            NCPBinSend,
            ArgsAdjust
        }

        /// <summary>
        /// 箱体 NCP 文件：固件升级包（文件夹）、箱体 bin 文件、各模式文件
        /// </summary>
        public class NCPFileModel_Cabinet
        {
            public string firmwareFilePath { get; set; }
            public string cabinetBinFilePath { get; set; }
            public NCPFileModel_Mode[] modelFileInfoList { get; set; }
        }

        public class NCPFileModel_Mode
        {
            public string modeName { get; set; }
            public string modeBinFilePath { get; set; }
        }
    }
}
