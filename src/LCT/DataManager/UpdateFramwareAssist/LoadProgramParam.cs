namespace LCT.DataManager.UpdateFramwareAssist
{
    /// <summary>
    /// 发送程序包的参数
    /// </summary>
    public class LoadProgramParam
    {


        /// <summary>
        /// 发送卡的ip与端口（或串口名）
        /// </summary>
        public string RemoteIPAndPort { get; set; }

        /// <summary>
        /// 本地ip
        /// </summary>
        public string LocalIP { get; set; }
        /// <summary>
        /// 当前串口名
        /// </summary>
        public string CurrentPortName { get; set; }


        /// <summary>
        /// 发送程序文件的完整路径（包含文件名及文件扩展名）
        /// </summary>
        public string SenderFileNamePath { get; set; }

        #region senderBin
        /// <summary>
        /// 是否发送发送卡程序
        /// </summary>
        public bool IsSendCardMcu { get; set; }
        /// <summary>
        /// 是否发送发送卡5C程序
        /// </summary>
        public bool IsSendCard5C { get; set; }
        /// <summary>
        /// 是否发送发送卡4C程序
        /// </summary>
        public bool IsSendCard4C { get; set; }
        /// <summary>
        /// 是否发送8028程序
        /// </summary>
        public bool IsSendCard8028 { get; set; }
        /// <summary>
        /// 是否发送图片程序
        /// </summary>
        public bool IsSendImageFile { get; set; }
        /// <summary>
        /// 是否发送网页
        /// </summary>
        public bool IsSendWebpageFile { get; set; }
        /// <summary>
        /// 是否发送字库
        /// </summary>
        public bool IsSendWordStockFile { get; set; }

        #endregion

        #region moduleBin
        /// <summary>
        /// 是否发送扫描板FPGA程序
        /// </summary>
        public bool IsSendScanerFPGAFile { get; set; }
        /// <summary>
        /// 是否发送模组MCU程序
        /// </summary>
        public bool IsSendModuleMCUFile { get; set; }
        /// <summary>
        /// 是否发送扫描板MCU程序
        /// </summary>
        public bool IsSendScanerMCUFile { get; set; }

        #endregion

        #region 文件路径
        /// <summary>
        /// 图片程序的完整路径（包含文件名及文件扩展名）
        /// </summary>
        public string StrImageFileFullName{ get; set; }
        /// <summary>
        /// 网页程序的完整路径（包含文件名及文件扩展名）
        /// </summary>
        public string StrWebpageFileFullName{ get; set; }
        /// <summary>
        /// 字库程序的完整路径（包含文件名及文件扩展名）
        /// </summary>
        public string StrWordStockFileFullName{ get; set; }
        /// <summary>
        /// 更新程序的完整路径（包含文件名及文件扩展名）
        /// </summary>
        public string StrLoadProgramFileFullName { get; set; }
        /// <summary>
        /// 扫描板FPGA程序的完整路径（包含文件名及文件扩展名）
        /// </summary>
        public string StrScanerFPGAFileFullName { get; set; }
        /// <summary>
        /// 模组mcu程序的完整路径（包含文件名及文件扩展名）
        /// </summary>
        public string StrMoudelMCUFileFullName { get; set; }
        /// <summary>
        /// 扫描板mcu程序的完整路径（包含文件名及文件名扩展名）
        /// </summary>
        public string StrScanerMCUFileFullName { get; set; }

        #endregion

        /// <summary>
        /// 是否刷新所有
        /// </summary>
        public bool IsRefrshAll { get; set; }
        /// <summary>
        /// 扫描板FPGA刷新方式
        /// </summary>
        public int ScanModel { get; set; }
        /// <summary>
        /// 扫描板MCU刷新方式
        /// </summary>
        public int ScanMCUModel { get; set; }
        /// <summary>
        /// 扫描板版本（硬件刷新）
        /// </summary>
        public byte[] ScanBoardFontData { get; set; }

    }
}
