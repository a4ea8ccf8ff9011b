// Stand-in for the chip-specific data, calculators and helpers of the absent rest of the program that the
// scan-board format painter (part 019) decodes into: the receiving-card property members it fills, the IR-cabinet,
// flash-topology, correction and cabinet types, the LS99xx calculators, the chip extension properties of ICND2200,
// MBI5359, GW6808, ICN2038S, LS9918 and LS9960, the cabinet-tool chip RAM set, and CRC / scan-code helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Nova.LCT.GigabitSystem.ChipDataClass.ChipCommonData;
using Nova.LCT.GigabitSystem.Common.ChipCommon.Reflection;
using Nova.LCT.GigabitSystem.ChipMaker;

namespace Nova.LCT.GigabitSystem.Common
{
    /// <summary>
    /// 接收卡参数表（0x02000000，512 字节）中本程序解析的字段：[0] 灰度表值，[4..5] 驱动芯片码，[6] 扫描行数，
    /// [7] 译码类型，[8] 芯片个数，[9] 灰度位数，[10] 子场数，[11] 位 0 为 64 组数据，[12] 通用异形箱体模式，
    /// [14..15] 通道使能（20480 × 使能 + 通道数），[23..26] 箱体宽、高（各 16 位，015 参数调整写入），[29..30] 点表点数，[33] 位 0 为异形箱体，[64..95] 扫描 ABCD 码。
    /// </summary>
    public partial class ScanBoardProperty
    {
        public bool FromArray(byte[] data)
        {
            if (data == null || data.Length < MaxValueInfo.MAX_PARAMETER_TABLE_LEN)
            {
                return false;
            }
            GammaValue = data[0];
            Width = data[0x17] | data[0x18] << 8;
            Height = data[0x19] | data[0x1A] << 8;
            StandardLedModuleProp.DriverChipType = ChipTypeHelper.Parse((data[4] | data[5] << 8).ToString());
            StandardLedModuleProp.ScanType = data[6];
            StandardLedModuleProp.DecType = (DecodeType)data[7];
            ICNumber = data[8];
            GrayDepth = data[9];
            SubFields = data[10];
            Is64DataGroup = (data[11] & 0x01) == 0x01;
            CommonIrCabinetMode = (CommonIrCabinetType)data[12];
            StandardLedModuleProp.ChannelEnableData = new byte[] { data[14], data[15] };
            StandardLedModuleProp.TotalPointInTable = data[29] | data[30] << 8;
            IsIrRegular = (data[33] & 0x01) == 0x01;
            Array.Copy(data, 64, StandardLedModuleProp.ScanABCDCode, 0, StandardLedModuleProp.ScanABCDCode.Length);
            ChipPropey = ChipDataMaker.GetChipPropey(StandardLedModuleProp.DriverChipType);
            return true;
        }

        /// <summary>驱动芯片为本程序认识的芯片</summary>
        public bool IsSupportIC
        {
            get { return StandardLedModuleProp.DriverChipType != null && StandardLedModuleProp.DriverChipType != ChipType.Unknown; }
        }

        [XmlIgnore]
        public DecodeChipParamExtendProperty DecodeChipParamExtendProp { get; set; }
        public byte LowGrayXbitClose { get; set; }
        public byte LowGrayXbitOpen { get; set; }
        public byte LowPayXbitClose { get; set; }
        public byte LowPayXbitOpen { get; set; }
        public int ICNumber { get; set; }
        public CommonIrCabinetType CommonIrCabinetMode { get; set; }
        [XmlIgnore]
        public IrRegularCabinetProperty IrCabinetProp { get; set; }
        public bool ScanSequenceAdjustEn { get; set; }
        [XmlIgnore]
        public FlashTopology FlashPTopology { get; set; } = new FlashTopology();
        public byte BlankOptimizationLevel { get; set; }
        public byte[] RedGammaTable { get; set; } = new byte[512];
        public byte[] GreenGammaTable { get; set; } = new byte[512];
        public byte[] BlueGammaTable { get; set; } = new byte[512];
        public byte[] OEData { get; set; }
        public byte WhiteBright { get; set; }
        public int WhiteBrightEx { get; set; }
        [XmlIgnore]
        public ScanCorrectParams ScanCorrectParams { get; set; } = new ScanCorrectParams();
        public bool IsStartDoubleLock { get; set; }
        public int CurrentPosition { get; set; }
        public int CurrentPhase { get; set; }
        public byte[] MonitorGroupSwapInfo { get; set; }
        public bool MonitorGroupSwapEnable { get; set; }
        public CabinetInfomation CabinetInfo { get; set; } = new CabinetInfomation();
        [XmlIgnore]
        public LS9960Data LS9960Data { get; set; } = new LS9960Data();
        [XmlIgnore]
        public LS9918Data LS9918Data { get; set; } = new LS9918Data();
        [XmlIgnore]
        public object ChipAutoAdjustRefreshRateParam { get; set; }
        public byte[] AutobyteFrequency21 { get; set; }
        public byte[] Frequency21Param { get; set; }
        public bool Is64DataGroup { get; set; }
        public byte[] NewGammaTable { get; set; }
    }

