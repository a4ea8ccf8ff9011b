/*
 * Holds message box text, buttons, icon type, a UI-enable flag and an optional user control that
 * defaults to null.
 */
using Nova.Windows.Forms;
using System.Windows.Forms;

namespace LCT.DataManager.UpdateFramwareAssist
{
    class MessageBoxInfo
    {
        public string Info{ get; set; }
        public bool EnableUI{ get; set; }
        public MessageBoxButtons MessageBoxButtons { get; set; }
        public MessageBoxIconType MessageBoxIconType { get; set; }
        public UserControl UserControl { get; set; } = default;
    }
}
