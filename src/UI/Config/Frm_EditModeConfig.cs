using System.Windows.Forms;
using Nova.Pluto.PlutoManager.Common;

namespace Nova.Pluto.PlutoManager.UI
{
    /// <summary>
    /// Chooses the playlist edit mode (program or sign) and whether to ask at start.
    /// </summary>
    public class Frm_EditModeConfig : Frm_DialogBase
    {
        private readonly PlayEditModeInfo _srcInfo;
        private readonly RadioButton _programRadio;
        private readonly RadioButton _signRadio;
        private readonly CheckBox _noticeBox;

        /// <summary>Creates the dialog on the current mode and ask-at-start choice.</summary>
        public Frm_EditModeConfig(PlayEditModeInfo curInfo, bool isNoticeChooseMode)
            : base("Frm_EditModeConfig", "Edit mode")
        {
            _srcInfo = curInfo;
            _programRadio = AddRow(null, null, new RadioButton { Name = "radioButton_ProgramEdit", Text = "Program playlist" });
            _signRadio = AddRow(null, null, new RadioButton { Name = "radioButton_SignProgramEdit", Text = "Sign playlist" });
            _noticeBox = AddRow(null, null, new CheckBox { Name = "checkBox_NoticeChooseMode", Text = "Ask at start", Checked = isNoticeChooseMode });
            AddButtons("button_OK", "OK", "Cancel");
            _signRadio.Checked = curInfo != null && curInfo.CurPlayEditMode == PlayFileEditMode.SignProgramEdit;
            _programRadio.Checked = !_signRadio.Checked;
        }

        /// <summary>The chosen mode and ask-at-start flag, as a new object; the rest is copied from the given info.</summary>
        public PlayEditModeInfo CurEditModeInfo
        {
            get
            {
                PlayEditModeInfo info = new PlayEditModeInfo();
                info.EditModeIsConfig = _srcInfo != null && _srcInfo.EditModeIsConfig;
                info.CurPlayEditMode = _signRadio.Checked ? PlayFileEditMode.SignProgramEdit : PlayFileEditMode.ProgramEdit;
                info.IsNoticeChooseMode = _noticeBox.Checked;
                return info;
            }
        }
    }
}