    public partial class StandardLedModuleProperty
    {
        public byte MainVersion { get; set; }
        public byte BVersion { get; set; }
        public byte CVersion { get; set; }
        public byte[] NewScanABCDCode { get; set; } = new byte[MaxValue.MAX_SCAN_NEW];
        public byte[] ChannelEnableData { get; set; } = new byte[2];
        public byte[] ChannelData { get; set; }
    }

    /// <summary>译码芯片的扩展参数</summary>
    public class DecodeChipParamExtendProperty
    {
        public virtual bool IsNewDecodeType
        {
            get { return false; }
        }

        public virtual bool FromArray(byte[] data, ref ScanBoardProperty scanProperty)
        {
            return data != null;
        }
    }

    public enum CommonIrCabinetType { None = 0, RGMII = 1, BT1120 = 2 }
    public enum VideoSourceMode { RgbData = 0, BT656 = 1 }
    public enum GammaState { Gamma_Disable = 0 }
    public enum LightColorMode { Zero_Light = 0 }
    public enum ColorType { DoubleColor_Color = 1 }

    /// <summary>箱体信息（单片机）</summary>
    public class CabinetInfomation
    {
        public float Weight { get; set; }
        public float Power { get; set; }
        public float Voltage { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public int PixelWidth { get; set; }
        public int PixelHeight { get; set; }
    }

    /// <summary>异形箱体中一个模组的属性</summary>
    public class IrRegularModuleProperty
    {
        public byte[] NewScanABCDCode = new byte[MaxValue.MAX_SCAN_NEW];
        public ChipType DriverChipType = ChipType.Unknown;
        public byte[] PointTableData = new byte[0];
    }

    public class IrRegularModuleInCabinet
    {
        public IrRegularModuleProperty ModuleProperty { get; set; }
    }

    /// <summary>异形箱体</summary>
    public class IrRegularCabinetProperty
    {
        public List<IrRegularModuleInCabinet> ModuleListInCabinet { get; set; }
    }

    /// <summary>校正相关参数（来自参数表与 0x02000400 块）</summary>
    public class ScanCorrectParams
    {
        public byte[] GammaInfo { get; private set; }
        public byte[] CommCoefInfo { get; private set; }
        public byte[] MulitCoefInfo { get; private set; }
        public byte[] TranRangeInfo { get; private set; }
        public byte[] DynamicRangeValue { get; private set; }
        public byte DynamicCrrectionGray { get; private set; }
        public byte CorrectionThresholdState { get; set; }
        public byte DynamicTranRangeValue { get; set; }

        public void SetGammaInfo(byte[] data) { GammaInfo = (byte[])data.Clone(); }
        public void SetCommCoefInfo(byte[] data) { CommCoefInfo = (byte[])data.Clone(); }
        public void SetMulitCoefInfo(byte[] data) { MulitCoefInfo = (byte[])data.Clone(); }
        public void SetTranRangeInfo(byte[] data) { TranRangeInfo = (byte[])data.Clone(); }
        public void SetDynamicRangeValue(byte[] data) { DynamicRangeValue = (byte[])data.Clone(); }

        /// <summary>动态校正灰度：0x02000400 块的第 77 字节</summary>
        public void SetDynamicCrrectionGray(byte[] block) { DynamicCrrectionGray = block[77]; }
    }

    /// <summary>灯板 Flash 拓扑</summary>
    public class FlashTopology
    {
        public float FlashWriteSpeed { get; set; }
        public byte[] TopologyData { get; set; }
        public byte[] TopologyData1 { get; set; }

