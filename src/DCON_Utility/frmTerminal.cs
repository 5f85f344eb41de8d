/*
 * Gives a Windows CE form for sending one DCON, Modbus RTU or Modbus ASCII command over a serial
 * or backplane port and showing the reply. On load it fills the option combos, and
 * ChangePortOption switches the form between backplane and serial mode. Picking a module, either
 * from a client port's scan results or from a catalog list, replaces gIO and fills lstCmd with
 * that module's command titles. Picking a title puts the addressed command in txtCmd. Send or
 * Enter calls SendCmd, which opens the UART with the chosen settings, sends the command and closes
 * the port again. Static EventCenter events add lines to lstEvent, and the activated flag gates
 * them.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using LANNOTRA;

namespace DCON_Utility {
	public class frmTerminal : System.Windows.Forms.Form {
	    private System.ComponentModel.IContainer components;
	    private System.Windows.Forms.Label lbRec;
	    private System.Windows.Forms.Label lbCmd;
	    private System.Windows.Forms.TextBox txtRec;
	    private System.Windows.Forms.Label lbSlot;
	    private System.Windows.Forms.Button btnSendCmd;
	    private System.Windows.Forms.ListBox lstCmd;
	    private System.Windows.Forms.TextBox txtCmd;
	    private System.Windows.Forms.Label lbTimeout;
	    private System.Windows.Forms.Label lbParity;
	    private System.Windows.Forms.Label lbChecksum;
	    private System.Windows.Forms.Label lbBaudrate;
	    private System.Windows.Forms.Label lbProtocol;
	    private System.Windows.Forms.ComboBox cboChecksum;
	    private System.Windows.Forms.ComboBox cboParity;
	    private System.Windows.Forms.ComboBox cboProtocol;
	    private System.Windows.Forms.ComboBox cboBaudrate;
	    private System.Windows.Forms.Button btnSaveEvent;
	    private System.Windows.Forms.ListBox lstEvent;
	    private System.Windows.Forms.Button btnClrRec;
	    private Label lbTimeUnit;
        private Label label2;
        private ComboBox cboComport;
        private ComboBox cboTimeout;
        private ComboBox cboSlot;
        private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
        private ComboBox cboModel;
        private Label lbSelIO;
        private ComboBox cboIOList;
        private Button btnExport;

        /// <summary>
        /// Holds this form's own UI-language settings under the ID "Terminal". It is separate from
        /// gIO, which describes the module that commands go to.
        /// </summary>
        private CIO tIO=new CIO();
        /// <summary>
        /// The module that SendCmd talks to. InitIOParameter and ChangeIOParameter replace it with
        /// a new object, so any setting made on the old one is lost when another module is picked.
        /// </summary>
        private CIO gIO = new CIO();
        private CmdDebug p = new CmdDebug("");
        /// <summary>
        /// Added to the zero-based cboSlot index to get the slot number that is shown and sent. It
        /// is 0 on WinCE2/WinCE5 and 1 otherwise, so with an offset of 1, index 0 means slot 1.
        /// </summary>
        private byte slotOffset;
        /// <summary>
        /// Receives the DCON reply text from IOAPI.doDCONCmd before it is copied into txtRec.
        /// </summary>
        private string recStr = string.Empty;
        /// <summary>
        /// Set true by the Activated event and false on Closing. The EventCenter handlers and the
        /// COM-port combo handler do nothing while it is false, so selections made during Load do
        /// not call ChangePortOption.
        /// </summary>
        private bool activated = false;
        private short useTimeout = 200;
        private short readCnt, wT;
        /// <summary>
        /// Set by ChangePortOption, or in Load when a client port is given. SendCmd,
        /// InitIOParameter and cboSlot_SelectedIndexChanged read it without a null check.
        /// </summary>
        private pacCOM currCom;

        /// <summary>
        /// Starts as the port passed in. LoadClientIO later replaces it with the pool entry for the
        /// selected port number, which may be null.
        /// </summary>
        private ClientPort clientP;
        private ClientPort tempClient;
        private List<string> rtuList = new List<string>();
        private List<string> asciiCmdList = new List<string>();
        private List<string> titleList = new List<string>();
        private List<string> rtuRecList = new List<string>();
        /// <summary>
        /// True once LoadClientIO has filled cboIOList from a scan, and false after a catalog list
        /// is loaded from cboModel. It decides which path cboIOList_SelectedIndexChanged takes.
        /// </summary>
        private bool ioFromClientPort = false;

	    public frmTerminal(ClientPort p) {
            clientP = p;
            tIO.module.ID = "Terminal";
            // Loads the saved tool settings for the "Terminal" ID, including the LangSaved flag
            // that frmTerminal_Load checks.
            Document.LoadToolINI(ref tIO);
            // On WinCE2 and WinCE5 backplane slots are numbered from 0; on other platforms they
            // are numbered from 1.
            if (Utility.OSPlatform == (int)PlatformFlag.WinCE2 || Utility.OSPlatform == (int)PlatformFlag.WinCE5) {
                slotOffset = 0;
            }
            else {
                slotOffset = 1;
            }
			InitializeComponent();
            // Both handlers are registered on static events, do nothing while the form is not
            // activated and are removed when it closes.
            EventCenter.doConfigEvent += new EventCenter.ConfigEventHandler(OnConfigEvent);
            EventCenter.ExceptionEvent += new EventCenter.ExceptionHandler(OnExceptionMessage);
	    }

        /// <summary>
        /// Fits the form to the screen and leaves 32 pixels at the bottom. The caption becomes
        /// "height.width": on a 480 by 640 screen it reads "480.640" and the form is 448 high.
        /// </summary>
        private void Init() {
            this.Text = Screen.PrimaryScreen.Bounds.Height.ToString() + "." + Screen.PrimaryScreen.Bounds.Width.ToString();
            this.Height=Screen.PrimaryScreen.Bounds.Height - 32;
            this.Width = Screen.PrimaryScreen.Bounds.Width;
            this.Location = new Point(0, 0);
        }

        /// <summary>
        /// MessageBox.Show takes the text first and the caption second, so exceptionSource becomes
        /// the message body and msg becomes the title.
        /// </summary>
        private void OnExceptionMessage(string exceptionSource, string msg) {
            if (activated)
                MessageBox.Show(exceptionSource, msg);
        }

        /// <summary>
        /// Adds each config event to lstEvent as "title==&gt;message", for example "Command String
        /// Format Error==&gt;" followed by the exception text that SendCmd raises.
        /// </summary>
        private void OnConfigEvent(int grade, string title, string message) {
            if (activated) {
                lstEvent.Items.Add(title + "==>" + message);
                // Lets the list repaint while a longer operation that raises many events is still
                // running.
                Application.DoEvents();
            }
        }

		/// <summary> 
		/// 清除任何使用中的資源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form 設計工具產生的程式碼
		/// <summary>
		/// 此為設計工具支援所必須的方法 - 請勿使用程式碼編輯器
		/// 修改這個方法的內容。
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmTerminal));
            this.lbRec = new System.Windows.Forms.Label();
            this.lbCmd = new System.Windows.Forms.Label();
            this.txtRec = new System.Windows.Forms.TextBox();
            this.lbSlot = new System.Windows.Forms.Label();
            this.btnSendCmd = new System.Windows.Forms.Button();
            this.lstCmd = new System.Windows.Forms.ListBox();
            this.txtCmd = new System.Windows.Forms.TextBox();
            this.lbTimeout = new System.Windows.Forms.Label();
            this.lbParity = new System.Windows.Forms.Label();
            this.lbChecksum = new System.Windows.Forms.Label();
            this.lbBaudrate = new System.Windows.Forms.Label();
            this.lbProtocol = new System.Windows.Forms.Label();
            this.cboChecksum = new System.Windows.Forms.ComboBox();
            this.cboParity = new System.Windows.Forms.ComboBox();
            this.cboProtocol = new System.Windows.Forms.ComboBox();
            this.cboBaudrate = new System.Windows.Forms.ComboBox();
            this.btnSaveEvent = new System.Windows.Forms.Button();
            this.lstEvent = new System.Windows.Forms.ListBox();
            this.btnClrRec = new System.Windows.Forms.Button();
            this.lbTimeUnit = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cboComport = new System.Windows.Forms.ComboBox();
            this.cboTimeout = new System.Windows.Forms.ComboBox();
            this.cboSlot = new System.Windows.Forms.ComboBox();
            this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel(this.components);
            this.cboModel = new System.Windows.Forms.ComboBox();
            this.lbSelIO = new System.Windows.Forms.Label();
            this.cboIOList = new System.Windows.Forms.ComboBox();
            this.btnExport = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbRec
            // 
            this.lbRec.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.lbRec.Location = new System.Drawing.Point(5, 143);
            this.lbRec.Name = "lbRec";
            this.lbRec.Size = new System.Drawing.Size(91, 18);
            this.lbRec.Text = "Response";
            // 
            // lbCmd
            // 
            this.lbCmd.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.lbCmd.Location = new System.Drawing.Point(5, 117);
            this.lbCmd.Name = "lbCmd";
            this.lbCmd.Size = new System.Drawing.Size(91, 18);
            this.lbCmd.Text = "Command";
            // 
            // txtRec
            // 
            this.txtRec.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.txtRec.Location = new System.Drawing.Point(102, 143);
            this.txtRec.Name = "txtRec";
            this.txtRec.Size = new System.Drawing.Size(570, 24);
            this.txtRec.TabIndex = 165;
            // 
            // lbSlot
            // 
            this.lbSlot.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.lbSlot.Location = new System.Drawing.Point(296, 67);
            this.lbSlot.Name = "lbSlot";
            this.lbSlot.Size = new System.Drawing.Size(75, 17);
            this.lbSlot.Text = "Slot";
            // 
            // btnSendCmd
            // 
            this.btnSendCmd.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.btnSendCmd.Location = new System.Drawing.Point(575, 11);
            this.btnSendCmd.Name = "btnSendCmd";
            this.btnSendCmd.Size = new System.Drawing.Size(97, 97);
            this.btnSendCmd.TabIndex = 162;
            this.btnSendCmd.Text = "Send";
            this.btnSendCmd.Click += new System.EventHandler(this.btnSendCmd_Click);
            // 
            // lstCmd
            // 
            this.lstCmd.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.lstCmd.Location = new System.Drawing.Point(3, 168);
            this.lstCmd.Name = "lstCmd";
            this.lstCmd.Size = new System.Drawing.Size(201, 236);
            this.lstCmd.TabIndex = 161;
            this.lstCmd.SelectedIndexChanged += new System.EventHandler(this.lstCmd_SelectedIndexChanged);
            // 
            // txtCmd
            // 
            this.txtCmd.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.txtCmd.Location = new System.Drawing.Point(102, 117);
            this.txtCmd.Name = "txtCmd";
            this.txtCmd.Size = new System.Drawing.Size(570, 24);
            this.txtCmd.TabIndex = 160;
            this.txtCmd.TextChanged += new System.EventHandler(this.txtCmd_TextChanged);
            this.txtCmd.GotFocus += new System.EventHandler(this.txtCmd_GotFocus);
            this.txtCmd.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtCmd_KeyPress);
            // 
            // lbTimeout
            // 
            this.lbTimeout.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.lbTimeout.Location = new System.Drawing.Point(5, 87);
            this.lbTimeout.Name = "lbTimeout";
            this.lbTimeout.Size = new System.Drawing.Size(96, 18);
            this.lbTimeout.Text = "Timeout";
            // 
            // lbParity
            // 
            this.lbParity.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.lbParity.Location = new System.Drawing.Point(296, 34);
            this.lbParity.Name = "lbParity";
            this.lbParity.Size = new System.Drawing.Size(66, 19);
            this.lbParity.Text = "Format";
            // 
            // lbChecksum
            // 
            this.lbChecksum.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.lbChecksum.Location = new System.Drawing.Point(5, 60);
            this.lbChecksum.Name = "lbChecksum";
            this.lbChecksum.Size = new System.Drawing.Size(91, 23);
            this.lbChecksum.Text = "Checksum";
            // 
            // lbBaudrate
            // 
            this.lbBaudrate.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.lbBaudrate.Location = new System.Drawing.Point(5, 32);
            this.lbBaudrate.Name = "lbBaudrate";
            this.lbBaudrate.Size = new System.Drawing.Size(91, 21);
            this.lbBaudrate.Text = "Baud Rate";
            // 
            // lbProtocol
            // 
            this.lbProtocol.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.lbProtocol.Location = new System.Drawing.Point(296, 4);
            this.lbProtocol.Name = "lbProtocol";
            this.lbProtocol.Size = new System.Drawing.Size(75, 25);
            this.lbProtocol.Text = "Protocol";
            // 
            // cboChecksum
            // 
            this.cboChecksum.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.cboChecksum.Location = new System.Drawing.Point(102, 58);
            this.cboChecksum.Name = "cboChecksum";
            this.cboChecksum.Size = new System.Drawing.Size(150, 26);
            this.cboChecksum.TabIndex = 158;
            // 
            // cboParity
            // 
            this.cboParity.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.cboParity.Location = new System.Drawing.Point(388, 32);
            this.cboParity.Name = "cboParity";
            this.cboParity.Size = new System.Drawing.Size(175, 26);
            this.cboParity.TabIndex = 157;
            // 
            // cboProtocol
            // 
            this.cboProtocol.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.cboProtocol.Location = new System.Drawing.Point(388, 3);
            this.cboProtocol.Name = "cboProtocol";
            this.cboProtocol.Size = new System.Drawing.Size(175, 26);
            this.cboProtocol.TabIndex = 156;
            this.cboProtocol.SelectedIndexChanged += new System.EventHandler(this.cboProtocol_SelectedIndexChanged);
            // 
            // cboBaudrate
            // 
            this.cboBaudrate.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.cboBaudrate.Location = new System.Drawing.Point(102, 30);
            this.cboBaudrate.Name = "cboBaudrate";
            this.cboBaudrate.Size = new System.Drawing.Size(150, 26);
            this.cboBaudrate.TabIndex = 155;
            // 
            // btnSaveEvent
            // 
            this.btnSaveEvent.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.btnSaveEvent.Location = new System.Drawing.Point(395, 409);
            this.btnSaveEvent.Name = "btnSaveEvent";
            this.btnSaveEvent.Size = new System.Drawing.Size(263, 26);
            this.btnSaveEvent.TabIndex = 154;
            this.btnSaveEvent.Text = "Save to \\logger_report\\";
            this.btnSaveEvent.Click += new System.EventHandler(this.btnSaveEvent_Click);
            // 
            // lstEvent
            // 
            this.lstEvent.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.lstEvent.Location = new System.Drawing.Point(210, 170);
            this.lstEvent.Name = "lstEvent";
            this.lstEvent.Size = new System.Drawing.Size(462, 236);
            this.lstEvent.TabIndex = 153;
            // 
            // btnClrRec
            // 
            this.btnClrRec.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.btnClrRec.Location = new System.Drawing.Point(258, 409);
            this.btnClrRec.Name = "btnClrRec";
            this.btnClrRec.Size = new System.Drawing.Size(126, 26);
            this.btnClrRec.TabIndex = 152;
            this.btnClrRec.Text = "Clear ";
            this.btnClrRec.Click += new System.EventHandler(this.btnClrRec_Click);
            // 
            // lbTimeUnit
            // 
            this.lbTimeUnit.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.lbTimeUnit.Location = new System.Drawing.Point(223, 93);
            this.lbTimeUnit.Name = "lbTimeUnit";
            this.lbTimeUnit.Size = new System.Drawing.Size(29, 17);
            this.lbTimeUnit.Text = "ms";
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.label2.Location = new System.Drawing.Point(5, 8);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(91, 21);
            this.label2.Text = "COM Port";
            // 
            // cboComport
            // 
            this.cboComport.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.cboComport.Location = new System.Drawing.Point(102, 2);
            this.cboComport.Name = "cboComport";
            this.cboComport.Size = new System.Drawing.Size(150, 26);
            this.cboComport.TabIndex = 178;
            this.cboComport.SelectedIndexChanged += new System.EventHandler(this.cboComport_SelectedIndexChanged);
            // 
            // cboTimeout
            // 
            this.cboTimeout.Items.Add("100");
            this.cboTimeout.Items.Add("200");
            this.cboTimeout.Items.Add("300");
            this.cboTimeout.Items.Add("500");
            this.cboTimeout.Items.Add("1000");
            this.cboTimeout.Items.Add("1500");
            this.cboTimeout.Items.Add("2000");
            this.cboTimeout.Items.Add("5000");
            this.cboTimeout.Location = new System.Drawing.Point(102, 87);
            this.cboTimeout.Name = "cboTimeout";
            this.cboTimeout.Size = new System.Drawing.Size(115, 23);
            this.cboTimeout.TabIndex = 190;
            // 
            // cboSlot
            // 
            this.cboSlot.Items.Add("100");
            this.cboSlot.Items.Add("200");
            this.cboSlot.Items.Add("300");
            this.cboSlot.Items.Add("500");
            this.cboSlot.Items.Add("1000");
            this.cboSlot.Items.Add("1500");
            this.cboSlot.Items.Add("2000");
            this.cboSlot.Items.Add("5000");
            this.cboSlot.Location = new System.Drawing.Point(388, 61);
            this.cboSlot.Name = "cboSlot";
            this.cboSlot.Size = new System.Drawing.Size(61, 23);
            this.cboSlot.TabIndex = 191;
            this.cboSlot.SelectedIndexChanged += new System.EventHandler(this.cboSlot_SelectedIndexChanged);
            // 
            // inputPanel1
            // 
            this.inputPanel1.Enabled = true;
            this.inputPanel1.EnabledChanged += new System.EventHandler(this.inputPanel1_EnabledChanged);
            // 
            // cboModel
            // 
            this.cboModel.Font = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular);
            this.cboModel.Items.Add("87K Series");
            this.cboModel.Items.Add("7K Series");
            this.cboModel.Items.Add("tM Series");
            this.cboModel.Items.Add("Others");
            this.cboModel.Location = new System.Drawing.Point(455, 60);
            this.cboModel.Name = "cboModel";
            this.cboModel.Size = new System.Drawing.Size(108, 26);
            this.cboModel.TabIndex = 237;
            this.cboModel.SelectedIndexChanged += new System.EventHandler(this.cboModel_SelectedIndexChanged);
            // 
            // lbSelIO
            // 
            this.lbSelIO.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.lbSelIO.Location = new System.Drawing.Point(296, 89);
            this.lbSelIO.Name = "lbSelIO";
            this.lbSelIO.Size = new System.Drawing.Size(79, 19);
            this.lbSelIO.Text = "Select ID";
            // 
            // cboIOList
            // 
            this.cboIOList.Font = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Bold);
            this.cboIOList.Items.Add("7084");
            this.cboIOList.Items.Add("7018Z");
            this.cboIOList.Location = new System.Drawing.Point(388, 87);
            this.cboIOList.Name = "cboIOList";
            this.cboIOList.Size = new System.Drawing.Size(175, 26);
            this.cboIOList.TabIndex = 236;
            this.cboIOList.SelectedIndexChanged += new System.EventHandler(this.cboIOList_SelectedIndexChanged);
            // 
            // btnExport
            // 
            this.btnExport.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            this.btnExport.Location = new System.Drawing.Point(5, 407);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(155, 28);
            this.btnExport.TabIndex = 249;
            this.btnExport.Text = "Export Commands";
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // frmTerminal
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(679, 438);
            this.Controls.Add(this.btnExport);
            this.Controls.Add(this.cboModel);
            this.Controls.Add(this.lbSelIO);
            this.Controls.Add(this.cboIOList);
            this.Controls.Add(this.cboSlot);
            this.Controls.Add(this.cboTimeout);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cboComport);
            this.Controls.Add(this.lbTimeUnit);
            this.Controls.Add(this.lbRec);
            this.Controls.Add(this.lbCmd);
            this.Controls.Add(this.txtRec);
            this.Controls.Add(this.lbSlot);
            this.Controls.Add(this.btnSendCmd);
            this.Controls.Add(this.lstCmd);
            this.Controls.Add(this.txtCmd);
            this.Controls.Add(this.lbTimeout);
            this.Controls.Add(this.lbParity);
            this.Controls.Add(this.lbChecksum);
            this.Controls.Add(this.lbBaudrate);
            this.Controls.Add(this.lbProtocol);
            this.Controls.Add(this.cboChecksum);
            this.Controls.Add(this.cboParity);
            this.Controls.Add(this.cboProtocol);
            this.Controls.Add(this.cboBaudrate);
            this.Controls.Add(this.btnSaveEvent);
            this.Controls.Add(this.lstEvent);
            this.Controls.Add(this.btnClrRec);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "frmTerminal";
            this.Text = "frmTerminal";
            this.Load += new System.EventHandler(this.frmTerminal_Load);
            this.Activated += new System.EventHandler(this.frmTerminal_Activated);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmTerminal_Closing);
            this.ResumeLayout(false);

        }
		#endregion
        
        /// <summary>
        /// Hides the soft input panel, then checks the command's shape for the selected protocol.
        /// Send is skipped silently when the shape is wrong.
        /// </summary>
        private void btnSendCmd_Click(object sender, System.EventArgs e) {
            inputPanel1.Enabled = false;
            bool doSendCommand = false;
            string str = txtCmd.Text;
            if (str.Length > 0) {
                // Splitting on single spaces counts an empty token for each extra space, so "01
                // 46 00" gives four tokens.
                string[] cmdStr = str.Split(' ');
                if (cboProtocol.SelectedIndex==0) {
                    // DCON must be a single token with no spaces, for example "$01M".
                    if (cmdStr.Length == 1)
                        doSendCommand = true;
                }
                else if (cboProtocol.SelectedIndex == 1) {
                    // Modbus RTU needs at least three hex byte tokens, for example "01 46 00".
                    if (cmdStr.Length >= 3)
                        doSendCommand = true;
                }
                else {
                    // Modbus ASCII must be one token that starts with ':', for example ":014600".
                    if (cmdStr.Length == 1 && str.Substring(0, 1) == ":")
                        doSendCommand = true;
                }
                if(doSendCommand) SendCmd();
            }
        }

        /// <summary>
        /// Builds gIO's serial settings from the combos, opens the UART, sends the command, shows
        /// the reply and closes the port. The Enter key path reaches this method without the token
        /// checks in btnSendCmd_Click.
        /// </summary>
        private void SendCmd() {
            if (txtCmd.Text == string.Empty)
                return;
            short res = -1;
            gIO.useInterface = 0;
            gIO.doModel = true;
            gIO.quit = false;
            // The timeout comes from the text of cboTimeout, not from the useTimeout field, and
            // must parse as a 16-bit integer.
            gIO.useTimeout = Convert.ToInt16(cboTimeout.Text);
            // Combo index 2 maps to protocol code 3. This matches Load, which adds protocolStr
            // entries 0, 1 and 3.
            if (cboProtocol.SelectedIndex == 0) {
                gIO.useProtocol = 0;
            }
            else if (cboProtocol.SelectedIndex == 1) {
                gIO.useProtocol = 1;
            }
            else {
                gIO.useProtocol = 3;
            }
            gIO.useChecksum = (short)cboChecksum.SelectedIndex;
            // cboBaudrate was filled from BaudRateSelection entries 10 down to 3, so combo index i
            // stands for entry 10 - i. Index 0 gives entry 10 and index 7 gives entry 3.
            // useBaudrate stores that entry number.
            int baud = Var.BaudRateSelection[10 - cboBaudrate.SelectedIndex];
            gIO.useBaudrate = (10 - cboBaudrate.SelectedIndex);
            // Maps the Format combo to frame settings, always with 8 data bits. Index 0 gives
            // parity 0 with 1 stop bit, 1 gives parity 0 with 2 stop bits, 2 gives parity 2 and 3
            // gives parity 1. Any other index keeps gIO's previous frame settings.
            if (cboParity.SelectedIndex == 0) {
                gIO.useDataBit = 8;
                gIO.useParity = 0;
                gIO.useStopBit = 1;
            }
            else if (cboParity.SelectedIndex == 1) {
                gIO.useDataBit = 8;
                gIO.useParity = 0;
                gIO.useStopBit = 2;
            }
            else if (cboParity.SelectedIndex == 2) {
                gIO.useDataBit = 8;
                gIO.useParity = 2;
                gIO.useStopBit = 1;
            }
            else if (cboParity.SelectedIndex == 3) {
                gIO.useDataBit = 8;
                gIO.useParity = 1;
                gIO.useStopBit = 1;
            }
            gIO.usePort = currCom.portNum;
            // When the open returns non-zero, nothing is sent and txtRec is left as it was. The
            // close call at the end still runs.
            if (IOAPI.uart_Open(gIO.usePort, baud, (byte)gIO.useDataBit, (byte)gIO.useParity, (byte)gIO.useStopBit) == 0) {
                if (cboProtocol.SelectedIndex == 0) {
                    //-----------------send dcon-----------------
                    try {
                        // On the backplane the slot picks the module and the address is 0. On a
                        // serial port the address is read from hex characters 1 to 2 of the
                        // command, so "$0AM" gives address 10.
                        if (currCom.isBackplaneCOM) {
                            gIO.netAddress = 0;
                            gIO.slotLocate = (byte)(cboSlot.SelectedIndex + slotOffset);
                        }
                        else {
                            gIO.slotLocate = -1;
                            // A command shorter than three characters, or one with non-hex address
                            // characters, throws here. The catch reports it, closes the port and
                            // returns.
                            gIO.netAddress = Convert.ToByte(txtCmd.Text.Substring(1, 2), 16);
                        }
                    }
                    catch (Exception ex) {
                        EventCenter.Raise("Command String Format Error", ex.Message);
                        IOAPI.uart_Close(gIO.usePort);
                        return;
                    }
                    // Switches the backplane to the slot only when a slot is set and the module is
                    // not flagged remote8K or ru87K.
                    if (gIO.slotLocate >= 0 && !gIO.module.remote8K && !gIO.module.ru87K) {
                     Platform.ChangeToSlot((byte)gIO.slotLocate);
                    }

                    res = IOAPI.doDCONCmd(gIO, p, ref readCnt, txtCmd.Text, ref recStr, ref wT);
                    // Result 0 and result 12 both show the reply text. Every other code shows its
                    // entry from Var.ErrorCodeStr.
                    if (res == 0 || res == 12) {
                        txtRec.Text = recStr;
                    }
                    else {
                        txtRec.Text = Var.ErrorCodeStr[res];
                    }
                }
                else {
                    //-----------------send modbus-----------------
                    byte[] bRtn;
                    try {
                        string str = string.Empty;
                        // RTU text is parsed as it stands. ASCII text loses its ':' and is cut
                        // into two-character groups with a space after each, so ":014600" becomes
                        // "01 46 00 ". With an odd length the last character is dropped.
                        if (gIO.useProtocol == 1) {
                            str = txtCmd.Text;
                        }
                        else {
                            string s = txtCmd.Text.Substring(1);
                            for (int i = 0; i < s.Length / 2; i++) {
                                str += (s.Substring(i * 2, 2) + " ");
                            }
                        }
                        // Text that is not valid for ModbusStrToByte throws here. The catch
                        // reports it, closes the port and returns before anything is sent.
                        bRtn = Modbus.ModbusStrToByte(str);
                        p.cmd = txtCmd.Text;
                    }
                    catch (Exception ex) {
                        EventCenter.Raise("Command String Format Error", ex.Message);
                        IOAPI.uart_Close(gIO.usePort);
                        return;
                    }
                    // The reply buffer holds 1024 bytes.
                    byte[] bResponse = new byte[1024];
                    // The first command byte is the Modbus slave address. It is copied to gIO so
                    // the call below uses it.
                    gIO.netAddress = bRtn[0];
                    res = IOAPI.doModbusCmd(gIO, p, (short)bRtn.Length, bRtn, ref readCnt, bResponse, ref wT);
                    // For Modbus, 0 and 13 count as success. On other codes the reply text is
                    // shown with the error text after it.
                    if (res == 0 || res == 13) {
                        txtRec.Text = p.rec;
                    }
                    else {
                        txtRec.Text = p.rec + ' ' + Var.ErrorCodeStr[res];
                    }
                }
            }
            // Runs after both the DCON and the Modbus branch and after a failed open, so each send
            // opens and closes the port itself.
            IOAPI.uart_Close(gIO.usePort);
        }

        /// <summary>
        /// Clears only the event list; txtRec keeps the last reply.
        /// </summary>
        private void btnClrRec_Click(object sender, System.EventArgs e) {
            lstEvent.Items.Clear();
        }

        /// <summary>
        /// Writes each event line in list order under the "Command_Line_Result" log name. An
        /// exception stops the loop and is raised as a config event.
        /// </summary>
        private void btnSaveEvent_Click(object sender, System.EventArgs e) {
            try {
                for (int i = 0; i < lstEvent.Items.Count; i++) {
                    Document.TLog("Command_Line_Result", lstEvent.Items[i].ToString());
                }
            }
            catch (Exception ex) {
                EventCenter.Raise(ex.Message, "Exception at Command Line Result");
            }
        }

        /// <summary>
        /// Enables the checksum choice only for DCON, sets gIO's protocol and writes that
        /// protocol's default command for address 1. Setting the combo from code also runs this
        /// handler, so callers that want another address overwrite txtCmd afterwards.
        /// </summary>
        private void cboProtocol_SelectedIndexChanged(object sender, EventArgs e) {
            if (cboProtocol.SelectedIndex == 0) {
                cboChecksum.Enabled = true;
                gIO.useProtocol = 0;
                txtCmd.Text = "$01M";
            }
            else if (cboProtocol.SelectedIndex == 1) {
                cboChecksum.Enabled = false;
                gIO.useProtocol = 1;
                txtCmd.Text = "01 46 00";
            }
            else {
                gIO.useProtocol = 3;
                cboChecksum.Enabled = false;
                txtCmd.Text = ":014600";
            }
            lstCmd.Items.Clear();
            // Refills the command titles only when a module is selected. The module ID is taken
            // from the combo text first so CheckProtocolSupport can look it up. Codes below 1
            // (DCON) use dconTitleList; RTU and ASCII share modTitleList.
            if (cboIOList.SelectedIndex != -1) {
                gIO.module.ID = cboIOList.Text;
                gIO.CheckProtocolSupport(ref gIO, false);
                if (gIO.useProtocol < 1) {
                    lstCmd.Items.Clear();
                    if (gIO.dconTitleList.Count > 0) {
                        foreach (string s in gIO.dconTitleList) {
                            lstCmd.Items.Add(s);
                        }
                    }
                }
                else {
                    lstCmd.Items.Clear();
                    if (gIO.modTitleList.Count > 0) {
                        foreach (string s in gIO.modTitleList) {
                            lstCmd.Items.Add(s);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the form up for the chosen port and then loads that port's scanned modules, if it
        /// has any.
        /// </summary>
        private void ChangePortOption(string comport) {
            currCom = IOAPI.GetPacCOM(comport);
            // Backplane mode fixes baud, format, checksum and protocol and offers only the 87K
            // series. The slot list is numbered from slotOffset: with 3 slots and an offset of 1
            // it reads "Slot 1" to "Slot 3".
            if (currCom.isBackplaneCOM) {
                cboModel.Items.Clear();
                gIO.netAddress = 0;
                lbSlot.Text = "Slot";
                cboParity.Enabled = false;
                cboBaudrate.SelectedIndex = 0;
                cboBaudrate.Enabled = false;
                cboChecksum.Enabled = false;
                cboProtocol.Enabled = false;
                cboSlot.Items.Clear();
                cboModel.Items.Add("87K Series");
                for (int i = 0; i < Platform.GetSlotCount(); i++) {
                    cboSlot.Items.Add("Slot " + (i + slotOffset).ToString());
                }
                cboSlot.SelectedIndex = 0;
                cboSlot.Enabled = true;
                txtCmd.Text = "$00M";
            }
            else if (Utility.PacName.IndexOf("WP5231") >= 0) {
                cboProtocol.SelectedIndex = 1;
                lbSlot.Text = "Address";
                cboModel.Items.Clear();
                cboModel.Items.Add("XV Series");
                cboSlot.Items.Clear();
                cboSlot.Items.Add("1");
                cboSlot.SelectedIndex = 0;
                txtCmd.Text = "01 46 00";
                cboModel.SelectedIndex = 0;
                cboParity.Enabled = false;
                cboBaudrate.SelectedIndex = 0;
                cboBaudrate.Enabled = false;
                cboChecksum.Enabled = false;
                cboProtocol.Enabled = false;
            }
            else {
                cboModel.Items.Clear();
                cboModel.Items.Add("87K Series");
                cboModel.Items.Add("7K Series");
                cboModel.Items.Add("tM Series");
                cboModel.Items.Add("Others");
                gIO.netAddress = 1;
                lbSlot.Text = "Address";
                cboSlot.Items.Clear();
                // Serial mode lists addresses 0 to 255, so a combo index equals the address. Index
                // 1 is selected to match the default command "$01M" and netAddress 1.
                for (int i = 0; i < 256; i++) {
                    cboSlot.Items.Add(i.ToString());
                }
                cboSlot.SelectedIndex = 1;
                cboParity.Enabled = true;
                cboBaudrate.Enabled = true;
                cboChecksum.Enabled = true;
                cboProtocol.Enabled = true;
                txtCmd.Text = "$01M";
            }
            // Uses the port number that GetPacCOM returned, not the text passed in. This also
            // replaces clientP with the pool's entry for that port.
            LoadClientIO(currCom.portNum);
        }
        
        /// <summary>
        /// Collects the controls' default texts, saves them once as English and then applies the
        /// saved language. After that it fills the option combos and selects a COM port.
        /// </summary>
        private void frmTerminal_Load(object sender, System.EventArgs e) {
            GetUIText();
            if (!tIO.LangSaved)
            {
                tIO.LangSaved = true;
                Document.SaveUILanguage(tIO, "English", tIO.uiName, tIO.uiValue, false);
            }
            LoadUIText();

            //------dcon mode setting------
            useTimeout = 300;
            // Index 0 of the timeout list is "100" ms.
            cboTimeout.SelectedIndex = 0;
            cboProtocol.Items.Add(Var.protocolStr[0]);
            cboProtocol.Items.Add(Var.protocolStr[1]);
            cboProtocol.Items.Add(Var.protocolStr[3]);
            gIO.netAddress = 1;
            int ndx = 0;
            // Adds BaudRateSelection entries 10 down to 3, so the list has 8 items in reverse
            // index order. SendCmd and the parameter methods rely on the rule index = 10 - entry.
            for (int i = 10; i >= 3; i--) {
                cboBaudrate.Items.Add(Var.BaudRateSelection[i].ToString());
            }
            cboChecksum.Items.Add(Var.checksumStr[0]);
            cboChecksum.Items.Add(Var.checksumStr[1]);
            // Each format item is built as parityS[i] + "-" + parityString[i], for i from 0 to 3.
            // SendCmd maps these four positions to data, parity and stop bits.
            for (int i = 0; i < 4; i++) {
                cboParity.Items.Add(Var.parityS[i] + "-" + Var.parityString[i]);
            }
            //------com port setting------
            string targetComport = string.Empty;
            // With no known ports, only "COM1" is offered with default settings. currCom stays
            // unset in this case.
            if (IOAPI.pacPortList.Count == 0) {
                cboComport.Items.Add("COM1");
                cboComport.SelectedIndex = 0;
                cboProtocol.SelectedIndex = 0;
                cboBaudrate.SelectedIndex = 0;
                cboChecksum.SelectedIndex = 0;
                cboParity.SelectedIndex = 0;
            }
            else {
                // When a client port was passed in, its port is looked up so it can be preselected
                // below.
                if (clientP != null) {
                    currCom = IOAPI.GetPacCOM(clientP.portNum);
                    targetComport = currCom.portName;
                }
                // Backplane ports get a "[Backplane]" suffix. The match uses portName without the
                // suffix, and ndx tracks the item's position for the selection.
                foreach (pacCOM p in IOAPI.pacPortList) {
                    if (p.isBackplaneCOM) {
                        cboComport.Items.Add(p.portName + "[Backplane]");
                    }
                    else {
                        cboComport.Items.Add(p.portName);
                    }
                    if (p.portName == targetComport) {
                        cboComport.SelectedIndex = ndx;
                    }
                    ndx++;
                }
                // If nothing matched, the first port is used and its name is passed to
                // ChangePortOption.
                if (cboComport.SelectedIndex == -1) {
                    cboComport.SelectedIndex = 0;
                    targetComport = IOAPI.pacPortList[0].portName;
                }
                // Called directly because cboComport_SelectedIndexChanged ignores changes made
                // before the form is activated.
                ChangePortOption(targetComport);
                // clientP here may already be the pool entry set by ChangePortOption. If it has
                // scanned modules they are loaded again; if not, the combos get defaults.
                if (clientP != null) {
                    if (clientP.searchIOList.Count > 0) {
                        LoadClientIO(clientP.portNum);
                    }
                    else {
                        cboProtocol.SelectedIndex = 0;
                        cboBaudrate.SelectedIndex = 0;
                        cboChecksum.SelectedIndex = 0;
                        cboParity.SelectedIndex = 0;
                    }
                }
            }
            this.Text = "Terminal Command Line Tool";
        }

        /// <summary>
        /// Replaces a control's text when its trimmed text equals an entry in tIO.uiName, using
        /// uiValue at the same position. The two lists must stay parallel, and the first match
        /// wins.
        /// </summary>
        private void LoadUIText() {
            int l = 0;
            Document.LoadUIText(ref tIO);
            try {
                foreach (Control c in Controls) {
                    // Only top-level ComboBox and TextBox controls are skipped here. The ListBox
                    // check in the last branch keeps lstCmd and lstEvent from being renamed.
                    if (!(c is ComboBox) && !(c is TextBox)) {
                        if (c is ListView) {
                            ListView v = (ListView)c;
                            for (int k = 0; k < v.Columns.Count; k++) {
                                l = 0;
                                foreach (string q in tIO.uiName) {
                                    if (v.Columns[k].Text.Trim() == q) {
                                        v.Columns[k].Text = tIO.uiValue[l];
                                        break;
                                    }
                                    l++;
                                }
                            }
                        }
                        else if (c is TabControl) {
                            TabControl tc = (TabControl)c;
                            for (int m = 0; m < tc.TabPages.Count; m++) {
                                l = 0;
                                foreach (string s in tIO.uiName) {
                                    if (tc.TabPages[m].Text.Trim() == s) {
                                        tc.TabPages[m].Text = tIO.uiValue[l];
                                        break;
                                    }
                                    l++;
                                }
                                foreach (Control c2 in tc.TabPages[m].Controls) {
                                    // Inside tab pages, NumericUpDown and ListBox controls are
                                    // skipped as well.
                                    if (!(c2 is ComboBox) && !(c2 is TextBox) && !(c2 is NumericUpDown) && !(c2 is ListBox)) {
                                        if (c2 is ListView) {
                                            ListView v2 = (ListView)c2;
                                            for (int k = 0; k < v2.Columns.Count; k++) {
                                                l = 0;
                                                foreach (string n in tIO.uiName) {
                                                    if (v2.Columns[k].Text.Trim() == n) {
                                                        v2.Columns[k].Text = tIO.uiValue[l];
                                                        break;
                                                    }
                                                    l++;
                                                }
                                            }
                                        }
                                        else if (c2 is TabControl) {
                                            TabControl tc2 = (TabControl)c2;
                                            for (int j = 0; j < tc2.TabPages.Count; j++) {
                                                l = 0;
                                                foreach (string t in tIO.uiName) {
                                                    if (tc2.TabPages[j].Text.Trim() == t) {
                                                        tc2.TabPages[j].Text = tIO.uiValue[l];
                                                        break;
                                                    }
                                                    l++;
                                                }
                                                foreach (Control c3 in tc2.TabPages[j].Controls) {
                                                    if (!(c3 is ComboBox) && !(c3 is TextBox) && !(c3 is NumericUpDown) && !(c3 is ListBox)) {
                                                        if (c3 is ListView) {
                                                            ListView v3 = (ListView)c3;
                                                            for (int k = 0; k < v3.Columns.Count; k++) {
                                                                l = 0;
                                                                foreach (string o in tIO.uiName) {
                                                                    if (v3.Columns[k].Text.Trim() == o) {
                                                                        v3.Columns[k].Text = tIO.uiValue[l];
                                                                        break;
                                                                    }
                                                                    l++;
                                                                }
                                                            }
                                                        }
                                                        else {
                                                            l = 0;
                                                            foreach (string r in tIO.uiName) {
                                                                if (c3.Text.Trim() == r) {
                                                                    c3.Text = tIO.uiValue[l];
                                                                    break;
                                                                }
                                                                l++;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else {
                                            l = 0;
                                            foreach (string r in tIO.uiName) {
                                                if (c2.Text.Trim() == r) {
                                                    c2.Text = tIO.uiValue[l];
                                                    break;
                                                }
                                                l++;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (!(c is ListBox)) {
                            l = 0;
                            foreach (string s in tIO.uiName) {
                                if (c.Text.Trim() == s) {
                                    c.Text = tIO.uiValue[l];
                                    break;
                                }
                                l++;
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                EventCenter.Raise(ex.Message, "Exception at LoadUILanguage");
            }
        }

        /// <summary>
        /// Records name/text pairs for all the captions this form shows, through
        /// Document.AddUITextToIO, so they can be saved as the default language. Any exception is
        /// raised as a config event and stops the walk.
        /// </summary>
        private void GetUIText() {
            string uiName = string.Empty;
            string uiText = string.Empty;
            try {
                foreach (Control c in Controls) {
                    // ListView columns have no name, so each column's trimmed text is used as both
                    // name and text.
                    if (!(c is ComboBox) && !(c is TextBox)) {
                        if (c is ListView) {
                            ListView v = (ListView)c;
                            for (int k = 0; k < v.Columns.Count; k++) {
                                string s = v.Columns[k].Text.Trim();
                                uiName = s;
                                uiText = s.Trim();
                                Document.AddUITextToIO(uiName, uiText, tIO);
                            }
                        }
                        else if (c is TabControl) {
                            TabControl tc = (TabControl)c;
                            for (int m = 0; m < tc.TabPages.Count; m++) {
                                // Tab pages are recorded by Name even when their text is empty.
                                // Plain controls are recorded only when their trimmed text is not
                                // empty.
                                uiName = tc.TabPages[m].Name.Trim();
                                uiText = tc.TabPages[m].Text.Trim();
                                Document.AddUITextToIO(uiName, uiText, tIO);
                                foreach (Control c2 in tc.TabPages[m].Controls) {
                                    if (!(c2 is ComboBox) && !(c2 is TextBox) && !(c2 is NumericUpDown) && !(c2 is ListBox)) {
                                        if (c2 is ListView) {
                                            ListView v2 = (ListView)c2;
                                            for (int k = 0; k < v2.Columns.Count; k++) {
                                                string s = v2.Columns[k].Text.Trim();
                                                uiName = s;
                                                uiText = s.Trim();
                                                Document.AddUITextToIO(uiName, uiText, tIO);
                                            }
                                        }
                                        else if (c2 is TabControl) {
                                            TabControl tc2 = (TabControl)c2;
                                            for (int j = 0; j < tc2.TabPages.Count; j++) {
                                                uiName = tc2.TabPages[j].Name.Trim();
                                                uiText = tc2.TabPages[j].Text.Trim();
                                                Document.AddUITextToIO(uiName, uiText, tIO);
                                                foreach (Control c3 in tc2.TabPages[j].Controls) {
                                                    if (!(c3 is ComboBox) && !(c3 is TextBox) && !(c3 is NumericUpDown) && !(c3 is ListBox)) {
                                                        if (c3 is ListView) {
                                                            ListView v3 = (ListView)c3;
                                                            for (int k = 0; k < v3.Columns.Count; k++) {
                                                                string s = v3.Columns[k].Text.Trim();
                                                                uiName = s;
                                                                uiText = s.Trim();
                                                                Document.AddUITextToIO(uiName, uiText, tIO);
                                                            }
                                                        }
                                                        else {
                                                            uiName = c3.Name.Trim();
                                                            uiText = c3.Text.Trim();
                                                            if (uiText != "" && uiText != null)
                                                                Document.AddUITextToIO(uiName, uiText, tIO);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else {
                                            uiName = c2.Name.Trim();
                                            uiText = c2.Text.Trim();
                                            if (uiText != "" && uiText != null)
                                                Document.AddUITextToIO(uiName, uiText, tIO);
                                        }
                                    }
                                }
                            }
                        }
                        else if (!(c is ListBox)) {
                            uiName = c.Name.Trim();
                            uiText = c.Text.Trim();
                            if (uiText != "" && uiText != null)
                                Document.AddUITextToIO(uiName, uiText, tIO);
                        }
                    }
                }
            }
            catch (Exception ex) {
                EventCenter.Raise(ex.Message, "Exception at SaveUILanguage");
            }
        }

        /// <summary>
        /// Does nothing before activation. Load calls ChangePortOption itself instead.
        /// </summary>
        private void cboComport_SelectedIndexChanged(object sender, EventArgs e) {
            if (!activated)
                return;
            string val = (string)cboComport.Items[cboComport.SelectedIndex];
            // Cuts off the "[Backplane]" suffix: "COM0[Backplane]" gives "COM0", and a name
            // without '[' is used whole.
            string[] s = val.Split(new char[] { '[' });
            if (s.Length>1) {
                ChangePortOption(s[0]);
            }
            else {
                ChangePortOption(val);
            }
        }

        /// <summary>
        /// A module picked from a scan reuses that module's stored settings. A module picked from a
        /// catalog list gets a new CIO whose ID and alias are the combo text, with defaults from
        /// InitIOParameter.
        /// </summary>
        private void cboIOList_SelectedIndexChanged(object sender, EventArgs e) {
            CIO currIO = new CIO();
            if (clientP!=null) {
                if (clientP.searchIOList.Count > 0 && ioFromClientPort && cboIOList.SelectedIndex != -1) {
                    // Looks up the combo position among the scanned modules LoadClientIO listed,
                    // those whose moduleType is not 0.
                    currIO = clientP.searchIOList.FindAll(delegate(CIO io) { return io.module.moduleType != (int)ModuleType.REMOTE_PACKAGE; })[cboIOList.SelectedIndex];
                    ChangeIOParameter(currIO);
                }
                else {
                    // Reached when the client port has no scan results, or after cboModel has
                    // loaded a catalog list.
                    if (cboIOList.SelectedIndex != -1) {
                        currIO.module.ID = cboIOList.Text;
                        currIO.module.Aliases = currIO.module.ID;
                        InitIOParameter(currIO);
                        Utility.LoadIOBasicInfo(ref currIO);
                    }
                }
            }
            else {
                if (cboIOList.SelectedIndex != -1) {
                    currIO.module.ID = cboIOList.Text;
                    currIO.module.Aliases = currIO.module.ID;
                    InitIOParameter(currIO);
                    Utility.LoadIOBasicInfo(ref currIO);
                }
            }
        }

        /// <summary>
        /// Sets defaults for a catalog module, makes it gIO and copies its settings into the
        /// combos, the command text and the command list.
        /// </summary>
        private void InitIOParameter(CIO io) {
            // On the backplane only IDs containing "XV" get address 1, RTU and baud entry 10.
            // Other backplane modules keep their CIO defaults for these fields.
            if (currCom.isBackplaneCOM) {
                if (io.module.ID.IndexOf("XV") >= 0) {
                    io.netAddress = 1;
                    io.useProtocol = 1;
                    io.useBaudrate = 10;
                }
            }
            else {
                // On a serial port, IDs containing "87" or "97" get address 0, DCON and baud entry
                // 10. Every other ID gets address 1 and baud entry 6, which is combo index 4.
                io.netAddress = 1;
                if (io.module.ID.IndexOf("87") >= 0 || io.module.ID.IndexOf("97") >= 0) {
                    io.netAddress = 0;
                    io.useProtocol = 0;
                    io.useBaudrate = 10;
                }
                else {
                    io.useBaudrate = 6;
                }
            }
            // The result decides the protocol: modules with a DCON command list use DCON without
            // checksum, and all others use Modbus RTU. This replaces the protocol chosen above.
            io.CheckProtocolSupport(ref io, false);
            if (io.hasDCONCmdList) {
                io.useChecksum = 0;
                io.useProtocol = 0;
            }
            else {
                io.useProtocol = 1;
            }
            io.useDataBit = 8;
            io.useParity = 0;
            io.useStopBit = 1;
            // gIO now refers to this object, so the combo handlers triggered below write into it.
            gIO = io;
            // Baud entry 10 selects combo index 0 and entry 6 selects index 4. Entries outside 3
            // to 10 fall outside the list.
            cboBaudrate.SelectedIndex = 10 - gIO.useBaudrate;
            cboChecksum.SelectedIndex = gIO.useChecksum;
            if (gIO.useProtocol == 3) {
                cboProtocol.SelectedIndex = 2;
                txtCmd.Text = ":" + gIO.netAddress.ToString("X2") + "4600";
            }
            else {
                // Setting the protocol combo runs its handler, which writes a default command. The
                // line after this replaces it with one that uses this module's address: address 1
                // gives "$01M" for DCON and "01 46 00" for RTU.
                cboProtocol.SelectedIndex = gIO.useProtocol;
                if (gIO.useProtocol == 0) {
                    txtCmd.Text = "$" + gIO.netAddress.ToString("X2") + "M";
                }
                else {
                    txtCmd.Text = gIO.netAddress.ToString("X2") + " 46 00";
                }
            }
            cboParity.SelectedIndex = gIO.parityIndex;
            // In serial mode the address list starts at 0, so the index equals the address.
            // Setting it runs cboSlot_SelectedIndexChanged, which stores the same value back into
            // gIO.netAddress.
            cboSlot.SelectedIndex = gIO.netAddress;
            if (gIO.useProtocol == 0) {
                lstCmd.Items.Clear();
                if (gIO.dconTitleList.Count > 0) {
                    foreach (string s in gIO.dconTitleList) {
                        lstCmd.Items.Add(s);
                    }
                }
            }
            else {
                if (cboIOList.SelectedIndex != -1) {
                    gIO.module.ID = cboIOList.Text;
                }
                lstCmd.Items.Clear();
                if (gIO.modTitleList.Count > 0) {
                    foreach (string s in gIO.modTitleList) {
                        lstCmd.Items.Add(s);
                    }
                }
            }
        }

        /// <summary>
        /// Takes the pool's client for the port, which may be null. If that client has scan
        /// results, its modules are listed by alias, leaving out REMOTE_PACKAGE entries.
        /// </summary>
        private void LoadClientIO(short port) {
            clientP = ClientPool.GetClientPort(port); 
            if (clientP != null) {
                if (clientP.searchIOList.Count > 0) {
                    ioFromClientPort = true;
                    cboIOList.Items.Clear();
                    foreach (CIO io in clientP.searchIOList) {
                        if (io.module.moduleType != (int)ModuleType.REMOTE_PACKAGE)
                            cboIOList.Items.Add(io.module.Aliases);
                    }
                    // The first scanned module's settings are applied right away. Selecting index
                    // 0 then runs cboIOList_SelectedIndexChanged, which applies the first module
                    // of the filtered list through ChangeIOParameter.
                    CIO currIO = clientP.searchIOList[0];
                    ChangeIOParameter(currIO);
                    cboIOList.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Copies a scanned module's stored settings into the form and makes it gIO, without
        /// changing its defaults. The steps match InitIOParameter apart from the slot choice.
        /// </summary>
        private void ChangeIOParameter(CIO io) {
            gIO = io;
            // Baud entry 10 gives combo index 0. The protocol combo and its handler interact with
            // txtCmd as they do in InitIOParameter.
            cboBaudrate.SelectedIndex = 10 - gIO.useBaudrate;
            cboChecksum.SelectedIndex = gIO.useChecksum;
            if (gIO.useProtocol == 3) {
                cboProtocol.SelectedIndex = 2;
                txtCmd.Text = ":" + gIO.netAddress.ToString("X2") + "4600";
            }
            else {
                cboProtocol.SelectedIndex = gIO.useProtocol;
                if (gIO.useProtocol == 0) {
                    txtCmd.Text = "$" + gIO.netAddress.ToString("X2") + "M";
                }
                else {
                    txtCmd.Text = gIO.netAddress.ToString("X2") + " 46 00";
                }
            }
            cboParity.SelectedIndex = gIO.parityIndex;
            // On a backplane client the slot index is slotLocate - slotOffset, so slot 1 with an
            // offset of 1 gives index 0. Otherwise the address is used as the index. clientP must
            // not be null here.
            if (clientP.backplaneCom) {
                cboSlot.SelectedIndex = gIO.slotLocate - slotOffset;
            }
            else {
                cboSlot.SelectedIndex = gIO.netAddress;
            }
            if (gIO.useProtocol == 0) {
                lstCmd.Items.Clear();
                if (gIO.dconTitleList.Count > 0) {
                    foreach (string s in gIO.dconTitleList) {
                        lstCmd.Items.Add(s);
                    }
                }
            }
            else {
                if (cboIOList.SelectedIndex != -1) {
                    gIO.module.ID = cboIOList.Text;
                }
                lstCmd.Items.Clear();
                if (gIO.modTitleList.Count > 0) {
                    foreach (string s in gIO.modTitleList) {
                        lstCmd.Items.Add(s);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the chosen command title's template into txtCmd with gIO's address put in. Title
        /// and command lists are parallel, so the title's position gives the command's position.
        /// </summary>
        private void lstCmd_SelectedIndexChanged(object sender, EventArgs e) {
            if (gIO.useProtocol < 1) {
                CmdDebug dcon = new CmdDebug(string.Empty);
                if (lstCmd.SelectedIndex != -1) {
                    string selStr = lstCmd.Items[lstCmd.SelectedIndex].ToString();
                    dcon.cmdName = selStr;
                    int ndx = 0;
                    // Finds the selected title's position in dconTitleList; the first equal title
                    // wins.
                    foreach (String s in gIO.dconTitleList) {
                        if (s == selStr)
                            break;
                        ndx++;
                    }
                    string str = gIO.dconCmdList[ndx];
                    // Templates equal to "~**" are not given an address. Otherwise characters 1 to
                    // 2 are replaced, so "$01M" with address 5 becomes "$05M".
                    if (str != "~**") {
                        dcon.cmd = str.Substring(0, 1) + gIO.netAddress.ToString("X2") + str.Substring(3);
                    }
                }
                txtCmd.Text = dcon.cmd;
            }
            else {
                if (lstCmd.SelectedIndex != -1) {
                    string selStr = lstCmd.Items[lstCmd.SelectedIndex].ToString();
                    p.cmdName = selStr;
                    int ndx = 0;
                    string str = string.Empty;
                    // RTU and ASCII templates share modTitleList positions. RTU replaces the first
                    // two characters, so "01 46 00" with address 2 becomes "02 46 00". ASCII keeps
                    // the ':' and replaces the next two, so ":014600" becomes ":024600". If no
                    // title matches, the previous command is shown again.
                    foreach (String s in gIO.modTitleList) {
                        if (s == selStr) {
                            if (gIO.useProtocol == 1) {
                                str = gIO.rtuCmdList[ndx];
                                p.cmd = gIO.netAddress.ToString("X2") + str.Substring(2);
                            }
                            else {
                                str = gIO.asciiCmdList[ndx];
                                p.cmd = ":" + gIO.netAddress.ToString("X2") + str.Substring(3);
                            }
                            break;
                        }
                        ndx++;
                    }
                }
                txtCmd.Text = p.cmd;
            }
        }

        /// <summary>
        /// Activated fires after Load, so the handlers that check this flag ignore the selections
        /// Load makes.
        /// </summary>
        private void frmTerminal_Activated(object sender, EventArgs e) {
            activated = true;
        }

        /// <summary>
        /// Clears the flag and removes the event handlers first so later events no longer reach
        /// this form, then closes the client port if it is open.
        /// </summary>
        private void frmTerminal_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            activated = false;
            EventCenter.doConfigEvent -= new EventCenter.ConfigEventHandler(OnConfigEvent);
            EventCenter.ExceptionEvent -= new EventCenter.ExceptionHandler(OnExceptionMessage);
            if (clientP != null) {
                if (clientP.opened) {
                    clientP.Close();
                }
            }
        }

        /// <summary>
        /// On the backplane, choosing a slot switches to it at once, and the address stays 0. On a
        /// serial port the index becomes the address, for example index 1 gives address 1.
        /// </summary>
        private void cboSlot_SelectedIndexChanged(object sender, EventArgs e) {
            if (currCom.isBackplaneCOM) {
                gIO.netAddress = 0;
                Platform.ChangeToSlot((byte)(cboSlot.SelectedIndex + slotOffset));
            }
            else {
                gIO.netAddress = (short)cboSlot.SelectedIndex;
            }
        }

        private void inputPanel1_EnabledChanged(object sender, EventArgs e) {
        }

        /// <summary>
        /// Shows the soft input panel for typing a command; btnSendCmd_Click hides it again.
        /// </summary>
        private void txtCmd_GotFocus(object sender, EventArgs e) {
            inputPanel1.Enabled = true;
        }

        /// <summary>
        /// Enter (character 13) sends the text as it stands.
        /// </summary>
        private void txtCmd_KeyPress(object sender, KeyPressEventArgs e) {
            if (Convert.ToInt16(e.KeyChar) == 13) {
                SendCmd();
            }
        }

        /// <summary>
        /// Keeps typed commands in upper case, e.g. "$01m" becomes "$01M", with the caret where it was.
        /// </summary>
        private void txtCmd_TextChanged(object sender, EventArgs e) {
            int caret = txtCmd.SelectionStart;
            txtCmd.Text = txtCmd.Text.ToUpper();
            txtCmd.SelectionStart = caret;
        }

        /// <summary>
        /// Loads the catalog of module IDs for the chosen series. An index with no matching branch,
        /// including -1 after the items are cleared, gives an empty list.
        /// </summary>
        private void cboModel_SelectedIndexChanged(object sender, EventArgs e) {
            cboIOList.Items.Clear();
            List<string> ioList = new List<string>();
            if (cboModel.SelectedIndex == 0) {
                ioList = IOList.Load87KList();
            }
            else if (cboModel.SelectedIndex == 1) {
                ioList = IOList.Load7KList();
            }
            else if (cboModel.SelectedIndex == 2) {
                ioList = IOList.LoadtMList();
            }
            else if (cboModel.SelectedIndex == 3) {
                ioList = IOList.LoadOthers();
            }
            else if (cboModel.SelectedIndex == 4) {
                ioList = IOList.LoadGASList();
            }
            else if (cboModel.SelectedIndex == 5) {
                ioList = IOList.LoadZTList();
            }
            // Each of 7017Z and 87017Z is listed twice, with "/10Ch" and "/20Ch" added, and 87017D
            // is listed with "/8Ch" and "/16Ch". The full combo text then becomes the module ID.
            foreach (string s in ioList) {
                if (s == "7017Z" || s == "87017Z") {
                    cboIOList.Items.Add(s + "/10Ch");
                    cboIOList.Items.Add(s + "/20Ch");
                }
                else if (s == "87017D") {
                    cboIOList.Items.Add(s + "/8Ch");
                    cboIOList.Items.Add(s + "/16Ch");
                }
                else {
                    cboIOList.Items.Add(s);
                }
            }
            // Later module picks now go through InitIOParameter instead of the scanned list.
            ioFromClientPort = false;
        }

        /// <summary>
        /// Rebuilds gIO's command pool from its parallel title and command lists and shows it as a
        /// table. Nothing happens when lstCmd is empty.
        /// </summary>
        private void btnExport_Click(object sender, EventArgs e) {
            if (gIO.useProtocol < 1) {
                if (lstCmd.Items.Count>0) {
                    // The pool is cleared first, so repeated exports do not add duplicate entries.
                    gIO.dconPool.Clear();
                    int ndx = 0;
                    foreach (string s in gIO.dconTitleList) {
                        DCONReg c = new DCONReg();
                        c.cmdName = s;
                        c.cmd = gIO.dconCmdList[ndx];
                        c.hasDefined = true;
                        gIO.dconPool.Add(c);
                        ndx++;
                    }
                    gIO.ShowDCONTable();
                }
            }
            else {
                if (lstCmd.Items.Count > 0) {
                    gIO.modPool.Clear();
                    int ndx = 0;
                    foreach (string s in gIO.modTitleList) {
                        ModbusReg c = new ModbusReg();
                        c.cmdName = s;
                        // The RTU command list is used for every Modbus module, whichever Modbus
                        // protocol is selected.
                        c.cmd = gIO.rtuCmdList[ndx];
                        byte[] cc = Modbus.ModbusStrToByte(c.cmd);
                        c.hasDefined = true;
                        // Byte 1 of the parsed command is the function code. Bytes 2 to 3 are read
                        // big-endian as the start address and bytes 4 to 5 as the count. "01 03 00
                        // 0A 00 02" gives address 10 and count 2.
                        c.funCode = cc[1];
                        switch (c.funCode) {
                            case 0x01:
                                c.refAddr = (ushort)(cc[2] * 256 + cc[3]);
                                c.offset = (ushort)(cc[4] * 256 + cc[5]);
                                // Function-1 commands whose title contains
                                // GET_SIMPLE_AI_ALARM_STATUS are marked with cmdType -1.
                                if (c.cmdName.IndexOf("GET_SIMPLE_AI_ALARM_STATUS") >= 0)
                                    c.cmdType = -1;
                                break;
                            case 0x02:
                                c.refAddr = (ushort)(cc[2] * 256 + cc[3]);
                                c.offset = (ushort)(cc[4] * 256 + cc[5]);
                                break;
                            case 0x03:
                                c.refAddr = (ushort)(cc[2] * 256 + cc[3]);
                                c.offset = (ushort)(cc[4] * 256 + cc[5]);
                                break;
                            case 0x04:
                                c.refAddr = (ushort)(cc[2] * 256 + cc[3]);
                                c.offset = (ushort)(cc[4] * 256 + cc[5]);
                                break;
                            // Single-write functions 5 and 6 always use a count of 1.
                            case 0x05:
                                c.refAddr = (ushort)(cc[2] * 256 + cc[3]);
                                c.offset = 1;
                                break;
                            case 0x06:
                                c.refAddr = (ushort)(cc[2] * 256 + cc[3]);
                                c.offset = 1;
                                break;
                            // Functions 15 and 16 record only the start address, and 0x46 records
                            // neither field.
                            case 15:
                                c.refAddr = (ushort)(cc[2] * 256 + cc[3]);
                                break;
                            case 16:
                                c.refAddr = (ushort)(cc[2] * 256 + cc[3]);
                                break;
                            case 0x46:
                                break;
                        }

                        gIO.modPool.Add(c);
                        ndx++;
                    }
                    gIO.ShowModbusTable();
                }
            }
        }
    }
}
