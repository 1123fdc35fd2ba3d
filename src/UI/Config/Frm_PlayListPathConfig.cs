using System.IO;
using System.Windows.Forms;

namespace Nova.Pluto.PlutoManager.UI
{
    /// <summary>
    /// Chooses the folder where playlists are saved.
    /// </summary>
    public class Frm_PlayListPathConfig : Frm_DialogBase
    {
        private readonly TextBox _pathBox;

        /// <summary>Creates the dialog showing the current folder.</summary>
        public Frm_PlayListPathConfig(string curPath)
            : base("Frm_PlayListPathConfig", "Playlist folder")
        {
            _pathBox = AddRow("label_Path", "Folder:", new TextBox { Name = "textBox_Path", Text = curPath ?? "" });
            AddSideButton("button_Browse", "Browse...", (s, e) => Browse());
            AddButtons("button_OK", "OK", "Cancel");
        }

        /// <summary>The chosen folder.</summary>
        public string SelectedPath
        {
            get { return _pathBox.Text.Trim(); }
        }

        private void Browse()
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog { SelectedPath = SelectedPath })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    _pathBox.Text = dialog.SelectedPath;
                }
            }
        }

        /// <summary>Refuses a folder that cannot be made.</summary>
        protected override bool Accept()
        {
            try
            {
                Directory.CreateDirectory(SelectedPath);
                return true;
            }
            catch (System.Exception ex)
            {
                ShowError(ex.Message);
                return false;
            }
        }
    }
}
