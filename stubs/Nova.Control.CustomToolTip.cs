// Stand-in for Nova.Control.CustomToolTip, the vendor's balloon tip control, and for the namespaces part 021 imports
// that hold no type it uses (LCT.Config, LCT.Controls.CommonForm, Nova.Lct.Global.UI: one marker type each).
using System.Windows.Forms;

namespace Nova.Control
{
    public class CustomToolTip : ToolTip
    {
    }
}

namespace LCT.Config { internal static class ImportedNamespace { } }
namespace LCT.Controls.CommonForm { internal static class ImportedNamespace { } }
namespace Nova.Lct.Global.UI { internal static class ImportedNamespace { } }
