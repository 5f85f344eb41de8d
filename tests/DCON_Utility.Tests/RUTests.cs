/*
 * Covers RU-87Pn units in two ways. One test searches COM1 in RU address mode and checks that the
 * unit's slot modules are nested under its tree node. The other uses the offline configuration
 * form frm87Pn, saving its slot settings to a file and loading them into a new instance.
 */
using System.Linq;
using System.Windows.Forms;
using LANNOTRA;
using Xunit;

namespace DCON_Utility.Tests
{
    /// <summary>RU-87Pn units found with the 87K modules of their slots, and their offline configuration.</summary>
    [Collection("App")]
    public class RUTests
    {
        private App app;

        public RUTests(App app)
        {
            this.app = app;
        }

        [Fact]
        public void ASearchInRUAddressModeNestsTheSlotModulesUnderTheUnit()
        {
            App.Fresh();
            App.AnswerDialogs();
            frmMain main = new frmMain();
            main.Show();
            // Addresses 4 to 7 at one baud code with RU address mode on: the unit sits at address
            // 5 and its slots answer at 6 and 7, as the rows below show.
            ClientPort cp = new ClientPort(1);
            cp.sOption.startAddress = 4;
            cp.sOption.endAddress = 7;
            cp.sOption.baudrate.Clear();
            cp.sOption.baudrate.Add(10);
            cp.sOption.needRUAddrMode = true;
            cp.sOption.useTimeout = 50;
            ClientPool.AddClientPortToPool(cp);
            // AutoConfig of the unit at address 5 is off for the search only; finally restores it
            // because the simulator is shared.
            app.Sim.Find(1, 5).AutoConfig = false;
            try
            {
                SearchTests.Search(main, 1);
            }
            finally
            {
                app.Sim.Find(1, 5).AutoConfig = true;
            }
            string[] rows = SearchTests.Rows(main);
            Assert.Equal(3, rows.Length);
            // The unit row reports its disabled auto configuration, and its two slot modules
            // follow as indented rows with their own addresses.
            Assert.Contains("Auto Config. Disable[O,O,X,X]", rows[0]);
            Assert.StartsWith(" -87017;6[06h];115200;Disabled;N81;87PN Slot 0", rows[1]);
            Assert.StartsWith(" -87024;7[07h];115200;Disabled;N81;87PN Slot 1", rows[2]);
            TreeNode unit = ((TreeView)App.Get(main, "treeV")).Nodes[0].Nodes.Cast<TreeNode>().Single();
            Assert.Equal(new[] { " -87017:06:A:0:N81:0", " -87024:07:A:0:N81:0" }, unit.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());

            ((ListView)App.Get(main, "lstV")).Items[0].Selected = true;
            Assert.Contains(App.Messages, m => m.Contains("RU-87P4 is Auto Config. Disable"));
            Assert.Empty(Utility.objList);
            main.Close();
        }

        [Fact]
        public void AnOfflineConfigurationIsSavedAndReadBack()
        {
            App.Fresh();
            App.AnswerDialogs();
            frm87Pn f = new frm87Pn();
            f.Show();
            ((ComboBox)App.Get(f, "cboModule")).SelectedItem = "87017";
            // Slot 0 keeps whatever configuration the form fills in for 87017, which the load
            // below shows as %0000080600; slot 1 gets a typed one.
            App.Call(f, "btnSet_Click", null, null);
            ((ComboBox)App.Get(f, "cboSlot")).SelectedIndex = 1;
            ((ComboBox)App.Get(f, "cboModule")).SelectedItem = "87024";
            ((TextBox)App.Get(f, "txtConfig")).Text = "%0000320900";
            App.Call(f, "btnSet_Click", null, null);
            App.Call(f, "btnSave_Click", null, null);
            f.Close();

            // A new instance is used so the slots shown come from btnLoad_Click and not from the
            // form that set them.
            f = new frm87Pn();
            f.Show();
            App.Call(f, "btnLoad_Click", null, null);
            // Each slot row is reduced to its module and configuration columns joined by a space,
            // so an empty slot reads as a single space.
            string[] slots = ((ListView)App.Get(f, "lstSlots")).Items.Cast<ListViewItem>()
                .Select(i => i.SubItems[1].Text + " " + i.SubItems[2].Text).ToArray();
            Assert.Equal("87017 %0000080600", slots[0]);
            Assert.Equal("87024 %0000320900", slots[1]);
            Assert.Equal(" ", slots[2]);
            f.Close();
        }
    }
}
