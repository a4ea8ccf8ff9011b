// Stand-in for the firmware page of the program-update window (Nova.LCT.GigabitSystem.UI.LoadProgramsForm, another
// module's window FormMain opens): a button asks for the package folder and runs part 021's UpgradeFramwareImp on the
// first connected port, handing its start/end events on to FormMain.
using System;
using System.Linq;
using System.Windows.Forms;
using LCT.DataManager.UpdateFramwareAssist;

namespace Nova.LCT.GigabitSystem.UI
{
    public partial class LoadProgramsForm
    {
        private string _langFile;

        public override void UpdateLanguage(string langFile, string protocalFile)
        {
            _langFile = langFile;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Button upgrade = new Button { Text = "固件升级...", Dock = DockStyle.Top };
            upgrade.Click += (s, a) =>
            {
                using (FolderBrowserDialog dialog = new FolderBrowserDialog())
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        UpgradeFirmware(dialog.SelectedPath);
                    }
                }
            };
            Controls.Add(upgrade);
        }

        public void UpgradeFirmware(string folder)
        {
            string port = ServerProxy?.EquipmentTable?.Keys.FirstOrDefault();
            UpgradeFramwareImp upgrade = new UpgradeFramwareImp(this, ServerProxy, port, _langFile, Font);
            upgrade.BegainUpdateProgramEvent += (s, a) => BegainUpdateProgramEvent?.Invoke(s, a);
            upgrade.EndUpdateProgramEvent += (s, a) => EndUpdateProgramEvent?.Invoke(s, a);
            upgrade.HardwareUpdateProcessor(folder);
        }
    }
}
