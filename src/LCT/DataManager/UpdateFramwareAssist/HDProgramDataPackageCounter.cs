/*
 * Holds a packet count and the raw bytes to send for each firmware kind: sender MCU, the 5C, 4C
 * and 8028 FPGA images, image, font library, webpage, first-pass sender MCU, scanner FPGA and MCU,
 * and module MCU. It also holds counters for the current file and the overall send. TotalPackCount
 * sums all eleven packet counts, and Clone makes a copy that shares the same byte arrays.
 */
using System;

namespace LCT.DataManager.UpdateFramwareAssist
{
    /// <summary>
    /// 程序数据包的计数器
    /// </summary>
    public class HDProgramDataPackageCounter : ICloneable
    {
        #region --扫描板相关
        /// <summary>
        /// Each Count/Data pair below describes one firmware kind: how many packets it is split
        /// into and the bytes those packets are cut from.
        /// </summary>
        public int ScanerFPGAPackCount { get; set; }
        public byte[] ScanerFPGAData { get; set; }
        #endregion

        #region --模组相关
        public int MoudelMCUPackCount { get; set; }
        public byte[] MoudelMCUData { get; set; }
        #endregion

        #region --扫描板MCU
        public int ScanerMCUPackCount { get; set; }
        public byte[] ScanerMCUData { get; set; }
        #endregion

        #region --发送卡第一次升级的MCU程序
        public int FirstSenderMcuPackCount { get; set; }
        public byte[] FirstSenderMcuData { get; set; }
        #endregion

        #region --发送卡相关
        /// <summary>
        /// McuPackCount
        /// </summary>
        public int McuPackCount { get; set; }
        public byte[] McuData { get; set; }

        /// <summary>
        /// FPGA程序分包计数器
        /// </summary>
        public int FPGA5CPackCount { get; set; }
        public byte[] FPGA5CData { get; set; }

        public int FPGA4CPackCount { get; set; }
        public byte[] FPGA4CData { get; set; }

        public int FPGA8028PackCount { get; set; }
        public byte[] FPGA8028Data { get; set; }

        public int ImagePackCount { get; set; }
        public byte[] ImageData { get; set; }

        public int WordStockPackCount { get; set; }
        public byte[] WordStockData { get; set; }

        public int WebpagePackCount { get; set; }
        public byte[] WebpageData { get; set; }

        #endregion

        /// <summary>
        /// 总数据包
        /// </summary>
        public int TotalPackCount
        {
            // Recomputed on every read, so it always reflects the current counts. For example,
            // McuPackCount 10 and FPGA5CPackCount 40 with all others 0 gives 50.
            get
            {
                return McuPackCount + FPGA4CPackCount + FPGA5CPackCount + FPGA8028PackCount +
                    ImagePackCount + WordStockPackCount + WebpagePackCount +
                    FirstSenderMcuPackCount + ScanerFPGAPackCount + MoudelMCUPackCount + ScanerMCUPackCount;
            }
        }

        /// <summary>
        /// 总文件长度
        /// </summary>
        public int TotalFileLen { get; set; }

        /// <summary>
        /// 当前文件包的计数
        /// </summary>
        public int CurFilePackIndex { get; set; }

        /// <summary>
        /// 当前发送的总包数（在程序中再定义）
        /// </summary>
        public int CurTotalSendPack { get; set; }

        /// <summary>
        /// Shallow copy: counters are copied by value but every byte array is shared, so writing
        /// into a data array through the clone changes the original too. TotalPackCount needs no
        /// copying because it is derived.
        /// </summary>
        public object Clone()
        {
            HDProgramDataPackageCounter res = new HDProgramDataPackageCounter();
            res.CurFilePackIndex = this.CurFilePackIndex;
            res.CurTotalSendPack = this.CurTotalSendPack;
            res.FirstSenderMcuData = this.FirstSenderMcuData;
            res.FirstSenderMcuPackCount = this.FirstSenderMcuPackCount;
            res.FPGA4CData = this.FPGA4CData;
            res.FPGA4CPackCount = this.FPGA4CPackCount;
            res.FPGA5CData = this.FPGA5CData;
            res.FPGA5CPackCount = this.FPGA5CPackCount;
            res.FPGA8028Data = this.FPGA8028Data;
            res.FPGA8028PackCount = this.FPGA8028PackCount;
            res.ImageData = this.ImageData;
            res.ImagePackCount = this.ImagePackCount;
            res.McuData = this.McuData;
            res.McuPackCount = this.McuPackCount;
            res.ScanerFPGAData = this.ScanerFPGAData;
            res.ScanerFPGAPackCount = this.ScanerFPGAPackCount;
            res.ScanerMCUData = this.ScanerMCUData;
            res.ScanerMCUPackCount = this.ScanerMCUPackCount;
            res.MoudelMCUData = this.MoudelMCUData;
            res.MoudelMCUPackCount = this.MoudelMCUPackCount;
            res.TotalFileLen = this.TotalFileLen;
            res.WebpageData = this.WebpageData;
            res.WebpagePackCount = this.WebpagePackCount;
            res.WordStockData = this.WordStockData;
            res.WordStockPackCount = this.WordStockPackCount;
            return res;
        }
    }
}
