using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Nova.Pluto.PlutoManager.Common;
using Nova.Resource.Language;
using Nova.Windows.Forms;
using PlutoManager;

namespace Nova.Pluto.PlutoManager.UI
{
    /// <summary>
    /// Common part of the module windows: the players handed over by the main window (name, IP,
    /// status icon), a row of operations under them that starts with Refresh, the language texts
    /// and the font.
    /// </summary>
    public class Frm_ModuleBase : Form
    {
        /// <summary>Raised with the selected players to refresh (connect again).</summary>
        public event OperateSelectedClientEventHandler RefreshSelectClientEvent;

        /// <summary>The players, by MAC (copies).</summary>
        protected Dictionary<string, ClientStatusInfo> _clientDic = new Dictionary<string, ClientStatusInfo>();
        /// <summary>The players list.</summary>
        protected ListView listView_Client;
        /// <summary>The row of operations under the list.</summary>
        protected FlowLayoutPanel panel_Operate;
        /// <summary>True while the list is being redrawn (its check events are not the user's).</summary>
        protected bool _isFilling;

        private Hashtable _langTable = new Hashtable();

        /// <summary>Builds an empty module window with the given Name (its language section) and title.</summary>
        protected Frm_ModuleBase(string name, string text)
        {
            Name = name;
            Text = text;
            ClientSize = new Size(660, 420);
            StartPosition = FormStartPosition.Manual;
            listView_Client = new ListView
            {
                Name = "listView_Client", Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true,
                HideSelection = false, SmallImageList = new ImageList()
            };
            listView_Client.Columns.Add("名称", 200);
            listView_Client.Columns.Add("IP", 140);
            panel_Operate = new FlowLayoutPanel { Name = "panel_Operate", Dock = DockStyle.Bottom, AutoSize = true };
            panel_Operate.Controls.Add(MakeButton("button_Refresh", "刷新", (s, e) => RefreshSelectedClients()));
            Controls.Add(listView_Client);
            Controls.Add(panel_Operate);
        }

        /// <summary>Replaces the players shown.</summary>
        public void UpdateAllClientInfo(Dictionary<string, ClientStatusInfo> clientStatusDic)
        {
            _clientDic = new Dictionary<string, ClientStatusInfo>();
            if (clientStatusDic != null)
            {
                foreach (ClientStatusInfo info in clientStatusDic.Values)
                {
                    if (ClientStatusInfo.DetectClientInfoIsValid(info))
                    {
                        _clientDic[info.ClientInfo.SystemInfo.MAC] = (ClientStatusInfo)info.Clone();
                    }
                }
            }
            FillClientList();
        }

        /// <summary>Adds a newly found player.</summary>
        public void AddOneClient(ClientStatusInfo clientInfo)
        {
            UpdateOneClientInfo(clientInfo);
        }

        /// <summary>Stores a player's new state, adding it when unknown.</summary>
        public void UpdateOneClientInfo(ClientStatusInfo clientInfo)
        {
            if (ClientStatusInfo.DetectClientInfoIsValid(clientInfo))
            {
                _clientDic[clientInfo.ClientInfo.SystemInfo.MAC] = (ClientStatusInfo)clientInfo.Clone();
                FillClientList();
            }
        }

        /// <summary>Shows every player as offline.</summary>
        public void DisconnectAllClient()
        {
            foreach (ClientStatusInfo info in _clientDic.Values)
            {
                info.StatusType = ClientStatusType.OffLine;
            }
            FillClientList();
        }

        /// <summary>Releases the players held (the window may already be closed).</summary>
        public void DisposeFrmInfo()
        {
            _clientDic.Clear();
        }

        /// <summary>Sets the texts from a language file (section named after the window).</summary>
        public void UpdateLanguage(string langFile)
        {
            MultiLanguageUtils.UpdateLanguage(langFile, this);
            MultiLanguageUtils.ReadLanguageResource(langFile, Name, ref _langTable);
            listView_Client.Columns[0].Text = GetText("ColumnName", "名称");
            listView_Client.Columns[1].Text = GetText("ColumnIP", "IP");
            UpdateItemTexts();
        }

        /// <summary>Sets the font of the window and its controls.</summary>
        public void UpdateFont(Font font)
        {
            FontAdjuster.UpdateCtrlFont(this, font, AutoScaleMode.None);
        }

        /// <summary>Sets the texts that are not controls (list columns, picker items) after a language change.</summary>
        protected virtual void UpdateItemTexts()
        {
        }

        /// <summary>Sets a player's own cells and check box after name and IP.</summary>
        protected virtual void FillClientItem(ListViewItem item, ClientStatusInfo info)
        {
        }

