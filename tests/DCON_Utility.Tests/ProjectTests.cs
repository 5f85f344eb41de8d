/*
 * Searches COM1 with DCON and COM2 with Modbus and saves the result as a project through frmMain's
 * SaveSearchMap. It then loads the project into frmCmpSearchMap and compares the saved modules
 * with those the simulator answers live. Between loads, simulator modules are changed or taken
 * offline to see the compare window mark the difference. A project file is also edited to see
 * another module answering at a saved address. Each project is saved after App.Fresh, so earlier
 * projects and settings do not carry over.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LANNOTRA;
using Xunit;

namespace DCON_Utility.Tests
{
    /// <summary>A search saved as a project and loaded back for comparison with the live modules.</summary>
    [Collection("App")]
    public class ProjectTests
    {
        private App app;

        public ProjectTests(App app)
        {
            this.app = app;
        }

        /// <summary>Searches COM1 and COM2 and saves the project as the toolbar's Save Project does.</summary>
        private string SaveProject(bool loadConfig)
        {
            // loadConfig sets needLoadIOConfig on both ports. With it, the search reads module
            // configurations, which the config/plant.dat and plant.cfg files then hold; without
            // it, saving warns instead.
            App.Fresh();
            App.AnswerDialogs();
            frmMain main = new frmMain();
            main.Show();
            SearchTests.Options(1, 3, false, loadConfig);
            SearchTests.Options(2, 2, true, loadConfig);
            SearchTests.Search(main, 1);
            SearchTests.Search(main, 2);
            // The project goes under search/project/plant, with its config files in a config
            // folder beside it.
            string dir = FileUtil.GetAppPath() + "search\\project\\plant\\";
            FileUtil.MKDir(dir);
            App.Call(main, "SaveSearchMap", dir + "plant.txt");
            main.Close();
            return dir + "plant.txt";
        }

        /// <summary>Loads a project as Load Project does and returns the compare window, its tree filled.</summary>
        private frmCmpSearchMap Load(string file)
        {
            frmCmpSearchMap cmp = new frmCmpSearchMap(file, "");
            cmp.Show();
            App.Pump(1500);
            return cmp;
        }

        private static TreeNode Node(frmCmpSearchMap cmp, string start)
        {
            TreeView tree = (TreeView)App.Get(cmp, "treeV");
            // Looks through the children of every port node and requires exactly one whose text
            // starts with the given prefix.
            return tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).Single(n => n.Text.StartsWith(start));
        }

        /// <summary>Selects a module node and returns the saved and the live settings shown.</summary>
        private static string[][] Select(frmCmpSearchMap cmp, TreeNode node)
        {
            ((TreeView)App.Get(cmp, "treeV")).SelectedNode = node;
            // rhFile holds the saved settings and rhIO the live ones, returned in that order.
            return new[] { "rhFile", "rhIO" }.Select(b => ((ListBox)App.Get(cmp, b)).Items.Cast<object>().Select(i => i.ToString()).ToArray()).ToArray();
        }

        [Fact]
        public void ASavedProjectLoadsBackCorrectAndMarksChangedAndMissingModules()
        {
            string file = SaveProject(true);
            // Backslashes become slashes so the Path and File calls also treat the string as a
            // path where the separator is a slash.
            string dir = Path.GetDirectoryName(file.Replace('\\', '/'));
            Assert.Equal(5, File.ReadAllLines(file.Replace('\\', '/')).Count(l => l.StartsWith("COM")));
            string dat = File.ReadAllText(Path.Combine(dir, "config", "plant.dat"));
            Assert.Contains("SET_CONFIGURATION=%0101080600", dat);
            Assert.Contains("GET_MODULE_NAME = 02 46 00 = 02 46 00 06 4D 2D 37 30 36 30", dat);
            Assert.Contains("SET_CONFIGURATION = TT=08 CC=06 FF=00", File.ReadAllText(Path.Combine(dir, "config", "plant.cfg")));

            ClientPool.clientList.Clear();
            frmCmpSearchMap cmp = Load(file);
            // With the simulator unchanged, both modules end with msg_loadError0, and 7017's saved
            // and live settings are equal, with no line marked by >>.
            Assert.EndsWith(Var.msg_loadError0, Node(cmp, " -7017").Text);
            Assert.EndsWith(Var.msg_loadError0, Node(cmp, " -M-7060").Text);
            string[][] shown = Select(cmp, Node(cmp, " -7017"));
            Assert.Equal(shown[0], shown[1]);
            Assert.DoesNotContain(shown[0], l => l.StartsWith(">> "));
            CIO remote = new CIO();
            remote.usePort = 1;
            remote.module.Aliases = "RU-87P8";
            remote.module.remote8K = true;
            remote.module.moduleType = (int)ModuleType.REMOTE;
            // ShowSearchIO is given a hand-made RU-87P8 remote so that selecting its node runs
            // too; only the absence of an exception is checked.
            App.Call(cmp, "ShowSearchIO", remote, 0);
            Select(cmp, Node(cmp, " -RU-87P8(87K)"));
            cmp.Close();

            // Changing the TT of the module at COM1 address 1 and taking address 3 offline makes
            // the live side differ from the project. finally puts both back because later tests
            // share the simulator.
            app.Sim.Find(1, 1).TT = 0x09;
            app.Sim.Find(1, 3).Online = false;
            try
            {
                cmp = Load(file);
                shown = Select(cmp, Node(cmp, " -7017"));
                // Differing lines carry >> on both sides, saved TT=08 against live TT=09, while
                // the unchanged CC=06 line stays unmarked.
                Assert.Contains(shown[0], l => l.StartsWith(">> ") && l.EndsWith("TT=08"));
                Assert.Contains(shown[1], l => l.StartsWith(">> ") && l.EndsWith("TT=09"));
                Assert.Contains(shown[0], l => l.EndsWith("CC=06") && !l.StartsWith(">> "));
            }
            finally
            {
                app.Sim.Find(1, 1).TT = 0x08;
                app.Sim.Find(1, 3).Online = true;
            }
            // The 7012 node got its text while address 3 was offline, so it still ends with
            // msg_loadError2 after the simulator is restored.
            Assert.EndsWith(Var.msg_loadError2, Node(cmp, " -7012").Text);
            cmp.Close();
        }

        [Fact]
        public void ModulesWithoutConfigurationAreWarnedAndAnotherModuleAnsweringIsMarked()
        {
            string file = SaveProject(false);
            // Without configuration loading, saving warns that modules have no configurations,
            // naming 7017 among them.
            Assert.Contains(App.Messages, m => m.Contains("don't have any configurations") && m.Contains("7017"));

            string txt = file.Replace('\\', '/');
            // Rewrites 7017 as 7018 in the COM1 lines and at line ends, for both line-ending
            // styles, so the project expects a module the simulator does not have at that address.
            File.WriteAllText(txt, File.ReadAllText(txt).Replace("COM1;7017;", "COM1;7018;").Replace(";7017\r\n", ";7018\r\n").Replace(";7017\n", ";7018\n"));
            ClientPool.clientList.Clear();
            frmCmpSearchMap cmp = Load(file);
            // The live 7017 answers where 7018 was saved, so the node shows the live id in
            // brackets followed by msg_loadError3.
            Assert.EndsWith(":[7017]" + Var.msg_loadError3, Node(cmp, " -7018").Text);
            cmp.Close();
        }
    }
}
