/*
 * Compares the modules listed in a search project file with what answers on the COM ports now, and
 * shows the result as a port tree beside two lists. The form's Load starts a one-shot timer, and
 * its first tick calls LoadSearchMap. LoadSearchMap reads the lines after "[END]" and turns each
 * one into an IO object. It opens the object's port when the port changes, queries the module's
 * name, records a match or an error code, and hands the object to ShowSearchIO to add a tree node.
 * ShowSearchIO and treeV_AfterSelect both call UpdateSummarize, which fills rhFile with the saved
 * version and descriptions and rhIO with the live ones, marking differences with ">> ". The fields
 * currentPort and rootNode are shared by these methods and hold the port and the tree root being
 * worked on.
 */
using System;
using System.Windows.Forms;

using System.Drawing;
using System.IO;
using LANNOTRA;
using System.Collections.Generic;



namespace DCON_Utility
{
	/// <summary>
	/// Summary description for frmCmpSearchMap.
	/// </summary>

    public partial class frmCmpSearchMap : Form
    {
		/// <summary>
		/// Root node of the COM port being filled. AddCOMNode sets it to each new port node, and
		/// ShowSearchIO points it at the node matching the module's port before adding children.
		/// </summary>
		private System.Windows.Forms.TreeNode rootNode = new System.Windows.Forms.TreeNode();	
		/// <summary>
		/// Static, so each new form replaces the value seen by every instance. LoadSearchMap
		/// compares it with an empty string and stops unless it is empty.
		/// </summary>
		private static string password = string.Empty;

		/// <summary>
		/// Counts timer ticks; with a 1000 ms interval the first tick already reaches the threshold
		/// in timer1_Tick.
		/// </summary>
		int ticks = 0;
		/// <summary>
		/// Set by ShowSearchIO to the number of the last backplane port it displays.
		/// </summary>
		short backplanePort = 0;

		/// <summary>
		/// Holds the caption pairs recorded by GetUIText and read back by LoadUIText.
		/// UpdateSummarize's parameter has the same name and hides this field inside that method.
		/// </summary>
		LANNOTRA.CIO gIO;
		/// <summary>
		/// Port being loaded by LoadSearchMap, and later the port of the node picked in
		/// treeV_AfterSelect. ShowSearchIO reads its backplaneCom flag to choose the node text
		/// format.
		/// </summary>
		LANNOTRA.ClientPort currentPort;
		/// <summary>
		/// Last port chosen in treeV_AfterSelect; it is updated whenever a selection resolves to a
		/// different port object.
		/// </summary>
		LANNOTRA.ClientPort previousPort;

        /// <summary>
        /// Project file path. An empty path leaves the timer off, so nothing is loaded.
        /// </summary>
        private string mapFile = string.Empty;

		/// <summary>
		/// GetUIText must follow InitializeComponent because it walks Controls. LoadUIText must
		/// follow GetUIText so the captions are recorded before they are replaced.
		/// </summary>
		public frmCmpSearchMap(string file,string pwd)
		{
			gIO = new LANNOTRA.CIO();
			mapFile = file;
			password = pwd;

			InitializeComponent();

			GetUIText();
			this.LoadUIText();

		}

		private void frmCmpSearchMap_Load(object sender, System.EventArgs e)
		{
			// Clears the designer's starting value of 50.
			pBar.Value = 0;
			if (mapFile != string.Empty)
			{
				// Putting the load off until the first tick of a 1000 ms timer lets the form
				// appear before the slow, port-opening load starts.
				this.timer1.Interval = 1000;
				this.timer1.Enabled = true;
			}
		}

		#region loadCompareFile
		/// <summary>
		/// Reads one module's saved commands and descriptions from "config\&lt;name&gt;.dat" and
		/// "config\&lt;name&gt;.cfg" beside the project file. &lt;name&gt; is the project file name
		/// up to its first dot: "\a\b\proj.map" reads "\a\b\config\proj.dat" and
		/// "\a\b\config\proj.cfg". Only lines after the header line equal to sectionHeader and before
		/// "END" are taken, and lines naming any of the five listed commands are left out. Returns
		/// the lines kept from both files, .dat lines first. The same data also goes into io's temp
		/// lists, which are appended to and never cleared here.
		/// </summary>
		public List<string> LoadSearchConfig(ref LANNOTRA.CIO io, string file)
		{
			string line = string.Empty;
			// Both files are scanned for a line exactly equal to this bracketed text from
			// Utility.ToIOCommStr for the module.
			string sectionHeader = "[" + Utility.ToIOCommStr(io) + "]";
			List<string> savedCmdList = new List<string>();

			//set offline IO config from configure INI file
			string[] nArray = file.Split('\\', '/');
			// Splitting on both slash kinds accepts either separator. The last element is the file
			// name, and the rest rebuild the folder with backslashes.
			string modFile = nArray[nArray.Length - 1];

			//modFile folder+\config\+modFile.dat

			//get the file directory 
			string configPath = string.Empty;
			// start becomes 1 once the header line is read. That check sits after the processing
			// step, so the header line itself is never kept.
			int start = 0;
			if (nArray.Length > 0)
			{
				// For "C:/a/proj.map" this yields "C:\a\" and then "C:\a\config\". A bare name
				// with no folder leaves only "config\", which is relative to the current
				// directory.
				for (int i = 0; i < (nArray.Length - 1); i++)
				{
					configPath = configPath + nArray[i] + "\\";
				}
			}
			configPath = configPath + "config\\";

			//Load IO Configures
			nArray = modFile.Split('.');
			// nArray now holds the name's dot parts, so "proj.v2.map" uses "proj". The same
			// nArray[0] is reused for the .cfg path below.
			file = configPath + nArray[0] + ".dat";
            // The .dat file is read in the system's default ANSI code page and the .cfg file below
            // as UTF-8. StreamReader throws if either file is missing.
            StreamReader sReader = new StreamReader(file,System.Text.Encoding.Default);
			// Empty lines inside the section are skipped, and "END" stops this file's scan even
			// when more lines follow.
			while (sReader.EndOfStream == false)
			{
				line = sReader.ReadLine();
				if (start == 1)
				{
					if (line != string.Empty)
					{
						if (line == "END")
						{
							break;
						}
						else if (line.IndexOf("SET_DO_SAFE_VALUE") >= 0 | line.IndexOf("SET_DO_POWER_ON_VALUE") >= 0 | line.IndexOf("CLEAR_WDT_FLAG") >= 0 | line.IndexOf("SET_AO_SAFE") >= 0 | line.IndexOf("SET_AO_POWER") >= 0)
						{
							//do nothing
						}
						else
						{
							// Excluded commands are found by IndexOf anywhere in the line, so any
							// line containing one of those words is dropped. A kept line is split
							// on '=' into a title, a command and an optional third part.
							savedCmdList.Add(line);
							// "A = B = C" gives the title "A", the command "B" and the third part
							// "C". "A = B" adds no third part, so tempRecList can hold fewer items
							// than tempTitleList.
							string[] cmdAry = line.Split('=');
							// Split always returns at least one element, so every kept line adds a
							// title.
							if(cmdAry.Length > 0)
							{
								io.tempTitleList.Add(cmdAry[0].Trim());
							}
							if(cmdAry.Length > 1)
							{
								io.tempCmdList.Add(cmdAry[1].Trim());
							}
							if(cmdAry.Length == 3)
							{
								io.tempRecList.Add(cmdAry[2].Trim());
							}
						}
					}
				}

				//beginning 
				if (line == sectionHeader)
				{
					start = 1;
				}
			}
			sReader.Close();

			// Reset so the .cfg scan again waits for its own header line.
			start = 0;

			//Load IO Descriptions
			file = configPath + nArray[0] + ".cfg";
			sReader = new StreamReader(file,System.Text.Encoding.UTF8);
			while (sReader.EndOfStream == false)
			{
				line = sReader.ReadLine();
				if (start == 1)
				{
					if (line != string.Empty)
					{
						if (line == "END")
                        {
							break;
						}
						else if (line.IndexOf("SET_DO_SAFE_VALUE") >= 0 | line.IndexOf("SET_DO_POWER_ON_VALUE") >= 0 | line.IndexOf("CLEAR_WDT_FLAG") >= 0 | line.IndexOf("SET_AO_SAFE") >= 0 | line.IndexOf("SET_AO_POWER") >= 0)
						{
							//do nothing
						}
						else
						{
							// The whole line goes into the returned list before its description is
							// taken.
							savedCmdList.Add(line);
							int idx = 0;
							// Only the first '=' counts: "A = x=y" stores the description "x=y". A
							// line starting with '=' gives idx 0 and adds nothing to tempDescList.
							idx = line.IndexOf("=");
							if (idx > 0)
							{
                                string[] arr = line.Split('=');
                                if(arr.Length >= 2)
                                {
                                    io.tempDescList.Add(line.Substring(idx + 1).Trim());
                                }
                                else
                                {
                                    Console.WriteLine("");
                                }
							}
						}
					}
				}
				//beginning 
				if (line == sectionHeader)
					start = 1;
			}
			sReader.Close();
			// The caller only tests Count; the parsed data travels back through io's temp lists.
			return savedCmdList;
		}

