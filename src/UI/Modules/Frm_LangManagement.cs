using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Nova.Pluto.SDK;

namespace Nova.Pluto.PlutoManager.UI
{
    /// <summary>
    /// Language management window: the players, the languages of the program and the current one;
    /// sets the language chosen in the list on the selected players.
    /// </summary>
    public class Frm_LangManagement : Frm_ModuleBase
    {
        private ListBox listBox_Lang;
        /// <summary>The culture key of each language of the list, in its order.</summary>
        private List<string> _langKeyList = new List<string>();

        /// <summary>
        /// Builds the window listing the languages (culture key to shown name) with the current one chosen.
        /// </summary>
        public Frm_LangManagement(Dictionary<string, string> langKeyNameDic, string curLangKey, string curLangName,
            PlutoRemoteControl remoteControl)
            : base("Frm_LangManagement", "语言管理")
        {
            listBox_Lang = new ListBox { Name = "listBox_Lang", Dock = DockStyle.Right, Width = 180 };
            foreach (KeyValuePair<string, string> lang in langKeyNameDic)
            {
                listBox_Lang.Items.Add(lang.Value);
                _langKeyList.Add(lang.Key);
                if (string.Equals(lang.Key, curLangKey, StringComparison.OrdinalIgnoreCase))
                {
                    listBox_Lang.SelectedIndex = listBox_Lang.Items.Count - 1;
                }
            }
            panel_Operate.Controls.Add(MakeLabel("label_CurLang", "当前语言:"));
            panel_Operate.Controls.Add(MakeLabel("label_CurLangName", curLangName));
            panel_Operate.Controls.Add(MakeButton("button_SetLang", "设置终端语言",
                (s, e) => SendToSelectedClients(mac => remoteControl.SetPlutoSystemLanguage(mac, _langKeyList[listBox_Lang.SelectedIndex]))));
            remoteControl.SetSystemLanguageEvent += CommandAnswered;
            FormClosed += (s, e) => remoteControl.SetSystemLanguageEvent -= CommandAnswered;
            Controls.Add(listBox_Lang);
            listBox_Lang.SendToBack();
        }

        /// <summary>Whether the window may close: it keeps nothing unapplied, so always.</summary>
        public bool IsCanCloseForm
        {
            get { return true; }
        }
    }
}
