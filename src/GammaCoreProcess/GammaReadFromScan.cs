/*
 * Reads the red, green and blue gamma tables back from display hardware and turns them into a
 * GammaTable. GetGammaTableFromHardware first has GetGammaAddr pick an address layout from the
 * high-depth flag, the gamma source and the HD mode. It then reads either through the scanner, as
 * one block that holds all three channels, or through the sender, as three separate per-channel
 * reads. The raw bytes go into the three instance byte arrays, and the conversion methods turn
 * those arrays into channel tables, so a conversion must run only after a read has filled them.
 * Read failures, and exceptions thrown during the read, are logged and reported as a false return.
 */
using System;
using System.Collections.Generic;
using Nova.LCT.Common.Gamma;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.Log;
using Nova.LCT.Message.Client;
using LCT.DataManager;
using TGDataManager = LCT.DataManager.TGDataManager;
using LCT.Utils.Models;

namespace GammaCoreProcess
{
    /// <summary>
    /// The port and source settings are fixed at construction, and each successful read overwrites
    /// the raw channel arrays.
    /// </summary>
    public class GammaReadFromScan
    {
        /// <summary>
        /// Supplies every byte-to-table conversion and the merge of the extra 8-bit tables used
        /// below.
        /// </summary>
        private readonly GammaCommon gammaCommon = new GammaCommon();
        /// <summary>
        /// Chooses the address layout in GetGammaAddr and the conversion that applies;
        /// ReadScanGamma90 and ReadScanGamma120 move the read to the sender path.
        /// </summary>
        private readonly HDEnableMode _hDEnable;
        /// <summary>
        /// Picks the Xbit-open address set in each scanner layout method and is passed to the
        /// 10-bit scanner conversion; in the 8-bit scanner layout it also turns on the extra
        /// address read.
        /// </summary>
        private readonly bool _is22BitEnable;
        private readonly string _comPort;
        private readonly ILCTServerBaseProxy _serverProxy;
        /// <summary>
        /// Only the first entry is used, for its sender and port index; a null or empty list makes
        /// every read fail in GetScanBdPost.
        /// </summary>
        private readonly List<ScreenPortAddrInfo> _screenPortAddrInfo;
        /// <summary>
        /// When this is set and the source is not GetBoxGamma, the TBS scanner path is taken
        /// whatever _hDEnable says.
        /// </summary>
        private readonly bool _isMultimodeHighDepth;
        private readonly GammaSource _gammaSource;
        /// <summary>
        /// Raw bytes of the last read, one array per channel. GetScanGammaTable or
        /// GetSenderGammaTable writes them and the three conversion methods read them, so they only
        /// hold meaningful data after a read.
        /// </summary>
        private byte[] _redGammaTable;
        private byte[] _greenGammaTable;
        private byte[] _blueGammaTable;

        /// <summary>
        /// Only stores its arguments and validates nothing; a missing port list shows up later as a
        /// false read.
        /// </summary>
        public GammaReadFromScan(ILCTServerBaseProxy serverProxy, string comPort, List<ScreenPortAddrInfo> screenPortAddrInfo, bool is22BitEnable, bool isMultimodeHighDepth, HDEnableMode hDEnable, GammaSource gammaSource)
        {
            this._serverProxy = serverProxy;
            this._comPort = comPort;
            this._is22BitEnable = is22BitEnable;
            this._isMultimodeHighDepth = isMultimodeHighDepth;
            this._gammaSource = gammaSource;
            this._hDEnable = hDEnable;
            this._screenPortAddrInfo = screenPortAddrInfo;
        }

