using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Nova.Pluto.PlutoManager.Common;
using Nova.Pluto.PlutoManager.Common.ClientManagement;
using Nova.Resource.Language;
using Nova.Windows.Forms;
using PlutoManager;

namespace Nova.Pluto.PlutoManager.UI
{
    /// <summary>
    /// Client management window: the players by group, with add, refresh, rename, new group, move
    /// to a group, per-group sort and delete. It keeps its own copies of the players and groups
    /// and reports each change through its events.
    /// </summary>
    public class Frm_ClientManager : Form
    {
        /// <summary>
        /// The last search used to add players; the add dialog starts from it.
        /// </summary>
        public static SearchClientsInfo CurSearchClientsInfo;

        /// <summary>Raised with all players and groups after players or a group are deleted.</summary>
        public event AllClientIsChangedEventHandler AllClientInfoIsChanged;
        /// <summary>Raised with a player whose groups changed (moved to a group).</summary>
        public event OneClientInfoIsChangedEventHandler OneClientInfoIsChanged;
        /// <summary>Raised when a new empty group is made.</summary>
        public event AddOneEmptyGroupEventHandler AddOneEmptyGroup;
        /// <summary>Raised before an add search, with the group the found players join.</summary>
        public event AddNetClientNotifyEventHandler AddNetClientNotify;
        /// <summary>Raised when the sort order of a group changes.</summary>
        public event OneGroupClientSortTypeChangedEventHandler OneGroupSortTypeChanged;
        /// <summary>Raised with the selected players to refresh (connect again).</summary>
        public event OperateSelectedClientEventHandler RefreshSelectClientEvent;
        /// <summary>Raised with the search chosen in the add dialog.</summary>
        public event AddClientEventHandler AddClientEvent;
        /// <summary>Raised with the MAC of the player to rename.</summary>
        public event RenameClientEventHandler RenameClientEvent;

        /// <summary>The comparers of the sort orders, by ClientSortType value (also the sort picker's order).</summary>
        private static readonly IComparer<ClientCommonInfo>[] Comparers =
            { ClientSort.ByNameOrderSort, ClientSort.ByNameDescSort, ClientSort.ByIPOrderSort, ClientSort.ByIPDescSort };

        private Dictionary<string, ClientStatusInfo> _clientDic = new Dictionary<string, ClientStatusInfo>();
        private List<string> _groupNameList = new List<string>();
        private Dictionary<string, ClientSortType> _groupSortDic = new Dictionary<string, ClientSortType>();
        private ClientSortType _allSortType = ClientSortType.ByNameOrder;
        private List<string> _groupKeys = new List<string>();
        private Hashtable _langTable = new Hashtable();
        private string _langFile = "";
        private Font _curFont;
        private bool _isFilling;

        private ListBox listBox_Group;
        private ListView listView_Client;
        private ComboBox comboBox_Sort;
        private ComboBox comboBox_MoveTo;
        private TextBox textBox_GroupName;

        /// <summary>
        /// Builds the window.
        /// </summary>
        public Frm_ClientManager()
        {
            Name = "Frm_ClientManager";
            Text = "终端管理";
            ClientSize = new Size(640, 410);
            StartPosition = FormStartPosition.Manual;

            listBox_Group = new ListBox { Name = "listBox_Group", Location = new Point(8, 8), Size = new Size(150, 330) };
            listBox_Group.SelectedIndexChanged += (s, e) => FillClientList();
            listView_Client = new ListView
            {
                Name = "listView_Client", Location = new Point(166, 8), Size = new Size(466, 330),
                View = View.Details, FullRowSelect = true, HideSelection = false, SmallImageList = new ImageList()
            };
            listView_Client.Columns.Add("名称", 240);
            listView_Client.Columns.Add("IP", 200);
            comboBox_Sort = new ComboBox { Name = "comboBox_Sort", DropDownStyle = ComboBoxStyle.DropDownList, Width = 120, ItemHeight = 18 };
            comboBox_Sort.SelectedIndexChanged += (s, e) => ChangeGroupSortType();
            comboBox_MoveTo = new ComboBox { Name = "comboBox_MoveTo", DropDownStyle = ComboBoxStyle.DropDownList, Width = 120, ItemHeight = 18 };
            textBox_GroupName = new TextBox { Name = "textBox_GroupName", Width = 120 };

            FlowLayoutPanel row1 = new FlowLayoutPanel { Location = new Point(8, 344), Size = new Size(630, 30) };
            row1.Controls.Add(Frm_ClientListBase.MakeButton("button_Add", "添加终端", (s, e) => OpenAddClientFrm(this, _groupNameList, CurSearchClientsInfo)));
            row1.Controls.Add(Frm_ClientListBase.MakeButton("button_Refresh", "刷新", (s, e) => RefreshSelectedClients()));
            row1.Controls.Add(Frm_ClientListBase.MakeButton("button_Rename", "重命名", (s, e) => RenameSelectedClient()));
            row1.Controls.Add(Frm_ClientListBase.MakeButton("button_Delete", "删除终端", (s, e) => DeleteSelectedClients()));
            row1.Controls.Add(new Label { Name = "label_Sort", Text = "排序:", AutoSize = true, Margin = new Padding(8, 8, 0, 0) });
            row1.Controls.Add(comboBox_Sort);
            FlowLayoutPanel row2 = new FlowLayoutPanel { Location = new Point(8, 376), Size = new Size(630, 30) };
            row2.Controls.Add(textBox_GroupName);
            row2.Controls.Add(Frm_ClientListBase.MakeButton("button_NewGroup", "新建分组", (s, e) => AddGroup(textBox_GroupName.Text.Trim())));
            row2.Controls.Add(Frm_ClientListBase.MakeButton("button_DeleteGroup", "删除分组", (s, e) => DeleteCurrentGroup()));
            row2.Controls.Add(comboBox_MoveTo);
            row2.Controls.Add(Frm_ClientListBase.MakeButton("button_Move", "移动到分组", (s, e) => MoveSelectedClients(comboBox_MoveTo.SelectedIndex < 0 ? null : _groupKeys[comboBox_MoveTo.SelectedIndex])));
            Controls.AddRange(new System.Windows.Forms.Control[] { listBox_Group, listView_Client, row1, row2 });
            FillGroupList();
        }