        public static FlashTopology LightPlankFlashTopologyByteChangeValue(byte[] data)
        {
            return new FlashTopology { TopologyData = (byte[])data.Clone() };
        }

        public static void FlashTopologyValuePrase1(byte[] data, FlashTopology topology)
        {
            topology.TopologyData1 = (byte[])data.Clone();
        }
    }

    /// <summary>LS9918 的 PM 参数</summary>
    public partial class LS9918Data
    {
        public byte[] PmData { get; set; }

        public object Clone()
        {
            return new LS9918Data { PmData = PmData == null ? null : (byte[])PmData.Clone() };
        }

        public bool CopyTo(LS9918Data dest)
        {
            if (dest == null) return false;
            dest.PmData = PmData == null ? null : (byte[])PmData.Clone();
            return true;
        }
    }

    /// <summary>LS9960 的 PM 参数</summary>
    public partial class LS9960Data
    {
        public byte[] PmData { get; set; }

        public object Clone()
        {
            return new LS9960Data { PmData = PmData == null ? null : (byte[])PmData.Clone() };
        }

        public bool CopyTo(LS9960Data dest)
        {
            if (dest == null) return false;
            dest.PmData = PmData == null ? null : (byte[])PmData.Clone();
            return true;
        }
    }

    /// <summary>扫描相关的计算</summary>
    public static class CommonCaculator
    {
        /// <summary>各扫描行首点位置为 0..scanType-1 的一个排列时有效</summary>
        public static bool FirstPointPosInScanIsValid(byte[] firstPointPos, int scanType)
        {
            if (firstPointPos == null || scanType <= 0 || scanType > firstPointPos.Length)
            {
                return false;
            }
            var seen = new bool[scanType];
            for (int i = 0; i < scanType; i++)
            {
                if (firstPointPos[i] >= scanType || seen[firstPointPos[i]])
                {
                    return false;
                }
                seen[firstPointPos[i]] = true;
            }
            return true;
        }

        /// <summary>由各扫描行首点位置得到新扫描码</summary>
        public static byte[] GetNewScanABCDCodeFromPointList(StandardLedModuleProperty module, byte[] firstPointPos)
        {
            var code = new byte[MaxValue.MAX_SCAN_NEW];
            Array.Copy(firstPointPos, code, Math.Min((int)module.ScanType, Math.Min(firstPointPos.Length, code.Length)));
            return code;
        }
    }

    public static partial class CustomTransform
    {
        /// <summary>
        /// 由 0x03004000 块载入异形箱体：[0] 模组数（0 为无），模组 i 在 16 + i × 48：[0..1] 芯片码，[2..33] 新扫描码。
        /// </summary>
        public static bool LoadIrCabinetPropFromData(byte[] data, out IrRegularCabinetProperty prop)
        {
            prop = null;
            if (data == null || data.Length < 16 || data[0] == 0 || 16 + data[0] * 48 > data.Length)
            {
                return false;
            }
            prop = new IrRegularCabinetProperty { ModuleListInCabinet = new List<IrRegularModuleInCabinet>() };
            for (int i = 0; i < data[0]; i++)
            {
                int at = 16 + i * 48;
                var module = new IrRegularModuleProperty { DriverChipType = ChipTypeHelper.Parse((data[at] | data[at + 1] << 8).ToString()) };
                Array.Copy(data, at + 2, module.NewScanABCDCode, 0, 32);
                prop.ModuleListInCabinet.Add(new IrRegularModuleInCabinet { ModuleProperty = module });
            }
            return true;
        }

        /// <summary>CRC-16（多项式 0x1021，初值 seed）of data[offset .. offset+length)</summary>
        public static ushort CaculateCRC(byte[] data, int offset, int length, ushort seed)
        {
            ushort crc = seed;
            for (int i = offset; i < offset + length; i++)
            {
                crc ^= (ushort)(data[i] << 8);
                for (int b = 0; b < 8; b++)
                {
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
                }
            }
            return crc;
        }
    }
}

namespace Nova.LCT.GigabitSystem.LS9918Caculater
{
    using Nova.LCT.GigabitSystem.Common;

    /// <summary>LS9918 的特殊参数计算</summary>
    public class LS9918SpecialParamterCaculate
    {
        public LS9918Data ls9918Data;