		/// <summary>
		/// Reads the project map, checks each listed module against the live ports and fills the
		/// tree. It runs on the UI thread and calls Application.DoEvents once per line, so the form
		/// repaints during slow port queries.
		/// </summary>
		private void LoadSearchMap(string file)
		{
			this.Text = "Load Search Project file = " + file;

			ushort c = 0;
			short prePort = -1;
			short usePort = -1;
			int ii = 0;

			pBar.Value = 0;
			string strLine = string.Empty;
			//load whole data map.mp into modAry Array
			ClientPool.clientList.Clear();
			StreamReader sReader = new StreamReader(file, System.Text.Encoding.Default);
			//get total lines
			int total = 0;
			List<string> modAry = new List<string>();
			bool startflag = false;
			string modStr1 = string.Empty;
			// Only lines after the "[END]" marker are kept. The marker itself is not, because the
			// flag is set after the check. total counts kept lines longer than ten characters and
			// becomes the progress maximum.
			while (sReader.EndOfStream == false)
			{
				modStr1 = sReader.ReadLine();
				if (startflag)
				{
					modAry.Add(modStr1);
					if (modStr1.Length > 10)
					{
						total++;
					}
				}
				if (modStr1 == "[END]")
				{
					startflag = true;
				}
			}
			pBar.Maximum = total ;
			sReader.Close();

			string pwdStr = string.Empty;

			// The comparison is against an empty string, so loading continues only when the
			// password given to the constructor is empty. Otherwise a message is shown and the
			// tree stays empty.
			if (pwdStr != password)
			{
				System.Windows.Forms.MessageBox.Show("Wrong Password");
				return;
			}
			LANNOTRA.CIO tmpIO = new LANNOTRA.CIO();
			// Starting at 1 skips the first kept line after "[END]".
			for (ii = 1; ii < modAry.Count; ii++)
			{
				strLine = modAry[ii];

				// ii counts every kept line while Maximum counts only those over ten characters,
				// so Math.Min keeps Value in range. With 12 kept lines of which 10 are long, ii
				// reaches 11 and is shown as 10.
				pBar.Value = Math.Min(ii, pBar.Maximum);
				Application.DoEvents();

				// c is only ever assigned 0 in this method, so this test passes for every line.
				if (c == 0)
				{
					if (strLine.IndexOf(";") >= 0)
					{
						string[] strArray = strLine.Split(new Char[] { ';' });

						// A module line needs at least six ';'-separated fields; shorter lines are
						// skipped and get no node.
						if (strArray.Length > 5)
						{

							this.statusBar.Text = strLine;
							tmpIO = Utility.convertIOFromSearchInfo(strLine);
                            // Firmware starts as the saved value. UpdateSummarize marks the
                            // version line with ">> " only when Firmware and configFirmware
                            // differ.
                            tmpIO.module.Firmware = tmpIO.module.configFirmware;

                            // IDs starting with 80, 90, 81 or 91 skip the saved .dat/.cfg load.
                            // Substring(0, 2) needs an ID of at least two characters or it throws.
                            if(tmpIO.module.ID.Substring(0,2) != "80" 
                            && tmpIO.module.ID.Substring(0, 2) != "90"
                            && tmpIO.module.ID.Substring(0, 2) != "81"
                            && tmpIO.module.ID.Substring(0, 2) != "91")
                            {
                                List<string> savedCmdList = LoadSearchConfig(ref tmpIO, file);
                                // The module INI load and the protocol check run only when the
                                // config section held at least one kept line.
                                if (savedCmdList.Count > 0)
                                {
                                    //Convert this string to IO's command array
                                    Document.LoadModuleINI(tmpIO.module.Aliases, ref tmpIO);
                                    tmpIO.CheckProtocolSupport(ref tmpIO, Utility.Debug);
                                }
                            }

							// Every parsed module starts offline with no error code; the checks
							// below may change both.
							tmpIO.loadCheckErrorCode = 0;
                            tmpIO.operateMode = (int)FunctionMode.Setting;
							tmpIO.isOffline = true;
							usePort = tmpIO.usePort; 


							// A port is resolved only when usePort differs from the previous
							// module line's port, so modules of one port are grouped only while
							// they are consecutive. The starting prePort of -1 makes the first
							// line always resolve.
							if (tmpIO.usePort != prePort)
							{
								// Lookup order: an existing pool entry first, then a port reported
								// by IOAPI.GetPacCOM, and otherwise a new entry marked NOTEXIST
								// that is never opened.
								currentPort = ClientPool.GetClientPort(usePort);
								if (currentPort != null)
								{
									currentPort.existState = (int)ComPortExistance.EXIST;
								}
								else if (IOAPI.GetPacCOM(usePort) != null)
								{
									currentPort = new ClientPort(tmpIO.usePort);
									ClientPool.AddClientPortToPool(currentPort);

									currentPort.existState = (int)ComPortExistance.EXIST;
								}
								else
								{
									currentPort = new ClientPort(tmpIO.usePort);
									ClientPool.AddClientPortToPool(currentPort);
									currentPort.existState = (int)ComPortExistance.NOTEXIST;
								}
								// The port's searched list is emptied before this run adds modules
								// to it.
								currentPort.searchIOList.Clear();

								if (currentPort.existState == (int)ComPortExistance.NOTEXIST)
								{
									//nothing to do
								}
								else
								{
									// A port that fails to open is marked OPENERROR and closed;
									// modules on it later get NOT_OPEN.
									bool openedPort = currentPort.Open();
									if (openedPort == false)
									{
											currentPort.existState = (int)ComPortExistance.OPENERROR;
											currentPort.Close();
									}
									else
									{
										currentPort.existState = (int)ComPortExistance.EXIST;
									}
								}
								prePort = tmpIO.usePort;


								// AddCOMNode adds a root only when none exists for this port
								// number, and in that case it sets rootNode to the new node.
								this.AddCOMNode(currentPort);
								EventCenter.OnAddCOMNode((int)tmpIO.usePort);
							}
							// Only an open port is queried. Other ports fall to the else branch,
							// which records why the module could not be checked.
							if (currentPort.existState == (int)ComPortExistance.EXIST)
							{
								short result = -1;
								string climModel = string.Empty;
								string modNo = string.Empty;

								// Sub-COM modules are taken as found under their own ID, so they
								// are never reported as mismatched or missing.
								if (tmpIO.module.subCOMFlag)
								{
									result = 0;
									modNo = tmpIO.module.ID;
								}
								else
								{
									tmpIO.useTimeout = 1000;
									// A fresh CIO carries the query settings, so the backplane
									// defaults below do not change tmpIO's own settings.
									LANNOTRA.CIO tmpIO2 = new LANNOTRA.CIO();

                                    // For IDs starting with 80, 90, 81 or 91, the port, protocol,
                                    // timeout, baud rate and checksum stay at the fresh CIO's
                                    // values.
                                    if (tmpIO.module.ID.Substring(0, 2) != "80"
                                    && tmpIO.module.ID.Substring(0, 2) != "90"
                                    && tmpIO.module.ID.Substring(0, 2) != "81"
                                    && tmpIO.module.ID.Substring(0, 2) != "91")
                                    {
                                        tmpIO2.usePort = tmpIO.usePort;
                                        tmpIO2.useProtocol = tmpIO.useProtocol;
                                        tmpIO2.useTimeout = tmpIO.useTimeout;
                                        tmpIO2.useBaudrate = tmpIO.useBaudrate;
                                        tmpIO2.useChecksum = tmpIO.useChecksum;
                                    }

									// On a backplane port the slot number is first mapped by
									// Platform.ChangeToSlot. A non-empty model name means a slot
									// module, which is taken as found without any query.
									if (currentPort.backplaneCom)
									{
										tmpIO2.netAddress = tmpIO.netAddress;
										tmpIO2.slotLocate = tmpIO.slotLocate;
                                        climModel = Platform.ChangeToSlot((byte)tmpIO.slotLocate);
                                        
										if (climModel != string.Empty)
										{
											//found in slot module

											tmpIO2.module.ID = climModel;
                                            tmpIO2.module.Firmware = "0";
                                            tmpIO2.module.moduleType = (int)ModuleType.REMOTE_PACKAGE;
                                            tmpIO2.netAddress = -1;
											result = 0;
                                            modNo = climModel;
                                        }
										else
										{
											//found in ss module
											tmpIO2.netAddress = 0;
											// Otherwise the module is queried at address 0 with
											// fixed framing, whatever the saved line says: no
											// parity, 8 data bits, 1 stop bit and baud code 10.
											tmpIO2.useParity = 0;
											tmpIO2.useDataBit = 8;
											tmpIO2.useStopBit = 1;
											tmpIO2.useBaudrate = 10;
											tmpIO2.module.moduleType = -1;
											result = Protocol.GetModuleName(tmpIO2, ref modNo);
										}

									}
									else
									{
										// Ordinary ports are queried with the saved address and
										// framing.
										tmpIO2.netAddress = tmpIO.netAddress;
										tmpIO2.useParity = tmpIO.useParity;
										tmpIO2.useDataBit = tmpIO.useDataBit;
										tmpIO2.useStopBit = tmpIO.useStopBit;

										result = Protocol.GetModuleName(tmpIO2, ref modNo);

									}
								}
								// A result of 0 means a name came back. A name that differs from
								// the saved ID gives NOT_MATCH, and the name found is kept in
								// errID for the node text.
								if (result == 0)
								{
									if (modNo != tmpIO.module.ID)
									{
										tmpIO.module.Firmware = tmpIO.module.configFirmware;
										tmpIO.module.errID = modNo;
										tmpIO.loadCheckErrorCode = (int)LOAD_MODULE_ERROR.NOT_MATCH;

										currentPort.AddIOToSearchPort(tmpIO);
									}
									else
									{
                                        // Match: the module is online, which makes UpdateSummarize
                                        // fill rhIO as well.
                                        tmpIO.isOffline = false;

										if (!tmpIO.module.subCOMFlag)
										{
											if (tmpIO.module.moduleType == (int)ModuleType.REMOTE_PACKAGE)
											{
												c = 0;
											}
										}
										else
										{
											c = 0;
										}
									
										// c is still 0 here, so hVersion is always set to 0.
										tmpIO.module.hVersion = c;

										tmpIO.loadCheckErrorCode = 0;
										tmpIO.isOffline = false;
										currentPort.AddIOToSearchPort(tmpIO);
									}
								}
								else
								{
									// Set which indicate the module is offline
									tmpIO.module.Firmware = tmpIO.module.configFirmware;
									// Any non-zero result means nothing answered at this address:
									// NOT_FOUND.
									tmpIO.loadCheckErrorCode = (int)LOAD_MODULE_ERROR.NOT_FOUND;
									currentPort.AddIOToSearchPort(tmpIO);
								}
							}
							else
							{
								// Set which indicate the module is offline
								tmpIO.module.Firmware = tmpIO.module.configFirmware;
								// NOTEXIST gives NOT_EXIST_COM; the other state reaching here,
								// OPENERROR, gives NOT_OPEN.
								if (currentPort.existState == (int)ComPortExistance.NOTEXIST)
									tmpIO.loadCheckErrorCode = (int)LOAD_MODULE_ERROR.NOT_EXIST_COM;
								else
									tmpIO.loadCheckErrorCode = (int)LOAD_MODULE_ERROR.NOT_OPEN;
								currentPort.AddIOToSearchPort(tmpIO);
							}
							// Every parsed line reaches ShowSearchIO once, after its port node
							// exists.
							ShowSearchIO(tmpIO, 1);
						}
					}
				}
			}
		}

