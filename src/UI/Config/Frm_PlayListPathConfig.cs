/*
 * A folder picker dialog built on Frm_DialogBase. The text box holds the path and Browse replaces
 * it. Accept creates the folder when OK is pressed and refuses it when creation throws, showing
 * the exception message.
 */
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
            : base("Frm_PlayListPathConfig", "清单存储位置")
        {
            // A null curPath is shown as an empty box.
            _pathBox = AddRow("label_Path", "文件夹:", new TextBox { Name = "textBox_Path", Text = curPath ?? "" });
            AddSideButton("button_Browse", "浏览...", (s, e) => Browse());
            AddButtons("button_OK", "确定", "取消");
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
                // CreateDirectory does nothing for a folder that already exists and creates any
                // missing parent folders. An empty path throws ArgumentException, so it is
                // refused.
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
