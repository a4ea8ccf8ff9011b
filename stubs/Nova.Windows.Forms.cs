// Stand-in for the vendor UI helper libraries: Nova.Windows.Forms (CustomMessageBox, the program's message box),
// Nova.Drawing (FontAdjuster) and Nova.Resource.Language (MultiLanguageUtils, which reads the language files under Lang\).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Nova.Windows.Forms
{
    public enum MessageBoxIconType
    {
        OK,
        Info,
        Information = Info,
        Warning,
        Error
    }

    /// <summary>程序的消息框：一个标签加按钮</summary>
    public class CustomMessageBox : Form
    {
        public static bool IsShowTopMost { get; set; }
        public static string LangFileName { get; set; } = string.Empty;
        public static Font WindowFont { get; set; }

        private readonly Label _label = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
        private readonly FlowLayoutPanel _buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
        private MessageBoxButtons _buttonsKind = MessageBoxButtons.OK;

        public CustomMessageBox()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 140);
            Controls.Add(_label);
            Controls.Add(_buttons);
            Buttons = MessageBoxButtons.OK;
            if (WindowFont != null)
            {
                Font = WindowFont;
            }
            TopMost = IsShowTopMost;
        }

        public string Message
        {
            get { return _label.Text; }
            set { _label.Text = value; }
        }

        public MessageBoxIconType MessageType { get; set; }

        public MessageBoxButtons Buttons
        {
            get { return _buttonsKind; }
            set
            {
                _buttonsKind = value;
                _buttons.Controls.Clear();
                switch (value)
                {
                    case MessageBoxButtons.OKCancel:
                        AddButton("Cancel", DialogResult.Cancel);
                        AddButton("OK", DialogResult.OK);
                        break;
                    case MessageBoxButtons.YesNo:
                        AddButton("No", DialogResult.No);
                        AddButton("Yes", DialogResult.Yes);
                        break;
                    case MessageBoxButtons.YesNoCancel:
                        AddButton("Cancel", DialogResult.Cancel);
                        AddButton("No", DialogResult.No);
                        AddButton("Yes", DialogResult.Yes);
                        break;
                    default:
                        AddButton("OK", DialogResult.OK);
                        break;
                }
            }
        }

        private void AddButton(string text, DialogResult result)
        {
            _buttons.Controls.Add(new Button { Text = text, DialogResult = result });
        }

        public static DialogResult ShowCustomMessageBox(IWin32Window owner, string message, string title)
        {
            return ShowCustomMessageBox(owner, message, title, MessageBoxButtons.OK, MessageBoxIconType.Info);
        }

        public static DialogResult ShowCustomMessageBox(IWin32Window owner, string message, string title, MessageBoxButtons buttons, MessageBoxIconType icon)
        {
            using (CustomMessageBox box = new CustomMessageBox())
            {
                box.Text = title;
                box.Message = message;
                box.Buttons = buttons;
                box.MessageType = icon;
                box.StartPosition = owner == null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent;
                return owner == null ? box.ShowDialog() : box.ShowDialog(owner);
            }
        }
    }
}

namespace Nova.Drawing
{
    /// <summary>把字体带到窗体及其子控件</summary>
    public class FontAdjuster
    {
        private Form _form;

        public void Attach(Form form)
        {
            _form = form;
        }

        public void UpdateFont(Font font)
        {
            if (_form != null && font != null)
            {
                _form.Font = font;
            }
        }
    }
}

namespace Nova.Resource.Language
{
    /// <summary>
    /// 语言文件：UTF-8 文本，"[节名]" 开始一节，节内每行 "键=值"（值里的 \n 表示换行）。
    /// </summary>
    public static class MultiLanguageUtils
    {
        public static bool ReadLanguageResource(string fileName, string section, out Hashtable table)
        {
            table = new Hashtable();
            if (!File.Exists(fileName))
            {
                return false;
            }
            bool inSection = false;
            foreach (string raw in File.ReadAllLines(fileName, Encoding.UTF8))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    inSection = line.Substring(1, line.Length - 2) == section;
                    continue;
                }
                int eq = line.IndexOf('=');
                if (inSection && eq > 0)
                {
                    table[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
                }
            }
            return true;
        }
    }
}