        /// <summary>由 PM 数据读出参数；无数据为 false</summary>
        public bool ReadParamaters(bool isDefault)
        {
            return ls9918Data != null && ls9918Data.PmData != null;
        }
    }
}

namespace Nova.LCT.GigabitSystem.LS9960Caculater
{
    using Nova.LCT.GigabitSystem.Common;

    /// <summary>LS9960 的特殊参数计算</summary>
    public class LS9960SpecialParamterCaculate
    {
        public LS9960Data LS9960Data;

        /// <summary>由 PM 数据读出参数；无数据为 false</summary>
        public bool ReadParamaters(bool isDefault)
        {
            return LS9960Data != null && LS9960Data.PmData != null;
        }
    }
}

namespace Nova.LCT.GigabitSystem.ChipDataClass.ChipCommonData
{
    using Nova.LCT.GigabitSystem.Common;

    [NeedReflect]
    public class Chip2200ExtendProperty : ChipBaseExtendPropey
    {
        public Chip2200ExtendProperty() { ChipType = ChipType.Chip_ICND2200; }
        public byte[] RegisterList { get; set; } = new byte[130];

        public override bool CopyTo(object obj)
        {
            var dest = obj as Chip2200ExtendProperty;
            if (dest == null || !base.CopyTo(obj)) return false;
            dest.RegisterList = (byte[])RegisterList.Clone();
            return true;
        }
    }

    [NeedReflect]
    public class Chip5359RGBExtendProperty : ChipBaseExtendPropey
    {
        public Chip5359RGBExtendProperty() { ChipType = ChipType.Chip_MBI5359; }
        public byte[] RegisterData { get; set; } = new byte[54];

        public override bool CopyTo(object obj)
        {
            var dest = obj as Chip5359RGBExtendProperty;
            if (dest == null || !base.CopyTo(obj)) return false;
            dest.RegisterData = (byte[])RegisterData.Clone();
            return true;
        }
    }

    /// <summary>MBI5359 的 54 字节寄存器配置</summary>
    public class ChipMBI5359RegistorConfig
    {
        public ChipMBI5359RegistorConfig(Chip5359RGBExtendProperty extendProperty, ScanBoardProperty scanBdProperty)
        {
            ExtendProperty = extendProperty;
            ScanBdPrpperty = scanBdProperty;
        }

        public Chip5359RGBExtendProperty ExtendProperty { get; private set; }
        public ScanBoardProperty ScanBdPrpperty { get; private set; }

        public bool FromBytes(byte[] data)
        {
            if (ExtendProperty == null || data == null || data.Length < 54) return false;
            Array.Copy(data, ExtendProperty.RegisterData, 54);
            return true;
        }
    }

    [NeedReflect]
    public class ChipGW6808ExtendProperty : ChipBaseExtendPropey
    {
        public ChipGW6808ExtendProperty() { ChipType = ChipType.Chip_GW6808; }
        public byte ConfigValue1 { get; set; }
        public byte ConfigValue2 { get; set; }
        public byte ConfigValue3 { get; set; }
        public byte ConfigValue4 { get; set; }
        public byte ConfigValue5 { get; set; }
        public byte ConfigValue6 { get; set; }
        public byte ConfigValue7 { get; set; }
        public byte ConfigValue8 { get; set; }
        public byte ConfigValue9 { get; set; }
        public byte ConfigValue10 { get; set; }
        public byte ConfigValue11 { get; set; }
        public byte ConfigValue12 { get; set; }
        public byte ConfigValue13 { get; set; }
        public byte ConfigValue14 { get; set; }
        public byte ConfigValue15 { get; set; }
        public byte ConfigValue16 { get; set; }
        public byte ConfigValue17 { get; set; }
        public byte ConfigValue18 { get; set; }
        public byte ConfigValue19 { get; set; }
        public byte ConfigValue20 { get; set; }
        public byte ConfigValue21 { get; set; }
        public byte ConfigValue22 { get; set; }
        public byte ConfigValue23 { get; set; }
        public byte ConfigValue24 { get; set; }
        public byte ConfigValue25 { get; set; }
        public byte ConfigValue26 { get; set; }
        public byte ConfigValue27 { get; set; }
        public byte ConfigValue28 { get; set; }
        public byte ConfigValue29 { get; set; }
        public byte ConfigValue30 { get; set; }
        public byte ConfigValue31 { get; set; }
        public byte ConfigValue32 { get; set; }
        public byte[] ConfigArray { get; set; }
    }

