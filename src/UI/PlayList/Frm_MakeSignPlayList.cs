using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Nova.Pluto.Files;
using Nova.Pluto.PlutoManager.Common;

namespace Nova.Pluto.PlutoManager.UI
{
    /// <summary>
    /// Playlist editor (sign mode): a text playlist, one text a line, shown with its default text
    /// settings; saved into the playlist folder, then sent to the players or exported.
    /// </summary>
    public class Frm_MakeSignPlayList : Frm_PlayListEditBase
    {
        /// <summary>Raised with the window rectangle after it is moved or resized.</summary>
        public event EventHandler<PlayFileScreenRectChangedEventArgs> SignPlayListRectChanged;
        /// <summary>Raised when the user changes the default text settings.</summary>
        public event EventHandler MediaDefaultPropChangedEvent;

        private MediaDefaultProperty _mediaDefaultProp = new MediaDefaultProperty();
        private TextBox textBox_Text;
        private Label label_TextProp;

        /// <summary>Builds the editor over the playlist directory, at the window rectangle it was last left at.</summary>
        public Frm_MakeSignPlayList(string playListDirectory, Rectangle lastSignListRect)
            : base(playListDirectory, lastSignListRect, new Panel { Name = "panel_Text" })
        {
            Name = "Frm_MakeSignPlayList";
            Text = "标牌清单编辑";
            textBox_Text = new TextBox { Name = "textBox_Text", Multiline = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill };
            textBox_Text.TextChanged += (s, e) => _isModified = true;
            label_TextProp = new Label { Name = "label_TextProp", Dock = DockStyle.Top, Height = 24 };
            Controls["panel_Text"].Controls.AddRange(new System.Windows.Forms.Control[] { textBox_Text, label_TextProp });
            flowPanel_Button.Controls.Add(MakeButton("button_TextProp", "文字设置...", (s, e) => ChooseTextProperty()));
            flowPanel_Button.Controls.SetChildIndex(flowPanel_Button.Controls["button_TextProp"], 0);
            ShowTextProperty();
        }

        /// <summary>The default text settings of the playlist's texts.</summary>
        public MediaDefaultProperty MediaDefaultProp
        {
            get { return _mediaDefaultProp; }
            set
            {
                _mediaDefaultProp = value ?? new MediaDefaultProperty();
                ShowTextProperty();
            }
        }

        /// <summary>Sets new default text settings chosen by the user and raises MediaDefaultPropChangedEvent.</summary>
        public void ChangeMediaDefaultProp(MediaDefaultProperty prop)
        {
            MediaDefaultProp = prop;
            _isModified = true;
            if (MediaDefaultPropChangedEvent != null)
            {
                MediaDefaultPropChangedEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>The non-empty lines of text, with the default text settings.</summary>
        protected override PlayFileInfo MakePlayFileInfo()
        {
            PlayFileInfo info = new PlayFileInfo { IsSignList = true, TextProperty = DescribeTextProperty() };
            foreach (string line in textBox_Text.Lines)
            {
                if (line.Trim().Length > 0)
                {
                    info.Items.Add(line);
                }
            }
            return info;
        }

        /// <summary>Raises SignPlayListRectChanged.</summary>
        protected override void OnScreenRectChanged(PlayFileScreenRectChangedEventArgs e)
        {
            if (SignPlayListRectChanged != null)
            {
                SignPlayListRectChanged(this, e);
            }
        }

        private void ChooseTextProperty()
        {
            using (FontDialog dialog = new FontDialog { ShowColor = true })
            {
                dialog.Font = new Font(_mediaDefaultProp.FontName, _mediaDefaultProp.FontSize);
                dialog.Color = Color.FromArgb(_mediaDefaultProp.TextColor);
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    ChangeMediaDefaultProp(new MediaDefaultProperty
                    {
                        FontName = dialog.Font.Name, FontSize = dialog.Font.Size, TextColor = dialog.Color.ToArgb()
                    });
                }
            }
        }

        private string DescribeTextProperty()
        {
            return _mediaDefaultProp.FontName + "," + _mediaDefaultProp.FontSize.ToString(CultureInfo.InvariantCulture)
                + ",#" + _mediaDefaultProp.TextColor.ToString("X8");
        }

        private void ShowTextProperty()
        {
            label_TextProp.Text = DescribeTextProperty();
            label_TextProp.ForeColor = Color.FromArgb(_mediaDefaultProp.TextColor);
        }
    }
}
