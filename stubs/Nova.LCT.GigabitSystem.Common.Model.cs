// Stand-in for the program's own model and helpers in Nova.LCT.GigabitSystem.Common (absent rest of the program)
// that part 003 uses: card and chip types, receiving/sending card properties, program paths and config, language strings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using Nova.LCT.GigabitSystem.ChipDataClass.ChipCommonData;
using Nova.LCT.GigabitSystem.ChipMaker;

namespace Nova.LCT.GigabitSystem.Common
{
    /// <summary>能换语言和字体的功能窗口</summary>
    public interface ILCTFunctionForm
    {
        void UpdateLanguage(string langFile, string protocalFile);
        bool UpdateFont(Font font);
    }

    /// <summary>卡型（名字与 config\HardwareInfo.xml 中的 Name 对应）；0xffff 为无法识别的型号</summary>
    public enum NSCardType
    {
        Unknown = 0,
        Gigabit,
        CarrierBoard,
        Vconvertercard,
        TVCard,
        FunctionCard,
        MCTRL_R5,
        MCTR_5,
        MRV208,
        MCTRL300,
        MCTRL660_PR02,
        CR660_PR0101,
        KT8,
        KU4_WB,
        KU4_WD,
        KX1S_WD,
        KU4_B,
        KU4_C,
        KU8P_WD,
        KU10,
        TD15,
        Invalid = 0xffff
    }

    /// <summary>监控卡型（即 NSCardType 的取值）</summary>
    public static class MonitorCardTypes
    {
        public const NSCardType MCTRL660_PR02 = NSCardType.MCTRL660_PR02;
        public const NSCardType CR660_PR0101 = NSCardType.CR660_PR0101;
    }

    /// <summary>硬件系统类型（即 NSCardType 的取值）</summary>
    public static class HWType
    {
        public const NSCardType NovaLsvLedCtrSystem = NSCardType.Gigabit;
    }

    public enum DecodeType { BytesType_2, DecodeType9 }
    public enum DataDirectionType { LEFT_TO_RIGHT, L2R_T2B = LEFT_TO_RIGHT }
    public enum OEPolarityType { LowEmit }
    public enum ModuleCascadeDiretion { Left_To_Right }
    public enum GrayModeType { GrayMode_3840 }
    public enum GrayRealizeType { GrayRealize_Software_Only }
    public enum GhostRemoveModeType { FirstLine }
    public enum CoefficientSourceType { OffLine }
    public enum ShowTypeWhenPortDisconnected { SystemNormalMessage }
    public enum SmartSetMode { Normal }
    public enum LowGrayQueryMode { No }

    public enum UserLoginType
    {
        UserLogin_Default = 0,
        Advanced = 1,
        UserTypeAdmin = Advanced,
        Debuger = 2,
        Development = 3,
        UserTypeDeveloper = Development,
        UserTypeDemoAdmin = 4,
        UserLogin_Cloud = 5,
        OnLine = 6,
        LightOnly = 7
    }

    public class UserLoginInfo
    {
        public UserLoginType UserLoginType { get; set; } = UserLoginType.UserLogin_Default;
    }

    public static partial class MaxValue
    {
        public const int MAX_SCANNER_DATAGROUP = 32;
    }

    public static class CommDataUti
    {
        public const ushort INVALID_WORD = 0xffff;
    }

    public static class ConstFilePath
    {
        public static readonly string EDID_FILE_PATH = ConstValue.CONFIG_FOLDER + "EDID\\";
    }

    /// <summary>程序的路径与全局值</summary>
    public static partial class ConstValue
    {
        public static readonly string CONFIG_FOLDER = Application.StartupPath + "\\config\\";
        public static readonly string APPLICATION_CONFIG_FILE = CONFIG_FOLDER + "NovaLCTConfig.xml";
        public static readonly string SCANNER_PAGE_CONFIG_FILE = CONFIG_FOLDER + "ScanBoardProperty.rcfgx";
        public static readonly string NEW_OE_DISCRIPTION_FILENAME = CONFIG_FOLDER + "OEDiscription.xml";
        public static readonly string COMMONDATA_PATH = CONFIG_FOLDER + "CommonData\\";
        public static readonly string CHIP_RAMTABLE_FILENAME = CONFIG_FOLDER + "ChipRamTable.xml";
        public static readonly string EMAIL_NOTIFY_CONFIG_FILE = CONFIG_FOLDER + "EMailNotify.xml";
        public static readonly string External_Program_CONFIG_FILE = CONFIG_FOLDER + "ExternalProgram.xml";
        public static readonly string User_Defined = Application.StartupPath + "\\User_Defined\\";
        public static string _productName = "NovaLCT";
        public static string _productVersion = "";
        public static string LangType = "zh-CN";
        public static int CorrectionCoefsBitLength = 8;
    }

