using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Nova.Resource.Language;
using Nova.Windows.Forms;

namespace Nova.Pluto.PlutoManager.UI
{
    /// <summary>
    /// Base of PlutoManager's small dialogs: rows of a label and a field, an error line and
    /// OK / Cancel buttons; OK closes with DialogResult.OK only when <see cref="Accept"/> agrees.
    /// </summary>
    public class Frm_DialogBase : Form
    {
        private int _nextTop = 12;
        private readonly Label _errorLabel;
        private Hashtable _langTable = new Hashtable();

        /// <summary>Creates an empty dialog with the given Name (its language section) and title.</summary>
        protected Frm_DialogBase(string name, string text)
        {
            Name = name;
            Text = text;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(400, 100);
            _errorLabel = new Label { Name = "label_Error", ForeColor = Color.Red, Size = new Size(376, 20) };
        }

        /// <summary>Sets the texts from the dialog's section of the language file (also its messages).</summary>
        public void UpdateLanguage(string langFile)
        {
            MultiLanguageUtils.UpdateLanguage(langFile, this);
            MultiLanguageUtils.ReadLanguageResource(langFile, Name, ref _langTable);
        }

        /// <summary>A text of the dialog's language section, or the default.</summary>
        protected string GetText(string key, string defaultText)
        {
            return UpdateLanguageInfo.GetLangControlText(_langTable, key, defaultText);
        }

        /// <summary>Sets the font of the dialog and its controls.</summary>
        public void UpdateFont(Font font)
        {
            FontAdjuster.UpdateCtrlFont(this, font, AutoScaleMode.None);
        }

        /// <summary>The text of the error line (empty when the input is accepted).</summary>
        public string ErrorText
        {
            get { return _errorLabel.Text; }
        }

        /// <summary>Adds a row: a label (when labelText is not null) and control on its right, up to the edge.</summary>
        protected T AddRow<T>(string labelName, string labelText, T control) where T : System.Windows.Forms.Control
        {
            int left = 12;
            if (labelText != null)
            {
                Controls.Add(new Label { Name = labelName, Text = labelText, Location = new Point(12, _nextTop + 3), Size = new Size(120, 20) });
                left = 136;
            }
            control.Location = new Point(left, _nextTop);
            control.Width = 388 - left;
            Controls.Add(control);
            _nextTop += System.Math.Max(control.Height, 23) + 6;
            return control;
        }

        /// <summary>Adds a button with the given name and text at the right of the last row.</summary>
        protected Button AddSideButton(string name, string text, System.EventHandler click)
        {
            System.Windows.Forms.Control last = Controls[Controls.Count - 1];
            last.Width -= 86;
            Button button = new Button { Name = name, Text = text, Location = new Point(308, last.Top), Size = new Size(80, 25) };
            button.Click += click;
            Controls.Add(button);
            return button;
        }

        /// <summary>Adds the error line and the OK button and, when cancelText is not null, a Cancel button.</summary>
        protected Button AddButtons(string okName, string okText, string cancelText)
        {
            _errorLabel.Location = new Point(12, _nextTop);
            Controls.Add(_errorLabel);
            _nextTop += 26;
            Button ok = new Button { Name = okName, Text = okText, Location = new Point(cancelText == null ? 308 : 220, _nextTop), Size = new Size(80, 25) };
            ok.Click += (s, e) => OnOk();
            Controls.Add(ok);
            ClientSize = new Size(400, _nextTop + 37);
            if (cancelText == null)
            {
                return ok;
            }
            Button cancel = new Button
            {
                Name = "button_Cancel", Text = cancelText, DialogResult = DialogResult.Cancel,
                Location = new Point(308, _nextTop), Size = new Size(80, 25)
            };
            Controls.Add(cancel);
            CancelButton = cancel;
            return ok;
        }

        /// <summary>Shows text on the error line.</summary>
        protected void ShowError(string text)
        {
            _errorLabel.Text = text;
        }

        /// <summary>Checks and takes the input when OK is pressed; false keeps the dialog open.</summary>
        protected virtual bool Accept()
        {
            return true;
        }

        /// <summary>Closes with OK when the input is accepted.</summary>
        protected virtual void OnOk()
        {
            ShowError("");
            if (Accept())
            {
                DialogResult = DialogResult.OK;
            }
        }
    }
}
