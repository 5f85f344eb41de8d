/*
 * Shows read-only text in one of two layouts, chosen at Load from the mode given to the
 * constructor. In FAQ mode the topic list holds the folder's .txt file names, and selecting a
 * topic reads that file into the text box. In the other mode the list is hidden, the text box is
 * widened over its place, and WhatsNew.txt from the program folder is shown. Both paths show their
 * text through ShowFile.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using LANNOTRA;

namespace DCON_Utility
{
    /// <summary>
    /// Shows the program's What's New text (mode "NEW", from WhatsNew.txt beside the program) or
    /// the FAQ (mode "FAQ"): one topic per .txt file of the given folder, listed by file name.
    /// </summary>
    public class frmWhatsNew : Form
    {
        /// <summary>
        /// Only the exact value "FAQ" selects the topic layout; any other value, not just "NEW",
        /// gives the What's New layout.
        /// </summary>
        private string mode;
        /// <summary>
        /// Read only in FAQ mode, both to list the topics and to rebuild a topic's file path.
        /// </summary>
        private string folder;

        private System.ComponentModel.IContainer components = null;
        private ListBox lstTopic;
        private TextBox txtText;
        private Button btnClose;

        public frmWhatsNew(string showMode, string path)
        {
            mode = showMode;
            folder = path;
            InitializeComponent();
        }

        private void frmWhatsNew_Load(object sender, EventArgs e)
        {
            if (mode == "FAQ")
            {
                this.Text = "FAQ";
                if (Directory.Exists(folder))
                {
                    string[] files = Directory.GetFiles(folder, "*.txt");
                    // The full paths are sorted, which within one folder orders the topics by file
                    // name.
                    Array.Sort(files);
                    foreach (string f in files)
                    {
                        lstTopic.Items.Add(Path.GetFileNameWithoutExtension(f));
                    }
                }
                // Selecting the first topic raises lstTopic_SelectedIndexChanged, which shows it.
                // A missing or empty folder leaves the list and the text blank.
                if (lstTopic.Items.Count > 0)
                    lstTopic.SelectedIndex = 0;
            }
            else
            {
                this.Text = "What's New";
                this.TopMost = true;
                lstTopic.Visible = false;
                // The text box takes over the hidden list's space, running from the list's left
                // edge to the button's right edge: 3 to 599, a width of 596.
                txtText.Left = lstTopic.Left;
                txtText.Width = btnClose.Right - lstTopic.Left;
                string file = FileUtil.GetAppPath() + "WhatsNew.txt";
                // If the file is missing, the text box stays empty.
                if (FileUtil.IsFileExist(file))
                    ShowFile(file);
            }
        }

        private void lstTopic_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The index is -1 when no item is selected, which leaves nothing to show.
            if (lstTopic.SelectedIndex == -1)
                return;
            // The list holds names without an extension, so ".txt" is added back to rebuild the
            // path.
            ShowFile(Path.Combine(folder, lstTopic.Text + ".txt"));
        }

        /// <summary>Shows a text file, its lines ending in "\r\n" as the multiline box needs.</summary>
        private void ShowFile(string file)
        {
            // CRLF is turned into LF first, so the second replace cannot double it; mixed endings
            // all become CRLF, for example "a\r\nb\nc" becomes "a\r\nb\r\nc".
            txtText.Text = File.ReadAllText(file).Replace("\r\n", "\n").Replace("\n", "\r\n");
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lstTopic = new System.Windows.Forms.ListBox();
            this.txtText = new System.Windows.Forms.TextBox();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lstTopic
            // 
            this.lstTopic.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.lstTopic.Location = new System.Drawing.Point(3, 3);
            this.lstTopic.Name = "lstTopic";
            this.lstTopic.Size = new System.Drawing.Size(180, 290);
            this.lstTopic.TabIndex = 1;
            this.lstTopic.SelectedIndexChanged += new System.EventHandler(this.lstTopic_SelectedIndexChanged);
            // 
            // txtText
            // 
            this.txtText.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.txtText.Location = new System.Drawing.Point(189, 3);
            this.txtText.Multiline = true;
            this.txtText.Name = "txtText";
            this.txtText.ReadOnly = true;
            this.txtText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtText.Size = new System.Drawing.Size(410, 290);
            this.txtText.TabIndex = 2;
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnClose.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.btnClose.Location = new System.Drawing.Point(473, 299);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(126, 30);
            this.btnClose.TabIndex = 3;
            this.btnClose.Text = "OK";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // frmWhatsNew
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(602, 334);
            this.Controls.Add(this.lstTopic);
            this.Controls.Add(this.txtText);
            this.Controls.Add(this.btnClose);
            this.MinimizeBox = false;
            this.Name = "frmWhatsNew";
            this.Text = "frmWhatsNew";
            this.Load += new System.EventHandler(this.frmWhatsNew_Load);
            this.ResumeLayout(false);
        }
    }
}
