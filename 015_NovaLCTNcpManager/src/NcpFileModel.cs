namespace Nova.LCT.Ncp.Manager
{
    /// <summary>
    /// NCP 文件相关模型（只含 DataFromScannerForNcp 与 FormMain 用到的部分）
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
    }
}
