// Stand-in for the SMS module of the absent rest of the program (Nova.GigabitController.SMS): the user's message
// interval, the production-start log, the state description and the SMS sender. The sender posts the text to the URL
// that the setting SmsServerUrl in ZalranexConfig\Config.xml names, and sends nothing when it is empty.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Nova.GigabitController.Mode;
using Nova.LCT.GigabitSystem.CloudServerManager;

namespace Nova.GigabitController.SMS
{
    public class UserCfgBusiness
    {
        private static readonly UserCfgBusiness _instance = new UserCfgBusiness();

        public static UserCfgBusiness ReadInstance()
        {
            return _instance;
        }

        /// <summary>两条短信之间至少相隔的毫秒数（设置 SmsMsgTimeSpan，缺省 60000）</summary>
        public int MsgTimeSpan
        {
            get
            {
                int value;
                return int.TryParse(SelveTra.Config.Config.GetSetting("SmsMsgTimeSpan"), out value) ? value : 60000;
            }
        }
    }

    public static class ProductionStartTimerLog
    {
        /// <summary>程序目录下有 ProductionStartTime.log 时为真</summary>
        public static bool HasStartProductionTimelog()
        {
            return File.Exists(Path.Combine(Application.StartupPath, "ProductionStartTime.log"));
        }
    }

    public static class ReadInitController
    {
        /// <summary>把监控项写成一段说明，标题是接收卡掉线或监控错误</summary>
        public static string ReceiveStateDescription(List<MonitorItem> items, bool isReceiverOffline, out string title, string logFileName)
        {
            title = isReceiverOffline ? "Receiver offline" : "Monitor error";
            if (items == null || items.Count == 0)
            {
                return isReceiverOffline ? title : string.Empty;
            }
            return title + ": " + string.Join("; ", items.Select(i => i.Item + "=" + i.Value));
        }
    }

    public static class SMSRepository
    {
        public static bool SendSMSContentBySMSOut(string message)
        {
            return StandInPoster.Post("SmsServerUrl", "SMS", message);
        }
    }

    public static class StringExtensions
    {
        public static bool HasValue(this string s)
        {
            return !string.IsNullOrEmpty(s);
        }
    }
}
