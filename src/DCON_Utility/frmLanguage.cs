/*
 * Shows the languages known to LANNOTRA.Document in a combo box with the language in use
 * preselected. When OK is pressed it switches to the chosen language, translates its own captions
 * again and closes. On load it first records each control's current caption in gIO through
 * AddUITextToIO and, the first time (while gIO.LangSaved is false), saves those captions under
 * "English". It then loads the translation table and replaces matching captions, keeping each new
 * caption in preUIText. RefreshUIText later finds controls by those kept captions rather than by
 * uiName, so it relies on LoadUIText having filled preUIText first. All three caption walks visit
 * the same controls in the same order: top-level controls, tab pages and their controls, and one
 * further level of nested tab pages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace DCON_Utility
{
    /// <summary>
    /// Dialog with one combo box and one OK button, whose language list and captions come from
    /// LANNOTRA.Document and the gIO instance.
    /// </summary>
    public class frmLanguage : Form
    {
        private IContainer components;
        private Button btnSaveAs;
        private ComboBox cboLanguage;
        /// <summary>
        /// Set false while LoadLanguage clears and refills the combo box and true once it has
        /// finished.
        /// </summary>
        private bool activated;
        /// <summary>
        /// Position in langList of the entry equal to usingLang. If no entry matches, it keeps its
        /// earlier value, which is 0 on first use. For example, a list of English, Deutsch with
        /// usingLang Deutsch gives 1.
        /// </summary>
        private int usingIndex;

        /// <summary>
        /// Carries the module ID "Language", the flag LangSaved and the uiName and uiValue lists.
        /// The caption walks read those two lists as parallel lists, where the same index pairs a
        /// name with its text.
        /// </summary>
        private LANNOTRA.CIO gIO = new LANNOTRA.CIO();
        /// <summary>
        /// Captions as last applied to controls. LoadUIText appends to it in traversal order and
        /// RefreshUIText overwrites entries in place. A position in this list is also used as the
        /// index into gIO.uiValue.
        /// </summary>
        private List<string> preUIText = new List<string>();

        protected override void Dispose(bool disposing)
        {
            // components is only released when disposing from code and when a container was
            // created; the base form then releases the controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the button and combo box and wires Click, Load and Activated. Layout is suspended
        /// so position and size settle once at ResumeLayout.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnSaveAs = new Button();
            this.cboLanguage = new ComboBox();
            SuspendLayout();

            this.btnSaveAs.Location = new Point(235, 13);
            this.btnSaveAs.Name = "btnSaveAs";
            this.btnSaveAs.Size = new Size(58, 32);
            this.btnSaveAs.TabIndex = 6;
            this.btnSaveAs.Text = "OK";
            this.btnSaveAs.Click += new EventHandler(btnSaveAs_Click);

            this.cboLanguage.Location = new Point(16, 20);
            this.cboLanguage.Name = "cboLanguage";
            this.cboLanguage.Size = new Size(205, 23);
            this.cboLanguage.TabIndex = 5;

            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScroll = true;
            ClientSize = new Size(323, 66);
            Controls.Add(this.btnSaveAs);
            Controls.Add(this.cboLanguage);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmLanguage";
            Text = "Language";
            Load += new EventHandler(this.frmLanguage_Load);
            Activated += new EventHandler(this.frmLanguage_Activated);
            ResumeLayout(false);
        }

        /// <summary>
        /// The module ID is set and the tool settings are loaded into gIO before the controls
        /// exist, so gIO is ready by the time Load fires.
        /// </summary>
        public frmLanguage()
        {
            this.gIO.module.ID = "Language";
            LANNOTRA.Document.LoadToolINI(ref this.gIO);

            InitializeComponent();
        }

        /// <summary>
        /// The order matters. The combo box is filled first. Then the untouched design captions are
        /// collected, since GetUIText must see them before any translation replaces them. Only then
        /// is the translation applied.
        /// </summary>
        private void frmLanguage_Load(object sender, EventArgs e)
        {
            LoadLanguage();
            GetUIText();
            // The flag is set before saving, so the "English" default set is written at most once
            // per gIO state. For this form only the button passes the filters, so the saved pair
            // is ("OK", "OK").
            if (!this.gIO.LangSaved)
            {
                this.gIO.LangSaved = true;
                LANNOTRA.Document.SaveUILanguage(this.gIO, "English", this.gIO.uiName, this.gIO.uiValue, false);
            }
            // Runs after GetUIText because it matches controls by their still untranslated
            // captions.
            LoadUIText();
        }

        /// <summary>
        /// For each eligible control, scans gIO.uiName for an exact match with the trimmed caption
        /// and takes uiValue at the same position. The scan stops at the first match; a control
        /// with no match keeps its text. For example, with uiName ["OK","Cancel"] and uiValue
        /// ["Aceptar","Cancelar"], the button "OK" matches at 0, becomes "Aceptar", and "Aceptar"
        /// is appended to preUIText.
        /// </summary>
        private void LoadUIText()
        {
            int num = 0;
            LANNOTRA.Document.LoadUIText(ref this.gIO);
            try
            {
                foreach (Control control in this.Controls)
                {
                    // Combo boxes and text boxes are skipped because their Text holds user data,
                    // not a caption. Nested levels also skip NumericUpDown and ListBox.
                    if (!(control is ComboBox) && !(control is TextBox))
                    {
                        if (control is TabControl)
                        {
                            TabControl control2 = (TabControl)control;
                            for (int i = 0; i < control2.TabPages.Count; i++)
                            {
                                // num is the position inside uiName for the current scan, so it
                                // restarts at 0 for every page and control.
                                num = 0;
                                foreach (string str in this.gIO.uiName)
                                {
                                    if (control2.TabPages[i].Text.Trim() == str)
                                    {
                                        control2.TabPages[i].Text = this.gIO.uiValue[num];
                                        this.preUIText.Add(this.gIO.uiValue[num]);
                                        break;
                                    }
                                    num++;
                                }
                                // Controls on each page are matched by caption. A TabControl among
                                // them is entered once more.
                                foreach (Control control3 in control2.TabPages[i].Controls)
                                {
                                    if (!(control3 is ComboBox) && !(control3 is TextBox) && !(control3 is NumericUpDown) && !(control3 is ListBox))
                                    {
                                        if (control3 is TabControl)
                                        {
                                            TabControl control4 = (TabControl)control3;
                                            for (int j = 0; j < control4.TabPages.Count; j++)
                                            {
                                                num = 0;
                                                foreach (string str in this.gIO.uiName)
                                                {
                                                    if (control4.TabPages[j].Text.Trim() == str)
                                                    {
                                                        control4.TabPages[j].Text = this.gIO.uiValue[num];
                                                        this.preUIText.Add(this.gIO.uiValue[num]);
                                                        break;
                                                    }
                                                    num++;
                                                }
                                                // Controls on second-level pages are only matched by
                                                // caption; a TabControl found here is not entered.
                                                foreach (Control control5 in control4.TabPages[j].Controls)
                                                {
                                                    if (!(control5 is ComboBox) && !(control5 is TextBox) && !(control5 is NumericUpDown) && !(control5 is ListBox))
                                                    {
                                                        num = 0;
                                                        foreach (string str in this.gIO.uiName)
                                                        {
                                                            if (control5.Text.Trim() == str)
                                                            {
                                                                control5.Text = this.gIO.uiValue[num];
                                                                this.preUIText.Add(this.gIO.uiValue[num]);
                                                                break;
                                                            }
                                                            num++;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            num = 0;
                                            foreach (string str in this.gIO.uiName)
                                            {
                                                if (control3.Text.Trim() == str)
                                                {
                                                    control3.Text = this.gIO.uiValue[num];
                                                    this.preUIText.Add(this.gIO.uiValue[num]);
                                                    break;
                                                }
                                                num++;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (!(control is ListBox))
                        {
                            num = 0;
                            foreach (string str in this.gIO.uiName)
                            {
                                if (control.Text.Trim() == str)
                                {
                                    control.Text = this.gIO.uiValue[num];
                                    this.preUIText.Add(this.gIO.uiValue[num]);
                                    break;
                                }
                                num++;
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                LANNOTRA.EventCenter.Raise(exception.Message, "Exception at LoadUILanguage");
            }
        }

        /// <summary>
        /// Registers every eligible caption with gIO through AddUITextToIO as a pair whose name and
        /// value are both the trimmed current text. It uses the same traversal and type filters as
        /// LoadUIText.
        /// </summary>
        private void GetUIText()
        {
            string uiName = string.Empty;
            string uiValue = string.Empty;
            try
            {
                foreach (Control control in this.Controls)
                {
                    if (!(control is ComboBox) && !(control is TextBox))
                    {
                        if (control is TabControl)
                        {
                            TabControl control2 = (TabControl)control;
                            for (int i = 0; i < control2.TabPages.Count; i++)
                            {
                                // Tab page captions are registered even when they trim to empty.
                                // Other controls are registered only when their caption is
                                // non-empty.
                                uiName = control2.TabPages[i].Text.Trim();
                                uiValue = control2.TabPages[i].Text.Trim();
                                LANNOTRA.Document.AddUITextToIO(uiName, uiValue, this.gIO);
                                foreach (Control control3 in control2.TabPages[i].Controls)
                                {
                                    if (!(control3 is ComboBox) && !(control3 is TextBox) && !(control3 is NumericUpDown) && !(control3 is ListBox))
                                    {
                                        if (control3 is TabControl)
                                        {
                                            TabControl control4 = (TabControl)control3;
                                            for (int j = 0; j < control4.TabPages.Count; j++)
                                            {
                                                uiName = control4.TabPages[j].Text.Trim();
                                                uiValue = control4.TabPages[j].Text.Trim();
                                                LANNOTRA.Document.AddUITextToIO(uiName, uiValue, this.gIO);
                                                foreach (Control control5 in control4.TabPages[j].Controls)
                                                {
                                                    if (!(control5 is ComboBox) && !(control5 is TextBox) && !(control5 is NumericUpDown) && !(control5 is ListBox))
                                                    {
                                                        uiName = control5.Text.Trim();
                                                        uiValue = control5.Text.Trim();
                                                        // Captions that trim to empty are not registered.
                                                        if ((uiValue != "") && (uiValue != null))
                                                        {
                                                            LANNOTRA.Document.AddUITextToIO(uiName, uiValue, this.gIO);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            uiName = control3.Text.Trim();
                                            uiValue = control3.Text.Trim();
                                            if ((uiValue != "") && (uiValue != null))
                                            {
                                                LANNOTRA.Document.AddUITextToIO(uiName, uiValue, this.gIO);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (!(control is ListBox))
                        {
                            uiName = control.Text.Trim();
                            uiValue = control.Text.Trim();
                            if ((uiValue != "") && (uiValue != null))
                            {
                                LANNOTRA.Document.AddUITextToIO(uiName, uiValue, this.gIO);
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                LANNOTRA.EventCenter.Raise(exception.Message, "Exception at SaveUILanguage");
            }
        }

        /// <summary>
        /// Rebuilds the combo box from a freshly loaded langList and selects the entry equal to
        /// usingLang.
        /// </summary>
        private void LoadLanguage()
        {
            this.activated = false;
            this.cboLanguage.Items.Clear();
            // Reloads langList before reading it, so the combo box reflects the current list
            // rather than an earlier load.
            LANNOTRA.Document.LoadLangList();
            int num = 0;
            foreach (string str in LANNOTRA.Document.langList)
            {
                // The match is exact and case-sensitive; with duplicate entries the last one wins.
                if (str == LANNOTRA.Document.usingLang)
                {
                    this.usingIndex = num;
                }
                this.cboLanguage.Items.Add(str);
                num++;
            }
            this.cboLanguage.SelectedIndex = this.usingIndex;
            this.activated = true;
        }

        /// <summary>
        /// ChangeLanguage is only called when an entry is selected. RefreshUIText and Close run
        /// either way, so pressing OK with no selection reapplies the current table before closing.
        /// </summary>
        private void btnSaveAs_Click(object sender, EventArgs e)
        {
            if (this.cboLanguage.SelectedIndex >= 0)
            {
                string language = this.cboLanguage.Text;
                LANNOTRA.Document.ChangeLanguage(language);
            }
            RefreshUIText();
            base.Close();
        }

        /// <summary>
        /// Reloads the table after a language change and matches each eligible control's current
        /// caption against preUIText instead of uiName. On a match, it sets the control to uiValue
        /// at that position and records the new text back into preUIText, so a later refresh can
        /// find the control again. For example, with preUIText ["Aceptar"] and a new uiValue
        /// ["OK"], the button "Aceptar" is found at 0, becomes "OK", and preUIText[0] becomes "OK".
        /// </summary>
        private void RefreshUIText()
        {
            int num = 0;
            // The table must be reloaded here because ChangeLanguage has just switched the
            // language that LoadUIText reads from.
            LANNOTRA.Document.LoadUIText(ref this.gIO);
            try
            {
                foreach (Control control in this.Controls)
                {
                    if (!(control is ComboBox) && !(control is TextBox))
                    {
                        if (control is TabControl)
                        {
                            TabControl control2 = (TabControl)control;
                            for (int i = 0; i < control2.TabPages.Count; i++)
                            {
                                num = 0;
                                foreach (string str in this.preUIText)
                                {
                                    if (control2.TabPages[i].Text.Trim() == str)
                                    {
                                        control2.TabPages[i].Text = this.gIO.uiValue[num];
                                        this.preUIText[num] = this.gIO.uiValue[num];
                                        break;
                                    }
                                    num++;
                                }
                                foreach (Control control3 in control2.TabPages[i].Controls)
                                {
                                    if (!(control3 is ComboBox) && !(control3 is TextBox) && !(control3 is NumericUpDown) && !(control3 is ListBox))
                                    {
                                        if (control3 is TabControl)
                                        {
                                            TabControl control4 = (TabControl)control3;
                                            for (int j = 0; j < control4.TabPages.Count; j++)
                                            {
                                                num = 0;
                                                foreach (string str in this.preUIText)
                                                {
                                                    if (control4.TabPages[j].Text.Trim() == str)
                                                    {
                                                        control4.TabPages[j].Text = this.gIO.uiValue[num];
                                                        this.preUIText[num] = this.gIO.uiValue[num];
                                                        break;
                                                    }
                                                    num++;
                                                }
                                                // As in LoadUIText, second-level page controls are
                                                // matched by caption only and not entered further.
                                                foreach (Control control5 in control4.TabPages[j].Controls)
                                                {
                                                    if (!(control5 is ComboBox) && !(control5 is TextBox) && !(control5 is NumericUpDown) && !(control5 is ListBox))
                                                    {
                                                        num = 0;
                                                        foreach (string str in this.preUIText)
                                                        {
                                                            if (control5.Text.Trim() == str)
                                                            {
                                                                control5.Text = this.gIO.uiValue[num];
                                                                this.preUIText[num] = this.gIO.uiValue[num];
                                                                break;
                                                            }
                                                            num++;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            num = 0;
                                            foreach (string str in this.preUIText)
                                            {
                                                if (control3.Text.Trim() == str)
                                                {
                                                    control3.Text = this.gIO.uiValue[num];
                                                    this.preUIText[num] = this.gIO.uiValue[num];
                                                    break;
                                                }
                                                num++;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (!(control is ListBox))
                        {
                            num = 0;
                            foreach (string str in this.preUIText)
                            {
                                if (control.Text.Trim() == str)
                                {
                                    control.Text = this.gIO.uiValue[num];
                                    this.preUIText[num] = this.gIO.uiValue[num];
                                    break;
                                }
                                num++;
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                LANNOTRA.EventCenter.Raise(exception.Message, "Exception at LoadUILanguage");
            }
        }

        /// <summary>
        /// Sets activated if LoadLanguage left it false. Otherwise activation changes nothing.
        /// </summary>
        private void frmLanguage_Activated(object sender, EventArgs e)
        {
            if (!this.activated)
            {
                this.activated = true;
            }
        }
    }
}