        /// <summary>Redraws the players list, keeping the selection.</summary>
        protected void FillClientList()
        {
            List<string> selected = new List<string>();
            foreach (ListViewItem item in listView_Client.SelectedItems)
            {
                selected.Add((string)item.Tag);
            }
            _isFilling = true;
            listView_Client.BeginUpdate();
            listView_Client.Items.Clear();
            foreach (ClientStatusInfo info in _clientDic.Values)
            {
                string key = info.StatusType.ToString();
                Image image = StaticFunction.GetStatusImage(info.StatusType);
                if (image != null && !listView_Client.SmallImageList.Images.ContainsKey(key))
                {
                    listView_Client.SmallImageList.Images.Add(key, image);
                }
                ListViewItem item = new ListViewItem(new string[] { info.ClientInfo.SystemInfo.Name, info.ClientInfo.SystemInfo.IP });
                item.Tag = info.ClientInfo.SystemInfo.MAC;
                item.ImageKey = key;
                FillClientItem(item, info);
                listView_Client.Items.Add(item);
                item.Selected = selected.Contains(info.ClientInfo.SystemInfo.MAC);
            }
            listView_Client.EndUpdate();
            _isFilling = false;
        }

        /// <summary>The players selected in the list.</summary>
        protected List<ClientStatusInfo> GetSelectedClients()
        {
            List<ClientStatusInfo> list = new List<ClientStatusInfo>();
            foreach (ListViewItem item in listView_Client.SelectedItems)
            {
                list.Add(_clientDic[(string)item.Tag]);
            }
            return list;
        }

        /// <summary>Asks the main window to connect the selected players again.</summary>
        protected void RefreshSelectedClients()
        {
            if (RefreshSelectClientEvent != null)
            {
                RefreshSelectClientEvent(this, new OperateSelectedClientEventArgs(GetSelectedClients()));
            }
        }

        /// <summary>A text of the window's language section, or the default.</summary>
        protected string GetText(string key, string defaultText)
        {
            return UpdateLanguageInfo.GetLangControlText(_langTable, key, defaultText);
        }

        /// <summary>A picker of this machine's time zones with the zone of the given id chosen.</summary>
        protected static ComboBox MakeTimeZonePicker(string zoneId)
        {
            ComboBox comboBox = new ComboBox { Name = "comboBox_TimeZone", DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
            foreach (TimeZoneInfo zone in TimeZoneInfo.GetSystemTimeZones())
            {
                comboBox.Items.Add(zone);
                if (zone.Id == zoneId)
                {
                    comboBox.SelectedItem = zone;
                }
            }
            return comboBox;
        }

        /// <summary>Sets the two items of a time source picker, keeping the choice.</summary>
        protected static void SetTimeSourceTexts(ComboBox comboBox, string localText, string netText)
        {
            int index = comboBox.SelectedIndex;
            comboBox.Items.Clear();
            comboBox.Items.Add(localText);
            comboBox.Items.Add(netText);
            comboBox.SelectedIndex = index;
        }

        /// <summary>
        /// Adds a row of a label, a read-only file path and a browse button under the others;
        /// returns the path box.
        /// </summary>
        protected TextBox AddFileRow(string labelName, string labelText, string path, string buttonName, EventHandler browse)
        {
            panel_Operate.SetFlowBreak(panel_Operate.Controls[panel_Operate.Controls.Count - 1], true);
            TextBox textBox = new TextBox { Name = labelName.Replace("label_", "textBox_"), Text = path, ReadOnly = true, Width = 300 };
            panel_Operate.Controls.Add(MakeLabel(labelName, labelText));
            panel_Operate.Controls.Add(textBox);
            panel_Operate.Controls.Add(MakeButton(buttonName, "...", browse));
            return textBox;
        }

        /// <summary>The file the user picks, or null when the user cancels.</summary>
        protected string BrowseFile()
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                return dialog.ShowDialog(this) == DialogResult.OK ? dialog.FileName : null;
            }
        }

        /// <summary>Makes a button with a stable name.</summary>
        protected static Button MakeButton(string name, string text, EventHandler click)
        {
            Button button = new Button { Name = name, Text = text, AutoSize = true };
            button.Click += click;
            return button;
        }

        /// <summary>Makes a label with a stable name, aligned with the buttons of the row.</summary>
        protected static Label MakeLabel(string name, string text)
        {
            return new Label { Name = name, Text = text, AutoSize = true, Margin = new Padding(6, 8, 0, 0) };
        }
    }
}
