/*
 * Drives the real main window through its client-management dialogs and checks both the live
 * player table and the config file written to disk. Each test writes a player list with Start,
 * launches the main window, and always stops it in finally so the next test starts fresh. The
 * helpers are chained: OpenManager gets the manager window, NewGroup creates a uniquely named
 * group, AddPlayers arms handlers for the add dialog and its closing message before the triggering
 * action runs, and Select picks a group and its players. SavedConfig and SavedClients reread the
 * config file, so their asserts prove what was persisted, while Clients reads the in-memory table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Nova.Pluto.PlutoManager.Common;
using Nova.Pluto.PlutoManager.UI;
using Nova.Pluto.SDK;
using Nova.Windows.Forms;
using Xunit;

namespace PlutoManager.Tests
{
    /// <summary>
    /// Client management: adding players by single IP, IP range and whole segment (from the client
    /// management window and the views' add links), new group, move, per-group sort and delete.
    /// </summary>
    public class ClientManagerTests
    {
        private const string Mac21 = "00-11-22-33-44-21";
        private const string Mac22 = "00-11-22-33-44-22";

        [Fact]
        public void AddBySingleIPFromClientManagementJoinsTheGroup()
        {
            FormMain form = Start();
            try
            {
                Frm_ClientManager manager = OpenManager(form);
                string group = NewGroup(manager);
                string message = AddPlayers(() => Click(manager, "button_Add"), "radioButton_SingleIP", "127.0.0.21", "", group);
                Assert.EndsWith("1!", message);
                Assert.Contains(group, Clients(form)[Mac21].ClientInfo.GroupNameList);
                // The search criteria are kept in two places: on the manager's static
                // CurSearchClientsInfo, and in the saved config together with the group the
                // players were added to.
                Assert.Equal("127.0.0.21", Frm_ClientManager.CurSearchClientsInfo.BeginIP);
                Assert.Equal(group, SavedConfig(form).CurSearchClientsInfo.AddClientGroupKey);
            }
            finally
            {
                TestSupport.StopMainWindow(form);
            }
        }

        [Fact]
        public void AddByIPRangeFromTheDetailViewLinkJoinsTheGroup()
        {
            FormMain form = Start();
            try
            {
                string group = NewGroup(OpenManager(form));
                string message = AddPlayers(() => TestSupport.Call(form, "ClientListView_UC_ClickToAddClientEvent", null, EventArgs.Empty),
                    "radioButton_IPRange", "127.0.0.21", "127.0.0.22", group);
                Assert.EndsWith("2!", message);
                Assert.Contains(group, Clients(form)[Mac21].ClientInfo.GroupNameList);
                Assert.Contains(group, Clients(form)[Mac22].ClientInfo.GroupNameList);
            }
            finally
            {
                TestSupport.StopMainWindow(form);
            }
        }

        [Fact]
        public void AddWholeSegmentFromTheSimpleViewLinkJoinsTheGroup()
        {
            // The whole-segment search matches the players of the server's own segment: one player
            // sits at this machine's address, and the server has a loopback address before it.
            string ownIP = IPHelper.GetIPParameterList()[0].ServerIP;
            // The extra player's IP is this machine's first reported address, which places it
            // inside the segment being searched.
            FormMain form = Start(ownIP + ",00-11-22-33-44-99,Own,1920,1080,KEY1,TCP");
            try
            {
                // The IP-detection timer is stopped before the server's address list is changed by
                // hand below.
                TestSupport.Get<Timer>(form, "timer_DetectIP").Stop();
                TestSupport.Get<List<ServerParameter>>(TestSupport.Get<object>(form, "_curConnectSerInf"), "ConnectIPInfoList")
                    .Insert(0, new ServerParameter { ServerIP = "127.0.0.1" });
                string group = NewGroup(OpenManager(form));
                // A whole-segment search takes no begin or end address, so both boxes are left
                // empty; the returned message is ignored, and the asserts check the player table
                // instead.
                AddPlayers(() => TestSupport.Call(form, "SimpleClientInfo_UC_ClickToAddClientEvent", null, EventArgs.Empty),
                    "radioButton_Segment", "", "", group);
                // Waits until the player at this machine's address appears in the live table
                // before its groups are checked.
                TestSupport.WaitUntil(() => Clients(form).ContainsKey("00-11-22-33-44-99"));
                Assert.Contains(group, Clients(form)["00-11-22-33-44-99"].ClientInfo.GroupNameList);
                // Mac21 is only checked for presence in the table, not for membership in the new
                // group.
                Assert.Contains(Mac21, Clients(form).Keys);
            }
            finally
            {
                TestSupport.StopMainWindow(form);
            }
        }

        [Fact]
        public void NewGroupAndMoveAreSavedAndShownInTheDetailView()
        {
            FormMain form = Start();
            try
            {
                // Both players start out in group from, which was added through client management.
                Frm_ClientManager manager = StartWithPlayers(form, out string from);
                string to = NewGroup(manager);
                Assert.Contains(to, SavedConfig(form).GroupNameList);
                // Only Mac21 is selected, so the move affects that player alone.
                Select(manager, from, Mac21);
                ComboBox moveTo = TestSupport.Get<ComboBox>(manager, "comboBox_MoveTo");
                moveTo.SelectedIndex = moveTo.Items.IndexOf(to);
                Click(manager, "button_Move");

                // Read back from disk: the move adds the target group and removes the source
                // group.
                List<string> groups = SavedClients(form)[Mac21].ClientInfo.GroupNameList;
                Assert.Contains(to, groups);
                Assert.DoesNotContain(from, groups);
                // The main window's detail view must regroup the item too; its items carry the MAC
                // in Tag and sit in a ListViewGroup named after the group.
                ListView detail = TestSupport.Get<ListView>(TestSupport.Get<object>(form, "ClientListView_UC"), "_listView");
                Assert.Contains(detail.Items.Cast<ListViewItem>(), i => (string)i.Tag == Mac21 && i.Group.Name == to);
            }
            finally
            {
                TestSupport.StopMainWindow(form);
            }
        }

        [Fact]
        public void SortOfOneGroupIsSavedAndOrdersItsPlayers()
        {
            FormMain form = Start();
            try
            {
                Frm_ClientManager manager = StartWithPlayers(form, out string group);
                Select(manager, group);
                // Setting SelectedIndex alone, with no button click, must re-sort and save; the
                // cast assumes the combo's items are in ClientSortType order.
                TestSupport.Get<ComboBox>(manager, "comboBox_Sort").SelectedIndex = (int)ClientSortType.ByIPDesc;

                Assert.Equal(ClientSortType.ByIPDesc, SavedConfig(form).ClientSortTypeList[group]);
                ListView list = TestSupport.Get<ListView>(manager, "listView_Client");
                Assert.Equal(new[] { Mac22, Mac21 }, list.Items.Cast<ListViewItem>().Select(i => (string)i.Tag));
            }
            finally
            {
                TestSupport.StopMainWindow(form);
            }
        }

        [Fact]
        public void DeletingPlayersAndAGroupIsSaved()
        {
            FormMain form = Start();
            try
            {
                Frm_ClientManager manager = StartWithPlayers(form, out string group);
                // Only Mac22 is selected, so Delete removes just that player from the saved list.
                Select(manager, group, Mac22);
                Click(manager, "button_Delete");
                Assert.DoesNotContain(Mac22, SavedClients(form).Keys);

                // Calling Select again with no MACs deselects every item before the group itself
                // is deleted.
                Select(manager, group);
                Click(manager, "button_DeleteGroup");
                Assert.DoesNotContain(group, SavedConfig(form).GroupNameList);
                // The group's players stay, without that group.
                Assert.DoesNotContain(group, SavedClients(form)[Mac21].ClientInfo.GroupNameList);
            }
            finally
            {
                TestSupport.StopMainWindow(form);
            }
        }

        [Fact]
        public void AddDialogRefusesInvalidIPsAndBackwardRanges()
        {
            // The dialog is built but never shown, with the single group name "A" and a null
            // second argument; only its validation is exercised.
            using (Frm_AddClient dialog = new Frm_AddClient(new List<string> { "A" }, null))
            {
                // 256 is out of octet range, and a three-part end address is not IPv4, so both
                // give InvalidIP.
                Assert.Equal("InvalidIP", Check(dialog, "radioButton_SingleIP", "127.0.0.256", ""));
                Assert.Equal("InvalidIP", Check(dialog, "radioButton_IPRange", "127.0.0.1", "127.0.0"));
                // A range whose end is below its begin is refused, and so is one that crosses from
                // 127.0.0.x into 127.0.1.x even though its end is higher.
                Assert.Equal("InvalidIPRange", Check(dialog, "radioButton_IPRange", "127.0.0.30", "127.0.0.21"));
                Assert.Equal("InvalidIPRange", Check(dialog, "radioButton_IPRange", "127.0.0.21", "127.0.1.30"));
                // A one-address range and a segment search with empty boxes are both accepted,
                // which leaves the error null.
                Assert.Null(Check(dialog, "radioButton_IPRange", "127.0.0.21", "127.0.0.21"));
                Assert.Null(Check(dialog, "radioButton_Segment", "", ""));
            }
        }

        /// <summary>
        /// Sets the search type and both address boxes, then calls MakeSearchInfo; its first
        /// parameter is passed by reference, so args[0] receives the error key, which is null when
        /// the input is valid.
        /// </summary>
        private static string Check(Frm_AddClient dialog, string type, string begin, string end)
        {
            TestSupport.Get<RadioButton>(dialog, type).Checked = true;
            TestSupport.Get<TextBox>(dialog, "textBox_BeginIP").Text = begin;
            TestSupport.Get<TextBox>(dialog, "textBox_EndIP").Text = end;
            object[] args = { null };
            TestSupport.Call(dialog, "MakeSearchInfo", args);
            return (string)args[0];
        }

        private static FormMain Start(params string[] morePlayers)
        {
            // The two base players are always written first and morePlayers are appended after
            // them; each line starts with an IP, a MAC and a name.
            TestSupport.WritePlayers(new[]
            {
                "127.0.0.21," + Mac21 + ",Lobby,1920,1080,KEY1,TCP",
                "127.0.0.22," + Mac22 + ",Hall,1920,1080,KEY1,TCP"
            }.Concat(morePlayers).ToArray());
            return TestSupport.StartMainWindow();
        }

        /// <summary>Opens client management and adds both players into a new group from there.</summary>
        private static Frm_ClientManager StartWithPlayers(FormMain form, out string group)
        {
            Frm_ClientManager manager = OpenManager(form);
            group = NewGroup(manager);
            AddPlayers(() => Click(manager, "button_Add"), "radioButton_IPRange", "127.0.0.21", "127.0.0.22", group);
            return manager;
        }

        private static Frm_ClientManager OpenManager(FormMain form)
        {
            TestSupport.Call(form, "OpenClientManagerFrm");
            return TestSupport.Get<Frm_ClientManager>(form, "_clientManager");
        }

        private static string NewGroup(Frm_ClientManager manager)
        {
            // A random six-hex-digit suffix keeps group names distinct across tests that share the
            // saved config.
            string group = "G" + Guid.NewGuid().ToString("N").Substring(0, 6);
            TestSupport.Get<TextBox>(manager, "textBox_GroupName").Text = group;
            Click(manager, "button_NewGroup");
            return group;
        }

        /// <summary>
        /// Fills the add dialog that open shows and confirms it, then returns the message that ends
        /// the search.
        /// </summary>
        private static string AddPlayers(Action open, string type, string begin, string end, string group)
        {
            string message = null;
            // Registered before open runs, because the add dialog appears during that call.
            TestSupport.WhenShown(f => f is Frm_AddClient, f =>
            {
                TestSupport.Get<RadioButton>(f, type).Checked = true;
                TestSupport.Get<TextBox>(f, "textBox_BeginIP").Text = begin;
                TestSupport.Get<TextBox>(f, "textBox_EndIP").Text = end;
                ComboBox groups = TestSupport.Get<ComboBox>(f, "comboBox_Group");
                groups.SelectedIndex = groups.Items.IndexOf(group);
                // Nested so that this handler is armed only after the add dialog is filled and
                // just before Confirm, which ends in this message box.
                TestSupport.WhenShown(m => m is CustomMessageBoxForm, m =>
                {
                    message = m.Controls["label_Message"].Text;
                    // Setting DialogResult closes the modal message box.
                    m.DialogResult = DialogResult.OK;
                });
                TestSupport.Call(f, "Confirm");
            });
            open();
            // A search can take time, so the wait allows up to 30000 ms for the message text to be
            // captured.
            TestSupport.WaitUntil(() => message != null, 30000);
            return message;
        }

        private static void Click(Form form, string button)
        {
            TestSupport.Find<Button>(form, button).PerformClick();
        }

        /// <summary>Shows a group in client management and selects the given players in it.</summary>
        private static void Select(Frm_ClientManager manager, string group, params string[] macs)
        {
            // The list box row for a group is found through its index in _groupKeys, so the rows
            // follow that list's order.
            TestSupport.Get<ListBox>(manager, "listBox_Group").SelectedIndex = TestSupport.Get<List<string>>(manager, "_groupKeys").IndexOf(group);
            foreach (ListViewItem item in TestSupport.Get<ListView>(manager, "listView_Client").Items)
            {
                // Every item is set, so players that are not in macs get deselected; with no macs,
                // the selection is cleared.
                item.Selected = macs.Contains((string)item.Tag);
            }
        }

        /// <summary>
        /// The live player table, keyed by MAC.
        /// </summary>
        private static Dictionary<string, ClientStatusInfo> Clients(FormMain form)
        {
            return TestSupport.Get<Dictionary<string, ClientStatusInfo>>(form, "_clientStatusDic");
        }

        private static PlutoManagerConfigInfo SavedConfig(FormMain form)
        {
            // Reloads the file on every call, so the result reflects the last save rather than
            // what is in memory.
            StaticFunction.LoadSystemConfigFile(TestSupport.Get<string>(form, "_configFilePath"), out PlutoManagerConfigInfo config, out _);
            return config;
        }

        private static Dictionary<string, ClientStatusInfo> SavedClients(FormMain form)
        {
            StaticFunction.LoadSystemConfigFile(TestSupport.Get<string>(form, "_configFilePath"), out _, out Dictionary<string, ClientStatusInfo> clients);
            return clients;
        }
    }
}
