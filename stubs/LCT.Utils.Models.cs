// Stand-in for LCT.Utils.Models of the absent rest of the program: the address of one card.
namespace LCT.Utils.Models
{
    /// <summary>Port name, sending card, output port and receiving card (-1: broadcast).</summary>
    public partial class ScanBoardPositionNew
    {
        public string SelectedPortName { get; set; }
        public int SenderIndex { get; set; }
        public int PortIndex { get; set; }
        public int ScanBdIndex { get; set; }
    }
}
