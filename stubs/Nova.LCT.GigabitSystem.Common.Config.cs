// Stand-in for the program's own config-file helpers of the absent rest of the program (Nova.LCT.GigabitSystem.Common
// and .SystemConfig): the program config, the card-model table config\HardwareInfo.xml, the chip library version file,
// the advanced-user password file, and the small readers FormMain's start-up calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Linq;
using System.Xml.Serialization;
using Nova.Xml.Serialization;

namespace Nova.LCT.GigabitSystem.Common.HardwareInfo
{
    /// <summary>一种卡型：型号 ID、卡型名、是否控制系统、是否异步、输出口数</summary>
    public class HardwareInfo
    {
        public int ModelId { get; set; }
        public NSCardType CardType { get; set; }
        public bool IsSystemController { get; set; }
        public bool IsAsynchronous { get; set; }
        public int PortNumber { get; set; }
    }

    /// <summary>
    /// config\HardwareInfo.xml：&lt;HardwareInfoList&gt;&lt;Card ModelId="…" Name="NSCardType 名" IsSystemController="true" IsAsynchronous="false" PortNumber="4"/&gt;…
    /// PortNumber（属性名为此处所选, chosen）：发送卡输出口数，缺省 4
    /// </summary>
    public static class HardwareInfoList
    {
        private static List<HardwareInfo> _list = new List<HardwareInfo>();

        public static bool ReadFromFile(string path)
        {
            try
            {
                if (!File.Exists(path))
                {
                    return false;
                }
                List<HardwareInfo> list = new List<HardwareInfo>();
                foreach (XElement e in XDocument.Load(path).Root.Elements("Card"))
                {
                    NSCardType type;
                    if (!Enum.TryParse((string)e.Attribute("Name"), out type))
                    {
                        type = NSCardType.Invalid;
                    }
                    list.Add(new HardwareInfo
                    {
                        ModelId = Convert.ToInt32((string)e.Attribute("ModelId"), ((string)e.Attribute("ModelId")).StartsWith("0x") ? 16 : 10),
                        CardType = type,
                        IsSystemController = (bool?)e.Attribute("IsSystemController") ?? false,
                        IsAsynchronous = (bool?)e.Attribute("IsAsynchronous") ?? false,
                        PortNumber = (int?)e.Attribute("PortNumber") ?? 4
                    });
                }
                _list = list;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static HardwareInfo Find(int modelId)
        {
            return _list.FirstOrDefault(h => h.ModelId == modelId);
        }

        public static NSCardType GetCardType(int modelId)
        {
            HardwareInfo info = Find(modelId);
            return info == null ? NSCardType.Invalid : info.CardType;
        }

        public static bool IsSystemController(int modelId)
        {
            HardwareInfo info = Find(modelId);
            return info != null && info.IsSystemController;
        }

        public static bool IsSystemController(NSCardType cardType)
        {
            return _list.Any(h => h.CardType == cardType && h.IsSystemController);
        }

        public static bool IsAsynchronous(int modelId)
        {
            HardwareInfo info = Find(modelId);
            return info != null && info.IsAsynchronous;
        }

        public static int GetPortNumber(int modelId)
        {
            HardwareInfo info = Find(modelId);
            return info == null ? 4 : info.PortNumber;
        }
    }
}

namespace Nova.LCT.GigabitSystem.Common
{
    public class DviResolutionInfo
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public class PicturePrestoreConfig
    {
    }

    /// <summary>程序配置（ConstValue.APPLICATION_CONFIG_FILE，XML）</summary>
    public class ProgramConfig
    {
        public string LastLangExtern { get; set; } = string.Empty;
        public List<DviResolutionInfo> DviResolutionInfoList { get; set; } = new List<DviResolutionInfo>();
        [XmlIgnore]
        public SerializableDictionary<string, PicturePrestoreConfig> PicturePrestoreConfigDict { get; set; }

        public void SetDefaultResolution()
        {
            DviResolutionInfoList = new List<DviResolutionInfo>
            {
                new DviResolutionInfo { Width = 1024, Height = 768 },
                new DviResolutionInfo { Width = 1280, Height = 1024 },
                new DviResolutionInfo { Width = 1920, Height = 1080 }
            };
        }

