using System.IO;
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

            File.WriteAllText(table, "ID=ID\n");
            main = new frmMain();
            main.Show();
            Assert.False(Utility.WhatsNew);
            Assert.Equal("ID=ID\n", File.ReadAllText(table));
            Assert.Equal(12, ((ToolBar)App.Get(main, "searchBar")).Buttons.Count);
            main.Close();
        }
    }
}
