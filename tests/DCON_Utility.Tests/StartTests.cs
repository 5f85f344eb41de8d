/*
 * Two tests drive the main window. The first start writes the English Main.ini table and sets
 * Utility.WhatsNew, while a second start leaves an edited table as it is and clears WhatsNew. The
 * About action opens a FAQ window whose topic list matches the FAQ folder's text files, and
 * choosing a topic shows that file's text.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LANNOTRA;
using Xunit;

namespace DCON_Utility.Tests
{
    [Collection("App")]
    public class StartTests
    {
        [Fact]
        public void FirstStartStoresTheEnglishTableOnceAndShowsWhatsNewOnce()
        {
            App.Fresh();
            frmMain main = new frmMain();
            main.Show();
            string table = Path.Combine(App.Dir, "language", "English", "Main.ini");
            Assert.True(Utility.WhatsNew);
            Assert.Contains("Baud Rate=Baud Rate", File.ReadAllText(table));
            main.Close();

            // Replacing the table with a single entry means any rewrite on the second start would
            // make the assertion on the file content fail.
            File.WriteAllText(table, "ID=ID\n");
            main = new frmMain();
            main.Show();
            Assert.False(Utility.WhatsNew);
            Assert.Equal("ID=ID\n", File.ReadAllText(table));
            Assert.Equal(12, ((ToolBar)App.Get(main, "searchBar")).Buttons.Count);
            main.Close();
        }

        [Fact]
        public void AboutListsTheFAQTopicsAndShowsTheChosenOne()
        {
            App.Fresh();
            frmMain main = new frmMain();
            main.Show();
            SearchTests.Click(main, "about");
            // Last picks the most recently opened frmWhatsNew titled FAQ if more than one is open.
            Form faq = Application.OpenForms.OfType<frmWhatsNew>().Last(f => f.Text == "FAQ");
            string[] files = Directory.GetFiles(Path.Combine(App.Dir, "FAQ"), "*.txt").OrderBy(f => f).ToArray();
            ListBox topics = (ListBox)App.Get(faq, "lstTopic");
            Assert.Equal(files.Select(Path.GetFileNameWithoutExtension), topics.Items.Cast<string>());
            topics.SelectedIndex = files.Length - 1;
            // Both sides turn CRLF into LF, so the result doesn't depend on line endings.
            Assert.Equal(File.ReadAllText(files.Last()).Replace("\r\n", "\n"), ((TextBox)App.Get(faq, "txtText")).Text.Replace("\r\n", "\n"));
            faq.Close();
            main.Close();
        }
    }
}
