// Stand-in for the members of the receiving-card and chip model (Nova.LCT.GigabitSystem.Common, .ChipDataClass,
// .ChipMaker; absent rest of the program) that gamma generation (part 012, GammaDealCore) reads: the board's gamma
// switches, depths and LS values, the chip's own-gamma flags, and the chip library's gamma-file writer.
using System;
using System.Linq;
using Nova.LCT.GigabitSystem.ChipDataClass.ChipCommonData;
using Nova.LCT.GigabitSystem.ChipDataClass.ChipInterface;
using Nova.LCT.GigabitSystem.ChipMaker;

namespace Nova.LCT.GigabitSystem.Common
{
    public partial class ScanBoardProperty
    {
        /// <summary>22-bit (xbit) precision on.</summary>
        public bool Enable22BitModel { get; set; }
        /// <summary>18-bit mode on (used when the board supports 18-bit gamma V2).</summary>
        public bool Enable18BitModel { get; set; }
        public bool IsSupport18BitGammaV2 { get; set; }
        /// <summary>Data path depth of the table with 22-bit precision on.</summary>
        public byte GammaDepth { get; set; } = 16;
        /// <summary>Brightest level of the table (grey clocks per refresh).</summary>
        public int MaxGammaValue { get; set; }
        /// <summary>Start grey and step of the LS gamma algorithm.</summary>
        public int AshValue { get; set; }
        public double StepValue { get; set; }
        /// <summary>The user set the chip to low-effective.</summary>
        public bool IsSetLowEffectGamma { get; set; }
        /// <summary>Output high-effective, for boards whose chip the program does not know.</summary>
        public bool IsHighIC { get; set; } = true;
        public ScannerConfigFileVersion ConfigFileVersion { get; set; } = new ScannerConfigFileVersion();
    }

    /// <summary>Versions of the receiving card's configuration file.</summary>
    public class ScannerConfigFileVersion
    {
        public string ChipLibVersion { get; set; } = string.Empty;
    }

    public partial class LS9918Data
    {
        public int GammaMaxValue { get; set; }
        public int GammaStartValue { get; set; }
        public double GammaShift { get; set; }
    }

    public partial class LS9960Data
    {
        public int MaxGamaValue { get; set; }
        public int MinGamaValue { get; set; }
        public double GammaStepupLength { get; set; }
    }

    public static partial class ConstValue
    {
        /// <summary>File the chip library writes a chip's own gamma table to.</summary>
        public static string TEMP_GAMMA_FILE => CONFIG_FOLDER + "TempGamma.txt";
    }

    public static partial class CustomTransform
    {
        /// <summary>Whether the chip's outputs are high- or low-effective (chip library entry; high when unknown).</summary>
        public static ChipEffectiveType GetChipEffectiveType(ChipType chipType)
        {
            ChipInfoBase info = ChipDataMaker.GetChipInfo(chipType);
            return info == null || info.HighOrLowEffective == null ? ChipEffectiveType.HighEffective : info.HighOrLowEffective.EffectiveType;
        }
    }
}

namespace Nova.LCT.GigabitSystem.ChipDataClass.ChipCommonData
{
    /// <summary>Gamma algorithm of a chip: V2 is the LS algorithm.</summary>
    public enum GammaModel
    {
        V1,
        V2
    }

    public abstract partial class ChipInfoBase
    {
        /// <summary>The chip library makes this chip's gamma table itself.</summary>
        public virtual bool IsAutoGamma { get { return false; } }
        public virtual GammaModel GammaAlgorithmModel { get { return GammaModel.V1; } }
    }
}

namespace Nova.LCT.GigabitSystem.ChipDataClass.ChipInterface
{
    using Nova.LCT.GigabitSystem.Common;

    /// <summary>A chip's scanner configuration in the chip library.</summary>
    public interface IChipScannerConfigData
    {
        ChipType ChipType { get; }
        /// <summary>Writes the chip's own gamma table to file and returns the file.</summary>
        string GetGammaTableCreateFile(bool isLow, bool isXbit, string file, ScanBoardProperty scanBoardProp);
    }
}

namespace Nova.LCT.GigabitSystem.ChipMaker
{
    using Nova.LCT.GigabitSystem.Common;

    public static partial class ChipDataMaker
    {
        /// <summary>The chip library's scanner configuration of a chip (null when the program has none).</summary>
        public static IChipScannerConfigData GetChipScannerConfigDataBase(ChipType chipType, string chipLibVersion)
        {
            return typeof(ChipDataMaker).Assembly.GetTypes()
                .Where(t => typeof(IChipScannerConfigData).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                .Select(t => (IChipScannerConfigData)Activator.CreateInstance(t)).FirstOrDefault(c => c.ChipType == chipType);
        }
    }
}
