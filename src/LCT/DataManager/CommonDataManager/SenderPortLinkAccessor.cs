/*
 * Reads the link state of each output port on sender cards through the server proxy. The public
 * methods pick one sender, or all senders of a port name, from EquipmentTable.
 * MakeSenderPortLinkList creates a status whose LinkList holds one false entry per output port,
 * and ReadSenderPortStatus fills those entries in place from two register reads.
 * ParseSenderLinkState and ParseOneGroupLinkState turn the raw bytes into booleans, four ports per
 * byte. Results come back through the out list, and the bool return reports whether every read
 * succeeded.
 */
using LCT.DataManager.CommonDataManager.Mode;
using LCT.DataManager.TGDataManager;
using Nova.LCT.GigabitSystem.HWConfigAccessor;
using Nova.LCT.Message.Client;
using System.Collections.Generic;

namespace LCT.DataManager.CommonDataManager
{
    public class SenderPortLinkAccessor
    {
        private readonly ILCTServerBaseProxy _serverProxy;
        private readonly uint SenderLinkAddress = 0x2000000;
        /// <summary>
        /// The main status block is 512 bytes read from SenderLinkAddress, and ParseSenderLinkState
        /// accepts only a reply of exactly that length.
        /// </summary>
        private readonly int LinkStateLength = 512;
        /// <summary>
        /// Status for ports beyond the first 16 is read from this second address, one byte per four
        /// ports.
        /// </summary>
        private readonly uint SenderLinkAddress16 = 0x2010000;

        //特殊状态地址 
        private readonly int FirstGroupLinkIndex = 31;    //31
        /// <summary>
        /// Each of these four offsets into the 512-byte block holds link bits for four ports,
        /// giving 16 ports in index order: 31 first, then 159, 294 and 295.
        /// </summary>
        private readonly int SecondGroupLinkIndex = 159;    //159 
        private readonly int ThirdGroupLinkIndex = 294; //294
        private readonly int FourthGroupLinkIndex = 295;

        public SenderPortLinkAccessor(ILCTServerBaseProxy proxy)
        {
            _serverProxy = proxy;
        }
        /// <summary>
        /// 根据com和sender的值读取该发送卡端口链路状态
        /// </summary>
        /// <param name="com"></param>
        /// <param name="senderindex">指定发送卡索引号</param>
        /// <param name="relist"></param>
        /// <returns></returns>
        public bool GetSenderPortLinkBySender(string com, int senderindex, out List<SenderLinkStatus> relist)
        {
            relist = new List<SenderLinkStatus>();
            if (_serverProxy == null || _serverProxy.EquipmentTable == null || _serverProxy.EquipmentTable.Count < 1)
            {
                return false;
            }
            foreach (var kv in _serverProxy.EquipmentTable)
            {
                if (kv.Key != com)
                {
                    continue;
                }

                var sendindex = 0;//发送卡ID号
                if (kv.Value.EquipmentInfoList == null || kv.Value.EquipmentInfoList.Count < 1)
                {
                    continue;
                }
                foreach (var sendinfo in kv.Value.EquipmentInfoList)
                {
                    // Positions in EquipmentInfoList count as sender indexes, so the entry at
                    // position senderindex is the one read. An out-of-range index leaves relist
                    // empty, and the method returns false.
                    if (sendindex != senderindex)
                    {
                        sendindex++;
                    }
                    else
                    {
                        var senddata = MakeSenderPortLinkList(kv.Value, sendindex, kv.Key);
                        if (senddata != null && senddata.Count > 0)
                        {
                            relist.AddRange(senddata);
                        }
                        sendindex++;
                    }
                }
            }
            return ReadSenderPortStatus(relist);
        }
        /// <summary>
        /// 根据com读取该端口链路状态（所有发送卡）
        /// </summary>
        /// <param name="com"></param>
        /// <param name="relist"></param>
        /// <returns></returns>
        public bool GetSenderPortStatusByCom(string com, out List<SenderLinkStatus> relist)
        {
            relist = new List<SenderLinkStatus>();
            if (_serverProxy == null || _serverProxy.EquipmentTable == null || _serverProxy.EquipmentTable.Count < 1)
            {
                return false;
            }
            foreach (var kv in _serverProxy.EquipmentTable)
            {
                // Entries under other port names, or without senders, are skipped. Every sender of
                // the matching port gets its own status, numbered by its list position.
                if (kv.Key != com || kv.Value.EquipmentInfoList == null || kv.Value.EquipmentInfoList.Count < 1)
                { continue; }

                var sendindex = 0;//发送卡ID号
                foreach (var sendinfo in kv.Value.EquipmentInfoList)
                {
                    var senddata = MakeSenderPortLinkList(kv.Value, sendindex, kv.Key);
                    if (senddata != null && senddata.Count > 0)
                    {
                        relist.AddRange(senddata);
                    }
                    sendindex++;
                }
            }
            return ReadSenderPortStatus(relist);
        }

