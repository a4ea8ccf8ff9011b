/*
 * Builds gamma lookup tables for several video source modes, packs them into byte payloads keyed
 * by register address, and writes them to scan boards through the server proxy, then reports
 * success or failure to a result callback. Run drives a fixed order: GetGammaTable fills
 * gammaTable and listG, GetAddress fills dicAddr, FormatConversion joins the two into sendTable,
 * and SendGammaToScann writes gamma_max and then every payload to each target. The distrubuted
 * mode, set before Run, decides the table depths, which addresses exist and how many bytes each
 * value takes. Each write waits for its reply or for an immediate refusal from the proxy, and the
 * first failed write ends the whole send. Two helpers dump the raw integer tables and the byte
 * payloads to text files in the Log folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using Nova.LCT.GigabitSystem;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.Log;
using Nova.LCT.GigabitSystem.HWConfigAccessor.PD;
using SelveTra;
using SelveTra.Config;
using Nova.LCT.Common.Gamma;

using Nova.Message.Common;

using Nova.IO.Port;
using Nova.LCT.Message.Client;
using Nova.Equipment.Protocol;
using TGProtocol = Nova.Equipment.Protocol.TGProtocol;
using Nova.LCT.GigabitSystem.LCTWebService;

namespace TbsBrightGamma
{
    /// <summary>
    /// Run is the work-thread entry point. The caller must set gray and distrubuted first, and also
    /// SelectedPortName for the position-list path, because GetGammaTable reads gray[0] and gray[1]
    /// and every stage branches on distrubuted.
    /// </summary>
    public class TBSGammaOperateProcessor : SelveTra.Other.BaseWorkThreadProcessor
    {
        /// <summary>
        /// Maps a port name to its sender/port entries. When it is not null it is the target list
        /// for SendGammaToScann, and it is the only source GetVideoSourceFormat reads.
        /// </summary>
        private Dictionary<string, List<ScreenPortAddrInfo>> _curAllScreenPortAddrDic = null;
        /// <summary>
        /// Maps a port name to a map keyed by "SenderIndex-PortIndex-", trailing dash included,
        /// that gives the slave sender and port. A port listed here is written through its slave
        /// path before its main path.
        /// </summary>
        private Dictionary<string, Dictionary<string, SenderRedundancyInfo>> _redundancyInfoDicDic = null;
        private ILCTServerBaseProxy _serverProxy = null;

        /// <summary>
        /// Per-board targets, used only when _curAllScreenPortAddrDic is null and SelectedPortName
        /// is set.
        /// </summary>
        private List<ScanBoardPosition> _scanBoardPositionList;

        /// <summary>
        /// For each video source, a list of one-entry dictionaries whose key is true for a
        /// precision (22-bit open) table and false otherwise. GetGammaTable fills it and
        /// FormatConversion reads it.
        /// </summary>
        private Dictionary<GammaSource, List<Dictionary<bool, int[]>>> gammaTable = new Dictionary<GammaSource, List<Dictionary<bool, int[]>>>();
        /// <summary>
        /// Maps a key of the form "model-source-precision-part" to a register address.
        /// FormatConversion builds the same keys to find where each table goes.
        /// </summary>
        private Dictionary<string, int> dicAddr = new Dictionary<string, int>();
        /// <summary>
        /// Maps a register address to its packed bytes, built by FormatConversion. A key missing
        /// from dicAddr puts its table at address 0, because TryGetValue leaves parI at its
        /// default.
        /// </summary>
        private Dictionary<int, byte[]> sendTable = new Dictionary<int, byte[]>();
        /// <summary>
        /// Holds every raw table GetGammaArr produced, in call order. Only the SendIntGammaTable
        /// log reads it.
        /// </summary>
        private List<int[]> listG = new List<int[]>();

        /// <summary>
        /// gray[0] is the panel depth passed for non-precision tables and gray[1] the depth for
        /// precision ones, so the array needs at least two entries.
        /// </summary>
        public int[] gray;
        /// <summary>
        /// Inner selects 16- and 18-bit data paths packed into 2 or 4 bytes. Any other value
        /// selects 24-bit paths packed into 4 bytes. GetAddress registers addresses only for Inner
        /// and Sender.
        /// </summary>
        public DistrubutedModel distrubuted;
        /// <summary>
        /// Set by GetVideoSourceFormat from the scan board's reply.
        /// </summary>
        public GammaSource gammaType;
        private GammaParameter _gammaParameters;

        /// <summary>
        /// The port used for every write on the _scanBoardPositionList path.
        /// </summary>
        public string SelectedPortName;
        public TBSGammaOperateProcessor(Dictionary<string, List<ScreenPortAddrInfo>> _curAllScreenPortAddrDic, ILCTServerBaseProxy _serverProxy, GammaParameter gammaParameters,
            Dictionary<string, Dictionary<string, SenderRedundancyInfo>> redundancyInfoDicDic, List<ScanBoardPosition> scanBoardPositionList = null)
        {
            // Stores the caller's collection references as given, so later changes the caller
            // makes to them are visible when Run sends.
            this._curAllScreenPortAddrDic = _curAllScreenPortAddrDic;
            this._serverProxy = _serverProxy;
            _gammaParameters = gammaParameters;
            this._redundancyInfoDicDic = redundancyInfoDicDic;
            this._scanBoardPositionList = scanBoardPositionList;

            SystemLogCtrl.Info("TBSGammaOperateProcessor>>初始化完成");
        }

        /// <summary>
        /// 工作线程开始工作了
        /// </summary>
        protected override void Run()
        {
            try
            {
                // Starts as success. Each failure branch and the catch replace it, and the finally
                // block hands whatever value is current to _resultFunc, so the callback fires even
                // after an early return.
                _resultData = new ResultData()
                {
                    ReplyPackageResult = ReplyPackageResult.Succeed,
                    ResultMsg = "SendGammaTableSucceed" + ReplyPackageResult.Succeed.ToString()
                };

                SystemLogCtrl.Info("GetGammaTable>>开始获取Gamma表");
                // The stages must run in this order. FormatConversion looks up the dicAddr keys
                // from GetAddress for the tables GetGammaTable built, and SendGammaToScann sends
                // only what FormatConversion packed.
                if (false == GetGammaTable())
                {
                    SystemLogCtrl.Info("GetGammaTable>>获取Gamma表失败");
                    _resultData.ReplyPackageResult = ReplyPackageResult.Fail;
                    _resultData.ResultMsg = "SendGammaTable" + ReplyPackageResult.Fail.ToString();
                    return;
                }

                //获取发地址
                GetAddress();
                SystemLogCtrl.Info("GetAddress>>获取发送地址完成");
                //转换格式
                FormatConversion();
                SystemLogCtrl.Info("FormatConversion>>Gamma表格式转换完成");
                // False means some write failed partway through. Boards written before that
                // failure keep the new tables, because nothing here rolls them back.
                if (false == SendGammaToScann())
                {
                    SystemLogCtrl.Info("SendGammaToScann>>发送Gamma表失败");
                    _resultData.ReplyPackageResult = ReplyPackageResult.Fail;
                    _resultData.ResultMsg = "SendGammaTable" + ReplyPackageResult.Fail.ToString();
                    return;
                }

                // gamma_max and lowgray_set are saved only after every write succeeded.
                GammaConfig.SetSetting("gamma_max",_gammaParameters.gamma_max.ToString());
                GammaConfig.SetSetting("lowgray_set", _gammaParameters.lowgray_set.ToString());

                // The raw-table log is written last. A file error here still reaches the catch and
                // turns a completed send into a failed result.
                SystemGammaInt();
            }
            catch (Exception ex)
            {
                SystemLogCtrl.Error("TBSGammaOperateProcessor >> Run >>" + ex.Message);
                _resultData = new ResultData()
                {
                    ReplyPackageResult = ReplyPackageResult.Fail,
                    ResultMsg = "SendGammaTable" + ReplyPackageResult.Fail.ToString()
                };
            }
            finally
            {
                _resultFunc(this, _resultData);
            }
        }

        #region SystemGammInt
        private void SystemGammaInt()
        {
            // Overwrites SendIntGammaTable.txt with every table in listG, tab-separated, with a
            // line break every 32 values. The counter c is not reset between tables, so the first
            // line of a table can be shorter.
            string path = AppDomain.CurrentDomain.BaseDirectory + @"\Log\" + "SendIntGammaTable.txt";
            StreamWriter sw = new StreamWriter(path, false);

            int c = 0;
            int num = 0;
            foreach (var v in listG)
            {
                int index = 0;
                // Walks dicAddr to its num-th entry and prints that address above the num-th
                // table. The pairing is by position in enumeration order, not a lookup for that
                // table; in Inner mode listG holds five tables while dicAddr holds six addresses.
                foreach (var kv in dicAddr)
                {
                    if (index == num)
                    {
                        sw.Write("地址：" + kv.Value);
                        sw.Write("\n");
                        num++;
                        index++;
                        break;
                    }
                    index++;
                }

                foreach (var vv in v)
                {
                    sw.Write(vv + "\t");
                    c++;
                    if (c >= 32)
                    {
                        c = 0;
                        sw.Write("\n");
                    }
                }
                sw.Write("\n");
                sw.Write("》》》》》》》》》》》》》》》》》》》》》》》》》》》》》》》》》》》》》");
                sw.Write("\n");
            }
            sw.Close();
            sw.Dispose();
        }

        //原始的Gamma表
        private void SystemGammaByte(Dictionary<int, byte[]> send)
        {
            // Overwrites SendByteGammaTable.txt with each sendTable payload under its register
            // address. Bytes are space-separated and wrapped every 32, with a counter that carries
            // across payloads. It receives sendTable, so each payload appears once, not in the
            // tripled form that is sent.
            string path = AppDomain.CurrentDomain.BaseDirectory + @"\Log\" + "SendByteGammaTable.txt";
            StreamWriter sw = new StreamWriter(path, false);

            int c = 0;
            foreach (var kv in send)
            {
                sw.Write("地址：" + kv.Key);
                sw.Write("\n");

                foreach (var v in kv.Value)
                {
                    sw.Write(v + "   ");
                    c++;
                    if (c >= 32)
                    {
                        c = 0;
                        sw.Write("\n");
                    }
                }
                sw.Write("\n");
                sw.Write("》》》》》》》》》》》》》》》》》》》》》》》》》》》》》》》》》》》》》");
                sw.Write("\n");
            }
            sw.Close();
            sw.Dispose();
        }
        #endregion

        /// <summary>
        /// 获取gamma表
        /// </summary>
        /// <returns></returns>
        private bool GetGammaTable()
        {
            // Builds five tables in a fixed order: Bit8 with precision on then off, Bit10 the
            // same, then one Bit10HDR table. It stops at the first algorithm failure. In Inner
            // mode precision tables use an 18-bit data path with gray[1] and the others a 16-bit
            // path with gray[0]. gammaTable is cleared first so each source key is added once per
            // run.
            List<Dictionary<bool, int[]>> listD = new List<Dictionary<bool, int[]>>();
            gammaTable.Clear();
            bool succeed;
            //普通屏走这个判断
            if (DistrubutedModel.Inner == distrubuted)
            {
                //发送8BitVideoSource18BitGammaAddr值
                //8bit动态校正系数设置		
                listD.Add(GetGammaArr(out succeed, _gammaParameters, 8, 1, 18, gray[1]));
                if (!succeed)
                    return false;
                //发送8BitVideoSource16BitGammaAddr值
                //8bit不动态校正系数设置		
                listD.Add(GetGammaArr(out succeed, _gammaParameters, 8, 0, 16, gray[0]));
                if (!succeed)
                    return false;

                // Bit8 holds the precision table first and the non-precision table second.
                // FormatConversion writes the precision table to two addresses.
                gammaTable.Add(GammaSource.Bit8, listD);



                //发送10BitVideoSource22BitOpen18BitGammaAddr值
                //10bit 22开		
                listD = new List<Dictionary<bool, int[]>>();
                listD.Add(GetGammaArr(out succeed, _gammaParameters, 10, 1, 18, gray[1]));
                if (!succeed)
                    return false;

                //发送10BitVideoSource16BitGammaAddr值
                //10bit 22关		
                listD.Add(GetGammaArr(out succeed, _gammaParameters, 10, 0, 16, gray[0]));
                if (!succeed)
                    return false;

                gammaTable.Add(GammaSource.Bit10, listD);



                //发送10BitHDRVideoSource18BitGammaAddr值
                //10bit HDR		
                listD = new List<Dictionary<bool, int[]>>();

                // HDR uses the same arguments as the Bit10 precision table; only its source key,
                // and therefore its address, differ.
                listD.Add(GetGammaArr(out succeed, _gammaParameters, 10, 1, 18, gray[1]));
                if (!succeed)
                    return false;

                gammaTable.Add(GammaSource.Bit10HDR, listD);
            }
            else
            {
                //发送8BitVideoSource18BitGammaAddr值
                //8bit动态校正系数设置		
                listD.Add(GetGammaArr(out succeed, _gammaParameters, 8, 1, 24, gray[1]));
                // Outside Inner mode every table uses a 24-bit data path, so only the panel depth
                // taken from gray separates precision from non-precision. The low_effect depth
                // override in GetGammaArr also never applies here.
                if (false == succeed)
                    return false;
                //发送8BitVideoSource16BitGammaAddr值
                //8bit不动态校正系数设置		
                listD.Add(GetGammaArr(out succeed, _gammaParameters, 8, 0, 24, gray[0]));
                if (false == succeed)
                    return false;

                gammaTable.Add(GammaSource.Bit8, listD);



                //发送10BitVideoSource22BitOpen18BitGammaAddr值
                //10bit 22开		
                listD = new List<Dictionary<bool, int[]>>();
                listD.Add(GetGammaArr(out succeed, _gammaParameters, 10, 1, 24, gray[1]));
                if (false == succeed)
                    return false;

                //发送10BitVideoSource16BitGammaAddr值
                //10bit 22关		
                listD.Add(GetGammaArr(out succeed, _gammaParameters, 10, 0, 24, gray[0]));
                if (false == succeed)
                    return false;

                gammaTable.Add(GammaSource.Bit10, listD);



                //发送10BitHDRVideoSource18BitGammaAddr值
                //10bit HDR		
                listD = new List<Dictionary<bool, int[]>>();

                listD.Add(GetGammaArr(out succeed, _gammaParameters, 10, 1, 24, gray[1]));
                if (false == succeed)
                    return false;

                gammaTable.Add(GammaSource.Bit10HDR, listD);
            }

            return true;
        }

        /// <summary>
        /// 根据gamma表，下发到接收卡
        /// </summary>
        /// <returns></returns>
        public bool SendGammaToScann()
        {

            // gamma_max goes out as two bytes, low byte first: 3000 (0x0BB8) becomes B8 0B. Bits
            // above 16 are dropped.
            byte[] bT = new byte[2];
            bT[0] = (byte)(_gammaParameters.gamma_max);
            bT[1] = (byte)(_gammaParameters.gamma_max >> 8);

            Dictionary<int, byte[]> gammaSend = new Dictionary<int, byte[]>();
            foreach (var kv in sendTable)
            {
                // Each payload is sent as three back-to-back copies, so a 512-byte table becomes
                // 1536 bytes. sendTable itself keeps the single copy, and that copy is what goes
                // to the log.
                byte[] bTemp = new byte[kv.Value.Length * 3];
                Array.Copy(kv.Value, bTemp, kv.Value.Length);
                Array.Copy(kv.Value, 0, bTemp, kv.Value.Length, kv.Value.Length);
                Array.Copy(kv.Value, 0, bTemp, kv.Value.Length * 2, kv.Value.Length);
                gammaSend.Add(kv.Key, bTemp);
            }

            SystemGammaByte(sendTable);

            //往对应的网口上发Gamma值
            SystemLogCtrl.Info("SendGammaToScann>>开始往对应地址上发Gamma值");

            // Targets come from _curAllScreenPortAddrDic when it is set. The position list is used
            // only when that dictionary is null, and with neither the method returns false without
            // sending anything.
            if (_curAllScreenPortAddrDic != null)
            {
                foreach (var portName in _curAllScreenPortAddrDic.Keys)
                {
                    for (int index = 0; index < _curAllScreenPortAddrDic[portName].Count; index++)
                    {
                        SystemLogCtrl.Info("SendGammaToScann>>网口名称》》》》》》》" + portName);

                        string mInfo;
                        //如果要发送的网口存在于冗余字典中
                        if (_redundancyInfoDicDic.ContainsKey(portName))
                        {
                            SystemLogCtrl.Info("SendGammaToScann>>开始发冗余网口》》》" + portName);
                            //发冗余网口
                            mInfo = _curAllScreenPortAddrDic[portName][index].SenderIndex + "-" + _curAllScreenPortAddrDic[portName][index].PortIndex + "-";
                            if (_redundancyInfoDicDic[portName].ContainsKey(mInfo))
                            {
                                //先发最大值
                                if (false == CommonSendCommand((int)TGProtocol.AddressMapping.ScannerGammaMaxAddr, "SendGammaTable", bT, portName,
                                    _redundancyInfoDicDic[portName][mInfo].SlaveSenderIndex, _redundancyInfoDicDic[portName][mInfo].SlavePortIndex, SystemAddress.SCANBOARD_BROADCAST_ADDRESS))
                                {
                                    SystemLogCtrl.Info("CommonSendCommand>>主设备网口发送失败：");
                                    SystemLogCtrl.Info("CommonSendCommand>>网口：" + portName + "发送卡序号：" + _curAllScreenPortAddrDic[portName][index].SenderIndex + "接收卡序号：" + SystemAddress.SCANBOARD_BROADCAST_ADDRESS + "接收卡地址："
                                        + (int)TGProtocol.AddressMapping.ScannerGammaMaxAddr);
                                    // Any failed write returns at once. Entries and ports after it
                                    // stay unwritten, while those before it already hold the new
                                    // tables.
                                    return false;
                                }

                                foreach (var kv in gammaSend)
                                {
                                    if (false == CommonSendCommand(kv.Key, "SendGammaTable", kv.Value, portName,
                                        _redundancyInfoDicDic[portName][mInfo].SlaveSenderIndex, _redundancyInfoDicDic[portName][mInfo].SlavePortIndex, SystemAddress.SCANBOARD_BROADCAST_ADDRESS))
                                    {
                                        SystemLogCtrl.Info("CommonSendCommand>>冗余网口发送失败：");
                                        SystemLogCtrl.Info("CommonSendCommand>>网口：" + portName + "发送卡序号：" + _redundancyInfoDicDic[portName][mInfo].SlaveSenderIndex + "接收卡序号：" + SystemAddress.SCANBOARD_BROADCAST_ADDRESS + "接收卡地址：" + kv.Key);
                                        return false;
                                    }
                                }
                            }
                            SystemLogCtrl.Info("SendGammaToScann>>冗余网口发送完成》》》" + portName);
                        }

                        // The main path sends the same sequence as the slave path, gamma_max first
                        // and then every payload, with SCANBOARD_BROADCAST_ADDRESS as the scan
                        // board address.
                        SystemLogCtrl.Info("SendGammaToScann>>开始往主设备发Gamma表》》》" + portName);
                        //主网口
                        if (false == CommonSendCommand((int)TGProtocol.AddressMapping.ScannerGammaMaxAddr, "SendGammaTable", bT, portName,
                            _curAllScreenPortAddrDic[portName][index].SenderIndex, _curAllScreenPortAddrDic[portName][index].PortIndex, SystemAddress.SCANBOARD_BROADCAST_ADDRESS))
                        {
                            SystemLogCtrl.Info("CommonSendCommand>>主设备网口发送失败：");
                            SystemLogCtrl.Info("CommonSendCommand>>网口：" + portName + "发送卡序号：" + _curAllScreenPortAddrDic[portName][index].SenderIndex + "接收卡序号：" + SystemAddress.SCANBOARD_BROADCAST_ADDRESS + "接收卡地址："
                                + (int)TGProtocol.AddressMapping.ScannerGammaMaxAddr);
                            return false;
                        }

                        foreach (var kv in gammaSend)
                        {
                            if (false == CommonSendCommand(kv.Key, "SendGammaTable", kv.Value, portName,
                                _curAllScreenPortAddrDic[portName][index].SenderIndex, _curAllScreenPortAddrDic[portName][index].PortIndex, SystemAddress.SCANBOARD_BROADCAST_ADDRESS))
                            {
                                SystemLogCtrl.Info("CommonSendCommand>>主设备网口发送失败：");
                                SystemLogCtrl.Info("CommonSendCommand>>网口：" + portName + "发送卡序号：" + _curAllScreenPortAddrDic[portName][index].SenderIndex + "接收卡序号：" + SystemAddress.SCANBOARD_BROADCAST_ADDRESS + "接收卡地址：" + kv.Key);
                                return false;
                            }

                        }
                        SystemLogCtrl.Info("SendGammaToScann>>主设备发Gamma表完成》》》" + portName);


                    }
                }
            }
            else if (_scanBoardPositionList != null && SelectedPortName != null)
            {
                // Each position is written on its own. A value of -1 or 255 (65535 for the board)
                // in a field sets that field and every field after it to 255, or to 65535 for the
                // board.
                for (int i = 0; i < _scanBoardPositionList.Count; i++)
                {
                    byte sender = (byte)(_scanBoardPositionList[i].SenderIndex == -1 || _scanBoardPositionList[i].SenderIndex == 255 ? 255 : _scanBoardPositionList[i].SenderIndex);

                    byte port = (byte)(_scanBoardPositionList[i].SenderIndex == -1 || _scanBoardPositionList[i].SenderIndex == 255
                        || _scanBoardPositionList[i].PortIndex == -1 || _scanBoardPositionList[i].PortIndex == 255 ? 255 : _scanBoardPositionList[i].PortIndex);

                    // For example, SenderIndex 0, PortIndex -1 and ScanBdIndex 3 give sender 0,
                    // port 255 and scann 65535.
                    ushort scann = (ushort)(_scanBoardPositionList[i].SenderIndex == -1 || _scanBoardPositionList[i].PortIndex == -1 ||
                        _scanBoardPositionList[i].ScanBdIndex == -1 || _scanBoardPositionList[i].SenderIndex == 255 || _scanBoardPositionList[i].PortIndex == 255
                        || _scanBoardPositionList[i].ScanBdIndex == 65535 ? 65535 : _scanBoardPositionList[i].ScanBdIndex);

                    // This write uses the tag "SendGammaMax" instead of the table tag. Otherwise
                    // the order matches the other path: the maximum first, then every payload to
                    // the same target.
                    if (false == CommonSendCommand((int)TGProtocol.AddressMapping.ScannerGammaMaxAddr, "SendGammaMax", bT, SelectedPortName,
                                            sender, port, scann))
                    {
                        SystemLogCtrl.Info("CommonSendCommand>>GammaMax下发失败！");
                        SystemLogCtrl.Info("CommonSendCommand>>通讯口：" + SelectedPortName + "发送卡序号：" + sender + "网口序号：" + port + "接收卡序号：" + scann + "接收卡地址：" + (int)TGProtocol.AddressMapping.ScannerGammaMaxAddr);
                        return false;
                    }

                    foreach (var kv in gammaSend)
                    {
                        if (false == CommonSendCommand(kv.Key, "SendGammaTable", kv.Value, SelectedPortName,
                            sender, port, scann))
                        {
                            SystemLogCtrl.Info("CommonSendCommand>>gamma表下发失败！");
                            SystemLogCtrl.Info("CommonSendCommand>>通讯口：" + SelectedPortName + "发送卡序号：" + sender + "网口序号：" + port + "接收卡序号：" + scann + "接收卡地址：" + kv.Key);

                            return false;
                        }
                    }
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 转换gamma表的格式
        /// </summary>
        public void FormatConversion()
        {
            // Joins gammaTable with dicAddr. bit is the number of bytes per value, and each key is
            // mode-source-precisionFlag-part; for example, the Inner Bit8 precision table, part 0,
            // gives "Inner-Bit8-1-0". sendTable.Add throws if two tables resolve to the same
            // address.
            int bit = 0;
            int num = 0;
            string addr = "";
            List<Dictionary<bool, int[]>> listD = new List<Dictionary<bool, int[]>>();
            foreach (var kv in gammaTable)
            {
                if (DistrubutedModel.Inner == distrubuted)
                {
                    if (kv.Key == GammaSource.Bit8)
                    {
                        // Inner Bit8 packs two bytes per value with no left shift. Part 0
                        // therefore carries the low 16 bits of each value.
                        bit = 2;
                        int[] arrG = new int[0];
                        listD = kv.Value;
                        int parI = 0;
                        foreach (var inputKv in listD)
                        {
                            num = 0;
                            parI = 0;
                            // Each dictionary has exactly one entry, so looking up the key
                            // ContainsKey(true) returns that entry's table, whichever flag it
                            // carries.
                            inputKv.TryGetValue(inputKv.ContainsKey(true), out arrG);
                            //黑场伽玛表
                            addr = distrubuted + "-" + kv.Key + "-" + (inputKv.ContainsKey(true) ? 1 : 0) + "-" + num++;
                            dicAddr.TryGetValue(addr, out parI);
                            sendTable.Add(parI, GammaT(arrG, bit, 0));


                            // Only the precision table gets part 1, packed after a right shift of
                            // 16, so its high bits go to the second address. For example, 0x12345
                            // gives 0x2345 at part 0 and 0x0001 at part 1.
                            if (inputKv.ContainsKey(true))
                            {
                                //非黑场伽玛表
                                addr = distrubuted + "-" + kv.Key + "-" + (inputKv.ContainsKey(true) ? 1 : 0) + "-" + num++;
                                dicAddr.TryGetValue(addr, out parI);
                                sendTable.Add(parI, GammaT(arrG, bit, 1));
                            }
                        }
                    }
                    else
                    {
                        // In Inner mode, Bit10 and Bit10HDR pack four bytes per value. GammaT
                        // aligns each value to the top of a 32-bit word, from 18 bits for the
                        // precision table and from 16 bits for the other.
                        bit = 4;
                        int[] arrG = new int[0];
                        listD = kv.Value;
                        int parI = 0;
                        foreach (var inputKv in listD)
                        {
                            parI = 0;
                            inputKv.TryGetValue(inputKv.ContainsKey(true), out arrG);
                            //黑场伽玛表
                            addr = distrubuted + "-" + kv.Key + "-" + (inputKv.ContainsKey(true) ? 1 : 0) + "-" + (0);
                            // HDR always uses precision flag 1, the only HDR key GetAddress
                            // registers.
                            if (kv.Key == GammaSource.Bit10HDR)
                                addr = distrubuted + "-" + kv.Key + "-" + (1) + "-" + (0);
                            dicAddr.TryGetValue(addr, out parI);
                            sendTable.Add(parI, inputKv.ContainsKey(true) ? GammaT(arrG, bit, 0, 18) : GammaT(arrG, bit, 0, 16));
                        }
                    }
                }
                else
                {
                    // Outside Inner mode every table packs four bytes per value aligned from 24
                    // bits, that is, shifted left by 8.
                    bit = 4;
                    int[] arrG = new int[0];
                    listD = kv.Value;
                    int parI = 0;
                    foreach (var inputKv in listD)
                    {
                        parI = 0;
                        inputKv.TryGetValue(inputKv.ContainsKey(true), out arrG);
                        //黑场伽玛表
                        addr = distrubuted + "-" + kv.Key + "-" + (inputKv.ContainsKey(true) ? 1 : 0) + "-" + (0); ;
                        if (kv.Key == GammaSource.Bit10HDR)
                            addr = distrubuted + "-" + kv.Key + "-" + (1) + "-" + (0);
                        dicAddr.TryGetValue(addr, out parI);
                        sendTable.Add(parI, GammaT(arrG, bit, 0, 24));
                    }
                }

            }
        }

        /// <summary>
        /// 根据不同的字长，返回对应的字节数组
        /// </summary>
        /// <param name="arr"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public byte[] GammaT(int[] arr, int len, int sign = 0, int bitDepth = 0)
        {
            // For each value: shift left by 32 minus bitDepth (no shift when bitDepth is 0), shift
            // right by 16 when sign is 1, then write len bytes, low byte first. For example, value
            // 1 with bitDepth 18 and len 4 becomes 0x4000, written as 00 40 00 00. The output
            // length is arr.Length times len.
            byte[] bArr = new byte[arr.Length * len];
            int index = 0;
            foreach (var v in arr)
            {
                int temp = v;
                int bitNum = bitDepth == 0 ? 0 : (32 - bitDepth);
                //移位到32Bit最高有效位
                temp <<= bitNum;
                //2个字节的Gamma值取低16bit,所以右移到最低byte
                temp >>= sign == 1 ? 16 : 0;

                for (int y = 0; y < len; y++)
                {
                    bArr[index++] = (byte)temp;

                    temp >>= 8;
                }
            }
            return bArr;
        }

        /// <summary>
        /// Returns the number of bits needed to hold maxGammaValue, with a floor of 11 and a cap of
        /// 16. For example, 3000 gives 12 and 5000 gives 13. Negative values give 11.
        /// </summary>
        public byte GetGrayScaleByGclkNumPerRef(int maxGammaValue)
        {
            int currentMaxGammaValue = maxGammaValue;
            // The starting 12 is always replaced, because the branches together cover every int
            // value.
            byte grayValue = 12;
            if (currentMaxGammaValue < 2048)
                grayValue = 11;
            else if (currentMaxGammaValue >= 2048 && currentMaxGammaValue < 4096)
                grayValue = 12;
            else if (currentMaxGammaValue >= 4096 && currentMaxGammaValue < 8192)
                grayValue = 13;
            else if (currentMaxGammaValue >= 8192 && currentMaxGammaValue < 16384)
                grayValue = 14;
            else if (currentMaxGammaValue >= 16384 && currentMaxGammaValue < 32768)
                grayValue = 15;
            else if (currentMaxGammaValue >= 32768)
                grayValue = 16;

            return grayValue;
        }

        /// <summary>
        /// 调用算法接口，获取gamma表
        /// </summary>
        /// <param name="issucceed">是否调用算法接口正确</param>
        /// <param name="gammaParameters">算法接口所用的参数</param>
        /// <param name="videoSource">输入模式  8bit  10bit</param>
        /// <param name="Is22BitOpen">是否22位开关打开</param>
        /// <param name="gammaDataDepth">数据通路位深</param>
        /// <param name="grayDepth">灰度值的最大值</param>
        /// <returns></returns>
        public Dictionary<bool, int[]> GetGammaArr(out bool issucceed, GammaParameter gammaParameters, int videoSource, int Is22BitOpen, int gammaDataDepth, int grayDepth)
        {
            // Inner mode gives is_gamma_bypass 0 and every other mode gives 1. The same value is
            // passed on as new_data_path_process.
            int is_gamma_bypass = distrubuted == DistrubutedModel.Inner ? 0 : 1;
            // For an Inner non-precision table with low_effect 1, both depths become the bit count
            // of gamma_max. For example, 3000 gives 12 for both, and the passed gray value and
            // 16-bit path are ignored.
            if (is_gamma_bypass == 0 && Is22BitOpen == 0 && gammaParameters.low_effect == 1)
            {
                grayDepth = GetGrayScaleByGclkNumPerRef(gammaParameters.gamma_max);
                gammaDataDepth = grayDepth;
            }
            issucceed = true;
            GainGammaTable gGm = new GainGammaTable();
            // A new GammaParameter is filled on each call, so the ref call to the algorithm
            // receives this copy instead of the caller's gammaParameters.
            GammaParameter gm = new GammaParameter();

            gm.gamma = gammaParameters.gamma;
            gm.input_source_bit = videoSource;
            gm.data_path_bit_depth = gammaDataDepth;
            gm.panel_bit_depth = grayDepth;
            gm.lumratio = gammaParameters.lumratio;
            gm.lowgray_set = gammaParameters.lowgray_set;
            gm.gamma_max = gammaParameters.gamma_max;
            gm.precision_gray = Is22BitOpen;
            // low_effect is inverted for the algorithm: 1 becomes 0 and any other value becomes 1.
            gm.low_effect = gammaParameters.low_effect == 1 ? 0 : 1;
            gm.new_data_path_process = is_gamma_bypass;
            gm.mode_select = 0;
            bool b;
            int[] arrG = null;
            b = gGm.GetGammaTable(ref arrG, ref gm);
            // The table goes into listG before success is checked, so a failed call still adds
            // arrG in whatever state GetGammaTable left it.
            this.listG.Add(arrG);
            // Works out to issucceed = b, since issucceed was set to true just above.
            issucceed = b == issucceed ? issucceed : false;
            Dictionary<bool, int[]> d = new Dictionary<bool, int[]>();
            // The single key records whether this is a precision table (precision_gray 1).
            // FormatConversion uses that key to choose addresses and packing.
            d.Add(gm.precision_gray == 1, arrG);
            return d;
        }

        /// <summary>
        /// 根据gamma表匹配发送的地址
        /// </summary>
        public void GetAddress()
        {
            // Registers the addresses for the keys FormatConversion builds. Inner has six keys,
            // including part 1 for the Bit8 precision table; Sender has five and no part-1 key;
            // any other mode leaves dicAddr empty. Both modes send Bit10 and HDR to the same
            // addresses.
            dicAddr.Clear();
            if (DistrubutedModel.Inner == distrubuted)
            {
                dicAddr.Add(distrubuted + "-" + GammaSource.Bit8 + "-1-" + (0), (int)TGProtocol.AddressMapping.Scanner8BitVideoSource18BitGammaAddr);
                dicAddr.Add(distrubuted + "-" + GammaSource.Bit8 + "-1-" + (1), (int)TGProtocol.AddressMapping.Scanner8BitVideoSource18BitGammaExpAddr);
                dicAddr.Add(distrubuted + "-" + GammaSource.Bit8 + "-0-" + (0), (int)TGProtocol.AddressMapping.Scanner8BitVideoSource16BitGammaAddr);
                dicAddr.Add(distrubuted + "-" + GammaSource.Bit10 + "-1-" + (0), (int)TGProtocol.AddressMapping.Scanner10BitVideoSource22BitOpen18Or24BitGammaAddr);
                dicAddr.Add(distrubuted + "-" + GammaSource.Bit10 + "-0-" + (0), (int)TGProtocol.AddressMapping.Scanner10BitVideoSource16BitOr24BitGammaAddr);
                dicAddr.Add(distrubuted + "-" + GammaSource.Bit10HDR + "-1-" + (0), (int)TGProtocol.AddressMapping.Scanner10BitHDRVideoSource18Or24BitGammaAddr);
            }
            else if (DistrubutedModel.Sender == distrubuted)
            {
                dicAddr.Add(distrubuted + "-" + GammaSource.Bit8 + "-1-" + (0), (int)TGProtocol.AddressMapping.Scanner8BitVideoSource22BitOpen24BitGammaAddr);
                dicAddr.Add(distrubuted + "-" + GammaSource.Bit8 + "-0-" + (0), (int)TGProtocol.AddressMapping.Scanner8BitVideoSource24BitGammaAddr);
                dicAddr.Add(distrubuted + "-" + GammaSource.Bit10 + "-1-" + (0), (int)TGProtocol.AddressMapping.Scanner10BitVideoSource22BitOpen18Or24BitGammaAddr);
                dicAddr.Add(distrubuted + "-" + GammaSource.Bit10 + "-0-" + (0), (int)TGProtocol.AddressMapping.Scanner10BitVideoSource16BitOr24BitGammaAddr);
                dicAddr.Add(distrubuted + "-" + GammaSource.Bit10HDR + "-1-" + (0), (int)TGProtocol.AddressMapping.Scanner10BitHDRVideoSource18Or24BitGammaAddr);
            }
        }

        
        /// <summary>
        /// 获取输入源模式
        /// </summary>
        /// <returns></returns>
        public bool GetVideoSourceFormat()
        {
            byte[] bT = new byte[0];
            // Reads one byte at ScannerVideoSourceFormatAddr from each sender/port entry, with
            // scan board address 0. The first non-empty reply decides the result, and a null or
            // empty reply moves on to the next entry. With no usable reply it returns false and
            // leaves gammaType unchanged.
            foreach (var portName in _curAllScreenPortAddrDic.Keys)
            {
                for (int i = 0; i < _curAllScreenPortAddrDic[portName].Count; i++)
                {
                    bT = GetScannerData(1, (int)TGProtocol.AddressMapping.ScannerVideoSourceFormatAddr, portName, _curAllScreenPortAddrDic[portName][i].SenderIndex,
                         _curAllScreenPortAddrDic[portName][i].PortIndex, 0);
                    if (null != bT && bT.Length > 0)
                    {
                        // Only the low nibble of the first byte selects the source: 0 means 8-bit
                        // and 1 means 10-bit, HDR when bit 4 of the byte is set as well. Any other
                        // value gives Max and a false result.
                        byte lowNibble = (byte)(bT[0] & 0x0f);
                        byte highNibble = (byte)(bT[0] & 0xf0);

                        switch (lowNibble)
                        {
                            case 0:
                                gammaType = GammaSource.Bit8;
                                break;
                            case 1:
                                // 2 << 3 is 16 (0x10), the bit-4 flag, which lies inside
                                // highNibble.
                                if ((highNibble & 2 << 3) != 0)
                                    gammaType = GammaSource.Bit10HDR;
                                else
                                    gammaType = GammaSource.Bit10;
                                break;
                            default:
                                gammaType = GammaSource.Max;
                                break;
                        }
                        return gammaType != GammaSource.Max;
                    }
                }
            }
            return false;
        }

        #region GammaProto
        /// <summary>
        /// 通用下发
        /// </summary>
        /// <param name="addr">下发的对应的地址</param>
        /// <param name="strTag">标签</param>
        /// <param name="data">数据</param>
        /// <param name="_portName">网口名称</param>
        /// <param name="senderAddr">发送卡序号</param>
        /// <param name="portAddr">网口序号</param>
        /// <param name="scanBoardAddr">接收卡序号</param>
        /// <returns></returns>
        public bool CommonSendCommand(int addr, string strTag, byte[] data, string _portName, byte senderAddr, byte portAddr, ushort scanBoardAddr)
        {
            bool bRes = false;
            // The event is set either by the reply callback or right away when the proxy refuses
            // the request. WaitOne has no timeout, so it returns only after one of those two
            // things happens.
            AutoResetEvent locker = new AutoResetEvent(false);

            // Splits the 32-bit register address into 16-bit halves: 0x02000100 gives high 0x0200
            // and low 0x0100.
            UInt16 nAddrHigh = (UInt16)((addr & 0xFFFF0000) >> 2 * 8);
            UInt16 nAddrLow = (UInt16)(addr & 0x0000FFFF);
            //channelAddress为0表示该命令属于通用通道
            PackageRequestWriteData mParamsProperty = new PackageRequestWriteData(_portName, 254, senderAddr, 1, portAddr, scanBoardAddr, nAddrHigh, nAddrLow,
                0, Nova.LCT.GigabitSystem.Common.CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT, strTag, false, data, data.Length, null,
                (sender, e) =>
                {
                    // A write counts as successful only when the packet result is OK,
                    // communication succeeded and the ack code is 0.
                    bRes = ((RecvedPackageRequestEventArgs)e).Request.PackResult == PackageResults.PackOK && ((RecvedPackageRequestEventArgs)e).Request.CommResult == CommResults.Succeed && ((RecvedPackageRequestEventArgs)e).Request.AckCode == 0;

                    locker.Set();

                });

            // bRes is written either by the callback or by this branch, and the method reads it
            // only after WaitOne returns, so each call finishes before the next write starts.
            if (false == _serverProxy.SendRequestWriteData(mParamsProperty))
            {
                bRes = false;
                locker.Set();
            }

            locker.WaitOne();

            return bRes;
        }

        /// <summary>
        /// 获取扫描板的数据
        /// </summary>
        /// <returns></returns>
        public byte[] GetScannerData(int len, int addr, string _portName, byte senderAddr, byte portAddr, ushort scanBoardAddr)
        {
            // Reads len bytes at addr through ApplicationService and returns its result unchanged.
            // GetVideoSourceFormat treats a null or empty result as no answer.
            return ApplicationService.Instance().CommonReceiveCommand(SoftwareSystemType.Server, DataType.FloatValue, _portName, DeviceTypes.Sender, senderAddr,
            portAddr, scanBoardAddr, addr, CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT, "GetSannerFunctionList", len, "", 0);
        }
        #endregion
    }


}