		/// <summary>
		/// Show Searched IO data
		/// </summary>
		/// <param name="searchedIO">Current found IO</param>
		/// <param name="mode">0:normal;1:hight light</param>
		private void ShowSearchIO(LANNOTRA.CIO searchedIO, int mode)
		{
			string[] nArray;
			// Root texts start with "COM<n>", so Substring(3) on the part before the first ':'
			// gives the port number: "COM4:Not exist" gives 4. If no root matches, rootNode keeps
			// its last value.
			foreach (System.Windows.Forms.TreeNode rt in treeV.Nodes)
			{
				string str = rt.Text;
				nArray = str.Split(new Char[] {':'});
				if (System.Convert.ToInt16(nArray[0].Substring(3)) == searchedIO.usePort)
				{
					rootNode = rt;
					break;
				}
			}
			// The side lists are refreshed for every module shown, so after a load they show the
			// last module.
			UpdateSummarize(searchedIO);
			System.Windows.Forms.TreeNode mdNode = new System.Windows.Forms.TreeNode("");

			string modInfo = string.Empty;
			// The fields after the alias, separated by ':', are read back by treeV_AfterSelect in
			// this order: address or "S" plus slot, baud code, checksum, parity text and protocol.
			if (currentPort.backplaneCom)
			{
				backplanePort = currentPort.portNum;
				// A remote package in a slot gets slot 3 written as ":S3:-:-:-:API". The "-" in
				// the third field tells treeV_AfterSelect to skip the settings.
				if (searchedIO.module.moduleType == (int)ModuleType.REMOTE_PACKAGE)
				{
					//is backplane module
					modInfo = string.Format(":S{0:X1}:{1}:{2}:{3}:{4}", searchedIO.slotLocate, "-", "-", "-", "API");
				}
				else
				{
					// Other slot modules: slot 3, baud code 10, checksum 0 and protocol 0 give
					// ":S3:A:0:<parity>:0", with the baud code written in hex.
					modInfo = string.Format(":S{0:X1}:{1:X1}:{2}:{3}:{4}", searchedIO.slotLocate, searchedIO.useBaudrate, searchedIO.useChecksum, Var.parityFormatStr[searchedIO.parityIndex], searchedIO.useProtocol);
				}
			}
			else if (searchedIO.module.subCOMFlag)
			{
				modInfo = searchedIO.module.Aliases + ":RS-232";
			}
			else
			{
				// Ordinary modules: address 1 and baud code 6 give
				// ":01:6:<checksum>:<parity>:<protocol>", with the address as two hex digits.
				modInfo = string.Format(":{0:X2}:{1:X1}:{2}:{3}:{4}", searchedIO.netAddress, searchedIO.useBaudrate, searchedIO.useChecksum, Var.parityFormatStr[searchedIO.parityIndex], searchedIO.useProtocol);
			}
			if (searchedIO.module.ru87K || searchedIO.module.remote8K)
			{
				// Because && binds tighter than ||, this test passes for ru87K, or for remote8K
				// with a type other than REMOTE and REMOTE_PAC.
				if (searchedIO.module.ru87K || searchedIO.module.remote8K && searchedIO.module.moduleType != (int)ModuleType.REMOTE && searchedIO.module.moduleType != (int)ModuleType.REMOTE_PAC)
				{
					// These remote modules go under the last child of the port node, so that
					// parent must already exist. With no children, Nodes[i - 1] throws.
					int i = rootNode.Nodes.Count;
					System.Windows.Forms.TreeNode rootNode2 = new System.Windows.Forms.TreeNode( );
                    int errorCode = searchedIO.loadCheckErrorCode;

                    // An error code outside the listed cases leaves the node text empty.
                    switch (errorCode)
					{
						case 0:
							rootNode2.Text = " -" + searchedIO.module.Aliases + modInfo + ":" + Var.msg_loadError0;
							break;
						case (int)LOAD_MODULE_ERROR.NOT_EXIST:
							rootNode2.Text = " -" + searchedIO.module.Aliases + modInfo + ":" + Var.msg_loadError1;
							break;
						case (int)LOAD_MODULE_ERROR.NOT_FOUND:
							rootNode2.Text = " -" + searchedIO.module.Aliases + modInfo + ":" + Var.msg_loadError2;
							break;
						case (int)LOAD_MODULE_ERROR.NOT_MATCH:
							rootNode2.Text = " -" + searchedIO.module.Aliases + modInfo + ":[" + searchedIO.module.errID + "]" + Var.msg_loadError3;
							break;
						case (int)LOAD_MODULE_ERROR.NOT_OPEN:
							rootNode2.Text = " -" + searchedIO.module.Aliases + modInfo + ":Port " + searchedIO.usePort.ToString() + " " + Var.msg_loadError4;
							break;
						case (int)LOAD_MODULE_ERROR.NOT_EXIST_COM:
							rootNode2.Text = " -" + searchedIO.module.Aliases + modInfo + ":Port " + searchedIO.usePort.ToString() + " " + Var.msg_loadError5;
							break;
					}
					rootNode.Nodes[i - 1].Nodes.Add(rootNode2);

				}
				else
				{
					// Remote8K modules of type REMOTE or REMOTE_PAC become an "(87K)" parent
					// directly under the port. treeV_AfterSelect reaches the port of their
					// children through this node's parent.
					mdNode.Text = " -" + searchedIO.module.Aliases + "(87K)";
					rootNode.Nodes.Add(mdNode);
				}
			}
			else if (searchedIO.module.subCOMFlag)
			{
				// RS-232 sub-COM modules show only "<alias>:RS-232", which treeV_AfterSelect
				// ignores.
				mdNode.Text = modInfo;
				rootNode.Nodes.Add(mdNode);
			}
			else
			{             
				// Node text is " -<alias><fields>:<message>". NOT_MATCH adds errID in brackets,
				// and NOT_OPEN and NOT_EXIST_COM add the port number.
				int errorCode = searchedIO.loadCheckErrorCode;
				switch (errorCode)
				{
					case 0:
						mdNode.Text = " -" + searchedIO.module.Aliases + modInfo + ":" + Var.msg_loadError0;
						break;
					case (int)LOAD_MODULE_ERROR.NOT_EXIST:
						mdNode.Text = " -" + searchedIO.module.Aliases + modInfo + ":" + Var.msg_loadError1;
						break;
					case (int)LOAD_MODULE_ERROR.NOT_FOUND:
						mdNode.Text = " -" + searchedIO.module.Aliases + modInfo + ":" + Var.msg_loadError2;
						break;
					case (int)LOAD_MODULE_ERROR.NOT_MATCH:
						mdNode.Text = " -" + searchedIO.module.Aliases + modInfo + ":[" + searchedIO.module.errID + "]" + Var.msg_loadError3;
						break;
					case (int)LOAD_MODULE_ERROR.NOT_OPEN:
						mdNode.Text = " -" + searchedIO.module.Aliases + modInfo + ":Port " + searchedIO.usePort.ToString() + " " + Var.msg_loadError4;
						break;
					case (int)LOAD_MODULE_ERROR.NOT_EXIST_COM:
						mdNode.Text = " -" + searchedIO.module.Aliases + modInfo + ":Port " + searchedIO.usePort.ToString() + " " + Var.msg_loadError5;
						break;
				}
				rootNode.Nodes.Add(mdNode);
			}
			treeV.ExpandAll();

		}

