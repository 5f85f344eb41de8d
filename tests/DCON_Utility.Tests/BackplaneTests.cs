/*
 * Runs one long test of the program started as a controller. It writes a controller.ini with four
 * slots, restarts the module simulator with that file, searches port 0 and checks the slot modules
 * found. It then saves the search as a project, sends a command to a slot through the terminal,
 * loads the project into the compare window, and finally renames the controller to see the
 * backplane tool refused. The shared App fixture's simulator is swapped for the test and restored
 * in finally, so later tests in the App collection get the ports.ini modules again.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LANNOTRA;
using Xunit;

namespace DCON_Utility.Tests
{
    /// <summary>The program started as a controller, whose backplane port reaches the modules of its slots.</summary>
    [Collection("App")]
    public class BackplaneTests
    {
        /// <summary>
        /// Shared fixture of the App collection; its Sim is replaced during the test and must be
        /// put back before the test ends.
        /// </summary>
        private App app;

        public BackplaneTests(App app)
        {
            this.app = app;
        }

        /// <summary>
        /// Writes system/controller.ini with the given name and four slots: slot 2 is empty and
        /// slot 1 has only an id. Returns the path so the simulator and the finally block can use
        /// it.
        /// </summary>
        private static string Controller(string name)
        {
            string file = Path.Combine(App.Dir, "system", "controller.ini");
            File.WriteAllText(file, "[Controller]\nplatform=5\nname=" + name + "\nslots=4\nbackplane=0\n"
                + "slot0=87017,B1.20,tt=08,ff=00,in=8\nslot1=8041\nslot2=\nslot3=87024,B1.10,tt=32,ff=00,in=4\n");
            return file;
        }

        [Fact]
        public void ABackplaneSearchFindsEachSlotModuleAndItsProjectWritesTheAutoConfigIni()
        {
            string controller = Controller("WP8000");
            // The running simulator is stopped first so that the new one, started with the
            // controller file, serves the slot modules.
            app.Sim.Stop();
            app.Sim = ModuleSim.Simulator.Start(Path.Combine(App.Dir, "system", "ports.ini"), controller);
            try
            {
                // Fresh runs after the simulator restart and clears settings, client ports and
                // plug-ins, so the search below starts from a first-start state.
                App.Fresh();
                App.AnswerDialogs();
                frmMain main = new frmMain();
                main.Show();
                // Port 0 is the backplane port here; a short timeout keeps the search of
                // unanswered addresses quick.
                ClientPort cp = new ClientPort(0);
                cp.sOption.useTimeout = 50;
                ClientPool.AddClientPortToPool(cp);
                SearchTests.Search(main, 0);
                string[] rows = SearchTests.Rows(main);
                // Three rows, not four: empty slot2 gives no module, while slot1, with no firmware
                // or settings, is still listed with dashes and [API].
                Assert.Equal(3, rows.Length);
                Assert.StartsWith("87017;Slot0;115200;Disabled;N81;Slot I/O;[DCON]", rows[0]);
                Assert.StartsWith("8041;Slot1;-;-;-;Slot I/O;[API]", rows[1]);
                Assert.StartsWith("87024;Slot3;115200;Disabled;N81;Slot I/O;[DCON]", rows[2]);

                // The project is written under the program folder, and the auto_config/bp.ini read
                // next takes its name from the project file bp.txt.
                string dir = FileUtil.GetAppPath() + "search\\project\\bp\\";
                FileUtil.MKDir(dir);
                App.Call(main, "SaveSearchMap", dir + "bp.txt");
                string ini = File.ReadAllText(Path.Combine(App.Dir, "auto_config", "bp.ini"));
                // Line endings are normalised to CRLF before matching, so the check holds
                // whichever ending the ini uses.
                Assert.Contains("[Slot0]\r\nID=87017\r\nFirmware=B1.20", ini.Replace("\r", "").Replace("\n", "\r\n"));
                Assert.Contains("[Slot3]", ini);

                // The terminal takes the port the search left in frmMain's currentPort and lists
                // one entry per configured slot, the empty one included.
                frmTerminal terminal = new frmTerminal((ClientPort)App.Get(main, "currentPort"));
                terminal.Show();
                ComboBox slots = (ComboBox)App.Get(terminal, "cboSlot");
                Assert.Equal(new[] { "Slot 0", "Slot 1", "Slot 2", "Slot 3" }, slots.Items.Cast<string>().ToArray());
                // Selecting Slot 3 sends $00M to the 87024 module, and the reply carries that id,
                // which shows the command reached slot 3 and not slot 0.
                slots.SelectedIndex = 3;
                ((TextBox)App.Get(terminal, "txtCmd")).Text = "$00M";
                App.Call(terminal, "SendCmd");
                Assert.Equal("!0087024", ((TextBox)App.Get(terminal, "txtRec")).Text);
                terminal.Close();
                main.Close();

                // No client port from the search is left in the pool when the compare window loads
                // the project.
                ClientPool.clientList.Clear();
                frmCmpSearchMap cmp = new frmCmpSearchMap(dir + "bp.txt", "");
                cmp.Show();
                // Messages are pumped so the compare window's timers and events can fill its tree
                // before it is read.
                App.Pump(1500);
                string[] nodes = ((TreeView)App.Get(cmp, "treeV")).Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
                // Each saved slot ends with the same Var.msg_loadError0 text that ProjectTests
                // sees when the live module still matches the saved one.
                Assert.Equal(new[] { " -87017:S0:A:0:N81:0:" + Var.msg_loadError0, " -8041:S1:-:-:-:API:" + Var.msg_loadError0, " -87024:S3:A:0:N81:0:" + Var.msg_loadError0 }, nodes);
                cmp.Close();

                // Only the controller name changes. A new frmMain is opened after the rewrite, and
                // its backplane tool button must report that this model has no backplane.
                Controller("WP5231");
                main = new frmMain();
                main.Show();
                SearchTests.Click(main, "backplaneconfig");
                Assert.Contains(App.Messages, m => m.Contains("WP-5231 does not have backplane"));
                main.Close();
            }
            finally
            {
                // Cleanup deletes the controller file, calls Utility.Init and restarts the
                // simulator from ports.ini alone, the state the App fixture set up.
                File.Delete(controller);
                Utility.Init();
                app.Sim.Stop();
                app.Sim = ModuleSim.Simulator.Start(Path.Combine(App.Dir, "system", "ports.ini"), null);
            }
        }
    }
}
