// Stand-in for the maker's gamma algorithm library Nova.LCT.Common.Gamma (absent outside assembly; its own rules
// are not known). The tables come from a plain power law over the bit depths the callers pass, with the low-grey,
// start-value and brightness parameters applied as their names say; the conversions of GammaCommon are the inverses
// of how part 020 (TBSGammaOperateProcessor.GammaT) lays tables out in the receiving card's registers.
using System;
using System.Linq;

namespace Nova.LCT.Common.Gamma
{
    /// <summary>Inputs of GainGammaTable (field names as the library's callers set them).</summary>
    public struct GammaParameter
    {
        /// <summary>Gamma exponent (2.2 …); must be above 0.</summary>
        public double gamma;
        /// <summary>Bits of the video source: the table has 2^input_source_bit entries.</summary>
        public int input_source_bit;
        /// <summary>Bits of each table value.</summary>
        public int data_path_bit_depth;
        /// <summary>Grey depth of the panel (driver chip), in bits.</summary>
        public int panel_bit_depth;
        /// <summary>Brightness factor applied to the brightest level (1.0 = full).</summary>
        public double lumratio;
        /// <summary>Low-grey slope: least rise, in panel steps, of each input step near black (0 = none). In mode 1 the step of the LS algorithm.</summary>
        public double lowgray_set;
        /// <summary>Brightest level in panel steps (0 = the panel's full scale).</summary>
        public int gamma_max;
        /// <summary>22-bit precision (xbit) switch, 1 on.</summary>
        public int precision_gray;
        /// <summary>1 when the chip is low-effective.</summary>
        public int low_effect;
        /// <summary>1 for the new (serial) data path.</summary>
        public int new_data_path_process;
        /// <summary>Mode 0: low-grey compensation added to every lit level; mode 1: the first lit level (start grey).</summary>
        public int gamma_comp;
        /// <summary>0 the normal algorithm, 1 the LS algorithm.</summary>
        public int mode_select;

        public override string ToString()
        {
            return string.Format("gamma={0},input_source_bit={1},data_path_bit_depth={2},panel_bit_depth={3},lumratio={4},lowgray_set={5},"
                + "gamma_max={6},precision_gray={7},low_effect={8},new_data_path_process={9},gamma_comp={10},mode_select={11}",
                gamma, input_source_bit, data_path_bit_depth, panel_bit_depth, lumratio, lowgray_set,
                gamma_max, precision_gray, low_effect, new_data_path_process, gamma_comp, mode_select);
        }

        /// <summary>The table as text for the log.</summary>
        public string PrintGammaTable(int[] table)
        {
            return GammaText.Print(table);
        }
    }

    /// <summary>Computes gamma tables.</summary>
    public class GainGammaTable
    {
        /// <summary>
        /// Fills table with 2^input_source_bit values, v(i) = top * (i / (n - 1))^gamma in panel steps, where top is
        /// gamma_max (or the panel's full scale) times lumratio. Mode 0 raises every level to at least lowgray_set * i
        /// and adds gamma_comp to every lit level; mode 1 (LS) starts the curve at gamma_comp and makes every step rise
        /// by at least lowgray_set. Values are capped at top and scaled by 2^(data_path_bit_depth - panel_bit_depth).
        /// precision_gray, low_effect and new_data_path_process only tell how the card takes the table (the callers
        /// already chose the depths from them). False, with the table untouched, for parameters out of range.
        /// </summary>
        public bool GetGammaTable(ref int[] table, ref GammaParameter p)
        {
            if (p.gamma <= 0 || p.lumratio <= 0 || p.input_source_bit < 1 || p.input_source_bit > 16
                || p.data_path_bit_depth < 1 || p.data_path_bit_depth > 30 || p.panel_bit_depth < 1 || p.panel_bit_depth > 30)
            {
                return false;
            }
            int n = 1 << p.input_source_bit;
            double panelMax = (1 << p.panel_bit_depth) - 1;
            double top = (p.gamma_max > 0 ? Math.Min(p.gamma_max, panelMax) : panelMax) * p.lumratio;
            double scale = Math.Pow(2, p.data_path_bit_depth - p.panel_bit_depth);
            int outMax = (1 << p.data_path_bit_depth) - 1;
            var result = new int[n];
            double last = 0;
            for (int i = 1; i < n; i++)
            {
                double curve = Math.Pow(i / (double)(n - 1), p.gamma);
                double v;
                if (p.mode_select == 1)
                {
                    v = Math.Max(p.gamma_comp + (top - p.gamma_comp) * curve, last + p.lowgray_set);
                }
                else
                {
                    v = Math.Max(top * curve, p.lowgray_set * i) + p.gamma_comp;
                }
                last = v = Math.Min(v, top);
                result[i] = (int)Math.Min(Math.Round(v * scale), outMax);
            }
            table = result;
            return true;
        }
    }

    /// <summary>Inputs of HDRGammaTable.</summary>
    public struct HdrCommonStruct
    {
        /// <summary>Bits of the input signal: the table has 2^bit_lens entries.</summary>
        public byte bit_lens;
        /// <summary>Bits of the output (recorded; the output scale is optical_quan_max).</summary>
        public byte out_bit_lens;
        /// <summary>0: PQ (SMPTE ST 2084) signal; other: a power law of gamma_rate / 100.</summary>
        public byte mode;
        /// <summary>Peak luminance of the screen in nits; must be above 0.</summary>
        public ushort peak_luminance;
        /// <summary>Exponent times 100 of the power-law mode (280 = 2.8).</summary>
        public ushort gamma_rate;
        /// <summary>Highlight, scene and dark ratios of the tone curve (recorded; not used by this stand-in).</summary>
        public byte high_light_ratio;
        public byte sce_ratio;
        public byte dark_ratio;
        /// <summary>Output value of the peak luminance.</summary>
        public int optical_quan_max;
        /// <summary>Brightest light level of the content in nits (0 = unknown); above the peak it is compressed to the peak.</summary>
        public int max_cll;