		/// <summary>
		/// Adds a root node for a port unless a root with the same number exists. The port's state
		/// picks the suffix, and the "COM&lt;n&gt;" prefix is what the other tree methods parse.
		/// </summary>
		private void AddCOMNode(LANNOTRA.ClientPort addedClient)
		{
			bool isFound = false;
			foreach (System.Windows.Forms.TreeNode rt in treeV.Nodes)
			{
				string str = rt.Text;
				string[] nArray = str.Split(new Char[] {':'});
				// Every root is built below with the "COM" prefix, so Substring(3) gives its
				// number.
				if (System.Convert.ToInt16(nArray[0].Substring(3)) == addedClient.portNum)
				{
					isFound = true;
					break;
	
				}
			}

				
			if (isFound == false)
			{
				rootNode = new System.Windows.Forms.TreeNode();
				if(addedClient.backplaneCom == true)
				{
					// A backplane port that is not EXIST always shows ":Open Failed", including
					// one that is NOTEXIST.
					if(addedClient.existState == (int)ComPortExistance.EXIST)
                        rootNode.Text = "COM" +	addedClient.portNum.ToString() + ":Backplane" ;
					else
                        rootNode.Text = "COM" +	addedClient.portNum.ToString() + ":Backplane" + ":Open Failed";
				}
				else
				{
					if (addedClient.existState == (int)ComPortExistance.NOTEXIST)
						rootNode.Text = "COM" + addedClient.portNum.ToString() + ":Not exist";
					else if (addedClient.existState == (int)ComPortExistance.OPENERROR)
						rootNode.Text = "COM" + addedClient.portNum.ToString() + ":Open Failed";
					else
                        rootNode.Text = "COM" + addedClient.portNum.ToString();
				}
				treeV.Nodes.Add(rootNode);
			}

		}

