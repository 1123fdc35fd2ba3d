using System.Collections.Generic;
using System.Windows.Forms;
using Nova.Pluto.PlutoManager.Common;
using Nova.Windows.Forms;

namespace Nova.Pluto.PlutoManager.UI
{
    /// <summary>
    /// Common part of the playlist windows: the players list (see Frm_ClientListBase) on the right,
    /// with check boxes in the publish window, and the messages.
    /// </summary>
    public class Frm_PlayListBase : Frm_ClientListBase
    {
        private HashSet<string> _uncheckedMacs = new HashSet<string>();

        /// <summary>Builds the players list; checkClients gives it check boxes.</summary>
        protected Frm_PlayListBase(bool checkClients) : base("名称", 120, 110)
        {
            listView_Client.CheckBoxes = checkClients;
            listView_Client.Dock = DockStyle.Right;
            listView_Client.Width = 240;
            listView_Client.ItemChecked += (s, e) =>
            {
                if (!_isFilling)
                {
                    if (e.Item.Checked)
                        _uncheckedMacs.Remove((string)e.Item.Tag);
                    else
                        _uncheckedMacs.Add((string)e.Item.Tag);
                }
            };
        }

        /// <summary>Releases the players held.</summary>
        public override void DisposeFrmInfo()
        {
            base.DisposeFrmInfo();
            FillClientList();
        }

        /// <summary>The players whose box is checked (all players when the list has no boxes).</summary>
        protected List<ClientStatusInfo> GetCheckedClients()
        {
            List<ClientStatusInfo> list = new List<ClientStatusInfo>();
            foreach (ClientStatusInfo info in _clientDic.Values)
            {
                if (!_uncheckedMacs.Contains(info.ClientInfo.SystemInfo.MAC))
                {
                    list.Add(info);
                }
            }
            return list;
        }

        /// <summary>Redraws the players list; a new player starts checked.</summary>
        protected override void FillClientList()
        {
            _isFilling = true;
            listView_Client.BeginUpdate();
            listView_Client.Items.Clear();
            foreach (ClientStatusInfo info in _clientDic.Values)
            {
                ListViewItem item = MakeClientItem(listView_Client, info);
                item.Checked = !_uncheckedMacs.Contains(info.ClientInfo.SystemInfo.MAC);
                listView_Client.Items.Add(item);
            }
            listView_Client.EndUpdate();
            _isFilling = false;
        }

        /// <summary>Shows a message over owner (this window when null) and returns the answer.</summary>
        protected DialogResult ShowMessage(Form owner, string message, MessageBoxButtons buttons, MessageBoxIconType icon)
        {
            return CustomMessageBox.ShowTopMostCustomMessageBox(owner ?? this, message, Text, buttons, icon);
        }
    }
}
