// Stand-in for the outside services FormMain talks to: the monitor service client (MonitorClientManager), the
// Sensors-Data analytics (CloudServerManager, CloudBuryPointManager). None has a fixed address: each posts its message
// as JSON to the URL that a setting in ZalranexConfig\Config.xml names (MonitorServerUrl, ShenceServerUrl), and
// sends nothing when the setting is empty.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Linq;
using Newtonsoft.Json;
using Nova.LCT.GigabitSystem.Log;

namespace Nova.LCT.GigabitSystem.CloudServerManager
{
    /// <summary>把一条消息以 JSON POST 到设置里给出的地址；没有地址就不发</summary>
    public static class StandInPoster
    {
        public static bool Post(string urlSettingKey, string name, object payload)
        {
            string url = SelveTra.Config.Config.GetSetting(urlSettingKey);
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    client.UploadString(url, JsonConvert.SerializeObject(new { name, payload }));
                }
                return true;
            }
            catch (Exception ex)
            {
                SystemLogCtrl.Error(urlSettingKey + ": " + ex.Message);
                return false;
            }
        }
    }

    /// <summary>埋点数据转发：各处调用 TransferData，主窗口订阅 TransferDataEvent 后发出</summary>
    public static class ShenceDataTransfer
    {
        public static event Action<string, Hashtable> TransferDataEvent;

        public static void TransferData(string eventName, Hashtable data)
        {
            TransferDataEvent?.Invoke(eventName, data);
        }
    }
}

namespace CloudBuryPointManager
{
    using Nova.LCT.GigabitSystem.CloudServerManager;

    public class ShenceDataConfig
    {
        private static readonly ShenceDataConfig _instance = new ShenceDataConfig();
        private string _lctVersion = string.Empty;

        public static ShenceDataConfig Instance()
        {
            return _instance;
        }

        public string GetOSVersion()
        {
            return Environment.OSVersion.ToString();
        }

        public string GetMac()
        {
            NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
            return nic == null ? string.Empty : nic.GetPhysicalAddress().ToString();
        }

        public void SetLCTVersion(string version)
        {
            _lctVersion = version;
        }

        public string GetLCTVersion()
        {
            return _lctVersion;
        }
    }

    public static class ShenceCommand
    {
        public static bool SendMessageBySC(string eventName, List<object> items)
        {
            return StandInPoster.Post("ShenceServerUrl", eventName, items);
        }
    }

    public static class ShenceDataHelper
    {
        /// <summary>写程序的 appSettings（exe.config）</summary>
        public static void SetConfigValue(string key, string value)
        {
            System.Configuration.Configuration config = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
            config.AppSettings.Settings.Remove(key);
            config.AppSettings.Settings.Add(key, value);
            config.Save(System.Configuration.ConfigurationSaveMode.Modified);
            System.Configuration.ConfigurationManager.RefreshSection("appSettings");
        }
    }

    public class FixedConfig
    {
        public string MacVar { get; set; }
        public string OsVar { get; set; }
        public string VersionVar { get; set; }
        public string IsDemoVar { get; set; }
        public string OperationVar { get; set; }
        public string ResultVar { get; set; }
    }

    public static class BuryPointLogic
    {
        public static void CloseFixedConfig(FixedConfig config)
        {
            StandInPoster.Post("ShenceServerUrl", "CloseFixedConfig", config);
        }
    }
}

namespace Nova.LCT.GigabitSystem.Common
{
    public class ParameterExtendedConfig
    {
        public int ReceiveCardId { get; set; }
        public int ParameterCount { get; set; }
    }

    public class ParameterMonitoringConfig
    {
        public int Type { get; set; }
        public int GeneralExtendedConfig { get; set; }
        public bool MonitoringEnable { get; set; }
        public int ConfigMode { get; set; }
        public int ReservedConfig { get; set; }
        public List<ParameterExtendedConfig> ExtendedConfig { get; set; }
    }
}

namespace Nova.LCT.GigabitSystem.MonitorClientManager
{
    using Nova.LCT.GigabitSystem.CloudServerManager;
    using Nova.LCT.GigabitSystem.Common;

    public class MonitoringCardConfig
    {
        public bool MonitoringEnable { get; set; }
        public bool SmartModuleEnable { get; set; }
        public List<ParameterMonitoringConfig> ParameterConfigTable { get; set; }
    }

    public class HWConfigInfo
    {
        public string SN { get; set; }
        public MonitoringCardConfig MonitoringCardConfig { get; set; } = new MonitoringCardConfig();
    }

    public class SendHWConfigEventArgs : EventArgs
    {
        public HWConfigInfo ConfigInfo { get; set; } = new HWConfigInfo();
    }

    public class AcquisitionConfigInfo
    {
        public int DataPeriod { get; set; }
        public bool IsAutoRefresh { get; set; }
        public int RetryCount { get; set; }
    }

    public class SendAcquisitionConfigEventArgs : EventArgs
    {
        public AcquisitionConfigInfo ConfigInfo { get; set; } = new AcquisitionConfigInfo();
    }

    /// <summary>监控服务的客户端</summary>
    public class MonitorClient
    {
        private static readonly MonitorClient _instance = new MonitorClient();

        public static MonitorClient Instance()
        {
            return _instance;
        }

        public string ApplicationPath { get; set; }
        public event EventHandler ReRegisterMonitorEvent;
        public event EventHandler GetErrorMonitorDataEvent;
        public event EventHandler<SendHWConfigEventArgs> OnSendHWConfig;
        public event EventHandler<SendAcquisitionConfigEventArgs> OnSendAcquisitionConfig;

        public bool OpenMonitor(bool isShow)
        {
            return StandInPoster.Post("MonitorServerUrl", "OpenMonitor", isShow);
        }

        public bool SendCommand(int command, string target, object data)
        {
            return StandInPoster.Post("MonitorServerUrl", "Command" + command, new { target, data });
        }

        public bool StopMonitorDataSend(string tag)
        {
            return StandInPoster.Post("MonitorServerUrl", "StopMonitorDataSend", tag);
        }

        public bool ResumeMonitorDataSend(string tag)
        {
            return StandInPoster.Post("MonitorServerUrl", "ResumeMonitorDataSend", tag);
        }
    }
}
