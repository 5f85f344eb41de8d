// Replacement of the maker's library LANNOTRA: the small types the program calls.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace LANNOTRA
{
    public enum PlatformFlag { Windows = 0, WinCE2 = 1, WinCE3 = 2, WinCE4 = 3, WinCE4_9000 = 4, WinCE5 = 5 }

    public enum ComPortExistance { NOTEXIST = -1, OPENERROR = 0, EXIST = 1 }

    public enum LOAD_MODULE_ERROR { NOT_EXIST = -1, NOT_FOUND = -2, NOT_MATCH = -3, NOT_OPEN = -4, NOT_EXIST_COM = -5 }

    public enum FunctionMode { Load = 0, Setting = 1 }

    public enum ModuleType { REMOTE_PACKAGE = 0, REMOTE = 1, REMOTE_PAC = 2 }

    public enum IOListenEvent { ADDIO = 0, ADDIO_FAIL = 1 }

    /// <summary>State of one slot of an RU-87Pn unit, as the unit reports it.</summary>
    public enum SlotStatusType { EMPTY = 0, CLEAR = 1, EP7K = 2, MISMATCH = 3 }

    /// <summary>A module configuration window loaded from system\ioLib.</summary>
    public interface IPlugin
    {
        CIO GetIO();
        bool CanUpdate();
        void Update();
        bool CanShutDown();
        void Shutdown();
        void OnUpdateMessage(string msg);
        void OnConfigEvent(int grade, string title, string message);
    }

    public class pBarStruct
    {
        public int val;
        public int maxVal;
        public string statusStr = string.Empty;
    }

    /// <summary>One command sent and the reply received, as the command line shows them.</summary>
    public class CmdDebug
    {
        public string cmdName = string.Empty;
        public string cmd;
        public string rec = string.Empty;
        public int cmdType;

        public CmdDebug(string command)
        {
            cmd = command;
        }
    }

    public class DCONReg
    {
        public string cmdName = string.Empty;
        public string cmd = string.Empty;
        public bool hasDefined;
    }

    public class ModbusReg
    {
        public string cmdName = string.Empty;
        public string cmd = string.Empty;
        public bool hasDefined;
        public byte funCode;
        public ushort refAddr;
        public ushort offset;
        public int cmdType;
    }

    /// <summary>A COM port of this machine, as ports.ini lists it.</summary>
    public class pacCOM
    {
        public short portNum;
        public string portName = string.Empty;
        public bool isBackplaneCOM;
        public bool xVBoard;
        public string address = string.Empty;
    }

    /// <summary>What a search of one port tries; kept per port in the program's settings.</summary>
    public class SearchComportOption
    {
        public short portNumber;
        public short startAddress = 0;
        public short endAddress = 255;
        public List<short> baudrate = new List<short>();
        public bool noChecksum = true;
        public bool needChecksum;
        public bool useDCON = true;
        public bool useRTU;
        public bool useASCII;
        public bool useN81 = true;
        public bool useN82;
        public bool useEven;
        public bool useOdd;
        public bool needRUAddrMode;
        public bool needLoadIOConfig;
        public short useTimeout = 200;
        public bool activated;
    }

    public class HiPerfTimer
    {
        private static readonly Stopwatch watch = Stopwatch.StartNew();

        /// <summary>Milliseconds since the program started.</summary>
        public double GetTicks()
        {
            return watch.Elapsed.TotalMilliseconds;
        }
    }

    public class winPlatform
    {
        /// <summary>The error code of the last failed port operation.</summary>
        public static int GetLastError()
        {
            return IOAPI.lastError;
        }
    }
}

namespace LANNOTRA.OffLineIO
{
    /// <summary>The comment lines of an offline configuration file.</summary>
    public class INIComment
    {
        public static List<string> lines = new List<string>();

        public static void Clear()
        {
            lines.Clear();
        }
    }
}
