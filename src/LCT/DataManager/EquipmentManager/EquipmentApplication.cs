/*
 * Holds a list of per-sender port status entries given at construction and answers three yes/no
 * queries about one port, looked up by port name, sender index and port index. Each query returns
 * false when the list is empty, the sender is not found, or the port index is past the end. The
 * queries differ in which flags they combine and in whether the card's standby state matters.
 */
using System;
using System.Collections.Generic;
using Nova.LCT.GigabitSystem.Log;
using LCT.DataManager.EquipmentManager.Mode;

namespace LCT.DataManager.EquipmentManager
{
    public class EquipmentApplication
    {
        /// <summary>
        /// Assigning the list stores a reference, so each query sees whatever the caller's list
        /// holds at the time of the call.
        /// </summary>
        private List<EquipmentPortStatus> _portStatusList { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="portStatusList"></param>
        public EquipmentApplication(List<EquipmentPortStatus> portStatusList)
        {
            _portStatusList = portStatusList;
        }

        /// <summary>
        /// 获取端口状态
        /// </summary>
        /// <param name="portName"></param>
        /// <param name="senderIndex"></param>
        /// <returns></returns>
        public bool GetValidPort(string portName, int senderIndex, int portIndex)
        {
            try
            {
                if (_portStatusList == null || _portStatusList.Count == 0)
                {
                    SystemLogCtrl.Error("EquipmentApplication >> GetValidPort : 设备网口状态EquipmentPortStatus为空！");
                    return false;
                }

                // Find returns the first match, so if two entries share a name and sender index,
                // only the earlier one is consulted.
                var networkPortStatus = _portStatusList.Find(a => (a.SelectedPortName == portName) && (a.SenderIndex == senderIndex));
                // The Count check rejects indexes past the end. A negative index still passes it
                // and makes the indexer throw, which the catch below turns into false.
                if (networkPortStatus != null && networkPortStatus.PortStatusList != null && networkPortStatus.PortStatusList.Count > portIndex)
                {
                    var portStatus = networkPortStatus.PortStatusList[portIndex];
                    // A slave card's port must be both linked and valid, while Master and Other
                    // cards only need the link flag.
                    if (networkPortStatus.StandbyState == MasterOrSlave.Slave)
                    {
                        return portStatus.PortLink && portStatus.PortValid;
                    }
                    else
                    {
                        return portStatus.PortLink;
                    }
                }
                else
                {
                    SystemLogCtrl.Error($"EquipmentApplication >> GetValidPort : 未找到[{portName}][{senderIndex}]设备的网口状态信息！");
                    return false;
                }
            }
            catch (Exception ex)
            {
                SystemLogCtrl.Error("EquipmentApplication >> GetValidPort : 异常！" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 获取备份卡端口状态
        /// </summary>
        /// <param name="portName"></param>
        /// <param name="senderIndex"></param>
        /// <returns></returns>
        public bool GetSlavePortValid(string portName, int senderIndex, int portIndex)
        {
            if (_portStatusList == null || _portStatusList.Count == 0)
            {
                SystemLogCtrl.Error("EquipmentApplication >> GetSlavePortValid : 设备网口状态EquipmentPortStatus为空！");
                return false;
            }

            // Unlike GetValidPort, this ignores the standby state and always requires both flags.
            // With no try block here, a negative portIndex throws to the caller.
            var networkPortStatus = _portStatusList.Find(a => (a.SelectedPortName == portName) && (a.SenderIndex == senderIndex));
            if (networkPortStatus != null && networkPortStatus.PortStatusList != null && networkPortStatus.PortStatusList.Count > portIndex)
            {
                var portStatus = networkPortStatus.PortStatusList[portIndex];
                return portStatus.PortLink && portStatus.PortValid;
            }
            else
            {
                SystemLogCtrl.Error($"EquipmentApplication >> GetValidPort : 未找到[{portName}][{senderIndex}]设备的网口状态信息！");
                return false;
            }
        }

        /// <summary>
        /// 是否为备份卡并且存在不可用的物理网络
        /// </summary>
        /// <param name="portName"></param>
        /// <param name="senderIndex"></param>
        /// <param name="portIndex"></param>
        /// <returns></returns>
        public bool GetSlavePortIsNotValid(string portName, int senderIndex, int portIndex)
        {
            if (_portStatusList == null || _portStatusList.Count == 0)
            {
                SystemLogCtrl.Error("EquipmentApplication >> GetSlavePortIsNotValid : 设备网口状态EquipmentPortStatus为空！");
                return false;
            }

            // The Slave filter is part of the match, so a master entry with the same name and
            // index is passed over and the query returns false.
            var networkPortStatus = _portStatusList.Find(a => (a.SelectedPortName == portName) && (a.SenderIndex == senderIndex) && (a.StandbyState == MasterOrSlave.Slave));
            if (networkPortStatus != null && networkPortStatus.PortStatusList != null && networkPortStatus.PortStatusList.Count > portIndex)
            {
                var portStatus = networkPortStatus.PortStatusList[portIndex];
                // True only for a port that is linked but not valid.
                return portStatus.PortLink && !portStatus.PortValid;
            }

            // The not-found and out-of-range cases return false without logging, unlike the other
            // two queries.
            return false;
        }
    }
}
