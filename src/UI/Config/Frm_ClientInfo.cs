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
            : base("Frm_ClientInfo", "Rename player")
        {
            _otherNames = otherClientNameList ?? new List<string>();
            _nameBox = AddRow("label_NewName", "Name:", new TextBox { Name = "textBox_NewName", Text = oldName ?? "" });
            AcceptButton = AddButtons("button_OK", "OK", "Cancel");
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
                ShowError("Enter a name.");
                return false;
            }
            if (_otherNames.Contains(NewClientName))
            {
                ShowError("Another player has this name.");
                return false;
            }
            return true;
        }
    }
}