    [NeedReflect]
    public class ChipICN2038SExtendProperty : ChipBaseExtendPropey
    {
        public ChipICN2038SExtendProperty() { ChipType = ChipType.Chip_ICN2038S; }
        public int RDelayTime { get; set; }
    }

    /// <summary>LS 系列芯片的扩展属性：PM 参数在 pmAddr 读 pmLength 字节，解析后交给接收卡属性</summary>
    public abstract class ChipLSExtendPropertyBase : ChipBaseExtendPropey, ChipInterface.ILSChipParamRegistor
    {
        private readonly uint _pmAddr;
        private readonly int _pmLength;

        protected ChipLSExtendPropertyBase(ChipType chipType, uint pmAddr, int pmLength)
        {
            ChipType = chipType;
            _pmAddr = pmAddr;
            _pmLength = pmLength;
        }

        public byte[] PmData { get; set; }
        public int ReadPMDataLen { get { return _pmLength; } }
        public uint ReadPMDataRegisterAddr { get { return _pmAddr; } }

        public bool FromLSChipPMDataBytes(byte[] data, DecodeType decType)
        {
            if (data == null || data.Length < _pmLength) return false;
            PmData = (byte[])data.Clone();
            return true;
        }

        public abstract void RefreshScanBoardProperty(ref ScanBoardProperty scanProp);
    }

    [NeedReflect]
    public class ChipLS9918ExtendProperty : ChipLSExtendPropertyBase
    {
        public ChipLS9918ExtendProperty() : base(ChipType.Chip_LS9918, 0x10000000u, 1024) { }

        public override void RefreshScanBoardProperty(ref ScanBoardProperty scanProp)
        {
            scanProp.LS9918Data.PmData = PmData;
        }
    }

    [NeedReflect]
    public class ChipLS9960ExtendProperty : ChipLSExtendPropertyBase
    {
        public ChipLS9960ExtendProperty() : base(ChipType.Chip_LS9960, 0x0E000000u, 2048) { }

        public override void RefreshScanBoardProperty(ref ScanBoardProperty scanProp)
        {
            scanProp.LS9960Data.PmData = PmData;
        }
    }

    /// <summary>箱体工具芯片的 RAM / 寄存器数据（常规、上电、点检、红蓝点四组）</summary>
    public class ChipSpecialICDataBase
    {
        public byte[] RamHeader { get; set; }
        public byte[] NormalLatRam { get; set; }
        public byte[] NormalDecodeRAM { get; set; }
        public byte[] NormalRAMA { get; set; }
        public byte[] NormalRAMB { get; set; }
        public byte[] NormalICReg { get; set; }
        public byte[] NormalParamReg { get; set; }
        public byte[] PowerOnLatRam { get; set; }
        public byte[] PowerOnDecodeRAM { get; set; }
        public byte[] PowerOnRAMA { get; set; }
        public byte[] PowerOnRAMB { get; set; }
        public byte[] PowerOnICReg { get; set; }
        public byte[] PowerOnParamReg { get; set; }
        public byte[] SpotCheckLatRam { get; set; }
        public byte[] SpotCheckDecodeRAM { get; set; }
        public byte[] SpotCheckRAMA { get; set; }
        public byte[] SpotCheckRAMB { get; set; }
        public byte[] SpotCheckICReg { get; set; }
        public byte[] SpotCheckParamReg { get; set; }
        public byte[] RBPointLatRam { get; set; }
        public byte[] RBPointDecodeRAM { get; set; }
        public byte[] RBPointRAMA { get; set; }
        public byte[] RBPointRAMB { get; set; }
        public byte[] RBPointICReg { get; set; }
        public byte[] RBPointParamReg { get; set; }
    }
}

namespace Nova.LCT.GigabitSystem.ChipMaker
{
    using Nova.LCT.GigabitSystem.Common;

    public static partial class ChipDataMaker
    {
        /// <summary>箱体工具芯片的特殊数据；其他芯片为 null</summary>
        public static ChipSpecialICDataBase GetChipSpecialICDataBase(ChipType chipType)
        {
            return chipType != null && chipType.IsCabinetToolChip ? new ChipSpecialICDataBase() : null;
        }
    }
}
