/*
 * Plain data holders with no behaviour: black-field parameters with their command list,
 * address/data command pairs, and monitor items, notifications and error records. The list
 * properties start as empty lists, so callers can add to them at once without a null check. Data
 * in SendCmdInfo starts null.
 */
using System;
using System.Collections.Generic;

namespace Nova.GigabitController.Mode
{
    /// <summary>黑场调试参数（可存为 XML 预设）</summary>
    public class BlackFieldInfo
    {
        public ushort OneValue { get; set; }
        public ushort TwoValue { get; set; }
        public bool ThreeValue { get; set; }
        public ushort FourValue { get; set; }
        public ushort FiveValue { get; set; }
        public List<SendCmdInfo> SendCmdList { get; set; } = new List<SendCmdInfo>();
    }

    /// <summary>一条要下发的命令：地址和数据</summary>
    public class SendCmdInfo
    {
        public uint Addrs { get; set; }
        public byte[] Data { get; set; }
    }

    /// <summary>一项监控值</summary>
    public class MonitorItem
    {
        public string Item { get; set; }
        public string Value { get; set; }
    }

    /// <summary>一次要通知的监控错误</summary>
    public class NotifyContent
    {
        public string Item { get; set; }
        public string Value { get; set; }
        public List<MonitorItem> monitorItems { get; set; } = new List<MonitorItem>();
        public DateTime currentSMSTime { get; set; }
        public bool bReceiverOffline { get; set; }
    }

    public class MonitorLogItem
    {
        public bool isSendEMail { get; set; }
    }

    /// <summary>一条监控错误记录</summary>
    public class MonitorError
    {
        /// <summary>
        /// Starts null, so reading isSendEMail through it needs a logItem to be assigned first.
        /// </summary>
        public MonitorLogItem logItem { get; set; }
    }
}