        /// <summary>
        /// 从硬件回读伽马表
        /// </summary>
        public bool GetGammaTableFromHardware(out GammaTable gammaTable)
        {
            // GetGammaAddr runs outside the try, so an exception thrown while the address is built
            // is not caught below and reaches the caller.
            var gammaAddr = GetGammaAddr();
            bool ret;
            try
            {
                // Same condition as in GetGammaAddr: multimode high depth with a non-box source
                // always reads from the scanner, even when _hDEnable names a sender mode.
                if (_isMultimodeHighDepth && _gammaSource != GammaSource.GetBoxGamma)
                {
                    ret = GetScanGammaTable(gammaAddr, out gammaTable);
                }
                else
                {
                    // A sender read needs the fixed sender addresses, and GetGammaAddr returns
                    // those for exactly these two modes; every other mode reads the scanner.
                    if (_hDEnable == HDEnableMode.ReadScanGamma90 || _hDEnable == HDEnableMode.ReadScanGamma120)
                        ret = GetSenderGammaTable(gammaAddr, out gammaTable);
                    else
                        ret = GetScanGammaTable(gammaAddr, out gammaTable);
                }
            }
            catch (Exception e)
            {
                // The out parameter must be assigned before leaving, so a read that throws yields
                // a null table together with false.
                gammaTable = null;
                SystemLogCtrl.Error(e.Message);
                return false;
            }

            return ret;
        }

        #region 回读 接收卡 和扫描卡 的对应伽马表

        /// <summary>
        /// 回读 接收卡 的伽马表
        /// </summary>
        /// <param name="gammaAddr"></param>
        /// <param name="gammaTable"></param>
        /// <returns></returns>
        private bool GetScanGammaTable(GammaAddr gammaAddr, out GammaTable gammaTable)
        {
            // Assigned first so that every early false return still hands back an empty, non-null
            // table.
            gammaTable = new GammaTable();
            ScanBoardPositionNew scanBoardPosition;
            if (!GetScanBdPost(out scanBoardPosition))
            {
                SystemLogCtrl.Error("GetScanGammaTable >> GetScanBdPost Error!");
                return false;
            }

            // One read of three table lengths that starts at R_Addr. G_Addr and B_Addr are not
            // used here, so the three channels are taken as contiguous, in red, green, blue order.
            var gammaData =
                TGDataManager.MarsDataSend.ReceiveCommandByScanner(_serverProxy, scanBoardPosition, gammaAddr.R_Addr,
                    "ReadScanGammaTable", gammaAddr.GammaTableAddrLen * 3);

            // A short or missing reply fails the whole read before any instance array is
            // overwritten.
            if (gammaData == null || gammaData.Length != gammaAddr.GammaTableAddrLen * 3)
            {
                SystemLogCtrl.Error("GetScanGammaTable >> Read scanner data Error!");
                return false;
            }

            _redGammaTable = new byte[gammaAddr.GammaTableAddrLen];
            _greenGammaTable = new byte[gammaAddr.GammaTableAddrLen];
            _blueGammaTable = new byte[gammaAddr.GammaTableAddrLen];

            // Splits the block by length L: bytes 0 to L-1 are red, L to 2L-1 green and 2L to 3L-1
            // blue. With L of 4, a 12-byte reply gives red bytes 0–3, green 4–7 and blue 8–11.
            Array.Copy(gammaData, 0, _redGammaTable, 0, gammaAddr.GammaTableAddrLen);
            Array.Copy(gammaData, gammaAddr.GammaTableAddrLen, _greenGammaTable, 0, gammaAddr.GammaTableAddrLen);
            Array.Copy(gammaData, gammaAddr.GammaTableAddrLen*2, _blueGammaTable, 0, gammaAddr.GammaTableAddrLen);

            // As in GetGammaAddr, multimode high depth reads the TBS layout, and takes the TBS
            // conversion, only when the source is not GetBoxGamma; box gamma is the plain 8/10-bit one.
            if (_isMultimodeHighDepth && _gammaSource != GammaSource.GetBoxGamma)
            {
                gammaTable = GetTBSGammaTable();
            }
            else
            {
                // GetGammaTable uses the 10-bit conversion for HD12Bit and the plain one for all
                // other modes.
                gammaTable = GetGammaTable();
            }

            // HasExAddr is set only by GetScanBit8GammaAddrInfo when _is22BitEnable is true, so
            // this second read happens only on the 8-bit scanner path.
            if (gammaAddr.HasExAddr)
            {
                gammaData =
                    TGDataManager.MarsDataSend.ReceiveCommandByScanner(_serverProxy, scanBoardPosition, gammaAddr.R_Addr_Ex,
                        "ReadScanGammaTableEx", gammaAddr.GammaTableAddrLen*3);
                // If this second read fails, gammaTable already holds the converted main table, so
                // the caller receives that unmerged table along with false.
                if (gammaData == null || gammaData.Length != gammaAddr.GammaTableAddrLen*3)
                {
                    SystemLogCtrl.Error("GetScanGammaTable >> Read scanner addr_Ex data Error!");
                    return false;
                }
                var rGammaTableEx = new byte[gammaAddr.GammaTableAddrLen];
                var gGammaTableEx = new byte[gammaAddr.GammaTableAddrLen];
                var bGammaTableEx = new byte[gammaAddr.GammaTableAddrLen];

                Array.Copy(gammaData, 0, rGammaTableEx, 0, gammaAddr.GammaTableAddrLen);
                Array.Copy(gammaData, gammaAddr.GammaTableAddrLen, gGammaTableEx, 0, gammaAddr.GammaTableAddrLen);
                Array.Copy(gammaData, gammaAddr.GammaTableAddrLen * 2, bGammaTableEx, 0, gammaAddr.GammaTableAddrLen);

                // Each channel merges its main converted table with the plain conversion of its
                // extra bytes through GetMegeBit8GammaTable.
                gammaTable.R_GammaTable = gammaCommon.GetMegeBit8GammaTable(gammaTable.R_GammaTable, gammaCommon.GetGammaTable(rGammaTableEx));
                gammaTable.G_GammaTable = gammaCommon.GetMegeBit8GammaTable(gammaTable.G_GammaTable, gammaCommon.GetGammaTable(gGammaTableEx));
                gammaTable.B_GammaTable = gammaCommon.GetMegeBit8GammaTable(gammaTable.B_GammaTable, gammaCommon.GetGammaTable(bGammaTableEx));
            }
            return true;
        }

