/*
 * Drives the main window's simple view, detail view and server-error panel through their own
 * controls, then checks the windows and state each command leaves. Helpers find controls by name
 * inside the user controls and fire link clicks through OnLinkClicked. They also fetch tool-strip
 * items, including sort items nested in the sort drop-down. OpenedBy runs a click while a 100 ms
 * timer cancels each new modal dialog, so blocking dialogs return and the test can list what
 * opened. ConnectAndSelect connects the players written by WritePlayers and waits for their rows
 * before selecting them.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Nova.Pluto.PlutoManager.Common;
using Nova.Pluto.PlutoManager.UI;
using Nova.Pluto.SDK;
using Xunit;

namespace PlutoManager.Tests
{
    /// <summary>
    /// The main window's simple view, detail view and server-error panel, driven through
    /// their controls into FormMain's own handlers.
    /// </summary>
    public class ViewTests
    {
        private static void ClickLink(Control root, string name)
        {
            LinkLabel link = TestSupport.Find<LinkLabel>(root, name);
            // Invoking OnLinkClicked with the label's first link raises LinkClicked as a user
            // click would, so FormMain's own handler runs.
            TestSupport.Call(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));
        }

        private static ToolStripItem Command(FormMain form, string name)
        {
            ToolStrip strip = TestSupport.Find<ToolStrip>(TestSupport.Get<UC_ClientListView>(form, "ClientListView_UC"), "ToolStrip_ClientList");
            // Sort items such as "ToolStripMenuItem_ByNameDesc" sit in the drop-down of
            // ToolStripDropDownButton_Sort, not on the strip itself.
            if (name.StartsWith("ToolStripMenuItem_By"))
            {
                return ((ToolStripDropDownItem)strip.Items["ToolStripDropDownButton_Sort"]).DropDownItems[name];
            }
            return strip.Items[name];
        }

        /// <summary>
        /// Runs click, answering each dialog it opens with Cancel; returns the type names of the
        /// windows that opened.
        /// </summary>
        private static List<string> OpenedBy(Action click)
        {
            // Windows already open before the click are recorded so they are neither cancelled nor
            // reported.
            List<Form> known = new List<Form>();
            foreach (Form f in Application.OpenForms) known.Add(f);
            List<string> opened = new List<string>();
            Timer timer = new Timer();
            timer.Interval = 100;
            // A modal dialog keeps pumping the UI thread's messages, so this tick still fires
            // while click is blocked inside the dialog; setting Cancel closes it and lets click
            // return.
            timer.Tick += delegate
            {
                // The tick walks a copy of the open forms, because closing a dialog during the
                // walk changes Application.OpenForms.
                foreach (Form f in new List<Form>(EnumForms()))
                {
                    if (!known.Contains(f) && f.Modal)
                    {
                        known.Add(f);
                        opened.Add(f.GetType().Name);
                        f.DialogResult = DialogResult.Cancel;
                    }
                }
            };
            timer.Start();
            try
            {
                click();
            }
            finally
            {
                // Disposing stops the timer before the final scan, so nothing is cancelled after
                // click has returned.
                timer.Dispose();
            }
            // New windows that are still open but were never caught as modal, such as a modeless
            // one, are added here without being cancelled.
            foreach (Form f in EnumForms())
            {
                if (!known.Contains(f)) opened.Add(f.GetType().Name);
            }
            return opened;
        }

        private static IEnumerable<Form> EnumForms()
        {
            List<Form> forms = new List<Form>();
            foreach (Form f in Application.OpenForms) forms.Add(f);
            return forms;
        }

        /// <summary>
        /// Connects the players of the players file and selects them in the detail view, in the
        /// list's order.
        /// </summary>
        private static ListView ConnectAndSelect(FormMain form, params string[] macs)
        {
            PlutoSystemManager manager = TestSupport.Get<PlutoSystemManager>(form, "_plutoSystemManager");
            // Asks the system manager to connect on ConstInfo.ConnectAllIpAddress, using the tag
            // FormMain builds through SerializeUDPSearchTag(false, false).
            manager.ConnectSystemByIP(ConstInfo.ConnectAllIpAddress, (string)TestSupport.Call(form, "SerializeUDPSearchTag", false, false));
            ListView list = TestSupport.Find<ListView>(TestSupport.Get<UC_ClientListView>(form, "ClientListView_UC"), "ListView_Client");
            // Rows are matched by Tag, which holds the MAC; selection waits until every requested
            // MAC has a row.
            TestSupport.WaitUntil(() => Array.TrueForAll(macs, mac => IndexOf(list, mac) >= 0));
            foreach (string mac in macs)
            {
                // The index is looked up again for each MAC, and rows are selected in the order
                // the MACs are passed.
                list.Items[IndexOf(list, mac)].Selected = true;
            }
            return list;
        }

        private static int IndexOf(ListView list, string mac)
        {
            for (int i = 0; i < list.Items.Count; i++)
            {
                if ((string)list.Items[i].Tag == mac) return i;
            }
            // -1 means no row's Tag equals the MAC.
            return -1;
        }

        [Fact]
        public void SimpleAndDetailViewSwitch()
        {
            TestSupport.WritePlayers();
            FormMain form = TestSupport.StartMainWindow();
            try
            {
                UC_SimpleClientInfo simple = TestSupport.Get<UC_SimpleClientInfo>(form, "SimpleClientInfo_UC");
                UC_ClientListView detail = TestSupport.Get<UC_ClientListView>(form, "ClientListView_UC");

                ClickLink(simple, "LinkLabel_ViewDetail");
                Assert.True(detail.Visible);
                Assert.False(simple.Visible);

                Command(form, "ToolStripButton_Back").PerformClick();
                Assert.True(simple.Visible);
                Assert.False(detail.Visible);
            }
            finally
            {
                TestSupport.StopMainWindow(form);
            }
        }

        [Fact]
        public void DetailCommandsReachFormMainWithSelection()
        {
            TestSupport.WritePlayers("127.0.0.61,00-11-22-33-44-61,Alpha,1920,1080,KEY1,TCP",
                                     "127.0.0.62,00-11-22-33-44-62,Beta,1920,1080,KEY1,TCP");
            FormMain form = TestSupport.StartMainWindow();
            try
            {
                // Calling the handler directly switches to the detail view, where the tool-strip
                // commands live.
                TestSupport.Call(form, "SimpleClientInfo_UC_ViewClientDetailEvent", null, EventArgs.Empty);

                // Restart without a selection asks nothing.
                Assert.Empty(OpenedBy(() => Command(form, "ToolStripButton_Restart").PerformClick()));

                ListView list = ConnectAndSelect(form, "00-11-22-33-44-61", "00-11-22-33-44-62");
                // With both rows selected, Restart opens exactly one window.
                Assert.Single(OpenedBy(() => Command(form, "ToolStripButton_Restart").PerformClick()));
                Assert.Contains("Frm_ClientInfo", OpenedBy(() => Command(form, "ToolStripButton_Rename").PerformClick()));
                Assert.Contains("Frm_ConfigIP", OpenedBy(() => Command(form, "ToolStripButton_ModifyIP").PerformClick()));
                // The IP dialog must carry the first selected row, which is checked by comparing
                // its MAC.
                Assert.Equal((string)list.SelectedItems[0].Tag, TestSupport.Get<Frm_ConfigIP>(form, "_configIPFrm").ClientInfo.ClientInfo.SystemInfo.MAC);
                Assert.Contains("Frm_ConfigServerInfo", OpenedBy(() => Command(form, "ToolStripButton_ConfigServer").PerformClick()));
                Assert.NotEmpty(OpenedBy(() => Command(form, "ToolStripButton_AddClient").PerformClick()));

                // Refresh hands each selected player to the connect run once.
                Command(form, "ToolStripButton_Refresh").PerformClick();
                // Both selected players are counted at once; the wait then lets the connect list
                // drain, for up to 30 seconds.
                Assert.Equal(2, TestSupport.Get<int>(form, "_curConnectTotalCnt"));
                TestSupport.WaitUntil(() => TestSupport.Get<List<ClientStatusInfo>>(form, "_connectClientInfoList").Count == 0, 30000);

                // Sorting stores the order and the list follows it.
                Command(form, "ToolStripMenuItem_ByNameDesc").PerformClick();
                Assert.Equal(ClientSortType.ByNameDesc, TestSupport.Get<PlutoManagerConfigInfo>(form, "_curConfigInfo").AllClientSortType);
                // Name descending puts Beta above Alpha, so the .62 row comes before the .61 row.
                Assert.True(IndexOf(list, "00-11-22-33-44-62") < IndexOf(list, "00-11-22-33-44-61"));

                Command(form, "ToolStripButton_ModifyGroup").PerformClick();
                Frm_ClientManager manager = TestSupport.Get<Frm_ClientManager>(form, "_clientManager");
                Assert.True(manager != null && manager.Visible);
                // The group manager is left open by the command, so the test closes it itself.
                manager.Close();
            }
            finally
            {
                TestSupport.StopMainWindow(form);
            }
        }

        [Fact]
        public void ServerErrorPanelShowsWhenCommandPortIsTaken()
        {
            TestSupport.WritePlayers();
            FormMain form = TestSupport.StartMainWindow();
            try
            {
                UC_ServerInfoError errorPanel = TestSupport.Get<UC_ServerInfoError>(form, "ServerInfoError_UC");
                Assert.False(errorPanel.Visible);

                // The server is stopped first so the port is free to take; the listener then holds
                // CmdPort on all addresses while ReConfigServerInfo runs, and the error panel must
                // appear within 20 s.
                TestSupport.Call(form, "TerminateServer");
                TcpListener blocker = new TcpListener(IPAddress.Any, TestSupport.Get<PlutoManagerConfigInfo>(form, "_curConfigInfo").CmdPort);
                blocker.Start();
                try
                {
                    TestSupport.Call(form, "ReConfigServerInfo", IPHelper.GetIPParameterList());
                    TestSupport.WaitUntil(() => errorPanel.Visible, 20000);
                    Assert.False(TestSupport.Get<UC_SimpleClientInfo>(form, "SimpleClientInfo_UC").Visible);
                    // The panel's count label must show the number of entries in _clientStatusDic
                    // as text.
                    Assert.Equal(TestSupport.Get<Dictionary<string, ClientStatusInfo>>(form, "_clientStatusDic").Count.ToString(),
                                 TestSupport.Find<Label>(errorPanel, "Label_ClientCountValue").Text);
                    Assert.Contains("Frm_ConfigServerInfo", OpenedBy(() => ClickLink(errorPanel, "LinkLabel_ConfigServer")));
                }
                finally
                {
                    // The port is released in finally so later tests can use it again.
                    blocker.Stop();
                }
            }
            finally
            {
                TestSupport.StopMainWindow(form);
            }
        }
    }
}
