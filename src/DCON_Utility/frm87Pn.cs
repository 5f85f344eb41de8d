/*
 * Keeps one module ID and one configuration command per slot in two parallel arrays, which are the
 * state all the handlers share. The form's Load event fills the slot and module lists and blanks
 * both arrays. Choosing a module proposes its configuration command, Set Slot copies the editors
 * into the arrays, and each change to the arrays is followed by ShowSlots redrawing the list. Save
 * writes the arrays as INI sections, and Load parses them back and then refreshes the list and the
 * editors.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using LANNOTRA;
using LANNOTRA.OffLineIO;

namespace DCON_Utility
{
    /// <summary>
    /// Offline configuration of an RU-87Pn unit: an 87K module and its configuration command for
    /// each slot, built without the unit attached, saved to and loaded from
    /// &lt;auto_config&gt;\&lt;name&gt;.ini in the layout SaveSearchMap writes for a backplane
    /// ([SlotN], ID, Firmware, TOTAL, Cnn).
    /// </summary>
    public class frm87Pn : Form
    {
        /// <summary>
        /// Bounds the arrays, the slot choices and the list rows; on load, a section numbered 8 or
        /// higher is ignored.
        /// </summary>
        private const int SlotCount = 8;
        /// <summary>
        /// Indexed by slot number. An empty string marks an empty slot, and Save skips such slots;
        /// the arrays start as nulls until the Load event or the Load button sets them to empty
        /// strings.
        /// </summary>
        private string[] slotID = new string[SlotCount];
        /// <summary>
        /// The command for each slot, kept empty whenever the slot has no module; Save writes it as
        /// C00.
        /// </summary>
        private string[] slotCmd = new string[SlotCount];

        private System.ComponentModel.IContainer components = null;
        private ListView lstSlots;
        private ColumnHeader clmSlot;
        private ColumnHeader clmModule;
        private ColumnHeader clmConfig;
        private Label lbSlot;
        private ComboBox cboSlot;
        private Label lbModule;
        private ComboBox cboModule;
        private Label lbConfig;
        private TextBox txtConfig;
        private Button btnSet;
        private Label lbFile;
        private TextBox txtFile;
        private Button btnSave;
        private Button btnLoad;

        public frm87Pn()
        {
            InitializeComponent();
        }

        private void frm87Pn_Load(object sender, EventArgs e)
        {
            this.Text = "Offline Configuration for 87PN";
            for (int i = 0; i < SlotCount; i++)
            {
                cboSlot.Items.Add(i.ToString());
                slotID[i] = string.Empty;
                slotCmd[i] = string.Empty;
            }
            // The blank first item lets a slot be cleared: choosing it and pressing Set Slot
            // stores an empty ID and an empty command.
            cboModule.Items.Add("");
            foreach (string id in IOList.Load87KList())
            {
                cboModule.Items.Add(id);
            }
            // Moving from no selection to index 0 raises cboSlot_SelectedIndexChanged, which loads
            // slot 0's empty values into the editors.
            cboSlot.SelectedIndex = 0;
            ShowSlots();
        }

        /// <summary>
        /// The module's "SET_CONFIGURATION" command from the module data, at address 00, as the
        /// starting configuration of a slot.
        /// </summary>
        private void cboModule_SelectedIndexChanged(object sender, EventArgs e)
        {
            CIO io = new CIO();
            io.module.ID = cboModule.Text;
            io.CheckProtocolSupport(ref io, false);
            // Receives the command's place in the list; only the returned text is used here.
            int i = -1;
            string cmd = io.GetCmd("SET_CONFIGURATION", ref i);
            // Keeps the first character, puts "00" in place of the next two and keeps the rest;
            // for example "%0101400600" becomes "%0001400600". A command of three characters or
            // fewer is used unchanged.
            txtConfig.Text = cmd.Length > 3 ? cmd.Substring(0, 1) + "00" + cmd.Substring(3) : cmd;
        }

        private void cboSlot_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The module is set first because its change handler can overwrite txtConfig with a
            // default command; the stored command is then written over it on the next line.
            cboModule.Text = slotID[cboSlot.SelectedIndex];
            txtConfig.Text = slotCmd[cboSlot.SelectedIndex];
        }

        private void btnSet_Click(object sender, EventArgs e)
        {
            slotID[cboSlot.SelectedIndex] = cboModule.Text;
            // An empty module always clears the command, so a slot never keeps a command without a
            // module. Otherwise the typed text is trimmed and upper-cased.
            slotCmd[cboSlot.SelectedIndex] = cboModule.Text == string.Empty ? string.Empty : txtConfig.Text.Trim().ToUpper();
            ShowSlots();
        }

        private void ShowSlots()
        {
            // All eight rows are rebuilt from the arrays on every call, so the list never keeps
            // stale rows.
            lstSlots.Items.Clear();
            for (int i = 0; i < SlotCount; i++)
            {
                ListViewItem item = new ListViewItem("Slot " + i.ToString());
                item.SubItems.Add(slotID[i]);
                item.SubItems.Add(slotCmd[i]);
                lstSlots.Items.Add(item);
            }
        }

        private string FileName()
        {
            // Adds ".ini" to the trimmed text box value under the auto configuration folder; an
            // empty name gives a file named ".ini".
            return Path.Combine(Document.autoConfigPath, txtFile.Text.Trim() + ".ini");
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // StreamWriter does not create missing folders, so the folder is made before the file
            // is opened.
            FileUtil.MKDir(Document.autoConfigPath);
            // false overwrites an existing file. The encoding matches the one btnLoad_Click reads
            // with.
            StreamWriter sw = new StreamWriter(FileName(), false, System.Text.Encoding.Default);
            // The shared comment lines go between [COMMENTS] and [END], ahead of all slot
            // sections.
            sw.WriteLine("[COMMENTS]");
            foreach (string str in INIComment.lines)
            {
                sw.WriteLine(str);
            }
            sw.WriteLine("[END]");
            for (int i = 0; i < SlotCount; i++)
            {
                // Slots without a module get no section, so reloading the file leaves them empty.
                if (slotID[i] == string.Empty)
                    continue;
                sw.WriteLine("[Slot" + i.ToString() + "]");
                sw.WriteLine("ID=" + slotID[i]);
                sw.WriteLine("Firmware=");
                // TOTAL counts the commands and is written in hex. Here it is only 0 or 1; for
                // example, a slot with a command writes TOTAL=1 followed by C00=<command>.
                int total = slotCmd[i] == string.Empty ? 0 : 1;
                sw.WriteLine("TOTAL=" + total.ToString("X"));
                if (total > 0)
                    sw.WriteLine("C00=" + slotCmd[i]);
            }
            sw.Close();
            MessageBox.Show("Saved to " + FileName(), "Offline Configuration for 87PN");
        }

        private void btnLoad_Click(object sender, EventArgs e)
        {
            if (!FileUtil.IsFileExist(FileName()))
            {
                MessageBox.Show(FileName() + " does not exist", "Offline Configuration for 87PN");
                return;
            }
            int slot = -1;
            // Every slot is blanked first, so slots that have no section in the file end up empty
            // instead of keeping earlier edits.
            for (int i = 0; i < SlotCount; i++)
            {
                slotID[i] = string.Empty;
                slotCmd[i] = string.Empty;
            }
            foreach (string line in File.ReadAllLines(FileName(), System.Text.Encoding.Default))
            {
                // "[Slot3]" yields Substring(5, 1) = "3". Text between "[Slot" and "]" that is not
                // a number makes Convert.ToInt32 throw a FormatException. Because slot starts at
                // -1, ID and C00 lines that come before the first slot section are ignored. Only
                // ID and C00 are read; TOTAL, Firmware and any other Cnn keys are skipped.
                if (line.StartsWith("[Slot"))
                    slot = Convert.ToInt32(line.Substring(5, line.Length - 6));
                else if (slot >= 0 && slot < SlotCount && line.StartsWith("ID="))
                    slotID[slot] = line.Substring(3);
                else if (slot >= 0 && slot < SlotCount && line.StartsWith("C00="))
                    slotCmd[slot] = line.Substring(4);
            }
            ShowSlots();
            // Reloads the editors from the arrays for whichever slot is currently selected.
            cboSlot_SelectedIndexChanged(this, EventArgs.Empty);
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
            this.lstSlots = new System.Windows.Forms.ListView();
            this.clmSlot = new System.Windows.Forms.ColumnHeader();
            this.clmModule = new System.Windows.Forms.ColumnHeader();
            this.clmConfig = new System.Windows.Forms.ColumnHeader();
            this.lbSlot = new System.Windows.Forms.Label();
            this.cboSlot = new System.Windows.Forms.ComboBox();
            this.lbModule = new System.Windows.Forms.Label();
            this.cboModule = new System.Windows.Forms.ComboBox();
            this.lbConfig = new System.Windows.Forms.Label();
            this.txtConfig = new System.Windows.Forms.TextBox();
            this.btnSet = new System.Windows.Forms.Button();
            this.lbFile = new System.Windows.Forms.Label();
            this.txtFile = new System.Windows.Forms.TextBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnLoad = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lstSlots
            // 
            this.lstSlots.Columns.Add(this.clmSlot);
            this.lstSlots.Columns.Add(this.clmModule);
            this.lstSlots.Columns.Add(this.clmConfig);
            this.lstSlots.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.lstSlots.Location = new System.Drawing.Point(3, 3);
            this.lstSlots.Name = "lstSlots";
            this.lstSlots.Size = new System.Drawing.Size(420, 230);
            this.lstSlots.TabIndex = 1;
            this.lstSlots.View = System.Windows.Forms.View.Details;
            this.clmSlot.Text = "Slot";
            this.clmSlot.Width = 70;
            this.clmModule.Text = "Module";
            this.clmModule.Width = 120;
            this.clmConfig.Text = "Configuration";
            this.clmConfig.Width = 200;
            // 
            // lbSlot, cboSlot
            // 
            this.lbSlot.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.lbSlot.Location = new System.Drawing.Point(430, 6);
            this.lbSlot.Name = "lbSlot";
            this.lbSlot.Size = new System.Drawing.Size(100, 20);
            this.lbSlot.Text = "Slot";
            this.cboSlot.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboSlot.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.cboSlot.Location = new System.Drawing.Point(430, 28);
            this.cboSlot.Name = "cboSlot";
            this.cboSlot.Size = new System.Drawing.Size(160, 24);
            this.cboSlot.TabIndex = 2;
            this.cboSlot.SelectedIndexChanged += new System.EventHandler(this.cboSlot_SelectedIndexChanged);
            // 
            // lbModule, cboModule
            // 
            this.lbModule.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.lbModule.Location = new System.Drawing.Point(430, 58);
            this.lbModule.Name = "lbModule";
            this.lbModule.Size = new System.Drawing.Size(100, 20);
            this.lbModule.Text = "87K Module";
            this.cboModule.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboModule.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.cboModule.Location = new System.Drawing.Point(430, 80);
            this.cboModule.Name = "cboModule";
            this.cboModule.Size = new System.Drawing.Size(160, 24);
            this.cboModule.TabIndex = 3;
            this.cboModule.SelectedIndexChanged += new System.EventHandler(this.cboModule_SelectedIndexChanged);
            // 
            // lbConfig, txtConfig, btnSet
            // 
            this.lbConfig.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.lbConfig.Location = new System.Drawing.Point(430, 110);
            this.lbConfig.Name = "lbConfig";
            this.lbConfig.Size = new System.Drawing.Size(160, 20);
            this.lbConfig.Text = "Configuration";
            this.txtConfig.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.txtConfig.Location = new System.Drawing.Point(430, 132);
            this.txtConfig.Name = "txtConfig";
            this.txtConfig.Size = new System.Drawing.Size(160, 24);
            this.txtConfig.TabIndex = 4;
            this.btnSet.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.btnSet.Location = new System.Drawing.Point(430, 164);
            this.btnSet.Name = "btnSet";
            this.btnSet.Size = new System.Drawing.Size(160, 30);
            this.btnSet.TabIndex = 5;
            this.btnSet.Text = "Set Slot";
            this.btnSet.Click += new System.EventHandler(this.btnSet_Click);
            // 
            // lbFile, txtFile, btnSave, btnLoad
            // 
            this.lbFile.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.lbFile.Location = new System.Drawing.Point(3, 245);
            this.lbFile.Name = "lbFile";
            this.lbFile.Size = new System.Drawing.Size(80, 20);
            this.lbFile.Text = "File name";
            this.txtFile.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.txtFile.Location = new System.Drawing.Point(86, 242);
            this.txtFile.Name = "txtFile";
            this.txtFile.Size = new System.Drawing.Size(180, 24);
            this.txtFile.TabIndex = 6;
            this.txtFile.Text = "RU87Pn";
            this.btnSave.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.btnSave.Location = new System.Drawing.Point(274, 240);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(150, 30);
            this.btnSave.TabIndex = 7;
            this.btnSave.Text = "Save";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            this.btnLoad.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.btnLoad.Location = new System.Drawing.Point(430, 240);
            this.btnLoad.Name = "btnLoad";
            this.btnLoad.Size = new System.Drawing.Size(160, 30);
            this.btnLoad.TabIndex = 8;
            this.btnLoad.Text = "Load";
            this.btnLoad.Click += new System.EventHandler(this.btnLoad_Click);
            // 
            // frm87Pn
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(598, 280);
            this.Controls.Add(this.lstSlots);
            this.Controls.Add(this.lbSlot);
            this.Controls.Add(this.cboSlot);
            this.Controls.Add(this.lbModule);
            this.Controls.Add(this.cboModule);
            this.Controls.Add(this.lbConfig);
            this.Controls.Add(this.txtConfig);
            this.Controls.Add(this.btnSet);
            this.Controls.Add(this.lbFile);
            this.Controls.Add(this.txtFile);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnLoad);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frm87Pn";
            this.Text = "frm87Pn";
            this.Load += new System.EventHandler(this.frm87Pn_Load);
            this.ResumeLayout(false);
        }
    }
}
