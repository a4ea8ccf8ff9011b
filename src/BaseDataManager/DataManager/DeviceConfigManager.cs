/*
 * Reads link status, register blocks and function flags from the sender card on one port and from
 * the scan board behind it. Each result and its success flag go into the shared
 * ComPortData.Instance record. ReadSenderLink has to run first, because GetSBPosition only yields
 * a position when the stored links read succeeded. That position then addresses the config and
 * function reads. Every instance writes into the same singleton, so a manager for another port
 * replaces what an earlier one stored.
 */
using LCT.DataManager.CommonDataManager.Mode;
using HardwareFunctionManager;
using HardwareFunctionManager.Mode;
using LCT.DataManager.CommonDataManager;
using LCT.Utils.Helpers;
using Nova.LCT.Message.Client;
using System.Collections.Generic;
using LCT.DataManager.TGDataManager;
using LCT.Utils.Models;
using ScanBoardConfig;
using HardwareFunctionManager.Scanborad;


namespace BaseDataManager.DataManager
{
    /// <summary>
    /// 获取接收卡和扫描卡数据类
    /// </summary>
    public class DeviceConfigManager
    {
        private readonly string _portName;
        private readonly ILCTServerBaseProxy _serverProxy;

        public DeviceConfigManager(string portName, ILCTServerBaseProxy serverProxy)
        {
            // Creates the shared records only when they are missing, so data already read is kept
            // and only the port name is replaced.
            if (ComPortData.Instance.ScanBoardInfo == null) ComPortData.Instance.ScanBoardInfo = new ScanBoardData();

            if (ComPortData.Instance.ScanBoardInfo.SenderInfo == null)
                ComPortData.Instance.ScanBoardInfo.SenderInfo = new SenderData();
            ComPortData.Instance.ScanBoardInfo.SenderInfo.CurPortName = portName;
            this._portName = portName;
            this._serverProxy = serverProxy;
        }

        #region 1.在线&离线通用

        /// <summary>
        ///  接收卡LINKS读取
        /// </summary>
        /// <returns></returns>
        public bool ReadSenderLink()
        {
            // Succeeds only when the accessor reports success and returns at least one link. Each
            // link is copied into a new SenderLinkStatus, so the stored entries are objects
            // separate from the returned ones.
            if (new SenderPortLinkAccessor(_serverProxy).GetSenderPortStatusByCom(_portName,out var linkList)&&linkList?.Count>0)
            {
                ComPortData.Instance.ScanBoardInfo.SenderInfo.SenderLinks = new List<SenderLinkStatus>();
                for (int i = 0; i < linkList.Count; i++)
                {
                    SenderLinkStatus senderLink = new SenderLinkStatus();
                    linkList[i].CopyTo(senderLink);
                    ComPortData.Instance.ScanBoardInfo.SenderInfo.SenderLinks.Add(senderLink);
                }

                ComPortData.Instance.ScanBoardInfo.SenderInfo.SenderLinksSuccess = true;
                return true;
            }

            // On failure the earlier link list stays in place, and only this flag shows that it is
            // not current.
            ComPortData.Instance.ScanBoardInfo.SenderInfo.SenderLinksSuccess = false;
            return false;
        }