        /// <summary>
        /// 回读 发送卡 的伽马表
        /// </summary>
        /// <param name="gammaAddr"></param>
        /// <param name="gammaTable"></param>
        /// <returns></returns>
        private bool GetSenderGammaTable(GammaAddr gammaAddr, out GammaTable gammaTable)
        {
            // As in the scanner read, the empty table is the result on any early false return.
            gammaTable = new GammaTable();

            ScanBoardPositionNew scanBoardPosition;
            if (!GetScanBdPost(out scanBoardPosition))
            {
                SystemLogCtrl.Error("GetSenderGammaTable >> GetScanBdPost Error!");
                return false;
            }

            // Unlike the scanner read, each channel is fetched separately at its own address for
            // one table length. With the sender layouts, each reply must therefore be exactly 8192
            // bytes.
            _redGammaTable =
                TGDataManager.MarsDataSend.ReceiveCommandBySender(_serverProxy, scanBoardPosition, gammaAddr.R_Addr,
                    "ReadScanGammaTable_R", gammaAddr.GammaTableAddrLen);
            _greenGammaTable =
                TGDataManager.MarsDataSend.ReceiveCommandBySender(_serverProxy, scanBoardPosition, gammaAddr.G_Addr,
                    "ReadScanGammaTable_G", gammaAddr.GammaTableAddrLen);
            _blueGammaTable =
                TGDataManager.MarsDataSend.ReceiveCommandBySender(_serverProxy, scanBoardPosition, gammaAddr.B_Addr,
                    "ReadScanGammaTable_B", gammaAddr.GammaTableAddrLen);

            // The instance arrays are assigned before this check, so after a failure they hold
            // whatever the replies returned, which may be null.
            if (_redGammaTable == null || _redGammaTable.Length != gammaAddr.GammaTableAddrLen ||
                _greenGammaTable == null || _greenGammaTable.Length != gammaAddr.GammaTableAddrLen ||
                _blueGammaTable == null || _blueGammaTable.Length != gammaAddr.GammaTableAddrLen)
            {
                SystemLogCtrl.Error("GetSenderGammaTable >> Read sender data Error!");
                return false;
            }

            gammaTable = GetSenderCardGammaTable();

            return true;
        }

        #endregion

        #region 10Bit 落地文件伽马表

