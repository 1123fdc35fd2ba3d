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
    /// Common part of the playlist windows: the players handed over by the main window (name, IP,
    /// status icon), the language texts, the font and the messages.
    /// </summary>
    public class Frm_PlayListBase : Form
    {
        /// <summary>The players, by MAC.</summary>
        protected Dictionary<string, ClientStatusInfo> _clientDic = new Dictionary<string, ClientStatusInfo>();
        /// <summary>The players list (with check boxes in the publish window).</summary>
        protected ListView listView_Client;

        private Hashtable _langTable = new Hashtable();
        private HashSet<string> _uncheckedMacs = new HashSet<string>();
        private bool _isFilling;

        /// <summary>Builds the players list; checkClients gives it check boxes.</summary>
        protected Frm_PlayListBase(bool checkClients)
        {
            listView_Client = new ListView
            {
                Name = "listView_Client", View = View.Details, FullRowSelect = true, HideSelection = false,
                CheckBoxes = checkClients, SmallImageList = new ImageList(), Dock = DockStyle.Right, Width = 240
            };
            listView_Client.Columns.Add("Name", 120);
            listView_Client.Columns.Add("IP", 110);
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

        /// <summary>Marks every player offline.</summary>
        public void DisconnectAllClient()
        {
            foreach (ClientStatusInfo info in _clientDic.Values)
            {
                info.StatusType = ClientStatusType.OffLine;
            }
            FillClientList();
        }

        /// <summary>Releases the players held.</summary>
        public virtual void DisposeFrmInfo()
        {
            _clientDic.Clear();
            FillClientList();
        }

        /// <summary>Sets the texts from a language file (section named after the window).</summary>
        public void UpdateLanguage(string langFile)
        {
            MultiLanguageUtils.UpdateLanguage(langFile, this);
            _langTable = new Hashtable();
            MultiLanguageUtils.ReadLanguageResource(langFile, Name, ref _langTable);
            listView_Client.Columns[0].Text = GetText("ColumnName", "Name");
            listView_Client.Columns[1].Text = GetText("ColumnIP", "IP");
        }

        /// <summary>Sets the font of the window and its controls.</summary>
        public void UpdateFont(Font font)
        {
            FontAdjuster.UpdateCtrlFont(this, font, AutoScaleMode.None);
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
        protected virtual void FillClientList()
        {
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
                item.Checked = !_uncheckedMacs.Contains(info.ClientInfo.SystemInfo.MAC);
                listView_Client.Items.Add(item);
            }
            listView_Client.EndUpdate();
            _isFilling = false;
        }

        /// <summary>A text of the window's language section, or the default.</summary>
        protected string GetText(string key, string defaultText)
        {
            return UpdateLanguageInfo.GetLangControlText(_langTable, key, defaultText);
        }

        /// <summary>Shows a message over owner (this window when null) and returns the answer.</summary>
        protected DialogResult ShowMessage(Form owner, string message, MessageBoxButtons buttons, MessageBoxIconType icon)
        {
            return CustomMessageBox.ShowTopMostCustomMessageBox(owner ?? this, message, Text, buttons, icon);
        }

        /// <summary>Makes a button with a stable name.</summary>
        protected static Button MakeButton(string name, string text, EventHandler click)
        {
            Button button = new Button { Name = name, Text = text, AutoSize = true };
            button.Click += click;
            return button;
        }
    }
}
