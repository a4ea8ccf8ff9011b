/*
 * Carries the result of reading a scan board's gamma data back to listeners: a success flag, the
 * request package that produced it, the base gamma table, green and blue tables, extended red,
 * green and blue tables, and scan board properties. Three constructors fill progressively more of
 * these. A table that a constructor does not set keeps its initializer, a fresh zero-filled
 * 512-byte array, and a scan board property that is not set keeps its default. Fields are
 * readonly, but the arrays are handed out by reference, so writing into a returned table changes
 * what every other reader of these args sees.
 */
using System;

namespace GammaCoreProcess
{
    using Nova.LCT.GigabitSystem.Common;
    using Nova.LCT.GigabitSystem.GAMMA_FrameEncoder;
    using Nova.Message.Common;

    /// <summary>
    ///  重构后加入额外的“扩展灰度”数据
    /// </summary>
    public class ReadScanBoardParametersCompleteArgs : EventArgs
    {
        #region Variables

        /// <summary>
        /// 对应的请求命令
        /// </summary>
        private readonly PackageBase _request = null;

        /// <summary>
        /// 扫描板属性
        /// </summary>
        private readonly ScanBoardProperty _scanBoardProp;

        /// <summary>
        /// 灰度数据包数据区中读取出的灰度表。
        /// </summary>
        private readonly byte[] _gammaTable;

        /// <summary>
        /// 绿色灰度数据包数据区中读取出的灰度表。
        /// </summary>
        private readonly byte[] _greenGammaTable = new byte[512];

        /// <summary>
        /// 蓝色灰度数据包数据区中读取出的灰度表。
        /// </summary>
        private readonly byte[] _blueGammaTable = new byte[512];

        /// <summary>
        /// 额外的灰度数据表
        /// </summary>
        private readonly byte[] _extendGammaTable = new byte[512];

        /// <summary>
        /// 额外的绿色灰度数据表
        /// </summary>
        private readonly byte[] _extendGreenGammaTable = new byte[512];

        /// <summary>
        /// 额外的蓝色灰度数据表
        /// </summary>
        private readonly byte[] _extendBlueGammaTable = new byte[512];

        /// <summary>
        /// 是否成功
        /// </summary>
        private readonly bool _isReadSuccess = false;
        #endregion

        #region Properties

        /// <summary>
        /// 对应的请求命令
        /// </summary>
        public PackageBase Request
        {
            get
            {
                return _request;
            }
        }
        /// <summary>
        /// 扫描板属性
        /// </summary>
        public ScanBoardProperty ScanBoardProp
        {
            get { return _scanBoardProp; }
        }
        /// <summary>
        /// 灰度数据包数据区中读取出的灰度表。
        /// </summary>
        public byte[] GammaTable
        {
            get { return _gammaTable; }
        }
        /// <summary>
        /// 绿色灰度数据包数据区中读取出的灰度表。
        /// </summary>
        public byte[] GreenGammaTable
        {
            // This returns the live array, not a copy; if the constructor did not supply it, this
            // is the zero-filled 512-byte default.
            get { return _greenGammaTable; }
        }        
        /// <summary>
        /// 蓝色灰度数据包数据区中读取出的灰度表。
        /// </summary>
        public byte[] BlueGammaTable
        {
            get { return _blueGammaTable; }
        }

        /// <summary>
        /// 额外的灰度数据表
        /// </summary>
        public byte[] ExtendGammaTable
        {
            // Filled only by the nine-argument constructor; otherwise this is 512 zero bytes,
            // which look the same as a read that returned zeros.
            get { return _extendGammaTable; }
        }

        /// <summary>
        /// 额外的绿色灰度数据表
        /// </summary>
        public byte[] ExtendGreenGammaTable
        {
            get { return _extendGreenGammaTable; }
        }

        /// <summary>
        /// 额外的蓝色灰度数据表
        /// </summary>
        public byte[] ExtendBlueGammaTable
        {
            get { return _extendBlueGammaTable; }
        }

        /// <summary>
        /// 数据是否已经成功读取。
        /// </summary>
        public bool IsReadSuccess
        {
            // The flag is taken from the caller as given and is never derived from the tables, so
            // false can accompany populated arrays and true can accompany zero-filled defaults.
            get { return _isReadSuccess; }
        }

        #endregion

        /// <summary>
        /// Only the base gamma table is stored here. The green, blue and all three extended tables
        /// keep their zero-filled 512-byte defaults, and ScanBoardProp keeps its default value.
        /// </summary>
        public ReadScanBoardParametersCompleteArgs(bool bReadSuccess, PackageBase request, byte[] gammaTable)
        {
            _isReadSuccess = bReadSuccess;
            _request = request;
            _gammaTable = gammaTable;
        }

        /// <summary>
        /// Adds green and blue tables while the three extended tables stay at their 512-byte
        /// defaults. Passing null for green or blue replaces the default array, so that property
        /// then returns null.
        /// </summary>
        public ReadScanBoardParametersCompleteArgs(bool bReadSuccess, PackageBase request, byte[] gammaTable,
            byte[] greenGammaTable, byte[] blueGammaTable)
        {
            _isReadSuccess = bReadSuccess;
            _request = request;
            _gammaTable = gammaTable;
            _greenGammaTable = greenGammaTable;
            _blueGammaTable = blueGammaTable;
        }

        /// <summary>
        /// Sets every field. Arrays are kept by reference with no length checks, so a table of any
        /// size, or null, is exposed exactly as passed.
        /// </summary>
        public ReadScanBoardParametersCompleteArgs(bool bReadSuccess, PackageBase request, ScanBoardProperty scanBdProp,
            byte[] gammaTable, byte[] greenGammaTable, byte[] blueGammaTable, 
            byte[] extendGammaTable, byte[] extendGreenGammaTable, byte[] extendBlueGammaTable)
        {
            _isReadSuccess = bReadSuccess;
            _request = request;
            _gammaTable = gammaTable;
            _greenGammaTable = greenGammaTable;
            _blueGammaTable = blueGammaTable;
            _scanBoardProp = scanBdProp;
            _extendGammaTable = extendGammaTable;
            _extendGreenGammaTable = extendGreenGammaTable;
            _extendBlueGammaTable = extendBlueGammaTable;
        }
    }
}
