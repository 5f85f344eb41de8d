/*
 * Runs the main window that lists COM ports in a tree, searches the selected port for I/O modules,
 * shows each found module as a list row and a tree child, saves and loads search projects, and
 * opens per-module configuration plug-ins from DLLs. EventCenter events feed it: search progress
 * goes into pStruct and searchTimer draws it, searchTimer also shows modules in
 * currentPort.searchIOList whose hasShow is still false, and OnSearchDone sets searchFinished.
 * timer1 calls Update on one open plug-in in Utility.objList per tick, in turn. Click handlers
 * stop any search first and use Var.waitFlag to pause plug-in updates while a plug-in DLL loads.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;

using LANNOTRA;
using System.Text;

namespace DCON_Utility
{
	/// <summary>	
	///	主程式	
	/// </summary>	
	public class frmMain : System.Windows.Forms.Form
	{
        /// <summary>
        /// Port whose searched modules are listed in lstV and whose tree node carries the ":*"
        /// marker. Most handlers read it without a null check, so they depend on LoadLastPort,
        /// LoadClientCOMNode, ShowCOMOption or AddIOToNode having set it first.
        /// </summary>
        LANNOTRA.ClientPort currentPort;
        /// <summary>
        /// Holds the pooled ClientPort fetched when the tree selection moves to a different port
        /// number; it is then copied into currentPort once its rows are redrawn.
        /// </summary>
        LANNOTRA.ClientPort previousPort;
        /// <summary>
        /// pStruct passes search progress from OnSearchChangeEvent to searchTimer_Tick.
        /// </summary>
        pBarStruct pStruct = new pBarStruct();
        /// <summary>
        /// Tree node most recently created or located for a COM port. AddIOToNode reassigns it to
        /// the searched module's port node and then adds children to it, so it must point at a root
        /// node before any module node is added.
        /// </summary>
        TreeNode rootNode = new TreeNode();
        /// <summary>
        /// Set by OnSearchChangeEvent when pStruct holds new progress and cleared by
        /// searchTimer_Tick after it copies that progress to pBar and the status bar, so the
        /// controls change only when a new progress event has arrived.
        /// </summary>
        private bool searchingProgressFlag = false;
        /// <summary>
        /// Scratch flag used within one searchTimer_Tick to mark that an unshown module was found
        /// in currentPort.searchIOList during that tick.
        /// </summary>
        private bool searchedIOFlag = false;
        /// <summary>
        /// CIO that holds this form's settings and UI text rather than a module. Its uiName and
        /// uiValue lists are read by the same index, so uiValue must be at least as long as uiName.
        /// </summary>
        private CIO gIO = new CIO();
        /// <summary>
        /// Each translated text LoadUIText applied, appended in the order the controls were walked.
        /// RefreshUIText finds controls again by matching their current text against these entries.
        /// </summary>
        private List<string> preUIText = new List<string>();
        /// <summary>
        /// hTimer reading taken at the end of the last timer1 update pass. While Var.waitFlag stays
        /// set, timer1_Tick compares the current reading against it to force the flag clear after
        /// five times Var.maxLooptime.
        /// </summary>
        private double updateTicks;
        /// <summary>
        /// Index into Utility.objList of the plug-in that timer1 updates next. It wraps to 0 after
        /// the last plug-in, and StartSearch resets it to 0.
        /// </summary>
        int updateIndex = 0;
        /// <summary>
        /// Counts timer1 update passes. When no plug-ins remain and it is above zero, timer1_Tick
        /// closes currentPort if it is open and resets the count.
        /// </summary>
        private int tickLoop;
        /// <summary>
        /// Set false while a modal tool, dialog or DLL loader runs and true once it returns. It is
        /// also set true on form activation and on FormActivatedEvent.
        /// </summary>
        private bool activated;
        /// <summary>
        /// Set true at the end of StartSearch. Once set, OnSearchEvent passes Setting-mode modules
        /// on even when their hasShow is true; ShowSearchIO still returns early for those, so only
        /// their tree node is added.
        /// </summary>
        private bool searchFlag = false;
        /// <summary>
        /// Starts true. StartSearch clears it, and OnSearchDone or StopSearchTimer set it again.
        /// searchTimer_Tick disables itself on the first tick that finds it set, and the selection
        /// handlers refuse to load a plug-in while it is false.
        /// </summary>
        private bool searchFinished = true;
        /// <summary>
        /// Port number whose modules ShowSearchIO lays out in the backplane format, with the module
        /// ID as row text and slot-based columns. frmMain_Load picks it from the OS platform, and
        /// AddIOToNode overwrites it whenever a module arrives on a backplane port.
        /// </summary>
        private short backplanePort = 0;
        private ArrayList IOList = new ArrayList();
        private int trySearchCnt = 0;

        /// <summary>
        /// Cursor captured when the form is constructed. It is put back after a plug-in load throws
        /// and whenever a form reports activation through OnFormActivated.
        /// </summary>
        private Cursor current = Cursor.Current;
        /// <summary>
        /// Short name of the executing assembly, filled in by the constructor.
        /// </summary>
        public string assemName = string.Empty;
        /// <summary>
        /// Version string of the executing assembly. The constructor appends it to the window
        /// title.
        /// </summary>
        public string assemVer = string.Empty;
        // check the elapsed time between two consecutive calls
        HiPerfTimer hTimer = new HiPerfTimer();
        
        

		/// <summary>
		/// Loads tool settings into gIO, reads the assembly version, builds the controls and then
		/// subscribes the handlers to the static EventCenter events. Because those events are
		/// static, each subscription holds a reference to this form. frmMain_Closing removes the
		/// doIOConfigEvent and ExceptionEvent handlers.
		/// </summary>
		public frmMain()
		{

		    // The label is set before Document.LoadToolINI fills gIO by reference.
		    gIO.module.ID = "Main";
            Document.LoadToolINI(ref gIO);

            //Get Assembly Information 
            Assembly ThisAssem = Assembly.GetExecutingAssembly();
            AssemblyName ThisAssemName = ThisAssem.GetName();
            assemName = ThisAssemName.Name;
            // Version.ToString() gives all four version parts, and the title built below shows all
            // of them.
            assemVer = (ThisAssemName.Version).ToString();
		    //Required for Win Form Design Support
			InitializeComponent();

            // Utility.Init runs before any EventCenter handler below is attached, so events raised
            // during it do not reach this form.
            Utility.Init();
            // Both static strings get the same base title. titleStr is the prefix for later
            // suffixes such as " Searching " plus the port name or " Load project " plus the path,
            // and searchBar_ButtonClick restores it on every click.
            titleStr = VerStr = "DCON Utility Pro CE V " + assemVer;
            
			//Event Handler	
			EventCenter.SearchingEvent += new EventCenter.SearchingProgressHandler(OnSearchChangeEvent);
			//Event handler for Found IO Message
			EventCenter.FindIOEvent += new EventCenter.IOFoundEventHandler(OnSearchEvent);
			// OnUpdateAddress writes into lstV row configIndex, so an address update only lands on
			// the right row after a selection handler has set configIndex.
			EventCenter.updateAddressEvent += new EventCenter.ChangeAddressHandler(OnUpdateAddress);
			//Exception Event AddHandler
			EventCenter.ExceptionEvent += new EventCenter.ExceptionHandler(OnExceptionMessage);

            // Restores the cursor and clears the status bar when another form reports activation.
            EventCenter.FormActivatedEvent += new EventCenter.FormActivatedHandler(OnFormActivated);
            // Lets other components add a tree node for a port number already in ClientPool.
            EventCenter.OnAddCOMNodeEvent += new EventCenter.AddCOMNodeHandler(OnAddCOMNode);

            //ForIOConfiguration Event Handler
            EventCenter.doIOConfigEvent += new EventCenter.ForIOConfigEventHandler(OnIOConfigEvent);
            //Update Event Handler
            EventCenter.doUpdateMessageEvent += new EventCenter.UpdatedMessageHandler(OnIOUpdateMessageEvent);

            // Needed so searchFinished becomes true; without it searchTimer_Tick keeps polling and
            // selection handlers keep refusing to open plug-ins.
            EventCenter.SearchDoneEvent += new EventCenter.SearchingDoneHandler(OnSearchDone);
		}


        /// <summary>
        /// Handler for EventCenter.OnAddCOMNodeEvent. It looks up the pooled ClientPort for the
        /// number and adds its tree node; a number with no pooled port is ignored.
        /// </summary>
        private void OnAddCOMNode(int port)
        {
            // The int is narrowed to short without a check, so in the default unchecked context a
            // value above 32767 wraps.
            ClientPort client = ClientPool.GetClientPort((short)port);
            if (client != null)
            {
                AddCOMNode(client);
            }
        }


        /// <summary>
        /// Adds a root tree node for the port unless one already exists. Node text always starts
        /// with "COM" followed by the number, because this and other methods parse the number back
        /// out of that prefix.
        /// </summary>
        private void AddCOMNode(ClientPort addedClient)
        {
            bool added = false;

            String[] lS;
            // Port number parsed from each root node: split on ':' and drop the first three
            // characters, e.g. "COM2:Backplane:*" gives "COM2", then "2", then 2. Convert.ToInt16
            // throws if a root node text lacks a numeric "COMn" prefix.
            foreach (TreeNode node in treeV.Nodes)
            {
                lS = node.Text.Split(':');
                if (Convert.ToInt16(lS[0].Substring(3)) == addedClient.portNum)
                {
                     added = true;
                     break;
                }
            }

            // The module list is emptied only when a new node is really added; a duplicate port
            // leaves both list and tree unchanged.
            if (!added)
            {
                ClearLstV();
                rootNode = new TreeNode();
                // Backplane ports get ":Backplane" and, on open error, ":Open Failed" after it.
                // Other ports get ":Open Failed", ":Not exist" or nothing. For example, port 3
                // that does not exist becomes "COM3:Not exist".
                if (addedClient.backplaneCom)
                {
                    if (addedClient.existState == (int)ComPortExistance.OPENERROR)
                    {
                        rootNode.Text = "COM" + addedClient.portNum.ToString() + ":" + "Backplane" + ":" + "Open Failed"; //Open Failed
                    }
                    else
                    {
                        rootNode.Text = "COM" + addedClient.portNum.ToString() + ":" + "Backplane";
                    }
                }
                else
                {
                    // ComPortExistance states other than OPENERROR and NOTEXIST get the bare
                    // "COMn" label.
                    if (addedClient.existState == (int)ComPortExistance.OPENERROR)
                    {
                        rootNode.Text = "COM" + addedClient.portNum.ToString() + ":" + "Open Failed"; //Open Failed
                    }
                    else if (addedClient.existState == (int)ComPortExistance.NOTEXIST)
                    {
                        rootNode.Text = "COM" + addedClient.portNum.ToString() + ":" + "Not exist";
                    }
                    else
                    {
                        rootNode.Text = "COM" + addedClient.portNum.ToString();
                    }
                }
                //添加Tree View 
                treeV.Nodes.Add(rootNode);    
            }
        }

        #region File Operation

        /// <summary>
        /// Writes a project in several passes over every pooled port. The chosen .txt gets a
        /// [COMMENT] block and one searchedInfoStr line per module. Then config\&lt;base&gt;.dat
        /// gets per-module command lines, and config\&lt;base&gt;.cfg gets "title = description"
        /// lines. For backplane ports it also writes auto_config\&lt;base&gt;.ini with the offline
        /// commands per slot, and auto_config\config\&lt;base&gt;.cfg. An exception stops at the
        /// current step with a message.
        /// </summary>
        private void SaveSearchMap(string file)
        {
            string fileName = file;
            string autoConfigPath = string.Empty;
            string line = string.Empty;
            string dirPath = string.Empty;

            // fS writes the backplane files and sw writes the project files. Both are declared
            // outside the try so the catch can close whichever is still open.
            StreamWriter fS = null;
            StreamWriter sw = null;

            // IDs of modules whose alreadyConfig is false, gathered while writing the .txt and
            // listed in a warning once that file is closed.
            List<string> noCfgModules = new List<string>();
            #region 
            try
            {
                // settingPath is the path minus its last backslash-separated part, so
                // "\a\P1\P1.txt" gives "\a\P1\" and the success message names the folder rather
                // than the file.
                string[] dirS = file.Split('\\');
                //設定存檔路徑
                string settingPath = file.Substring(0, file.Length - dirS[dirS.Length - 1].Length);
                    
                string s = string.Empty;
                List<string> cmts = new List<string>();
                string[] name = file.Split('\\');
                // fileName is now only the last path part, e.g. "P1.txt". It supplies the base
                // name of the other files and is the title of the failure message.
                fileName = name[name.Length - 1];
                // The description dialog opens with the version title. If it is not closed with
                // OK, cmts stays empty and the [COMMENT] block has no lines between its markers.
                frmDesc descDlg = new frmDesc(VerStr,false, s);
                if (descDlg.ShowDialog() == DialogResult.OK)
                {
                    cmts = descDlg.saveDescr;
                }

                // append is false, so an existing project file is overwritten. Text uses the
                // platform's default encoding.
                sw = new StreamWriter(file, false, System.Text.Encoding.Default);

                sw.WriteLine("[COMMENT]");
                foreach (string str in cmts)
                {
                    sw.WriteLine(str);
                }
                sw.WriteLine("[END]");

                // line is still empty here, so a blank line separates [END] from the module lines.
                sw.WriteLine(line);
                // Every pooled port is written, not only currentPort, so the map covers all ports
                // searched in this session.
                foreach (ClientPort client in ClientPool.clientList)
                {
                    if (client.searchIOList.Count > 0)
                    {
                        foreach (CIO io in client.searchIOList)
                        {
                            // Unconfigured modules are recorded before the support check, so
                            // excluded modules can still appear in the warning list.
                            if (!io.alreadyConfig)
                            {
                                noCfgModules.Add(io.module.ID);
                            }
                            // Modules flagged dconMCU or remote8K, or whose ID starts with "Z" or
                            // "P", get one warning box each and no line in the .txt.
                            // Substring(0,1) on an empty ID throws, and that exception lands in
                            // the catch and ends the save.
                            if (io.module.dconMCU || io.module.remote8K || io.module.ID.Substring(0,1) == "Z" || io.module.ID.Substring(0,1) == "P")
                            {
                                MessageBox.Show("Does not support " + io.module.ID, "Warning");
                            }
                            else
                            {
                                sw.WriteLine(io.searchedInfoStr);
                            }
                        }
                    }
                }

                // The .txt is flushed and closed before the warning and before sw is reused for
                // the .dat file.
                sw.Flush();
                sw.Close();

                // IDs are joined with commas and every third one ends a line with "\n\r". For IDs
                // A, B, C, D, cnt runs 0 to 3 and gives "A,", "B,", "C\n\r", "D,", so the list
                // reads "A,B,C\n\rD,".
                if (noCfgModules.Count > 0)
                {
                    string mList = string.Empty;
                    int cnt = 0;
                    foreach (string md in noCfgModules)
                    {
                        if ((cnt % 3) < 2)
                        {
                            if (cnt == noCfgModules.Count)
                            {
                                mList = mList + md + "\n\r";
                            }
                            else
                            {
                                mList = mList + md + ",";
                            }
                        }
                        else
                        {
                            mList = mList + md + "\n\r";
                        }
                        cnt++;
                    }
                    MessageBox.Show("The following modules don't have any configurations, \n\r" + mList + "\n\r  1. Check \"Search and Load I/O Config.\" to load settings for all modules.\n\r  2. Or, click the specified module name to load settings.", "Warning");
                }
                #region Create .ini
                dirPath = string.Empty;
                // dirPath becomes the save folder with a trailing backslash, rebuilt from the path
                // parts.
                if (name.Length > 0)
                {
                    for (int idx = 0; idx < name.Length - 1; idx++)
                    {
                        dirPath += name[idx] + "\\";
                    }
                }
                // The project's config subfolder, e.g. "\a\P1\config\". MKDir creates it before
                // any writer opens there.
                dirPath = dirPath + "config\\";
                FileUtil.MKDir(dirPath);
                // Base name is the text before the first dot, so "P1.v2.txt" gives "P1". The .dat,
                // .ini and both .cfg files all use it.
                string[] fileOri = fileName.Split('.');
                file = dirPath + fileOri[0] + ".dat";
                // The .dat writer stays open across the whole port loop and is closed once after
                // it.
                sw = new StreamWriter(file, false, System.Text.Encoding.Default);               
                // For each port, the backplane .ini is written first if the port is a backplane
                // port, and then the port's modules are added to the .dat.
                foreach (ClientPort client in ClientPool.clientList)
                {
                    if (client.backplaneCom)
                    {
                        //自動帶出backplane設定檔
                        autoConfigPath = FileUtil.GetAppPath() + "auto_config\\";
                        FileUtil.MKDir(autoConfigPath);
                        // A failure to record the auto-config path is only printed to the console;
                        // the .ini is still written.
                        try
                        {
                            Document.autoConfigPath = autoConfigPath;
                            Document.SetAutoConfigPath(Document.autoConfigPath);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }

                        // The .ini uses a [COMMENTS] header, unlike the [COMMENT] header in the
                        // .txt, and repeats the same description lines.
                        fS = new StreamWriter(autoConfigPath + fileOri[0] + ".ini", false, System.Text.Encoding.Default);
                        fS.WriteLine("[COMMENTS]");
                        foreach (string str in cmts)
                        {
                            fS.WriteLine(str);
                        }
                        fS.WriteLine("[END]");
                        if (client.searchIOList.Count > 0)
                        {
                            foreach (CIO io in client.searchIOList)
                            {
                                // Each module gets a section named after its slot, e.g. slotLocate
                                // 3 gives "[Slot3]", followed by its ID and firmware strings.
                                fS.WriteLine("[Slot" + io.slotLocate.ToString() + "]");
                                fS.WriteLine("ID=" + io.module.ID);
                                fS.WriteLine("Firmware=" + io.module.Firmware);
                                // TOTAL is the command count in uppercase hex, e.g. 26 commands
                                // give "TOTAL=1A".
                                fS.WriteLine("TOTAL=" + io.offlineCmdList.Count.ToString("X"));

                                if (io.offlineCmdList.Count > 0)
                                {
                                    int i = 0;
                                    foreach (string msg in io.offlineCmdList)
                                    {
                                        // Command keys are "C" plus a two-digit uppercase hex
                                        // index, so the eleventh command is written as "C0A=...".
                                        line = string.Format("{0}={1}", "C" + i.ToString("X2"), msg);
                                        fS.WriteLine(line);
                                        i++;
                                    }
                                }
                            }
                        }
                        fS.Flush();
                        fS.Close();
                    }

                    // Every module except dconMCU and remote8K gets a section whose header is
                    // built by Utility.ToIOCommStr, key lines for its protocol, and a closing
                    // "END". The ID-prefix exclusion used for the .txt does not apply here.
                    if (client.searchIOList.Count > 0)
                    {
                        foreach (CIO io in client.searchIOList)
                        {
                            if (!io.module.dconMCU && !io.module.remote8K)
                            {
                                sw.WriteLine("[" + Utility.ToIOCommStr(io) + "]");
                                
                                #region DCON 0x40 protocol
                                // A useProtocol value below 1 takes this branch, and every other
                                // value takes the Modbus branch below.
                                if (io.useProtocol < 1)
                                {
                                   
                                    // Command lines are written only for configured modules that
                                    // have offline commands. Otherwise the section holds only its
                                    // header and "END".
                                    if (io.offlineCmdList.Count > 0 && io.alreadyConfig)
                                    {
                                        int i = 0;
                                        foreach (string cmd in io.offlineCmdList)
                                        {
                                            // cmdDescList and offlineTitleList are read with the
                                            // same index as offlineCmdList, so both must be at
                                            // least as long. A command whose description is empty
                                            // is skipped.
                                            string desc = io.cmdDescList[i];
                                            if (desc.Length > 0)
                                            {
                                                line = string.Format("{0}={1}", io.offlineTitleList[i], cmd);
                                                sw.WriteLine(line);
                                            }
                                            i++;
                                        }                                      
                                    }
                                }
                                #endregion
                                else //Modbus
                                {
                                    // Gated on modGETCmdList but walks modGETRecList, reading
                                    // modGETTitleList and modGETCmdList by the same index. All
                                    // three lists must line up entry for entry.
                                    if (io.modGETCmdList.Count > 0 && io.alreadyConfig)
                                    {
                                        int i = 0;
                                        foreach (string rec in io.modGETRecList)
                                        {
                                            // Only entries whose title contains "GET" in any
                                            // letter case are written, as "title = command =
                                            // record" with command and record trimmed.
                                            if (io.modGETTitleList[i].ToUpper().IndexOf("GET") >= 0)
                                            {
                                                string modCMD = string.Empty;
                                                string modRes = string.Empty;

                                                modCMD = io.modGETCmdList[i].Trim();
                                                modRes = rec.Trim();

                                                line = string.Format("{0} = {1} = {2}", io.modGETTitleList[i], modCMD, modRes);
                                                sw.WriteLine(line);
                                            }
                                            i++;
                                        }
                                    }
                                }
                                // Written even when no key lines were written, so each section
                                // ends with this line.
                                sw.WriteLine("END");
                            }
                        }
                    }

                }
                // Closes the .dat; the same sw variable is then reused for the .cfg.
                sw.Close();
                #endregion
                #region Create .cfg file for Runtime
                // The runtime .cfg is written as UTF-8, which StreamWriter starts with a byte
                // order mark. The .txt and .dat use the default encoding.
                file = dirPath + fileOri[0] + ".cfg";
                sw = new StreamWriter(file, false, System.Text.Encoding.UTF8);
                //Export backplane I/O config. .ini files
                foreach (ClientPort client in ClientPool.clientList)
                {
                    // Backplane ports get a second file beside the auto_config .ini, under a
                    // config subfolder.
                    if (client.backplaneCom)
                    {
                        // "config\" is appended to autoConfigPath each time a backplane port is
                        // reached in this loop. It starts from the value set in the .dat pass,
                        // which visited the same ports.
                        autoConfigPath = autoConfigPath + "config\\";
                        FileUtil.MKDir(autoConfigPath);
                        fS = new StreamWriter(autoConfigPath + fileOri[0] + ".cfg", false, System.Text.Encoding.Default);

                        if (client.searchIOList.Count > 0)
                        {
                            foreach (CIO io in client.searchIOList)
                            {
                                // Only configured modules appear in the backplane .cfg, each as a
                                // [SlotN] section with ID, firmware and "title = description"
                                // lines.
                                if (io.alreadyConfig)
                                {
                                    fS.WriteLine("[Slot" + io.slotLocate.ToString() + "]");
                                    fS.WriteLine("ID=" + io.module.ID);
                                    fS.WriteLine("Firmware=" + io.module.Firmware);

                                    if (io.offlineCmdList.Count > 0)
                                    {
                                        int i = 0;
                                        foreach (string title in io.offlineTitleList)
                                        {
                                            string desc = io.cmdDescList[i];
                                            if (desc.Length > 0)
                                            {
                                                // Titles whose description is empty are skipped, so
                                                // the file lists only settings that have a
                                                // description text.
                                                line = string.Format("{0} = {1}", title, desc);
                                                fS.WriteLine(line);
                                            }
                                            i++;
                                        }
                                    }
                                }
                            }                           
                        }
                        
                        fS.Flush();
                        fS.Close();
                    }

                    // Same section layout as the .dat, but values are descriptions rather than raw
                    // commands.
                    if (client.searchIOList.Count > 0)
                    {
                        foreach (CIO io in client.searchIOList)
                        {
                            if (!io.module.dconMCU && !io.module.remote8K)
                            {
                                sw.WriteLine("[" + Utility.ToIOCommStr(io) + "]");


                                #region DCON 0x40 protocol
                                if (io.useProtocol < 1)
                                {
                                    
                                    // Reads offlineTitleList, cmdDescList and offlineCmdList by
                                    // the same index, as in the .dat pass.
                                    if (io.offlineCmdList.Count > 0 && io.alreadyConfig)
                                    {
                                        int i = 0;
                                        foreach (string title in io.offlineTitleList)
                                        {
                                            string desc = io.cmdDescList[i];
                                            if (desc.Length > 0)
                                            {
                                                line = string.Format("{0} = {1}", title, desc);
                                                sw.WriteLine(line);
                                            }
                                            i++;
                                        }
                                        
                                       
                                    }
                                }
                                #endregion
                                else //Modbus
                                {
                                    
                                    // Walks modGETTitleList and takes cmdDescList at the same
                                    // index for each title containing "GET". The line ends with a
                                    // trailing space after the description.
                                    if (io.modGETCmdList.Count > 0 && io.alreadyConfig)
                                    {
                                        int i = 0;
                                        foreach (string rec in io.modGETTitleList)
                                        {
                                            if (rec.ToUpper().IndexOf("GET") >= 0)
                                            {
                                                line = string.Format("{0} = {1} ", rec, io.cmdDescList[i]);
                                                sw.WriteLine(line);
                                            }
                                            i++;
                                        }
                                    }
                                }
                                sw.WriteLine("END");
                            }
                        }
                    }

                }
                // Closes the .cfg.
                sw.Close();
                #endregion
                // Reached only if every file was written without an exception.
                MessageBox.Show("Project " + settingPath + " has been saved", "Saved successfully");
            }
            catch (Exception ex)
            {
                // Any exception ends the save with a message titled by the file name. Files
                // already written stay on disk, and the open writers are closed.
                if (sw != null) sw.Close();
                if (fS != null) fS.Close();
                // The box title is the bare file name if the split above already ran, otherwise
                // the full path passed in.
                MessageBox.Show("Save project failed " + ex.Message, fileName);
            }            
            #endregion
        }


        /// <summary>
        /// Every toolbar click first stops any search in progress. If Var.lockUI was set, the click
        /// only clears it. Otherwise, after a 100 ms pause, the click continues only when
        /// searchedStopped is set, restores the plain title and dispatches on the Tag string that
        /// InitializeComponent gave each button.
        /// </summary>
        private void searchBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            string filepath = string.Empty;

            // This click is used only to release the UI lock: it stops the search and clears
            // Var.lockUI without running the button's action.
            if (Var.lockUI)
            {
                StopSearch();
                Var.lockUI = false;
                return;
            }

            // StopSearch sets searchedStopped when it stops a running search, so the check below
            // normally passes.
            StopSearch();
            System.Threading.Thread.Sleep(100);

            //if searching process doesn't end, can't load form
            if (!searchedStopped)
            {
                return;
            }

            // Drops any " Searching ..." or " Load project ..." suffix left in the title.
            this.Text = titleStr;

            // A button whose Tag is null or not listed matches no case, and the click does nothing
            // more.
            switch ((string)e.Button.Tag)
            {
                //Open COM Option Form
                case "comport":
                    //SlotCOM Port Configuration Events
                    ShowCOMOption();
                    return;

                //Search
                case "startsearch":
                    ResetSearchNode();
                    StartSearch();
                    return;
                case "stopsearch":
                    StopSearch();
                    return;

                //Show Command Tool Form
                case "terminal":
                    {
                        ShowTool();
                    }
                    break;

                case "savesearch":                
                    // Saving is allowed only when lstV has rows, even though SaveSearchMap writes
                    // the modules of every pooled port.
                    if (lstV.Items.Count > 0)
                    {
                        //get excute path
                        filepath = FileUtil.GetAppPath() + "search\\project\\" ;
                        //create project folder
                        FileUtil.MKDir(filepath);
                        // A new dialog replaces the designer one, so the designer's FileName and
                        // Filter settings are not applied to it.
                        svDlg = new SaveFileDialog();
                        svDlg.InitialDirectory = filepath;
                        

                        if (svDlg.ShowDialog() == DialogResult.OK)
                        {
                            String[] filePath;
                            String[] fileName;
                            string fPath = svDlg.FileName;
                            // Both slash kinds count as separators, so a path using forward
                            // slashes still yields its last part.
                            filePath = fPath.Split('\\', '/');
                            // The chosen path must contain at least one separator, or nothing is
                            // saved.
                            if (filePath.Length > 1)
                            {
                               
                                // The project name is the picked name up to its first dot. The
                                // project always gets its own folder under search\project,
                                // whatever folder was browsed to, e.g. picking "Plant.txt" saves
                                // to search\project\Plant\Plant.txt.
                                fileName = filePath[filePath.Length - 1].Split('.');
                                string projName = fileName[0];
                                filepath = filepath + projName + "\\";
                                FileUtil.MKDir(filepath);                                   

                                // The .txt path passed here is also what SaveSearchMap splits to
                                // locate the config folder.
                                SaveSearchMap(filepath + projName + ".txt");

                                
                            }
                        }
                    }
                    else
                    {
                        // Shown when lstV has no rows, even if other pooled ports hold searched
                        // modules.
                        MessageBox.Show("No searched IO modules found");
                    }
                    return;
                

                //Open Search Map form
                case "opensearch":
                    try
                    {
                        // A project cannot be loaded while any plug-in form is open.
                        if (Utility.objList.Count > 0)
                        {
                            MessageBox.Show("Please close all activated form");
                            return;
                        }

                        // timer1 is stopped so no plug-in update runs while the project loads.
                        // This path does not restart it; a later module selection does.
                        timer1.Enabled = false;

                        opDlg = new OpenFileDialog();

                        // The dialog opens in the project folder, while the parent search folder
                        // is created first so the path exists.
                        opDlg.InitialDirectory = FileUtil.GetAppPath() + "search\\project\\";
                        filepath = FileUtil.GetAppPath() + "search\\";
                        FileUtil.MKDir(filepath);
                        if (opDlg.ShowDialog() == DialogResult.OK)
                        {
                            if (FileUtil.IsFileExist(opDlg.FileName))
                            {
                                this.Text = titleStr + " Load project " + opDlg.FileName;

                                string language = string.Empty;
                                // The reader is opened and closed at once, so a file that cannot
                                // be opened for reading throws here and lands in the catch before
                                // anything is cleared.
                                StreamReader sr = new StreamReader(opDlg.FileName, System.Text.Encoding.Default);
                                
                                sr.Close();
                                // List and tree are cleared before the description dialog, so
                                // cancelling it leaves both empty.
                                ClearLstV();
                                ClearCOMNode();
                                frmDesc fnew = new frmDesc(opDlg.FileName,true,language);
                                if (fnew.ShowDialog() == DialogResult.OK)
                                {
                                    // The comparison form opens only after the description dialog
                                    // returns OK, and both forms receive the same file name and
                                    // language value.
                                    frmCmpSearchMap f = new frmCmpSearchMap(opDlg.FileName, language);
                                
                                    f.ShowDialog();
                                }
                                
                            }
                            
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Load errors are printed to the console and shown with the chosen file
                        // name as the title.
                        Console.WriteLine(ex.Message);
                        MessageBox.Show("Load project failed " + ex.Message, opDlg.FileName);
                    }
                    return;                

                //Open Remote_IO Configuration Form
                case "remoteconfig":
                    {
                        // Remote configuration is loaded from a DLL; see ShowRemoteConfig.
                        ShowRemoteConfig();
                    }
                    break;

                case "backplaneconfig":
                    {
                        //check current platform is wp5231
                        if (Platform.GetPlatForm() == (int)PlatformFlag.WinCE5 && Utility.PacName == "WP5231")
                        {
                            MessageBox.Show("WP-5231 does not have backplane", "Platform does not support this feature");
                            return;
                        }

                        // Other platforms go on to load the auto-configuration DLL.
                        ShowAutoConfig();
                    }
                    break;


                //Open Offline Utility Form for 87PN
                case "ru_offline":
                    {
                        // Opens the offline configuration dialog modally; see ShowOffline.
                        ShowOffline();
                    }
                    break;

                //Open Logger Form
                case "logger":
                    {
                        // Loads the logger DLL; see ShowLogger.
                        ShowLogger();
                    }
                    break;

                case "about":
                    // Opens the help window without blocking this form.
                    ShowAbout();
                    break;

                case "language":
                    // Opens the language picker and then reapplies UI texts.
                    ShowLanguage();
                    break;

            }
        }


        
        #endregion


        #region Form Operation
		/// <summary>
		/// Sets the title, picks backplanePort from the OS platform, records control texts into
		/// gIO, saves them once as the English table, applies the loaded language, reopens the last
		/// used port with its tree node, and shows the what's-new window when Utility.WhatsNew is
		/// set. An exception in the first block is raised through EventCenter and does not stop the
		/// later steps.
		/// </summary>
		private void frmMain_Load(object sender, System.EventArgs e)
		{
            try
            {      
                this.Text = VerStr;
                // Clears the value of 50 set in InitializeComponent.
                pBar.Value = 0;

                // Result: backplanePort is 1 on WinCE3, WinCE4 and WinCE4_9000, and 0 on WinCE2,
                // WinCE5 and any other platform.
                if (Utility.OSPlatform == (int)PlatformFlag.WinCE2)
                {
                    backplanePort = 0;
                }
                else if (Utility.OSPlatform == (int)PlatformFlag.WinCE3)
                {
                    backplanePort = 1;
                }
                else if (Utility.OSPlatform == (int)PlatformFlag.WinCE4)
                {
                    backplanePort = 1;
                }
                else if (Utility.OSPlatform == (int)PlatformFlag.WinCE4_9000)
                {
                    backplanePort = 1;
                }
                else if (Utility.OSPlatform == (int)PlatformFlag.WinCE5)
                {
                    if (Utility.PacName.IndexOf("WP9000") >= 0 || Utility.PacName.IndexOf("WP8000") >= 0)
                    {
                        backplanePort = 0;
                    }
                    else
                    {
                        backplanePort = 0;
                    }
                }
                else
                {
                    backplanePort = 0;
                }



                // All three branches assign VerStr.
                if (Platform.GetPlatForm() == (int)PlatformFlag.Windows)
                {
                    this.Text = VerStr;                    
                }
                else if (Platform.GetPlatForm() == (int)PlatformFlag.WinCE2 || Platform.GetPlatForm() == (int)PlatformFlag.WinCE3 || Platform.GetPlatForm() == (int)PlatformFlag.WinCE4_9000 || Platform.GetPlatForm() == (int)PlatformFlag.WinCE5)
                {
                    this.Text = VerStr;            
                    
                }
                else
                {
                    this.Text = VerStr;                    
                }

                
            }
            catch (Exception ex)
            {
                // Errors here are routed to EventCenter with a fixed source label rather than
                // shown directly.
                EventCenter.Raise(ex.Message, "Utility load search options");
            }

            // GetUIText runs before LoadUIText, so gIO holds the designer texts before they are
            // replaced by translations.
            this.GetUIText();

            // The English table is written only while gIO.LangSaved is false, and the flag is set
            // just before writing.
            if (!gIO.LangSaved)
            {
                gIO.LangSaved = true;
                // Saves the harvested names and values as the "English" language.
                Document.SaveUILanguage(gIO, "English", gIO.uiName, gIO.uiValue, false);
            }

            // Applies the loaded language to the controls and fills preUIText, which RefreshUIText
            // depends on later.
            LoadUIText();

            System.Threading.Thread.Sleep(10);        
            // The last port is reopened only after the UI texts are in place, between two short
            // pauses.
            LoadLastPort();
            System.Threading.Thread.Sleep(10);
            //Show WhatsNew
            if (Utility.WhatsNew)
            {
                // Shown without blocking, so this form continues loading alongside it.
                frmWhatsNew NewMsg = new frmWhatsNew("NEW", "");
                NewMsg.Show();
            }

		}


        /// <summary>
        /// Reads the last used port number, which stays 1 if GetLastPort leaves it unchanged. If
        /// that number is in IOAPI.pacPortList, it opens the port, pools it, builds the tree nodes
        /// and closes it again. If Open fails, currentPort still holds the new, unpooled ClientPort
        /// and no node is added.
        /// </summary>
        private void LoadLastPort()
        {
            //Show LastUsed COM Port 
            short lastPort = 1;
            ClientPool.GetLastPort(ref lastPort);
            // With no platform ports listed, nothing is opened and currentPort keeps its earlier
            // value, possibly null.
            if (IOAPI.pacPortList.Count == 0)
            {
                return;
            }
            foreach (pacCOM com in IOAPI.pacPortList)
            {
                if (com.portNum == lastPort)
                {
                    //Search Port
                    currentPort = new ClientPort(lastPort);

                    // The port is pooled and shown only when Open returns true.
                    if (currentPort.Open())
                    {
                        //Add Client Port to Pool
                        ClientPool.AddClientPortToPool(currentPort);
                        LoadClientCOMNode();
                        // The port is closed again after its node is built. Later handlers reopen
                        // it when they need it.
                        currentPort.Close();

                    }
                }
            }
        }

        /// <summary>
        /// Loads translation tables into gIO and walks this form's controls, including tab pages
        /// and one further nested tab level. Each text equal to a gIO.uiName entry is replaced by
        /// the uiValue at the same index, and the applied value is appended to preUIText. Combo and
        /// text boxes are skipped. Only the control side is trimmed before comparing, and the first
        /// match wins. Any exception ends the walk and is raised through EventCenter.
        /// </summary>
        private void LoadUIText()
        {
            int ctrlNum = 0;
            // Document.LoadUIText refills gIO by reference with the language tables read before
            // matching.
            Document.LoadUIText(ref gIO);
            try
            {
                foreach (Control ctrl in this.Controls)
                {
                    //判斷是否為function，有些有相同名字但是為combobox
                    if (!(ctrl is ComboBox) && !(ctrl is TextBox))
                    {

                        //判斷是否為toolbar
                        if ((ctrl is ToolBar))
                        {
                            // Toolbar buttons are matched on their ToolTipText, e.g. if "Stop
                            // Search" is uiName[4], that button's tooltip becomes uiValue[4].
                            ToolBar tb = (ToolBar)ctrl;
                            for (int i = 0; i < tb.Buttons.Count; i++)
                            {
                                // ctrlNum restarts for each item and counts through uiName, so it
                                // is the index of the matching name when the loop breaks.
                                ctrlNum = 0;
                                foreach (string tt in gIO.uiName)
                                {
                                    if (tb.Buttons[i].ToolTipText.Trim() == tt)
                                    {
                                        tb.Buttons[i].ToolTipText = gIO.uiValue[ctrlNum];
                                        preUIText.Add(gIO.uiValue[ctrlNum]);
                                        break;
                                    }
                                    ctrlNum++;
                                }
                            }//endfor
                        }//endif
                        else if ((ctrl is ListView))
                        {
                            // List columns are matched on their header text.
                            ListView lv = (ListView)ctrl;
                            for (int i = 0; i < lv.Columns.Count; i++)
                            {
                                ctrlNum = 0;
                                foreach (string tt in gIO.uiName)
                                {
                                    if (lv.Columns[i].Text.Trim() == tt)
                                    {
                                        lv.Columns[i].Text = gIO.uiValue[ctrlNum];
                                        preUIText.Add(gIO.uiValue[ctrlNum]);
                                        break;
                                    }
                                    ctrlNum++;
                                }
                            }
                        }
                        else if ((ctrl is TabControl))
                        {

                            // Tab page captions are translated first, then the page's own child
                            // controls are visited.
                            TabControl tbc = (TabControl)ctrl;

                            for (int t = 0; t < tbc.TabPages.Count; t++)
                            {
                                ctrlNum = 0;
                                foreach (string tt in gIO.uiName)
                                {
                                    if (tbc.TabPages[t].Text.Trim() == tt)
                                    {
                                        tbc.TabPages[t].Text = gIO.uiValue[ctrlNum];
                                        preUIText.Add(gIO.uiValue[ctrlNum]);
                                        break;
                                    }
                                    ctrlNum++;
                                }
                                // Numeric up-downs and list boxes are skipped inside tab pages
                                // along with combo and text boxes.
                                foreach (Control c in tbc.TabPages[t].Controls)
                                {
                                    //判斷是否為tabcontrol
                                    if (!(c is ComboBox) && !(c is TextBox) && !(c is System.Windows.Forms.NumericUpDown) && !(c is ListBox))
                                    {
                                        if (c is System.Windows.Forms.ListView)
                                        {
                                            ListView lv = (ListView)c;
                                            for (int i = 0; i < lv.Columns.Count; i++)
                                            {
                                                ctrlNum = 0;
                                                foreach (string tt in gIO.uiName)
                                                {
                                                    if (lv.Columns[i].Text.Trim() == tt)
                                                    {
                                                        lv.Columns[i].Text = gIO.uiValue[ctrlNum];
                                                        preUIText.Add(gIO.uiValue[ctrlNum]);
                                                        break;
                                                    }

                                                    ctrlNum++;
                                                }
                                            }
                                        }
                                        else if (c is System.Windows.Forms.TabControl)
                                        {
                                            // One further level of nested TabControl is handled;
                                            // deeper nesting is not visited.
                                            TabControl tb = (TabControl)c;

                                            for (int i = 0; i < tb.TabPages.Count; i++)
                                            {
                                                ctrlNum = 0;
                                                foreach (string tt in gIO.uiName)
                                                {
                                                    if (tb.TabPages[i].Text.Trim() == tt)
                                                    {
                                                        tb.TabPages[i].Text = gIO.uiValue[ctrlNum];
                                                        preUIText.Add(gIO.uiValue[ctrlNum]);
                                                        break;
                                                    }
                                                    ctrlNum++;
                                                }

                                                //子Control
                                                foreach (Control sc in tb.TabPages[i].Controls)
                                                {
                                                    //判斷是否為tabcontrol
                                                    if (!(sc is ComboBox) && !(sc is TextBox) && !(sc is System.Windows.Forms.NumericUpDown) && !(sc is ListBox))
                                                    {
                                                        if (sc is System.Windows.Forms.ListView)
                                                        {
                                                            ListView lv = (ListView)sc;
                                                            for (int s = 0; s < lv.Columns.Count; s++)
                                                            {
                                                                ctrlNum = 0;
                                                                foreach (string tt in gIO.uiName)
                                                                {
                                                                    if (lv.Columns[s].Text.Trim() == tt)
                                                                    {
                                                                        lv.Columns[s].Text = gIO.uiValue[ctrlNum];
                                                                        preUIText.Add(gIO.uiValue[ctrlNum]);
                                                                        break;
                                                                    }
                                                                    ctrlNum++;
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Nested controls other than list views are matched
                                                            // on their Text.
                                                            ctrlNum = 0;
                                                            foreach (string tt in gIO.uiName)
                                                            {
                                                                if (sc.Text.Trim() == tt)
                                                                {
                                                                    sc.Text = gIO.uiValue[ctrlNum];
                                                                    preUIText.Add(gIO.uiValue[ctrlNum]);
                                                                    break;
                                                                }
                                                                ctrlNum++;
                                                            }
                                                        }
                                                    }
                                                }

                                            }
                                        }
                                        else
                                        {
                                            ctrlNum = 0;
                                            foreach (string tt in gIO.uiName)
                                            {
                                                if (c.Text.Trim() == tt)
                                                {
                                                    c.Text = gIO.uiValue[ctrlNum];
                                                    preUIText.Add(gIO.uiValue[ctrlNum]);
                                                    break;
                                                }
                                                ctrlNum++;
                                            }
                                        }

                                    }

                                }
                            }//endfor
                        }//endif
                        else if (!(ctrl is ListBox))
                        {
                            // Remaining top-level controls except list boxes are matched on their
                            // Text.
                            ctrlNum = 0;
                            foreach (string tt in gIO.uiName)
                            {
                                if (ctrl.Text.Trim() == tt)
                                {
                                    ctrl.Text = gIO.uiValue[ctrlNum];
                                    preUIText.Add(gIO.uiValue[ctrlNum]);
                                    break;
                                }
                                ctrlNum++;
                            }                            
                        }
                    }//endif
                }//endforeach
            }
            catch (Exception ex)
            {
                // The raised label names this method's language role, not a file.
                EventCenter.Raise(ex.Message, "Exception at LoadUILanguage");
            }

        }


        /// <summary>
        /// Reverse of LoadUIText: sends (id, value) pairs to Document.AddUITextToIO. List columns
        /// use their text as both id and value; tab pages and other controls use Name as id and
        /// trimmed Text as value, and empty texts are skipped. A ToolBar reaches the final branch,
        /// so only its own Name and Text are recorded, not its button tooltips.
        /// </summary>
        private void GetUIText()
        {
            string id = string.Empty;
            string value = string.Empty;
            try
            {

                foreach (Control ctrl in this.Controls)
                {
                    //判斷是否為function
                    if (!(ctrl is ComboBox) && !(ctrl is TextBox))
                    {
                        // Column headers have no separate name here, so their text serves as their
                        // id.
                        if ((ctrl is ListView))
                        {
                            ListView lv = (ListView)ctrl;
                            for (int i = 0; i < lv.Columns.Count; i++)
                            {
                                value = lv.Columns[i].Text.Trim();
                                id = value;
                                Document.AddUITextToIO(id, value, gIO);
                            }
                        }
                        else if ((ctrl is TabControl))
                        {

                            // Each tab page is recorded, then its children, then one nested
                            // TabControl level.
                            TabControl tbc = (TabControl)ctrl;

                            for (int t = 0; t < tbc.TabPages.Count; t++)
                            {
                                // Tab pages use their control Name as id, unlike columns, which
                                // use their text.
                                id = tbc.TabPages[t].Name.Trim();
                                value = tbc.TabPages[t].Text.Trim();
                                Document.AddUITextToIO(id, value, gIO);
                                foreach (Control c in tbc.TabPages[t].Controls)
                                {
                                    //判斷是否為tabcontrol
                                    if (!(c is ComboBox) && !(c is TextBox) && !(c is System.Windows.Forms.NumericUpDown) && !(c is ListBox))
                                    {
                                        if (c is System.Windows.Forms.ListView)
                                        {
                                            ListView lv = (ListView)c;

                                            for (int i = 0; i < lv.Columns.Count; i++)
                                            {
                                                value = lv.Columns[i].Text.Trim();
                                                id = value;
                                                Document.AddUITextToIO(id, value, gIO);
                                            }
                                        }
                                        else if (c is System.Windows.Forms.TabControl)
                                        {
                                            TabControl tb = (TabControl)c;

                                            for (int i = 0; i < tb.TabPages.Count; i++)
                                            {
                                                id = tb.TabPages[i].Name.Trim();
                                                value = tb.TabPages[i].Text.Trim();
                                                Document.AddUITextToIO(id, value, gIO);

                                                //子Control
                                                foreach (Control sc in tb.TabPages[i].Controls)
                                                {
                                                    //判斷是否為tabcontrol
                                                    if (!(sc is ComboBox) && !(sc is TextBox) && !(sc is System.Windows.Forms.NumericUpDown) && !(sc is ListBox))
                                                    {
                                                        if (sc is System.Windows.Forms.ListView)
                                                        {
                                                            ListView lv = (ListView)sc;
                                                            for (int s = 0; s < lv.Columns.Count; s++)
                                                            {
                                                                value = lv.Columns[s].Text.Trim();
                                                                id = value;
                                                                Document.AddUITextToIO(id, value, gIO);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Nested plain controls are recorded only when their
                                                            // trimmed text is not empty.
                                                            id = sc.Name.Trim();
                                                            value = sc.Text.Trim();
                                                            if (value != "" && value != null)
                                                            {
                                                                Document.AddUITextToIO(id, value, gIO);
                                                            }
                                                        }
                                                    }
                                                }

                                            }
                                        }
                                        else
                                        {
                                            id = c.Name.Trim();
                                            value = c.Text.Trim();
                                            if (value != "" && value != null)
                                            {
                                                Document.AddUITextToIO(id, value, gIO);
                                            }
                                        }

                                    }

                                }

                            }//endfor
                        }//endif
                        else if (!(ctrl is ListBox))
                        {
                            // Top-level plain controls other than list boxes follow the same
                            // empty-text rule.
                            id = ctrl.Name.Trim();
                            value = ctrl.Text.Trim();
                            if (value != "" && value != null)
                            {
                                Document.AddUITextToIO(id, value, gIO);
                            }
                            
                        }
                    }//endif
                }//endforeach
            }
            catch (Exception ex)
            {
                // The raised label says SaveUILanguage because this harvest feeds the language
                // save in frmMain_Load.
                EventCenter.Raise(ex.Message, "Exception at SaveUILanguage");
            }

        }

		/// <summary>
		/// Sizes the form to the primary screen: full width, and height equal to the screen height
		/// minus the status bar height minus 10, at the origin. For example, a 480 px screen with a
		/// 27 px status bar gives 443. The list then fills the width less 10 and ends 60 px above
		/// the form bottom, and the progress bar sits just above the status bar.
		/// </summary>
		private void Init()
		{
		    //資訊顯示設定

            this.Height = Screen.PrimaryScreen.Bounds.Height - this.statusBar.Height - 10;
            this.Width = Screen.PrimaryScreen.Bounds.Width;

            this.Location = new System.Drawing.Point(0, 0);
            
            //清單設定
            lstV.Width = this.Width - 10;
            lstV.Height = this.Height - lstV.Top - 60;
            pBar.Width = lstV.Width;
            pBar.Top = statusBar.Top - pBar.Height;
		}
        #endregion


        #region Event Handler

        /// <summary>
        /// Refuses while any plug-in form is open; otherwise loads the remote configuration class
        /// from its DLL. timer1 runs at a 1000 ms interval for the duration of the LoadDLL call and
        /// is disabled after it.
        /// </summary>
        private void ShowRemoteConfig()
        {
            if (Utility.objList.Count > 0)
            {
                MessageBox.Show("Please close all activated form");
                return;
            }
            // activated stays false until the loader returns or throws.
            activated = false;
            try
            {
                // tickLoop restarts with the timer, so its count covers only this load.
                timer1.Interval = 1000;

                timer1.Enabled = true;
                tickLoop = 0;
                // The DLL path is the application folder plus system\ioLib, and the two strings
                // name the namespace and class to load.
                Utility.LoadDLL(LANNOTRA.Platform.GetAppPath() + "\\system\\ioLib\\UI_Remote.dll", "LANNOTRA", "RemoteConfig");
                timer1.Enabled = false;
            }
            catch (Exception ex)
            {
                EventCenter.Raise(ex.Message, "Can not load UI_AutoConfig.dll");
            }
            activated = true;
        }



        /// <summary>
        /// Sets activated on every activation of this form.
        /// </summary>
        private void frmMain_Activated(object sender, System.EventArgs e)
		{
            activated = true;
		}

		private void menuAbout_Click(object sender, System.EventArgs e)
		{

		}

        /// <summary>
        /// Shuts down in order: timer1 is stopped first so no Update runs during teardown, then any
        /// search is stopped, then every open plug-in gets Shutdown, then after 100 ms two
        /// EventCenter handlers are removed. e.Cancel is never set, so closing always proceeds.
        /// </summary>
        private void frmMain_Closing(object sender, CancelEventArgs e)
        {
            timer1.Enabled = false;
            //if searching is not stop ,stop it
            StopSearch();
            //shut down all plug-ins
            if (Utility.objList.Count > 0)
            {                
                // Shutdown is called on each plug-in while iterating Utility.objList; the list
                // itself is not changed here.
                foreach (IPlugin plug in Utility.objList)
                {
                    plug.Shutdown();
                }
            }

            // The pause comes after the plug-in shutdowns and before the handlers are removed.
            System.Threading.Thread.Sleep(100);

            //ForIOConfiguration Event Handler
            EventCenter.doIOConfigEvent -= new EventCenter.ForIOConfigEventHandler(OnIOConfigEvent);

            //Exception Event Handler
            EventCenter.ExceptionEvent -= new EventCenter.ExceptionHandler(OnExceptionMessage);
        }

        /// <summary>
        /// Handles two kinds of tree node. A COM root switches the active port and redraws its
        /// rows. A module node does the same for its port, then parses the module's settings from
        /// the node text, loads its INI description, finds the matching searched module and opens
        /// its configuration DLL. It uses the same lockUI and stop-search gating as the toolbar.
        /// </summary>
        private void treeV_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Trimming turns a grandchild's " -Alias..." text into "-Alias...", which the "-" test
            // below depends on.
            string myNode = e.Node.Text.Trim();
            // As with the toolbar, a click while the UI is locked only releases the lock.
            if (Var.lockUI)
            {
                StopSearch();
                Var.lockUI = false;
                return;
            }

            StopSearch();
            System.Threading.Thread.Sleep(100);

            //if searching process doesn't end, can't load form
            if (!searchedStopped)
            {
                return;
            }

            // Also requires searchFinished. StopSearch sets both flags when it stops a running
            // search.
            if (!searchedStopped || !searchFinished)
            {
                StopSearch();
                return;
            }

            // Any node text containing "COM" is treated as a port root. Sub-COM children marked
            // "-COM" or "RS-232" are ignored.
            if (myNode.IndexOf("COM") >= 0)
            {
                if (myNode.IndexOf("-COM") >= 0 || myNode.IndexOf("RS-232") >= 0)
                {
                    return;
                }
                // e.g. "COM3:*" gives pS[0] "COM3" and port 3.
                string[] pS = myNode.Split(':');
                //Set selected port to active
                short port = Convert.ToInt16(pS[0].Substring(3));
                
                if(pS[0].IndexOf("COM") >= 0)
                {
                    // The active marker is stripped from every root before SetActiveCOM re-adds it
                    // to the selected one.
                    foreach (TreeNode node in treeV.Nodes)
                    {
                        node.Text = node.Text.Replace(":*", "");
                    }

                    //clear client port 's sOption.active flag
                    ClientPool.ResetClientPortActiveFlag();
                    // Selecting a different port redraws lstV from that port's searchIOList.
                    // hasShow is reset so ShowSearchIO does not skip the modules, and the new port
                    // becomes currentPort. Selecting the current port leaves the rows as they are.
                    if (port != currentPort.portNum)
                    {
                        previousPort = ClientPool.GetClientPort(port);
                        ClearLstV();
                        //從ClientPool 的searchIO list 讀出相對應的 IO module IO list中才有與searchList中的HasShow為同步 ，不然會有錯誤
                        if (previousPort.searchIOList.Count > 0)
                        {
                            foreach (CIO io in previousPort.searchIOList)
                            {
                                // ShowSearchIO returns early on hasShow, so the flag is cleared
                                // before each row is redrawn.
                                io.hasShow = false;
                                if (previousPort.existState == (int)ComPortExistance.EXIST)
                                {
                                    ShowSearchIO(io, (int)IOListenEvent.ADDIO);
                                }
                                else
                                {
                                    ShowSearchIO(io, (int)IOListenEvent.ADDIO_FAIL);
                                }
                                
                            }
                        }
                        currentPort = previousPort;
                    }
                    
                    // The selected port's option is activated after ResetClientPortActiveFlag
                    // cleared every port's flag.
                    currentPort.sOption.activated = true;
                    SetActiveCOM(currentPort.portNum);
                }            
            }
            else
            {
                string[] pS;
                string pStr = string.Empty;
                // A text starting "-" comes from a nested remote module. If its parent text has no
                // "COM", the parent is a module node and the grandparent is the port root.
                if (myNode.Substring(0, 1) == "-")
                {
                    // Parent nodes of nested modules carry module text without "COM", so the port
                    // is found one level higher.
                    if (e.Node.Parent.Text.IndexOf("COM") < 0)
                    {
                        pStr = e.Node.Parent.Parent.Text;    
                    }
                    else
                    {
                        pStr = e.Node.Parent.Text; 
                    }
                }
                else
                {
                    pStr = e.Node.Parent.Text;
                }

                // The owning port is parsed from the root text exactly as for a root selection.
                pS = pStr.Split(':');
                    
                //Set selected port to active
                short port = Convert.ToInt16(pS[0].Substring(3));

                foreach (TreeNode node in treeV.Nodes)
                {
                    node.Text = node.Text.Replace(":*", "");
                }

                //clear client port 's sOption.active flag
                ClientPool.ResetClientPortActiveFlag();
                if (port != currentPort.portNum)
                {
                    previousPort = ClientPool.GetClientPort(port);
                    ClearLstV();
                    //從ClientPool 的searchIO list 讀出相對應的 IO module IO list中才有與searchList中的HasShow為同步 ，不然會有錯誤
                    if (previousPort.searchIOList.Count > 0)
                    {
                        foreach (CIO io in previousPort.searchIOList)
                        {
                            io.hasShow = false;
                            if (previousPort.existState == (int)ComPortExistance.EXIST)
                            {
                                ShowSearchIO(io, (int)IOListenEvent.ADDIO);
                            }
                            else
                            {
                                ShowSearchIO(io, (int)IOListenEvent.ADDIO_FAIL);
                            }

                        }
                    }
                    currentPort = previousPort;
                }

                currentPort.sOption.activated = true;
                SetActiveCOM(currentPort.portNum);

                pS = myNode.Split(':');
                // Sub-COM (":RS-232"), "(87K)" and ":Not support" nodes carry no settings to parse.
                if (pS.Length < 6)
                {
                    return;
                }
                // The first field is the module alias, minus the leading "-" that nested module
                // nodes carry.
                string moduleID = pS[0];
                if (moduleID.Substring(0, 1) == "-")
                {
                    moduleID = moduleID.Substring(1);
                }
                // A fresh CIO is filled from the node text and then completed from the module's
                // INI before it is matched against the searched list.
                CIO selectedIO = new CIO();
                selectedIO.module.ID = moduleID;
                selectedIO.useInterface = 0;
                // Address fields are hex digits, which never contain "S", so this separates slot
                // nodes like ":S3" from address nodes like ":1F".
                if (pS[1].IndexOf("S") >= 0)
                {
                    // Slot numbers are hex, e.g. "SA" gives slot 10, matching the {0:X1} format
                    // used in AddIOToNode.
                    selectedIO.slotLocate = Convert.ToInt16(pS[1].Substring(1), 16);

                    // A "-" in the baud field marks a remote-package node, whose text carries no
                    // serial settings; its netAddress is -1.
                    if (pS[2] == "-")
                    {
                        selectedIO.module.moduleType = (int)ModuleType.REMOTE_PACKAGE;
                        selectedIO.netAddress = -1;
                    }
                    else
                    {
                        // Slot modules with serial settings are treated as local, with address 0
                        // and module type -1.
                        selectedIO.module.remote8K = false;
                        selectedIO.module.ru87K = false;
                        selectedIO.module.moduleType = -1;
                        selectedIO.netAddress = 0;

                        // Baud is a hex index, e.g. "A" gives 10, matching {1:X1} in AddIOToNode.
                        // Checksum and protocol are decimal.
                        selectedIO.useBaudrate = Convert.ToInt16(pS[2], 16);
                        selectedIO.useChecksum = Convert.ToInt16(pS[3]);
                        // Only these four parity strings are recognised; any other text leaves
                        // parity, data and stop bits at the new CIO's values.
                        switch (pS[4])
                        {
                            case "N81":
                                selectedIO.useParity = 0;
                                selectedIO.useDataBit = 8;
                                selectedIO.useStopBit = 1; 
                                break;
                            case "N82":
                                selectedIO.useParity = 0;
                                selectedIO.useDataBit = 8;
                                selectedIO.useStopBit = 2; 
                                break;
                            case "E81":
                                selectedIO.useParity = 2;
                                selectedIO.useDataBit = 8;
                                selectedIO.useStopBit = 1; 
                                break;
                            case "O81":
                                selectedIO.useParity = 1;
                                selectedIO.useDataBit = 8;
                                selectedIO.useStopBit = 1; 
                                break;
                        }
                        // Protocol is the sixth field, e.g. "A1:1F:9:0:N81:1" gives address 31,
                        // baud index 9, checksum 0, no parity, 8 data bits, 1 stop bit and
                        // protocol 1.
                        selectedIO.useProtocol = Convert.ToInt16(pS[5]);
                    }
                }
                else
                {                    
                    // Address nodes take the same fields as slot nodes, but the second field is
                    // the hex address, e.g. "1F" gives 31.
                    selectedIO.module.moduleType = -1;
                    selectedIO.netAddress = Convert.ToInt16(pS[1], 16);
                    selectedIO.useBaudrate = Convert.ToInt16(pS[2], 16);
                    selectedIO.useChecksum = Convert.ToInt16(pS[3]);
                    switch (pS[4])
                    {
                        case "N81":
                            selectedIO.useParity = 0;
                            selectedIO.useDataBit = 8;
                            selectedIO.useStopBit = 1; 
                            break;
                        case "N82":
                            selectedIO.useParity = 0;
                            selectedIO.useDataBit = 8;
                            selectedIO.useStopBit = 2; 
                            break;
                        case "E81":
                            selectedIO.useParity = 2;
                            selectedIO.useDataBit = 8;
                            selectedIO.useStopBit = 1; 
                            break;
                        case "O81":
                            selectedIO.useParity = 1;
                            selectedIO.useDataBit = 8;
                            selectedIO.useStopBit = 1; 
                            break;
                    }
                    selectedIO.useProtocol = Convert.ToInt16(pS[5]);
                }

                //LoadIO Information from INI file
                bool loadIniFlag = Document.LoadModuleINI(moduleID, ref selectedIO);


                // Nothing further happens unless Document.LoadModuleINI found and loaded the
                // module's INI entry into selectedIO.
                if (loadIniFlag)
                {
                    
                    //Close previous io object 
                    Var.waitFlag = true;
                    //確認wait flag
                    if (Var.waitReady())
                    {
                        // Var.waitFlag is already set, so timer1_Tick skips plug-in updates during
                        // this pause and the load that follows.
                        System.Threading.Thread.Sleep(500);
                        // An empty module ID after the INI load ends the selection without loading
                        // anything.
                        if (selectedIO.module.ID != string.Empty)
                        {
                            //為'B:0,opCMD0,101:150當選取時，避免搜尋序列號大於10時無法快速切換問題
                            Var.quitSearch = true;
                            //reset search progress bar
                            pBar.Value = 0; int cnt = e.Node.Index;

                            configIndex = cnt;

                            // The sibling index is only range-checked; the module actually opened
                            // is the one findSearchedIO matches against selectedIO.
                            if (cnt >= 0 && cnt < currentPort.searchIOList.Count)
                            {
                                // No searched module matching the parsed settings ends the
                                // selection.
                                CIO cmdIO = currentPort.findSearchedIO(selectedIO);

                                if (cmdIO == null)
                                {
                                    return;
                                }

                                // Sub-COM entries have no configuration form.
                                if (cmdIO.module.subCOMFlag == true)
                                {
                                    return;
                                }

                                // Clearing quit lets update and config messages for this module
                                // reach its plug-in again.
                                cmdIO.quit = false;

                                // A module whose ID contains the checked series text and whose
                                // autoConfig is off is refused with a notice.
                                if (cmdIO.module.ID.IndexOf("87P") >= 0 && cmdIO.module.autoConfig == false)
                                {
                                    MessageBox.Show(cmdIO.module.ID + " is Auto Config. Disable !Please Enable Auto Config. first.", "Notication");
                                    return;
                                }
                                // timer1 is started at the current Var.maxLooptime if it is not
                                // running, so the plug-in gets updates once it is open.
                                if (!timer1.Enabled)
                                {
                                    timer1.Interval = (int)Var.maxLooptime;
                                    timer1.Enabled = true;
                                    tickLoop = 0;
                                }
                                //show loading form
                                statusBar.Text = "Wait for loading " + cmdIO.module.ID + " ....";
                                Cursor.Current = Cursors.WaitCursor;
                                Cursor.Show();
                                // DoEvents lets the status text and wait cursor paint before the
                                // load, which may take a while.
                                Application.DoEvents();

                                try
                                {
                                    // Only an existing port is reopened if needed, and the plug-in
                                    // takes its timeout from the port's search options.
                                    if (currentPort.existState == (int)ComPortExistance.EXIST)
                                    {
                                        // The port may have been closed by timer1_Tick when no
                                        // plug-ins were running.
                                        if (!currentPort.client._IOPort.IsOpen)
                                        {
                                            currentPort.Open();
                                        }
                                        //Get COM Port Timeout Setting
                                        cmdIO.useTimeout = currentPort.sOption.useTimeout;
                                    }
                                    
                                    // Remote-package modules always return here. They load their
                                    // DLL with offline set to false, or show a notice when no DLL
                                    // is named, and the title is set to the DLL path.
                                    if (cmdIO.module.moduleType == (int)ModuleType.REMOTE_PACKAGE)
                                    {
                                        if (cmdIO.module.moduleDLL == "0" || cmdIO.module.moduleDLL == "" || cmdIO.module.moduleDLL == null)
                                        {
                                            MessageBox.Show("Does not support " + cmdIO.module.ID + " Configuration function", "Notication");
                                        }
                                        else
                                        {
                                            this.Text = LANNOTRA.Platform.GetAppPath() + "\\system\\ioLib\\" + cmdIO.module.moduleDLL + ".dll";
                                            Utility.LoadIO(LANNOTRA.Platform.GetAppPath() + "\\system\\ioLib\\" + cmdIO.module.moduleDLL + ".dll", cmdIO, false);
                                        }

                                        return;
                                    }

                                    // In Setting mode, a load-check failure ends with a specific
                                    // message. Any other code fills basic module info before the
                                    // load continues.
                                    if (cmdIO.operateMode == (int)FunctionMode.Setting)   //Error Message Display
                                    {
                                        switch (cmdIO.loadCheckErrorCode)
                                        {
                                            case (int)LOAD_MODULE_ERROR.NOT_FOUND:
                                                MessageBox.Show("Module not found", "Can not load form");
                                                return;
                                            case (int)LOAD_MODULE_ERROR.NOT_MATCH:
                                                MessageBox.Show("Found [" + cmdIO.module.errID + "] Module unmatched", "Can not load " + cmdIO.module.ID + " form");
                                                return;
                                            case (int)LOAD_MODULE_ERROR.NOT_OPEN:
                                                MessageBox.Show("Port " + cmdIO.usePort.ToString() + " open failed", "Can not load " + cmdIO.module.ID + " form");
                                                return;
                                            case (int)LOAD_MODULE_ERROR.NOT_EXIST_COM:
                                                MessageBox.Show("Port " + cmdIO.usePort.ToString() + " not exist", "Can not load " + cmdIO.module.ID + " form");
                                                return;
                                            default:
                                                Utility.LoadIOBasicInfo(ref cmdIO);
                                                break;
                                        }
                                    }

                                    // Local slot modules switch the backplane to their slot before
                                    // loading. The cast to byte keeps only the low 8 bits of
                                    // slotLocate.
                                    if (cmdIO.slotLocate >= 0 && cmdIO.module.remote8K != true
                                        && cmdIO.module.ru87K != true)
                                    {
                                        LANNOTRA.Platform.ChangeToSlot((byte)cmdIO.slotLocate);
                                    }


                                    // A moduleDLL of "0", empty or null means no configuration DLL
                                    // exists for the module.
                                    if (cmdIO.module.moduleDLL == "0" || cmdIO.module.moduleDLL == "" || cmdIO.module.moduleDLL == null)
                                    {
                                        MessageBox.Show("Does not support " + cmdIO.module.ID + " Configuration function", "Notication");
                                        return;
                                    }
                                    
                                    // This path passes cmdIO.isOffline to LoadIO, whereas the list
                                    // handlers always pass false.
                                    Utility.LoadIO(LANNOTRA.Platform.GetAppPath() + "\\system\\ioLib\\" + cmdIO.module.moduleDLL + ".dll", cmdIO, cmdIO.isOffline);

                                }
                                catch (Exception ex)
                                {
                                    // The cursor is restored and the error raised with the module
                                    // ID; the plug-in is not loaded.
                                    Cursor.Current = current;
                                    EventCenter.Raise(ex.Message, "Load " + cmdIO.module.ID + " UI Failed ");
                                }
                            }
                        }//endif
                    }
                    // Reached only when no return ran inside the block above. After an early
                    // return the flag stays set until timer1_Tick clears it, once five times
                    // Var.maxLooptime has passed.
                    Var.waitFlag = false;
                }
            }
        }

        /// <summary>
        /// 被選中的COM Port設為active
        /// </summary>
        /// <param name="port"></param>
        private void SetActiveCOM(short port)
        {
            // Appends ":*" to the root node of the given port and removes the last two characters
            // from any other root that contains ":*". For example, "COM2:Backplane" becomes
            // "COM2:Backplane:*". The status bar shows currentPort's number, so callers pass
            // currentPort.portNum.
            if (treeV.Nodes.Count > 0)
            {
                foreach (TreeNode node in treeV.Nodes)
                {
                    //如果為目的node，設定為目前node
                    string[] pS = node.Text.Split(':');
                    // Same "COMn" prefix parsing as AddCOMNode. A root text without that prefix
                    // throws here.
                    if (Convert.ToInt16(pS[0].Substring(3)) == port)
                    {
                        if (node.Text.IndexOf(":*") < 0)
                        {
                            node.Text = node.Text + ":*";
                        }
                        statusBar.Text = "COM" + currentPort.portNum.ToString();
                    }
                    else
                    {
                        if (node.Text.IndexOf(":*") >= 0)
                        {
                            // Removes the last two characters, which is the marker only when ":*"
                            // is at the end of the text, as this method always appends it.
                            node.Text = node.Text.Substring(0, node.Text.Length - 2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes every root node and its module children; the pool and searchIOList are
        /// untouched.
        /// </summary>
        private void ClearCOMNode()
        {
            //Clear Tree view
            if (treeV.Nodes != null)
            {
                treeV.Nodes.Clear();
            }
        }

        /// <summary>
        /// With an empty tree, adds one root per pooled port in pool order, and the first becomes
        /// currentPort and previousPort, activated and marked ":*". With an existing tree, adds
        /// roots only for pooled ports that have none, and leaves currentPort and the markers
        /// unchanged.
        /// </summary>
        private void LoadClientCOMNode()
        {

            if (treeV.Nodes.Count == 0)
            {
                if (ClientPool.clientList.Count > 0)
                {                    
                    int cnt = 0;
                    //遍尋所有ClientPool中的client port
                        foreach (ClientPort client in ClientPool.clientList)
                        {
                            //判斷是否為backplane port
                            if (client.backplaneCom)
                            {
                                rootNode = new TreeNode();
                                // cnt counts every pooled port, so only the first pooled port,
                                // backplane or not, becomes the active one.
                                if (cnt == 0)
                                {
                                    //使直接點選不同node，不會連同其他程式直接、自行執行無refresh
                                    currentPort = ClientPool.GetClientPort(client.portNum);
                                    currentPort.sOption.activated = true;
                                    previousPort = currentPort;
                                    rootNode.Text = "COM" + client.portNum.ToString() + ":" + "Backplane" + ":*";

                                }
                                else
                                {
                                    rootNode.Text = "COM" + client.portNum.ToString() + ":" + "Backplane";
                                }
                                //TreeView增加node
                                treeV.Nodes.Add(rootNode);
                            }
                            else
                            {
                                rootNode = new TreeNode();

                                if (cnt == 0)
                                {
                                    //使直接點選不同node，不會連同其他程式直接、自行執行無refresh
                                    currentPort = ClientPool.GetClientPort(client.portNum);    
                                    currentPort.sOption.activated = true;
                                    previousPort = currentPort;
                                    rootNode.Text = "COM" + client.portNum.ToString() + ":*";
                                    
                                }
                                else
                                {
                                    rootNode.Text = "COM" + client.portNum.ToString();
                                }
                                //TreeView增加node
                                treeV.Nodes.Add(rootNode);
                            }
                            cnt++;
                        }
                }
            }
            else//有node的資訊
            {
                // Port numbers are compared through the same "COMn" prefix parse, so an existing
                // root is never duplicated.
                foreach (ClientPort client in ClientPool.clientList)
                {
                    bool isExist = false;
                    foreach (TreeNode node in treeV.Nodes)
                    {
                        string[] pS = node.Text.Split(':');
                        if (Convert.ToInt16(pS[0].Substring(3)) == client.portNum)
                        {
                            isExist = true;
                            break;
                        }
                    }

                    if (!isExist)
                    {
                        //判斷是否為backplane port
                        if (client.backplaneCom)
                        {
                            rootNode = new TreeNode();
                            rootNode.Text = "COM" + client.portNum.ToString() + ":" + "Backplane";
                            //TreeView增加node
                            treeV.Nodes.Add(rootNode);
                        }
                        else
                        {
                            rootNode = new TreeNode();
                            rootNode.Text = "COM" + client.portNum.ToString();
                            //TreeView增加node
                            treeV.Nodes.Add(rootNode);
                        }
                    }
                }     
            }            
        }

        /// <summary>
        /// Overload that takes the port from IOAPI.pacPortList instead of ClientPool, labels
        /// backplane ports from isBackplaneCOM, and skips ports that already have a root node.
        /// </summary>
        private void AddCOMNode(short port)
        {
            //加入treeview
            if (IOAPI.pacPortList.Count > 0)
            {
                foreach (pacCOM com in IOAPI.pacPortList)
                {
                    if (com.portNum == port)
                    {
                        //檢查node是否存在
                        bool isExist = false;
                        foreach (TreeNode node in treeV.Nodes)
                        {
                            string[] pS = node.Text.Split(':');
                            if (Convert.ToInt16(pS[0].Substring(3)) == com.portNum)
                            {
                                isExist = true;
                                break;
                            }
                        } 

                        if (!isExist)
                        {
                            //node
                            rootNode = new TreeNode();

                            // Only the backplane label is added here; no open-failure or not-exist
                            // suffix is applied.
                            if (com.isBackplaneCOM)
                            {
                                rootNode.Text = "COM" + com.portNum.ToString() + ":" + "Backplane";
                            }
                            else
                            {
                                rootNode.Text = "COM" + com.portNum.ToString();
                            }
                            //TreeView增加node
                            treeV.Nodes.Add(rootNode);
                        }                        
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first root whose text contains "COM" followed by the port number, or null
        /// when none does.
        /// </summary>
        private TreeNode GetCOMNode(short port)
        {
            //被選中Node值
            foreach (TreeNode node in treeV.Nodes)
            {
                if (node.Text.IndexOf("COM" + port.ToString()) >= 0)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Clears lstV and removes module children only under currentPort's root, so other ports
        /// keep their tree children. currentPort must be set whenever the tree has nodes.
        /// </summary>
        private void ResetSearchNode()
        {
            //直接refresh
            if (treeV.Nodes.Count > 0)
            {
                ClearLstV();
                foreach (TreeNode node in treeV.Nodes)
                {
                    // Only roots starting with "COM" are parsed; the break stops at the first
                    // match.
                    if (node.Text.Substring(0, 3) == "COM")
                    {
                        string[] pS = node.Text.Split(':');
                        if (Convert.ToInt16(pS[0].Substring(3)) == (int)currentPort.portNum)
                        {
                            node.Nodes.Clear();                            
                            break;
                        }
                    }
                }
            }
        }
        //Handle Event  Message FOR IO Update Event for Update Data
        private void OnIOUpdateMessageEvent(CIO io, string msg)
        {
            // Forwards an update message to every open plug-in whose CIO matches the source on
            // port, baud, module ID, protocol, address, checksum, parity, data bits, stop bits and
            // slot. Nothing is forwarded while io.quit is set. An exception is written to the log
            // with the module ID and message and is not rethrown.
            try
            {
                if (!io.quit)
                {
                if (Utility.objList.Count > 0)
                {
                    foreach (IPlugin plugObj in Utility.objList)
                    {
                        CIO plugObjIO = plugObj.GetIO();
                        // All ten fields must be equal, so two plug-ins for identical modules at
                        // the same address would both receive the message.
                        if (plugObjIO.usePort == io.usePort && plugObjIO.useBaudrate == io.useBaudrate &&
                            plugObjIO.module.ID == io.module.ID && plugObjIO.useProtocol == io.useProtocol &&
                            plugObjIO.netAddress == io.netAddress && plugObjIO.useChecksum == io.useChecksum &&
                            plugObjIO.useParity == io.useParity && plugObjIO.useDataBit == io.useDataBit &&
                            plugObjIO.useStopBit == io.useStopBit && plugObjIO.slotLocate == io.slotLocate)
                        {
                                plugObj.OnUpdateMessage(msg);                            
                        }
                    }
                }}
            }
            catch (System.Exception)
            {
                // The module ID and message are logged so the dropped message can be traced.
                Document.TLog("Exception", io.module.ID + "," + msg);
            }
        }

        //Handle Event  Message FOR IO Configuration Event for Update Data
        private void OnIOConfigEvent(CIO io, int grade, string title, string message)
        {
            // Routes a configuration event (grade, title, message) to the matching plug-ins using
            // the same ten-field match and the same quit check as OnIOUpdateMessageEvent.
            try
            {
                if (!io.quit)
                {
                if (Utility.objList.Count > 0)
                {
                    foreach (IPlugin plugObj in Utility.objList)
                    {
                        CIO plugObjIO = plugObj.GetIO();
                        if (plugObjIO.usePort == io.usePort && plugObjIO.useBaudrate == io.useBaudrate &&
                            plugObjIO.module.ID == io.module.ID && plugObjIO.useProtocol == io.useProtocol &&
                            plugObjIO.netAddress == io.netAddress && plugObjIO.useChecksum == io.useChecksum &&
                            plugObjIO.useParity == io.useParity && plugObjIO.useDataBit == io.useDataBit &&
                            plugObjIO.useStopBit == io.useStopBit && plugObjIO.slotLocate == io.slotLocate)
                        {
                            plugObj.OnConfigEvent(grade, title, message);                            
                        }
                    }
                }}
            }
            catch (System.Exception)
            {
                // The log line carries every argument of the dropped event, comma-separated.
                Document.TLog("Exception", io.module.ID + "," + grade.ToString() + "," + title + "," + message);
            }
        }

        //Exception Event Handler Message
        private void OnExceptionMessage(string exceptionSource, string msg)
        {
            if (Utility.objList.Count > 0)
            {
                foreach (IPlugin plugObj in Utility.objList)
                {
                }
            }         
        }

        /// <summary>
        /// When Var.usingRU is set, each tick only clears Var.waitFlag and records the time.
        /// Otherwise, while Var.waitFlag is clear, each tick serves one plug-in: online plug-ins
        /// update if CanUpdate is true and they are not stopped, offline ones always update, and a
        /// plug-in is shut down and removed when CanShutDown is true or stopUpdate is set.
        /// Var.canUpdate is false during the pass.
        /// </summary>
        private void timer1_Tick(object sender, System.EventArgs e)
        {
            // In this mode plug-ins are not updated from here at all.
            if (Var.usingRU)
            {
                Var.waitFlag = false;
                updateTicks = hTimer.GetTicks();
            }
            else
            {
                if (!Var.waitFlag)
                {
                    // Var.canUpdate is false while a plug-in is being served and is set true again
                    // afterwards.
                    Var.canUpdate = false;
                    if (Utility.objList.Count > 0)
                    {
                        // Keeps the index inside a list that shrank, e.g. three plug-ins with
                        // updateIndex 2, where one is removed, leave two, so the index drops to 1.
                        if (updateIndex >= Utility.objList.Count-1)
                        {
                            updateIndex = Utility.objList.Count-1;
                        }
                        IPlugin plugObj = Utility.objList[updateIndex];
                        CIO io = plugObj.GetIO();

                        // Offline plug-ins skip the failure and loop-time checks below and are
                        // updated on every turn.
                        if (!io.isOffline)
                        {
                            // Ten or more failed updates stop the module, and the removal step
                            // below shuts its plug-in down in this same tick.
                            if (io.failedCnt >= 10)
                            {
                                io.stopUpdate = true;
                            }

                            //Update Max looptime 
                            if (io.oneLoopTime > Var.maxLooptime)
                            {
                                // The timer slows to the slowest plug-in's loop time plus 100,
                                // e.g. a 350 loop time gives 450 ms. Var.maxLooptime returns to
                                // 100 after each full round, while timer1.Interval keeps its last
                                // value until raised again.
                                Var.maxLooptime = io.oneLoopTime + 100;
                                timer1.Interval = (int)Var.maxLooptime;
                            }
                            if (plugObj.CanUpdate() && io.stopUpdate == false)
                            {
                                plugObj.Update();
                                Application.DoEvents();
                            }    
                        }//isOffline
                        else
                        {
                            // Offline plug-ins are updated regardless of CanUpdate.
                            plugObj.Update();
                            Application.DoEvents();
                        }
                        
                        // Remove from plug-in list
                        if (plugObj.CanShutDown() || io.stopUpdate == true)
                        {
                            io.stopUpdate = false;
                            io.hasFinishFirstUpdate = false;
                            // plugRemoved ensures Shutdown and RemovePlugIn run only once per CIO
                            // even if it is still reached on later ticks.
                            if (io.plugRemoved == false)
                            {
                                // In debug mode the module's command pool is saved before
                                // shutdown: the Modbus pool for a useProtocol of 1 or more,
                                // otherwise the other pool.
                                if (Utility.Debug)
                                {
                                    if (io.useProtocol >= 1)
                                    {
                                        if (!io.hasModbusTable)
                                        {
                                            io.SaveModbusPool(true, false);
                                            
                                        }
                                        else
                                        {
                                            io.SaveModbusPool(true, false);
                                        }
                                    }
                                    if (io.useProtocol < 1)
                                    {
                                        io.SaveDCONPool(true, false);
                                    }
                                }
                                plugObj.Shutdown();
                                Utility.RemovePlugIn(io);
                                io.plugRemoved = true;
                            }                        
                        }
                        
                        // The index moves on even after a removal; the clamp at the next tick
                        // keeps it in range.
                        tickLoop++;
                        updateIndex++;
                        if( updateIndex >= Utility.objList.Count)
                        {
                            // After the last plug-in in the list, the round restarts at 0 and the
                            // loop-time maximum is reset.
                            Var.maxLooptime = 100;
                            updateIndex = 0;
                        }
                        hTimer.GetTicks();


                        // Only the second reading is stored as the time of this pass.
                        updateTicks = hTimer.GetTicks();

                    }
                    else if (tickLoop > Utility.objList.Count)
                    {
                        // With no plug-ins left, the first pass after any earlier pass closes
                        // currentPort and restarts the count.
                        if (currentPort.opened)
                        {
                            currentPort.Close();
                            tickLoop = 0;
                        }
                    }

                    Var.canUpdate = true;
                }
                else
                {
                    // If Var.waitFlag stays set longer than five times Var.maxLooptime in hTimer
                    // ticks, it is cleared so updates resume.
                    if ((hTimer.GetTicks() - updateTicks) > Var.maxLooptime * 5)
                    {
                        Var.waitFlag = false;
                        updateTicks = hTimer.GetTicks();
                    }

                }
                // Var.canUpdate is also set true when the pass was skipped because Var.waitFlag
                // was set.
                Var.canUpdate = true;
            }

            // Intervals below 100 are written to the debug log on every tick.
            if (timer1.Interval < 100)
            {
                Document.TLog("Debug", timer1.Interval.ToString());
            }
        }
        #endregion

        #region Search
        #region AddIOToNode
        /// <summary>
        /// Makes the searched module's port currentPort, finds that port's root node, builds a
        /// settings suffix and adds a child whose text treeV_AfterSelect can parse back. If no root
        /// matches the port, rootNode keeps its previous value and the child goes there.
        /// </summary>
        private void AddIOToNode(CIO searchedIO)
        {
            // Selection, progress and search-done handling all act on currentPort afterwards, so a
            // module from another port switches the active port.
            currentPort = ClientPool.GetClientPort(searchedIO.usePort);

            //Get node by port number
            foreach (TreeNode node in treeV.Nodes)
            {
                string[] pS = node.Text.Split(':');
                // Same "COMn" prefix parsing; the break keeps the first matching root.
                if (Convert.ToInt16(pS[0].Substring(3)) == searchedIO.usePort)
                {
                    rootNode = node;
                    break;
                }
            }
            
            // Starts empty, so a Setting-mode module with an unlisted load-check code keeps an
            // empty node text.
            TreeNode subNode = new TreeNode("");
            string nodeStr = string.Empty;
            // On a backplane port, backplanePort is updated so ShowSearchIO uses the backplane row
            // layout for its modules.
            if (currentPort.backplaneCom)
            {
                backplanePort = currentPort.portNum;
                if (searchedIO.module.moduleType == (int)ModuleType.REMOTE_PACKAGE)
                {
                    // Remote packages get dashes, e.g. slot 10 gives ":SA:-:-:-:API", which
                    // AfterSelect recognises by the "-" baud field.
                    nodeStr = string.Format(":S{0:X1}:{1}:{2}:{3}:{4}", searchedIO.slotLocate, "-", "-", "-", "API");
                }
                else
                {
                    // e.g. slot 3, baud index 9, checksum 0, parity text "N81", protocol 0 give
                    // ":S3:9:0:N81:0".
                    nodeStr = string.Format(":S{0:X1}:{1:X1}:{2}:{3}:{4}", searchedIO.slotLocate,
                                                                searchedIO.useBaudrate,
                                                                searchedIO.useChecksum,
                                                                Var.parityFormatStr[searchedIO.parityIndex],
                                                                searchedIO.useProtocol);
                }
            }
            else
            {
                // Non-backplane modules put the address first as two hex digits, e.g. address 31
                // gives ":1F:9:0:N81:0".
                nodeStr = string.Format(":{0:X2}:{1:X1}:{2}:{3}:{4}", searchedIO.netAddress,
                                                            searchedIO.useBaudrate,
                                                            searchedIO.useChecksum,
                                                            Var.parityFormatStr[searchedIO.parityIndex],
                                                            searchedIO.useProtocol);
            }  
            

            //Normal Node Information       
            if (searchedIO.module.ru87K || searchedIO.module.remote8K)
            {
                // ru87K modules, and remote8K modules that are neither REMOTE nor REMOTE_PAC,
                // become grandchildren under the root's last child. That child must exist, or
                // indexing cnt - 1 throws.
                if (searchedIO.module.ru87K || (searchedIO.module.remote8K && searchedIO.module.moduleType != (int)ModuleType.REMOTE && searchedIO.module.moduleType != (int)ModuleType.REMOTE_PAC))
                {
                    // The last child is the most recently added carrier module, so nested modules
                    // go under whichever module was added just before them.
                    int cnt = rootNode.Nodes.Count;
                    TreeNode sNode = new TreeNode();
                    sNode.Text = " -" + searchedIO.module.Aliases;
                    // In Load mode the node shows its settings, with ":Not support" appended when
                    // the module is not supported.
                    if (searchedIO.operateMode == (int)FunctionMode.Load)
                    {
                        if (searchedIO.supportStatus)
                        {
                            sNode.Text = " -" + searchedIO.module.Aliases + nodeStr;
                        }
                        else
                        {
                            sNode.Text = " -" + searchedIO.module.Aliases + nodeStr + ":Not support";
                        }
                    }
                    else
                    {
                        // In Setting mode the node shows a load-check message from Var, with the
                        // error ID or port number for the mismatch and port cases.
                        switch (searchedIO.loadCheckErrorCode)
                        {

                            case 0:
                                sNode.Text = " -" + searchedIO.module.Aliases + nodeStr + ":" + Var.msg_loadError0;
                                break;
                            case (int)LOAD_MODULE_ERROR.NOT_EXIST:
                                sNode.Text = " -" + searchedIO.module.Aliases + nodeStr + ":" + Var.msg_loadError1;
                                break;
                            case (int)LOAD_MODULE_ERROR.NOT_FOUND:
                                sNode.Text = " -" + searchedIO.module.Aliases + nodeStr + ":" + Var.msg_loadError2;
                                break;
                            case (int)LOAD_MODULE_ERROR.NOT_MATCH:                            
                                sNode.Text = " -" + searchedIO.module.Aliases + nodeStr + ":[" + searchedIO.module.errID + "]" + Var.msg_loadError3;
                                break;                            
                            case (int)LOAD_MODULE_ERROR.NOT_OPEN:
                                sNode.Text = " -" + searchedIO.module.Aliases + nodeStr + ":Port " + searchedIO.usePort.ToString() + " " + Var.msg_loadError4;
                                break;                            
                            case (int)LOAD_MODULE_ERROR.NOT_EXIST_COM:
                                sNode.Text = " -" + searchedIO.module.Aliases + nodeStr + ":" + "Port " + searchedIO.usePort.ToString() + " " + Var.msg_loadError5;
                                break;
                        }


                    }
                    // Added one level down so the node text starts with " -" and AfterSelect looks
                    // up through the parent.
                    rootNode.Nodes[cnt - 1].Nodes.Add(sNode);                    
                }
                else
                {
                    // REMOTE and REMOTE_PAC remote8K modules get a direct child with a type suffix
                    // and no settings, so selecting one stops at the short-node check.
                    subNode.Text = " -" + searchedIO.module.Aliases + "(87K)";
                    rootNode.Nodes.Add(subNode);
                }
            }
            else
            {
                // Sub-COM modules show ":RS-232" when supported and ":Not support" otherwise, with
                // no settings.
                if (searchedIO.module.subCOMFlag)
                {
                    if (searchedIO.supportStatus)
                    {
                        subNode.Text = searchedIO.module.Aliases + ":RS-232";
                    }
                    else
                    {
                        subNode.Text = searchedIO.module.Aliases + ":Not support";
                    }
                    rootNode.Nodes.Add(subNode);
                }
                else
                {
                    // Ordinary modules follow the same Load and Setting text rules as nested
                    // modules, but without the " -" prefix.
                    if (searchedIO.operateMode == (int)FunctionMode.Load)
                    {
                        if (searchedIO.supportStatus)
                        {
                            subNode.Text = searchedIO.module.Aliases + nodeStr;
                        }
                        else
                        {
                            subNode.Text = searchedIO.module.Aliases + nodeStr + ":Not support";
                        }
                    }                
                    else
                    {
                        // Codes not listed leave the empty text set at creation.
                        switch (searchedIO.loadCheckErrorCode)
                        {

                            case 0:
                                subNode.Text = searchedIO.module.Aliases + nodeStr + ":" + Var.msg_loadError0;
                                break;
                            case (int)LOAD_MODULE_ERROR.NOT_EXIST:
                                subNode.Text = searchedIO.module.Aliases + nodeStr + ":" + Var.msg_loadError1;
                                break;
                            case (int)LOAD_MODULE_ERROR.NOT_FOUND:
                                subNode.Text = searchedIO.module.Aliases + nodeStr + ":" + Var.msg_loadError2;
                                break;
                            case (int)LOAD_MODULE_ERROR.NOT_MATCH:
                                subNode.Text = searchedIO.module.Aliases + nodeStr + ":[" + searchedIO.module.errID + "]" + Var.msg_loadError3;
                                break;                                
                            case (int)LOAD_MODULE_ERROR.NOT_OPEN:
                                subNode.Text = searchedIO.module.Aliases + nodeStr + ":" + "Port " + searchedIO.usePort.ToString() + " " + Var.msg_loadError4;
                                break;                            
                            case (int)LOAD_MODULE_ERROR.NOT_EXIST_COM:
                                subNode.Text = searchedIO.module.Aliases + nodeStr + ":" + "Port " + searchedIO.usePort.ToString() + " " + Var.msg_loadError5;
                                break;
                        }



                    }
                    // Every ordinary module is added directly under its port root.
                    rootNode.Nodes.Add(subNode);
                }
            }
        }
        #endregion

        /// <summary>
        /// Turns a search progress event into a bar value and a status line, storing both in
        /// pStruct and raising searchingProgressFlag. The controls are left to searchTimer_Tick. It
        /// reads currentPort.backplaneCom, so currentPort must be set.
        /// </summary>
        private void OnSearchChangeEvent(SearchComportOption option, CIO io)
        {
            string statusText = string.Empty;
            string baudS = string.Empty;
            string parityStr = string.Empty;
            string checksumStr = string.Empty;
            string protocolStr = string.Empty;
            string addrS = string.Empty;

            searchingProgressFlag = true;
            #region create searching status string
            // The status line pads each field: port to 10, address, baud, checksum and protocol to
            // 20, and parity to 12 characters.
            statusText = ("COM:" + option.portNumber.ToString()).PadRight(10, ' ');
            protocolStr = Var.protocolStr[io.useProtocol].PadRight(20, ' ');
            parityStr = Var.parityS[io.parityIndex].PadRight(12, ' ');
            baudS = "Baud Rate:" + Var.BaudRateSelection[io.useBaudrate].ToString();
            baudS = baudS.PadRight(20, ' ');
            addrS = "Address:" + io.netAddress.ToString() + string.Format("[{0:X2}h]", io.netAddress);
            addrS = addrS.PadRight(20, ' ');

            // On a backplane port the bar shows the slot being probed, and the status line names
            // the slot instead of the address.
            if (io.slotLocate >= 0 && currentPort.backplaneCom)
            {
                pStruct.val = (int)io.slotLocate;
                statusText = statusText + " || Slot:" + io.slotLocate.ToString() + string.Format("[{0:X2}h]", io.slotLocate); ;
            }
            else
            {
                // Otherwise the bar shows the address plus 1, capped at 255, e.g. address 31 gives
                // 32. At the cap the status line starts with the address only, without the port.
                if ((io.netAddress + 1) > 255)
                {
                    pStruct.val = 255;
                    statusText = addrS;
                }
                else
                {
                    pStruct.val = io.netAddress + 1;
                    statusText = statusText + addrS;
                }            
            }
            // e.g. port 3, address 31 gives "COM:3" padded, then "Address:31[1Fh]" padded, then
            // the baud, parity, checksum and protocol fields.
            statusText = statusText + baudS + parityStr;
            // Checksum text comes from Var.checksumStr at the module's checksum index, padded to
            // 20 before the protocol.
            checksumStr = "Checksum:" + Var.checksumStr[io.useChecksum];
            statusText = statusText + checksumStr.PadRight(20) + protocolStr;
            //creat search statud information
            pStruct.statusStr = statusText;
            #endregion
        }



        #region Search Actions
        /// <summary>
        /// searchTimer polls every 10 ms while a search runs.
        /// </summary>
        private void StartSearchTimer()
        {
            // Enabled is set before Interval, so the timer is already running when its interval
            // changes to 10 ms.
            searchTimer.Enabled = true;
            searchTimer.Interval = 10;
        }

        /// <summary>
        /// Stops polling. When searchedStopped is set it also writes "Search Stopped" and sets
        /// searchFinished; StopSearch sets searchedStopped before calling here, so that path always
        /// marks the search finished.
        /// </summary>
        private void StopSearchTimer()
        {
            this.searchTimer.Enabled = false;
            //解決當停止搜尋後，searching control會尚未搜尋完成，導致搜尋過程未結束
            if (searchedStopped)
            {
                // searchFinished is set here because a stopped search may never raise its done
                // event.
                statusBar.Text = "Search Stopped";
                searchFinished = true;
                searchTimer.Enabled = false;
            }
        }

        /// <summary>
        /// Each tick copies pending progress to the controls and shows at most one module from
        /// currentPort.searchIOList whose hasShow is false, as both a list row and a tree node.
        /// Five waiting modules therefore take five ticks. On the first tick that finds
        /// searchFinished set, it writes "Search Finished", sets searchedStopped and disables
        /// itself.
        /// </summary>
        private void searchTimer_Tick(object sender, EventArgs e)
        {
            // Placeholder CIO; it is used only if an unshown module is found in this tick.
            CIO searchIO = new CIO();
            // Progress is copied only when a new event arrived since the last tick.
            if (searchingProgressFlag)
            {
                pBar.Value = pStruct.val;
                statusBar.Text = pStruct.statusStr;
                searchingProgressFlag = false;
            }

            // Cleared each tick so a module is shown only if one is found in this tick.
            searchedIOFlag = false;

            // Search results are read from currentPort only.
            if (currentPort != null)
            {
                //find I/0 which not show
                foreach (CIO io in currentPort.searchIOList)
                {
                    if (!io.hasShow)
                    {
                        searchIO = io;
                        searchedIOFlag = true;
                        break;
                    }
                }

                // The row is added before the tree node; ShowSearchIO sets hasShow, so the same
                // module is not picked on the next tick.
                if (searchedIOFlag)
                {
                    ShowSearchIO(searchIO, (int)IOListenEvent.ADDIO);
                    AddIOToNode(searchIO);
                    searchedIOFlag = false;
                }
            }

            // The tick that sees the search finished still shows one module before stopping.
            if (searchFinished)
            {
                statusBar.Text = "Search Finished";
                searchedStopped = true;
                this.searchTimer.Enabled = false;
            }
        }

        /// <summary>
        /// Adds one lstV row for the module unless hasShow is set, then sets hasShow. It also
        /// builds a ';'-joined record: port, row text, address or slot, baud, checksum, format,
        /// kind, tag, firmware and supportedProtocol. The record is stored in searchedInfoStr,
        /// which SaveSearchMap writes to the .txt. The row status is not part of the record.
        /// </summary>
        private void ShowSearchIO(CIO searchedIO, int mode)
        {
            // hasShow prevents duplicate rows; callers that redraw rows clear it first.
            if (searchedIO.hasShow)
                return;
            searchedIO.hasShow = true;
            //每次加入IO module在的Port
            string searchedInfo = "COM" + searchedIO.usePort.ToString();

            //Sub Item information
            if (searchedIO.usePort == backplanePort)
            {
                
                // listIndex is the new row's index; sub-items are appended to that row below.
                int listIndex = lstV.Items.Count ;   
                
                //creat list item
                ListViewItem lstViewItem = new ListViewItem();
                 // Backplane rows show the module ID, while other rows show the alias.
                 lstViewItem.Text = searchedIO.module.ID;
                                      
                searchedInfo = searchedInfo + ";" + lstViewItem.Text;

                lstV.Items.Add(lstViewItem);                                

                #region Write Search IO Configuration Information
                ListViewItem.ListViewSubItem subItem;
                subItem = new ListViewItem.ListViewSubItem();

                // Slot rows show "SlotN", but sub-COM modules on a slot show their address as
                // decimal with hex, e.g. "31[1Fh]".
                if (searchedIO.slotLocate != -1)
                {
                    if (searchedIO.module.subCOMFlag)
                    {
                        subItem.Text = string.Format("{0}[{1:X}h]", searchedIO.netAddress, searchedIO.netAddress);
                    }
                    else
                    {
                        subItem.Text = string.Format("Slot{0}", searchedIO.slotLocate);
                    }
                }
                else
                {
                    // Modules without a slot show their address in the same decimal and hex form.
                    subItem.Text = string.Format("{0}[{1:X}h]", searchedIO.netAddress, searchedIO.netAddress);
                }

                lstV.Items[listIndex].SubItems.Add(subItem);

                searchedInfo = searchedInfo + ";" + subItem.Text;

                //baudrate
                if (searchedIO.module.moduleType == (int)ModuleType.REMOTE_PACKAGE || searchedIO.module.subCOMFlag)
                {
                    // Remote packages and sub-COM modules fill the baud, checksum and format
                    // columns with "-".
                    subItem = new ListViewItem.ListViewSubItem();
                    subItem.Text = "-";
                    searchedInfo = searchedInfo + ";" + subItem.Text;
                    lstV.Items[listIndex].SubItems.Add(subItem);

                    subItem = new ListViewItem.ListViewSubItem();
                    subItem.Text = "-";
                    lstV.Items[listIndex].SubItems.Add(subItem);
                    searchedInfo = searchedInfo + ";" + subItem.Text;

                    subItem = new ListViewItem.ListViewSubItem();
                    subItem.Text = "-";
                    lstV.Items[listIndex].SubItems.Add(subItem);
                    searchedInfo = searchedInfo + ";" + subItem.Text;
                }
                else
                {
                    // Baud text comes from Var.BaudRateSelection at the module's baud index.
                    subItem = new ListViewItem.ListViewSubItem();
                    subItem.Text = Var.BaudRateSelection[searchedIO.useBaudrate].ToString();                       
                    lstV.Items[listIndex].SubItems.Add(subItem);
                    searchedInfo = searchedInfo + ";" + subItem.Text;

                    subItem = new ListViewItem.ListViewSubItem();
                    subItem.Text = Var.checksumStr[searchedIO.useChecksum];
                    searchedInfo = searchedInfo + ";" + subItem.Text;
                    lstV.Items[listIndex].SubItems.Add(subItem);

                    subItem = new ListViewItem.ListViewSubItem();
                    // Format text is chosen from parity and stop bits: no parity with 1 stop bit
                    // gives parityS[0], no parity with another stop bit parityS[1], parity 1
                    // parityS[3] and parity 2 parityS[2].
                    if (searchedIO.useParity == 0)
                    {
                        if (searchedIO.useStopBit == 1)
                        {
                            subItem.Text = Var.parityS[0];
                            lstV.Items[listIndex].SubItems.Add(subItem);
                        }
                        else
                        {
                            subItem.Text = Var.parityS[1];
                            lstV.Items[listIndex].SubItems.Add(subItem);
                        }
                    }
                    else if (searchedIO.useParity == 1)
                    {
                        subItem.Text = Var.parityS[3];
                        lstV.Items[listIndex].SubItems.Add(subItem);
                    }
                    else if (searchedIO.useParity == 2)
                    {
                        subItem.Text = Var.parityS[2];
                        lstV.Items[listIndex].SubItems.Add(subItem);
                    }
                    searchedInfo = searchedInfo + ";" + subItem.Text;
                }

                subItem = new ListViewItem.ListViewSubItem();
                // Kind is "Slot I/O" for slotted modules, "RS-232" for sub-COM modules and "Remote
                // I/O" otherwise.
                if (searchedIO.slotLocate != -1)
                {
                    subItem.Text = "Slot I/O";
                }
                else if (searchedIO.module.subCOMFlag)
                {
                    subItem.Text = "RS-232";
                }
                else
                {
                    subItem.Text = "Remote I/O";
                }

                searchedInfo = searchedInfo + ";" + subItem.Text;
                lstV.Items[listIndex].SubItems.Add(subItem);

                subItem = new ListViewItem.ListViewSubItem();
                // IDs starting "80", "81", "90" or "91" get an "[API]" tag; others get their
                // protocol name in brackets, then the module description.
                if (searchedIO.module.ID.Substring(0, 2) == "80" || searchedIO.module.ID.Substring(0, 2) == "81")
                {
                    subItem.Text = "[API]" + searchedIO.module.ioDescr;
                }
                else if (searchedIO.module.ID.Substring(0, 2) == "90" || searchedIO.module.ID.Substring(0, 2) == "91")
                {
                    subItem.Text = "[API]" + searchedIO.module.ioDescr;
                }
                else
                {
                    subItem.Text = "[" + Var.protocolStr[searchedIO.useProtocol] + "]" + searchedIO.module.ioDescr;
                }
                lstV.Items[listIndex].SubItems.Add(subItem);

                searchedInfo = searchedInfo + ";" + subItem.Text;

                //comment
                searchedInfo = searchedInfo + ";" + searchedIO.module.Firmware + ";" + searchedIO.supportedProtocol.ToString();


                //status
                subItem = new ListViewItem.ListViewSubItem();

                // Load mode shows support status; Setting mode shows the load-check result.
                if (searchedIO.operateMode == (int)FunctionMode.Load)
                {
                    if (searchedIO.supportStatus)
                    {
                        subItem.Text = "Supported";
                    }
                    else
                    {
                        subItem.Text = "Not Support";
                    }
                }
                else
                {
                    // Mismatch rows include the error ID, and port errors include the port number.
                    switch (searchedIO.loadCheckErrorCode)
                    {

                        case 0:
                            subItem.Text = Var.msg_loadError0;                            
                            break;
                        case (int)LOAD_MODULE_ERROR.NOT_EXIST:
                            subItem.Text = Var.msg_loadError1;                        
                            break;
                        case (int)LOAD_MODULE_ERROR.NOT_FOUND:
                            subItem.Text = Var.msg_loadError2;                        
                            break;
                        case (int)LOAD_MODULE_ERROR.NOT_MATCH:
                            subItem.Text = "[" + searchedIO.module.errID + "]" + Var.msg_loadError3;                        
                            break;                            
                        case (int)LOAD_MODULE_ERROR.NOT_OPEN:
                            subItem.Text = "Port " + searchedIO.usePort.ToString() + " " + Var.msg_loadError4;
                            break;                            
                        case (int)LOAD_MODULE_ERROR.NOT_EXIST_COM:
                            subItem.Text = "Port " + searchedIO.usePort.ToString() + " " + Var.msg_loadError5;
                            break;
                    }
                }
                #endregion

                // The status column is added last and is not appended to the stored record.
                lstV.Items[listIndex].SubItems.Add(subItem);
            }
            else
            {
                // Non-backplane layout: remote modules get a " -" prefix and a type suffix, and
                // others show their alias.
                int listIndex = lstV.Items.Count ;   

                ListViewItem lstViewItem = new ListViewItem();
                //Add module information to treeview and listview
                if (searchedIO.module.ru87K || searchedIO.module.remote8K)
                {
                    // ru87K modules take no suffix. remote8K modules take a suffix by module type,
                    // and any other remote8K type leaves the row text empty.
                    if (searchedIO.module.ru87K)
                    {
                        lstViewItem.Text = " -" + searchedIO.module.Aliases;
                    }
                    else if (searchedIO.module.remote8K && searchedIO.module.moduleType == (int)ModuleType.REMOTE)
                    {
                        lstViewItem.Text = " -" + searchedIO.module.Aliases + "(87K)";
                    }
                    else if (searchedIO.module.remote8K && searchedIO.module.moduleType == (int)ModuleType.REMOTE_PAC)
                    {
                        lstViewItem.Text = " -" + searchedIO.module.Aliases + "(8K)";
                    }
                }
                else
                {
                    // Plain modules show their alias, the same text used at the start of their
                    // tree node.
                    lstViewItem.Text = searchedIO.module.Aliases;
                }
                lstV.Items.Add(lstViewItem);

                searchedInfo = searchedInfo + ";" + lstViewItem.Text;

                #region Write Search IO Configuration Information

                ListViewItem.ListViewSubItem subItem;
                subItem = new ListViewItem.ListViewSubItem();

                // Slotted ru87K modules show their address with two hex digits; other slotted
                // modules show "SlotN".
                if (searchedIO.slotLocate != -1)
                {
                    if (searchedIO.module.ru87K)
                    {
                        subItem.Text = string.Format("{0}[{1:X2}h]", searchedIO.netAddress, searchedIO.netAddress);
                    }
                    else
                    {
                        subItem.Text = string.Format("Slot{0}", searchedIO.slotLocate);
                    }
                }
                else
                {
                    subItem.Text = string.Format("{0}[{1:X2}h]", searchedIO.netAddress, searchedIO.netAddress);
                }

                lstV.Items[listIndex].SubItems.Add(subItem);

                searchedInfo = searchedInfo + ";" + subItem.Text;

                //baudrate
                if (searchedIO.module.moduleType == (int)ModuleType.REMOTE_PACKAGE)
                {
                    // Only remote packages get "-" columns here; sub-COM modules are not
                    // special-cased in this layout.
                    subItem = new ListViewItem.ListViewSubItem();
                    subItem.Text = "-";
                    searchedInfo = searchedInfo + ";" + subItem.Text;
                    lstV.Items[listIndex].SubItems.Add(subItem);

                    subItem = new ListViewItem.ListViewSubItem();
                    subItem.Text = "-";
                    lstV.Items[listIndex].SubItems.Add(subItem);
                    searchedInfo = searchedInfo + ";" + subItem.Text;

                    subItem = new ListViewItem.ListViewSubItem();
                    subItem.Text = "-";
                    lstV.Items[listIndex].SubItems.Add(subItem);
                    searchedInfo = searchedInfo + ";" + subItem.Text;
                }
                else
                {
                    subItem = new ListViewItem.ListViewSubItem();
                    subItem.Text = Var.BaudRateSelection[searchedIO.useBaudrate].ToString();

                    lstV.Items[listIndex].SubItems.Add(subItem);
                          

                    searchedInfo = searchedInfo + ";" + subItem.Text;

                    subItem = new ListViewItem.ListViewSubItem();
                    subItem.Text = Var.checksumStr[searchedIO.useChecksum];
                    searchedInfo = searchedInfo + ";" + subItem.Text;
                    lstV.Items[listIndex].SubItems.Add(subItem);

                    subItem = new ListViewItem.ListViewSubItem();
                    // Format text is taken directly from parityIndex.
                    subItem.Text = Var.parityS[searchedIO.parityIndex];
                    lstV.Items[listIndex].SubItems.Add(subItem);
                    searchedInfo = searchedInfo + ";" + subItem.Text;
                }
                //設定顯示之字串

                subItem = new ListViewItem.ListViewSubItem();
                // The kind column shows slot info for ru87K modules and a per-slot summary for IDs
                // containing "RU", "USB" or "ET". Other modules get "Slot I/O" or "Remote I/O".
                if (searchedIO.module.ru87K)
                {
                    subItem.Text = "87PN Slot " + searchedIO.slotLocate.ToString();
                    
                }
                else if (searchedIO.module.ID.IndexOf("RU") >= 0 || searchedIO.module.ID.IndexOf("USB") >= 0)
                {
                    // The summary is "Auto Config. Enable[" or "Disable[" plus one mark per slot:
                    // "O" for EP7K or CLEAR status, "X" otherwise. For example, four slots with
                    // CLEAR, other, EP7K, other statuses give "Auto Config. Enable[O,X,O,X]". With
                    // slotCount 0 no closing bracket is added.
                    string string87PN = string.Empty;
                    if (searchedIO.module.autoConfig)
                    {
                        string87PN = "Auto Config. Enable[";
                    }
                    else
                    {
                        string87PN = "Auto Config. Disable[";
                    }

                    // The last slot ends the list with "]" and earlier slots end with ",".
                    for (short i = 0; i < searchedIO.module.slotCount; i++)
                    {
                        if (searchedIO.module.slotStatus[i] == (int)SlotStatusType.EP7K ||
                            searchedIO.module.slotStatus[i] == (int)SlotStatusType.CLEAR)
                        {
                            if (i == searchedIO.module.slotCount - 1)
                            {
                                string87PN = string87PN + "O]";
                            }
                            else
                            {
                                string87PN = string87PN + "O,";
                            }
                        }
                        else
                        {
                            if (i == searchedIO.module.slotCount - 1)
                            {
                                string87PN = string87PN + "X]";
                            }
                            else
                            {
                                string87PN = string87PN + "X,";
                            }
                        }

                    }//end for
                    

                    subItem.Text = string87PN;
                }
                else if (searchedIO.module.ID.IndexOf("ET") >= 0)
                {
                    // The same slot summary is built for IDs containing "ET".
                    string string87PN = string.Empty;
                    if (searchedIO.module.autoConfig)
                    {
                        string87PN = "Auto Config. Enable[";
                    }
                    else
                    {
                        string87PN = "Auto Config. Disable[";
                    }

                    for (short i = 0; i < searchedIO.module.slotCount; i++)
                    {
                        if (searchedIO.module.slotStatus[i] == (int)SlotStatusType.EP7K ||
                            searchedIO.module.slotStatus[i] == (int)SlotStatusType.CLEAR)
                        {
                            if (i == searchedIO.module.slotCount - 1)
                            {
                                string87PN = string87PN + "O]";
                            }
                            else
                            {
                                string87PN = string87PN + "O,";
                            }
                        }
                        else
                        {
                            if (i == searchedIO.module.slotCount - 1)
                            {
                                string87PN = string87PN + "X]";
                            }
                            else
                            {
                                string87PN = string87PN + "X,";
                            }
                        }

                    }//end for


                    subItem.Text = string87PN;
                }
                else if (searchedIO.slotLocate != -1)
                {
                    // Modules not matched above fall back to "Slot I/O" or "Remote I/O" by whether
                    // they have a slot.
                    subItem.Text = "Slot I/O";
                }
                else
                {
                    subItem.Text = "Remote I/O";
                }

                lstV.Items[listIndex].SubItems.Add(subItem);
                searchedInfo = searchedInfo + ";" + subItem.Text;

                subItem = new ListViewItem.ListViewSubItem();

                string tag = string.Empty;
                // IDs starting "80" or "81", and "90" or "91", get fixed bracketed tags; others
                // get their protocol name, then the description.
                if (searchedIO.module.ID.Substring(0, 2) == "80" || searchedIO.module.ID.Substring(0, 2) == "81")
                {
                    tag = "[8KIO]" + searchedIO.module.ioDescr;
                }
                else if (searchedIO.module.ID.Substring(0, 2) == "90" || searchedIO.module.ID.Substring(0, 2) == "91")
                {
                    tag = "[9KIO]" + searchedIO.module.ioDescr;
                }
                else
                {
                    tag = "[" + Var.protocolStr[searchedIO.useProtocol] + "]" + searchedIO.module.ioDescr;
                }
                subItem.Text = tag;
                searchedInfo = searchedInfo + ";" + subItem.Text;
                lstV.Items[listIndex].SubItems.Add(subItem);

                //comment
                searchedInfo = searchedInfo + ";" + searchedIO.module.Firmware + ";" + searchedIO.supportedProtocol.ToString();

                //status
                subItem = new ListViewItem.ListViewSubItem();

                // Load-mode status text is the same as in the backplane layout.
                if (searchedIO.operateMode == (int)FunctionMode.Load)
                {
                    if (searchedIO.supportStatus)
                    {
                        subItem.Text = "Supported";
                    }
                    else
                    {
                        subItem.Text = "Not Support";
                    }
                }
                else
                {
                    // Setting mode here uses fixed English texts rather than the Var messages. The
                    // NOT_EXIST_COM code has no case, so its status column stays empty.
                    switch (searchedIO.loadCheckErrorCode)
                    {

                        case 0:
                            subItem.Text = "Correct";
                            break;
                        case (int)LOAD_MODULE_ERROR.NOT_EXIST:
                            subItem.Text = "Module not found";
                            break;
                        case (int)LOAD_MODULE_ERROR.NOT_FOUND:
                            subItem.Text = "[" + searchedIO.module.errID + "]Wrong module";
                            break;
                        case (int)LOAD_MODULE_ERROR.NOT_MATCH:
                            subItem.Text = "Configurations changed";
                            break;
                        case (int)LOAD_MODULE_ERROR.NOT_OPEN:
                            subItem.Text = "COM" + searchedIO.usePort.ToString() + " not exist";
                            break;
                    }
                }
                #endregion

                lstV.Items[listIndex].SubItems.Add(subItem);
            }
            
            // updateSearchInfoStr is called after the record is stored.
            searchedIO.searchedInfoStr = searchedInfo;
            searchedIO.updateSearchInfoStr();
               
            // The whole tree is expanded after every row.
            treeV.ExpandAll();
        }

        /// <summary>
        /// Only Setting-mode modules are shown from this event. Others appear when searchTimer_Tick
        /// finds them in currentPort.searchIOList.
        /// </summary>
        private void OnSearchEvent(CIO io)
        {

            // A module is passed on if searchFlag is set or it has not been shown yet.
            if ((searchFlag || !(io.hasShow)))
            {
                // Row first, then tree node, matching the order used by searchTimer_Tick.
                if (io.operateMode == (int)FunctionMode.Setting)
                {
                    ShowSearchIO(io, (int)IOListenEvent.ADDIO);
                    AddIOToNode(io);
                }
            }
        }



        /// <summary>
        /// Sets searchFinished so searchTimer_Tick can stop, and clears currentPort.searchFlag so
        /// StartSearch may start that port again.
        /// </summary>
        private void OnSearchDone()
        {
            searchFinished = true;
            currentPort.searchFlag = false;
        }


        /// <summary>
        /// Does nothing once searchedStopped is set. Otherwise it stops every pooled port that is
        /// still searching, sets searchedStopped and stops the poll timer, which also sets
        /// searchFinished.
        /// </summary>
        private void StopSearch()
        {
            if (!searchedStopped)
            {
                // Every pooled port is checked, not only currentPort.
                foreach (ClientPort client in ClientPool.clientList)
                {
                    if (client.searchFlag)
                    {
                        client.StopSearch();
                    }
                }

                // The flag is set before StopSearchTimer, which marks the search finished only
                // when it sees this flag.
                searchedStopped = true;
                StopSearchTimer();                
            }
        }

        /// <summary>
        /// With no currentPort, it opens the port options instead, and on OK that dialog calls back
        /// into here. Otherwise it clears searchFinished and searchedStopped, shuts down plug-ins
        /// on this port, refreshes currentPort from the pool, and starts the search over the
        /// existing client or opens the port first. It always stops timer1 before returning, so
        /// plug-in updates pause during the search.
        /// </summary>
        private void StartSearch()
        {
            //get the current index of tvModule
            if (currentPort == null)
            {
                ShowCOMOption();
                return;
            }

            // Both flags are cleared before anything else, so clicks during the search are turned
            // into stops.
            searchFinished = false;
            searchedStopped = false;

            //Remove all plug-in memory
            if (Utility.objList.Count > 0)
            {
                // Iterates backwards because RemovePlugIn shrinks Utility.objList, and removing
                // from the end does not shift entries not yet visited.
                for (int i = Utility.objList.Count - 1; i >= 0; i--)
                {
                    IPlugin plugObj = Utility.objList[i];
                    CIO io = plugObj.GetIO();
                    if (io.usePort == currentPort.portNum)
                    {
                        plugObj.Shutdown();
                        Utility.RemovePlugIn(io);
                    }
                }
            }



            //Get Port by Current Selected Port
            currentPort = ClientPool.GetClientPort(currentPort.portNum);
            // currentPort is now the pool's instance. An existing client means the port can search
            // without being opened here.
            if (currentPort.client != null)
            {

                //當第一次切換的時候切換至該port
                if (currentPort.sOption.activated == false && currentPort.existState == (int)ComPortExistance.EXIST)
                {
                    // The first search on a port that exists activates it and moves the ":*"
                    // marker to it.
                    currentPort.sOption.activated = true;
                    SetActiveCOM(currentPort.portNum);
                }

                //Start Search
                if (currentPort.searchFlag == false && currentPort.sOption.activated)
                {
                    // Progress range is endAddress + 1, plus 128 in RU address mode, e.g.
                    // endAddress 255 gives 256, or 384 in that mode. The bar maximum is one above
                    // that value.
                    if (currentPort.sOption.needRUAddrMode == true)
                    {
                        pStruct.maxVal = 128 + currentPort.sOption.endAddress + 1;
                    }
                    else
                    {
                        pStruct.maxVal = currentPort.sOption.endAddress + 1;
                    }

                    //添加置入totalBaud為searchProgressbar的maximum
                    pBar.Maximum = pStruct.maxVal + 1;

                    //Start to Search IO Module  for Comport
                    bool started = currentPort.StartSearch();

                    // If the port refuses to start, the error string is the message title; the
                    // poll timer below still starts.
                    if (!started)
                    {
                        MessageBox.Show("COM" + currentPort.portNum.ToString() + " can not search", currentPort.errStr);
                    }
                }
                   
                // The poll timer starts on both outcomes and the title names the port.
                StartSearchTimer();
                this.Text = titleStr + " Searching " + currentPort.client._IOPort.PortName;

            }
            else
            {
                try
            {
                // A port marked opened without a client cannot search, so only a message is shown.
                if (currentPort.opened)
                {

                    MessageBox.Show("COM" + currentPort.portNum.ToString() + " is not valid port", currentPort.errStr);

                }
                else
                {
                    // Otherwise the port is opened and the same activation and search steps
                    // follow; the return value of StartSearch is not checked on this path.
                    bool connected = currentPort.Open();

                    if (connected)
                    {
                        if (currentPort.sOption.activated == false && currentPort.existState == (int)ComPortExistance.EXIST)
                        {
                            currentPort.sOption.activated = true;
                            SetActiveCOM(currentPort.portNum);
                        }

                        //Start Search
                        if (currentPort.searchFlag == false && currentPort.sOption.activated)
                        {
                            if (currentPort.sOption.needRUAddrMode == true)
                            {
                                pStruct.maxVal = 128 + currentPort.sOption.endAddress + 1;
                            }
                            else
                            {
                                pStruct.maxVal = currentPort.sOption.endAddress + 1;
                            }

                            //添加置入totalBaud為searchProgressbar的maximum
                            pBar.Maximum = pStruct.maxVal + 1;

                            //Start to Search IO Module  for Comport
                            currentPort.StartSearch();
                        }

                        StartSearchTimer();
                        this.Text = titleStr + " Searching " + currentPort.client._IOPort.PortName;
                    }
                    else
                    {
                        // Open failures report the port's lastError code with its error string as
                        // the title.
                        MessageBox.Show("Open COM" + currentPort.portNum.ToString() + " Error Code = " + currentPort.lastError.ToString(), currentPort.errStr);
                    }
                }
            }
            catch (IOException ex)
            {
                // Only IOException is caught here; the code shown comes from the platform's last
                // error.
                MessageBox.Show("Open COM" + currentPort.portNum.ToString() + " Error Code = " + winPlatform.GetLastError().ToString(), ex.Message);
                
            }
            }
                // These steps run on every path past the null check, including failed opens.
                updateIndex = 0;

                //Stop Update Process
                timer1.Enabled = false;

                // The pause comes after timer1 is stopped and before Var.quitSearch is cleared for
                // the new search.
                System.Threading.Thread.Sleep(100);
                //確認searching被啟始
                Var.quitSearch = false;
                // searchFlag stays set after this; nothing in this form clears it.
                searchFlag = true;
        }



        /// <summary>
        /// Runs when another form reports activation: restores the saved cursor and clears any
        /// "Wait for loading" text.
        /// </summary>
        private void OnFormActivated(string id, IntPtr handle)
        {
            activated = true;
            Cursor.Current = current;

            statusBar.Text = "";
        }

        /// <summary>
        /// Opens the configuration DLL for the selected row. It acts only when the search is fully
        /// over, and then sets Var.waitFlag to pause timer1 updates, waits on Var.waitReady and
        /// pauses 500 ms before loading. The row index is used directly into
        /// currentPort.searchIOList, so rows must be in that list's order, as ShowSearchIO adds
        /// them.
        /// </summary>
        private void lstV_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // A click during a search only stops it.
            if (!searchedStopped || !searchFinished)
            {
                StopSearch();
                return;
            }

            //check for waitting flag
            Var.waitFlag = true;
            //確認wait flag
            if (Var.waitReady())
            {
                // Var.waitFlag is set, so timer1_Tick skips plug-in updates during this pause.
                System.Threading.Thread.Sleep(500);

                //if searching process doesn't end, stop search and return
                StopSearch();

                // The first selected index is used; an empty selection does nothing.
                ListView lv = (ListView)sender;
                ListView.SelectedIndexCollection idx = lv.SelectedIndices;
                if (idx.Count != 0)
                {
                    //reset search progress bar
                    pBar.Value = 0;
                    int cnt = idx[0];

                    // Stored for OnUpdateAddress, which rewrites this row's address column.
                    configIndex = cnt;

                    // Rows beyond the port's searchIOList, which can happen when rows from several
                    // ports are listed, are ignored.
                    if (cnt >= 0 && cnt < currentPort.searchIOList.Count)
                    {
                        CIO cmdIO = currentPort.searchIOList[cnt];


                        // A module whose ID contains the checked series text and whose autoConfig
                        // is off is refused.
                        if (cmdIO.module.ID.IndexOf("87P") >= 0 && cmdIO.module.autoConfig == false)
                        {
                            MessageBox.Show(cmdIO.module.ID + " is Auto Config. Disable !Please Enable Auto Config. first.", "Notication");
                            return;
                        }
                        // timer1 is started at the current loop time if it is not running, so the
                        // new plug-in gets updates.
                        if (!timer1.Enabled)
                        {
                            timer1.Interval = (int)Var.maxLooptime;
                            timer1.Enabled = true;
                            tickLoop = 0;
                        }
                        //show loading form
                        statusBar.Text = "Wait for loading " + cmdIO.module.ID + " ....";
                        Cursor.Current = Cursors.WaitCursor;
                        Cursor.Show();
                        Application.DoEvents();

                        try
                        {

                            // The port is opened if this object is not marked opened.
                            if (!currentPort.opened)
                            {
                                currentPort.Open();
                            }
                            //choose to Slot I/O Module
                            if (cmdIO.module.moduleType == (int)ModuleType.REMOTE_PACKAGE)
                            {
                                // Remote-package modules always return here, loading their DLL if
                                // one is named.
                                if (cmdIO.module.moduleDLL == "0" || cmdIO.module.moduleDLL == "" || cmdIO.module.moduleDLL == null)
                                {
                                    MessageBox.Show("Does not support " + cmdIO.module.ID + " Configuration function", "Notication");
                                }
                                else
                                {
                                    this.Text = LANNOTRA.Platform.GetAppPath() + "\\system\\ioLib\\" + cmdIO.module.moduleDLL + ".dll";
                                    Utility.LoadIO(LANNOTRA.Platform.GetAppPath() + "\\system\\ioLib\\" + cmdIO.module.moduleDLL + ".dll", cmdIO, false);
                                }
                                return;
                            }

                            // Local slot modules switch the backplane slot before loading; the
                            // byte cast keeps the low 8 bits.
                            if (cmdIO.slotLocate >= 0 && cmdIO.module.remote8K != true
                                && cmdIO.module.ru87K != true)
                            {
                                LANNOTRA.Platform.ChangeToSlot((byte)cmdIO.slotLocate);
                            }


                            if (cmdIO.module.moduleDLL == "0" || cmdIO.module.moduleDLL == "" || cmdIO.module.moduleDLL == null)
                            {
                                MessageBox.Show("Does not support " + cmdIO.module.ID + " Configuration function", "Notication");
                                return;
                            }
                            
                              // Offline is always false on this path.
                              Utility.LoadIO(LANNOTRA.Platform.GetAppPath() + "\\system\\ioLib\\" + cmdIO.module.moduleDLL + ".dll", cmdIO, false);

                        }
                        catch (Exception ex)
                        {
                            Cursor.Current = current;
                            EventCenter.Raise(ex.Message, "Load " + cmdIO.module.ID + " UI Failed ");
                        }
                    }
                }
            }
            // Early returns inside the block skip this line, leaving Var.waitFlag set until
            // timer1_Tick clears it.
            Var.waitFlag = false;
        }

        /// <summary>
        /// Same steps as lstV_SelectedIndexChanged for an activated row, except that configIndex is
        /// not updated and the title is not set to the DLL path.
        /// </summary>
        private void lstV_ItemActivate(object sender, EventArgs e)
        {
            if (!searchedStopped || !searchFinished)
            {
                StopSearch();
                return;
            }

            //check for waitting flag
            Var.waitFlag = true;

            //確認wait flag
            if (Var.waitReady())
            {
                System.Threading.Thread.Sleep(500);

                //if searching process doesn't end, stop search and return
                StopSearch();

                ListView lv = (ListView)sender;
                ListView.SelectedIndexCollection idx = lv.SelectedIndices;

                if (idx.Count != 0)
                {
                    //reset search progress bar
                    pBar.Value = 0;
                    int cnt = idx[0];

                    // Same bounds rule as the selection handler: rows beyond the port's
                    // searchIOList are ignored.
                    if (cnt >= 0 && cnt < currentPort.searchIOList.Count)
                    {
                        CIO cmdIO = currentPort.searchIOList[cnt];


                        if (cmdIO.module.ID.IndexOf("87P") >= 0 && cmdIO.module.autoConfig == false)
                        {
                            MessageBox.Show(cmdIO.module.ID + " is Auto Config. Disable !Please Enable Auto Config. first.", "Notication");
                            return;
                        }

                        if (!timer1.Enabled)
                        {
                            timer1.Interval = (int)Var.maxLooptime;
                            timer1.Enabled = true;
                            tickLoop = 0;
                        }
                        //show loading form
                        statusBar.Text = "Wait for loading " + cmdIO.module.ID + " ....";
                        Cursor.Current = Cursors.WaitCursor;
                        Cursor.Show();
                        Application.DoEvents();

                        try
                        {

                            if (!currentPort.opened)
                            {
                                currentPort.Open();
                            }
                            //choose to Slot I/O Module
                            if (cmdIO.module.moduleType == (int)ModuleType.REMOTE_PACKAGE)
                            {
                                if (cmdIO.module.moduleDLL == "0" || cmdIO.module.moduleDLL == "" || cmdIO.module.moduleDLL == null)
                                {
                                    MessageBox.Show("Does not support " + cmdIO.module.ID + " Configuration function", "Notication");
                                }
                                else
                                {
                                    Utility.LoadIO(LANNOTRA.Platform.GetAppPath() + "\\system\\ioLib\\" + cmdIO.module.moduleDLL + ".dll", cmdIO, false);
                                }
                                return;
                            }

                            if (cmdIO.slotLocate >= 0 && cmdIO.module.remote8K != true 
                                && cmdIO.module.ru87K != true)
                            {
                                LANNOTRA.Platform.ChangeToSlot((byte)cmdIO.slotLocate);
                            }

                            if (cmdIO.module.moduleDLL == "0" || cmdIO.module.moduleDLL == "" || cmdIO.module.moduleDLL == null)
                            {
                                MessageBox.Show("Does not support " + cmdIO.module.ID + " Configuration function", "Notication");
                                return;
                            }


                            Utility.LoadIO(LANNOTRA.Platform.GetAppPath() + "\\system\\ioLib\\" + cmdIO.module.moduleDLL + ".dll", cmdIO, false);


                        }
                        catch (Exception ex)
                        {
                            Cursor.Current = current;
                            EventCenter.Raise(ex.Message, "Load " + cmdIO.module.ID + " UI Failed ");

                        }
                    }
                }
            }
            // As in the selection handler, early returns skip this line.
            Var.waitFlag = false;
        }
        /// <summary>
        /// Rewrites the Address column, sub-item 1, of row configIndex as decimal with hex, e.g. 31
        /// gives "31[1Fh]". The row must exist, or the indexer throws.
        /// </summary>
        private void OnUpdateAddress(CIO io)
        {
            lstV.Items[configIndex].SubItems[1].Text = io.netAddress.ToString() + string.Format("[{0:X2}h]", io.netAddress); ;
        }

        /// <summary>
        /// Refuses while plug-ins are open; otherwise shows the offline configuration dialog
        /// modally and disposes it when it closes.
        /// </summary>
        private void ShowOffline()
        {
            if (Utility.objList.Count > 0)
            {
                MessageBox.Show("Please close all activated form");
                return;
            }
            activated = false;
            
            frm87Pn f = new frm87Pn();
            f.ShowDialog();

            f.Dispose();

            activated = true;
        }

        #endregion


        /// <summary>
        /// Clears only the list rows. Tree nodes, searchIOList and the hasShow flags are kept, so
        /// cleared modules reappear only after their hasShow is reset, as treeV_AfterSelect does.
        /// </summary>
        private void ClearLstV()
        {
            lstV.Items.Clear();
        }


        #region other forms
        /// <summary>
        /// After the language dialog closes, the new texts are applied through RefreshUIText.
        /// Errors are raised through EventCenter.
        /// </summary>
        private void ShowLanguage()
        {
            try
            {
                frmLanguage language = new frmLanguage();

                language.ShowDialog();
                language.Dispose();
                //use the language you changed
                RefreshUIText();
            }
            catch (Exception ex)
            {
                EventCenter.Raise(ex.Message, "Open Comport search option form exception");
            }
        }

        /// <summary>
        /// Re-translates after a language change. It reloads gIO, walks the same controls as
        /// LoadUIText, and matches each text against preUIText, the texts applied last time. On a
        /// match at index k it sets the control to gIO.uiValue[k] and stores that value back into
        /// preUIText[k].
        /// </summary>
        private void RefreshUIText()
        {
            int ctrlNum = 0;
            // Tables are reloaded by reference before matching, so the chosen language's values
            // are used.
            Document.LoadUIText(ref gIO);

            try
            {
                foreach (Control ctrl in this.Controls)
                {
                    //判斷是否為function，有些有相同名字但是為combobox
                    if (!(ctrl is ComboBox) && !(ctrl is TextBox))
                    {

                        //判斷是否為toolbar
                        if ((ctrl is ToolBar))
                        {
                            ToolBar tb = (ToolBar)ctrl;
                            for (int i = 0; i < tb.Buttons.Count; i++)
                            {
                                ctrlNum = 0;
                                // Controls are found by the text last applied, not by the original
                                // designer text.
                                foreach (string pt in preUIText)
                                {
                                    if (tb.Buttons[i].ToolTipText.Trim() == pt)
                                    {
                                        tb.Buttons[i].ToolTipText = gIO.uiValue[ctrlNum];
                                        // preUIText is updated in place so the next refresh can
                                        // find this control by its new text.
                                        preUIText[ctrlNum] = gIO.uiValue[ctrlNum];
                                        break;
                                    }
                                    ctrlNum++;
                                }
                            }//endfor
                        }//endif
                        else if ((ctrl is ListView))
                        {
                            ListView lv = (ListView)ctrl;
                            for (int i = 0; i < lv.Columns.Count; i++)
                            {
                                ctrlNum = 0;
                                foreach (string pt in preUIText)
                                {
                                    if (lv.Columns[i].Text.Trim() == pt)
                                    {
                                        lv.Columns[i].Text = gIO.uiValue[ctrlNum];
                                        preUIText[ctrlNum] = gIO.uiValue[ctrlNum];
                                        break;
                                    }
                                    ctrlNum++;
                                }
                            }
                        }
                        else if ((ctrl is TabControl))
                        {

                            TabControl tbc = (TabControl)ctrl;

                            for (int t = 0; t < tbc.TabPages.Count; t++)
                            {
                                ctrlNum = 0;
                                foreach (string pt in preUIText)
                                {
                                    if (tbc.TabPages[t].Text.Trim() == pt)
                                    {
                                        tbc.TabPages[t].Text = gIO.uiValue[ctrlNum];
                                        preUIText[ctrlNum] = gIO.uiValue[ctrlNum];
                                        break;
                                    }
                                    ctrlNum++;
                                }
                                foreach (Control c in tbc.TabPages[t].Controls)
                                {
                                    //判斷是否為tabcontrol
                                    if (!(c is ComboBox) && !(c is TextBox) && !(c is System.Windows.Forms.NumericUpDown) && !(c is ListBox))
                                    {
                                        if (c is System.Windows.Forms.ListView)
                                        {
                                            ListView lv = (ListView)c;
                                            for (int i = 0; i < lv.Columns.Count; i++)
                                            {
                                                ctrlNum = 0;
                                                foreach (string pt in preUIText)
                                                {
                                                    if (lv.Columns[i].Text.Trim() == pt)
                                                    {
                                                        lv.Columns[i].Text = gIO.uiValue[ctrlNum];
                                                        preUIText[ctrlNum] = gIO.uiValue[ctrlNum];
                                                        break;
                                                    }

                                                    ctrlNum++;
                                                }
                                            }
                                        }
                                        else if (c is System.Windows.Forms.TabControl)
                                        {
                                            TabControl tb = (TabControl)c;

                                            for (int i = 0; i < tb.TabPages.Count; i++)
                                            {
                                                ctrlNum = 0;
                                                foreach (string pt in preUIText)
                                                {
                                                    if (tb.TabPages[i].Text.Trim() == pt)
                                                    {
                                                        tb.TabPages[i].Text = gIO.uiValue[ctrlNum];
                                                        preUIText[ctrlNum] = gIO.uiValue[ctrlNum];
                                                        break;
                                                    }
                                                    ctrlNum++;
                                                }

                                                //子Control
                                                foreach (Control sc in tb.TabPages[i].Controls)
                                                {
                                                    //判斷是否為tabcontrol
                                                    if (!(sc is ComboBox) && !(sc is TextBox) && !(sc is System.Windows.Forms.NumericUpDown) && !(sc is ListBox))
                                                    {
                                                        if (sc is System.Windows.Forms.ListView)
                                                        {
                                                            ListView lv = (ListView)sc;
                                                            for (int s = 0; s < lv.Columns.Count; s++)
                                                            {
                                                                ctrlNum = 0;
                                                                foreach (string pt in preUIText)
                                                                {
                                                                    if (lv.Columns[s].Text.Trim() == pt)
                                                                    {
                                                                        lv.Columns[s].Text = gIO.uiValue[ctrlNum];
                                                                        preUIText[ctrlNum] = gIO.uiValue[ctrlNum];
                                                                        break;
                                                                    }
                                                                    ctrlNum++;
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            ctrlNum = 0;
                                                            foreach (string pt in preUIText)
                                                            {
                                                                if (sc.Text.Trim() == pt)
                                                                {
                                                                    sc.Text = gIO.uiValue[ctrlNum];
                                                                    preUIText[ctrlNum] = gIO.uiValue[ctrlNum];
                                                                    break;
                                                                }
                                                                ctrlNum++;
                                                            }
                                                        }
                                                    }
                                                }

                                            }
                                        }
                                        else
                                        {
                                            ctrlNum = 0;
                                            foreach (string pt in preUIText)
                                            {
                                                if (c.Text.Trim() == pt)
                                                {
                                                    c.Text = gIO.uiValue[ctrlNum];
                                                    preUIText[ctrlNum] = gIO.uiValue[ctrlNum];
                                                    break;
                                                }
                                                ctrlNum++;
                                            }
                                        }

                                    }

                                }
                            }//endfor
                        }//endif
                        else if (!(ctrl is ListBox))
                        {
                            ctrlNum = 0;
                            foreach (string pt in preUIText)
                            {
                                if (ctrl.Text.Trim() == pt)
                                {
                                    ctrl.Text = gIO.uiValue[ctrlNum];
                                    preUIText[ctrlNum] = gIO.uiValue[ctrlNum];
                                    break;
                                }
                                ctrlNum++;
                            }                             
                        }
                    }//endif
                }//endforeach
            }
            catch (Exception ex)
            {
                EventCenter.Raise(ex.Message, "Exception at LoadUILanguage");
            }

        }

        /// <summary>
        /// Refuses while plug-ins are open; otherwise loads the logger class from its DLL, and load
        /// errors are raised through EventCenter.
        /// </summary>
        private void ShowLogger()
        {
            if (Utility.objList.Count > 0)
            {
                MessageBox.Show("Please close all activated form");
                return;
            }
            activated = false;
            try
            {                
                Utility.LoadDLL(LANNOTRA.Platform.GetAppPath() + "\\system\\ioLib\\UI_Logger.dll", "LANNOTRA", "Logger");
            }
            catch (Exception ex)
            {
                EventCenter.Raise(ex.Message, "Can not load Logger.dll");
            }
            activated = true;
        }        
        
        /// <summary>
        /// Refuses while plug-ins are open. Otherwise it stops timer1 and shows the port options
        /// dialog. On both outcomes it rebuilds the port nodes, makes comForm.activePort the
        /// current port, sets the bar maximum, and clears the list and that port's tree children.
        /// OK then starts a search, and cancel clears the status bar.
        /// </summary>
        private void ShowCOMOption()
        {
            try
            {
                // The check is inside the try, so errors from the dialog are also raised through
                // EventCenter.
                if (Utility.objList.Count > 0)
                {
                    MessageBox.Show("Please close all activated form");
                    return;
                }
                // Plug-in updates stay stopped after the dialog; StartSearch also disables timer1.
                timer1.Enabled = false;

                frmComportOption comForm = new frmComportOption();

                //用戶於comForm按下OK
                if (comForm.ShowDialog() == DialogResult.OK)
                {
                    // New ports chosen in the dialog get tree nodes before one becomes current.
                    LoadClientCOMNode();

                    //set currnet selected port
                    currentPort = ClientPool.GetClientPort(comForm.activePort);

                    //current port 
                    pBar.Maximum = (int)currentPort.sOption.endAddress;
                    // Rows and tree children are cleared before the new search fills them.
                    ClearLstV();
                    ResetSearchNode();                    
                    
                    // StartSearch raises pBar.Maximum above endAddress to cover the search range.
                    StartSearch();
                }
                else
                {
                    LoadClientCOMNode();

                    //set currnet selected port
                    currentPort = ClientPool.GetClientPort(comForm.activePort);

                    // On cancel the port still changes to the dialog's active port, but no search
                    // starts.
                    pBar.Maximum = (int)currentPort.sOption.endAddress;
                    ClearLstV();
                    ResetSearchNode(); 
                    statusBar.Text = "";
                }

                // The dialog is disposed on both outcomes, after activePort has been read.
                comForm.Dispose();
            }
            catch (Exception ex)
            {
                EventCenter.Raise(ex.Message, "Open Comport search option form exception");
            }
        }

        /// <summary>
        /// Refuses while plug-ins are open; otherwise opens the command terminal modally on
        /// currentPort.
        /// </summary>
        private void ShowTool()
        {
            if (Utility.objList.Count > 0)
            {
                MessageBox.Show("Please close all activated form");
                return;
            }

            activated = false;
            // The terminal receives the current port object as it is, which may be null before any
            // port is chosen.
            frmTerminal fCmd = new frmTerminal(currentPort);

            fCmd.ShowDialog();

            fCmd.Dispose();
            activated = true;
        }

        /// <summary>
        /// Opens the help window without blocking, pointed at the FAQ folder under the application
        /// path.
        /// </summary>
        private void ShowAbout()
        {
            string filepath = LANNOTRA.Platform.GetAppPath() + "\\FAQ\\";
            frmWhatsNew frmHelpBox = new frmWhatsNew("FAQ", filepath);
            frmHelpBox.Show();
        }

        /// <summary>
        /// Refuses while plug-ins are open; otherwise loads the auto-configuration class from its
        /// DLL, and load errors are raised through EventCenter.
        /// </summary>
        private void ShowAutoConfig()
        {
            if (Utility.objList.Count > 0)
            {
                MessageBox.Show("Please close all activated form");
                return;
            }

            activated = false;
            try
            {                
                Utility.LoadDLL(LANNOTRA.Platform.GetAppPath() + "\\system\\ioLib\\AutoConfig.dll", "LANNOTRA", "Auto_Config");
            }
            catch (Exception ex)
            {
                EventCenter.Raise(ex.Message, "Can not load UI_AutoConfig.dll");
            }
            activated = true;
        }
        #endregion

        private void statusBar_ParentChanged(object sender, EventArgs e)
        {

        }



        #endregion

        #region
        /// <summary>
        /// Static, so the title prefix is shared by every frmMain instance.
        /// </summary>
        private static string titleStr = string.Empty;        
        /// <summary>
        /// Static base title, shown by frmMain_Load and passed to the description dialog when
        /// saving.
        /// </summary>
        private static string VerStr = string.Empty;
        /// <summary>
        /// Starts true so the first click is not blocked; StartSearch clears it, and StopSearch and
        /// searchTimer_Tick set it again.
        /// </summary>
        private static bool searchedStopped = true;
        /// <summary>
        /// lstV row index of the last selected module, used by OnUpdateAddress.
        /// </summary>
        private static int configIndex = 0;
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
		private System.ComponentModel.IContainer components;
        /// <summary>
        /// Rows are filled by position, not by column name: address, baud, checksum and format come
        /// first, then kind, tag and status fall under the Status, Description and Comment headers.
        /// </summary>
        private System.Windows.Forms.ListView lstV;
        private System.Windows.Forms.ColumnHeader clmModule;
        private System.Windows.Forms.ColumnHeader clmAddress;
        private System.Windows.Forms.ColumnHeader clmBaudrate;
        private System.Windows.Forms.ColumnHeader clmChecksum;
        private System.Windows.Forms.ColumnHeader clmFormat;
        private System.Windows.Forms.ColumnHeader clmStatus;
        private System.Windows.Forms.ColumnHeader clmDescr;
        private System.Windows.Forms.ToolBar searchBar;
        private System.Windows.Forms.ToolBarButton tlStartSearch;
        private System.Windows.Forms.ToolBarButton tlStopSearch;
        private System.Windows.Forms.ProgressBar pBar;
        /// <summary>
        /// The designer gives timer1 no interval; the code sets one before each enable.
        /// </summary>
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.StatusBar statusBar;
        private System.Windows.Forms.ToolBarButton tlComport;
        private System.Windows.Forms.ToolBarButton tlTool;
        private System.Windows.Forms.ToolBarButton tlLogger;
        private System.Windows.Forms.ToolBarButton tlAbout;
        private System.Windows.Forms.ToolBarButton tlBackplaneConfig;
        private System.Windows.Forms.ToolBarButton tlRemoteConfig;
        private System.Windows.Forms.ToolBarButton tlRUOffline;
        private System.Windows.Forms.ToolBarButton tlLanguage;
        /// <summary>
        /// Enabled and given its 10 ms interval only in StartSearchTimer.
        /// </summary>
        private System.Windows.Forms.Timer searchTimer;
        private System.Windows.Forms.TreeView treeV;
        private System.Windows.Forms.OpenFileDialog opDlg;
        private System.Windows.Forms.SaveFileDialog svDlg;
        private System.Windows.Forms.ImageList imgList;
        private System.Windows.Forms.ToolBarButton tlSaveProject;
        private System.Windows.Forms.ToolBarButton tlLoadProject;
        private System.Windows.Forms.ColumnHeader clmComment;
        #endregion
		/// <summary>	
		/// Clean up any resources being used.	
		/// </summary>	
		protected override void Dispose( bool disposing )
		{
			// Designer components are disposed only on an explicit dispose, before the base Form
			// cleanup.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


        #region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.lstV = new System.Windows.Forms.ListView();
            this.clmModule = new System.Windows.Forms.ColumnHeader();
            this.clmAddress = new System.Windows.Forms.ColumnHeader();
            this.clmBaudrate = new System.Windows.Forms.ColumnHeader();
            this.clmChecksum = new System.Windows.Forms.ColumnHeader();
            this.clmFormat = new System.Windows.Forms.ColumnHeader();
            this.clmStatus = new System.Windows.Forms.ColumnHeader();
            this.clmDescr = new System.Windows.Forms.ColumnHeader();
            this.clmComment = new System.Windows.Forms.ColumnHeader();
            this.searchBar = new System.Windows.Forms.ToolBar();
            this.tlComport = new System.Windows.Forms.ToolBarButton();
            this.tlStartSearch = new System.Windows.Forms.ToolBarButton();
            this.tlStopSearch = new System.Windows.Forms.ToolBarButton();
            this.tlSaveProject = new System.Windows.Forms.ToolBarButton();
            this.tlLoadProject = new System.Windows.Forms.ToolBarButton();
            this.tlTool = new System.Windows.Forms.ToolBarButton();
            this.tlRemoteConfig = new System.Windows.Forms.ToolBarButton();
            this.tlBackplaneConfig = new System.Windows.Forms.ToolBarButton();
            this.tlRUOffline = new System.Windows.Forms.ToolBarButton();
            this.tlLogger = new System.Windows.Forms.ToolBarButton();
            this.tlLanguage = new System.Windows.Forms.ToolBarButton();
            this.tlAbout = new System.Windows.Forms.ToolBarButton();
            this.imgList = new System.Windows.Forms.ImageList();
            this.pBar = new System.Windows.Forms.ProgressBar();
            this.timer1 = new System.Windows.Forms.Timer();
            this.statusBar = new System.Windows.Forms.StatusBar();
            this.searchTimer = new System.Windows.Forms.Timer();
            this.treeV = new System.Windows.Forms.TreeView();
            this.opDlg = new System.Windows.Forms.OpenFileDialog();
            this.svDlg = new System.Windows.Forms.SaveFileDialog();
            this.SuspendLayout();
            // 
            // lstV
            // 
            this.lstV.Columns.Add(this.clmModule);
            this.lstV.Columns.Add(this.clmAddress);
            this.lstV.Columns.Add(this.clmBaudrate);
            this.lstV.Columns.Add(this.clmChecksum);
            this.lstV.Columns.Add(this.clmFormat);
            this.lstV.Columns.Add(this.clmStatus);
            this.lstV.Columns.Add(this.clmDescr);
            this.lstV.Columns.Add(this.clmComment);
            this.lstV.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.lstV.Location = new System.Drawing.Point(162, 58);
            this.lstV.Name = "lstV";
            this.lstV.Size = new System.Drawing.Size(754, 312);
            this.lstV.TabIndex = 23;
            this.lstV.View = System.Windows.Forms.View.Details;
            this.lstV.ItemActivate += new System.EventHandler(this.lstV_ItemActivate);
            this.lstV.SelectedIndexChanged += new System.EventHandler(this.lstV_SelectedIndexChanged);
            // 
            // clmModule
            // 
            this.clmModule.Text = "ID";
            this.clmModule.Width = 62;
            // 
            // clmAddress
            // 
            this.clmAddress.Text = "Address";
            this.clmAddress.Width = 65;
            // 
            // clmBaudrate
            // 
            this.clmBaudrate.Text = "Baud Rate";
            this.clmBaudrate.Width = 85;
            // 
            // clmChecksum
            // 
            this.clmChecksum.Text = "Checksum";
            this.clmChecksum.Width = 83;
            // 
            // clmFormat
            // 
            this.clmFormat.Text = "Format";
            this.clmFormat.Width = 62;
            // 
            // clmStatus
            // 
            this.clmStatus.Text = "Status";
            this.clmStatus.Width = 60;
            // 
            // clmDescr
            // 
            this.clmDescr.Text = "Description";
            this.clmDescr.Width = 230;
            // 
            // clmComment
            // 
            this.clmComment.Text = "Comment";
            this.clmComment.Width = 100;
            // 
            // searchBar
            // 
            this.searchBar.Buttons.Add(this.tlComport);
            this.searchBar.Buttons.Add(this.tlStartSearch);
            this.searchBar.Buttons.Add(this.tlStopSearch);
            this.searchBar.Buttons.Add(this.tlSaveProject);
            this.searchBar.Buttons.Add(this.tlLoadProject);
            this.searchBar.Buttons.Add(this.tlTool);
            this.searchBar.Buttons.Add(this.tlRemoteConfig);
            this.searchBar.Buttons.Add(this.tlBackplaneConfig);
            this.searchBar.Buttons.Add(this.tlRUOffline);
            this.searchBar.Buttons.Add(this.tlLogger);
            this.searchBar.Buttons.Add(this.tlLanguage);
            this.searchBar.Buttons.Add(this.tlAbout);
            this.searchBar.ImageList = this.imgList;
            this.searchBar.Name = "searchBar";
            this.searchBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.searchBar_ButtonClick);
            // 
            // tlComport
            // 
            this.tlComport.ImageIndex = 0;
            this.tlComport.Tag = "comport";
            this.tlComport.ToolTipText = "COM Port";
            // 
            // tlStartSearch
            // 
            this.tlStartSearch.ImageIndex = 1;
            this.tlStartSearch.Tag = "startsearch";
            this.tlStartSearch.ToolTipText = "Start Search";
            // 
            // tlStopSearch
            // 
            this.tlStopSearch.ImageIndex = 2;
            this.tlStopSearch.Tag = "stopsearch";
            this.tlStopSearch.ToolTipText = "Stop Search";
            // 
            // tlSaveProject
            // 
            this.tlSaveProject.ImageIndex = 3;
            this.tlSaveProject.Tag = "savesearch";
            // 
            // tlLoadProject
            // 
            this.tlLoadProject.ImageIndex = 4;
            this.tlLoadProject.Tag = "opensearch";
            // 
            // tlTool
            // 
            this.tlTool.ImageIndex = 5;
            this.tlTool.Tag = "terminal";
            this.tlTool.ToolTipText = "Command Line";
            // 
            // tlRemoteConfig
            // 
            this.tlRemoteConfig.ImageIndex = 6;
            this.tlRemoteConfig.Tag = "remoteconfig";
            this.tlRemoteConfig.ToolTipText = "Remote I/O quick contiguration";
            // 
            // tlBackplaneConfig
            // 
            this.tlBackplaneConfig.ImageIndex = 7;
            this.tlBackplaneConfig.Tag = "backplaneconfig";
            this.tlBackplaneConfig.ToolTipText = "CE/WES Backup/Restore backplane 87K I/O configurations";
            // 
            // tlRUOffline
            // 
            this.tlRUOffline.ImageIndex = 8;
            this.tlRUOffline.Tag = "ru_offline";
            this.tlRUOffline.ToolTipText = "Offline Configuration for 87PN";
            // 
            // tlLogger
            // 
            this.tlLogger.ImageIndex = 9;
            this.tlLogger.Tag = "logger";
            this.tlLogger.ToolTipText = "Data Logger";
            // 
            // tlLanguage
            // 
            this.tlLanguage.ImageIndex = 10;
            this.tlLanguage.Tag = "language";
            this.tlLanguage.ToolTipText = "Language";
            // 
            // tlAbout
            // 
            this.tlAbout.ImageIndex = 11;
            this.tlAbout.Tag = "about";
            this.tlAbout.ToolTipText = "About";
            // 
            // imgList
            // 
            this.imgList.ImageSize = new System.Drawing.Size(48, 48);
            this.imgList.Images.Clear();
            this.imgList.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource"))));
            this.imgList.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource1"))));
            this.imgList.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource2"))));
            this.imgList.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource3"))));
            this.imgList.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource4"))));
            this.imgList.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource5"))));
            this.imgList.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource6"))));
            this.imgList.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource7"))));
            this.imgList.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource8"))));
            this.imgList.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource9"))));
            this.imgList.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource10"))));
            this.imgList.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource11"))));
            // 
            // pBar
            // 
            this.pBar.Location = new System.Drawing.Point(1, 376);
            this.pBar.Maximum = 255;
            this.pBar.Name = "pBar";
            this.pBar.Size = new System.Drawing.Size(916, 10);
            this.pBar.Value = 50;
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // statusBar
            // 
            this.statusBar.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.statusBar.Location = new System.Drawing.Point(0, 392);
            this.statusBar.Name = "statusBar";
            this.statusBar.Size = new System.Drawing.Size(918, 27);
            this.statusBar.ParentChanged += new System.EventHandler(this.statusBar_ParentChanged);
            // 
            // searchTimer
            // 
            this.searchTimer.Tick += new System.EventHandler(this.searchTimer_Tick);
            // 
            // treeV
            // 
            this.treeV.Location = new System.Drawing.Point(3, 58);
            this.treeV.Name = "treeV";
            this.treeV.PathSeparator = "-";
            this.treeV.Size = new System.Drawing.Size(153, 312);
            this.treeV.TabIndex = 86;
            this.treeV.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeV_AfterSelect);
            // 
            // opDlg
            // 
            this.opDlg.FileName = "Cmd_Config";
            this.opDlg.Filter = "*.txt | *.csv";
            // 
            // svDlg
            // 
            this.svDlg.FileName = "Cmd_Config";
            this.svDlg.Filter = "*.txt | *.csv";
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(918, 419);
            this.Controls.Add(this.treeV);
            this.Controls.Add(this.statusBar);
            this.Controls.Add(this.pBar);
            this.Controls.Add(this.searchBar);
            this.Controls.Add(this.lstV);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.Name = "frmMain";
            this.Text = "Form1";
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.Activated += new System.EventHandler(this.frmMain_Activated);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmMain_Closing);
            this.ResumeLayout(false);

        }
        #endregion

    }
}
