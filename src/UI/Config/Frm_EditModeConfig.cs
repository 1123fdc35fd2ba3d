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
            : base("Frm_EditModeConfig", "编辑模式配置")
        {
            _srcInfo = curInfo;
            _programRadio = AddRow(null, null, new RadioButton { Name = "radioButton_ProgramEdit", Text = "节目清单" });
            _signRadio = AddRow(null, null, new RadioButton { Name = "radioButton_SignProgramEdit", Text = "标牌清单" });
            _noticeBox = AddRow(null, null, new CheckBox { Name = "checkBox_NoticeChooseMode", Text = "启动时询问", Checked = isNoticeChooseMode });
            AddButtons("button_OK", "确定", "取消");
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