        /// <summary>
        /// 发送卡端口链路状态组成
        /// </summary>
        /// <param name="einfo"></param>
        /// <param name="sendindex"></param>
        /// <param name="com"></param>
        /// <returns></returns>
        private List<SenderLinkStatus> MakeSenderPortLinkList(EquipmentInfo einfo, int sendindex, string com)
        {
            var sendList = new List<SenderLinkStatus>();


            // The LinkList length is the module's port count, and it caps how many parsed bits are
            // kept later.
            int portCount = GetSenderPortCount(einfo);
            var templist = new List<bool>();
            for (var i = 0; i < portCount; i++)
            {
                templist.Add(false);
            }
            sendList.Add(new SenderLinkStatus
            {
                Com = com,
                SenderIndex = sendindex,
                LinkList = templist
            });

            return sendList;
        }

        private int GetSenderPortCount(EquipmentInfo einfo)
        {
            if (einfo.ModuleID == 29442)
            {
                return 2;
            }
            return Nova.LCT.GigabitSystem.Common.CustomTransform.GetPortNumber(einfo.ModuleID);
        }

        /// <summary>
        /// 读取端口链路状态
        /// </summary>
        /// <param name="readSendList"></param>
        /// <returns></returns>
        private bool ReadSenderPortStatus(List<SenderLinkStatus> readSendList)
        {
            // Only the first entry's LinkList is checked for emptiness. An empty list fails the
            // whole read before any hardware access.
            if (readSendList == null || readSendList.Count < 1 || readSendList[0].LinkList == null || readSendList[0].LinkList.Count < 1)
            {
                return false;
            }
            foreach (var item in readSendList)
            {
                var scanBoardPosition = new Utils.Models.ScanBoardPositionNew
                {
                    SelectedPortName = item.Com,
                    SenderIndex = item.SenderIndex,
                    PortIndex = 0,
                    ScanBdIndex = 0
                };
                // The read goes to the sender named in the position, with port and scan-board
                // index set to 0.
                var LinkStateData = MarsDataSend.ReceiveCommandBySender(_serverProxy, scanBoardPosition, SenderLinkAddress, "", LinkStateLength, SendTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT, SendTimeOutMulyiple.TIMEOUT_MULTIPLE_TEN);
                if (LinkStateData == null)
                {
                    // A failed read returns false at once. Entries already processed stay filled
                    // in, and later ones stay all false.
                    return false;
                }
                var alllink = ParseSenderLinkState(LinkStateData);

                if (item.LinkList.Count > 16)
                {
                    // Example for 20 ports: (20 - 16) / 4 + 1 = 2 bytes, which add 8 bits after
                    // the first 16. That gives 24 values, of which only the first 20 are copied
                    // below.
                    byte[] mLinkStateData = MarsDataSend.ReceiveCommandBySender(_serverProxy, scanBoardPosition, SenderLinkAddress16, "", (item.LinkList.Count - 16) / 4 + 1);
                    if (mLinkStateData == null)
                    {
                        return false;
                    }
                    for (int i = 0; i < mLinkStateData.Length; i++)
                    {
                        alllink.AddRange(ParseOneGroupLinkState(mLinkStateData[i]));
                    }
                }


                // Bits beyond LinkList.Count are dropped, and ports with no parsed bit keep false.
                for (int i = 0; i < alllink?.Count; i++)
                {
                    if (item.LinkList.Count > i)
                    {
                        item.LinkList[i] = alllink[i];
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// 读取发送卡链路状态
        /// </summary>
        /// <param name="redata"></param>
        /// <returns></returns>
        private List<bool> ParseSenderLinkState(byte[] redata)
        {
            List<bool> linklist = new List<bool>();
            // A reply of any other length yields an empty list, so no link bits come from the main
            // block.
            if (redata != null && redata.Length == LinkStateLength)
            {
                //FGIS3.0要解析的索引位置
                byte senderlink1 = redata[FirstGroupLinkIndex];
                byte senderlink2 = redata[SecondGroupLinkIndex];
                byte senderlink3 = redata[ThirdGroupLinkIndex];
                byte senderlink4 = redata[FourthGroupLinkIndex];

                linklist.AddRange(ParseOneGroupLinkState(senderlink1));
                linklist.AddRange(ParseOneGroupLinkState(senderlink2));
                linklist.AddRange(ParseOneGroupLinkState(senderlink3));
                linklist.AddRange(ParseOneGroupLinkState(senderlink4));
            }
            return linklist;
        }
        /// <summary>
        /// 每组链路状态解析
        /// </summary>
        /// <param name="onelink"></param>
        /// <returns></returns>
        private List<bool> ParseOneGroupLinkState(byte onelink)
        {
            List<bool> linklist = new List<bool>();
            // Only the low four bits count, and bit i is port i of the group. Example: 0x35 masks
            // to 0x05 and gives true, false, true, false.
            var linkBits = onelink & 0x0F;

            for (int i = 0; i < 4; i++)
            {
                if (((linkBits >> i) & 0x01) == 0x01)
                {
                    linklist.Add(true);
                }
                else
                {
                    linklist.Add(false);
                }
            }
            return linklist;
        }
    }
}
