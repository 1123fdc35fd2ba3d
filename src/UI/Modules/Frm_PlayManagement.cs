using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Nova.Pluto.PlutoManager.Common;
using Nova.Pluto.SDK;

namespace Nova.Pluto.PlutoManager.UI
{
    /// <summary>
    /// Play management window: the players, each with a box that says whether it plays in sync,
    /// told to the selected players when applied.
    /// </summary>
    public class Frm_PlayManagement : Frm_ModuleBase
    {
        /// <summary>Raised with the sync-play flag of every player shown, by MAC, when the user applies.</summary>
        public event EventHandler<SysncPlayInfoChangedEventArgs> SyncPlayInfoChangedEvent;

        private readonly PlutoPlayManager _playManager;

        /// <summary>Builds the window.</summary>
        public Frm_PlayManagement(PlutoPlayManager playManager)
            : base("Frm_PlayManagement", "播放管理")
        {
            _playManager = playManager;
            playManager.SetSyncPlayEvent += CommandAnswered;
            FormClosed += (s, e) => playManager.SetSyncPlayEvent -= CommandAnswered;
            listView_Client.CheckBoxes = true;
            listView_Client.ItemChecked += (s, e) =>
            {
                if (!_isFilling)
                {
                    _clientDic[(string)e.Item.Tag].ClientInfo.IsSyncPlay = e.Item.Checked;
                }
            };
            panel_Operate.Controls.Add(MakeButton("button_ApplySyncPlay", "应用同步播放", (s, e) => ApplySyncPlay()));
        }

        /// <summary>Replaces the players shown (groups and sort orders are not used here).</summary>
        public void UpdateAllClientInfo(ClientSortType allSortType, List<string> groupNameList,
            IDictionary<string, ClientSortType> groupSortDic, Dictionary<string, ClientStatusInfo> clientStatusDic)
        {
            UpdateAllClientInfo(clientStatusDic);
        }

        /// <summary>Checks the players that play in sync.</summary>
        protected override void FillClientItem(ListViewItem item, ClientStatusInfo info)
        {
            item.Checked = info.ClientInfo.IsSyncPlay;
        }

        /// <summary>Reports every player's sync-play box and tells the selected players theirs.</summary>
        private void ApplySyncPlay()
        {
            Dictionary<string, bool> syncPlayDic = new Dictionary<string, bool>();
            foreach (ClientStatusInfo info in _clientDic.Values)
            {
                syncPlayDic[info.ClientInfo.SystemInfo.MAC] = info.ClientInfo.IsSyncPlay;
            }
            if (SyncPlayInfoChangedEvent != null)
            {
                SyncPlayInfoChangedEvent(this, new SysncPlayInfoChangedEventArgs(syncPlayDic));
            }
            SendToSelectedClients(mac => _playManager.SetSyncPlay(mac, syncPlayDic[mac]));
        }
    }
}