        /// <summary>
        /// Returns false when the links read did not succeed or no link shows an active port. The
        /// out value still carries the port name, but this method has not set its indexes.
        /// </summary>
        public bool GetSBPosition(out ScanBoardPositionNew scanBoardPosition)
        {
            scanBoardPosition = new ScanBoardPositionNew();
            scanBoardPosition.SelectedPortName = _portName;

            bool result = ComPortData.Instance.ScanBoardInfo.SenderInfo.SenderLinksSuccess;
            if (result && ComPortData.Instance.ScanBoardInfo.SenderInfo.GetLinkPort(out var senderIndex, out var portIndex))
            {
                scanBoardPosition.SenderIndex = senderIndex;
                scanBoardPosition.PortIndex = portIndex;
                return true;
            }

            return false;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="scanBoardPosition"></param>
        /// <returns></returns>
        public bool ReadSenderConfig02(ScanBoardPositionNew scanBoardPosition)
        {
            byte[] currentResult = MarsDataSend.ReceiveCommandBySender(this._serverProxy, scanBoardPosition, 0x02000000, "", 512);
            if (currentResult != null && currentResult.Length >= 512)
            {
                // Copies 512 bytes; a shorter reply takes the failure branch.
                System.Array.Copy(currentResult, ComPortData.Instance.ScanBoardInfo.SenderInfo.SenderTwoRegister, 512);
                if (ComPortData.Instance.ScanBoardInfo == null) ComPortData.Instance.ScanBoardInfo = new ScanBoardData();
                if (ComPortData.Instance.ScanBoardInfo.SenderInfo == null) ComPortData.Instance.ScanBoardInfo.SenderInfo = new SenderData();
                ComPortData.Instance.ScanBoardInfo.SenderInfo.SenderRegistSuccess = true;
                return true;
            }
            else
            {
                // On failure the previous bytes stay in SenderTwoRegister and only the flag is
                // cleared.
                if (ComPortData.Instance.ScanBoardInfo == null) ComPortData.Instance.ScanBoardInfo = new ScanBoardData();
                if (ComPortData.Instance.ScanBoardInfo.SenderInfo == null) ComPortData.Instance.ScanBoardInfo.SenderInfo = new SenderData();
                ComPortData.Instance.ScanBoardInfo.SenderInfo.SenderRegistSuccess = false;
                return false;
            }
        }
        public bool ReadScanBoardConfig02(ScanBoardPositionNew scanBoardPosition)
        {
            // Reads the scanner parameter block of the board at the given position; the length is
            // the same constant that sizes ScanBoradTwoRegister.
            byte[] currentResult = MarsDataSend.ReceiveCommandByScanner(this._serverProxy, scanBoardPosition, AddressMappingScanner.Scanner_ParamAddr, "", AddressMappingScanner.Scanner_ParamAddr_length);
            if (currentResult != null && currentResult.Length >= AddressMappingScanner.Scanner_ParamAddr_length)
            {
                // Copies the full parameter length; a shorter reply takes the failure branch.
                System.Array.Copy(currentResult, ComPortData.Instance.ScanBoardInfo.ScanBoradTwoRegister, AddressMappingScanner.Scanner_ParamAddr_length);
                if (ComPortData.Instance.ScanBoardInfo == null) ComPortData.Instance.ScanBoardInfo = new ScanBoardData();
                ComPortData.Instance.ScanBoardInfo.SBRegistSuccess = true;
                return true;
            }
            else
            {
                // Earlier register bytes are kept; SBRegistSuccess alone tells whether they are
                // current.
                if (ComPortData.Instance.ScanBoardInfo == null) ComPortData.Instance.ScanBoardInfo = new ScanBoardData();
                ComPortData.Instance.ScanBoardInfo.SBRegistSuccess = false;
                return false;
            }
        }

        /// <summary>
        /// 读取所有接收卡的功能
        /// </summary>
        /// <param name="portName"></param>
        /// <param name="senderNum"></param>
        /// <returns></returns>
        public bool ReadSendersFunction(string portName,int senderNum)
        {
            // Both dictionaries are replaced first, so flags from an earlier read or another port
            // never survive. Sender 0 is always read, even when senderNum is 0 or 1, and senders 1
            // to senderNum - 1 follow. Example: senderNum 3 reads senders 0, 1 and 2 and leaves
            // keys 0, 1 and 2 in SendersFunctionDic.
            if (ComPortData.Instance.ScanBoardInfo == null) ComPortData.Instance.ScanBoardInfo = new ScanBoardData();
            if (ComPortData.Instance.ScanBoardInfo.SenderInfo == null) ComPortData.Instance.ScanBoardInfo.SenderInfo = new SenderData();
            ComPortData.Instance.ScanBoardInfo.SenderInfo.SenderFunctionDic = new Dictionary<SendFunction, bool>();
            ComPortData.Instance.ScanBoardInfo.SenderInfo.SendersFunctionDic = new Dictionary<int, Dictionary<SendFunction, bool>>();

            SenderFunctionList senderFuncList = new SenderFunctionList();
            ComPortData.Instance.ScanBoardInfo.SenderInfo.CurPortName = portName;
            ComPortData.Instance.ScanBoardInfo.SenderInfo.SenderCount = senderNum;
            var senderFunction = senderFuncList.GetSenderFunction(this._serverProxy, portName, 0, out var readInfoSuccess);
            foreach (var funcKey in senderFunction.Keys)
            {
                if (ComPortData.Instance.ScanBoardInfo.SenderInfo.SenderFunctionDic.ContainsKey(funcKey))
                {
                    ComPortData.Instance.ScanBoardInfo.SenderInfo.SenderFunctionDic[funcKey] = senderFunction[funcKey];
                }
                else
                {
                    ComPortData.Instance.ScanBoardInfo.SenderInfo.SenderFunctionDic.Add(funcKey, senderFunction[funcKey]);
                }
            }
            ComPortData.Instance.ScanBoardInfo.SenderInfo.SenderFunctionSuccess = readInfoSuccess;
            // Key 0 holds the same dictionary object as SenderFunctionDic, so later changes to one
            // show in the other, including merges done by ReadSenderFunction.
            ComPortData.Instance.ScanBoardInfo.SenderInfo.SendersFunctionDic[0] = ComPortData.Instance.ScanBoardInfo.SenderInfo.SenderFunctionDic;
            for (int i = 1; i < senderNum; i++)
            {
                // Each further sender's dictionary is stored exactly as returned, without the
                // merge used for sender 0.
                var senderFunctioni = senderFuncList.GetSenderFunction(this._serverProxy, portName, (byte)i, out var readInfoSuccessi);
                readInfoSuccess &= readInfoSuccessi;
                ComPortData.Instance.ScanBoardInfo.SenderInfo.SendersFunctionDic[i] = senderFunctioni;
            }
            // True only when every sender's read succeeded; SenderFunctionSuccess is sender 0's.
            return readInfoSuccess;
        }

        /// <summary>
        /// 读取接收卡的功能
        /// </summary>
        /// <param name="scanBoardPosition"></param>
        /// <returns></returns>
        public bool ReadSenderFunction(ScanBoardPositionNew scanBoardPosition)
        {
            // Reads the sender at the position's port and index and merges its flags into
            // SenderFunctionDic. Returned keys are overwritten or added, and keys the read does
            // not return keep their earlier values.
            SenderFunctionList senderFuncList = new SenderFunctionList();
            var senderFunction = senderFuncList.GetSenderFunction(this._serverProxy, scanBoardPosition.SelectedPortName, (byte)scanBoardPosition.SenderIndex, out var readInfoSuccess);
            //  获取接收卡的功能点
            if (ComPortData.Instance.ScanBoardInfo == null) ComPortData.Instance.ScanBoardInfo = new ScanBoardData();
            if (ComPortData.Instance.ScanBoardInfo.SenderInfo == null) ComPortData.Instance.ScanBoardInfo.SenderInfo = new SenderData();
            if (ComPortData.Instance.ScanBoardInfo.SenderInfo.SenderFunctionDic == null) ComPortData.Instance.ScanBoardInfo.SenderInfo.SenderFunctionDic = new Dictionary<SendFunction, bool>();
            foreach (var funcKey in senderFunction.Keys)
            {
                if (ComPortData.Instance.ScanBoardInfo.SenderInfo.SenderFunctionDic.ContainsKey(funcKey))
                {
                    ComPortData.Instance.ScanBoardInfo.SenderInfo.SenderFunctionDic[funcKey] = senderFunction[funcKey];
                }
                else
                {
                    ComPortData.Instance.ScanBoardInfo.SenderInfo.SenderFunctionDic.Add(funcKey, senderFunction[funcKey]);
                }
            }

            // The flag and return value reflect this read alone, even though the dictionary may
            // still hold older entries.
            ComPortData.Instance.ScanBoardInfo.SenderInfo.SenderFunctionSuccess = readInfoSuccess;
            return readInfoSuccess;
        }

        /// <summary>
        /// With isDefault the built-in default flags are merged, but readInfoSuccess stays false.
        /// The method then returns false and sets ScanFuncSuccess to false, so only the card read
        /// can return true.
        /// </summary>
        public bool ReadScanBoardFunction(ScanBoardPositionNew scanBoardPosition,bool isDefault)
        {
            ScanFunctionList scanFuncList = new ScanFunctionList();
            Dictionary<ScanFunction, bool> scanFunction;

            bool readInfoSuccess = false;
            if (isDefault)
            {
                scanFunction = scanFuncList.GetDefaultCardFunction();
            }
            else
            {
                scanFunction = scanFuncList.GetRvCardFunction(this._serverProxy, scanBoardPosition, out readInfoSuccess);
            }
            if (ComPortData.Instance.ScanBoardInfo == null) ComPortData.Instance.ScanBoardInfo = new ScanBoardData();
            if (ComPortData.Instance.ScanBoardInfo.ScanFunctionDic == null) ComPortData.Instance.ScanBoardInfo.ScanFunctionDic = new Dictionary<ScanFunction, bool>();
            // A failed read gives no dictionary: the stored flags stay and false is returned.
            if (scanFunction != null)
            foreach (var funcKey in scanFunction?.Keys)
            {
                if (ComPortData.Instance.ScanBoardInfo.ScanFunctionDic.ContainsKey(funcKey))
                {
                    ComPortData.Instance.ScanBoardInfo.ScanFunctionDic[funcKey] = scanFunction[funcKey];
                }
                else
                {
                    ComPortData.Instance.ScanBoardInfo.ScanFunctionDic.Add(funcKey, scanFunction[funcKey]);
                }
            }

            ComPortData.Instance.ScanBoardInfo.ScanFuncSuccess = readInfoSuccess;
            return readInfoSuccess;
        }

        /// <summary>
        /// 重置设备状态
        /// </summary>
        public void ResetDeviceState()
        {
            // Clears only the two scan board flags; sender flags, links, register bytes and
            // function dictionaries keep their values.
            if (ComPortData.Instance.ScanBoardInfo == null) ComPortData.Instance.ScanBoardInfo = new ScanBoardData();
            ComPortData.Instance.ScanBoardInfo.ScanFuncSuccess = false;
            ComPortData.Instance.ScanBoardInfo.SBRegistSuccess = false;
        }

        #endregion
    }
}