		/// <summary>
		/// Returns the first root whose text contains "COM" followed by the number, or null when
		/// none does.
		/// </summary>
		private System.Windows.Forms.TreeNode GetCOMNode(short port)
		{
            foreach (System.Windows.Forms.TreeNode rt in treeV.Nodes)
			{
                if ((rt.Text).IndexOf("COM" + port.ToString())>=0)
                {
                    return rt;
                }
			}
			return null;
		}


		/// <summary>
		/// Clears the children of a root whose text is exactly "COM&lt;n&gt;:*" for currentPort's
		/// number and leaves other roots alone.
		/// </summary>
		private void ResetSearchNode()
		{
            string[] strArray;
            foreach (System.Windows.Forms.TreeNode rt in treeV.Nodes)
			{
				string str = rt.Text;
				strArray = str.Split(new Char[] {':'});
				// The length and "*" tests come first, so the number is parsed only for roots of
				// that form.
				if (strArray.Length == 2 && strArray[1] == "*" && System.Convert.ToInt16(strArray[0].Substring(3)) == currentPort.portNum)
				{
					rt.Nodes.Clear();
				}
			}
		}

		/// <summary>
		/// Maps the picked node back to its port and module, then shows that module's lists.
		/// </summary>
		private void treeV_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			string modText = e.Node.Text.Trim();
			string idStr = string.Empty;
            string[] arr1 = modText.Split(new Char[] { ':' });
            // idStr is the text before the first ':', for example "COM4" for a root or "-<alias>"
            // for a module node after Trim.
            idStr = arr1[0];

            // RS-232 nodes and texts holding "-COM" are not handled.
            if (modText.IndexOf("-COM") >= 0 || modText.IndexOf("RS-232") >= 0)
				return;

