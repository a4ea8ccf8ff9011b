/*
 * Decides whether to send SMS notifications about monitoring errors. AbstractNotifySystem compares
 * monitor items and checks elapsed time against the user-configured message interval.
 * SMSNotifySystem stores the incoming content and log folder name, flags whether its item set
 * differs from currentMonitorItems, and sends an SMS built by ReadInitController once the interval
 * since the content's last SMS time has passed and a production-start log exists. Also declares
 * notify result states, event data for receiver changes and email schedule modes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nova.GigabitController.Mode;
using Nova.GigabitController.SMS;
using Nova.Net.Mail.MailSender;
using Nova.Xml;

namespace Nova.GigabitController
{
    public interface INotifyMonitorError
    {
        bool SendErrorNotify(NotifyContent notifyContent, string logFileName);
    }

    public class AbstractNotifySystem
    {
        protected bool IsMonitorItemEqual(MonitorItem item, NotifyContent notifyContent)
        {
            // Both Item and Value must match.
            return item.Item == notifyContent.Item && item.Value == notifyContent.Value;
        }

        /// <summary>
        /// Order is ignored and duplicates are not counted: [A, A, B] and [A, B, B] compare equal
        /// because the counts match and each item has some match. A null list on either side counts
        /// as not equal.
        /// </summary>
        protected bool IsMonitorItemsEqual(List<MonitorItem> items, List<MonitorItem> otherItems)
        {
            if (items == null || otherItems == null)
            {
                return false;
            }
            if (items.Count != otherItems.Count)
            {
                return false;
            }
            for (int i = 0; i < items.Count; i++)
            {
                MonitorItem item = items[i];
                if (!otherItems.Any(c => c.Item == item.Item && c.Value == item.Value))
                {
                    return false;
                }
            }
            return true;
        }

        protected bool IsTimeNotContinuity(int intervalTime, DateTime time)
        {
            // True when more than MsgTimeSpan plus intervalTime milliseconds have passed: with
            // 60000 and 5000, time must be over 65 seconds ago.
            return DateTime.Now - time >
                   TimeSpan.FromMilliseconds(UserCfgBusiness.ReadInstance().MsgTimeSpan + intervalTime);
        }

        /// <summary>
        /// 是否属于发送邮件的监控错误记录
        /// </summary>
        /// <param name="log"></param>
        /// <returns></returns>
        public bool IsSendEMailMonitorLog(MonitorError log)
        {
            // False when there is no logItem, as well as when isSendEMail is not set.
            return log.logItem != null && log.logItem.isSendEMail == true;
        }
    }

    /// <summary>
    /// 短信通知系统
    /// </summary>
    public class SMSNotifySystem : AbstractNotifySystem, INotifyMonitorError
    {
        /// <summary>
        /// Content from the latest SendErrorNotify call, read by SendSMS.
        /// </summary>
        private NotifyContent notifyContent;

        public List<MonitorItem> currentMonitorItems
        {
            set; get;
        }

        public bool IsMonitorItemChanged
        {
            set; get;
        }

        /// <summary>
        /// 错误监控图片截图保存的日志文件夹名称
        /// </summary>
        public string LogFileName { get; set; }

        /// <summary>
        /// Before this runs currentMonitorItems is null, and IsMonitorItemsEqual returns false for
        /// null, so every notification counts as changed.
        /// </summary>
        public void InitNotifySystem()
        {
            currentMonitorItems = new List<MonitorItem>();
            IsMonitorItemChanged = true;
        }

        public bool SendErrorNotify(NotifyContent notifyContent, string logFileName)
        {
            if (notifyContent == null)
                return false;
            this.notifyContent = notifyContent;
            this.LogFileName = logFileName;
            // SendErrorNotify compares against currentMonitorItems but does not update it.
            IsMonitorItemChanged = !IsMonitorItemsEqual(notifyContent.monitorItems, currentMonitorItems);

            SendSMS();

            // Returns true for any non-null content, whether or not an SMS was actually sent.
            return true;
        }

        private void SendSMS()
        {
            // Both conditions must hold: more than MsgTimeSpan ms since
            // notifyContent.currentSMSTime, and a production-start log present; currentSMSTime is
            // not updated here.
            if ((DateTime.Now - notifyContent.currentSMSTime).TotalMilliseconds >
                    UserCfgBusiness.ReadInstance().MsgTimeSpan
                && ProductionStartTimerLog.HasStartProductionTimelog())
            {
                {
                    string sendTitle;
                    var message = ReadInitController.ReceiveStateDescription(
                        notifyContent.monitorItems, notifyContent.bReceiverOffline, out sendTitle, LogFileName);
                    // When the built description has no value, nothing is sent.
                    if (!message.HasValue())
                    {
                        return;
                    }
                    SMSRepository.SendSMSContentBySMSOut(message);
                }
            }
        }
    }

    public enum NotifyState
    {
        Succeed = 0,
        Sended = 1,
        Failed = 2
    }

    public class ReceiverChangedEventArgs : EventArgs
    {
        private string senderPhyAddress = null;
        private NotifyState state = NotifyState.Succeed;
        private List<MonitorItem> monitorItems = null;
        private bool IsReceiverOffline;

        /// <summary>
        /// The sender's physical address can be set only through the constructor.
        /// </summary>
        public string SenderPhyAddress { get => senderPhyAddress; }
        public NotifyState State { get => state; set => state = value; }
        public List<MonitorItem> MonitorItems { get => monitorItems; set => monitorItems = value; }
        public bool IsOffline { get => IsReceiverOffline; set => IsReceiverOffline = value; }

        public ReceiverChangedEventArgs(string phyAddress)
        {
            senderPhyAddress = phyAddress;
        }
    }

    public delegate void ReceiverChangedEventHandler(object sender, ReceiverChangedEventArgs e);

    public enum EMailSendModel
    {
        /// <summary>
        /// 无效模式
        /// </summary>
        None = 0,
        /// <summary>
        /// 每天发送
        /// </summary>
        Everyday =1,
        /// <summary>
        /// 每周发送
        /// </summary>
        Weekly =2,
        /// <summary>
        /// 每月发送
        /// </summary>
        Mouthly =3
    }
}
