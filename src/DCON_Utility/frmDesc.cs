/*
 * A dialog for either writing or viewing a project's comment text. With mode false it pre-fills a
 * multiline box with a version, today's date and a "Description = " prompt; with mode true it
 * shows the lines between "[COMMENT]" and "[END]" from a file. The constructor first records each
 * control's current caption into gIO, then loads translated captions back onto the controls. On OK
 * the box text is split into lines in saveDescr for the caller to read after the dialog closes;
 * Cancel leaves that list empty.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LANNOTRA;
using LANNOTRA.OffLineIO;
using System.IO;

using System.Text;

namespace DCON_Utility
{
    public class frmDesc : Form
    {
        /// <summary>
        /// Static, so it is shared by every instance: each constructor call overwrites it, and a
        /// later frmDesc_Load reads whichever value was set last.
        /// </summary>
        private static bool loadMode = false;
        private static string password = string.Empty;
        private static string VerStr = string.Empty;
        /// <summary>
        /// Also static; only set when mode is true, so in mode false it keeps the path from any
        /// earlier instance.
        /// </summary>
        private static string filePath = string.Empty;
                
        /// <summary>
        /// Holds the caption pairs that GetUIText collects and LoadUIText reads back.
        /// </summary>
        private CIO gIO;

        private System.ComponentModel.IContainer components = null;
        private Button btnCancel;
        private Button btnSaveAs;
        private TextBox txtComment;

        /// <summary>
        /// In mode false enterStr is the version text; in mode true it is the file path and pwd is
        /// kept in password.
        /// </summary>
        public frmDesc(string enterStr, bool mode,string pwd)
        {
            gIO = new CIO();
            if (mode == false)
            {
                VerStr = enterStr;
            }
            else
            {
                password = pwd;
                filePath = enterStr;
            }

            loadMode = mode;

            // Must run before GetUIText and LoadUIText, which walk the Controls collection this
            // creates. GetUIText goes first so the default captions are recorded before LoadUIText
            // replaces them.
            InitializeComponent();
            GetUIText();
            LoadUIText();
        }

        /// <summary>
        /// Filled only by the OK handler; Cancel leaves it empty, so an empty list tells the caller
        /// nothing was confirmed.
        /// </summary>
        public List<string> saveDescr = new List<string>();

        private void frmDesc_Load(object sender, EventArgs e)
        {
            if (loadMode == false)
            {
                this.Text = "Add some comments to project " ;
                // Appends with +=, so any text already in the box stays in front of the prefilled
                // lines.
                txtComment.Text += "Version = " + VerStr + "\r\n";
                txtComment.Text += "Date Time = " + DateTime.Now.ToShortDateString() + "\r\n";
                txtComment.Text += "Description = ";
            }
            else
            {
                this.Text = "Loaded comments from project";
                // If the file is missing the box stays empty and no error is shown.
                if (FileUtil.IsFileExist(filePath))
                {
                    // Reads with the system default code page, so the file must use the same
                    // encoding it was written in.
                    StreamReader sr = new StreamReader(filePath, System.Text.Encoding.Default);

                    while (!sr.EndOfStream)
                    {
                        string sLine = sr.ReadLine();
                        // Marker lines are never shown. Example: lines "[COMMENT]", "a", "b",
                        // "[END]", "c" give "a\r\nb\r\n"; everything after the first "[END]" is
                        // ignored.
                        if (sLine == "[COMMENT]" || sLine == "[END]")
                        {
                            if (sLine == "[END]")
                                break;

                            continue;
                        }

                        txtComment.Text += sLine + "\r\n";

                    }
                    sr.Close();
                }
            }
        }

        /// <summary>
        /// 加載多語言界面
        /// </summary>
        private void LoadUIText()
        {
            FontStyle fStyle = FontStyle.Regular;
            float psize = 12;
            // After this call, a control whose trimmed Text equals gIO.uiName[i] gets
            // gIO.uiValue[i], so the two lists must line up by index.
            Document.LoadUIText(ref gIO);
            int i = 0;
            try
            {
                
                foreach (Control ctr in Controls)
                {
                    fStyle = ctr.Font.Style;
                    psize = ctr.Font.Size;
                    // The font is switched to Tahoma, keeping size and style, for every top-level
                    // control, text boxes included, because this runs before the skip below.
                    // Controls nested inside tab pages keep their font.
                    ctr.Font = new Font("Tahoma", psize, fStyle);
                    // Text and combo boxes hold user data, not captions, so their text is never
                    // translated.
                    if (ctr is ComboBox || ctr is TextBox)
                        continue;

                    if (ctr is TabControl )
                    {
                        TabControl tCtr = (TabControl)ctr;
                        // Handles at most two levels of nested TabControls; controls deeper than
                        // that are left untranslated.
                        for (int pid = 0; pid < tCtr.TabPages.Count; pid++)
                        {
                            i = 0;
                            foreach (string name in gIO.uiName)
                            {
                                // Only the first matching name is used, so a duplicated name in
                                // uiName always maps to its earliest value.
                                if (tCtr.TabPages[pid].Text.Trim() == name)
                                {
                                    tCtr.TabPages[pid].Text = gIO.uiValue[i];
                                    break;
                                }
                                i++;
                            }

                            foreach (Control pCtr in tCtr.TabPages[pid].Controls)
                            {
                                if (pCtr is ComboBox || pCtr is TextBox|| pCtr is NumericUpDown||pCtr is ListBox)
                                    continue;

                                if (pCtr is TabControl)
                                {
                                    TabControl tCtr2 = (TabControl)pCtr;
                                    for (int pid2 = 0; pid2 < tCtr2.TabPages.Count; pid2++)
                                    {
                                        i = 0;
                                        foreach (string name in gIO.uiName)
                                        {
                                            if (tCtr2.TabPages[pid2].Text.Trim() == name)
                                            {
                                                tCtr2.TabPages[pid2].Text = gIO.uiValue[i];
                                                break;
                                            }
                                            i++;
                                        }

                                        foreach (Control pCtr2 in tCtr2.TabPages[pid2].Controls)
                                        {
                                            if (pCtr2 is ComboBox || pCtr2 is TextBox || pCtr2 is NumericUpDown || pCtr2 is ListBox)
                                                continue ;

                                            i = 0;
                                            foreach (string name in gIO.uiName)
                                            {
                                                if (pCtr2.Text.Trim() == name)
                                                {
                                                    pCtr2.Text = gIO.uiValue[i];
                                                    break;
                                                }
                                                i++;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    i = 0;
                                    foreach (string name in gIO.uiName)
                                    {
                                        if (pCtr.Text.Trim() == name)
                                        {
                                            pCtr.Text = gIO.uiValue[i];
                                            break;
                                        }
                                        i++;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (ctr is ListBox)
                            continue;

                        i = 0;
                        foreach (string name in gIO.uiName)
                        {
                            if(ctr.Text.Trim() == name)
                            {
                                ctr.Text = gIO.uiValue[i];
                                break;
                            }
                            i++;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An exception stops the walk, so controls after the failing one keep their
                // untranslated text.
                LANNOTRA.EventCenter.Raise(e.Message, "Exception at LoadUILanguage");
            }            
        }

        /// <summary>
        /// 保存多語言界面
        /// </summary>
        private void GetUIText()
        {
            string uiName = string.Empty;
            string uiText = string.Empty;
            try
            {
                // In this form Controls holds btnCancel, btnSaveAs and txtComment in that order;
                // txtComment is skipped, so only the two button captions are recorded.
                foreach (Control ctr in Controls)
                {
                    if (ctr is ComboBox || ctr is TextBox)
                        continue;

                    if (ctr is TabControl)
                    {
                        TabControl tCtr = (TabControl)ctr;
                        for (int pid = 0; pid < tCtr.TabPages.Count; pid++)
                        {
                            uiName = tCtr.TabPages[pid].Name.Trim();
                            uiText = tCtr.TabPages[pid].Text.Trim();
                            // Tab page captions are added even when empty, unlike other controls
                            // below, which need non-empty text.
                            Document.AddUITextToIO(uiName, uiText, gIO);

                            foreach (Control pCtr in tCtr.TabPages[pid].Controls)
                            {
                                if (pCtr is ComboBox || pCtr is TextBox || pCtr is NumericUpDown || pCtr is ListBox)
                                    continue ;

                                if (pCtr is TabControl)
                                {
                                    TabControl tCtr2 = (TabControl)pCtr;
                                    for (int pid2 = 0; pid2 < tCtr2.TabPages.Count; pid2++)
                                    {
                                        uiName = tCtr2.TabPages[pid2].Name.Trim();
                                        uiText = tCtr2.TabPages[pid2].Text.Trim();
                                        Document.AddUITextToIO(uiName, uiText, gIO);

                                        foreach (Control pCtr2 in tCtr2.TabPages[pid2].Controls)
                                        {
                                            if (pCtr2 is ComboBox || pCtr2 is TextBox || pCtr2 is NumericUpDown || pCtr2 is ListBox)
                                                continue;

                                            uiName = pCtr2.Name.Trim();
                                            uiText = pCtr2.Text.Trim();
                                            // A control with a blank caption is left out of gIO.
                                            if (uiText != "" && uiText != null)
                                            {
                                                Document.AddUITextToIO(uiName, uiText, gIO);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    uiName = pCtr.Name.Trim();
                                    uiText = pCtr.Text.Trim();
                                    if (uiText != "" && uiText != null)
                                    {
                                        Document.AddUITextToIO(uiName, uiText, gIO);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (ctr is ListBox)
                            continue;

                        uiName = ctr.Name.Trim();
                        uiText = ctr.Text.Trim();
                        if (uiText != "" && uiText != null)
                        {
                            Document.AddUITextToIO(uiName, uiText, gIO);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LANNOTRA.EventCenter.Raise(e.Message, "Exception at SaveUILanguage");
            }
            
        }

        private void btnSaveAs_Click(object sender, EventArgs e)
        {
            // Called before the new lines are collected.
            INIComment.Clear();
            string str = txtComment.Text;
            string[] split;
            char[] delimiterChars = { '\n' };
            // Split always returns at least one element, so an empty box still adds one empty
            // string to saveDescr.
            split = str.Split(delimiterChars);
            if (split.Length > 0)
            {
                // Example: "Version = 1\r\nDescription = x\r\n" splits on '\n' into "Version =
                // 1\r", "Description = x\r" and "". Trim('\r') removes the carriage returns,
                // giving three entries, the last one empty.
                for(int i=0; i<split.Length; i++)
                    saveDescr.Add(split[i].Trim('\r'));
            }

            // btnSaveAs has DialogResult OK, so ShowDialog returns OK to the caller once the form
            // closes.
            this.Close();
                
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // btnCancel has DialogResult Cancel, and saveDescr is not touched.
            this.Close();
        }

        /// <summary>
        /// Disposes the designer container before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The order of the Controls.Add calls here is the order in which GetUIText and LoadUIText
        /// visit the controls.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmDesc));
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnSaveAs = new System.Windows.Forms.Button();
            this.txtComment = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.btnCancel.Location = new System.Drawing.Point(429, 299);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(126, 30);
            this.btnCancel.TabIndex = 132;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnSaveAs
            // 
            this.btnSaveAs.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnSaveAs.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.btnSaveAs.Location = new System.Drawing.Point(11, 299);
            this.btnSaveAs.Name = "btnSaveAs";
            this.btnSaveAs.Size = new System.Drawing.Size(126, 30);
            this.btnSaveAs.TabIndex = 131;
            this.btnSaveAs.Text = "OK";
            this.btnSaveAs.Click += new System.EventHandler(this.btnSaveAs_Click);
            // 
            // txtComment
            // 
            this.txtComment.AcceptsReturn = true;
            this.txtComment.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.txtComment.Location = new System.Drawing.Point(3, 3);
            this.txtComment.Multiline = true;
            this.txtComment.Name = "txtComment";
            this.txtComment.Size = new System.Drawing.Size(595, 290);
            this.txtComment.TabIndex = 130;
            // 
            // frmDesc
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(602, 344);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSaveAs);
            this.Controls.Add(this.txtComment);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.Name = "frmDesc";
            this.Text = "frmDesc";
            this.Load += new System.EventHandler(this.frmDesc_Load);
            this.ResumeLayout(false);
        }
    }
}
