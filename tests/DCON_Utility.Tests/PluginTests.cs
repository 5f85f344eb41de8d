/*
 * Drives frmMain's list and tree to open module plug-ins, which are kept in Utility.objList, where
 * the checks read them. Each test starts from SearchedCOM1: a fresh first start whose COM1 has
 * been searched against the simulator. It then selects rows or nodes and pumps messages so
 * frmMain's timer polls the open plug-ins. The tests check that several plug-ins are polled, that
 * closing one or searching again removes them, that nodes without settings open nothing, and that
 * the tool buttons refuse while a plug-in is open.
 */
using System.Linq;
using System.Windows.Forms;
using LANNOTRA;
using Xunit;

namespace DCON_Utility.Tests
{
    /// <summary>Module plug-ins opened from frmMain's list, polled by its timer and removed again.</summary>
    [Collection("App")]
    public class PluginTests
    {
        /// <summary>
        /// Clears the selection first so each call selects exactly one row; the row is found by its
        /// id text and must be unique.
        /// </summary>
        private static void SelectRow(frmMain main, string id)
        {
            ListView list = (ListView)App.Get(main, "lstV");
            list.SelectedItems.Clear();
            list.Items.Cast<ListViewItem>().Single(i => i.Text == id).Selected = true;
        }

        /// <summary>
        /// Reads the plug-in's lstValues list box through reflection as one string per shown value.
        /// </summary>
        private static string[] Values(IPlugin plug)
        {
            return ((ListBox)App.Get(plug, "lstValues")).Items.Cast<object>().Select(i => i.ToString()).ToArray();
        }

        /// <summary>A first start of frmMain whose COM1 has been searched.</summary>
        private static frmMain SearchedCOM1()
        {
            App.Fresh();
            App.AnswerDialogs();
            frmMain main = new frmMain();
            main.Show();
            // Addresses 0 to 3 with DCON only, no Modbus and no configuration loading.
            SearchTests.Options(1, 3, false, false);
            SearchTests.Search(main, 1);
            return main;
        }

        [Fact]
        public void SelectedModulesOpenTheirPluginsWhichArePolledInTurnAndRemovedWhenClosedOrSearched()
        {
            frmMain main = SearchedCOM1();

            SelectRow(main, "7017");
            SelectRow(main, "7060");
            // Each selected module that has a plug-in adds its own entry, so two selections give
            // two entries.
            Assert.Equal(2, Utility.objList.Count);
            App.Pump(2500);
            IPlugin first = Utility.objList[0], second = Utility.objList[1];
            Assert.Equal(8, Values(first).Length);
            Assert.StartsWith("Channel 0: ", Values(first)[0]);
            Assert.Equal(4, Values(second).Length);
            // Values are read again after another pump; a different list shows the timer keeps
            // polling the first plug-in instead of filling it once.
            string[] before = Values(first);
            App.Pump(2500);
            Assert.NotEqual(before, Values(first));

            SelectRow(main, "7012");
            // 7012 has no plug-in; the refusal comes as a message box, which AnswerDialogs records
            // and closes.
            Assert.Contains(App.Messages, m => m.Contains("Does not support 7012 Configuration function"));

            ((Form)first).Close();
            // The close takes effect once messages are pumped, after which only the second plug-in
            // remains.
            App.Pump(1500);
            Assert.Equal(new[] { second }, Utility.objList.ToArray());
            SelectRow(main, "7017");
            Assert.Equal(2, Utility.objList.Count);
            // A new search of the port empties objList, and the removed plug-in then reports that
            // it can shut down.
            SearchTests.Search(main, 1);
            Assert.Empty(Utility.objList);
            Assert.True(second.CanShutDown());

            SelectRow(main, "7060");
            IPlugin last = Utility.objList.Single();
            // Closing frmMain likewise leaves the last plug-in able to shut down.
            main.Close();
            Assert.True(last.CanShutDown());
        }

        [Fact]
        public void ATreeNodeOfAModuleOpensItsPluginAndNodesWithoutSettingsOpenNothing()
        {
            frmMain main = SearchedCOM1();
            // Builds a sub-COM node and an RU-87P8 remote node by hand. Selecting these, and every
            // other node not starting with 70, must open no plug-in.
            CIO sub = new CIO();
            sub.usePort = 1;
            sub.module.Aliases = "I-7520";
            sub.module.subCOMFlag = true;
            sub.supportStatus = true;
            App.Call(main, "AddIOToNode", sub);
            CIO remote = new CIO();
            remote.usePort = 1;
            remote.module.Aliases = "RU-87P8";
            remote.module.remote8K = true;
            remote.module.moduleType = (int)ModuleType.REMOTE;
            App.Call(main, "AddIOToNode", remote);
            TreeView tree = (TreeView)App.Get(main, "treeV");
            foreach (TreeNode node in tree.Nodes[0].Nodes.Cast<TreeNode>().Where(n => !n.Text.StartsWith("70")).ToArray())
                tree.SelectedNode = node;
            Assert.Empty(Utility.objList);

            // The module's own node, whose text starts with its id and a colon, opens the plug-in
            // of that module.
            tree.SelectedNode = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text.StartsWith("7017:"));
            Assert.Equal("7017", Utility.objList.Single().GetIO().module.ID);
            main.Close();
        }

        [Fact]
        public void ToolButtonsRefuseWhileAPluginIsOpenAndOtherwiseOpenTheirTool()
        {
            frmMain main = SearchedCOM1();
            SelectRow(main, "7017");
            string[] tools = { "remoteconfig", "backplaneconfig", "logger" };
            foreach (string tag in tools)
                SearchTests.Click(main, tag);
            // Each of the three tool buttons refuses while the 7017 plug-in is open, giving one
            // message each, and the title stays the program's versioned name.
            Assert.Equal(3, App.Messages.Count(m => m.Contains("Please close all activated form")));
            Assert.Equal("DCON Utility Pro CE V " + typeof(frmMain).Assembly.GetName().Version, main.Text);

            ((Form)Utility.objList[0]).Close();
            App.Pump(1500);
            App.Messages.Clear();
            foreach (string tag in tools)
                SearchTests.Click(main, tag);
            // With no plug-in open, each button opens its tool. AnswerDialogs records each modal
            // form's class name and closes it, so the list follows the button order.
            Assert.Equal(new[] { "RemoteConfig", "Auto_Config", "Logger" }, App.Messages);
            main.Close();
        }
    }
}
