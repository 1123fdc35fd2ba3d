/*
 * The detail view control: it draws the players held in the base class's _clientDic into a grouped
 * ListView and turns toolbar clicks into events. Data arrives through UpdateAllClientInfo or
 * AddOneGroup. RefreshView rebuilds every group and row from scratch and keeps the selection by
 * MAC. Each row holds its player's MAC in Tag, which GetSelectedClients uses to map rows back to
 * ClientStatusInfo objects. The status icons live in one ImageList keyed by status name, which
 * this control creates and disposes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Nova.Pluto.PlutoManager.Common;
using Nova.Pluto.PlutoManager.UI;
using Nova.Pluto.SDK;
using Nova.Resource.Language;
using Nova.Windows.Forms;

namespace PlutoManager
{
    /// <summary>
    /// 终端排序通知事件
    /// </summary>
    public delegate void AllClientSortNotifyEventHandler(object sender, ClientSortNotifyEventArgs e);

    /// <summary>
    /// The main window's detail view: the players in their groups (name, IP, MAC, status icon),
    /// with multi-select and a command bar that raises each event with the selected players.
    /// </summary>
    public class UC_ClientListView : UC_ClientViewBase
    {
        /// <summary>
        /// Named groups are listed even when they have no players. The default "" group is always
        /// added separately by RefreshView.
        /// </summary>
        private List<string> _groupNameList = new List<string>();
        private ListView _listView;
        private ImageList _statusImageList;
        private ToolStrip _toolStrip;
        /// <summary>
        /// Holds only the IP text; the "服务器IP:" title is a separate label.
        /// </summary>
        private ToolStripStatusLabel _serverIPLabel;

        /// <summary>
        /// 刷新选中终端事件
        /// </summary>
        public event OperateSelectedClientEventHandler RefreshSelectedClientEvent;

        /// <summary>
        /// 立即重启选中终端事件
        /// </summary>
        public event OperateSelectedClientEventHandler RestartSelectedClientEvent;

        /// <summary>
        /// 修改选中终端IP事件
        /// </summary>
        public event OperateSelectedClientEventHandler ModifyIPSelectedClientEvent;

        /// <summary>
        /// 重命名终端事件
        /// </summary>
        public event RenameClientEventHandler RenameClientEvent;

        /// <summary>
        /// 修改终端分组事件
        /// </summary>
        public event EventHandler ModifyClientGroupEvent;

        /// <summary>
        /// 点击添加终端事件
        /// </summary>
        public event EventHandler ClickToAddClientEvent;

        /// <summary>
        /// 配置服务器事件
        /// </summary>
        public event EventHandler ConfigServerEvent;

        /// <summary>
        /// 终端排序通知事件
        /// </summary>
        public event AllClientSortNotifyEventHandler AllClientSortNotifyEvent;

        /// <summary>
        /// 退出查看详细事件
        /// </summary>
        public event EventHandler ExitViewDetailEvent;

        /// <summary>
        /// 构造函数
        /// </summary>
        public UC_ClientListView()
        {
            Name = "UC_ClientListView";
            _statusImageList = new ImageList();
            _statusImageList.ColorDepth = ColorDepth.Depth32Bit;
            _statusImageList.ImageSize = new Size(16, 16);

            _listView = new ListView();
            _listView.Name = "ListView_Client";
            _listView.Dock = DockStyle.Fill;
            _listView.View = View.Details;
            _listView.FullRowSelect = true;
            _listView.MultiSelect = true;
            // HideSelection is false so the selected rows stay highlighted when focus moves to the
            // toolbar.
            _listView.HideSelection = false;
            _listView.ShowGroups = true;
            // The image list is attached before any rows exist, so the image keys resolve when
            // rows are added.
            _listView.SmallImageList = _statusImageList;
            // The column names also serve as the language keys in UpdateLanguage.
            _listView.Columns.Add("ColumnHeader_Name", "名称", 180);
            _listView.Columns.Add("ColumnHeader_IP", "IP", 130);
            _listView.Columns.Add("ColumnHeader_MAC", "MAC", 150);

            _toolStrip = new ToolStrip();
            _toolStrip.Name = "ToolStrip_ClientList";
            _toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            // The anonymous delegate reads the event field at click time, so handlers attached
            // after construction are still called.
            AddButton("ToolStripButton_Refresh", "刷新", delegate { RaiseSelected(RefreshSelectedClientEvent); });
            AddButton("ToolStripButton_Restart", "立即重启", delegate { RaiseSelected(RestartSelectedClientEvent); });
            AddButton("ToolStripButton_Rename", "重命名", delegate
            {
                // Rename acts only on the first selected player in list order, and does nothing
                // when no player is selected or no handler is attached.
                List<ClientStatusInfo> selected = GetSelectedClients();
                if (selected.Count > 0 && RenameClientEvent != null)
                {
                    RenameClientEvent(this, new RenameClientEventArgs(selected[0].ClientInfo.SystemInfo.MAC));
                }
            });
            AddButton("ToolStripButton_ModifyIP", "修改IP", delegate { RaiseSelected(ModifyIPSelectedClientEvent); });
            // These events carry no players, only the sender.
            AddButton("ToolStripButton_ModifyGroup", "修改分组", delegate { Raise(ModifyClientGroupEvent); });
            AddButton("ToolStripButton_AddClient", "添加终端", delegate { Raise(ClickToAddClientEvent); });
            AddButton("ToolStripButton_ConfigServer", "配置服务器", delegate { Raise(ConfigServerEvent); });

            ToolStripDropDownButton sortButton = new ToolStripDropDownButton("排序");
            sortButton.Name = "ToolStripDropDownButton_Sort";
            AddSortItem(sortButton, "ToolStripMenuItem_ByNameOrder", "按名称升序", ClientSortType.ByNameOrder);
            AddSortItem(sortButton, "ToolStripMenuItem_ByNameDesc", "按名称降序", ClientSortType.ByNameDesc);
            AddSortItem(sortButton, "ToolStripMenuItem_ByIPOrder", "按IP升序", ClientSortType.ByIPOrder);
            AddSortItem(sortButton, "ToolStripMenuItem_ByIPDesc", "按IP降序", ClientSortType.ByIPDesc);
            _toolStrip.Items.Add(sortButton);

            ToolStripButton backButton = AddButton("ToolStripButton_Back", "返回", delegate { Raise(ExitViewDetailEvent); });
            backButton.Alignment = ToolStripItemAlignment.Right;

            StatusStrip statusStrip = new StatusStrip();
            statusStrip.Name = "StatusStrip_ClientList";
            statusStrip.SizingGrip = false;
            ToolStripStatusLabel serverIPTitle = new ToolStripStatusLabel("服务器IP:");
            serverIPTitle.Name = "ToolStripStatusLabel_ServerIPTitle";
            _serverIPLabel = new ToolStripStatusLabel();
            _serverIPLabel.Name = "ToolStripStatusLabel_ServerIP";
            statusStrip.Items.Add(serverIPTitle);
            statusStrip.Items.Add(_serverIPLabel);

            // Controls dock from the last added to the first, so the strips take their edges first
            // and the fill-docked list, added first, gets the space that remains.
            Controls.Add(_listView);
            Controls.Add(_toolStrip);
            Controls.Add(statusStrip);
            // Draws the empty default group before any data arrives.
            RefreshView();
        }

        private ToolStripButton AddButton(string name, string text, EventHandler onClick)
        {
            ToolStripButton button = new ToolStripButton(text);
            button.Name = name;
            button.DisplayStyle = ToolStripItemDisplayStyle.Text;
            button.Click += onClick;
            _toolStrip.Items.Add(button);
            return button;
        }

        private void AddSortItem(ToolStripDropDownButton sortButton, string name, string text, ClientSortType sortType)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text);
            item.Name = name;
            item.Click += delegate
            {
                if (AllClientSortNotifyEvent != null)
                {
                    // Each menu item captures its own sortType. The view does not sort anything
                    // itself; it only raises the event.
                    AllClientSortNotifyEvent(this, new ClientSortNotifyEventArgs(sortType));
                }
            };
            sortButton.DropDownItems.Add(item);
        }

        /// <summary>
        /// Raises a command event with the selected players (an empty list when none is selected).
        /// </summary>
        private void RaiseSelected(OperateSelectedClientEventHandler handler)
        {
            // The handler is passed in as a value, so the null check and the call use the same
            // delegate.
            if (handler != null)
            {
                handler(this, new OperateSelectedClientEventArgs(GetSelectedClients()));
            }
        }

        /// <summary>
        /// The selected players, each once, in list order.
        /// </summary>
        private List<ClientStatusInfo> GetSelectedClients()
        {
            List<ClientStatusInfo> selected = new List<ClientStatusInfo>();
            foreach (ListViewItem item in _listView.SelectedItems)
            {
                ClientStatusInfo clientInfo;
                // A player in several groups has one row per group, so the Contains check keeps it
                // in the list once. A Tag whose MAC is no longer in _clientDic is skipped.
                if (_clientDic.TryGetValue((string)item.Tag, out clientInfo) && !selected.Contains(clientInfo))
                {
                    selected.Add(clientInfo);
                }
            }
            return selected;
        }

        /// <summary>
        /// Replaces the groups and the held players.
        /// </summary>
        public void UpdateAllClientInfo(List<string> groupNameList, Dictionary<string, ClientStatusInfo> clientStatusDic)
        {
            // The list is copied so later changes to the caller's list do not reach this view.
            // Null means no named groups.
            _groupNameList = groupNameList == null ? new List<string>() : new List<string>(groupNameList);
            SetAllClient(clientStatusDic);
        }

        /// <summary>
        /// Adds an empty group.
        /// </summary>
        public void AddOneGroup(string groupName)
        {
            // A duplicate name is ignored and causes no redraw.
            if (!_groupNameList.Contains(groupName))
            {
                _groupNameList.Add(groupName);
                RefreshView();
            }
        }

        /// <summary>
        /// Shows the IPs the server listens on.
        /// </summary>
        public void UpdateCurIPInfo(List<ServerParameter> serverInfoList)
        {
            _serverIPLabel.Text = JoinServerIP(serverInfoList);
        }

        /// <summary>
        /// Sets the texts from the section of the language file named after this control; the
        /// column headers use the keys of their names.
        /// </summary>
        public void UpdateLanguage(string langFile)
        {
            MultiLanguageUtils.UpdateLanguage(langFile, this);
            Hashtable langHashTable = null;
            // Reads the language section named after this control's Name.
            MultiLanguageUtils.ReadLanguageResource(langFile, Name, ref langHashTable);
            foreach (ColumnHeader column in _listView.Columns)
            {
                column.Text = UpdateLanguageInfo.GetLangControlText(langHashTable, column.Name, column.Text);
            }
            // The default group's header follows the language.
            RefreshView();
        }

        /// <summary>
        /// Gives the view and everything on it the font.
        /// </summary>
        public void UpdateFont(Font font)
        {
            FontAdjuster.UpdateCtrlFont(this, font, AutoScaleMode.None);
        }

        /// <inheritdoc/>
        protected override void RefreshView()
        {
            // The selection is saved by MAC before the rows are cleared, so it survives the
            // rebuild.
            List<string> selectedMacs = new List<string>();
            foreach (ListViewItem item in _listView.SelectedItems)
            {
                selectedMacs.Add((string)item.Tag);
            }

            // BeginUpdate suppresses repainting until EndUpdate, so the rebuild draws only once.
            _listView.BeginUpdate();
            _listView.Items.Clear();
            _listView.Groups.Clear();
            // The default group is always created first, even when empty, and the named groups
            // follow in list order. GetGroup returns the existing group for a duplicate name.
            GetGroup("");
            foreach (string groupName in _groupNameList)
            {
                GetGroup(groupName);
            }
            foreach (ClientStatusInfo clientInfo in _clientDic.Values)
            {
                PlutoSystemInfo systemInfo = clientInfo.ClientInfo.SystemInfo;
                string imageKey = GetImageKey(clientInfo.StatusType);
                List<string> groupList = clientInfo.ClientInfo.GroupNameList;
                // A player with no groups, or a null group list, is shown in the default group.
                if (groupList == null || groupList.Count == 0)
                {
                    groupList = new List<string>();
                    groupList.Add("");
                }
                // A player in several groups shows once in each.
                foreach (string groupName in groupList)
                {
                    // If no image could be loaded for this key, the row shows no icon.
                    ListViewItem item = new ListViewItem(new string[] { systemInfo.Name, systemInfo.IP, systemInfo.MAC }, imageKey);
                    item.Tag = systemInfo.MAC;
                    // A group name not in _groupNameList is created here and placed after the
                    // listed groups.
                    item.Group = GetGroup(groupName);
                    _listView.Items.Add(item);
                    // Every row of a player that was selected before is selected again.
                    item.Selected = selectedMacs.Contains(systemInfo.MAC);
                }
            }
            _listView.EndUpdate();
        }

        /// <summary>
        /// The list's group for a group name ("" is the default group), made when missing.
        /// </summary>
        private ListViewGroup GetGroup(string groupName)
        {
            string key = groupName ?? "";
            // Looks the group up by its key; a null result means it has not been created yet.
            ListViewGroup group = _listView.Groups[key];
            if (group == null)
            {
                // The header text is taken when the group is created, which is why UpdateLanguage
                // calls RefreshView to rebuild the groups.
                group = new ListViewGroup(key, key == "" ? StaticString.DefaultGroupName : key);
                _listView.Groups.Add(group);
            }
            return group;
        }

        /// <summary>
        /// Key of the status icon in the image list, added on first use.
        /// </summary>
        private string GetImageKey(ClientStatusType statusType)
        {
            // The key is the status name, so all players with the same status share one image; two
            // Online players, for example, use one entry.
            string key = statusType.ToString();
            if (!_statusImageList.Images.ContainsKey(key))
            {
                Image image = StaticFunction.GetStatusImage(statusType);
                if (image != null)
                {
                    // When no image is returned, the key is still returned, with no image stored
                    // under it.
                    _statusImageList.Images.Add(key, image);
                }
            }
            return key;
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The image list is created by this control and disposed here; the ListView only
                // holds a reference to it.
                _statusImageList.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