        /// <summary>
        /// 10Bit 落地文件伽马表
        /// </summary>
        /// <returns></returns>
        private GammaTable GetGammaTable()
        {
            // Converts the raw arrays filled by GetScanGammaTable. Only HD12Bit takes the 10-bit
            // scanner conversion, with _is22BitEnable passed through; every other mode, HD8Bit
            // included, takes the plain conversion.
            var gammaTable = new GammaTable();
            //12Bit的Gamma表是10Bit的Gamma数据表经过4Bit补码转换后得到的。
            if (_hDEnable == HDEnableMode.HD12Bit)
            {
                gammaTable.R_GammaTable = gammaCommon.GetBit10ScanGammaTable(_redGammaTable, _is22BitEnable);
                gammaTable.G_GammaTable = gammaCommon.GetBit10ScanGammaTable(_greenGammaTable, _is22BitEnable);
                gammaTable.B_GammaTable = gammaCommon.GetBit10ScanGammaTable(_blueGammaTable, _is22BitEnable);
            }
            else
            {
                gammaTable.R_GammaTable = gammaCommon.GetGammaTable(_redGammaTable);
                gammaTable.G_GammaTable = gammaCommon.GetGammaTable(_greenGammaTable);
                gammaTable.B_GammaTable = gammaCommon.GetGammaTable(_blueGammaTable);
            }

            return gammaTable;
        }

        /// <summary>
        /// Applies the TBS conversion to each raw channel. It is used for every multimode
        /// high-depth read whose source is not GetBoxGamma, whether the layout was the TBS 8-bit
        /// one or the 10-bit one.
        /// </summary>
        private GammaTable GetTBSGammaTable()
        {
            var gammaTable = new GammaTable();
            gammaTable.R_GammaTable = gammaCommon.GetTBSGammaTable(_redGammaTable);
            gammaTable.G_GammaTable = gammaCommon.GetTBSGammaTable(_greenGammaTable);
            gammaTable.B_GammaTable = gammaCommon.GetTBSGammaTable(_blueGammaTable);

            return gammaTable;
        }

        /// <summary>
        /// 发送卡 伽玛表
        /// </summary>
        /// <returns></returns>
        private GammaTable GetSenderCardGammaTable()
        {
            // Only ReadScanGamma90 takes the 10-bit sender conversion; ReadScanGamma120, the only
            // other mode that reaches here, takes the plain conversion.
            var gammaTable = new GammaTable();
            if (_hDEnable == HDEnableMode.ReadScanGamma90)
            {
                // 回读90Hz模式下的伽玛，刷新率检测使用
                gammaTable.R_GammaTable = gammaCommon.GetBit10SenderGammaTable(_redGammaTable);
                gammaTable.G_GammaTable = gammaCommon.GetBit10SenderGammaTable(_greenGammaTable);
                gammaTable.B_GammaTable = gammaCommon.GetBit10SenderGammaTable(_blueGammaTable);
            }
            else
            {
                gammaTable.R_GammaTable = gammaCommon.GetGammaTable(_redGammaTable);
                gammaTable.G_GammaTable = gammaCommon.GetGammaTable(_greenGammaTable);
                gammaTable.B_GammaTable = gammaCommon.GetGammaTable(_blueGammaTable);
            }
            return gammaTable;
        }

        #endregion

        #region 基础数据

        //获取扫描板对应位置信息
        private bool GetScanBdPost(out ScanBoardPositionNew scanBoardPosition)
        {
            // The port name is set before the check, so the out value carries it even on a false
            // return.
            scanBoardPosition = new ScanBoardPositionNew();
            scanBoardPosition.SelectedPortName = _comPort;

            if (_screenPortAddrInfo == null || _screenPortAddrInfo.Count == 0)
            {
                SystemLogCtrl.Error("GetScanBdPost >> screenPortAddrInfo Error!");
                return false;
            }

            // Only the first port entry is read and the scan board index is fixed at 0, so every
            // read targets the first scan board on that sender port.
            scanBoardPosition.SenderIndex = _screenPortAddrInfo[0].SenderIndex;
            scanBoardPosition.PortIndex = _screenPortAddrInfo[0].PortIndex;
            scanBoardPosition.ScanBdIndex = 0;

            return true;
        }

