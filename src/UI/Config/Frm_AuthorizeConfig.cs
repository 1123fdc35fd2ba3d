/*
 * A dialog built on Frm_DialogBase that chooses whether authorization comes from a file or a
 * password. The chosen values are read back through the three properties after the dialog closes.
 * Browse fills in the path and switches to the file source. Accept refuses a file source whose
 * path does not exist, after showing an error; the password is not checked at all.
 */
using System.IO;
using System.Windows.Forms;
using Nova.Pluto.PlutoManager.Common;

namespace Nova.Pluto.PlutoManager.UI
{
    /// <summary>
    /// Chooses where the authorization comes from: an authorization file or a password.
    /// </summary>
    public class Frm_AuthorizeConfig : Frm_DialogBase
    {
        private readonly RadioButton _fileRadio;
        private readonly TextBox _fileBox;
        private readonly RadioButton _passwordRadio;
        private readonly TextBox _passwordBox;

        /// <summary>Creates the dialog on the current source and file.</summary>
        public Frm_AuthorizeConfig(AuthorizeInfoSrcType srcType, string filePath)
            : base("Frm_AuthorizeConfig", "授权配置")
        {
            _fileRadio = AddRow(null, null, new RadioButton { Name = "radioButton_File", Text = "使用授权文件" });
            // A null filePath is shown as an empty box.
            _fileBox = AddRow("label_File", "文件:", new TextBox { Name = "textBox_File", Text = filePath ?? "" });
            AddSideButton("button_Browse", "浏览...", (s, e) => Browse());
            _passwordRadio = AddRow(null, null, new RadioButton { Name = "radioButton_Password", Text = "使用授权密码" });
            _passwordBox = AddRow("label_Password", "密码:", new TextBox { Name = "textBox_Password", UseSystemPasswordChar = true });
            AddButtons("button_OK", "确定", "取消");
            // Exactly one source is selected at start, and any srcType other than
            // AuthorizeInfoFile selects the password.
            _fileRadio.Checked = srcType == AuthorizeInfoSrcType.AuthorizeInfoFile;
            _passwordRadio.Checked = !_fileRadio.Checked;
        }

        /// <summary>The chosen source.</summary>
        public AuthorizeInfoSrcType CurAuthorizeInfoType
        {
            get { return _fileRadio.Checked ? AuthorizeInfoSrcType.AuthorizeInfoFile : AuthorizeInfoSrcType.AuthorizePassword; }
        }

        /// <summary>The chosen authorization file.</summary>
        public string SelectedFile
        {
            get { return _fileBox.Text.Trim(); }
        }

        /// <summary>The password entered.</summary>
        public string AuthorizePassword
        {
            // Not trimmed, unlike SelectedFile, so leading or trailing spaces are kept as part of
            // the password.
            get { return _passwordBox.Text; }
        }

        private void Browse()
        {
            // The file picker opens at the path already typed in the box.
            using (OpenFileDialog dialog = new OpenFileDialog { FileName = SelectedFile })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    _fileBox.Text = dialog.FileName;
                    // Choosing a file also switches the source to the file, so the user does not
                    // have to click the radio as well.
                    _fileRadio.Checked = true;
                }
            }
        }

        /// <summary>Refuses the file source without an existing file.</summary>
        protected override bool Accept()
        {
            // File.Exists returns false for an empty or blank path, so an empty box is refused
            // too. The check runs only when the file source is chosen.
            if (_fileRadio.Checked && !File.Exists(SelectedFile))
            {
                ShowError(GetText("ChooseAuthorizeFile", "请选择一个存在的授权文件!"));
                return false;
            }
            return true;
        }
    }
}
