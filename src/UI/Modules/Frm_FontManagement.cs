using System.Windows.Forms;
using Nova.Pluto.SDK;

namespace Nova.Pluto.PlutoManager.UI
{
    /// <summary>
    /// Font management window: the players, and the font library file sent to the selected ones.
    /// </summary>
    public class Frm_FontManagement : Frm_ModuleBase
    {
        /// <summary>Raised with the font library file the user chose.</summary>
        public event FontFilePathIsChangedEventHandler FontFilePathIsChanged;

        private TextBox textBox_FontPath;

        /// <summary>Builds the window showing the saved font library file, sending it through remoteControl.</summary>
        public Frm_FontManagement(PlutoRemoteControl remoteControl, string fontFilePath)
            : base("Frm_FontManagement", "字库管理")
        {
            textBox_FontPath = AddFileRow("label_FontPath", "字库文件:", fontFilePath, "button_FontPath",
                (s, e) => SetFontFile(BrowseFile()),
                "button_UpdateFont", "更新字库", (mac, file) => remoteControl.UpdateFontLibrary(mac, file));
            remoteControl.UpdateFontLibraryEvent += CommandAnswered;
            FormClosed += (s, e) => remoteControl.UpdateFontLibraryEvent -= CommandAnswered;
        }

        /// <summary>Whether the window may close: it keeps nothing unapplied, so always.</summary>
        public bool IsCanCloseForm
        {
            get { return true; }
        }

        /// <summary>Shows and reports the chosen font library file (null: none chosen).</summary>
        private void SetFontFile(string path)
        {
            if (path == null)
            {
                return;
            }
            textBox_FontPath.Text = path;
            if (FontFilePathIsChanged != null)
            {
                FontFilePathIsChanged(this, new FontFilePathIsChangedEventArgs(path));
            }
        }
    }
}
