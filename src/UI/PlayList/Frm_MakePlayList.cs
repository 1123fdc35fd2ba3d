using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Nova.Pluto.Files;

namespace Nova.Pluto.PlutoManager.UI
{
    /// <summary>
    /// Playlist editor (program mode): a playlist of media files the user picks, saved into the
    /// playlist folder, then sent to the players or exported.
    /// </summary>
    public class Frm_MakePlayList : Frm_PlayListEditBase
    {
        /// <summary>Raised with the window rectangle after it is moved or resized.</summary>
        public event EventHandler<PlayFileScreenRectChangedEventArgs> PlayProgramRectChanged;

        private ListBox listBox_Media;

        /// <summary>
        /// Builds the editor over the playlist directory, at the window rectangle it was last left
        /// at; backgroundPath is the picture behind the media list (when the file exists).
        /// </summary>
        public Frm_MakePlayList(string playListDirectory, Rectangle lastProgramRect, string backgroundPath)
            : base(playListDirectory, lastProgramRect, new ListBox { Name = "listBox_Media", HorizontalScrollbar = true })
        {
            Name = "Frm_MakePlayList";
            Text = "清单编辑";
            listBox_Media = (ListBox)Controls["listBox_Media"];
            if (File.Exists(backgroundPath))
            {
                BackgroundImage = Image.FromFile(backgroundPath);
            }
            flowPanel_Button.Controls.Add(MakeButton("button_AddMedia", "添加媒体...", (s, e) => ChooseMediaFiles()));
            flowPanel_Button.Controls.Add(MakeButton("button_RemoveMedia", "移除", (s, e) => RemoveSelectedMedia()));
            flowPanel_Button.Controls.SetChildIndex(flowPanel_Button.Controls["button_AddMedia"], 0);
            flowPanel_Button.Controls.SetChildIndex(flowPanel_Button.Controls["button_RemoveMedia"], 1);
        }

        /// <summary>Appends media files to the playlist, in the given order.</summary>
        public void AddMediaFiles(params string[] fileNames)
        {
            foreach (string fileName in fileNames)
            {
                listBox_Media.Items.Add(fileName);
                _isModified = true;
            }
        }

        /// <summary>The media files of the playlist.</summary>
        protected override PlayFileInfo MakePlayFileInfo()
        {
            PlayFileInfo info = new PlayFileInfo();
            foreach (string item in listBox_Media.Items)
            {
                info.Items.Add(item);
            }
            return info;
        }

        /// <summary>Raises PlayProgramRectChanged.</summary>
        protected override void OnScreenRectChanged(PlayFileScreenRectChangedEventArgs e)
        {
            if (PlayProgramRectChanged != null)
            {
                PlayProgramRectChanged(this, e);
            }
        }

        private void ChooseMediaFiles()
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Multiselect = true })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    AddMediaFiles(dialog.FileNames);
                }
            }
        }

        private void RemoveSelectedMedia()
        {
            if (listBox_Media.SelectedIndex >= 0)
            {
                listBox_Media.Items.RemoveAt(listBox_Media.SelectedIndex);
                _isModified = true;
            }
        }
    }
}
