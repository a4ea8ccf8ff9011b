/*
 * Reads each sender card's status blocks through the server proxy and turns them into per-port
 * link and valid flags. DataAcquisition walks every entry of the proxy's equipment table and works
 * out the port count and coaxial type from the module ID. It then hands off to DataEncapsulation,
 * which reads the 512-byte block for each cascaded sender and, for cards with more than 16 ports,
 * a 576-byte extension block as well. GetPortStatusList unpacks fixed byte offsets with the two
 * group bit parsers, and each sender whose reads succeed becomes one EquipmentPortStatus in the
 * output list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.HWConfigAccessor;
using Nova.LCT.GigabitSystem.Log;
using Nova.LCT.Message.Client;
using LCT.DataManager.TGDataManager;
using LCT.DataManager.EquipmentManager.Mode;
using LCT.Utils.Models;

namespace LCT.DataManager.EquipmentManager
{
    public class EquipmentAcquisition
    {
        /// <summary>
        /// Set once by the constructor. DataAcquisition checks it for null before any read, and
        /// every block read passes it to MarsDataSend.
        /// </summary>
        private ILCTServerBaseProxy _serverProxy { get; set; }

        /// <summary>
        /// Number of ports the 512-byte block covers, as four groups of four from the link and
        /// valid offsets below. A port count above this triggers the 576-byte extension read.
        /// </summary>
        public readonly int PORTINDEX = 16;
        #region 端口状态的索引顺序

        /// <summary>
        /// 第一组端口索引
        /// </summary>
        readonly int _firstGroupLinkIndex = 0x1F;
        /// <summary>
        /// 第二组端口索引
        /// </summary>
        readonly int _secondGroupLinkIndex = 0x9F;
        /// <summary>
        /// 第三组端口索引
        /// </summary>
        readonly int _thirdGroupLinkIndex = 0x126;
        /// <summary>
        /// 第四组端口索引
        /// </summary>
        readonly int _fourthGroupLinkIndex = 0x127;

        /// <summary>
        /// 第一组有效索引
        /// </summary>
        readonly int _firstGroupValidIndex = 0x1E;
        /// <summary>
        /// 第二组有效索引
        /// </summary>
        readonly int _secondGroupValidIndex = 0x9E;
        /// <summary>
        /// 第三组有效索引
        /// </summary>
        readonly int _thirdGroupValidIndex = 0x120;
        /// <summary>
        /// 第四组有效索引
        /// </summary>
        readonly int _fourthGroupValidIndex = 0x121;
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="lctServerProxy"></param>
        public EquipmentAcquisition(ILCTServerBaseProxy lctServerProxy)
        {
            _serverProxy = lctServerProxy;
        }

        /// <summary>
        /// 设备采集：所有网口的连接状态和可用状态
        /// </summary>
        /// <param name="equipmentPortStatusList"></param>
        /// <returns></returns>
        public bool DataAcquisition(out List<EquipmentPortStatus> equipmentPortStatusList)
        {
            // Assigned first so that every early return leaves the out list null rather than
            // unassigned.
            equipmentPortStatusList = null;
            try
            {
                // A missing proxy, a missing table or an empty table all end acquisition with
                // false and a null list.
                if (_serverProxy == null || _serverProxy.EquipmentTable == null || _serverProxy.EquipmentTable.Count == 0)
                {
                    SystemLogCtrl.Error("EquipmentAcquisition >> DataAcquisition : 设备列表为空！");
                    return false;
                }

                // Created before the loop, so if an exception is caught later, the caller's list
                // still holds the senders already added even though false is returned.
                equipmentPortStatusList = new List<EquipmentPortStatus>();

                //遍历全部设备
                foreach (KeyValuePair<string, EquipmentInfo> lctEquipmentInfo in _serverProxy.EquipmentTable)
                {
                    // Port count and coaxial type depend only on the module ID, so they are
                    // computed once per table entry and shared by all of its cascaded senders.
                    var portCount = GetSenderPortCount(lctEquipmentInfo.Value.ModuleID);
                    var coaxialType = GetSenderCoaxialType(lctEquipmentInfo.Value.ModuleID);
                    var isGreaterThan16 = portCount > PORTINDEX;

                    // The entry key becomes the port name on each result, and EquipTypeCount sets
                    // how many sender indexes are read for this entry.
                    DataEncapsulation(ref equipmentPortStatusList, lctEquipmentInfo.Key, lctEquipmentInfo.Value.EquipTypeCount, portCount, coaxialType, isGreaterThan16);
                }

                return true;
            }
            catch (Exception ex)
            {
                SystemLogCtrl.Error("EquipmentAcquisition >> DataAcquisition : 异常！" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 设备采集：所有网口的连接状态和可用状态
        /// </summary>
        /// <param name="portName"></param>
        /// <param name="equipTypeCount"></param>
        /// <param name="portCount"></param>
        /// <param name="coaxialType"></param>
        /// <param name="isGreaterThan16"></param>
        /// <returns></returns>
        private void DataEncapsulation(ref List<EquipmentPortStatus> equipmentPortStatusList, string portName, int equipTypeCount,
            int portCount, CoaxialType coaxialType, bool isGreaterThan16)
        {
            //遍历每个设备包括级联的发送卡
            for (int senderIndex = 0; senderIndex < equipTypeCount; senderIndex++)
            {
                // Only the port name and sender index vary here; the port and scan board indexes
                // stay 0 for these sender-level reads.
                var position = new ScanBoardPositionNew()
                {
                    SelectedPortName = portName,
                    SenderIndex = senderIndex,
                    PortIndex = 0,
                    ScanBdIndex = 0
                };

                //发送卡前512个字节数据
                byte[] redata;
                // A failed or short read skips this sender without adding an entry, so the list
                // can lack some sender indexes while DataAcquisition still returns true.
                if (!GetSenderData02000000_0x200(position, out redata))
                {
                    continue;
                }



                //发送卡扩展的576个字节数据
                byte[] redataExtend = null;
                //如果端口数大于16，获取扩展数据
                if (isGreaterThan16)
                {
                    // Read with the same position as the main block. If this read fails, the whole
                    // sender is dropped even though its main block was read.
                    if (!GetSenderData02010000_0x240(position, out redataExtend))
                    {
                        continue;
                    }
                }
                
                //封装数据
                var portStatus = new EquipmentPortStatus();
                portStatus.SelectedPortName = position.SelectedPortName;
                portStatus.SenderIndex = position.SenderIndex;
                // Standby state comes only from the main block, so it is set the same way whether
                // or not the card has the extension.
                portStatus.StandbyState = GetMasterOrSlave(redata);
                // The extension block is still null here when the card has 16 ports or fewer;
                // GetPortStatusList only touches it when isGreaterThan16 is true.
                portStatus.PortStatusList = GetPortStatusList(redata, isGreaterThan16, redataExtend, portCount, coaxialType, senderIndex);
                //将封装的数据加入到列表中
                equipmentPortStatusList.Add(portStatus);
            }
        }

        /// <summary>
        /// 获取设备0x02000000地址的前512字节
        /// </summary>
        /// <param name="position"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool GetSenderData02000000_0x200(ScanBoardPositionNew position, out byte[] data)
        {
            // 33554432 is 0x02000000 written in decimal, the address in the method name, and 512
            // is the number of bytes requested.
            data = MarsDataSend.ReceiveCommandBySender(_serverProxy, position, 33554432, "GetSenderData", 512);

            // Only an answer of exactly 512 bytes counts, which keeps every fixed offset used
            // later (up to 0x127) inside the array.
            if (data != null && data.Length == 512)
            {
                SystemLogCtrl.Error("EquipmentAcquisition >> GetSenderData02000000_0x200 :" + string.Join(" ", data));

                return true;
            }
            else
            {
                SystemLogCtrl.Error("EquipmentAcquisition >> GetMasterOrHave : 获取设备0x02000000地址的前512字节失败！");

                return false;
            }
        }

        /// <summary>
        /// 获取设备02010000地址的前576字节
        /// </summary>
        /// <param name="position"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool GetSenderData02010000_0x240(ScanBoardPositionNew position, out byte[] data)
        {
            // 33619968 is 0x02010000 in decimal. 576 bytes are requested so that the valid-state
            // region starting at offset 512 is present.
            data = MarsDataSend.ReceiveCommandBySender(_serverProxy, position, 33619968, "GetSenderExtendData", 576);

            if (data != null && data.Length == 576)
            {
                SystemLogCtrl.Error("EquipmentAcquisition >> GetSenderData02010000_0x240 :" + string.Join(" ", data));

                return true;
            }
            else
            {
                SystemLogCtrl.Error("EquipmentAcquisition >> GetMasterOrHave : 获取设备02010000地址的前576字节失败！");

                return false;
            }
        }

        /// <summary>
        /// 设备备份状态：0x5A 主卡； 0xA5 备份卡
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private MasterOrSlave GetMasterOrSlave(byte[] data)
        {
            MasterOrSlave masterOrSlave = MasterOrSlave.Other;
            // Only the byte at offset 157 is inspected: 0x5A maps to Master, 0xA5 maps to Slave,
            // and any other value leaves Other.
            if (0x5A == data[157])
            {
                masterOrSlave = MasterOrSlave.Master;
            }
            else if (0xA5 == data[157])
            {
                masterOrSlave = MasterOrSlave.Slave;
            }

            return masterOrSlave;
        }

        /// <summary>
        /// Builds two parallel flag lists, link and valid, indexed by port, then pairs them into
        /// exactly portCount PortStatus items tagged with senderIndex. Both lists must reach at
        /// least portCount entries, or the indexing in the final loop throws.
        /// </summary>
        private List<PortStatus> GetPortStatusList(byte[] data, bool isGreaterThan16, byte[] dataExtend, int portCount, CoaxialType coaxialType, int senderIndex)
        {
            var portStatus0x200 = new List<bool>();
            var portStatus0x240 = new List<bool>();
            //当前设备可用的物理网口数量,16个，前512字节数据
            //解析数据
            var redataPortLink = ParseSenderLinkState(data);
            //解析数据
            var redataValidLink = ParseSenderValidState(data);

            List<PortStatus> portStatusList;

            //同轴方式连接卡
            if (coaxialType == CoaxialType.Traditional_3469_Coaxial_1)
            {
                // Coaxial cards ignore the parsed bytes and report every port as both linked and
                // valid. Because these lists already hold portCount entries, any extension flags
                // appended below land past the part the final loop reads.
                var redataPortLinkTmp = new List<bool>();
                var redataValidLinkTmp = new List<bool>();
                //连接状态和可用状态默认为true
                for (int i = 0; i < portCount; i++)
                {
                    redataPortLinkTmp.Add(true);
                    redataValidLinkTmp.Add(true);
                }
                portStatus0x200.AddRange(redataPortLinkTmp);
                portStatus0x240.AddRange(redataValidLinkTmp);
            }
            else
            {
                // The main block yields 16 flags per list, so Take stops at 16 for larger cards
                // and the remaining ports come from the extension.
                portStatus0x200.AddRange(redataPortLink.Take(portCount));
                portStatus0x240.AddRange(redataValidLink.Take(portCount));
            }

            // Worked example: portCount 20 gives leftPortCount 4 and byteLength 4 / 4 + 1 = 2. Two
            // link bytes from offset 0 and two valid bytes from offset 512 are unpacked into 8
            // flags each, and the first 4 of each are kept.
            if (isGreaterThan16)
            {
                //当前设备剩余的物理网口数量
                var leftPortCount = portCount - PORTINDEX;
                //字节数
                var byteLength = leftPortCount / 4 + 1;
                //物理网口连接状态，剩余的物理网口前576个字节数据
                var redataPortLinkExtend = new byte[byteLength];
                //物理网口连接状态，剩余的物理网口后576个字节数据
                var redataValidLinkExtend = new byte[byteLength];
                //截取数据
                Array.Copy(dataExtend, redataPortLinkExtend, byteLength);
                // Valid-state bytes start at offset 512 of the extension. The 576-byte length
                // check keeps this copy in range as long as byteLength is at most 64.
                Array.Copy(dataExtend, 512, redataValidLinkExtend, 0, byteLength);

                var redataPortLinkTmp = new List<bool>();
                var redataValidLinkTmp = new List<bool>();
                //解析数据
                for (int i = 0; i < byteLength; i++)
                {
                    // Both extension regions use the same per-byte layouts as the main block: four
                    // link bits in the low nibble, and four two-bit valid fields.
                    redataPortLinkTmp.AddRange(ParseOneGroupLinkState(redataPortLinkExtend[i]));
                    redataValidLinkTmp.AddRange(ParseOneGroupValidState(redataValidLinkExtend[i]));
                }
                // Drops the padding left by whole-byte unpacking, so exactly leftPortCount flags
                // are appended to each list.
                portStatus0x200.AddRange(redataPortLinkTmp.Take(leftPortCount));
                portStatus0x240.AddRange(redataValidLinkTmp.Take(leftPortCount));
            }

            //封装数据
            portStatusList = new List<PortStatus>();
            // Port indexes run from 0 to portCount - 1 across both blocks, so for larger cards
            // port 16 is the first port taken from the extension.
            for (int i = 0; i < portCount; i++)
            {
                //封装数据
                var portStatus = new PortStatus();
                portStatus.SenderIndex = senderIndex;
                portStatus.PortIndex = i;
                portStatus.PortLink = portStatus0x200[i];
                portStatus.PortValid = portStatus0x240[i];

                portStatusList.Add(portStatus);
            }

            return portStatusList;
        }

        /// <summary>
        /// 解析当前地址的链路状态数据
        /// </summary>
        /// <param name="redata"></param>
        /// <returns></returns>
        private List<bool> ParseSenderLinkState(byte[] redata)
        {
            //存储链路状态、可用状态
            var portStatus = new List<bool>();
            //读取每组链路状态的数据,
            var firstGroup = redata[_firstGroupLinkIndex];
            // Group order fixes port numbering: the first offset gives ports 0 to 3, the second
            // gives 4 to 7, and so on, for 16 flags in all.
            var secondGroup = redata[_secondGroupLinkIndex];
            var thirdGroup = redata[_thirdGroupLinkIndex];
            var fourthGroup = redata[_fourthGroupLinkIndex];
            //解析数据，获取物理网口的连接状态
            portStatus.AddRange(ParseOneGroupLinkState(firstGroup));
            portStatus.AddRange(ParseOneGroupLinkState(secondGroup));
            portStatus.AddRange(ParseOneGroupLinkState(thirdGroup));
            portStatus.AddRange(ParseOneGroupLinkState(fourthGroup));
            return portStatus;
        }

        /// <summary>
        /// 解析当前地址可用状态数据
        /// </summary>
        /// <param name="redata"></param>
        /// <returns></returns>
        private List<bool> ParseSenderValidState(byte[] redata)
        {
            //存储链路状态、可用状态
            var portStatus = new List<bool>();
            //读取每组链路状态的数据,
            var firstGroup = redata[_firstGroupValidIndex];
            // Uses the same four-group order as the link state but reads the valid offsets, so the
            // two lists line up port by port.
            var secondGroup = redata[_secondGroupValidIndex];
            var thirdGroup = redata[_thirdGroupValidIndex];
            var fourthGroup = redata[_fourthGroupValidIndex];
            //解析数据，获取物理网口的可用状态
            portStatus.AddRange(ParseOneGroupValidState(firstGroup));
            portStatus.AddRange(ParseOneGroupValidState(secondGroup));
            portStatus.AddRange(ParseOneGroupValidState(thirdGroup));
            portStatus.AddRange(ParseOneGroupValidState(fourthGroup));
            return portStatus;
        }

        /// <summary>
        /// 解析每组的链路状态
        /// </summary>
        /// <param name="onelink"></param>
        /// <returns></returns>
        private List<bool> ParseOneGroupLinkState(byte onelink)
        {
            //存储链路状态
            var portStatus = new List<bool>();
            //有效位4控制四个物理网口
            int linkState = onelink & 0x0F;
            //每组4个物理网口
            for (int i = 0; i < 4; i++)
            {
                //取对应位的值
                if (1 == ((linkState >> i) & 0x01))
                {
                    // Bit i of the low nibble maps to port i within the group; for example, 0x05
                    // gives true, false, true, false. The high nibble is masked off and never
                    // read.
                    portStatus.Add(true);
                }
                else
                {
                    portStatus.Add(false);
                }
            }
            return portStatus;
        }
        
        /// <summary>
        /// 解析每组的可用状态
        /// </summary>
        /// <param name="oneValid"></param>
        /// <returns></returns>
        private List<bool> ParseOneGroupValidState(byte oneValid)
        {
            //存储可用状态
            var portStatus = new List<bool>();
            //每组4个物理网口
            for (int i = 0; i < 4; i++)
            {
                //每个网口取对应两位判断
                var shift = i * 2;
                // Each port owns two bits starting at bit i * 2, and only the pattern 10 (value 2)
                // counts as valid; 00, 01 and 11 all give false. For example, 0x22 yields true,
                // false, true, false.
                if (2 == ((oneValid >> shift) & 0x03))
                {
                    portStatus.Add(true);
                }
                else
                {
                    portStatus.Add(false);
                }
            }
            return portStatus;
        }

        private int GetSenderPortCount(ushort moduleID)
        {
            // Module 0x7302 is fixed at 2 ports here instead of asking CustomTransform.
            if (moduleID == 0x7302)
            {
                return 0x02;
            }

            return CustomTransform.GetPortNumber(moduleID);
        }

        /// <summary>
        /// 接收卡类型 0:射频拉远类型卡 1:同轴卡 2:Anypole 射频卡
        /// </summary>
        /// <returns></returns>
        private CoaxialType GetSenderCoaxialType(ushort moduleID)
        {
            // Both listed module IDs are treated as coaxial, which makes GetPortStatusList report
            // all of their ports as linked and valid.
            if (moduleID == 0x1102 ||
                moduleID == 0x7302)
            {
                return Nova.LCT.GigabitSystem.HWConfigAccessor.CoaxialType.Traditional_3469_Coaxial_1;
            }
            return default(Nova.LCT.GigabitSystem.HWConfigAccessor.CoaxialType);
        }
    }
}
