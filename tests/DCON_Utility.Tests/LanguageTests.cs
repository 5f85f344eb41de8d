/*
 * Checks that the language chosen in frmLanguage changes frmMain's texts at once through
 * RefreshUIText, and the texts of each form opened afterwards. It also checks that the choice
 * survives a reread of the settings, and that choosing English brings the English texts back.
 */
using System.Linq;
using System.Windows.Forms;
using LANNOTRA;
using Xunit;

namespace DCON_Utility.Tests
{
    /// <summary>The interface language chosen in frmLanguage, seen in the forms' own texts.</summary>
    [Collection("App")]
    public class LanguageTests
    {
        /// <summary>
        /// Opens frmLanguage, checks its two offered languages and saves the given one by calling
        /// the save button's handler, as a click would.
        /// </summary>
        private static void Choose(string language)
        {
            frmLanguage dialog = new frmLanguage();
            dialog.Show();
            ComboBox list = (ComboBox)App.Get(dialog, "cboLanguage");
            Assert.Equal(new[] { "English", "Traditional Chinese" }, list.Items.Cast<string>().ToArray());
            list.SelectedIndex = list.Items.IndexOf(language);
            App.Call(dialog, "btnSaveAs_Click", null, null);
        }

        private static string[] Columns(frmMain main)
        {
            return ((ListView)App.Get(main, "lstV")).Columns.Cast<ColumnHeader>().Select(c => c.Text).ToArray();
        }

        [Fact]
        public void AChosenLanguageRenamesTheMainListAtOnceAndOpensEachFormInItUntilEnglishIsChosen()
        {
            App.Fresh();
            frmMain main = new frmMain();
            main.Show();
            new frmComportOption().Show();
            new frmTerminal(null).Show();

            Choose("Traditional Chinese");
            App.Call(main, "RefreshUIText");
            // Column 2 holds the baud rate; it must read Baud Rate again once English is chosen
            // below.
            Assert.Equal("鮑率", Columns(main)[2]);
            frmComportOption options = new frmComportOption();
            options.Show();
            Assert.Equal("開始搜尋", ((Button)App.Get(options, "btnOK")).Text);
            frmTerminal terminal = new frmTerminal(null);
            terminal.Show();
            Assert.Equal("傳送", ((Button)App.Get(terminal, "btnSendCmd")).Text);

            // Restart drops the cached settings and reloads usingLang from the settings file, so
            // this shows the choice was written to disk.
            App.Restart();
            Assert.Equal("Traditional Chinese", Document.usingLang);
            Choose("English");
            App.Call(main, "RefreshUIText");
            Assert.Equal("Baud Rate", Columns(main)[2]);
            main.Close();
        }
    }
}
