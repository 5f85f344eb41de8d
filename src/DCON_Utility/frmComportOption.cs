/*
 * Shows a dialog for the serial-port search options of one COM port and writes them back to that
 * port's ClientPort. On load it fills the port list from IOAPI.pacPortList, preselects the last
 * used port and translates the captions through gIO. Choosing a port closes any port opened
 * earlier, fetches the new port's ClientPort from ClientPool or creates one, and, if the port
 * opens, copies its sOption into the controls. Closing the form by either button parses the port
 * number into activePort, then SaveOptions writes the controls, or a fixed profile for XVBoard
 * ports, into sOption, stores the port in ClientPool, and the port is closed. A ":Backplane" or
 * ":XVBoard" suffix in the list entry disables the option controls, while the save branch is
 * chosen by the ClientPort's own backplaneCom and xvCom flags.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LANNOTRA;

namespace DCON_Utility
{
	/// <summary>
	/// Summary description for ComportOption.
	/// </summary>
	public class frmComportOption : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TreeNode rootNode;
		/// <summary>
		/// Port shown in the dialog. It is null until the first selection and is replaced on every
		/// later selection.
		/// </summary>
		private LANNOTRA.ClientPort clientP;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.CheckBox o81;
        private System.Windows.Forms.CheckBox check1;
        private System.Windows.Forms.CheckBox e81;
        private System.Windows.Forms.TabPage tbParity;
        private System.Windows.Forms.CheckBox n82;
        private System.Windows.Forms.CheckBox n81;
        private System.Windows.Forms.CheckBox check0;
        private System.Windows.Forms.TabPage tbChecksum;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtStart;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lbStart;
        private System.Windows.Forms.CheckBox ascii;
        private System.Windows.Forms.TextBox txtEnd;
        private System.Windows.Forms.CheckBox ckRUAddrMode;
        private System.Windows.Forms.TextBox txtTimeout;
        private System.Windows.Forms.TabPage tbBaud;
        private System.Windows.Forms.CheckBox baud3;
        private System.Windows.Forms.CheckBox baud4;
        private System.Windows.Forms.CheckBox baud5;
        private System.Windows.Forms.CheckBox baud6;
        private System.Windows.Forms.CheckBox baud7;
        private System.Windows.Forms.CheckBox baud8;
        private System.Windows.Forms.CheckBox baud9;
        private System.Windows.Forms.CheckBox baud10;
        private System.Windows.Forms.TabPage tbProtocol;
        private System.Windows.Forms.CheckBox rtu;
        private System.Windows.Forms.CheckBox dcon;
        private System.Windows.Forms.ComboBox cboComport;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.TabControl tabOption;
        private System.Windows.Forms.Label lbEnd;
        private System.Windows.Forms.CheckBox ckLoadIOConfig;
		/// <summary>
		/// Holds the tool settings read in the constructor and the parallel uiName and uiValue
		/// lists used by GetUIText and LoadUIText.
		/// </summary>
		CIO gIO = new CIO();
		/// <summary>
		/// Set by the closing handler to the number parsed from the selected entry, so
		/// "COM3:Backplane" gives 3. It stays 1 if closing fails before that point.
		/// </summary>
		public short activePort = 1;

        public frmComportOption()
		{
			// The module ID is set before LoadToolINI fills gIO by reference.
			gIO.module.ID = "ComportOption";
			LANNOTRA.Document.LoadToolINI(ref gIO);	
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		#region  ==For W.CE==
		private void ComportOption_Load(object sender, System.EventArgs e) 
		{
			this.Text = "COM Port Search Options";
			short lastPortIndex = 1;
			// GetLastPort fills lastPortIndex by reference. The loop below selects the entry whose
			// portNum matches it and falls back to entry 0 when none does.
			ClientPool.GetLastPort(ref lastPortIndex);
			int currentPortIndex = 0;
			// With no ports found, a single plain COM1 entry is offered, so the combo text is
			// never empty after loading.
			if(IOAPI.pacPortList.Count==0)
			{
				cboComport.Items.Add("COM1");
				this.cboComport.SelectedIndex = 0;
			}
			else
			{
				int cpIndex=0;
				foreach(pacCOM c in IOAPI.pacPortList)
				{
					if(c.portNum == lastPortIndex)
					{
						currentPortIndex =cpIndex;
					}
					if(c.isBackplaneCOM)
						cboComport.Items.Add(c.portName + ":Backplane");
					else if(c.xVBoard)
						cboComport.Items.Add(c.portName + ":XVBoard");
					else
						cboComport.Items.Add(c.portName);
					cpIndex++;
				}
				// Changing SelectedIndex raises SelectedIndexChanged, which opens the chosen port
				// and loads its options into the controls.
				this.cboComport.SelectedIndex = currentPortIndex;
			}
			// The designer captions are collected first, so the English set can be saved the first
			// time. LoadUIText then applies whatever language is loaded.
			GetUIText();
			if(gIO.LangSaved==false)
			{
				gIO.LangSaved =true;
				Document.SaveUILanguage(gIO,"English",gIO.uiName,gIO.uiValue,false);				
			}
			LoadUIText();
			
		}

		private void cboComport_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(this.cboComport.SelectedIndex==-1 || this.cboComport.Text=="No available COM Port")
			{
				return;
			}

			
			string[] tsArray;
			// Example: "COM12:XVBoard" splits into "COM12" and "XVBoard", and Substring(3) of
			// "COM12" gives 12.
			tsArray = this.cboComport.Text.Split(':');
			short portIndex = Convert.ToInt16(tsArray[0].Substring(3));
			// The port chosen before is closed, so LoadClientOption opens the new one.
			if(clientP != null)
			{
				clientP.Close();
				clientP.opened =false;
			}
			clientP = ClientPool.GetClientPort(portIndex);
			if(clientP == null)
			{
				clientP = new ClientPort(portIndex);
			}

			// Two parts mean a Backplane or XVBoard suffix was present. Both kinds disable the
			// option controls.
			if(tsArray.Length==2)
			{
				LoadClientOption(portIndex,true);//backplane com
			}
			else
			{				
				LoadClientOption(portIndex,false);//normal com			
			}
		}
		
		private void LoadClientOption(short portIndex,bool isBackplane)
		{
			// This holds the Enabled state of the option controls. It is true for a normal port
			// and false for a backplane or XVBoard port.
			bool enableControls = !isBackplane;
			
			// If the port is already open, nothing is reloaded and the controls keep what they
			// show.
			if(!clientP.opened)
			{
				try
				{
					if(clientP.Open()==true)
					{
						this.txtStart.Text = clientP.sOption.startAddress.ToString();
						this.txtEnd.Text = clientP.sOption.endAddress.ToString();

						// Indexed by baud code. Slots 0 to 2 are null because codes below 3 have
						// no checkbox. Code 3 is the box labelled 1200 and code 10 the box
						// labelled 115200.
						CheckBox[] baudCB = new CheckBox[]
							{
								null,
								null,
								null,
								baud3,
								baud4,
								baud5,
								baud6,
								baud7,
								baud8,
								baud9,
								baud10
							};
						int arrIndex = 0;
						
						this.txtTimeout.Text =  clientP.sOption.useTimeout.ToString();

						// Every box is cleared first, then only the codes in the list are checked.
						// A list of [10, 6] checks 115200 and 9600.
						for(int i=3;i<=10;i++)
						{
							baudCB[i].Checked = false;
							baudCB[i].Enabled =enableControls;
						}
						while(arrIndex<clientP.sOption.baudrate.Count)
						{
							int baudindex =clientP.sOption.baudrate[arrIndex];
							// Codes below 3 are skipped, so they never reach the null slots.
							if(baudindex>=3)
								baudCB[baudindex].Checked = true;
							arrIndex++;
						}

						check0.Checked = clientP.sOption.noChecksum;
						check0.Enabled =enableControls;
						check1.Checked = clientP.sOption.needChecksum;
						check1.Enabled =enableControls;

						dcon.Checked =clientP.sOption.useDCON;
						dcon.Enabled =enableControls;
						rtu.Checked = clientP.sOption.useRTU;
						rtu.Enabled =enableControls;
						ascii.Checked = clientP.sOption.useASCII;
						ascii.Enabled = enableControls;

						n81.Checked = clientP.sOption.useN81;
						n81.Enabled =enableControls;
						n82.Checked = clientP.sOption.useN82;
						n82.Enabled = enableControls;
						e81.Checked = clientP.sOption.useEven;
						e81.Enabled = enableControls;
						o81.Checked = clientP.sOption.useOdd;
						o81.Enabled = enableControls;
					


						// ckLoadIOConfig is never disabled, and neither are the start, end and
						// timeout boxes. ckRUAddrMode follows enableControls.
						ckRUAddrMode.Checked = clientP.sOption.needRUAddrMode;
						ckLoadIOConfig.Checked = clientP.sOption.needLoadIOConfig;
						ckRUAddrMode.Enabled=enableControls;
					}
					else
					{
						// Reached when Open returns false. The controls keep their previous values
						// and clientP stays unopened.
						string MessageText = string.Format("Can not open COM{0} , ErrorCode = ErrorCode{1}",clientP.portNum,winPlatform.GetLastError());
						MessageBox.Show(MessageText);											
					}
				}
				catch (Exception ex)
				{
					string MessageText = string.Format("Exception when open COM{0} , ErrorCode = ErrorCode{1}",clientP.portNum,winPlatform.GetLastError(),ex.Message);
					MessageBox.Show(MessageText);					
				}

			}
		}

		/// <summary>
		/// The Start Search button only closes the form. The options are saved by
		/// frmComportOption_Closing.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void SaveOptions()
		{
			// Same code-to-checkbox layout as in LoadClientOption.
			CheckBox[] baudCB = new CheckBox[]
				{
					null,
					null,
					null,
					baud3,
					baud4,
					baud5,
					baud6,
					baud7,
					baud8,
					baud9,
					baud10
				};
			// Returning here also skips the ClientPool update at the end.
			if(this.cboComport.SelectedIndex==-1 || this.cboComport.Text=="No available COM Port")
			{
				return;
			}
			// Normal port: every value is taken from the controls.
			if(!clientP.backplaneCom&&!clientP.xvCom)
			{
				string[] tsArray;
				tsArray = this.cboComport.Text.Split(':');
				short portIndex = Convert.ToInt16(tsArray[0].Substring(3));

				// Convert.ToInt16 throws on empty, non-numeric or out-of-range text such as
				// "40000". The closing handler catches this, says so and keeps the dialog open.
				clientP.sOption.startAddress = Convert.ToInt16(txtStart.Text);
				clientP.sOption.endAddress = Convert.ToInt16(txtEnd.Text);
				clientP.sOption.baudrate.Clear();
				// The loop runs downward, so the list comes out in descending order. With 115200
				// and 9600 checked it becomes [10, 6].
				for(int i=10;i>=3;i--)
				{
					if(baudCB[i].Checked)
						clientP.sOption.baudrate.Add((short)i);
				}

				clientP.sOption.noChecksum = check0.Checked;
				clientP.sOption.needChecksum = check1.Checked;

				clientP.sOption.useDCON = dcon.Checked;
				clientP.sOption.useRTU = rtu.Checked;
				clientP.sOption.useASCII = ascii.Checked;

				clientP.sOption.useN81 = n81.Checked;
				clientP.sOption.useN82 = n82.Checked;
				clientP.sOption.useEven = e81.Checked;
				clientP.sOption.useOdd = o81.Checked;
				clientP.sOption.needRUAddrMode = ckRUAddrMode.Checked;
				clientP.sOption.needLoadIOConfig = ckLoadIOConfig.Checked;
				// The timeout is parsed last. Bad text throws after the other fields are already
				// written into sOption, but before SaveSearchOption runs.
				clientP.sOption.useTimeout = Convert.ToInt16(this.txtTimeout.Text);
				clientP.SaveSearchOption();
			}
			else
			{
                // On a backplane or XVBoard port, startAddress depends on the platform. On any
                // platform not listed here it keeps its previous value.
                if(Utility.OSPlatform == (int)PlatformFlag.WinCE2 || Utility.OSPlatform == (int)PlatformFlag.WinCE5)
                { 
					clientP.sOption.startAddress = 0;
                }
                else if(Utility.OSPlatform == (int)PlatformFlag.WinCE3 || Utility.OSPlatform == (int)PlatformFlag.WinCE4 || Utility.OSPlatform == (int)PlatformFlag.WinCE4_9000)
                {
					clientP.sOption.startAddress = 1;
                }

				// An XVBoard port gets a fixed profile: address 1 to 1, code 10 only, no checksum,
				// Modbus RTU and N,8,1. Only the I/O-config flag and the timeout come from the
				// controls. The address overrides the platform value set above.
				if(clientP.xvCom)
				{
					clientP.sOption.startAddress = 1;
					clientP.sOption.endAddress = 1;
					
					clientP.sOption.baudrate.Clear();
					clientP.sOption.baudrate.Add(10);
					
					clientP.sOption.noChecksum = true;
					clientP.sOption.needChecksum = false;

					clientP.sOption.useDCON = false;
					clientP.sOption.useRTU = true;
					clientP.sOption.useASCII = false;

					clientP.sOption.useN81 = true;
					clientP.sOption.useN82 = false;
					clientP.sOption.useEven =false;
					clientP.sOption.useOdd = false;
					clientP.sOption.needRUAddrMode = false;
					clientP.sOption.needLoadIOConfig = ckLoadIOConfig.Checked;
					clientP.sOption.useTimeout = Convert.ToInt16(this.txtTimeout.Text);
					clientP.SaveSearchOption();
				}
				else
				{
					// For a backplane port, the end address is the slot count, so txtEnd is not
					// read.
					clientP.sOption.endAddress = (short)Platform.GetSlotCount();
					clientP.sOption.baudrate.Clear();
					for(int i=10;i>=3;i--)
					{
						if(baudCB[i].Checked)
							clientP.sOption.baudrate.Add((short)i);
					}
					clientP.sOption.noChecksum = check0.Checked;
					clientP.sOption.needChecksum = check1.Checked;

					clientP.sOption.useDCON = dcon.Checked;
					clientP.sOption.useRTU = rtu.Checked;
					clientP.sOption.useASCII = ascii.Checked;

					clientP.sOption.useN81 = n81.Checked;
					clientP.sOption.useN82 = n82.Checked;
					clientP.sOption.useEven = e81.Checked;
					clientP.sOption.useOdd = o81.Checked;
					clientP.sOption.needRUAddrMode = ckRUAddrMode.Checked;
					clientP.sOption.needLoadIOConfig = ckLoadIOConfig.Checked;
					clientP.sOption.useTimeout = Convert.ToInt16(this.txtTimeout.Text);
					clientP.SaveSearchOption();
				}
			}
			//add or replace
			ClientPool.AddClientPortToPool(clientP);

		}

		/// <summary>
		/// Exit closes too, so frmComportOption_Closing saves the options the same way as after
		/// Start Search.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
		

		#region == User Interface Language ==
		/// <summary>
		/// Document.LoadUIText fills gIO.uiName and gIO.uiValue as parallel lists. The method walks
		/// panel1's controls, each page of a tab control, and one further level of nested tab
		/// control. Any caption whose trimmed text equals a uiName entry is replaced by the uiValue
		/// at the same position, and the first match wins. Input boxes, combo boxes and list boxes
		/// are left as they are. An exception is reported through EventCenter and leaves the
		/// remaining captions untranslated.
		/// </summary>
		private void LoadUIText()
		{
			int index=0;
		
			Document.LoadUIText(ref gIO);
			try
			{			
				foreach(Control ctrl in this.panel1.Controls)
				{
					if(ctrl is ComboBox || ctrl is TextBox)
					{
						//Do not Translate
					}
					else if(ctrl is ListView)
					{
						ListView lv = (ListView)ctrl;
						for(int i=0;i<lv.Columns.Count;i++)
						{
							// Reset for each column because index tracks the position in uiName
							// that pairs with uiValue.
							index = 0;		
							foreach(string uiN in gIO.uiName)
							{
								if(lv.Columns[i].Text.Trim()==uiN)
								{
									lv.Columns[i].Text =gIO.uiValue[index];
									break;
								}
								index++;
							}
						}
					}
					else if(ctrl is TabControl)
					{
						TabControl tbc = (TabControl)ctrl;
						for(int i=0;i<tbc.TabPages.Count;i++)
						{
							index = 0;		
							foreach(string uiN in gIO.uiName)
							{
								if(tbc.TabPages[i].Text.Trim()==uiN)
								{
									tbc.TabPages[i].Text =gIO.uiValue[index];
									break;
								}
								index++;
							}
							// Controls on each tab page go through the same rules as panel1's
							// children.
							foreach(Control c in tbc.TabPages[i].Controls)
							{						
								if(c is ComboBox || c is TextBox || c is NumericUpDown || c is ListBox)
								{
									//Do not Translate
								}
								else if(c is ListView)
								{
									ListView lv = (ListView)c;
									for(int j=0;j<lv.Columns.Count;j++)
									{
										index = 0;		
										foreach(string uiN in gIO.uiName)
										{
											if(lv.Columns[j].Text.Trim()==uiN)
											{
												lv.Columns[j].Text =gIO.uiValue[index];
												break;
											}
											index++;
										}
									}
								}
								else if(c is TabControl)
								{
									// A tab control nested in a tab page is walked one level deep.
									// Anything nested further is not translated.
									TabControl tbc2 = (TabControl)c;
									for(int tbIndex=0;tbIndex<tbc2.TabPages.Count;tbIndex++)
									{
										index = 0;
										foreach(string uiN in gIO.uiName)																		
										{
											if(tbc2.TabPages[tbIndex].Text.Trim()==uiN)
											{
												tbc2.TabPages[tbIndex].Text = gIO.uiValue[index];
												break;
											}	
											index++;
										}
										foreach(Control cns2 in tbc2.TabPages[tbIndex].Controls)
										{								
											if(cns2 is ComboBox || cns2 is TextBox || cns2 is NumericUpDown || cns2 is ListBox)
											{
												//Do not Translate
											}
											else if(cns2 is ListView)
											{
												ListView lv = (ListView)cns2;
												for(int j=0;j<lv.Columns.Count;j++)
												{
													index = 0;		
													foreach(string uiN in gIO.uiName)
													{
														if(lv.Columns[j].Text.Trim()==uiN)	
														{
															lv.Columns[j].Text =gIO.uiValue[index];
															break;
														}
														index++;
													}
												}
											}
											else
											{
												index = 0;		
												foreach(string uiN in gIO.uiName)
												{
													if(cns2.Text.Trim()==uiN)
													{
														cns2.Text =gIO.uiValue[index];
														break;
													}
													index++;
												}
											}
									}
										
									}

								}
								else
								{
									index = 0;		
									foreach(string uiN in gIO.uiName)
									{
										if(c.Text.Trim()==uiN)
										{
											c.Text = gIO.uiValue[index];
											break;
										}
										index++;
									}
								}
							}
						}

					}
					else if(ctrl is ListBox)
					{
						//Do not Translate
					}
					else
					{
						index = 0;		
						foreach(string uiN in gIO.uiName)
						{
							if(ctrl.Text.Trim()==uiN)
							{
								ctrl.Text =gIO.uiValue[index];
								break;			
							}
							index++;
						}
					}
				}

			}
			catch( Exception e)
			{
				EventCenter.Raise( e.Message, "Exception at LoadUILanguage");
			}
		}

		/// <summary>
		/// Walks the same control tree as LoadUIText and records name/value pairs in gIO through
		/// Document.AddUITextToIO. Tab pages and ListView columns are recorded even when their text
		/// is empty. Other controls are recorded only when their trimmed text is not empty.
		/// </summary>
		private void GetUIText()
		{
			string tsName = string.Empty;
			string tsValue = string.Empty;

			try
			{		
				foreach(Control ctrl in this.panel1.Controls)
				{
					if(ctrl is ComboBox || ctrl is TextBox)
					{
						//Do not Translate
					}
					else if(ctrl is ListView)
					{
						ListView lv = (ListView)ctrl;
						for(int i=0;i<lv.Columns.Count;i++)
						{
							// A column has no Name to use, so its trimmed title serves as both
							// name and value.
							string title = lv.Columns[i].Text.Trim();
							tsName = title;
							tsValue = title.Trim();
							Document.AddUITextToIO(tsName,tsValue,gIO);
						}
					}
					else if(ctrl is TabControl)
					{
						TabControl tbc = (TabControl)ctrl;
						for(int i=0;i<tbc.TabPages.Count;i++)
						{
							// Tab pages are keyed by Name with their Text as the value, e.g.
							// tbBaud with "Baud Rate".
							tsName = tbc.TabPages[i].Name.Trim();
							tsValue = tbc.TabPages[i].Text.Trim();
							Document.AddUITextToIO(tsName,tsValue,gIO);
							foreach(Control c in tbc.TabPages[i].Controls)
							{						
								if(c is ComboBox || c is TextBox || c is NumericUpDown || c is ListBox)
								{
									//Do not Translate
								}
								else if(c is ListView)
								{
									ListView lv = (ListView)c;
									for(int j=0;j<lv.Columns.Count;j++)
									{
										string title = lv.Columns[j].Text.Trim();
										tsName = title;
										tsValue = title.Trim();
										Document.AddUITextToIO(tsName,tsValue,gIO);
									}
								}
								else if(c is TabControl)
								{
									TabControl tbc2 = (TabControl)c;
									for(int tbIndex=0;tbIndex<tbc2.TabPages.Count;tbIndex++)
									{
										tsName = tbc2.TabPages[tbIndex].Name.Trim();
										tsValue = tbc2.TabPages[tbIndex].Text.Trim();
										Document.AddUITextToIO(tsName,tsValue,gIO);
										foreach(Control cns2 in tbc2.TabPages[tbIndex].Controls)
										{								
											if(cns2 is ComboBox || cns2 is TextBox || cns2 is NumericUpDown || cns2 is ListBox)
											{
												//Do not Translate
											}
											else if(cns2 is ListView)
											{
												ListView lv = (ListView)cns2;
												for(int j=0;j<lv.Columns.Count;j++)
												{
													string title = lv.Columns[j].Text.Trim();
													tsName = title;
													tsValue = title.Trim();
													Document.AddUITextToIO(tsName,tsValue,gIO);
												}
											}
											else
											{
												tsName = cns2.Name.Trim();
												tsValue = cns2.Text.Trim();
												if(tsValue != "" && tsValue != null)
												{
													Document.AddUITextToIO(tsName,tsValue,gIO);
												}
											}
										}

									}
								}
								else
								{
									tsName = c.Name.Trim();
									tsValue = c.Text.Trim();
									if(tsValue != "" && tsValue != null)
									{
										Document.AddUITextToIO(tsName,tsValue,gIO);
									}
								}
							}
						}
					}
					else if(ctrl is ListBox)
					{
						//Do not Translate
					}
					else
					{
						tsName = ctrl.Name.Trim();
						tsValue = ctrl.Text.Trim();
						if(tsValue != "" && tsValue != null)
						{
							Document.AddUITextToIO(tsName,tsValue,gIO);
						}
					}
				}
			}
			catch( Exception e)
			{
				EventCenter.Raise( e.Message, "Exception at SaveUILanguage");
			}
		}
		#endregion==User Interface Language== 
		/// <summary>
		/// Handles both buttons and any other close. If anything throws, the close is cancelled and
		/// the error is shown.
		/// </summary>
		private void frmComportOption_Closing(object sender, System.ComponentModel.CancelEventArgs e) 
		{
			//Save COM Option
			try
			{
				string[] tsArray;
				tsArray = this.cboComport.Text.Split(':');
				// Example: "COM3:Backplane" gives 3. Text shorter than three characters makes
				// Substring throw, and the close is cancelled.
				this.activePort = Convert.ToInt16(tsArray[0].Substring(3));
				SaveOptions();	
				// When SaveOptions throws, the dialog stays open with its port. Resetting
				// opened lets LoadClientOption open the port again the next time this dialog is
				// shown.
				this.clientP.Close();
				this.clientP.opened =false;				
			}
			catch(Exception dex )
			{
				Document.TLog("Test Exit", "Exit Exception " + dex.Message);			
				MessageBox.Show(dex.Message);
				// Cancelling keeps the dialog open with the current port, so the user can correct
				// the input.
				e.Cancel = true;
			}
		}


		#endregion ==For W.CE==
		
		#region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only managed components are disposed here. clientP is closed by the closing handler,
            // not here.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer defaults: the 9600 and 115200 boxes, DCON, no checksum and all four formats are
        /// checked, with start 0, end 255 and timeout 200. LoadClientOption overwrites these once a
        /// port opens. OK and Exit carry DialogResult OK and Cancel for ShowDialog callers.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmComportOption));
            this.btnCancel = new System.Windows.Forms.Button();
            this.o81 = new System.Windows.Forms.CheckBox();
            this.check1 = new System.Windows.Forms.CheckBox();
            this.e81 = new System.Windows.Forms.CheckBox();
            this.tbParity = new System.Windows.Forms.TabPage();
            this.n82 = new System.Windows.Forms.CheckBox();
            this.n81 = new System.Windows.Forms.CheckBox();
            this.check0 = new System.Windows.Forms.CheckBox();
            this.tbChecksum = new System.Windows.Forms.TabPage();
            this.label1 = new System.Windows.Forms.Label();
            this.txtStart = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.lbStart = new System.Windows.Forms.Label();
            this.ascii = new System.Windows.Forms.CheckBox();
            this.txtEnd = new System.Windows.Forms.TextBox();
            this.ckRUAddrMode = new System.Windows.Forms.CheckBox();
            this.txtTimeout = new System.Windows.Forms.TextBox();
            this.tbBaud = new System.Windows.Forms.TabPage();
            this.baud3 = new System.Windows.Forms.CheckBox();
            this.baud4 = new System.Windows.Forms.CheckBox();
            this.baud5 = new System.Windows.Forms.CheckBox();
            this.baud6 = new System.Windows.Forms.CheckBox();
            this.baud7 = new System.Windows.Forms.CheckBox();
            this.baud8 = new System.Windows.Forms.CheckBox();
            this.baud9 = new System.Windows.Forms.CheckBox();
            this.baud10 = new System.Windows.Forms.CheckBox();
            this.tbProtocol = new System.Windows.Forms.TabPage();
            this.rtu = new System.Windows.Forms.CheckBox();
            this.dcon = new System.Windows.Forms.CheckBox();
            this.cboComport = new System.Windows.Forms.ComboBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.ckLoadIOConfig = new System.Windows.Forms.CheckBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.tabOption = new System.Windows.Forms.TabControl();
            this.lbEnd = new System.Windows.Forms.Label();
            this.tbParity.SuspendLayout();
            this.tbChecksum.SuspendLayout();
            this.tbBaud.SuspendLayout();
            this.tbProtocol.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tabOption.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.btnCancel.Location = new System.Drawing.Point(308, 280);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(139, 33);
            this.btnCancel.TabIndex = 89;
            this.btnCancel.Text = "Exit";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // o81
            // 
            this.o81.Checked = true;
            this.o81.CheckState = System.Windows.Forms.CheckState.Checked;
            this.o81.Location = new System.Drawing.Point(314, 39);
            this.o81.Name = "o81";
            this.o81.Size = new System.Drawing.Size(70, 23);
            this.o81.TabIndex = 24;
            this.o81.Text = "O,8,1";
            // 
            // check1
            // 
            this.check1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.check1.Location = new System.Drawing.Point(202, 33);
            this.check1.Name = "check1";
            this.check1.Size = new System.Drawing.Size(180, 28);
            this.check1.TabIndex = 6;
            this.check1.Text = "Checksum Enabled";
            // 
            // e81
            // 
            this.e81.Checked = true;
            this.e81.CheckState = System.Windows.Forms.CheckState.Checked;
            this.e81.Location = new System.Drawing.Point(202, 39);
            this.e81.Name = "e81";
            this.e81.Size = new System.Drawing.Size(68, 23);
            this.e81.TabIndex = 23;
            this.e81.Text = "E,8,1";
            // 
            // tbParity
            // 
            this.tbParity.Controls.Add(this.o81);
            this.tbParity.Controls.Add(this.e81);
            this.tbParity.Controls.Add(this.n82);
            this.tbParity.Controls.Add(this.n81);
            this.tbParity.Location = new System.Drawing.Point(4, 28);
            this.tbParity.Name = "tbParity";
            this.tbParity.Size = new System.Drawing.Size(421, 110);
            this.tbParity.Text = "Format";
            // 
            // n82
            // 
            this.n82.Checked = true;
            this.n82.CheckState = System.Windows.Forms.CheckState.Checked;
            this.n82.Location = new System.Drawing.Point(110, 39);
            this.n82.Name = "n82";
            this.n82.Size = new System.Drawing.Size(70, 23);
            this.n82.TabIndex = 22;
            this.n82.Text = "N,8,2";
            // 
            // n81
            // 
            this.n81.Checked = true;
            this.n81.CheckState = System.Windows.Forms.CheckState.Checked;
            this.n81.Location = new System.Drawing.Point(12, 39);
            this.n81.Name = "n81";
            this.n81.Size = new System.Drawing.Size(70, 23);
            this.n81.TabIndex = 21;
            this.n81.Text = "N,8,1";
            // 
            // check0
            // 
            this.check0.Checked = true;
            this.check0.CheckState = System.Windows.Forms.CheckState.Checked;
            this.check0.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.check0.Location = new System.Drawing.Point(16, 33);
            this.check0.Name = "check0";
            this.check0.Size = new System.Drawing.Size(180, 28);
            this.check0.TabIndex = 5;
            this.check0.Text = "Checksum Disabled";
            // 
            // tbChecksum
            // 
            this.tbChecksum.Controls.Add(this.check1);
            this.tbChecksum.Controls.Add(this.check0);
            this.tbChecksum.Location = new System.Drawing.Point(4, 28);
            this.tbChecksum.Name = "tbChecksum";
            this.tbChecksum.Size = new System.Drawing.Size(421, 110);
            this.tbChecksum.Text = "Checksum";
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.label1.Location = new System.Drawing.Point(409, 211);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(35, 19);
            this.label1.Text = "ms";
            // 
            // txtStart
            // 
            this.txtStart.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.txtStart.Location = new System.Drawing.Point(286, 19);
            this.txtStart.Name = "txtStart";
            this.txtStart.Size = new System.Drawing.Size(47, 26);
            this.txtStart.TabIndex = 102;
            this.txtStart.Text = "0";
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.label3.Location = new System.Drawing.Point(272, 211);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(79, 21);
            this.label3.Text = " Timeout";
            // 
            // lbStart
            // 
            this.lbStart.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.lbStart.Location = new System.Drawing.Point(232, 25);
            this.lbStart.Name = "lbStart";
            this.lbStart.Size = new System.Drawing.Size(56, 22);
            this.lbStart.Text = "Start ";
            // 
            // ascii
            // 
            this.ascii.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.ascii.Location = new System.Drawing.Point(262, 28);
            this.ascii.Name = "ascii";
            this.ascii.Size = new System.Drawing.Size(136, 28);
            this.ascii.TabIndex = 9;
            this.ascii.Text = "Modbus ASCII";
            // 
            // txtEnd
            // 
            this.txtEnd.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.txtEnd.Location = new System.Drawing.Point(395, 21);
            this.txtEnd.Name = "txtEnd";
            this.txtEnd.Size = new System.Drawing.Size(50, 26);
            this.txtEnd.TabIndex = 105;
            this.txtEnd.Text = "255";
            // 
            // ckRUAddrMode
            // 
            this.ckRUAddrMode.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.ckRUAddrMode.Location = new System.Drawing.Point(22, 209);
            this.ckRUAddrMode.Name = "ckRUAddrMode";
            this.ckRUAddrMode.Size = new System.Drawing.Size(233, 23);
            this.ckRUAddrMode.TabIndex = 104;
            this.ckRUAddrMode.Text = "Search RU-87PN Addr. Mode";
            // 
            // txtTimeout
            // 
            this.txtTimeout.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.txtTimeout.Location = new System.Drawing.Point(357, 207);
            this.txtTimeout.Name = "txtTimeout";
            this.txtTimeout.Size = new System.Drawing.Size(46, 26);
            this.txtTimeout.TabIndex = 100;
            this.txtTimeout.Text = "200";
            // 
            // tbBaud
            // 
            this.tbBaud.Controls.Add(this.baud3);
            this.tbBaud.Controls.Add(this.baud4);
            this.tbBaud.Controls.Add(this.baud5);
            this.tbBaud.Controls.Add(this.baud6);
            this.tbBaud.Controls.Add(this.baud7);
            this.tbBaud.Controls.Add(this.baud8);
            this.tbBaud.Controls.Add(this.baud9);
            this.tbBaud.Controls.Add(this.baud10);
            this.tbBaud.Location = new System.Drawing.Point(4, 28);
            this.tbBaud.Name = "tbBaud";
            this.tbBaud.Size = new System.Drawing.Size(421, 110);
            this.tbBaud.Text = "Baud Rate";
            // 
            // baud3
            // 
            this.baud3.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.baud3.Location = new System.Drawing.Point(310, 65);
            this.baud3.Name = "baud3";
            this.baud3.Size = new System.Drawing.Size(80, 28);
            this.baud3.TabIndex = 34;
            this.baud3.Text = "1200";
            // 
            // baud4
            // 
            this.baud4.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.baud4.Location = new System.Drawing.Point(217, 65);
            this.baud4.Name = "baud4";
            this.baud4.Size = new System.Drawing.Size(80, 28);
            this.baud4.TabIndex = 33;
            this.baud4.Text = "2400";
            // 
            // baud5
            // 
            this.baud5.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.baud5.Location = new System.Drawing.Point(120, 65);
            this.baud5.Name = "baud5";
            this.baud5.Size = new System.Drawing.Size(80, 28);
            this.baud5.TabIndex = 32;
            this.baud5.Text = "4800";
            // 
            // baud6
            // 
            this.baud6.Checked = true;
            this.baud6.CheckState = System.Windows.Forms.CheckState.Checked;
            this.baud6.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.baud6.Location = new System.Drawing.Point(25, 65);
            this.baud6.Name = "baud6";
            this.baud6.Size = new System.Drawing.Size(89, 28);
            this.baud6.TabIndex = 31;
            this.baud6.Text = "9600";
            // 
            // baud7
            // 
            this.baud7.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.baud7.Location = new System.Drawing.Point(310, 16);
            this.baud7.Name = "baud7";
            this.baud7.Size = new System.Drawing.Size(80, 28);
            this.baud7.TabIndex = 30;
            this.baud7.Text = "19200";
            // 
            // baud8
            // 
            this.baud8.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.baud8.Location = new System.Drawing.Point(217, 16);
            this.baud8.Name = "baud8";
            this.baud8.Size = new System.Drawing.Size(80, 28);
            this.baud8.TabIndex = 29;
            this.baud8.Text = "38400";
            // 
            // baud9
            // 
            this.baud9.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.baud9.Location = new System.Drawing.Point(120, 16);
            this.baud9.Name = "baud9";
            this.baud9.Size = new System.Drawing.Size(80, 28);
            this.baud9.TabIndex = 28;
            this.baud9.Text = "57600";
            // 
            // baud10
            // 
            this.baud10.Checked = true;
            this.baud10.CheckState = System.Windows.Forms.CheckState.Checked;
            this.baud10.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.baud10.Location = new System.Drawing.Point(25, 16);
            this.baud10.Name = "baud10";
            this.baud10.Size = new System.Drawing.Size(89, 28);
            this.baud10.TabIndex = 27;
            this.baud10.Text = "115200";
            // 
            // tbProtocol
            // 
            this.tbProtocol.Controls.Add(this.ascii);
            this.tbProtocol.Controls.Add(this.rtu);
            this.tbProtocol.Controls.Add(this.dcon);
            this.tbProtocol.Location = new System.Drawing.Point(4, 28);
            this.tbProtocol.Name = "tbProtocol";
            this.tbProtocol.Size = new System.Drawing.Size(421, 110);
            this.tbProtocol.Text = "Protocol";
            // 
            // rtu
            // 
            this.rtu.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.rtu.Location = new System.Drawing.Point(121, 28);
            this.rtu.Name = "rtu";
            this.rtu.Size = new System.Drawing.Size(120, 28);
            this.rtu.TabIndex = 8;
            this.rtu.Text = "Modbus RTU";
            // 
            // dcon
            // 
            this.dcon.Checked = true;
            this.dcon.CheckState = System.Windows.Forms.CheckState.Checked;
            this.dcon.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.dcon.Location = new System.Drawing.Point(12, 28);
            this.dcon.Name = "dcon";
            this.dcon.Size = new System.Drawing.Size(88, 28);
            this.dcon.TabIndex = 7;
            this.dcon.Text = "DCON";
            // 
            // cboComport
            // 
            this.cboComport.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.cboComport.Location = new System.Drawing.Point(22, 19);
            this.cboComport.Name = "cboComport";
            this.cboComport.Size = new System.Drawing.Size(200, 26);
            this.cboComport.TabIndex = 107;
            this.cboComport.SelectedIndexChanged += new System.EventHandler(this.cboComport_SelectedIndexChanged);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnCancel);
            this.panel1.Controls.Add(this.ckLoadIOConfig);
            this.panel1.Controls.Add(this.cboComport);
            this.panel1.Controls.Add(this.btnOK);
            this.panel1.Controls.Add(this.tabOption);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.txtStart);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.lbStart);
            this.panel1.Controls.Add(this.txtEnd);
            this.panel1.Controls.Add(this.ckRUAddrMode);
            this.panel1.Controls.Add(this.txtTimeout);
            this.panel1.Controls.Add(this.lbEnd);
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(492, 334);
            // 
            // ckLoadIOConfig
            // 
            this.ckLoadIOConfig.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.ckLoadIOConfig.Location = new System.Drawing.Point(22, 238);
            this.ckLoadIOConfig.Name = "ckLoadIOConfig";
            this.ckLoadIOConfig.Size = new System.Drawing.Size(275, 23);
            this.ckLoadIOConfig.TabIndex = 112;
            this.ckLoadIOConfig.Text = "Search And Get I/O Configurations\r\n";
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.btnOK.Location = new System.Drawing.Point(22, 280);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(200, 33);
            this.btnOK.TabIndex = 99;
            this.btnOK.Text = "Start Search";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // tabOption
            // 
            this.tabOption.Controls.Add(this.tbBaud);
            this.tabOption.Controls.Add(this.tbProtocol);
            this.tabOption.Controls.Add(this.tbChecksum);
            this.tabOption.Controls.Add(this.tbParity);
            this.tabOption.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.tabOption.Location = new System.Drawing.Point(18, 61);
            this.tabOption.Name = "tabOption";
            this.tabOption.SelectedIndex = 0;
            this.tabOption.Size = new System.Drawing.Size(429, 142);
            this.tabOption.TabIndex = 97;
            // 
            // lbEnd
            // 
            this.lbEnd.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.lbEnd.Location = new System.Drawing.Point(342, 25);
            this.lbEnd.Name = "lbEnd";
            this.lbEnd.Size = new System.Drawing.Size(47, 21);
            this.lbEnd.Text = "End ";
            // 
            // frmComportOption
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(503, 367);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmComportOption";
            this.Text = "COM Port Option";
            this.Load += new System.EventHandler(this.ComportOption_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmComportOption_Closing);
            this.tbParity.ResumeLayout(false);
            this.tbChecksum.ResumeLayout(false);
            this.tbBaud.ResumeLayout(false);
            this.tbProtocol.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.tabOption.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
		#endregion




	}
}