        #region Called by the main window

        /// <summary>
        /// Replaces the players, groups and sort orders shown.
        /// </summary>
        public void UpdateAllClientInfo(ClientSortType allSortType, List<string> groupNameList,
            IDictionary<string, ClientSortType> groupSortDic, Dictionary<string, ClientStatusInfo> clientStatusDic)
        {
            _allSortType = allSortType;
            _groupNameList = groupNameList == null ? new List<string>() : new List<string>(groupNameList);
            _groupSortDic = groupSortDic == null ? new Dictionary<string, ClientSortType>() : new Dictionary<string, ClientSortType>(groupSortDic);
            _clientDic = ClientStatusInfo.CopyValidByMac(clientStatusDic);
            FillGroupList();
        }

        /// <summary>
        /// Adds a newly found player; selects it when isSelected.
        /// </summary>
        public void AddOneClient(ClientStatusInfo clientInfo, bool isSelected)
        {
            UpdateOneClientInfo(clientInfo, true, isSelected);
        }

        /// <summary>
        /// Stores a player's new state (adding it when unknown); selects it when isSelected.
        /// </summary>
        public void UpdateOneClientInfo(ClientStatusInfo clientInfo, bool isAddClient, bool isSelected)
        {
            if (!ClientStatusInfo.DetectClientInfoIsValid(clientInfo))
            {
                return;
            }
            string mac = clientInfo.ClientInfo.SystemInfo.MAC;
            _clientDic[mac] = (ClientStatusInfo)clientInfo.Clone();
            FillGroupList();
            if (isSelected)
            {
                foreach (ListViewItem item in listView_Client.Items)
                {
                    item.Selected = (string)item.Tag == mac;
                }
            }
        }

        /// <summary>
        /// Shows every player as offline.
        /// </summary>
        public void DisconnectAllClient()
        {
            ClientStatusInfo.SetOffLine(_clientDic.Values);
            FillClientList();
        }

        /// <summary>
        /// Turns players found by an earlier search back into available ones.
        /// </summary>
        public void ResetSearchedClientStatus()
        {
            ClientStatusInfo.ResetSearched(_clientDic.Values);
            FillClientList();
        }

        /// <summary>
        /// Clears the selection of the player list.
        /// </summary>
        public void ClearSelectedClient()
        {
            listView_Client.SelectedItems.Clear();
        }

        /// <summary>
        /// Releases the players held and disposes the window.
        /// </summary>
        public void DisposeFrmInfo()
        {
            _clientDic.Clear();
            if (!IsDisposed)
            {
                Dispose();
            }
        }

        /// <summary>
        /// Sets the texts from the client management language file.
        /// </summary>
        public void UpdateLanguage(string langFile)
        {
            _langFile = langFile;
            MultiLanguageUtils.UpdateLanguage(langFile, this);
            _langTable = new Hashtable();
            MultiLanguageUtils.ReadLanguageResource(langFile, Name, ref _langTable);
            listView_Client.Columns[0].Text = GetText("ColumnName", "名称");
            listView_Client.Columns[1].Text = GetText("ColumnIP", "IP");
            FillGroupList();
        }