        public override string ToString()
        {
            return string.Format("bit_lens={0},out_bit_lens={1},mode={2},peak_luminance={3},gamma_rate={4},high_light_ratio={5},sce_ratio={6},"
                + "dark_ratio={7},optical_quan_max={8},max_cll={9}", bit_lens, out_bit_lens, mode, peak_luminance, gamma_rate,
                high_light_ratio, sce_ratio, dark_ratio, optical_quan_max, max_cll);
        }

        public string PrintGammaTable(int[] table)
        {
            return GammaText.Print(table);
        }
    }

    /// <summary>Computes HDR tables: signal → luminance → output value.</summary>
    public class HDRGammaTable
    {
        /// <summary>
        /// Entry i is the luminance of signal i / (2^bit_lens - 1) (PQ in mode 0, else peak * x^(gamma_rate/100)),
        /// scaled by peak / max_cll when the content is brighter than the peak, capped at the peak and mapped to
        /// 0..optical_quan_max. False, with the table untouched, for parameters out of range.
        /// </summary>
        public bool GetGammaTable(ref int[] table, ref HdrCommonStruct s)
        {
            if (s.bit_lens < 1 || s.bit_lens > 16 || s.peak_luminance == 0 || s.optical_quan_max <= 0 || (s.mode != 0 && s.gamma_rate == 0))
            {
                return false;
            }
            int n = 1 << s.bit_lens;
            double peak = s.peak_luminance;
            double compress = s.max_cll > peak ? peak / s.max_cll : 1.0;
            var result = new int[n];
            for (int i = 0; i < n; i++)
            {
                double x = i / (double)(n - 1);
                double nits = s.mode == 0 ? PqToNits(x) : peak * Math.Pow(x, s.gamma_rate / 100.0);
                result[i] = (int)Math.Round(Math.Min(nits * compress, peak) / peak * s.optical_quan_max);
            }
            table = result;
            return true;
        }

        /// <summary>SMPTE ST 2084 EOTF: signal 0..1 to nits 0..10000.</summary>
        private static double PqToNits(double signal)
        {
            const double m1 = 2610.0 / 16384, m2 = 2523.0 / 4096 * 128, c1 = 3424.0 / 4096, c2 = 2413.0 / 4096 * 32, c3 = 2392.0 / 4096 * 32;
            double e = Math.Pow(signal, 1 / m2);
            return 10000 * Math.Pow(Math.Max(e - c1, 0) / (c2 - c3 * e), 1 / m1);
        }
    }

    internal static class GammaText
    {
        public static string Print(int[] table)
        {
            return table == null ? "null" : string.Join(",", table.Select(v => v.ToString()).ToArray());
        }
    }

    /// <summary>The three colour tables read back from a card.</summary>
    public class GammaTable
    {
        public int[] R_GammaTable { get; set; }
        public int[] G_GammaTable { get; set; }
        public int[] B_GammaTable { get; set; }
    }

    /// <summary>Where a card keeps its gamma tables: R, G, B addresses (each GammaTableAddrLen bytes) and, for the
    /// 8-bit table with 22-bit precision, the addresses of the high parts.</summary>
    public class GammaAddr
    {
        public bool HasExAddr { get; set; }
        public uint R_Addr { get; set; }
        public uint G_Addr { get; set; }
        public uint B_Addr { get; set; }
        public uint R_Addr_Ex { get; set; }
        public uint G_Addr_Ex { get; set; }
        public uint B_Addr_Ex { get; set; }
        public int GammaTableAddrLen { get; set; }
    }

    /// <summary>Register bytes of a gamma table to grey values (little-endian words).</summary>
    public class GammaCommon
    {
        /// <summary>8-bit table: one 16-bit word a level.</summary>
        public int[] GetGammaTable(byte[] data)
        {
            return Words(data, 2, 0);
        }

        /// <summary>8-bit table with 22-bit precision: the low 16 bits and the high part (bits 16 and up) joined.</summary>
        public int[] GetMegeBit8GammaTable(int[] low, int[] high)
        {
            return low.Select((v, i) => (v & 0xFFFF) | (high[i] << 16)).ToArray();
        }

        /// <summary>10-bit table of the receiving card: 32-bit words holding the value in their top 18 (22-bit on) or 16 bits.</summary>
        public int[] GetBit10ScanGammaTable(byte[] data, bool is22Bit)
        {
            return Words(data, 4, is22Bit ? 14 : 16);
        }

        /// <summary>TBS table: 32-bit words holding the value in their top 24 bits.</summary>
        public int[] GetTBSGammaTable(byte[] data)
        {
            return Words(data, 4, 8);
        }

        /// <summary>10-bit table of the sending card: one 32-bit word a level.</summary>
        public int[] GetBit10SenderGammaTable(byte[] data)
        {
            return Words(data, 4, 0);
        }

        private static int[] Words(byte[] data, int size, int shift)
        {
            var values = new int[data.Length / size];
            for (int i = 0; i < values.Length; i++)
            {
                uint word = 0;
                for (int b = size - 1; b >= 0; b--)
                {
                    word = word << 8 | data[i * size + b];
                }
                values[i] = (int)(word >> shift);
            }
            return values;
        }
    }
}
