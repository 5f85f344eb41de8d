// Replacement of the maker's library LANNOTRA: events, start-up, platform, paths, module lists,
// plug-in loading and the project line of a module.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace LANNOTRA
{
    public class EventCenter
    {
        public delegate void SearchingProgressHandler(SearchComportOption option, CIO io);
        public delegate void IOFoundEventHandler(CIO io);
        public delegate void SearchingDoneHandler();
        public delegate void ChangeAddressHandler(CIO io);
        public delegate void ExceptionHandler(string exceptionSource, string msg);
        public delegate void FormActivatedHandler(string id, IntPtr handle);
        public delegate void AddCOMNodeHandler(int port);
        public delegate void ForIOConfigEventHandler(CIO io, int grade, string title, string message);
        public delegate void UpdatedMessageHandler(CIO io, string msg);
        public delegate void ConfigEventHandler(int grade, string title, string message);

        public static event SearchingProgressHandler SearchingEvent;
        public static event IOFoundEventHandler FindIOEvent;
        public static event SearchingDoneHandler SearchDoneEvent;
        public static event ChangeAddressHandler updateAddressEvent;
        public static event ExceptionHandler ExceptionEvent;
        public static event FormActivatedHandler FormActivatedEvent;
        public static event AddCOMNodeHandler OnAddCOMNodeEvent;
        public static event ForIOConfigEventHandler doIOConfigEvent;
        public static event UpdatedMessageHandler doUpdateMessageEvent;
        public static event ConfigEventHandler doConfigEvent;

        public static void Raise(string message, string title)
        {
            if (ExceptionEvent != null)
                ExceptionEvent(message, title);
        }

        public static void OnAddCOMNode(int port)
        {
            if (OnAddCOMNodeEvent != null)
                OnAddCOMNodeEvent(port);
        }

        public static void Searching(SearchComportOption option, CIO io)
        {
            if (SearchingEvent != null)
                SearchingEvent(option, io);
        }

        public static void FindIO(CIO io)
        {
            if (FindIOEvent != null)
                FindIOEvent(io);
        }

        public static void SearchDone()
        {
            if (SearchDoneEvent != null)
                SearchDoneEvent();
        }

        public static void FormActivated(string id, IntPtr handle)
        {
            if (FormActivatedEvent != null)
                FormActivatedEvent(id, handle);
        }

        /// <summary>A plug-in's fresh data for its module.</summary>
        public static void UpdateMessage(CIO io, string msg)
        {
            if (doUpdateMessageEvent != null)
                doUpdateMessageEvent(io, msg);
        }

        /// <summary>A command sent to a module and its reply (grade 0) or error (grade 1).</summary>
        public static void Config(CIO io, int result, string command, string reply)
        {
            int grade = result == 0 ? 0 : 1;
            if (doConfigEvent != null)
                doConfigEvent(grade, command, reply);
            if (doIOConfigEvent != null)
                doIOConfigEvent(io, grade, command, reply);
        }
    }

    public class FileUtil
    {
        /// <summary>The program's folder, ending with a separator.</summary>
        public static string GetAppPath()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            return dir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? dir : dir + Path.DirectorySeparatorChar;
        }

        public static bool IsFileExist(string file)
        {
            return File.Exists(file);
        }

        public static void MKDir(string dir)
        {
            Directory.CreateDirectory(dir);
        }
    }

    /// <summary>The controller the program runs on; a desktop unless system\controller.ini says otherwise.</summary>
    public class Platform
    {
        internal static IniFile controller = new IniFile();
        internal static int selectedSlot;

        /// <summary>The program's folder, without a separator at the end.</summary>
        public static string GetAppPath()
        {
            return FileUtil.GetAppPath().TrimEnd(Path.DirectorySeparatorChar);
        }

        /// <summary>A PlatformFlag value.</summary>
        public static int GetPlatForm()
        {
            return Convert.ToInt32(controller.Get("Controller", "platform") ?? "0");
        }

        public static int GetSlotCount()
        {
            return Convert.ToInt32(controller.Get("Controller", "slots") ?? "0");
        }

        /// <summary>
        /// Makes the backplane line reach the given slot. Returns the ID of a parallel (8K or 9K)
        /// module in that slot, which no serial command reaches, and an empty string otherwise.
        /// </summary>
        public static string ChangeToSlot(byte slot)
        {
            selectedSlot = slot;
            foreach (pacCOM com in IOAPI.pacPortList)
            {
                UartPort u = IOAPI.GetUart(com.portNum);
                if (com.isBackplaneCOM && u.IsOpen)
                {
                    lock (u.Lock)
                        u.SelectSlot(slot);
                }
            }
            string id = (controller.Get("Controller", "slot" + slot) ?? string.Empty).Split(',')[0].Trim();
            if (id.StartsWith("80") || id.StartsWith("81") || id.StartsWith("90") || id.StartsWith("91"))
                return id;
            return string.Empty;
        }
    }

    public class IOList
    {
        private static List<string> LoadGroup(string group)
        {
            List<string> ids = new List<string>();
            foreach (KeyValuePair<string, List<KeyValuePair<string, string>>> s in Document.AllModules())
            {
                if (s.Key != string.Empty && Document.Value(s.Value, "Group") == group)
                    ids.Add(s.Key);
            }
            return ids;
        }

        public static List<string> Load87KList() { return LoadGroup("87K"); }
        public static List<string> Load7KList() { return LoadGroup("7K"); }
        public static List<string> LoadtMList() { return LoadGroup("tM"); }
        public static List<string> LoadZTList() { return LoadGroup("ZT"); }
        public static List<string> LoadGASList() { return LoadGroup("GAS"); }
        public static List<string> LoadOthers() { return LoadGroup("Others"); }
    }

    public class Utility
    {
        public static int OSPlatform;
        public static string PacName = string.Empty;
        public static bool WhatsNew;
        public static bool Debug;
        public static List<IPlugin> objList = new List<IPlugin>();

        /// <summary>
        /// Reads the platform (system\controller.ini, when there is one), the COM ports
        /// (system\ports.ini) and whether this version starts for the first time.
        /// </summary>
        public static void Init()
        {
            string system = Path.Combine(FileUtil.GetAppPath(), "system");
            Platform.controller = IniFile.Load(Path.Combine(system, "controller.ini"));
            OSPlatform = Platform.GetPlatForm();
            PacName = Platform.controller.Get("Controller", "name") ?? string.Empty;
            string backplane = Platform.controller.Get("Controller", "backplane") ?? "-1";
            string xvboard = Platform.controller.Get("Controller", "xvboard") ?? "-1";

            IOAPI.pacPortList.Clear();
            foreach (KeyValuePair<string, List<KeyValuePair<string, string>>> s in IniFile.Load(Path.Combine(system, "ports.ini")).sections)
            {
                if (!s.Key.StartsWith("COM"))
                    continue;
                pacCOM c = new pacCOM();
                c.portName = s.Key;
                c.portNum = Convert.ToInt16(s.Key.Substring(3));
                c.address = Document.Value(s.Value, "address");
                c.isBackplaneCOM = c.portNum.ToString() == backplane;
                c.xVBoard = c.portNum.ToString() == xvboard;
                IOAPI.pacPortList.Add(c);
            }

            string version = Assembly.GetEntryAssembly() == null ? "0" : Assembly.GetEntryAssembly().GetName().Version.ToString();
            WhatsNew = Document.GetSetting("Program", "WhatsNew") != version;
            if (WhatsNew)
                Document.SetSetting("Program", "WhatsNew", version);
            Debug = Document.GetSetting("Program", "Debug") == "1";
        }

        /// <summary>Shows the form ns.className of a tool DLL as a dialog.</summary>
        public static void LoadDLL(string path, string ns, string className)
        {
            Assembly asm = Assembly.LoadFrom(path);
            Form f = (Form)Activator.CreateInstance(asm.GetType(ns + "." + className, true));
            f.ShowDialog();
            f.Dispose();
        }

        /// <summary>
        /// Loads the module plug-in of a DLL for io (its IPlugin class is made with io and offline),
        /// shows its window and adds it to objList for polling.
        /// </summary>
        public static void LoadIO(string path, CIO io, bool offline)
        {
            Assembly asm = Assembly.LoadFrom(path);
            foreach (Type t in asm.GetTypes())
            {
                if (typeof(IPlugin).IsAssignableFrom(t) && !t.IsAbstract)
                {
                    io.isOffline = offline;
                    io.plugRemoved = false;
                    io.stopUpdate = false;
                    io.failedCnt = 0;
                    IPlugin plug = (IPlugin)Activator.CreateInstance(t, io, offline);
                    Form f = plug as Form;
                    if (f != null)
                    {
                        f.Activated += delegate { EventCenter.FormActivated(io.module.ID, f.Handle); };
                        f.Show();
                    }
                    objList.Add(plug);
                    return;
                }
            }
            throw new TypeLoadException("No plug-in in " + path);
        }

        public static void RemovePlugIn(CIO io)
        {
            objList.RemoveAll(delegate(IPlugin p) { return p.GetIO() == io; });
        }

        /// <summary>Loads a module's data and command lists, as Setting mode needs them.</summary>
        public static void LoadIOBasicInfo(ref CIO io)
        {
            Document.LoadModuleINI(io.module.ID, ref io);
            io.CheckProtocolSupport(ref io, Debug);
        }

        /// <summary>The section name of a module in a project's .dat and .cfg files.</summary>
        public static string ToIOCommStr(CIO io)
        {
            return string.Format("COM{0},{1},{2},{3},{4},{5},{6},{7}", io.usePort, io.module.ID, io.netAddress, io.slotLocate,
                io.useBaudrate, io.useChecksum, Var.parityFormatStr[io.parityIndex], io.useProtocol);
        }

        /// <summary>
        /// A module from its project line, as frmMain's ShowSearchIO joins it: "COMn;name;address
        /// or slot;baud;checksum;format;type;[protocol]description;firmware;protocols;ID".
        /// </summary>
        public static CIO convertIOFromSearchInfo(string line)
        {
            string[] f = line.Split(';');
            CIO io = new CIO();
            io.usePort = Convert.ToInt16(f[0].Substring(3));
            io.module.Aliases = f[1].Trim().TrimStart('-').Replace("(87K)", "").Replace("(8K)", "");
            io.module.ID = f.Length > 10 ? f[10] : io.module.Aliases;
            if (f[2].StartsWith("Slot"))
            {
                io.slotLocate = Convert.ToInt16(f[2].Substring(4));
                io.netAddress = 0;
            }
            else
                io.netAddress = Convert.ToInt16(f[2].Substring(0, f[2].IndexOf('[')));
            if (f[6].StartsWith("87PN Slot "))
            {
                io.module.ru87K = true;
                io.slotLocate = Convert.ToInt16(f[6].Substring(10));
            }
            if (f[3] == "-")
            {
                io.module.moduleType = (int)ModuleType.REMOTE_PACKAGE;
                io.netAddress = -1;
            }
            else
            {
                io.useBaudrate = Array.IndexOf(Var.BaudRateSelection, Convert.ToInt32(f[3]));
                io.useChecksum = (short)Array.IndexOf(Var.checksumStr, f[4]);
                int format = Array.IndexOf(Var.parityS, f[5]);
                io.useParity = (short)(format == 2 ? 2 : format == 3 ? 1 : 0);
                io.useStopBit = (short)(format == 1 ? 2 : 1);
            }
            string protocol = f[7].Substring(1, f[7].IndexOf(']') - 1);
            io.useProtocol = (short)Math.Max(0, Array.IndexOf(Var.protocolStr, protocol));
            io.module.ioDescr = f[7].Substring(f[7].IndexOf(']') + 1);
            io.module.configFirmware = f[8];
            io.supportedProtocol = Convert.ToInt16(f[9]);
            io.searchedInfoStr = line;
            return io;
        }
    }
}