    public static class ExceptionHelper
    {
    }

    /// <summary>语言串、卡型换算等小工具</summary>
    public static partial class CustomTransform
    {
        /// <summary>等待 ms 毫秒，每 step 毫秒处理一次消息</summary>
        public static void Delay(int ms, int step)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end)
            {
                System.Threading.Thread.Sleep(Math.Max(1, step));
            }
        }

        public static bool GetLanguageString(string key, Hashtable table, out string value)
        {
            value = string.Empty;
            if (table == null || key == null || !table.ContainsKey(key))
            {
                return false;
            }
            value = Convert.ToString(table[key]);
            return true;
        }

        public static string GetLanguageStringDefault(string key, Hashtable table, string defaultValue)
        {
            string value;
            return GetLanguageString(key, table, out value) ? value : defaultValue;
        }

        public static NSCardType ModelIdToNSCarType(int modelId)
        {
            return HardwareInfo.HardwareInfoList.GetCardType(modelId);
        }

        public static bool IsSystemController(int modelId)
        {
            return HardwareInfo.HardwareInfoList.IsSystemController(modelId);
        }

        public static bool IsSystemController(NSCardType cardType)
        {
            return HardwareInfo.HardwareInfoList.IsSystemController(cardType);
        }

        /// <summary>读接收卡配置文件（XML）；失败返回 false</summary>
        public static bool LoadScanProFileBySuffix(string path, object unused, ref ScanBoardProperty prop, bool isCheck)
        {
            try
            {
                if (!File.Exists(path))
                {
                    return false;
                }
                using (FileStream fs = File.OpenRead(path))
                {
                    prop = (ScanBoardProperty)new XmlSerializer(typeof(ScanBoardProperty)).Deserialize(fs);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public class ChipInfo
    {
    }

    public partial class StandardLedModuleProperty
    {
        public DataDirectionType DataDirectType { get; set; }
        public int ModulePixelCols { get; set; }
        public int ModulePixelRows { get; set; }
        public ChipType DriverChipType { get; set; } = ChipType.Unknown;
        public ScanType ScanType { get; set; }
        public OEPolarityType OEPolarity { get; set; }
        public DecodeType DecType { get; set; }
        public int DataGroup { get; set; }
        public byte[] DataGroupSequence { get; set; } = new byte[MaxValue.MAX_SCANNER_DATAGROUP];
        public int TotalPointInTable { get; set; }
        public byte[] RowsCtrlByDataGroup { get; set; } = new byte[MaxValue.MAX_SCANNER_DATAGROUP];
        public byte[] PointTableData { get; set; } = new byte[256];
        public byte[] ScanABCDCode { get; set; } = new byte[32];
        public byte[] RGBCode { get; set; } = new byte[4];
    }

    /// <summary>接收卡参数</summary>
    public partial class ScanBoardProperty
    {
        public byte GammaValue { get; set; }
        public int Brightness { get; set; }
        public int RedBright { get; set; }
        public int GreenBright { get; set; }
        public int BlueBright { get; set; }
        public int VRedBright { get; set; }
        public StandardLedModuleProperty StandardLedModuleProp { get; set; } = new StandardLedModuleProperty();
        [XmlIgnore]
        public ChipBaseExtendPropey ChipPropey { get; set; } = new ChipBaseExtendPropey();
        public int ModuleCols { get; set; }
        public int ModuleRows { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int PhysicalDataGroupNum { get; set; }
        public ModuleCascadeDiretion ModCascadeType { get; set; }
        public int PointNumberPerDriver { get; set; }
        public bool IsIrRegular { get; set; }
        public int LogicalDataGroupNum { get; set; }
        public int DriverFucntion { get; set; }
        public byte GrayDepth { get; set; }
        public GrayModeType GrayMode { get; set; }
        public GrayRealizeType GrayRealize { get; set; }
        public int RefNumPerVs { get; set; }
        public bool IsLightFrom1stGray { get; set; }
        public GhostRemoveModeType GhostRemoveType { get; set; }
        public int BlankUnitNumPerScan { get; set; }
        public int RowChangePoint { get; set; }
        public bool ABCDRollOver { get; set; }
        public int GclkNumPerScan { get; set; }
        public int LightTimeRatio { get; set; }
        public int ShiftUnitNum { get; set; }
        public int TotalUnitNum { get; set; }
        public int LightTime { get; set; }
        public int DclkUnitCycle { get; set; }
        public int DclkPhase { get; set; }
        public int DclkHigh { get; set; }
        public int CtrlEndPoint { get; set; }
        public int DclkHighRatio { get; set; }
        public int GCLKRate { get; set; }
        public int GCLKPhase { get; set; }
        public int GCLKDuty { get; set; }
        public int SubFields { get; set; }
        public int[] SubFieldPart { get; set; } = new int[8];
        public int TotalGclkUnitNumPerScan { get; set; }
        public bool IsEnableCalibration { get; set; }
        public CoefficientSourceType CoefSourceType { get; set; }
        public ShowTypeWhenPortDisconnected OfflineFrame { get; set; }
        public ushort[] ColorMatrix { get; set; } = new ushort[16];
        public SmartSetMode SmartSetMode { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int LowGrayCompensation { get; set; }
        public LowGrayQueryMode LowGrayQuery { get; set; }
        public int AddrExtend { get; set; }
        public bool TwentyDataGroupEnable { get; set; }
        public bool GroupSwapEnable { get; set; }
        public byte[] GroupSwapInfo { get; set; } = new byte[MaxValue.MAX_SCANNER_DATAGROUP * 2];
        public bool IsChromaCorrentionLowGray { get; set; }
        public int CorrectionMode { get; set; }
        public bool IsEnableBrightDarkLine { get; set; }
        public bool IsEnableTotalGrayScale { get; set; }
        public bool IsEnableBlueAndWhite { get; set; }
        public bool AutoCorrectLightUpload { get; set; }
        public string ProgramVersion { get; set; } = string.Empty;

        /// <summary>深拷贝（经 XML 序列化）</summary>
        public object Clone()
        {
            XmlSerializer xs = new XmlSerializer(typeof(ScanBoardProperty));
            using (MemoryStream ms = new MemoryStream())
            {
                xs.Serialize(ms, this);
                ms.Position = 0;
                ScanBoardProperty copy = (ScanBoardProperty)xs.Deserialize(ms);
                copy.CopyXmlIgnored(this);
                return copy;
            }
        }

        /// <summary>把全部参数拷到 target</summary>
        public void CopyTo(ScanBoardProperty target)
        {
            ScanBoardProperty copy = (ScanBoardProperty)Clone();
            foreach (System.Reflection.PropertyInfo p in typeof(ScanBoardProperty).GetProperties())
            {
                if (p.CanWrite) p.SetValue(target, p.GetValue(copy));
            }
        }

        public static ChipBaseExtendPropey GetChipPropeyByChipType(ChipType chipType)
        {
            return ChipDataMaker.GetChipPropey(chipType);
        }
    }

    /// <summary>发送卡属性</summary>
    public class SenderProperty
    {
        public int CompanyID { get; set; }
        public int ModalID { get; set; }
        public byte AudioControl { get; set; }
        public byte DviSelect { get; set; }
        public byte HDEnable { get; set; }
        public float FieldRate { get; set; } = 60f;
    }

    /// <summary>当前图形界面的 DVI 信息</summary>
    public class GraphicsDVIPortInfo
    {
        public ushort DviPortCols { get; set; }
        public ushort DviPortRows { get; set; }
        public ushort GraphicsWidth { get; set; }
        public ushort GraphicsHeight { get; set; }
    }

    /// <summary>发送卡备份（主、备网口）</summary>
    public class SenderRedundancyInfo
    {
        public int MasterSenderIndex { get; set; }
        public int MasterPortIndex { get; set; }
        public byte SlaveSenderIndex { get; set; }
        public byte SlavePortIndex { get; set; }

        public SenderRedundancyInfo Clone()
        {
            return (SenderRedundancyInfo)MemberwiseClone();
        }
    }

    [Serializable]
    public class SenderModulationInfo
    {
    }

    public class OEDiscriptionItem
    {
    }
}
