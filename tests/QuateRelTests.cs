/*
 * Drives the processing dialog through ProcessHelper on an STA thread. ShowProcessForm blocks on
 * the dialog. Meanwhile a 300 ms WinForms timer ticks on that dialog's message loop, retitles the
 * dialog, records its text and cancel-button state, and closes it so the call returns.
 */
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using QuateRel;
using QuateRel.UI;
using Xunit;

// 017
public class QuateRelTests
{
    [Fact]
    public void ProgressDialog_ShowsRetitlesAndCloses()
    {
        TestUtil.RunSta(() =>
        {
            string seen = null;
            var timer = new System.Windows.Forms.Timer { Interval = 300 };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                ProcessHelper.ResetProcessFormText("step 2");
                var dlg = Application.OpenForms.OfType<Form_ProcessingEx>().Single();
                seen = dlg.ProcessText + "|" + dlg.IsShowCancelButton;
                ProcessHelper.CloseProcessForm();
            };
            timer.Start();
            ProcessHelper.ShowProcessForm(null, "step 1", true);
            Assert.Equal("step 2|True", seen);
            Assert.Empty(Application.OpenForms.OfType<Form_ProcessingEx>());
        });
    }
}