        //根据不同类型 设置不同地址
        private GammaAddr GetGammaAddr()
        {
            GammaAddr gammaAddr;

            //除发送卡外其它产品，伽玛表回读统一使用如下分支
            if (_isMultimodeHighDepth && _gammaSource != GammaSource.GetBoxGamma)
            {
                // Only GetMBGetGamma selects the 10-bit layout here; every other source takes the
                // TBS 8-bit layout.
                switch (_gammaSource)
                {
                    case GammaSource.GetBoxGamma:
                        gammaAddr = GetScanTBSBit8GammaAddrInfo(_is22BitEnable);//位深模块笼子板落地不进行操作，直接按照Bit8处理
                        break;
                    case GammaSource.GetMBGetGamma:
                        gammaAddr = GetScanTBSBit10GammaAddrInfo(_is22BitEnable);//位深模块模组板落地
                        break;
                    default:
                        gammaAddr = GetScanTBSBit8GammaAddrInfo(_is22BitEnable);//位深模块笼子板落地不进行操作，直接按照Bit8处理
                        break;
                }
                return gammaAddr;
            }

            // Outside that path, the layout follows _hDEnable. HD12Bit uses the 10-bit scanner
            // layout and the two ReadScanGamma modes use the fixed sender addresses. HD8Bit and
            // any other mode use the 8-bit scanner layout.
            switch (_hDEnable)
            {
                case HDEnableMode.HD8Bit:
                    gammaAddr = GetScanBit8GammaAddrInfo(_is22BitEnable);
                    break;
                case HDEnableMode.ReadScanGamma90:
                    gammaAddr = GetSenderBit10GammaAddrInfo();
                    break;
                case HDEnableMode.ReadScanGamma120:
                    gammaAddr = GetSenderBit12GammaAddrInfo();
                    break;
                case HDEnableMode.HD12Bit:
                    gammaAddr = GetScanBit10GammaAddrInfo(_is22BitEnable);
                    break;
                default:
                    gammaAddr = GetScanBit8GammaAddrInfo(_is22BitEnable);
                    break;
            }

            return gammaAddr;
        }

        //Tbs_8Bit封包
        private GammaAddr GetScanTBSBit8GammaAddrInfo(bool xbit = false)
        {
            // The TBS 8-bit layout never sets an extra address, so GetScanGammaTable skips the
            // merge step for it.
            var gammaAddr = new GammaAddr();
            gammaAddr.HasExAddr = false;

            if (xbit)
            {
                gammaAddr.R_Addr = TGDataManager.AddressMappingScanner.Scanner_TBS_XbitOpenBit8GammaBase_R_Addr;
                gammaAddr.G_Addr = TGDataManager.AddressMappingScanner.Scanner_TBS_XbitOpenBit8GammaBase_G_Addr;
                gammaAddr.B_Addr = TGDataManager.AddressMappingScanner.Scanner_TBS_XbitOpenBit8GammaBase_B_Addr;
            }
            else
            {
                gammaAddr.R_Addr = TGDataManager.AddressMappingScanner.Scanner_TBS_Bit8GammaBase_R_Addr;
                gammaAddr.G_Addr = TGDataManager.AddressMappingScanner.Scanner_TBS_Bit8GammaBase_G_Addr;
                gammaAddr.B_Addr = TGDataManager.AddressMappingScanner.Scanner_TBS_Bit8GammaBase_B_Addr;
            }
            gammaAddr.GammaTableAddrLen = TGDataManager.AddressMappingScanner.Scanner_Gamma_TBS_Bit8_Len;
            return gammaAddr;
        }

        private GammaAddr GetScanTBSBit10GammaAddrInfo(bool xbit = false)
        {
            // Reuses the plain 10-bit scanner addresses and length; the TBS-specific handling
            // comes only from the conversion in GetTBSGammaTable.
            return GetScanBit10GammaAddrInfo(xbit);
        }

