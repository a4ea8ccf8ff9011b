/*
 * Reads and sets a voltage-detection switch and threshold on scan boards through a server proxy,
 * and reads, edits, saves and replays a 16-byte black-field parameter record. SelectedPortName and
 * ServerProxy must be set first. IsSupport or GetBlackFieldParameter fills the cached scan-board
 * position that the read-back methods and SolidBlackField use. GetBlackFieldParameter also caches
 * the 16-byte record and finds where it sits in a larger unit table; SetBlackFieldParameter edits
 * that cached record and writes it to both places, and SaveCustomConfig stores those writes as a
 * command list that SetBlackFieldALL can send again. Every write goes to the broadcast sender,
 * port and scan-board address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Helpers;
using LCT.DataManager;
using TGDataManager = LCT.DataManager.TGDataManager;
using CommonDataManager = LCT.DataManager.CommonDataManager;
using LCT.Utils.Helpers;
using LCT.Utils.Models;
using Newtonsoft.Json;
using Nova.GigabitController.Mode;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.Log;
using Nova.LCT.Message.Client;
using System.Xml.Serialization;
using System.Xml;

namespace Nova.GigabitController.Bll
{
    public class VoltageDetectionContext
    {
        /// <summary>
        /// Switch byte last read by GetVoltageSwitch (0 if that read failed or never ran);
        /// SetVoltageSwitch builds its new byte from it, so bits other than bit 4 are sent back as
        /// last read.
        /// </summary>
        private byte _switchValue = 0;
        /// <summary>
        /// Scan-board position taken from GetSBPosition in IsSupport or GetBlackFieldParameter; the
        /// read-back methods and the poll in SolidBlackField address it, so one of those two must
        /// have run first.
        /// </summary>
        private ScanBoardPositionNew _linkScanBoardPosition;
        /// <summary>
        /// One serializer for BlackFieldInfo, shared by SaveCustomConfig and LoadCustomConfig.
        /// </summary>
        private readonly XmlSerializer _xmls = new XmlSerializer(typeof(BlackFieldInfo));
        /// <summary>
        /// Copy of the 16 bytes at offset 0x13a of the parameter block; SetBlackFieldParameter
        /// patches it in place, and SaveCustomConfig puts this same array object into the command
        /// list.
        /// </summary>
        private readonly byte[] _originalData = new byte[16];
        /// <summary>
        /// Byte offset, inside the 8176-byte table read from 0x03000800, of the first 16-byte
        /// record equal to _originalData; it stays 0, or keeps its last value, when no record
        /// matches.
        /// </summary>
        private uint _offsetAddrs = 0;

        #region Properties
        public ILCTServerBaseProxy ServerProxy { get; set; }
        public string SelectedPortName { get; set; }
        #endregion

        /// <summary>
        /// 获取端口名称
        /// </summary>
        /// <returns></returns>
        public List<string> GetPortNames()
        {
            List<string> portNames = new List<string>();
            if (ServerProxy == null || ServerProxy.EquipmentTable == null)
            {
                // With no proxy or no equipment table the result is an empty list rather than
                // null.
                return portNames;
            }

            // Keys are sized and copied under the proxy's lock so the table is not walked while it
            // changes.
            lock (ServerProxy.EquimentObject)
            {
                string[] equipments = new string[ServerProxy.EquipmentTable.Keys.Count];
                ServerProxy.EquipmentTable.Keys.CopyTo(equipments, 0);
                for (int i = 0; i < equipments.Length; i++)
                {
                    EquipmentInfo equipment = ServerProxy.EquipmentTable[equipments[i]];
                    // Only keys whose equipment module ID CustomTransform classes as a system
                    // controller are returned.
                    if (CustomTransform.IsSystemController((int)equipment.ModuleID))
                    {
                        portNames.Add(equipments[i]);
                    }
                }
            }

            return portNames;
        }

        public bool IsSupport()
        {
            BaseDataManager.DataManager.DeviceConfigManager devCfgManager = new BaseDataManager.DataManager.DeviceConfigManager(SelectedPortName, ServerProxy);
            bool blnRet = devCfgManager.ReadSenderLink();
            if (!blnRet)
            {
                // A failed sender-link read leaves _linkScanBoardPosition as it was.
                SystemLogCtrl.Error($"{GetType().Name} >> IsSupport >> 获取发送卡link失败[{SelectedPortName}]");
                return false;
            }

            // The position found here becomes the cached one used by GetVoltageSwitch,
            // GetVoltageThreshold, GetBlackFieldFine and SolidBlackField.
            devCfgManager.GetSBPosition(out _linkScanBoardPosition);
            SystemLogCtrl.Info($"{GetType().Name} >> IsSupport >> 有效接收卡序号[{JsonConvert.SerializeObject(_linkScanBoardPosition)}]");
            devCfgManager.ResetDeviceState();
            devCfgManager.ReadScanBoardFunction(_linkScanBoardPosition, false);
            // Result comes from the shared ScanBoardInfo that ReadScanBoardFunction has just
            // filled in.
            return BaseDataManager.ComPortData.Instance.ScanBoardInfo.ScanFunctionDic[HardwareFunctionManager.Mode.ScanFunction.VoltageDetection];
        }

        public bool SetVoltageSwitch(bool isOpen)
        {
            // Only bit index 4 is passed together with isOpen; the other bits come from
            // _switchValue, so calling this before GetVoltageSwitch sends them as 0.
            byte flag = CommonHelper.SetBit(_switchValue, 4, isOpen);
            ScanBoardPositionNew model = new ScanBoardPositionNew
            {
                SelectedPortName = SelectedPortName,
                //广播发送
                SenderIndex = (int)TGDataManager.SendSystemAddress.SENDER_BROADCAST_ADDRESS,
                PortIndex = (int)TGDataManager.SendSystemAddress.PORT_BROADCAST_ADDRESS,
                ScanBdIndex = (int)TGDataManager.SendSystemAddress.SCANBOARD_BROADCAST_ADDRESS
            };

            // Same register that GetVoltageSwitch reads back, written as one byte.
            return TGDataManager.MarsDataSend.SendCommandByScanner(ServerProxy, model, 0x020001FF, nameof(SetVoltageSwitch), new[] { flag });
        }

        public bool SetVoltageThreshold(decimal voltageThreshold)
        {
            // The threshold is stored in tenths: 5.5 becomes 55, and 3.25 becomes 32.5, which
            // Convert.ToByte rounds to even, giving 32; values that round above 255 or below 0
            // throw OverflowException.
            byte threshold = Convert.ToByte(voltageThreshold * 10m);

            // Kept to 7 bits because bit 7 carries the valid flag; 12.8 gives 128, which becomes
            // 127.
            if (threshold > 127)
                threshold = 127;

            // Sets bit 7, which GetVoltageThreshold checks and strips: 55 (0x37) is sent as 0xB7.
            threshold = (byte)(threshold | 0x80);
            ScanBoardPositionNew model = new ScanBoardPositionNew
            {
                SelectedPortName = SelectedPortName,
                //广播发送
                SenderIndex = (int)TGDataManager.SendSystemAddress.SENDER_BROADCAST_ADDRESS,
                PortIndex = (int)TGDataManager.SendSystemAddress.PORT_BROADCAST_ADDRESS,
                ScanBdIndex = (int)TGDataManager.SendSystemAddress.SCANBOARD_BROADCAST_ADDRESS
            };
            return TGDataManager.MarsDataSend.SendCommandByScanner(ServerProxy, model, 0x020001D2, nameof(SetVoltageThreshold), new[] { threshold });
        }

        public byte GetVoltageSwitch()
        {
            // Cleared first so a failed read leaves the cache at 0, not at an older value.
            _switchValue = 0;
            // Reads from the cached position, not the broadcast address, so IsSupport or
            // GetBlackFieldParameter must have succeeded first.
            byte[] ret = TGDataManager.MarsDataSend.ReceiveCommandByScanner(ServerProxy, _linkScanBoardPosition, 0x020001FF, nameof(GetVoltageSwitch), 1);
            if (ret == null || ret.Length != 1)
            {
                SystemLogCtrl.Error($"{GetType().Name} >> GetVoltageSwitch >> 开关回读失败[{JsonConvert.SerializeObject(_linkScanBoardPosition)}]");
                // A failed read returns 0, which looks the same as a switch byte with no bits set.
                return 0;
            }
            _switchValue = ret[0];
            return _switchValue;
        }

        public byte GetVoltageThreshold()
        {
            byte threshold = 0;
            byte[] ret = TGDataManager.MarsDataSend.ReceiveCommandByScanner(ServerProxy, _linkScanBoardPosition, 0x020001D2, nameof(GetVoltageThreshold), 1);
            if (ret == null || ret.Length != 1)
            {
                SystemLogCtrl.Error($"{GetType().Name} >> GetVoltageThreshold >> 阈值回读失败[{JsonConvert.SerializeObject(_linkScanBoardPosition)}]");
                return 0;
            }

            threshold = ret[0];
            // When CommonHelper.IsSupport fails for bit index 7, the byte is treated as invalid
            // and the result becomes 0.
            if (!CommonHelper.IsSupport(threshold, 7))
            {
                SystemLogCtrl.Error($"{GetType().Name} >> GetVoltageThreshold >> 阈值无效[{threshold}]");
                threshold = 0;
            }
            // Undoes SetVoltageThreshold's encoding: 0xB7 gives 55, meaning 5.5 in tenths.
            threshold = (byte)(threshold & 0x7F);//去掉最高位
            return threshold;
        }

        /// <summary>
        /// 获取发送卡口袋整机配置
        /// </summary>
        /// <param name="blackFieldInfo"></param>
        /// <returns></returns>
        public bool GetBlackFieldParameter(out BlackFieldInfo blackFieldInfo)
        {
            // The caller always receives an object, with default values when this method returns
            // false.
            blackFieldInfo = new BlackFieldInfo();
            BaseDataManager.DataManager.DeviceConfigManager devCfgManager = new BaseDataManager.DataManager.DeviceConfigManager(SelectedPortName, ServerProxy);
            bool blnRet = devCfgManager.ReadSenderLink();
            if (!blnRet)
            {
                SystemLogCtrl.Error($"{GetType().Name} >> IsSupport >> 获取发送卡link失败[{SelectedPortName}]");
                return false;
            }
            devCfgManager.GetSBPosition(out _linkScanBoardPosition);
            // The whole scanner parameter block is read; any length other than
            // Scanner_ParamAddr_length counts as failure.
            byte[] data = TGDataManager.MarsDataSend.ReceiveCommandByScanner(ServerProxy, _linkScanBoardPosition, TGDataManager.AddressMappingScanner.Scanner_ParamAddr, nameof(GetBlackFieldParameter), TGDataManager.AddressMappingScanner.Scanner_ParamAddr_length);
            if (data == null || data.Length != TGDataManager.AddressMappingScanner.Scanner_ParamAddr_length)
            {
                SystemLogCtrl.Error($"{GetType().Name} >> GetBlackFieldParameter >> 回读黑场调节参数失败[{JsonConvert.SerializeObject(_linkScanBoardPosition)}]");
                return false;
            }

            // The 16-byte record at 0x13a (314) is kept both as the pattern GetOffsetAddrs
            // searches for and as the buffer SetBlackFieldParameter edits.
            Array.Copy(data, 0x13a, _originalData, 0, 16);
            byte[] dataTemp = new byte[2];
            Array.Copy(data, 0x13a, dataTemp, 0, 2);
            // OneValue is bytes 0-1 of the record, decoded in BitConverter's byte order.
            blackFieldInfo.OneValue = BitConverter.ToUInt16(dataTemp, 0);//黑场电流

            // TwoValue lies outside the record, so SetBlackFieldParameter writes it on its own to
            // 0x0200002A.
            Array.Copy(data, 0x2A, dataTemp, 0, 2); 
            blackFieldInfo.TwoValue = BitConverter.ToUInt16(dataTemp, 0);//红色亮度

            // Offset 321 is record byte 7 (314 + 7), the byte StepThree sets to 0x55 or 0x00.
            blackFieldInfo.ThreeValue = data[321] == 0x55;//使用黑场参数

            // Offset 322 is record bytes 8-9, the bytes StepFour writes.
            Array.Copy(data, 322, dataTemp, 0, 2); 
            blackFieldInfo.FourValue = BitConverter.ToUInt16(dataTemp, 0);//绿色亮度

            // Offset 324 is record bytes 10-11, the bytes StepFive writes.
            Array.Copy(data, 324, dataTemp, 0, 2);
            blackFieldInfo.FiveValue = BitConverter.ToUInt16(dataTemp, 0);//蓝色亮度

            // 8176 bytes hold 511 records of 16 bytes each.
            byte[] dataUnit = TGDataManager.MarsDataSend.ReceiveCommandByScanner(ServerProxy, _linkScanBoardPosition, 0x03000800, "GetTotalUnitNumPer", 8176);
            if (dataUnit == null || dataUnit.Length != 8176)
            {
                SystemLogCtrl.Error($"{GetType().Name} >> GetBlackFieldParameter >> 回读黑场场频参数失败[{JsonConvert.SerializeObject(_linkScanBoardPosition)}]");
                return false;
            }

            // Finds the slot SetBlackFieldParameter and SaveCustomConfig write to; without a match
            // this method returns false.
            bool isSuccessful = GetOffsetAddrs(dataUnit);
            if (!isSuccessful)
            {
                SystemLogCtrl.Error($"{GetType().Name} >> GetBlackFieldParameter >> 未找到匹配的场频[{JsonConvert.SerializeObject(_linkScanBoardPosition)}]");
                return false;
            }

            return true;
        }

        private bool GetOffsetAddrs(byte[] dataUnit)
        {
            byte[] buffer = new byte[16];
            // 8176 / 16 = 511, so every record is whole.
            int length = dataUnit.Length / 16;
            bool isSuccessful = false;
            for (int i = 0; i < length; i++)
            {
                int startIndex = i * 16;
                Array.Copy(dataUnit, startIndex, buffer, 0, 16);
                // Only an exact match of all 16 bytes counts, and the first match wins.
                isSuccessful = _originalData.SequenceEqual(buffer);
                if (isSuccessful)
                {
                    // A match in record 3 gives offset 48, so later writes go to 0x03000830.
                    _offsetAddrs = (uint)startIndex;
                    break;
                }
            }
            return isSuccessful;
        }

        /// <summary>
        /// 获取发送卡单片机固化状态
        /// </summary>
        /// <returns></returns>
        public byte[] GetBlackFieldFine()
        {
            // Reads three bytes from the cached position and returns the result as is, with no
            // length check.
            return TGDataManager.MarsDataSend.ReceiveCommandByScanner(ServerProxy, _linkScanBoardPosition, 0x02000142, nameof(GetBlackFieldFine), 3);
        }

        /// <summary>
        /// 更改发送卡黑场调节参数
        /// </summary>
        /// <param name="blackFieldInfo"></param>
        /// <param name="step"></param>
        /// <returns></returns>
        public bool SetBlackFieldParameter(BlackFieldInfo blackFieldInfo, BlackFieldStep step)
        {
            uint addrs = 0;
            byte[] data;
            var model = new ScanBoardPositionNew
            {
                SelectedPortName = SelectedPortName,
                //广播发送
                SenderIndex = (int)TGDataManager.SendSystemAddress.SENDER_BROADCAST_ADDRESS,
                PortIndex = (int)TGDataManager.SendSystemAddress.PORT_BROADCAST_ADDRESS,
                ScanBdIndex = (int)TGDataManager.SendSystemAddress.SCANBOARD_BROADCAST_ADDRESS
            };

            // StepTwo writes only the 2-byte TwoValue and returns, touching neither the cached
            // record nor the unit table.
            if (step == BlackFieldStep.StepTwo)
            {
                addrs = 0x0200002A;
                data = BitConverter.GetBytes(blackFieldInfo.TwoValue);
                return TGDataManager.MarsDataSend.SendCommandByScanner(ServerProxy, model, addrs, "SetBlackFieldTwo", data);
            }

            // The other steps patch only their bytes of the cached record, at the positions
            // GetBlackFieldParameter read them from, and the whole record is written; any step not
            // listed writes it unchanged.
            switch (step)
            {
                case BlackFieldStep.StepOne:
                    data = BitConverter.GetBytes(blackFieldInfo.OneValue);
                    _originalData[0] = data[0];
                    _originalData[1] = data[1];
                    break;
                case BlackFieldStep.StepThree:
                    _originalData[7] = (byte)(blackFieldInfo.ThreeValue ? 0x55 : 0x00);
                    break;
                case BlackFieldStep.StepFour:
                    data = BitConverter.GetBytes(blackFieldInfo.FourValue);
                    _originalData[8] = data[0];
                    _originalData[9] = data[1];
                    break;
                case BlackFieldStep.StepFive:
                    data = BitConverter.GetBytes(blackFieldInfo.FiveValue);
                    _originalData[10] = data[0];
                    _originalData[11] = data[1];
                    break;
                default: break;
            }
            addrs = 0x0200013A;//写口袋参数
            // The record goes to 0x0200013A first; if that write fails the unit table is left
            // untouched.
            bool isSuccess = TGDataManager.MarsDataSend.SendCommandByScanner(ServerProxy, model, addrs, nameof(SetBlackFieldParameter), _originalData);
            if (!isSuccess)
            {
                SystemLogCtrl.Error($"{GetType().Name} >> SetBlackFieldParameter >> 下发02地址数据失败！");
                return false;
            }

            // The unit-table slot depends on GetBlackFieldParameter having found a match; without
            // one the offset is 0 or left from an earlier search.
            addrs = 0x03000800 + _offsetAddrs;
            return TGDataManager.MarsDataSend.SendCommandByScanner(ServerProxy, model, addrs, "SetTotalUnitNum", _originalData);
        }

        /// <summary>
        /// 更改发送卡所有黑场参数
        /// </summary>
        /// <param name="blackFieldInfo"></param>
        /// <returns></returns>
        public bool SetBlackFieldALL(BlackFieldInfo blackFieldInfo)
        {
            ScanBoardPositionNew scanBoardPosition = new ScanBoardPositionNew
            {
                SelectedPortName = SelectedPortName,
                //广播发送
                SenderIndex = (int)TGDataManager.SendSystemAddress.SENDER_BROADCAST_ADDRESS,
                PortIndex = (int)TGDataManager.SendSystemAddress.PORT_BROADCAST_ADDRESS,
                ScanBdIndex = (int)TGDataManager.SendSystemAddress.SCANBOARD_BROADCAST_ADDRESS
            };

            // Commands are sent in list order and sending stops at the first failure, leaving
            // earlier writes in place; an empty list returns true, and a null list throws.
            List<SendCmdInfo> infoList = blackFieldInfo.SendCmdList;
            for (int i = 0; i < infoList.Count; i++)
            {
                bool isSuccess = TGDataManager.MarsDataSend.SendCommandByScanner(ServerProxy, scanBoardPosition, infoList[i].Addrs, nameof(SetBlackFieldALL), infoList[i].Data);
                if (!isSuccess)
                {
                    SystemLogCtrl.Error($"{GetType().Name} >> SetBlackFieldALL >> 发送数据失败！[{infoList[i].Addrs}]");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 黑场单片机固化
        /// </summary>
        /// <returns></returns>
        public bool SolidBlackField()
        {
            ScanBoardPositionNew model = new ScanBoardPositionNew
            {
                SelectedPortName = SelectedPortName,
                //广播发送
                SenderIndex = (int)TGDataManager.SendSystemAddress.SENDER_BROADCAST_ADDRESS,
                PortIndex = (int)TGDataManager.SendSystemAddress.PORT_BROADCAST_ADDRESS,
                ScanBdIndex = (int)TGDataManager.SendSystemAddress.SCANBOARD_BROADCAST_ADDRESS
            };
            // A one-byte zero write to the solid-flash address; the result then depends on the
            // poll of the cached position.
            bool isSucceed = TGDataManager.MarsDataSend.SendCommandByScanner(ServerProxy, model, TGDataManager.AddressMappingScanner.Scanner_ParameterSolidFlashAddr, nameof(SolidBlackField), new byte[1]);
            if (!isSucceed)
            {
                return false;
            }

            return CommonDataManager.HardwarePoll.CheckScannerIsFree(ServerProxy, _linkScanBoardPosition, 60000, 500, 12);
        }

        /// <summary>
        /// 保存配置文件
        /// </summary>
        /// <param name="filePath">配置文件路径</param>
        /// <param name="config">保存配置</param>
        /// <returns></returns>
        public bool SaveCustomConfig(string filePath, BlackFieldInfo config)
        {
            // Builds the same three writes that StepTwo and the other steps perform, but the
            // record bytes come from the cached _originalData, not from config's One, Three, Four
            // or Five values, and any existing SendCmdList on config is replaced.
            config.SendCmdList = new List<SendCmdInfo>
            {
                new SendCmdInfo { Addrs = 0x0200002A, Data = BitConverter.GetBytes(config.TwoValue) },
                new SendCmdInfo { Addrs = 0x0200013A, Data = _originalData },
                new SendCmdInfo { Addrs = 0x03000800 + _offsetAddrs, Data = _originalData }
            };
            StreamWriter writer = null;
            try
            {
                writer = new StreamWriter(filePath);
                _xmls.Serialize(writer, config);
                writer.Close();//使已序列化文件关闭
                return true;
            }
            catch (Exception ex)
            {
                // Any I/O or serialization error is logged and reported as false.
                SystemLogCtrl.Error($"{GetType().Name} >> SaveCustomConfig >> Exception ex：{ex.ToString()}");
                return false;
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                }
            }
        }

        /// <summary>
        /// 加载配置文件
        /// </summary>
        /// <param name="filePath">配置文件路径</param>
        /// <param name="config">加载配置</param>
        /// <returns></returns>
        public bool LoadCustomConfig(string filePath, out BlackFieldInfo config)
        {
            StreamReader reader = null;
            XmlReader readerXml = null;
            // config stays null on every failure path.
            config = null;
            try
            {
                reader = new StreamReader(filePath);
                readerXml = XmlReader.Create(reader);
                //判断能否直接反序列化成功
                if (!_xmls.CanDeserialize(readerXml))
                {
                    return false;
                }

                // Loading does not touch _originalData or _offsetAddrs; SetBlackFieldALL sends the
                // loaded addresses and bytes as stored.
                config = (BlackFieldInfo)_xmls.Deserialize(readerXml);

                return true;
            }
            catch (Exception ex)
            {
                SystemLogCtrl.Error($"{GetType().Name} >> LoadCustomConfig >> Exception ex：{ex.ToString()}");
                return false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }

                if (readerXml != null)
                {
                    readerXml.Close();
                }
            }
        }
    }
}
