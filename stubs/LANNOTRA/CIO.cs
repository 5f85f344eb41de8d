// Replacement of the maker's library LANNOTRA: one I/O module, its line settings, its command
// lists from the module data and its configuration as read from the line.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace LANNOTRA
{
    public class ModuleInfo
    {
        public string ID = string.Empty;
        public string Aliases = string.Empty;
        public string Firmware = string.Empty;
        public string configFirmware = string.Empty;
        public string errID = string.Empty;
        public int hVersion;
        public string ioDescr = string.Empty;
        public string moduleDLL = string.Empty;
        /// <summary>A ModuleType value, or -1 for a serial module.</summary>
        public int moduleType = -1;
        public bool remote8K;
        public bool ru87K;
        public bool dconMCU;
        public bool subCOMFlag;
        public bool autoConfig = true;
        public short slotCount;
        /// <summary>A SlotStatusType value per slot of an RU-87Pn unit.</summary>
        public int[] slotStatus = new int[16];
    }

    public class CIO
    {
        public ModuleInfo module = new ModuleInfo();

        public short usePort = 1;
        public short netAddress = 1;
        public short slotLocate = -1;
        /// <summary>The DCON baud code 3..10, an index of Var.BaudRateSelection.</summary>
        public int useBaudrate = 6;
        public short useChecksum;
        /// <summary>0 DCON, 1 Modbus RTU, 3 Modbus ASCII.</summary>
        public short useProtocol;
        public short useDataBit = 8;
        /// <summary>0 none, 1 odd, 2 even.</summary>
        public short useParity;
        public short useStopBit = 1;
        public short useTimeout = 200;
        public short useInterface;
        public short supportedProtocol;

        public int operateMode = (int)FunctionMode.Load;
        public int loadCheckErrorCode;
        public bool supportStatus;
        public string searchedInfoStr = string.Empty;

        public bool isOffline;
        public bool hasShow;
        public bool alreadyConfig;
        public bool quit;
        public bool doModel;
        public bool stopUpdate;
        public bool hasFinishFirstUpdate;
        public bool plugRemoved;
        public bool hasModbusTable;
        public bool hasDCONCmdList;
        public bool LangSaved;
        public int failedCnt;
        public double oneLoopTime;

        public List<string> dconTitleList = new List<string>();
        public List<string> dconCmdList = new List<string>();
        public List<string> modTitleList = new List<string>();
        public List<string> rtuCmdList = new List<string>();
        public List<string> asciiCmdList = new List<string>();

        public List<string> offlineTitleList = new List<string>();
        public List<string> offlineCmdList = new List<string>();
        public List<string> cmdDescList = new List<string>();
        public List<string> modGETTitleList = new List<string>();
        public List<string> modGETCmdList = new List<string>();
        public List<string> modGETRecList = new List<string>();

        public List<string> tempTitleList = new List<string>();
        public List<string> tempCmdList = new List<string>();
        public List<string> tempRecList = new List<string>();
        public List<string> tempDescList = new List<string>();

        public List<string> uiName = new List<string>();
        public List<string> uiValue = new List<string>();

        public List<DCONReg> dconPool = new List<DCONReg>();
        public List<ModbusReg> modPool = new List<ModbusReg>();

        /// <summary>0 N81, 1 N82, 2 E81, 3 O81.</summary>
        public int parityIndex
        {
            get
            {
                if (useParity == 2)
                    return 2;
                if (useParity == 1)
                    return 3;
                return useStopBit == 2 ? 1 : 0;
            }
        }

        /// <summary>
        /// Fills io's DCON and Modbus command lists from the module data of io.module.ID. The
        /// ASCII commands are the RTU ones in ':' form.
        /// </summary>
        public void CheckProtocolSupport(ref CIO io, bool debug)
        {
            io.dconTitleList.Clear();
            io.dconCmdList.Clear();
            io.modTitleList.Clear();
            io.rtuCmdList.Clear();
            io.asciiCmdList.Clear();
            List<KeyValuePair<string, string>> entry = Document.FindModule(io.module.ID);
            if (entry != null)
            {
                foreach (KeyValuePair<string, string> k in entry)
                {
                    int eq = k.Value.IndexOf('=');
                    if (eq <= 0)
                        continue;
                    string title = k.Value.Substring(0, eq).Trim();
                    string cmd = k.Value.Substring(eq + 1).Trim();
                    if (k.Key == "DCON")
                    {
                        io.dconTitleList.Add(title);
                        io.dconCmdList.Add(cmd);
                    }
                    else if (k.Key == "Modbus")
                    {
                        io.modTitleList.Add(title);
                        io.rtuCmdList.Add(cmd);
                        io.asciiCmdList.Add(":" + cmd.Replace(" ", ""));
                    }
                }
            }
            io.hasDCONCmdList = io.dconTitleList.Count > 0;
            io.hasModbusTable = io.modTitleList.Count > 0;
            io.supportedProtocol = (short)((io.hasDCONCmdList ? 1 : 0) + (io.hasModbusTable ? 2 : 0));
            if (debug)
                Document.TLog("Debug", io.module.ID + " DCON commands " + io.dconTitleList.Count + ", Modbus commands " + io.modTitleList.Count);
        }

        /// <summary>The command of a title, with index set to its place in the protocol's list (-1 when none).</summary>
        public string GetCmd(string title, ref int index)
        {
            List<string> titles = useProtocol < 1 ? dconTitleList : modTitleList;
            List<string> cmds = useProtocol < 1 ? dconCmdList : rtuCmdList;
            index = titles.IndexOf(title);
            return index < 0 ? string.Empty : cmds[index];
        }

        /// <summary>Adds the module ID, which a project line needs to find the module again.</summary>
        public void updateSearchInfoStr()
        {
            searchedInfoStr = searchedInfoStr + ";" + module.ID;
        }

        public void ShowDCONTable()
        {
            List<string[]> rows = new List<string[]>();
            foreach (DCONReg r in dconPool)
                rows.Add(new string[] { r.cmdName, r.cmd });
            ShowTable(module.ID + " DCON commands", new string[] { "Title", "Command" }, rows);
        }

        public void ShowModbusTable()
        {
            List<string[]> rows = new List<string[]>();
            foreach (ModbusReg r in modPool)
                rows.Add(new string[] { r.cmdName, r.cmd, r.funCode.ToString("X2"), r.refAddr.ToString(), r.offset.ToString() });
            ShowTable(module.ID + " Modbus commands", new string[] { "Title", "Command", "Function", "Address", "Count" }, rows);
        }

        private static void ShowTable(string caption, string[] columns, List<string[]> rows)
        {
            Form f = new Form();
            f.Text = caption;
            f.ClientSize = new Size(640, 400);
            ListView lv = new ListView();
            lv.Dock = DockStyle.Fill;
            lv.View = View.Details;
            foreach (string c in columns)
                lv.Columns.Add(c, 620 / columns.Length);
            foreach (string[] r in rows)
                lv.Items.Add(new ListViewItem(r));
            f.Controls.Add(lv);
            f.ShowDialog();
            f.Dispose();
        }

        /// <summary>Writes the DCON command pool to logger_report\&lt;ID&gt;_DCON.txt.</summary>
        public void SaveDCONPool(bool definedOnly, bool append)
        {
            List<string> lines = new List<string>();
            foreach (DCONReg r in dconPool)
            {
                if (r.hasDefined || !definedOnly)
                    lines.Add(r.cmdName + "=" + r.cmd);
            }
            SavePool("_DCON.txt", lines, append);
        }

        /// <summary>Writes the Modbus command pool to logger_report\&lt;ID&gt;_Modbus.txt.</summary>
        public void SaveModbusPool(bool definedOnly, bool append)
        {
            List<string> lines = new List<string>();
            foreach (ModbusReg r in modPool)
            {
                if (r.hasDefined || !definedOnly)
                    lines.Add(r.cmdName + "=" + r.cmd);
            }
            SavePool("_Modbus.txt", lines, append);
        }

        private void SavePool(string suffix, List<string> lines, bool append)
        {
            string dir = Path.Combine(FileUtil.GetAppPath(), "logger_report");
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, module.ID.Replace('/', '_') + suffix);
            if (append)
                File.AppendAllLines(file, lines);
            else
                File.WriteAllLines(file, lines);
        }
    }
}
