namespace DCON_Utility
{
    partial class frmCmpSearchMap
    {
        /// <summary>
        /// Designer 所需的變數。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清除任何使用中的資源。
        /// </summary>
        /// <param name="disposing">如果應該處置受控資源則為 true，否則為 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer 產生的程式碼

        /// <summary>
        /// Designer 支援所需的方法 - 不要
        /// 使用程式碼編輯器修改這個方法的內容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCmpSearchMap));
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.statusBar = new System.Windows.Forms.StatusBar();
            this.pBar = new System.Windows.Forms.ProgressBar();
            this.treeV = new System.Windows.Forms.TreeView();
            this.timer1 = new System.Windows.Forms.Timer();
            this.rhFile = new System.Windows.Forms.ListBox();
            this.rhIO = new System.Windows.Forms.ListBox();
            this.label4 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Arial Narrow", 11.25F, System.Drawing.FontStyle.Bold);
            this.label3.Location = new System.Drawing.Point(225, 8);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(299, 20);
            this.label3.Text = "Configurations loaded from module";
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Arial Narrow", 11.25F, System.Drawing.FontStyle.Bold);
            this.label2.Location = new System.Drawing.Point(605, 8);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(301, 20);
            this.label2.Text = "Configurations loaded from file";
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Arial Narrow", 11.25F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(-96, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(109, 20);
            this.label1.Text = "COM port I/O list";
            // 
            // statusBar
            // 
            this.statusBar.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.statusBar.Location = new System.Drawing.Point(0, 789);
            this.statusBar.Name = "statusBar";
            this.statusBar.Size = new System.Drawing.Size(980, 27);
            // 
            // pBar
            // 
            this.pBar.Location = new System.Drawing.Point(3, 779);
            this.pBar.Maximum = 255;
            this.pBar.Name = "pBar";
            this.pBar.Size = new System.Drawing.Size(969, 10);
            this.pBar.Value = 50;
            // 
            // treeV
            // 
            this.treeV.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            this.treeV.Location = new System.Drawing.Point(3, 31);
            this.treeV.Name = "treeV";
            this.treeV.Size = new System.Drawing.Size(216, 738);
            this.treeV.TabIndex = 6;
            this.treeV.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeV_AfterSelect);
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // rhFile
            // 
            this.rhFile.Location = new System.Drawing.Point(603, 31);
            this.rhFile.Name = "rhFile";
            this.rhFile.Size = new System.Drawing.Size(374, 738);
            this.rhFile.TabIndex = 11;
            // 
            // rhIO
            // 
            this.rhIO.Location = new System.Drawing.Point(225, 31);
            this.rhIO.Name = "rhIO";
            this.rhIO.Size = new System.Drawing.Size(374, 738);
            this.rhIO.TabIndex = 12;
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Arial Narrow", 11.25F, System.Drawing.FontStyle.Bold);
            this.label4.Location = new System.Drawing.Point(19, 8);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(109, 20);
            this.label4.Text = "COM port I/O list";
            // 
            // frmCmpSearchMap
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(997, 813);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.rhIO);
            this.Controls.Add(this.rhFile);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.statusBar);
            this.Controls.Add(this.pBar);
            this.Controls.Add(this.treeV);
            this.Icon = ((System.Drawing.Icon) (resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "frmCmpSearchMap";
            this.Text = "frmCmpSearchMap";
            this.Load += new System.EventHandler(this.frmCmpSearchMap_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmCmpSearchMap_Closing);
            this.ResumeLayout(false);
        }

        #endregion
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.StatusBar statusBar;
        private System.Windows.Forms.ProgressBar pBar;
        private System.Windows.Forms.TreeView treeV;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.ListBox rhFile;
        private System.Windows.Forms.ListBox rhIO;
        private System.Windows.Forms.Label label4;
    }
}
