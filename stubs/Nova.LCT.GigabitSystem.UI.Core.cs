// Stand-in for the program-update window's own notices (Nova.LCT.GigabitSystem.UI.LoadProgramsForm, another module's
// window): it tells its opener when it is up and when it has closed, so FormMain pauses and resumes auto-connect.
using System;
using System.Windows.Forms;

namespace Nova.LCT.GigabitSystem.UI
{
    public partial class LoadProgramsForm
    {
        protected override void OnShown(EventArgs e)
        {
            UpdateHardwareFromLoad?.Invoke(this, e);
            base.OnShown(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            UpdateHardwareFromClosed?.Invoke(this, e);
        }
    }
}
