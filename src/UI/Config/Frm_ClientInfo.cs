using System.Collections.Generic;
using System.Windows.Forms;

namespace Nova.Pluto.PlutoManager.UI
{
    /// <summary>
    /// Asks for a player's new name; an empty name or one another player has is refused.
    /// </summary>
    public class Frm_ClientInfo : Frm_DialogBase
    {
        private readonly TextBox _nameBox;
        private readonly List<string> _otherNames;

        /// <summary>Creates the dialog with the player's current name and the other players' names.</summary>
        public Frm_ClientInfo(string oldName, List<string> otherClientNameList)
            : base("Frm_ClientInfo", "重命名")
        {
            _otherNames = otherClientNameList ?? new List<string>();
            _nameBox = AddRow("label_NewName", "名称:", new TextBox { Name = "textBox_NewName", Text = oldName ?? "" });
            AcceptButton = AddButtons("button_OK", "确定", "取消");
        }

        /// <summary>The new name.</summary>
        public string NewClientName
        {
            get { return _nameBox.Text.Trim(); }
        }

        /// <summary>Refuses an empty name and a name another player has.</summary>
        protected override bool Accept()
        {
            if (NewClientName.Length == 0)
            {
                ShowError(GetText("EnterName", "请输入名称!"));
                return false;
            }
            if (_otherNames.Contains(NewClientName))
            {
                ShowError(GetText("NameExists", "已有终端使用此名称!"));
                return false;
            }
            return true;
        }
    }
}
