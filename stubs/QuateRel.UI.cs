// Stand-in for QuateRel.UI.Form_ProcessingEx, the modal progress window of another module:
// a plain form with a text label and an optional Cancel button.
using System.Drawing;
using System.Windows.Forms;

namespace QuateRel.UI
{
    public partial class Form_ProcessingEx : Form
    {
        private readonly Label _label = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
        private readonly Button _cancel = new Button { Text = "Cancel", Dock = DockStyle.Bottom, DialogResult = DialogResult.Cancel, Visible = false };

        public Form_ProcessingEx()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(320, 100);
            Controls.Add(_label);
            Controls.Add(_cancel);
        }

        public string ProcessText
        {
            get { return _label.Text; }
            set { _label.Text = value; }
        }

        public bool IsShowCancelButton
        {
            get { return _cancel.Visible; }
            set { _cancel.Visible = value; }
        }
    }
}
