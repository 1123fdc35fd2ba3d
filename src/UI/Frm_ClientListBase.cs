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
    /// Common part of the module and playlist windows: the players handed over by the main window
    /// (name, IP, status icon), the language texts and the font.
    /// </summary>
    public abstract class Frm_ClientListBase : Form
    {
        /// <summary>The players, by MAC (copies).</summary>
        protected Dictionary<string, ClientStatusInfo> _clientDic = new Dictionary<string, ClientStatusInfo>();
        /// <summary>The players list.</summary>
        protected ListView listView_Client;
        /// <summary>True while the list is being redrawn (its check events are not the user's).</summary>
        protected bool _isFilling;

        private Hashtable _langTable = new Hashtable();
        private string _nameColumnText;

        /// <summary>Builds the players list with a name column (default text, width) and an IP column.</summary>
        protected Frm_ClientListBase(string nameColumnText, int nameWidth, int ipWidth)
        {
            _nameColumnText = nameColumnText;
            listView_Client = new ListView
            {
                Name = "listView_Client", View = View.Details, FullRowSelect = true, HideSelection = false,
                SmallImageList = new ImageList()
            };
            listView_Client.Columns.Add(nameColumnText, nameWidth);
            listView_Client.Columns.Add("IP", ipWidth);
        }

        /// <summary>Replaces the players shown.</summary>
        public void UpdateAllClientInfo(Dictionary<string, ClientStatusInfo> clientStatusDic)
        {
            _clientDic = ClientStatusInfo.CopyValidByMac(clientStatusDic);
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
            ClientStatusInfo.SetOffLine(_clientDic.Values);
            FillClientList();
        }

        /// <summary>Releases the players held (the window may already be closed).</summary>
        public virtual void DisposeFrmInfo()
        {
            _clientDic.Clear();
        }

        /// <summary>Sets the texts from a language file (section named after the window).</summary>
        public void UpdateLanguage(string langFile)
        {
            MultiLanguageUtils.UpdateLanguage(langFile, this);
            MultiLanguageUtils.ReadLanguageResource(langFile, Name, ref _langTable);
            listView_Client.Columns[0].Text = GetText("ColumnName", _nameColumnText);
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

        /// <summary>Redraws the players list.</summary>
        protected abstract void FillClientList();

        /// <summary>A text of the window's language section, or the default.</summary>
        protected string GetText(string key, string defaultText)
        {
            return UpdateLanguageInfo.GetLangControlText(_langTable, key, defaultText);
        }

        /// <summary>
        /// Why a player is sent nothing (not authorized, or offline); null when it is online and
        /// authorized.
        /// </summary>
        protected string GetNotSentText(ClientStatusInfo info)
        {
            if (info.StatusType == ClientStatusType.OnLine)
                return null;
            return info.StatusType == ClientStatusType.NotAuthorize ? GetText("NotAuthorizeNotSent", "未授权,未发送")
                : GetText("OffLineNotSent", "离线,未发送");
        }

        /// <summary>The start of a player's result line: "name (IP): ".</summary>
        protected static string DescribeClient(ClientStatusInfo info)
        {
            return info.ClientInfo.SystemInfo.Name + " (" + info.ClientInfo.SystemInfo.IP + "): ";
        }

        /// <summary>A row of a players list: name, IP, the MAC as tag and the status icon (added to the list's images on first use).</summary>
        internal static ListViewItem MakeClientItem(ListView listView, ClientStatusInfo info)
        {
            string key = info.StatusType.ToString();
            Image image = StaticFunction.GetStatusImage(info.StatusType);
            if (image != null && !listView.SmallImageList.Images.ContainsKey(key))
            {
                listView.SmallImageList.Images.Add(key, image);
            }
            ListViewItem item = new ListViewItem(new string[] { info.ClientInfo.SystemInfo.Name, info.ClientInfo.SystemInfo.IP });
            item.Tag = info.ClientInfo.SystemInfo.MAC;
            item.ImageKey = key;
            return item;
        }

        /// <summary>Makes a button with a stable name.</summary>
        internal static Button MakeButton(string name, string text, EventHandler click)
        {
            Button button = new Button { Name = name, Text = text, AutoSize = true };
            button.Click += click;
            return button;
        }
    }
}
