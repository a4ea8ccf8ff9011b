// Stand-in for LCT.Utils.Models.DevicePortInfo and LCT.Utils.Enumerate.ShowType of the absent rest of the program
// (a port of a batch firmware update; what to do with the progress window). Open/Reset/Close are 015's names.
namespace LCT.Utils.Models
{
    public class DevicePortInfo
    {
        public string PortName { get; set; }
        public bool IsEnd { get; set; }
        public bool IsSuccessed { get; set; }
    }
}

namespace LCT.Utils.Enumerate
{
    public enum ShowType
    {
        IsShow, Open = IsShow,
        IsChangeInfo, Reset = IsChangeInfo,
        IsClose, Close = IsClose
    }
}
