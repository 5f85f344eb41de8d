// Replacement of the maker's library LANNOTRA: shared tables and flags.
using System.Threading;

namespace LANNOTRA
{
    public class Var
    {
        /// <summary>Baud rates by DCON baud code 3..10.</summary>
        public static int[] BaudRateSelection = { 0, 0, 0, 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200 };
        public static string[] checksumStr = { "Disabled", "Enabled" };
        public static string[] parityFormatStr = { "N81", "N82", "E81", "O81" };
        public static string[] parityS = { "N81", "N82", "E81", "O81" };
        public static string[] parityString = { "None,8,1", "None,8,2", "Even,8,1", "Odd,8,1" };
        public static string[] protocolStr = { "DCON", "Modbus RTU", string.Empty, "Modbus ASCII" };

        /// <summary>Text of each result code of IOAPI.doDCONCmd and IOAPI.doModbusCmd.</summary>
        public static string[] ErrorCodeStr =
        {
            "OK",
            "COM port not opened",
            "Send failed",
            "Timeout, no response",
            "Checksum error",
            "Response format error",
            "CRC error",
            "LRC error",
            "Response from another address",
            "COM port does not exist",
            "Line lost",
            "Command string error",
            "Invalid command",
            "Modbus exception"
        };

        public static string msg_loadError0 = "Correct";
        public static string msg_loadError1 = "Module not exist";
        public static string msg_loadError2 = "Module not found";
        public static string msg_loadError3 = "Wrong module";
        public static string msg_loadError4 = "open failed";
        public static string msg_loadError5 = "not exist";

        public static volatile bool quitSearch;
        public static volatile bool waitFlag;
        public static volatile bool canUpdate = true;
        public static bool lockUI;
        public static bool usingRU;
        public static double maxLooptime = 100;

        /// <summary>Waits up to a second for the plug-in polling to finish its update.</summary>
        public static bool waitReady()
        {
            for (int i = 0; i < 100 && !canUpdate; i++)
                Thread.Sleep(10);
            return canUpdate;
        }
    }
}
