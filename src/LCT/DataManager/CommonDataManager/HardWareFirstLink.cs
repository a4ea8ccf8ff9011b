/*
 * Locates the first sender-card output with a live link, so hardware polling or parameter
 * configuration can start from a known scan-board position. Both GetFirstLinkScanBdPos overloads
 * try senders in index order through GetSenderLink. GetSenderLink asks
 * SenderPortLinkStatusAccessor for link states and blocks on an AutoResetEvent until the callback
 * answers or a short wait ends. GetAliveScan blocks the same way on a promise from
 * PollingScannerRegisterAccessor. GetSenderLinkList reads link states synchronously through
 * SenderPortLinkAccessor. No state is kept between calls.
 */
using LCT.DataManager.TGDataManager;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.HWConfigAccessor;
using Nova.LCT.GigabitSystem.PollingScannerRegister;
using Nova.LCT.Message.Client;
using RSG;
using System;
using System.Collections.Generic;
using System.Threading;
using static Nova.LCT.GigabitSystem.LEDConfigAccessor.LinkLedConfig;

namespace LCT.DataManager.CommonDataManager
{
    public class HardWareFirstLink
    {
        /// <summary>
        /// 获取硬件设备轮显或者配置参数时首个扫描板的位置
        /// </summary>
        /// <returns></returns>
        public Utils.Models.ScanBoardPositionNew GetFirstLinkScanBdPos(ILCTServerBaseProxy serverProxy, string selectedPortName, int senderCount)
        {
            Utils.Models.ScanBoardPositionNew scanBoardPositionNew = new Utils.Models.ScanBoardPositionNew();
            for (int sendindex = 0; sendindex < senderCount; sendindex++)
            {
                int portindex = GetSenderLink(serverProxy, selectedPortName, sendindex);
                if (portindex != -1)
                {
                    scanBoardPositionNew.SelectedPortName = selectedPortName;
                    scanBoardPositionNew.SenderIndex = sendindex;
                    scanBoardPositionNew.PortIndex = portindex;
                    // The scan-board index is fixed at 0 for whichever port is found.
                    scanBoardPositionNew.ScanBdIndex = 0;
                    return scanBoardPositionNew;
                }
            }

            // If no sender reports a linked port, the freshly constructed position is returned
            // with none of its fields set here. The overload below reports the same case as false.
            return scanBoardPositionNew;
        }

        /// <summary>
        /// 获取硬件设备轮显或者配置参数时首个扫描板的位置
        /// </summary>
        /// <returns></returns>
        public bool GetFirstLinkScanBdPos(ILCTServerBaseProxy serverProxy, string selectedPortName, out Utils.Models.ScanBoardPositionNew scanBoardPositionNew)
        {
            scanBoardPositionNew = new Utils.Models.ScanBoardPositionNew();

            if (serverProxy == null || serverProxy.EquipmentTable == null || !serverProxy.EquipmentTable.ContainsKey(selectedPortName))
                return false;
            // The sender count comes from EquipTypeCount of the selected port's equipment entry,
            // instead of being passed in as in the other overload.
            int senderCount = serverProxy.EquipmentTable[selectedPortName].EquipTypeCount;
            for (int sendindex = 0; sendindex < senderCount; sendindex++)
            {
                int portindex = GetSenderLink(serverProxy, selectedPortName, sendindex);
                if (portindex != -1)
                {
                    scanBoardPositionNew.SelectedPortName = selectedPortName;
                    scanBoardPositionNew.SenderIndex = sendindex;
                    scanBoardPositionNew.PortIndex = portindex;
                    scanBoardPositionNew.ScanBdIndex = 0;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 获取硬件面板，首个带载的扫描板信息
        /// </summary>
        /// <param name="selectedPortName">端口名</param>
        /// <param name="ledDisplay">屏体信息</param>
        /// <returns></returns>
        public static PollingScannerRegisterAccessor.PackInfo GetAliveScan(ILCTServerBaseProxy serverProxy, string selectedPortName, ILEDDisplayInfo ledDisplay)
        {
            AutoResetEvent locker = new AutoResetEvent(false);

            PollingScannerRegisterAccessor pollScanRegAccr = new PollingScannerRegisterAccessor(serverProxy);
            PollingScannerRegisterAccessor.PackInfo linkInfo = null;

            if (string.IsNullOrEmpty(selectedPortName) || ledDisplay == null)
            {
                return null;
            }


            pollScanRegAccr.GetFirstAliveScan(selectedPortName, ledDisplay)
                .Then((packInfo) =>
                {
                    linkInfo = packInfo;

                    locker.Set();
                });
            // Waits at most 20 seconds. On timeout, or when the promise is rejected and nothing
            // sets the event, linkInfo is still null and null is returned.
            locker.WaitOne(20000, false);

            return linkInfo;
        }
        /// <summary>
        /// 获取硬件链路状态，确定第一个带载的扫描板的位置
        /// </summary>
        /// <returns></returns>
        public int GetSenderLink(ILCTServerBaseProxy serverProxy, string selectedPortName, int sendindex)
        {
            SenderPortLinkStatusAccessor sendLinkAccessor = new SenderPortLinkStatusAccessor(serverProxy);
            int portIndex = -1;
            AutoResetEvent linkRead = new AutoResetEvent(false);
            sendLinkAccessor.GetSenderPortLinkStateByComSenderIndex(selectedPortName, sendindex, linkStatuses =>
             {
                 foreach (var status in linkStatuses)
                 {
                     // IndexOf gives the position of the first linked port, or -1 when no port is
                     // linked.
                     portIndex = status.LinkList.IndexOf(true, 0);
                     linkRead.Set();
                 }
             });
            // Waits at most one second. Without a callback in that time portIndex stays -1, so -1
            // stands both for no link and for no answer.
            linkRead.WaitOne(1000);
            return portIndex;
        }

        /// <summary>
        /// 获取端口链路状态
        /// </summary>
        /// <returns></returns>
        public List<bool> GetSenderLinkList(ILCTServerBaseProxy serverProxy, string selectedPortName, int sendindex)
        {
            try
            {
                SenderPortLinkAccessor senderPortLinkAccessor = new SenderPortLinkAccessor(serverProxy);
                if (senderPortLinkAccessor.GetSenderPortLinkBySender(selectedPortName, sendindex, out List<Mode.SenderLinkStatus> statusList) && statusList?.Count > 0)
                {
                    // Only the first status is used. The method returns null for a failed read,
                    // for an empty result or on any exception.
                    return statusList[0].LinkList;
                }
                return null;

            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