        public static bool LoadConfigFile(string path, out ProgramConfig config)
        {
            config = null;
            try
            {
                using (FileStream fs = File.OpenRead(path))
                {
                    config = (ProgramConfig)new XmlSerializer(typeof(ProgramConfig)).Deserialize(fs);
                }
                return config != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool SaveConfigFile(string path, ProgramConfig config)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (FileStream fs = File.Create(path))
                {
                    new XmlSerializer(typeof(ProgramConfig)).Serialize(fs, config);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>芯片固有属性</summary>
    public class ChipInherentProperty
    {
        public Dictionary<ChipType, ChipInfo> ChipInherentPropertyDict { get; } = new Dictionary<ChipType, ChipInfo>();

        public static bool IsSupport(ChipType chipType)
        {
            return chipType != ChipType.Unknown;
        }
    }

    /// <summary>芯片库版本（config\ChipVersionConfig.xml：&lt;ChipVersionConfig&gt;&lt;Chip Name="…" Version="…"/&gt;…）</summary>
    public static class ChipVersionManagement
    {
        public static Dictionary<string, string> ChipLibVersionDict { get; private set; } = new Dictionary<string, string>();

        public static bool ReadChipLibVersionInfo(string path)
        {
            try
            {
                if (!File.Exists(path))
                {
                    return false;
                }
                ChipLibVersionDict = XDocument.Load(path).Root.Elements("Chip")
                    .ToDictionary(e => (string)e.Attribute("Name"), e => (string)e.Attribute("Version"));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public static class OEDiscriptionFileCreator
    {
        public static bool LoadFromOEDiscriptionFile(string path, out List<OEDiscriptionItem> items)
        {
            items = null;
            try
            {
                if (!File.Exists(path))
                {
                    return false;
                }
                using (FileStream fs = File.OpenRead(path))
                {
                    items = (List<OEDiscriptionItem>)new XmlSerializer(typeof(List<OEDiscriptionItem>)).Deserialize(fs);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public enum PasswordLogType
    {
        超级密码
    }

    /// <summary>密码文件：XML &lt;PassWord&gt;&lt;类型名&gt;密码&lt;/类型名&gt;&lt;/PassWord&gt;，或只含密码一行的文本文件</summary>
    public static class PasswordLogFile
    {
        public static bool CreateDefaultPasswordFile(string path, string type, string password)
        {
            try
            {
                if (File.Exists(path))
                {
                    return true;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                new XDocument(new XElement("PassWord", new XElement(type, password))).Save(path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool ReadPasswordFromXMLFile(string path, string type, out string password)
        {
            password = null;
            try
            {
                XElement e = XDocument.Load(path).Root.Element(type);
                password = e == null ? null : e.Value;
                return password != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool ReadPasswordFromTxTFile(string path, out string password)
        {
            password = null;
            try
            {
                password = File.ReadAllLines(path).FirstOrDefault();
                return !string.IsNullOrEmpty(password);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public delegate void ExceptionEventHandler(object sender, Exception ex, string exText);

    /// <summary>未处理异常的转发</summary>
    public static class ExceptionHandle
    {
        public static event ExceptionEventHandler UIExceptionEvent;
        public static event ExceptionEventHandler NonUIExceptionEvent;
        private static bool _isInitialized;

        public static void InitializeNonUIUnhandledExceptionHandler()
        {
            if (_isInitialized)
            {
                return;
            }
            _isInitialized = true;
            System.Windows.Forms.Application.ThreadException += (s, e) =>
                UIExceptionEvent?.Invoke(s, e.Exception, e.Exception.ToString());
            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
                NonUIExceptionEvent?.Invoke(s, e.ExceptionObject as Exception, Convert.ToString(e.ExceptionObject));
        }
    }
}

namespace Nova.LCT.GigabitSystem.SystemConfig
{
    public static class SerializeHelper
    {
        public static T DeepClone<T>(T obj)
        {
            if (obj == null)
            {
                return default(T);
            }
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(ms, obj);
                ms.Position = 0;
                return (T)bf.Deserialize(ms);
            }
        }
    }
}

namespace Nova.Xml.Serialization
{
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
