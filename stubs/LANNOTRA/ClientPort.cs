// Replacement of the maker's library LANNOTRA: a COM port, its search options and its search for
// modules, the pool of ports in use, and the module queries the search makes.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace LANNOTRA
{
    public class ComClient
    {
        public UartPort _IOPort;
    }

    public class ClientPort
    {
        public short portNum;
        public SearchComportOption sOption;
        public int existState = (int)ComPortExistance.EXIST;
        public bool opened;
        public string errStr = string.Empty;
        public int lastError;
        public ComClient client;
        public volatile bool searchFlag;
        /// <summary>Replaced, not changed, while a search adds to it, so the form can walk it meanwhile.</summary>
        public List<CIO> searchIOList = new List<CIO>();
        public bool backplaneCom;
        public bool xvCom;

        private Thread searchThread;
        private volatile bool stopRequested;

        public ClientPort(short port)
        {
            portNum = port;
            pacCOM com = IOAPI.GetPacCOM(port);
            backplaneCom = com != null && com.isBackplaneCOM;
            xvCom = com != null && com.xVBoard;
            sOption = LoadSearchOption(port, backplaneCom);
        }

        public bool Open()
        {
            int res = IOAPI.uart_Open(portNum, 0, 0, 0, 0);
            lastError = IOAPI.lastError;
            if (res == 0)
            {
                existState = (int)ComPortExistance.EXIST;
                opened = true;
                client = new ComClient();
                client._IOPort = IOAPI.GetUart(portNum);
                return true;
            }
            existState = res == -1 ? (int)ComPortExistance.NOTEXIST : (int)ComPortExistance.OPENERROR;
            errStr = res == -1 ? "COM" + portNum + " does not exist" : "COM" + portNum + " open failed";
            opened = false;
            return false;
        }

        public void Close()
        {
            IOAPI.uart_Close(portNum);
            opened = false;
        }

        #region search options
        /// <summary>The port's stored options; a backplane's slots and its one line setting by default.</summary>
        private static SearchComportOption LoadSearchOption(short port, bool backplane)
        {
            SearchComportOption o = new SearchComportOption();
            o.portNumber = port;
            string section = "COM" + port;
            if (Document.GetSetting(section, "Start") == null)
            {
                o.baudrate.Add(10);
                if (backplane)
                    o.endAddress = (short)Platform.GetSlotCount();
                else
                    o.baudrate.Add(6);
                return o;
            }
            o.startAddress = Convert.ToInt16(Document.GetSetting(section, "Start"));
            o.endAddress = Convert.ToInt16(Document.GetSetting(section, "End"));
            foreach (string b in Document.GetSetting(section, "Baud").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                o.baudrate.Add(Convert.ToInt16(b));
            o.noChecksum = Document.GetSetting(section, "NoChecksum") == "1";
            o.needChecksum = Document.GetSetting(section, "NeedChecksum") == "1";
            o.useDCON = Document.GetSetting(section, "DCON") == "1";
            o.useRTU = Document.GetSetting(section, "RTU") == "1";
            o.useASCII = Document.GetSetting(section, "ASCII") == "1";
            o.useN81 = Document.GetSetting(section, "N81") == "1";
            o.useN82 = Document.GetSetting(section, "N82") == "1";
            o.useEven = Document.GetSetting(section, "E81") == "1";
            o.useOdd = Document.GetSetting(section, "O81") == "1";
            o.needRUAddrMode = Document.GetSetting(section, "RUAddrMode") == "1";
            o.needLoadIOConfig = Document.GetSetting(section, "LoadIOConfig") == "1";
            o.useTimeout = Convert.ToInt16(Document.GetSetting(section, "Timeout"));
            return o;
        }

        public void SaveSearchOption()
        {
            string section = "COM" + portNum;
            List<string> bauds = new List<string>();
            foreach (short b in sOption.baudrate)
                bauds.Add(b.ToString());
            Document.SetSetting(section, "Start", sOption.startAddress.ToString());
            Document.SetSetting(section, "End", sOption.endAddress.ToString());
            Document.SetSetting(section, "Baud", string.Join(",", bauds.ToArray()));
            Document.SetSetting(section, "NoChecksum", sOption.noChecksum ? "1" : "0");
            Document.SetSetting(section, "NeedChecksum", sOption.needChecksum ? "1" : "0");
            Document.SetSetting(section, "DCON", sOption.useDCON ? "1" : "0");
            Document.SetSetting(section, "RTU", sOption.useRTU ? "1" : "0");
            Document.SetSetting(section, "ASCII", sOption.useASCII ? "1" : "0");
            Document.SetSetting(section, "N81", sOption.useN81 ? "1" : "0");
            Document.SetSetting(section, "N82", sOption.useN82 ? "1" : "0");
            Document.SetSetting(section, "E81", sOption.useEven ? "1" : "0");
            Document.SetSetting(section, "O81", sOption.useOdd ? "1" : "0");
            Document.SetSetting(section, "RUAddrMode", sOption.needRUAddrMode ? "1" : "0");
            Document.SetSetting(section, "LoadIOConfig", sOption.needLoadIOConfig ? "1" : "0");
            Document.SetSetting(section, "Timeout", sOption.useTimeout.ToString());
        }
        #endregion

        #region search
        /// <summary>
        /// Starts searching the port on a background thread, which closes the port at its end;
        /// false, with errStr, when it can't.
        /// </summary>
        public bool StartSearch()
        {
            if (searchFlag)
            {
                errStr = "COM" + portNum + " is searching";
                return false;
            }
            if (!opened && !Open())
                return false;
            searchIOList = new List<CIO>();
            stopRequested = false;
            Var.quitSearch = false;
            searchFlag = true;
            searchThread = new Thread(Search);
            searchThread.IsBackground = true;
            searchThread.Start();
            return true;
        }

        public void StopSearch()
        {
            stopRequested = true;
            if (searchThread != null && searchThread != Thread.CurrentThread)
                searchThread.Join(3000);
            searchFlag = false;
        }

        private bool Stopped
        {
            get { return stopRequested || Var.quitSearch; }
        }

        /// <summary>Each baud rate, format, protocol and checksum setting chosen, as CIOs to probe with.</summary>
        private List<CIO> LineSettings()
        {
            List<CIO> list = new List<CIO>();
            bool[] formats = { sOption.useN81, sOption.useN82, sOption.useEven, sOption.useOdd };
            foreach (short baud in sOption.baudrate)
            {
                for (int f = 0; f < 4; f++)
                {
                    if (!formats[f])
                        continue;
                    List<short[]> protocols = new List<short[]>();
                    if (sOption.useDCON && sOption.noChecksum)
                        protocols.Add(new short[] { 0, 0 });
                    if (sOption.useDCON && sOption.needChecksum)
                        protocols.Add(new short[] { 0, 1 });
                    if (sOption.useRTU)
                        protocols.Add(new short[] { 1, 0 });
                    if (sOption.useASCII)
                        protocols.Add(new short[] { 3, 0 });
                    foreach (short[] p in protocols)
                    {
                        CIO io = new CIO();
                        io.usePort = portNum;
                        io.useBaudrate = baud;
                        io.useParity = (short)(f == 2 ? 2 : f == 3 ? 1 : 0);
                        io.useStopBit = (short)(f == 1 ? 2 : 1);
                        io.useProtocol = p[0];
                        io.useChecksum = p[1];
                        io.useTimeout = sOption.useTimeout;
                        list.Add(io);
                    }
                }
            }
            return list;
        }

        private static CIO Probe(CIO setting, short address, short slot)
        {
            CIO io = new CIO();
            io.usePort = setting.usePort;
            io.useBaudrate = setting.useBaudrate;
            io.useParity = setting.useParity;
            io.useStopBit = setting.useStopBit;
            io.useProtocol = setting.useProtocol;
            io.useChecksum = setting.useChecksum;
            io.useTimeout = setting.useTimeout;
            io.netAddress = address;
            io.slotLocate = slot;
            return io;
        }

        private void Search()
        {
            try
            {
                List<CIO> settings = LineSettings();
                if (backplaneCom)
                {
                    for (short slot = sOption.startAddress; slot <= sOption.endAddress && !Stopped; slot++)
                    {
                        string parallel = Platform.ChangeToSlot((byte)slot);
                        if (parallel != string.Empty)
                        {
                            CIO io = Probe(new CIO(), -1, slot);
                            io.usePort = portNum;
                            io.module.moduleType = (int)ModuleType.REMOTE_PACKAGE;
                            Found(io, parallel);
                            continue;
                        }
                        foreach (CIO setting in settings)
                        {
                            CIO io = Probe(setting, 0, slot);
                            EventCenter.Searching(sOption, io);
                            string name = string.Empty;
                            if (Stopped || Protocol.GetModuleName(io, ref name) == 0)
                            {
                                if (!Stopped)
                                    Found(io, name);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    List<string> found = new List<string>();
                    foreach (CIO setting in settings)
                    {
                        for (int address = sOption.startAddress; address <= sOption.endAddress && !Stopped; address++)
                        {
                            if (found.Contains(setting.useProtocol + ":" + address))
                                continue;
                            CIO io = Probe(setting, (short)address, -1);
                            EventCenter.Searching(sOption, io);
                            string name = string.Empty;
                            if (Protocol.GetModuleName(io, ref name) == 0 && !Stopped)
                            {
                                foreach (CIO added in Found(io, name))
                                    found.Add(added.useProtocol + ":" + added.netAddress);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                errStr = ex.Message;
                Document.TLog("Exception", "Search COM" + portNum + " " + ex.Message);
            }
            finally
            {
                Close();
                searchFlag = false;
                EventCenter.SearchDone();
            }
        }

        /// <summary>
        /// Adds a module that answered, with its firmware and module data, and, for an RU-87Pn
        /// unit in RU address mode, the 87K modules of its slots after it. Returns those added.
        /// </summary>
        private List<CIO> Found(CIO io, string name)
        {
            List<CIO> added = new List<CIO>();
            io.module.ID = name;
            if (io.module.moduleType == (int)ModuleType.REMOTE_PACKAGE)
                io.module.Firmware = "0";
            else if (io.useProtocol == 0)
                io.module.Firmware = Protocol.GetFirmware(io);
            io.module.configFirmware = io.module.Firmware;
            Document.LoadModuleINI(name, ref io);
            io.CheckProtocolSupport(ref io, Utility.Debug);
            List<short> slotAddresses = new List<short>();
            if (name.StartsWith("RU"))
                Protocol.GetUnitStatus(io, slotAddresses);
            AddIOToSearchPort(io);
            EventCenter.FindIO(io);
            added.Add(io);
            if (sOption.needRUAddrMode)
            {
                for (short slot = 0; slot < slotAddresses.Count && !Stopped; slot++)
                {
                    if (slotAddresses[slot] < 0)
                        continue;
                    CIO slotIO = Probe(io, slotAddresses[slot], slot);
                    string slotName = string.Empty;
                    if (Protocol.GetModuleName(slotIO, ref slotName) == 0)
                    {
                        slotIO.module.ru87K = true;
                        added.AddRange(Found(slotIO, slotName));
                    }
                }
            }
            return added;
        }

        /// <summary>
        /// Adds a module to the port. A module of a search with "Get I/O Configurations", and a
        /// project's module that answered as saved, get their configuration read first.
        /// </summary>
        public void AddIOToSearchPort(CIO io)
        {
            bool readConfig = io.operateMode == (int)FunctionMode.Setting
                ? io.loadCheckErrorCode == 0 && !io.isOffline
                : sOption.needLoadIOConfig;
            if (readConfig && io.module.moduleType != (int)ModuleType.REMOTE_PACKAGE && !io.module.subCOMFlag)
                Protocol.LoadIOConfig(io);
            List<CIO> list = new List<CIO>(searchIOList);
            list.Add(io);
            searchIOList = list;
        }

        /// <summary>The module of this port with the fields a tree node shows: name, address or slot, line settings.</summary>
        public CIO findSearchedIO(CIO io)
        {
            foreach (CIO s in searchIOList)
            {
                bool sameName = s.module.ID == io.module.ID || s.module.Aliases == io.module.ID;
                bool samePlace = io.slotLocate >= 0 && !s.module.ru87K ? s.slotLocate == io.slotLocate : s.netAddress == io.netAddress;
                bool sameLine = io.module.moduleType == (int)ModuleType.REMOTE_PACKAGE
                    || (s.useBaudrate == io.useBaudrate && s.useChecksum == io.useChecksum && s.parityIndex == io.parityIndex && s.useProtocol == io.useProtocol);
                if (sameName && samePlace && sameLine)
                    return s;
            }
            return null;
        }
        #endregion
    }

    public class ClientPool
    {
        public static List<ClientPort> clientList = new List<ClientPort>();

        public static ClientPort GetClientPort(short port)
        {
            foreach (ClientPort c in clientList)
            {
                if (c.portNum == port)
                    return c;
            }
            return null;
        }

        /// <summary>Adds the port, or replaces the one of the same number, and remembers it as the last port.</summary>
        public static void AddClientPortToPool(ClientPort client)
        {
            int i = clientList.FindIndex(delegate(ClientPort c) { return c.portNum == client.portNum; });
            if (i >= 0)
                clientList[i] = client;
            else
                clientList.Add(client);
            Document.SetSetting("Program", "LastPort", client.portNum.ToString());
        }

        public static void GetLastPort(ref short port)
        {
            string last = Document.GetSetting("Program", "LastPort");
            if (last != null)
                port = Convert.ToInt16(last);
        }

        public static void ResetClientPortActiveFlag()
        {
            foreach (ClientPort c in clientList)
                c.sOption.activated = false;
        }
    }

    public class Protocol
    {
        private static short Open(CIO io)
        {
            return (short)(IOAPI.uart_Open(io.usePort, Var.BaudRateSelection[io.useBaudrate], (byte)io.useDataBit, (byte)io.useParity, (byte)io.useStopBit) == 0 ? 0 : 1);
        }

        private static short DCON(CIO io, string cmd, ref string rec)
        {
            short readCnt = 0, wT = 0;
            short res = Open(io);
            return res != 0 ? res : IOAPI.doDCONCmd(io, new CmdDebug(cmd), ref readCnt, cmd, ref rec, ref wT);
        }

        /// <summary>Asks one module for its name at its line settings: "$AAM", or Modbus 46h sub-function 00h.</summary>
        public static short GetModuleName(CIO io, ref string name)
        {
            string addr = io.netAddress.ToString("X2");
            if (io.useProtocol == 0)
            {
                string rec = string.Empty;
                short res = DCON(io, "$" + addr + "M", ref rec);
                if (res == 0 && rec.Length <= 3)
                    res = 5;
                if (res == 0)
                    name = rec.Substring(3);
                return res;
            }
            byte[] resp = new byte[256];
            short count = 0, wT = 0;
            short result = Open(io);
            if (result == 0)
                result = IOAPI.doModbusCmd(io, new CmdDebug(string.Empty), 3, new byte[] { (byte)io.netAddress, 0x46, 0x00 }, ref count, resp, ref wT);
            if (result == 0 && (count < 4 || count < 4 + resp[3]))
                result = 5;
            if (result == 0)
                name = Encoding.ASCII.GetString(resp, 4, resp[3]);
            return result;
        }

        public static string GetFirmware(CIO io)
        {
            string rec = string.Empty;
            return DCON(io, "$" + io.netAddress.ToString("X2") + "F", ref rec) == 0 && rec.Length > 3 ? rec.Substring(3) : string.Empty;
        }

        /// <summary>
        /// Reads an RU-87Pn unit's auto configuration state and slot states with this stand-in's
        /// query "$AAU" (reply "!AA", auto config 0 or 1, then per slot its state digit and the
        /// address of its module, "--" when empty).
        /// </summary>
        public static void GetUnitStatus(CIO io, List<short> slotAddresses)
        {
            string rec = string.Empty;
            if (DCON(io, "$" + io.netAddress.ToString("X2") + "U", ref rec) != 0 || rec.Length < 4)
                return;
            io.module.autoConfig = rec[3] == '1';
            for (int i = 4, slot = 0; i + 2 < rec.Length && slot < io.module.slotStatus.Length; i += 3, slot++)
            {
                io.module.slotStatus[slot] = rec[i] - '0';
                string a = rec.Substring(i + 1, 2);
                slotAddresses.Add(a == "--" ? (short)-1 : Convert.ToInt16(a, 16));
            }
        }

        /// <summary>
        /// Reads a module's configuration into its offline lists. DCON: "$AA2" gives the command
        /// that sets it again, described by its TT, CC and FF fields. Modbus: each command whose
        /// title has "GET", with its reply.
        /// </summary>
        public static void LoadIOConfig(CIO io)
        {
            io.offlineTitleList.Clear();
            io.offlineCmdList.Clear();
            io.cmdDescList.Clear();
            io.modGETTitleList.Clear();
            io.modGETCmdList.Clear();
            io.modGETRecList.Clear();
            string addr = io.netAddress.ToString("X2");
            if (io.useProtocol == 0)
            {
                string rec = string.Empty;
                if (DCON(io, "$" + addr + "2", ref rec) == 0 && rec.Length >= 9)
                {
                    string tt = rec.Substring(3, 2), cc = rec.Substring(5, 2), ff = rec.Substring(7, 2);
                    io.offlineTitleList.Add("SET_CONFIGURATION");
                    io.offlineCmdList.Add("%" + addr + addr + tt + cc + ff);
                    io.cmdDescList.Add("TT=" + tt + " CC=" + cc + " FF=" + ff);
                }
                io.alreadyConfig = io.offlineCmdList.Count > 0;
                return;
            }
            if (Open(io) != 0)
                return;
            io.CheckProtocolSupport(ref io, false);
            for (int i = 0; i < io.modTitleList.Count; i++)
            {
                if (io.modTitleList[i].ToUpper().IndexOf("GET") < 0)
                    continue;
                string cmd = addr + io.rtuCmdList[i].Substring(2);
                byte[] b = Modbus.ModbusStrToByte(cmd);
                byte[] resp = new byte[256];
                short count = 0, wT = 0;
                if (IOAPI.doModbusCmd(io, new CmdDebug(cmd), (short)b.Length, b, ref count, resp, ref wT) == 0)
                {
                    byte[] data = new byte[count];
                    Array.Copy(resp, data, count);
                    io.modGETTitleList.Add(io.modTitleList[i]);
                    io.modGETCmdList.Add(cmd);
                    io.modGETRecList.Add(Modbus.ToHex(data, " "));
                    io.cmdDescList.Add(Modbus.ToHex(data, " "));
                }
            }
            io.alreadyConfig = io.modGETCmdList.Count > 0;
        }
    }
}
