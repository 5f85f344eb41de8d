/*
 * Tests COM port searching as frmMain runs it, and holds helpers that other classes of the App
 * collection use. Options stores search settings for a port and adds it to ClientPool. Search
 * points frmMain's currentPort at a pooled port and starts a search from the toolbar. Click
 * invokes the toolbar handler for a tag, and Rows flattens the list view. The tests check the
 * modules found on COM1 at their own settings, that a repeat search adds no duplicate rows, that
 * stopping ends a long search within a second, and that the COM Port dialog keeps its options
 * across a restart.
 */
using System.Linq;
using System.Windows.Forms;
using LANNOTRA;
using Xunit;

namespace DCON_Utility.Tests
{
    /// <summary>The search of a COM port, started and shown by frmMain, and its options.</summary>
    [Collection("App")]
    public class SearchTests
    {
        /// <summary>Stores options for a port as the COM Port dialog does.</summary>
        internal static ClientPort Options(short port, short end, bool modbus, bool loadConfig)
        {
            ClientPort cp = new ClientPort(port);
            cp.sOption.startAddress = 0;
            cp.sOption.endAddress = end;
            cp.sOption.baudrate.Clear();
            cp.sOption.baudrate.AddRange(new short[] { 10, 7, 6 });
            // DCON and Modbus settings are opposites: modbus turns on RTU and ASCII and turns off
            // DCON, both checksum modes, N82 and Even. N81 stays on either way and Odd is always
            // off.
            cp.sOption.noChecksum = cp.sOption.needChecksum = cp.sOption.useDCON = !modbus;
            cp.sOption.useRTU = cp.sOption.useASCII = modbus;
            cp.sOption.useN81 = true;
            cp.sOption.useN82 = cp.sOption.useEven = !modbus;
            cp.sOption.useOdd = false;
            cp.sOption.needLoadIOConfig = loadConfig;
            cp.sOption.useTimeout = 50;
            cp.SaveSearchOption();
            ClientPool.AddClientPortToPool(cp);
            return cp;
        }

        /// <summary>Searches a port from frmMain's toolbar and waits for the end of it.</summary>
        internal static void Search(frmMain main, short port)
        {
            // The port must already be in ClientPool, put there by Options or by a test's own
            // AddClientPortToPool.
            App.Set(main, "currentPort", ClientPool.GetClientPort(port));
            Click(main, "startsearch");
            // Waits for searchedStopped for at most 3000 pumps of at least 10 ms each, so 30 s or
            // more, then pumps 300 ms longer so the list and tree finish updating.
            for (int i = 0; i < 3000 && !(bool)App.Get(main, "searchedStopped"); i++)
                App.Pump(10);
            App.Pump(300);
        }

        /// <summary>Clicks the toolbar button of the given tag.</summary>
        internal static void Click(frmMain main, string tag)
        {
            ToolBar bar = (ToolBar)App.Get(main, "searchBar");
            // Exactly one button must carry the tag; the handler is called directly with it, as a
            // click would be.
            ToolBarButton button = bar.Buttons.Cast<ToolBarButton>().Single(b => (string)b.Tag == tag);
            App.Call(main, "searchBar_ButtonClick", bar, new ToolBarButtonClickEventArgs(button));
        }

        internal static string[] Rows(frmMain main)
        {
            // Each row becomes its sub-item texts joined by semicolons, starting with the module
            // id, which is the form the assertions match.
            return ((ListView)App.Get(main, "lstV")).Items.Cast<ListViewItem>()
                .Select(i => string.Join(";", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray();
        }

        [Fact]
        public void SearchOfCOM1FindsEachModuleAtItsOwnSettings()
        {
            App.Fresh();
            frmMain main = new frmMain();
            main.Show();
            Options(1, 4, false, false);
            Search(main, 1);
            string[] rows = Rows(main);
            Assert.Equal(3, rows.Length);
            // The three modules answer at different baud rates and formats, so each row shows the
            // setting it was found at.
            Assert.StartsWith("7017;1[01h];9600;Disabled;N81", rows.Single(r => r.StartsWith("7017")));
            Assert.StartsWith("7060;2[02h];19200;Enabled;E81", rows.Single(r => r.StartsWith("7060")));
            Assert.StartsWith("7012;3[03h];115200;Disabled;N82", rows.Single(r => r.StartsWith("7012")));
            TreeNode com1 = ((TreeView)App.Get(main, "treeV")).Nodes[0];
            Assert.StartsWith("COM1", com1.Text);
            Assert.Equal(3, com1.Nodes.Count);

            // A second search of the same port replaces its rows instead of adding three more.
            Search(main, 1);
            Assert.Equal(3, Rows(main).Length);
            main.Close();
        }

        [Fact]
        public void StopSearchEndsALongSearchAtOnce()
        {
            App.Fresh();
            frmMain main = new frmMain();
            main.Show();
            // An end address of 255 makes the search long enough to still be running after 300 ms.
            ClientPort cp = Options(1, 255, false, false);
            App.Set(main, "currentPort", cp);
            Click(main, "startsearch");
            App.Pump(300);
            Assert.True(cp.searchFlag);
            System.DateTime start = System.DateTime.Now;
            Click(main, "stopsearch");
            // searchFlag must drop at once, and the click must return within a second.
            Assert.False(cp.searchFlag);
            Assert.True((System.DateTime.Now - start).TotalSeconds < 1);
            main.Close();
        }

        [Fact]
        public void OptionsChangedInTheDialogAreThereWhenItOpensAgainAfterARestart()
        {
            App.Fresh();
            Utility.Init();
            frmComportOption dialog = new frmComportOption();
            dialog.Show();
            ClientPort first = (ClientPort)App.Get(dialog, "clientP");
            // The dialog's first port is open, and selecting COM2 closes it.
            Assert.True(first.opened);
            ((ComboBox)App.Get(dialog, "cboComport")).SelectedItem = "COM2";
            Assert.False(first.opened);
            ((TextBox)App.Get(dialog, "txtEnd")).Text = "7";
            ((CheckBox)App.Get(dialog, "baud9")).Checked = true;
            ((CheckBox)App.Get(dialog, "rtu")).Checked = true;
            // AnswerDialogs starts only now, so its message list holds just the warning about the
            // bad timeout.
            App.AnswerDialogs();
            ((TextBox)App.Get(dialog, "txtTimeout")).Text = "5O";
            dialog.Close();
            Assert.True(dialog.Visible);
            Assert.Single(App.Messages);
            ((TextBox)App.Get(dialog, "txtTimeout")).Text = "50";
            dialog.Close();
            Assert.False(dialog.Visible);
            // Once the timeout is valid, closing hides the dialog, and activePort is the chosen
            // COM2.
            Assert.Equal(2, dialog.activePort);

            // Restart rereads the settings file and the pool is emptied, so the reopened dialog
            // must take COM2, end address 7, baud9 and RTU from what was saved.
            App.Restart();
            ClientPool.clientList.Clear();
            dialog = new frmComportOption();
            dialog.Show();
            Assert.Equal("COM2", ((ComboBox)App.Get(dialog, "cboComport")).Text);
            Assert.Equal("7", ((TextBox)App.Get(dialog, "txtEnd")).Text);
            Assert.True(((CheckBox)App.Get(dialog, "baud9")).Checked);
            Assert.True(((CheckBox)App.Get(dialog, "rtu")).Checked);
            dialog.Close();
        }
    }
}
