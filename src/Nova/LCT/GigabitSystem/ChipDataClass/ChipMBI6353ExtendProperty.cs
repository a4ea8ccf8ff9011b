/*
 * Holds one colour's register values and copies them into another instance of the same type.
 */
using Nova.LCT.GigabitSystem.ChipDataClass.ChipInterface;

namespace Nova.LCT.GigabitSystem.ChipDataClass
{
    /// <summary>
    /// MBI6353 一种颜色的 16 个 16 位寄存器。
    /// </summary>
    public class ChipMBI6353ExtendProperty
    {
        public ushort[] RegisterArray = new ushort[16];

        /// <summary>
        /// Copies element values into the destination's existing array, so both objects keep
        /// separate arrays. A null or a different type gives false with nothing copied.
        /// </summary>
        public bool CopyTo(object obj)
        {
            var dest = obj as ChipMBI6353ExtendProperty;
            if (dest == null)
            {
                return false;
            }
            RegisterArray.CopyTo(dest.RegisterArray, 0);
            return true;
        }
    }

    /// <summary>
    /// MBI6353 的接收卡能力描述。
    /// </summary>
    public class ChipMBI6353ScannerCapability : IScanBoardNewCapability
    {
    }
}
