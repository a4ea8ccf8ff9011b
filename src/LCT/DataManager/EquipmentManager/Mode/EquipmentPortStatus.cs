using System.Collections.Generic;

namespace LCT.DataManager.EquipmentManager.Mode
{
    /// <summary>
    /// One entry per sending card. The key is the device name together with SenderIndex.
    /// </summary>
    public class EquipmentPortStatus
    {
        /// <summary>
        /// 设备名称
        /// </summary>
        public string SelectedPortName { get; set; }

        /// <summary>
        /// 发送卡编号：0开始
        /// </summary>
        public int SenderIndex { get; set; }

        /// <summary>
        /// 备份类型
        /// </summary>
        public MasterOrSlave StandbyState { get; set; }

        /// <summary>
        /// 网口连接状态、网口可用状态
        /// </summary>
        public List<PortStatus> PortStatusList { get; set; }
    }

    public class PortStatus
    {
        /// <summary>
        /// 发送卡编号：0开始
        /// </summary>
        public int SenderIndex { get; set; }

        /// <summary>
        /// 发送卡网口：0开始
        /// </summary>
        public int PortIndex { get; set; }

        /// <summary>
        /// 网口连接状态
        /// </summary>
        public bool PortLink { get; set; }

        /// <summary>
        /// 网口可用状态
        /// </summary>
        public bool PortValid { get; set; }
    }
    
    /// <summary>
    /// Other is explicitly 3, so its value does not follow on from Slave (1). Any stored or
    /// compared numeric values must respect this.
    /// </summary>
    public enum MasterOrSlave
    {
        /// <summary>
        /// 主
        /// </summary>
        Master,
        /// <summary>
        /// 从
        /// </summary>
        Slave,
        /// <summary>
        /// 未知
        /// </summary>
        Other = 3
    }
}