        /// <summary>
        /// Sets the font of the window and its controls.
        /// </summary>
        public void UpdateFont(Font font)
        {
            _curFont = font;
            FontAdjuster.UpdateCtrlFont(this, font, AutoScaleMode.None);
        }

        /// <summary>
        /// Opens the add dialog (single IP, IP range or whole segment, into a group) starting from
        /// searchInfo; on OK remembers the search and raises AddNetClientNotify and AddClientEvent,
        /// with parentForm as the form that shows the search.
        /// </summary>
        public void OpenAddClientFrm(Form parentForm, List<string> groupNameList, SearchClientsInfo searchInfo)
        {
            SearchClientsInfo newInfo;
            using (Frm_AddClient addFrm = new Frm_AddClient(groupNameList, searchInfo ?? CurSearchClientsInfo))
            {
                addFrm.UpdateLanguage(_langFile);
                if (_curFont != null)
                {
                    addFrm.UpdateFont(_curFont);
                }
                if (addFrm.ShowDialog(parentForm) != DialogResult.OK)
                {
                    return;
                }
                newInfo = addFrm.SearchInfo;
            }

            CurSearchClientsInfo = newInfo;
            AddNetClientNotify?.Invoke(this, new AddNetClientNotifyEventArgs(
                newInfo.CurSearchType == SearchClientsType.ByEntireNetSegment, newInfo.AddClientGroupKey));
            AddClientEvent?.Invoke(this, new AddClientEventArgs(newInfo, parentForm));
        }

        #endregion

        #region Actions of the window

        private string CurGroupKey
        {
            get { return listBox_Group.SelectedIndex < 0 ? "" : _groupKeys[listBox_Group.SelectedIndex]; }
        }

        private List<ClientStatusInfo> GetSelectedClients()
        {
            List<ClientStatusInfo> list = new List<ClientStatusInfo>();
            foreach (ListViewItem item in listView_Client.SelectedItems)
            {
                list.Add(_clientDic[(string)item.Tag]);
            }
            return list;
        }

        private void RefreshSelectedClients()
        {
            List<ClientStatusInfo> list = GetSelectedClients();
            if (list.Count > 0)
            {
                RefreshSelectClientEvent?.Invoke(this, new OperateSelectedClientEventArgs(list));
            }
        }

        private void RenameSelectedClient()
        {
            if (listView_Client.SelectedItems.Count == 1)
            {
                RenameClientEvent?.Invoke(this, new RenameClientEventArgs((string)listView_Client.SelectedItems[0].Tag));
            }
        }

        /// <summary>
        /// Makes a new empty group; an empty or existing name is refused.
        /// </summary>
        private void AddGroup(string groupName)
        {
            if (groupName == "" || _groupKeys.Contains(groupName))
            {
                ShowMessage(GetText("GroupNameInvalid", "分组名称为空或已存在!"));
                return;
            }
            _groupNameList.Add(groupName);
            textBox_GroupName.Text = "";
            FillGroupList();
            AddOneEmptyGroup?.Invoke(this, new AddOneEmptyGroupEventArgs(groupName));
        }

        /// <summary>
        /// Moves the selected players from the shown group to targetGroup ("" = no group).
        /// </summary>
        private void MoveSelectedClients(string targetGroup)
        {
            string curGroup = CurGroupKey;
            if (targetGroup == null || targetGroup == curGroup)
            {
                return;
            }
            foreach (ClientStatusInfo info in GetSelectedClients())
            {
                List<string> groups = info.ClientInfo.GroupNameList ?? new List<string>();
                groups.Remove(curGroup);
                if (!groups.Contains(targetGroup))
                {
                    groups.Add(targetGroup);
                }
                if (targetGroup != "")
                {
                    groups.Remove("");
                }
                info.ClientInfo.GroupNameList = groups;
                OneClientInfoIsChanged?.Invoke(this, new OneClientInfoIsChangedEventArgs((ClientStatusInfo)info.Clone()));
            }
            FillClientList();
        }

        private void DeleteSelectedClients()
        {
            List<ClientStatusInfo> list = GetSelectedClients();
            if (list.Count == 0)
            {
                return;
            }
            foreach (ClientStatusInfo info in list)
            {
                _clientDic.Remove(info.ClientInfo.SystemInfo.MAC);
            }
            RaiseAllClientInfoIsChanged();
        }

        /// <summary>
        /// Deletes the shown group; its players stay, without that group.
        /// </summary>
        private void DeleteCurrentGroup()
        {
            string group = CurGroupKey;
            if (group == "")
            {
                return;
            }
            _groupNameList.Remove(group);
            foreach (ClientStatusInfo info in _clientDic.Values)
            {
                List<string> groups = info.ClientInfo.GroupNameList;
                if (groups != null && groups.Remove(group) && groups.Count == 0)
                {
                    groups.Add("");
                }
            }
            RaiseAllClientInfoIsChanged();
        }