        private GammaAddr GetScanBit8GammaAddrInfo(bool xbit = false)
        {
            var gammaAddr = new GammaAddr();
            if (xbit)
            {
                // Only this Xbit-open 8-bit layout carries Ex addresses. GetScanGammaTable reads
                // R_Addr_Ex as the start of one block that holds all three channels.
                gammaAddr.HasExAddr = true;
                gammaAddr.R_Addr = TGDataManager.AddressMappingScanner.Scanner_XbitOpenGammaBase_R_Addr;
                gammaAddr.G_Addr = TGDataManager.AddressMappingScanner.Scanner_XbitOpenGammaBase_G_Addr;
                gammaAddr.B_Addr = TGDataManager.AddressMappingScanner.Scanner_XbitOpenGammaBase_B_Addr;
                gammaAddr.R_Addr_Ex = TGDataManager.AddressMappingScanner.Scanner_XbitOpenGammaBase_REx_Addr;
                gammaAddr.G_Addr_Ex = TGDataManager.AddressMappingScanner.Scanner_XbitOpenGammaBase_GEx_Addr;
                gammaAddr.B_Addr_Ex = TGDataManager.AddressMappingScanner.Scanner_XbitOpenGammaBase_BEx_Addr;
            }
            else
            {
                gammaAddr.HasExAddr = false;
                gammaAddr.R_Addr = TGDataManager.AddressMappingScanner.Scanner_GammaBase_R_Addr;
                gammaAddr.G_Addr = TGDataManager.AddressMappingScanner.Scanner_GammaBase_G_Addr;
                gammaAddr.B_Addr = TGDataManager.AddressMappingScanner.Scanner_GammaBase_B_Addr;
            }
            // Both branches share the 8-bit length, which also sizes the Ex read.
            gammaAddr.GammaTableAddrLen = TGDataManager.AddressMappingScanner.Scanner_Gamma_8Bit_Len;
            return gammaAddr;
        }

        private GammaAddr GetScanBit10GammaAddrInfo(bool xbit = false)
        {
            var gammaAddr = new GammaAddr();
            if (xbit)
            {
                gammaAddr.HasExAddr = false;
                gammaAddr.R_Addr = TGDataManager.AddressMappingScanner.Scanner_XbitOpenBit10GammaBase_R_Addr;
                gammaAddr.G_Addr = TGDataManager.AddressMappingScanner.Scanner_XbitOpenBit10GammaBase_G_Addr;
                gammaAddr.B_Addr = TGDataManager.AddressMappingScanner.Scanner_XbitOpenBit10GammaBase_B_Addr;
            }
            else
            {
                gammaAddr.HasExAddr = false;
                gammaAddr.R_Addr = TGDataManager.AddressMappingScanner.Scanner_Bit10GammaBase_R_Addr;
                gammaAddr.G_Addr = TGDataManager.AddressMappingScanner.Scanner_Bit10GammaBase_G_Addr;
                gammaAddr.B_Addr = TGDataManager.AddressMappingScanner.Scanner_Bit10GammaBase_B_Addr;
            }
            gammaAddr.GammaTableAddrLen = TGDataManager.AddressMappingScanner.Scanner_Gamma_10Bit_Len;
            return gammaAddr;
        }

        //90Hz发送卡固定地址
        private GammaAddr GetSenderBit10GammaAddrInfo()
        {
            // Fixed sender addresses with 8192 bytes per channel. The channels sit 0x100000 apart,
            // and GetSenderGammaTable reads each one on its own.
            var gammaAddr = new GammaAddr
            {
                HasExAddr = false,
                R_Addr = 0x0E002000,
                G_Addr = 0x0E102000,
                B_Addr = 0x0E202000,
                GammaTableAddrLen = 8192
            };
            return gammaAddr;
        }

        //120Hz发送卡固定地址
        private GammaAddr GetSenderBit12GammaAddrInfo()
        {
            // Same spacing and length as the 90 Hz set, but each address is 0x2000 lower. These
            // tables go through the plain conversion rather than the 10-bit sender one.
            var gammaAddr = new GammaAddr
            {
                HasExAddr = false,
                R_Addr = 0x0E000000,
                G_Addr = 0x0E100000,
                B_Addr = 0x0E200000,
                GammaTableAddrLen = 8192
            };
            return gammaAddr;
        }

        #endregion
    }

}
