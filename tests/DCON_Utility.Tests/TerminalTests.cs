/*
 * Each test gets a fresh App state, a run of Utility.Init, and a shown frmTerminal with activated
 * set to true. Send fills the port, protocol, baud, checksum, format and command controls, runs
 * SendCmd, and reads txtRec. The tests cover DCON replies at matching and mismatched settings, and
 * raw Modbus RTU and ASCII replies. They also cover a checksum reply from a loopback TCP listener
 * registered as COM9, building a command from the model, module, slot and command lists, and
 * saving the event list to a log file.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using LANNOTRA;
using Xunit;

namespace DCON_Utility.Tests
{
    /// <summary>The Command Line window's own send path, against the modules ModuleSim plays.</summary>
    [Collection("App")]
    public class TerminalTests
    {
        private frmTerminal terminal;

        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts from its own terminal.
        /// </summary>
        public TerminalTests()
        {
            App.Fresh();
            Utility.Init();
            terminal = new frmTerminal(null);
            terminal.Show();
            App.Set(terminal, "activated", true);
        }

        /// <summary>Sends a command at the given line settings (baud rate and format as listed) and returns the reply shown.</summary>
        private string Send(string port, int protocol, string baud, int checksum, int format, string cmd)
        {
            App.Call(terminal, "ChangePortOption", port);
            ((ComboBox)App.Get(terminal, "cboProtocol")).SelectedIndex = protocol;
            ComboBox cboBaud = (ComboBox)App.Get(terminal, "cboBaudrate");
            // A baud string that isn't in the list gives IndexOf -1, which clears the selection.
            cboBaud.SelectedIndex = cboBaud.Items.IndexOf(baud);
            ((ComboBox)App.Get(terminal, "cboChecksum")).SelectedIndex = checksum;
            ((ComboBox)App.Get(terminal, "cboParity")).SelectedIndex = format;
            ((TextBox)App.Get(terminal, "txtCmd")).Text = cmd;
            App.Call(terminal, "SendCmd");
            // The reply is read as soon as SendCmd returns, so the test needs it in place by then.
            return ((TextBox)App.Get(terminal, "txtRec")).Text;
        }

        [Fact]
        public void DCONCommandsReachTheModuleAtItsOwnSettings()
        {
            Assert.Equal("!017017", Send("COM1", 0, "9600", 0, 0, "$01M"));
            Assert.Equal("!01A2.10", Send("COM1", 0, "9600", 0, 0, "$01F"));
            // No module answers at address 05, so the error text at index 3 is shown.
            Assert.Equal(Var.ErrorCodeStr[3], Send("COM1", 0, "9600", 0, 0, "$05M"));
            Assert.Equal("?01", Send("COM1", 0, "9600", 0, 0, "$01Z"));
            // Module 02 gives no reply at checksum index 0 but answers at index 1, so it needs the
            // checksum setting to match.
            Assert.Equal(Var.ErrorCodeStr[3], Send("COM1", 0, "19200", 0, 2, "$02M"));
            Assert.Equal("!027060", Send("COM1", 0, "19200", 1, 2, "$02M"));
            ListBox events = (ListBox)App.Get(terminal, "lstEvent");
            // Each event line joins the command and its reply with "==>".
            Assert.Contains("$02M==>!027060", events.Items.Cast<object>().Select(i => i.ToString()));

            TextBox typed = (TextBox)App.Get(terminal, "txtCmd");
            typed.Text = "";
            // Setting SelectedText inserts each key at the caret, like typing. The lower-case f
            // coming back as F, with the caret at 4, shows that input is upper-cased and the caret
            // stays at the end.
            foreach (char key in "$02f")
                typed.SelectedText = key.ToString();
            Assert.Equal("$02F", typed.Text);
            Assert.Equal(4, typed.SelectionStart);
        }

        [Fact]
        public void ModbusRTUAndASCIIReturnTheModuleNameAndExceptionsRaw()
        {
            Assert.StartsWith("01 46 00 06 4D 2D 37 30 31 37", Send("COM2", 1, "9600", 0, 0, "01 46 00"));
            // The ASCII reply has no spaces, so they are removed from the expected string.
            Assert.StartsWith(":02460006 4D2D37303630".Replace(" ", ""), Send("COM2", 2, "9600", 0, 0, ":024600"));
            // Function 05 gets the Modbus exception reply: function code plus 0x80 (85), then
            // exception code 01.
            Assert.StartsWith("01 85 01", Send("COM2", 1, "9600", 0, 0, "01 05 00 00 FF 00"));
            // A baud mismatch gives the error text with a leading space.
            Assert.Equal(" " + Var.ErrorCodeStr[3], Send("COM2", 1, "19200", 0, 0, "01 46 00"));
        }

        [Fact]
        public void AReplyWithAWrongChecksumIsReported()
        {
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint.
            TcpListener fake = new TcpListener(IPAddress.Loopback, 0);
            fake.Start();
            pacCOM com = new pacCOM();
            com.portNum = 9;
            com.portName = "COM9";
            com.address = "127.0.0.1:" + ((IPEndPoint)fake.LocalEndpoint).Port;
            // Registering COM9 with this loopback address lets Send on COM9 reach the listener.
            IOAPI.pacPortList.Add(com);
            Thread device = new Thread(() =>
            {
                Socket s = fake.AcceptSocket();
                byte[] b = new byte[256];
                // The fake device reads until the command's closing CR arrives.
                while (s.Receive(b) > 0)
                {
                    if (Encoding.ASCII.GetString(b).Contains("\r"))
                        break;
                }
                // The normal reply gets "00" in place of a checksum. With checksum index 1, the
                // test expects ErrorCodeStr[4].
                s.Send(Encoding.ASCII.GetBytes("!017017" + "00\r"));
                s.Close();
            });
            device.Start();
            Assert.Equal(Var.ErrorCodeStr[4], Send("COM9", 0, "9600", 1, 0, "$01M"));
            // The timeout keeps a stuck device thread from holding the test.
            device.Join(2000);
            fake.Stop();
        }

        [Fact]
        public void AModelAndModuleFillTheCommandListAndATitleBuildsItsCommand()
        {
            App.Call(terminal, "ChangePortOption", "COM1");
            ((ComboBox)App.Get(terminal, "cboModel")).SelectedIndex = 1;
            ComboBox ids = (ComboBox)App.Get(terminal, "cboIOList");
            ids.SelectedIndex = ids.Items.IndexOf("7017");
            ((ComboBox)App.Get(terminal, "cboSlot")).SelectedIndex = 5;
            ListBox cmds = (ListBox)App.Get(terminal, "lstCmd");
            cmds.SelectedIndex = cmds.Items.IndexOf("GET_FIRMWARE_VERSION");
            Assert.Equal("$05F", ((TextBox)App.Get(terminal, "txtCmd")).Text);
        }

        [Fact]
        public void SaveWritesTheEventsUnderLoggerReport()
        {
            Send("COM1", 0, "9600", 0, 0, "$01M");
            // The click handler is called directly, with null sender and arguments.
            App.Call(terminal, "btnSaveEvent_Click", null, null);
            string log = File.ReadAllText(Path.Combine(App.Dir, "logger_report", "Command_Line_Result.log"));
            Assert.Contains("$01M==>!017017", log);
        }
    }
}