        private void RaiseAllClientInfoIsChanged()
        {
            FillGroupList();
            Dictionary<string, ClientStatusInfo> newDic = new Dictionary<string, ClientStatusInfo>();
            foreach (KeyValuePair<string, ClientStatusInfo> pair in _clientDic)
            {
                newDic.Add(pair.Key, (ClientStatusInfo)pair.Value.Clone());
            }
            AllClientInfoIsChanged?.Invoke(this, new AllClientInfoIsChangedEventArgs(newDic, _groupKeys.FindAll(g => g != "")));
        }

        private void ChangeGroupSortType()
        {
            if (_isFilling || comboBox_Sort.SelectedIndex < 0)
            {
                return;
            }
            string group = CurGroupKey;
            ClientSortType sortType = (ClientSortType)comboBox_Sort.SelectedIndex;
            _groupSortDic[group] = sortType;
            FillClientList();
            OneGroupSortTypeChanged?.Invoke(this, new OneGroupClientSortTypeChangedEventArgs(group, sortType));
        }

        #endregion

        #region Lists

        /// <summary>
        /// Rebuilds the group list ("" first for players without a group, then the known groups and
        /// any group a player names), keeping the shown group.
        /// </summary>
        private void FillGroupList()
        {
            string curGroup = CurGroupKey;
            _groupKeys = new List<string> { "" };
            foreach (string group in _groupNameList)
            {
                if (!_groupKeys.Contains(group))
                {
                    _groupKeys.Add(group);
                }
            }
            foreach (ClientStatusInfo info in _clientDic.Values)
            {
                foreach (string group in info.ClientInfo.GroupNameList ?? new List<string>())
                {
                    if (!_groupKeys.Contains(group))
                    {
                        _groupKeys.Add(group);
                    }
                }
            }

            _isFilling = true;
            listBox_Group.Items.Clear();
            comboBox_MoveTo.Items.Clear();
            foreach (string group in _groupKeys)
            {
                string text = group == "" ? StaticString.DefaultGroupName : group;
                listBox_Group.Items.Add(text);
                comboBox_MoveTo.Items.Add(text);
            }
            comboBox_Sort.Items.Clear();
            comboBox_Sort.Items.AddRange(new object[] { GetText("ByNameOrder", "按名称升序"), GetText("ByNameDesc", "按名称降序"),
                GetText("ByIPOrder", "按IP升序"), GetText("ByIPDesc", "按IP降序") });
            _isFilling = false;
            listBox_Group.SelectedIndex = Math.Max(0, _groupKeys.IndexOf(curGroup));
            FillClientList();
        }

        /// <summary>
        /// Shows the players of the shown group, in the group's sort order, keeping the selection.
        /// </summary>
        private void FillClientList()
        {
            string group = CurGroupKey;
            ClientSortType sortType;
            if (!_groupSortDic.TryGetValue(group, out sortType))
            {
                sortType = _allSortType;
            }
            List<ClientStatusInfo> list = new List<ClientStatusInfo>();
            foreach (ClientStatusInfo info in _clientDic.Values)
            {
                List<string> groups = info.ClientInfo.GroupNameList;
                if ((groups == null || groups.Count == 0) ? group == "" : groups.Contains(group))
                {
                    list.Add(info);
                }
            }
            list.Sort((a, b) => Comparers[(int)sortType].Compare(a.ClientInfo, b.ClientInfo));

            List<string> selectedMacs = new List<string>();
            foreach (ListViewItem item in listView_Client.SelectedItems)
            {
                selectedMacs.Add((string)item.Tag);
            }
            listView_Client.BeginUpdate();
            listView_Client.Items.Clear();
            foreach (ClientStatusInfo info in list)
            {
                ListViewItem item = Frm_ClientListBase.MakeClientItem(listView_Client, info);
                listView_Client.Items.Add(item);
                item.Selected = selectedMacs.Contains(info.ClientInfo.SystemInfo.MAC);
            }
            listView_Client.EndUpdate();

            _isFilling = true;
            comboBox_Sort.SelectedIndex = (int)sortType;
            _isFilling = false;
        }

        #endregion

        private string GetText(string key, string defaultText)
        {
            return UpdateLanguageInfo.GetLangControlText(_langTable, key, defaultText);
        }

        private void ShowMessage(string message)
        {
            CustomMessageBox.ShowTopMostCustomMessageBox(this, message, "", MessageBoxButtons.OK, MessageBoxIconType.Warning);
        }
    }
}