			//Get select node's String
			if (idStr.IndexOf("COM") >= 0)
			{
                string[] strArray;
				string str = e.Node.Text;
				strArray = str.Split(new Char[] {':'});
				// Root node: the number after "COM" selects the pool entry, which becomes
				// currentPort.
				short port = System.Convert.ToInt16(strArray[0].Substring(3));
				if (strArray[0].IndexOf("COM") >= 0)
				{
					currentPort = ClientPool.GetClientPort(port);
					if (previousPort != currentPort)
					{
						previousPort = currentPort;
					}
				}
			}
			else
			{
				string tmpStr = string.Empty;
				// Module nodes start with "-" after trimming. A child of an "(87K)" node has no
				// COM in its parent's text, so the port is read from the grandparent.
				if (idStr.Substring(0,1) == "-")
				{
					if (e.Node.Parent.Text.IndexOf("COM") < 0)
					{
						tmpStr = e.Node.Parent.Parent.Text;
					}
					else
					{
						tmpStr = e.Node.Parent.Text;
					}
                }
                string[] strArray;

				strArray = tmpStr.Split(new Char[] {':'});
				// This parse needs tmpStr to hold a "COM<n>" text, which the branch above supplies
				// for nodes starting with "-".
				short tmpPort = System.Convert.ToInt16(strArray[0].Substring(3));

				if (strArray[0].IndexOf("COM") >= 0)
				{
					currentPort = ClientPool.GetClientPort(tmpPort);
					if (previousPort != currentPort)
					{
						previousPort = currentPort;
					}
				}
				string[] strArray1;
				string moduleID = "";

				strArray1 = modText.Split(new Char[] {':'});
				// "(87K)" nodes of remote modules carry no settings fields to parse.
				if (strArray1.Length < 6)
					return;
				// The leading "-" is removed, so moduleID is the alias as written in the node.
				moduleID = strArray1[0];
				if (moduleID.Substring(0,1) == "-")
				{
					moduleID = moduleID.Substring(1);
				}
				//Search Moudle from our database by MID no.
				LANNOTRA.CIO tmpIO = new LANNOTRA.CIO();
				tmpIO.module.ID = moduleID;
				tmpIO.useInterface = 0;

				// An "S" in the second field marks a slot node: "S3" gives slot 3, parsed as hex.
				if (strArray1[1].IndexOf("S") >= 0)
				{
					//backplane module
					tmpIO.slotLocate = System.Convert.ToInt16(strArray1[1].Substring(1),16);
					// A "-" third field is the remote-package form written by ShowSearchIO, so no
					// baud rate or framing is parsed.
					if (strArray1[2] == "-")
					{
						tmpIO.module.moduleType = (int)ModuleType.REMOTE_PACKAGE;
						tmpIO.netAddress = -1;
					}
					else
					{
						tmpIO.module.remote8K = false;
						tmpIO.module.ru87K = false;

						tmpIO.module.moduleType = -1;
						tmpIO.netAddress = 0;
						// The baud code is hex and the checksum decimal, matching how ShowSearchIO
						// wrote them; "A" gives 10.
						tmpIO.useBaudrate = System.Convert.ToInt16(strArray1[2],16);
						tmpIO.useChecksum = System.Convert.ToInt16(strArray1[3]);
						// Parity text to framing: N81 is parity 0, 8 data bits, 1 stop bit; N82 is
						// the same with 2 stop bits; E81 is parity 2; O81 is parity 1. Any other
						// text leaves the framing unset.
						switch (strArray1[4])
						{
							case "N81":
								tmpIO.useParity = 0;
								tmpIO.useDataBit = 8;
								tmpIO.useStopBit = 1;
								break;
							case "N82":
								tmpIO.useParity = 0;
								tmpIO.useDataBit = 8;
								tmpIO.useStopBit = 2;
								break;
							case "E81":
								tmpIO.useParity = 2;
								tmpIO.useDataBit = 8;
								tmpIO.useStopBit = 1;
								break;
							case "O81":
								tmpIO.useParity = 1;
								tmpIO.useDataBit = 8;
								tmpIO.useStopBit = 1;
								break;
						}
						tmpIO.useProtocol = System.Convert.ToInt16(strArray1[5]);

					}
				}
				else
				{
					tmpIO.module.moduleType = -1;
					// The address is two hex digits: "1F" gives 31.
					tmpIO.netAddress = System.Convert.ToInt16(strArray1[1],16);
					tmpIO.useBaudrate = System.Convert.ToInt16(strArray1[2],16);
					tmpIO.useChecksum = System.Convert.ToInt16(strArray1[3]);
					switch (strArray1[4])
					{
						case "N81":
							tmpIO.useParity = 0;
							tmpIO.useDataBit = 8;
							tmpIO.useStopBit = 1;
							break;
						case "N82":
							tmpIO.useParity = 0;
							tmpIO.useDataBit = 8;
							tmpIO.useStopBit = 2;
							break;
						case "E81":
							tmpIO.useParity = 2;
							tmpIO.useDataBit = 8;
							tmpIO.useStopBit = 1;
							break;
						case "O81":
							tmpIO.useParity = 1;
							tmpIO.useDataBit = 8;
							tmpIO.useStopBit = 1;
							break;
					}
					tmpIO.useProtocol = System.Convert.ToInt16(strArray1[5]);
				}

				// The module is looked up in the module INI data by alias. Only a found,
				// non-package module with an ID goes on to the port's searched list.
				bool isFound = LANNOTRA.Document.LoadModuleINI(moduleID, ref tmpIO);
				if (isFound == true)
				{
					if (tmpIO.module.moduleType != (int)ModuleType.REMOTE_PACKAGE)
					{
						if (tmpIO.module.ID != string.Empty)
						{
							int docIndex = e.Node.Index;
							// e.Node.Index is only range-checked against the port's list. The
							// stored module is fetched by findSearchedIO from the settings in
							// tmpIO, not by this index.
							if (docIndex >= 0 && docIndex < currentPort.searchIOList.Count)
							{

								LANNOTRA.CIO io = currentPort.findSearchedIO(tmpIO);
								statusBar.Text = io.searchedInfoStr;
								this.UpdateSummarize(io);
							}
						}
					}
					else
					{
						this.rhFile.Text = "Module configured via API";
						this.rhIO.Text = "Module configured via API";
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds both lists for one module. rhFile gets the saved version and descriptions, and
		/// rhIO gets the live ones only when the module is online. A leading "&gt;&gt; " marks a
		/// line that differs.
		/// </summary>
		private void UpdateSummarize(LANNOTRA.CIO gIO)
		{
			rhFile.Items.Clear();
			rhIO.Items.Clear();
			int i = 0;

           
            // Firmware against configFirmware decides whether the version line is marked.
            string commandInfo1 = "VERSION = " + gIO.module.Firmware;
            string commandInfo2 = "VERSION = " + gIO.module.configFirmware;
            bool saved = false;

            if (commandInfo1 == commandInfo2)
            {
                saved = true;
            }
            else
            {
                saved = false;
            }

            //1.writer offline file



            rhFile.Text = "";
            if (saved == true)
            {
                this.AppendText(rhFile, commandInfo2, Color.White, Color.Black);
            }
            else
            {
                this.AppendText(rhFile, ">> " + commandInfo2, Color.White, Color.Blue);
            }

            //2.writer search file
            rhIO.Text = "";
		    // Offline modules leave rhIO without a version line.
		    if(gIO.isOffline == false)
            {
                if (saved == true)
                {
                    this.AppendText(rhIO, commandInfo1, Color.White, Color.Black);
                }
                else
                {
                    this.AppendText(rhIO, ">> " + commandInfo1, Color.White, Color.Blue);
                }
            }

            //3. writer other....  
            if (gIO.useProtocol < 1)
            {

                // With a protocol below 1, tempTitleList and tempDescList are read as parallel
                // lists by position, with tmpHID as the index. tmpHID rises for every title, even
                // skipped ones, to stay aligned.
                int tmpHID = 0;
                // Nothing beyond the version is listed when either temp list is empty.
                if (gIO.tempTitleList.Count > 0 && gIO.tempDescList.Count > 0)
                {
                    foreach (string rt in gIO.tempTitleList)
                    {
                        i = -1;
                        // Titles for which GetCmd leaves i at -1 are skipped.
                        gIO.GetCmd(rt, ref i);

                        if (i != -1)
                        {
                            if (gIO.tempDescList[tmpHID] != "")
                            {
                                string file = string.Format("{0} = {1}", rt, gIO.tempDescList[tmpHID]);
                                string file2 = gIO.tempDescList[tmpHID];
                                if (gIO.isOffline == true)
                                {
                                    // Only the first entry is split into four lines at its "TT",
                                    // "CC" and "FF" markers, which must all be present in that
                                    // order.
                                    if (tmpHID == 0)
                                    {
                                        if (file.Length > 0)
                                        {
                                            string indent = string.Empty;
                                            // Two spaces per title character, so the title "Q"
                                            // gives two spaces and each part line starts with
                                            // three.
                                            for (int j = 0; j < rt.Length; j++)
                                            {
                                                indent = indent + "  ";
                                            }
                                            // With the title "Q" and description "p TTa CCb FFc",
                                            // file is "Q = p TTa CCb FFc": TT is at 6, CC at 10
                                            // and FF at 14, giving "Q = p", "TTa", "CCb" and
                                            // "FFc".
                                            int index = file.IndexOf("TT");
                                            int index2 = file.IndexOf("CC");
                                            int index3 = file.IndexOf("FF");
                                            string header = file.Substring(0, index - 1).Trim();
                                            string TT = file.Substring(index, index2 - index - 1).Trim();
                                            string CC = file.Substring(index2, index3 - index2 - 1).Trim();
                                            string FF = file.Substring(index3).Trim();

                                            this.AppendText(rhFile, header, Color.White, Color.Black);
                                            this.AppendText(rhFile, indent + " " + TT, Color.White, Color.Black);
                                            this.AppendText(rhFile, indent + " " + CC, Color.White, Color.Black);
                                            this.AppendText(rhFile, indent + " " + FF, Color.White, Color.Black);
                                        }
                                        else
                                        {
                                            this.AppendText(rhFile, file, Color.White, Color.Black);
                                        }
                                    }
                                    else
                                    {
                                        this.AppendText(rhFile, file, Color.White, Color.Black);
                                    }
                                }
                                else
                                {
                                    // Online: the live value is found by title in
                                    // offlineTitleList, and its position indexes cmdDescList. A
                                    // title not found there shows nothing in either list.
                                    if ((gIO.offlineTitleList.Count > 0 && gIO.cmdDescList.Count > 0))
                                    {
                                        bool isFound2 = false;
                                        i = 0;
                                        foreach (string rt2 in gIO.offlineTitleList)
                                        {
                                            if (rt2 == rt)
                                            {
                                                isFound2 = true;
                                                break;
                                            }
                                            i++;
                                        }
                                        if (isFound2)
                                        {
                                            string file3 = string.Format("{0} = {1}", rt, gIO.cmdDescList[i]);
                                            string file4 = gIO.cmdDescList[i];

                                            if (tmpHID == 0)
                                            {

                                                // For the first entry, when both values are present,
                                                // the header and each marker part are compared one
                                                // by one, and only differing parts are marked in
                                                // both lists.
                                                if (file2.Length > 0 && file4.Length > 0)
                                                {
                                                    string indent = string.Empty;
                                                    for (int j = 0; j < rt.Length; j++)
                                                    {
                                                        indent = indent + "  ";
                                                    }
                                                    int index = file.IndexOf("TT");
                                                    int index2 = file.IndexOf("CC");
                                                    int index3 = file.IndexOf("FF");
                                                    string header = file.Substring(0, index - 1).Trim();
                                                    string TT = file.Substring(index, index2 - index - 1).Trim();
                                                    string CC = file.Substring(index2, index3 - index2 - 1).Trim();
                                                    string FF = file.Substring(index3).Trim();

                                                    int iindex = file3.IndexOf("TT");
                                                    int iindex2 = file3.IndexOf("CC");
                                                    int iindex3 = file3.IndexOf("FF");
                                                    string iheader = file3.Substring(0, iindex - 1).Trim();
                                                    string iTT = file3.Substring(iindex, iindex2 - iindex - 1).Trim();
                                                    string iCC = file3.Substring(iindex2, iindex3 - iindex2 - 1).Trim();
                                                    string iFF = file3.Substring(iindex3).Trim();


                                                    if (header == iheader)
                                                    {
                                                        this.AppendText(rhIO, iheader, Color.White, Color.Black);
                                                        this.AppendText(rhFile, header, Color.White, Color.Black);
                                                    }
                                                    else
                                                    {
                                                        this.AppendText(rhIO, ">> " + rt + " = " + iheader, Color.Yellow, Color.Black);
                                                        this.AppendText(rhFile, ">> " + rt + " = " + header, Color.Yellow, Color.Black);
                                                    }
                                                    if (TT == iTT)
                                                    {
                                                        this.AppendText(rhIO, indent + " " + iTT, Color.White, Color.Black);
                                                        this.AppendText(rhFile, indent + " " + TT, Color.White, Color.Black);
                                                    }
                                                    else
                                                    {
                                                        this.AppendText(rhIO, ">> " + indent + " " + iTT, Color.Yellow, Color.Black);
                                                        this.AppendText(rhFile, ">> " + indent + " " + TT, Color.Yellow, Color.Black);
                                                    }
                                                    if (CC == iCC)
                                                    {
                                                        this.AppendText(rhIO, indent + " " + iCC, Color.White, Color.Black);
                                                        this.AppendText(rhFile, indent + " " + CC, Color.White, Color.Black);
                                                    }
                                                    else
                                                    {
                                                        this.AppendText(rhIO, ">> " + indent + " " + iCC, Color.Yellow, Color.Black);
                                                        this.AppendText(rhFile, ">> " + indent + " " + CC, Color.Yellow, Color.Black);
                                                    }
                                                    if (FF == iFF)
                                                    {
                                                        this.AppendText(rhIO, indent + " " + iFF, Color.White, Color.Black);
                                                        this.AppendText(rhFile, indent + " " + FF, Color.White, Color.Black);
                                                    }
                                                    else
                                                    {
                                                        this.AppendText(rhIO, ">> " + indent + " " + iFF, Color.Yellow, Color.Black);
                                                        this.AppendText(rhFile, ">> " + indent + " " + FF, Color.Yellow, Color.Black);
                                                    }
                                                }
                                                else if (file3 != file)
                                                {
                                                    this.AppendText(rhIO, ">> " + file3, Color.Yellow, Color.Black);
                                                    this.AppendText(rhFile, ">> " + file, Color.Yellow, Color.Black);
                                                }
                                                else
                                                {
                                                    this.AppendText(rhIO, file3, Color.White, Color.Black);
                                                    this.AppendText(rhFile, file, Color.White, Color.Black);
                                                }
                                            }
                                            else
                                            {
                                                // Entries after the first are compared as whole
                                                // "title = value" lines.
                                                if (file3 != file)
                                                {
                                                    this.AppendText(rhIO, ">> " + file3, Color.Yellow, Color.Black);
                                                    this.AppendText(rhFile, ">> " + file, Color.Yellow, Color.Black);
                                                }
                                                else
                                                {
                                                    this.AppendText(rhIO, file3, Color.White, Color.Black);
                                                    this.AppendText(rhFile, file, Color.White, Color.Black);
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                        }
                        tmpHID++;
                    }
                }
            }
            else
            {
                // With protocol 1 or above, titles come from modGETTitleList. i, starting at 0,
                // indexes tempDescList and cmdDescList at the same position.
                if (gIO.tempTitleList.Count > 0 && gIO.tempDescList.Count > 0)
                {
                    foreach (string rt in gIO.modGETTitleList)
                    {
                        string file = string.Format("{0} = {1}", rt, gIO.tempDescList[i]);
                        if (gIO.isOffline == true)
                        {
                            if (gIO.tempDescList[i] != "")
                            {
                                this.AppendText(rhFile, file, Color.White, Color.Black);
                            }
                        }
                        else
                        {
                            // An online line is shown only when both the saved and the live value
                            // are non-empty.
                            if (gIO.tempDescList[i] != "" && gIO.cmdDescList[i] != "" && (gIO.modGETTitleList.Count > 0 && gIO.cmdDescList.Count > 0))
                            {
                                string file2 = string.Format("{0} = {1}", rt, gIO.cmdDescList[i]);
                                if (file2 != file)
                                {
                                    this.AppendText(rhIO, ">> " + file2, Color.Yellow, Color.Black);
                                    this.AppendText(rhFile, ">> " + file, Color.Yellow, Color.Black);
                                }
                                else
                                {
                                    this.AppendText(rhIO, file2, Color.White, Color.Black);
                                    this.AppendText(rhFile, file, Color.White, Color.Black);
                                }
                            }
                        }
                        i++;
                    }
                }
            }
		}


		/// <summary>
		/// Adds text as a new item at the end of box.
		/// </summary>
		public void AppendText(ListBox box, string text, Color backColor, Color frontColor)
		{ 
            box.Items.Add(text);
        }

		private void treeV_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
		}

		/// <summary>
		/// The timer is disabled on the first tick, so the map loads once; a missing file leaves
		/// the form empty.
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			ticks++;
			if(ticks >= 1)
			{
				timer1.Enabled = false;
                if (FileUtil.IsFileExist(mapFile))
                {
                    LoadSearchMap(mapFile);
                }
			}
		}

        #endregion
        /// <summary>
        /// Every close reports OK to a caller of ShowDialog.
        /// </summary>
        private void frmCmpSearchMap_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        #region "load save UI"
        /// <summary>
        /// Reloads caption pairs into gIO and switches each top-level control to Tahoma at its own
        /// size and style. It then replaces any caption whose trimmed text equals an entry in
        /// uiName with the uiValue at the same position; the first equal entry wins.
        /// </summary>
        private void LoadUIText()
        {
            int index = 0;
            System.Drawing.FontStyle fontS = System.Drawing.FontStyle.Regular;
            float fontSize = 12;
            LANNOTRA.Document.LoadUIText(ref gIO);
            try
            {
                foreach (System.Windows.Forms.Control obj1 in Controls)
                {
                    fontS = obj1.Font.Style;
                    fontSize = obj1.Font.Size;
                    // The font change comes before the type filter, so ComboBoxes and TextBoxes
                    // get Tahoma too.
                    obj1.Font = new Font("Tahoma", fontSize, fontS);
                    if (!(obj1 is System.Windows.Forms.ComboBox) && !(obj1 is System.Windows.Forms.TextBox))
                    {
                        // Tab pages and their controls are followed two TabControl levels deep.
                        // ComboBox, TextBox, NumericUpDown and ListBox captions inside are never
                        // replaced.
                        if (obj1 is System.Windows.Forms.TabControl)
                        {
                            System.Windows.Forms.TabControl tabCtrl = (System.Windows.Forms.TabControl)obj1;
                            for (int j = 0; j < tabCtrl.TabPages.Count; j++)
                            {
                                index = 0;
                                foreach (string str1 in gIO.uiName)
                                {
                                    if (tabCtrl.TabPages[j].Text.Trim() == str1)
                                    {
                                        tabCtrl.TabPages[j].Text = gIO.uiValue[index];
                                        break;
                                    }
                                    index++;
                                }
                                foreach (System.Windows.Forms.Control obj2 in tabCtrl.TabPages[j].Controls)
                                {
                                    if (!(obj2 is System.Windows.Forms.ComboBox) && !(obj2 is System.Windows.Forms.TextBox) && !(obj2 is System.Windows.Forms.NumericUpDown) && !(obj2 is System.Windows.Forms.ListBox))
                                    {
                                        if (obj2 is System.Windows.Forms.TabControl)
                                        {
                                            System.Windows.Forms.TabControl tabCtrl2 = (System.Windows.Forms.TabControl)obj2;
                                            for (int k = 0; k < tabCtrl2.TabPages.Count; k++)
                                            {
                                                index = 0;
                                                foreach (string str2 in gIO.uiName)
                                                {
                                                    if (tabCtrl2.TabPages[k].Text.Trim() == str2)
                                                    {
                                                        tabCtrl2.TabPages[k].Text = gIO.uiValue[index];
                                                        break;
                                                    }
                                                    index++;
                                                }
                                                foreach (System.Windows.Forms.Control obj3 in tabCtrl2.TabPages[k].Controls)
                                                {
                                                    if (!(obj3 is System.Windows.Forms.ComboBox) && !(obj3 is System.Windows.Forms.TextBox) && !(obj3 is System.Windows.Forms.NumericUpDown) && !(obj3 is System.Windows.Forms.ListBox))
                                                    {
                                                        index = 0;
                                                        foreach (string str3 in gIO.uiName)
                                                        {
                                                            if (obj3.Text.Trim() == str3)
                                                            {
                                                                obj3.Text = gIO.uiValue[index];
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
                                            foreach (string str1 in gIO.uiName)
                                            {
                                                if (obj2.Text.Trim() == str1)
                                                {
                                                    obj2.Text = gIO.uiValue[index];
                                                    break;
                                                }
                                                index++;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Top-level ListBoxes keep their text, which covers rhFile and rhIO.
                            if (!(obj1 is System.Windows.Forms.ListBox))
                            {
                                index = 0;
                                foreach (string str1 in gIO.uiName)
                                {
                                    if (obj1.Text.Trim() == str1)
                                    {
                                        obj1.Text = gIO.uiValue[index];
                                        break;
                                    }
                                    index++;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the pass, so controls not yet reached keep their captions.
                EventCenter.Raise(ex.Message, "Exception at LoadUILanguage");
            }
        }

        /// <summary>
        /// Records each control's Name and trimmed text in gIO through Document.AddUITextToIO,
        /// walking the same control types and depth as LoadUIText.
        /// </summary>
        private void GetUIText()
        {
            string uiName = string.Empty;
            string uiText = string.Empty;
            try
            {
                foreach (System.Windows.Forms.Control obj1 in Controls)
                {
                    if (!(obj1 is System.Windows.Forms.ComboBox) && !(obj1 is System.Windows.Forms.TextBox))
                    {
                        if (obj1 is System.Windows.Forms.TabControl)
                        {
                            System.Windows.Forms.TabControl tabCtrl = (System.Windows.Forms.TabControl)obj1;
                            for (int i = 0; i < tabCtrl.TabPages.Count; i++)
                            {
                                // Tab pages are recorded even with empty text; other controls are
                                // recorded only when their trimmed text is not empty.
                                uiName = tabCtrl.TabPages[i].Name.Trim();
                                uiText = tabCtrl.TabPages[i].Text.Trim();
                                Document.AddUITextToIO(uiName, uiText, gIO);
                                foreach (System.Windows.Forms.Control obj2 in tabCtrl.TabPages[i].Controls)
                                {
                                    if (!(obj2 is System.Windows.Forms.ComboBox) && !(obj2 is System.Windows.Forms.TextBox) && !(obj2 is System.Windows.Forms.NumericUpDown) && !(obj2 is System.Windows.Forms.ListBox))
                                    {
                                        if (obj2 is System.Windows.Forms.TabControl)
                                        {
                                            System.Windows.Forms.TabControl tabCtrl2 = (System.Windows.Forms.TabControl)obj2;
                                            for (int j = 0; j < tabCtrl2.TabPages.Count; j++)
                                            {
                                                uiName = tabCtrl2.TabPages[j].Name.Trim();
                                                uiText = tabCtrl2.TabPages[j].Text.Trim();
                                                Document.AddUITextToIO(uiName, uiText, gIO);
                                                foreach (System.Windows.Forms.Control obj3 in tabCtrl2.TabPages[j].Controls)
                                                {
                                                    if (!(obj3 is System.Windows.Forms.ComboBox) && !(obj3 is System.Windows.Forms.TextBox) && !(obj3 is System.Windows.Forms.NumericUpDown) && !(obj3 is System.Windows.Forms.ListBox))
                                                    {
                                                        uiName = obj3.Name.Trim();
                                                        uiText = obj3.Text.Trim();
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
                                                uiName = obj2.Name.Trim();
                                                uiText = obj2.Text.Trim();
                                                if (uiText != "" && uiText != null)
                                                {
                                                    Document.AddUITextToIO(uiName, uiText, gIO);
                                                }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (!(obj1 is System.Windows.Forms.ListBox))
                            {
                                    uiName = obj1.Name.Trim();
                                    uiText = obj1.Text.Trim();
                                    if (uiText != "" && uiText != null)
                                    {
                                        Document.AddUITextToIO(uiName, uiText, gIO);
                                    }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops the walk; pairs added before it stay in gIO.
                EventCenter.Raise(ex.Message, "Exception at SaveUILanguage");
            }
        }
        #endregion
    }
}
