// Stand-in members of the voltage-detection and black-field windows of another module (Nova.LCT.GigabitSystem.UI):
// each keeps the context FormMain hands it, through which the real window reads and writes the receiving cards.
using Nova.GigabitController.Bll;

namespace Nova.LCT.GigabitSystem.UI
{
    public partial class Frm_VoltageDetectionSet
    {
        public VoltageDetectionContext Context { get; private set; }
    }

    public partial class Frm_BlackFieldDebug
    {
        public VoltageDetectionContext Context { get; private set; }
    }
}
