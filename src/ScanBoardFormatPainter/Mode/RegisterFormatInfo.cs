using System;
namespace ScanBoardFormatPainter.Mode
{
    /// <summary>
    /// 记录读取返回的错误类型
    /// </summary>
    public enum ReadResult
    {
        /// <summary>
        /// Result codes reported by a scan-board read; Success is last, ReadFailed is the default
        /// before a read.
        /// </summary>
        UnKonw,
        ReadFailed,
        FromArrayWarning,
        NotSupportIC,
        SoftSpaceWarning,
        PointTableLenthError,
        LoadIrCabinetError,
        ParmError,
        Success
    }

    /// <summary>
    /// 格式化工具默认的文件类型
    /// </summary>
    public enum ScanFileType
    {
        /// <summary>
        /// 读取、编辑都使用
        /// </summary>
        Common,
        /// <summary>
        /// 载入红外柜数据使用
        /// </summary>
        Loading,
        /// <summary>
        /// 读取红外柜数据使用
        /// </summary>
        Read
    }

    /// <summary>
    /// 变量类型
    /// </summary>
    public enum VariableType
    {
        Normal,
        TBSCustomGamma
    }

    /// <summary>
    /// 寄存器格式化信息
    /// </summary>
    public class RegisterFormatInfo
    {
        /// <summary>
        /// 寄存器地址
        /// </summary>
        public uint ScanboardAddr { get; set; }
        /// <summary>
        /// 数据长度
        /// </summary>
        public Int32 Length { get; set; }
        /// <summary>
        /// 数据长度是否为变量
        /// </summary>
        public bool VariableLength { get; set; }
        /// <summary>
        /// 地址是否为变量
        /// </summary>
        public bool VariableAddr { get; set; }
        /// <summary>
        /// 数据
        /// </summary>
        public byte[] Data { get; set; }
        /// <summary>
        /// 变量类型
        /// </summary>
        public VariableType VariableTypeInfo { get; set; } = VariableType.Normal;
        /// <summary>
        /// 超时时间
        /// </summary>
        public int Timeout { get; set; } = 1000;
        /// <summary>
        /// 超时时间倍数
        /// </summary>
        public int TimeoutMultiple { get; set; } = 5;
        /// <summary>
        /// 超时后等待
        /// </summary>
        public int AfterTimeout { get; set; }
        /// <summary>
        /// 下发命令后等待（自定义数据使用）
        /// </summary>
        public int SleepTime { get; set; }
    }
}
