// Stand-in for QuateRel.UI.Frm_SpecifyScanner, the dialog of another module where the user chooses which receiving
// card(s) a firmware update writes to: one card (sending card, output port, receiving card, 0-based) or broadcast.
// Also: Form_ProcessingEx disposed while its own ShowDialog still runs (021 closes and disposes it from a step handler,
// then shows a message box) is disposed when ShowDialog returns, since Mono's modal loop waits forever for a destroyed form.
using System.Drawing;
using System.Windows.Forms;

namespace QuateRel.UI
{
    public partial class Form_ProcessingEx
    {
        private bool _inDialog;
        private bool _disposeLater;

        public new DialogResult ShowDialog()
        {
            _inDialog = true;
            try
            {
                return base.ShowDialog();
            }
            finally
            {
                _inDialog = false;
                if (_disposeLater)
                {
                    Dispose();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _inDialog)
            {
                _disposeLater = true;
                return;
            }
            base.Dispose(disposing);
        }
    }

    public class Frm_SpecifyScanner : Form
    {
        public enum ScannerDataPackageSendType { WriteSpecifyScanner, WriteBradcasePackage }

        private readonly RadioButton _specify = new RadioButton { Text = "Specify", Location = new Point(10, 10), Checked = true };
        private readonly RadioButton _broadcast = new RadioButton { Text = "Broadcast", Location = new Point(130, 10) };
        private readonly NumericUpDown _sender = new NumericUpDown { Location = new Point(10, 40), Maximum = 254 };
        private readonly NumericUpDown _port = new NumericUpDown { Location = new Point(10, 70), Maximum = 254 };
        private readonly NumericUpDown _scanner = new NumericUpDown { Location = new Point(10, 100), Maximum = 65534 };

        public Frm_SpecifyScanner()
        {
            ClientSize = new Size(260, 170);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(90, 135) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(175, 135) };
            Controls.AddRange(new Control[] { _specify, _broadcast, _sender, _port, _scanner, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public ScannerDataPackageSendType SendDataType
        {
            get { return _broadcast.Checked ? ScannerDataPackageSendType.WriteBradcasePackage : ScannerDataPackageSendType.WriteSpecifyScanner; }
            set { _broadcast.Checked = value == ScannerDataPackageSendType.WriteBradcasePackage; _specify.Checked = !_broadcast.Checked; }
        }

        public int SendIndex { get { return (int)_sender.Value; } set { _sender.Value = value; } }
        public int PortIndex { get { return (int)_port.Value; } set { _port.Value = value; } }
        public int ScannerIndex { get { return (int)_scanner.Value; } set { _scanner.Value = value; } }

        public void UpdateLanguage(string languageFile, Font font)
        {
            if (font != null)
            {
                Font = font;
            }
        }
    }
}
