// Device stand-in: plays the I/O modules of stubs/ports.ini on each COM port's TCP address,
// for the program's tests and tries; not part of the program.
//
// This file: the ini files, the TCP listeners, the RFC 2217 line and the framing of requests.
// Usage: mono ModuleSim.exe <ports.ini> [controller.ini]

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ModuleSim
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: ModuleSim.exe <ports.ini> [controller.ini]");
                return 2;
            }
            Simulator sim = Simulator.Start(args[0], args.Length > 1 ? args[1] : null);
            foreach (string line in sim.Describe())
                Console.WriteLine(line);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }

    /// <summary>One COM port: its TCP address, its modules and (for the backplane) the slot modules.</summary>
    class Port
    {
        public int Number;
        public string Address;
        public List<Module> Modules = new List<Module>();
        public List<Module> SlotModules;   // backplane only: index = slot, null = not played
        public TcpListener Listener;
    }

    public class Simulator
    {
        /// <summary>
        /// Frames end after a fixed 20 ms without bytes, whatever the baud rate. Modbus RTU instead
        /// ends a frame after a silence of 3.5 character times at the line's speed, which is about
        /// 4 ms at 9600 baud with 11-bit characters.
        /// </summary>
        const int FrameGapMs = 20;
        const byte IAC = 0xFF, SB = 0xFA, SE = 0xF0, ComPortOption = 44;

        readonly Dictionary<int, Port> ports = new Dictionary<int, Port>();
        readonly List<Socket> clients = new List<Socket>();
        readonly object sync = new object();
        volatile bool stopped;

        /// <summary>Reads the ini files, starts listening on background threads and returns at once.</summary>
        public static Simulator Start(string portsIni, string controllerIni)
        {
            var sim = new Simulator();
            sim.Load(portsIni, controllerIni);
            try
            {
                foreach (Port p in sim.ports.Values)
                    sim.Listen(p);
            }
            catch
            {
                sim.Stop();
                throw;
            }
            return sim;
        }

        /// <summary>Closes all listeners and connections.</summary>
        public void Stop()
        {
            stopped = true;
            lock (sync)
            {
                foreach (Port p in ports.Values)
                {
                    p.Listener?.Stop();
                    p.Listener = null;
                }
                foreach (Socket s in clients)
                {
                    try { s.Shutdown(SocketShutdown.Both); } catch { }
                    s.Close();
                }
                clients.Clear();
            }
        }

        /// <summary>The module with this address on COM port 'port' (backplane slot modules are searched last).</summary>
        public Module Find(int port, int address)
        {
            lock (sync)
            {
                if (!ports.TryGetValue(port, out Port p))
                    return null;
                Module m = p.Modules.Find(x => x.Address == address);
                if (m == null && p.SlotModules != null)
                    m = p.SlotModules.Find(x => x != null && x.Address == address);
                return m;
            }
        }

        /// <summary>One line per listening port.</summary>
        public IEnumerable<string> Describe()
        {
            foreach (Port p in ports.Values.OrderBy(x => x.Number))
            {
                int slots = p.SlotModules == null ? 0 : p.SlotModules.Count(x => x != null);
                yield return string.Format("COM{0} listening on {1}: {2} module(s){3}", p.Number, p.Address,
                    p.Modules.Count, p.SlotModules == null ? "" : ", backplane with " + slots + " serial slot module(s)");
            }
        }

        // ---- ini files ----

        // Sections of an ini file, each a list of (key, value) pairs in file order.
        static Dictionary<string, List<KeyValuePair<string, string>>> ReadIni(string path)
        {
            var result = new Dictionary<string, List<KeyValuePair<string, string>>>(StringComparer.OrdinalIgnoreCase);
            List<KeyValuePair<string, string>> section = null;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw;
                int semi = line.IndexOf(';');
                if (semi >= 0)
                    line = line.Substring(0, semi);
                line = line.Trim();
                if (line.Length == 0)
                    continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    string name = line.Substring(1, line.Length - 2).Trim();
                    if (!result.TryGetValue(name, out section))
                        result[name] = section = new List<KeyValuePair<string, string>>();
                    continue;
                }
                int eq = line.IndexOf('=');
                if (section == null || eq < 0)
                    continue;
                section.Add(new KeyValuePair<string, string>(line.Substring(0, eq).Trim().ToLowerInvariant(), line.Substring(eq + 1).Trim()));
            }
            return result;
        }

        static string Get(List<KeyValuePair<string, string>> section, string key)
        {
            return section.Where(kv => kv.Key == key).Select(kv => kv.Value).FirstOrDefault();
        }

        void Load(string portsIni, string controllerIni)
        {
            var ini = ReadIni(portsIni);
            var addresses = new Dictionary<int, string>();
            foreach (var sec in ini)
            {
                if (!sec.Key.StartsWith("COM", StringComparison.OrdinalIgnoreCase) || !int.TryParse(sec.Key.Substring(3), out int n))
                    continue;
                string addr = Get(sec.Value, "address");
                if (addr == null)
                    continue;
                addresses[n] = addr;
                var p = new Port { Number = n, Address = addr };
                foreach (var kv in sec.Value)
                    if (kv.Key == "module" && kv.Value.Length > 0)
                        p.Modules.Add(Module.Parse(kv.Value));
                if (p.Modules.Count > 0)
                    ports[n] = p;
            }
            if (controllerIni == null)
                return;

            var ctrl = ReadIni(controllerIni);
            if (!ctrl.TryGetValue("Controller", out var c))
                throw new InvalidDataException("no [Controller] section in " + controllerIni);
            string bp = Get(c, "backplane");
            if (string.IsNullOrEmpty(bp))
                return;
            int bpNum = int.Parse(bp);
            if (!addresses.ContainsKey(bpNum))
                throw new InvalidDataException("backplane COM" + bpNum + " has no address in " + portsIni);
            if (!ports.TryGetValue(bpNum, out Port bport))
                ports[bpNum] = bport = new Port { Number = bpNum, Address = addresses[bpNum] };
            int.TryParse(Get(c, "slots") ?? "0", out int count);
            bport.SlotModules = new List<Module>();
            for (int i = 0; i < count || Get(c, "slot" + i) != null; i++)
            {
                string line = Get(c, "slot" + i) ?? "";
                bool serial87 = line.StartsWith("87");
                bport.SlotModules.Add(serial87 ? Module.ParseSlot(line) : null);
            }
        }

        // ---- network ----

        static IPEndPoint EndPoint(string address)
        {
            int colon = address.LastIndexOf(':');
            string host = address.Substring(0, colon);
            int port = int.Parse(address.Substring(colon + 1));
            if (!IPAddress.TryParse(host, out IPAddress ip))
                ip = Dns.GetHostAddresses(host).First(a => a.AddressFamily == AddressFamily.InterNetwork);
            return new IPEndPoint(ip, port);
        }

        void Listen(Port p)
        {
            var listener = new TcpListener(EndPoint(p.Address));
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            p.Listener = listener;
            var t = new Thread(() => AcceptLoop(p, listener)) { IsBackground = true, Name = "COM" + p.Number };
            t.Start();
        }

        void AcceptLoop(Port p, TcpListener listener)
        {
            while (!stopped)
            {
                Socket s;
                try { s = listener.AcceptSocket(); }
                catch { return; }
                s.NoDelay = true;
                lock (sync)
                {
                    if (stopped)
                    {
                        s.Close();
                        return;
                    }
                    clients.Add(s);
                }
                var conn = new Connection { Sim = this, Port = p, Socket = s };
                new Thread(conn.Run) { IsBackground = true, Name = "COM" + p.Number + " client" }.Start();
            }
        }

        void Forget(Socket s)
        {
            lock (sync)
                clients.Remove(s);
            s.Close();
        }

        /// <summary>One TCP connection: its line settings, its selected slot and the telnet/frame parser.</summary>
        class Connection
        {
            public Simulator Sim;
            public Port Port;
            public Socket Socket;
            int baud, dataBits = 8, parity, stopBits = 1, slot;
            readonly List<byte> frame = new List<byte>();
            readonly List<byte> sub = new List<byte>();
            int state; // 0 data, 1 after IAC, 2 skip option byte, 3 in SB, 4 IAC in SB

            public void Run()
            {
                var buf = new byte[4096];
                try
                {
                    while (!Sim.stopped)
                    {
                        // With a frame pending, wait at most the inactivity gap for more bytes.
                        if (frame.Count > 0 && !Socket.Poll(FrameGapMs * 1000, SelectMode.SelectRead))
                        {
                            EndFrame();
                            continue;
                        }
                        int n = Socket.Receive(buf);
                        if (n <= 0)
                            break;
                        for (int i = 0; i < n; i++)
                            Feed(buf[i]);
                    }
                }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
                Sim.Forget(Socket);
            }

            // Telnet state machine: data bytes go to the frame, sub-negotiations set the line.
            void Feed(byte b)
            {
                switch (state)
                {
                    case 0:
                        if (b == IAC) state = 1; else frame.Add(b);
                        break;
                    // WILL, WONT, DO and DONT are skipped here without any reply. Under RFC 854 a
                    // Telnet party answers a request to change an option's state with an
                    // acceptance or a refusal. Here the COM-PORT-OPTION is never agreed, and
                    // sub-negotiations are taken as they arrive.
                    case 1:
                        if (b == IAC) { frame.Add(IAC); state = 0; }
                        else if (b == SB) { sub.Clear(); state = 3; }
                        else if (b >= 0xFB) state = 2;   // WILL/WONT/DO/DONT + option
                        else state = 0;                  // other two-byte commands
                        break;
                    case 2:
                        state = 0;
                        break;
                    case 3:
                        if (b == IAC) state = 4; else sub.Add(b);
                        break;
                    case 4:
                        if (b == IAC) { sub.Add(IAC); state = 3; }
                        else { state = 0; SubNegotiation(); }
                        break;
                }
            }

            void SubNegotiation()
            {
                if (sub.Count < 3 || sub[0] != ComPortOption)
                    return;
                // A change of the line ends the frame sent before it.
                if (frame.Count > 0)
                    EndFrame();
                int v = sub[2];
                // No sub-negotiation gets a reply here. An RFC 2217 server answers each SET
                // command with the same code plus 100 and the value now in force. In RFC 2217 a
                // value of 0 asks for that current value, but here a 0 is simply ignored.
                switch (sub[1])
                {
                    case 1:
                        if (sub.Count >= 6)
                        {
                            int b = (sub[2] << 24) | (sub[3] << 16) | (sub[4] << 8) | sub[5];
                            if (b != 0) baud = b;
                        }
                        break;
                    case 2: if (v != 0) dataBits = v; break;
                    // RFC 2217 also uses 4 for mark parity and 5 for space parity. These become 3
                    // and 4 here, which no module's Parity takes, so a line set that way gets no
                    // answer.
                    case 3: if (v != 0) parity = v - 1; break;  // 1 none, 2 odd, 3 even -> 0, 1, 2
                    // In RFC 2217, stop-bit value 3 means 1.5 stop bits. It is stored here as 3.
                    // Module.Parse takes the format's stop-bit digit as given, so only a format
                    // such as N83 would match it.
                    case 4: if (v != 0) stopBits = v; break;
                    case 100: slot = v; break;                  // SELECT-SLOT (this stand-in's own)
                }
            }

            void EndFrame()
            {
                byte[] request = frame.ToArray();
                frame.Clear();
                byte[] reply;
                lock (Sim.sync)
                    reply = Answer(request);
                if (reply == null)
                    return;
                // Data bytes 0xFF go out doubled.
                Socket.Send(reply.SelectMany(b => b == IAC ? new[] { IAC, IAC } : new[] { b }).ToArray());
            }

            // The reply of the first module that takes the frame, or null.
            byte[] Answer(byte[] req)
            {
                if (req.Length == 0 || baud == 0)
                    return null;
                int n = req.Length;
                string kind;
                if (req[0] == ':' && n >= 3 && req[n - 2] == '\r' && req[n - 1] == '\n')
                    kind = "ASCII";
                else if (req[n - 1] == '\r' && "$#%@~".IndexOf((char)req[0]) >= 0)
                    kind = "DCON";
                else
                    kind = "RTU";

                byte[] pdu = null;
                if (kind == "RTU")
                {
                    if (n < 4 || Crc16(req, n - 2) != (req[n - 2] | (req[n - 1] << 8)))
                        return null;
                    pdu = req.Take(n - 2).ToArray();
                }
                else if (kind == "ASCII")
                {
                    pdu = FromAscii(Encoding.ASCII.GetString(req, 1, n - 3));
                    if (pdu == null)
                        return null;
                }
                string text = Encoding.ASCII.GetString(req, 0, n - 1);

                var candidates = new List<Module>(Port.Modules);
                if (Port.SlotModules != null && slot >= 0 && slot < Port.SlotModules.Count && Port.SlotModules[slot] != null)
                    candidates.Add(Port.SlotModules[slot]);
                foreach (Module m in candidates)
                {
                    if (!m.Online || !string.Equals(m.Protocol, kind, StringComparison.OrdinalIgnoreCase)
                        || m.Baud != baud || m.Parity != parity || m.DataBits != dataBits || m.StopBits != stopBits)
                        continue;
                    if (kind == "DCON")
                    {
                        string r = m.AnswerDcon(text, Port.Modules);
                        if (r != null)
                            return Encoding.ASCII.GetBytes(r);
                        continue;
                    }
                    byte[] rp = m.AnswerModbus(pdu);
                    if (rp == null)
                        continue;
                    if (kind == "RTU")
                    {
                        int crc = Crc16(rp, rp.Length);
                        return rp.Concat(new[] { (byte)crc, (byte)(crc >> 8) }).ToArray();
                    }
                    return Encoding.ASCII.GetBytes(ToAscii(rp));
                }
                return null;
            }
        }

        // ---- Modbus framing helpers ----

        /// <summary>CRC-16 (poly 0xA001, init 0xFFFF) of the first len bytes.</summary>
        static int Crc16(byte[] data, int len)
        {
            int crc = 0xFFFF;
            for (int i = 0; i < len; i++)
            {
                crc ^= data[i];
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
            }
            return crc;
        }

        static byte Lrc(byte[] data)
        {
            return (byte)(-data.Sum(b => b));
        }

        // ":" + hex + LRC + CR LF
        static string ToAscii(byte[] pdu)
        {
            var sb = new StringBuilder(":");
            foreach (byte b in pdu)
                sb.Append(b.ToString("X2"));
            sb.Append(Lrc(pdu).ToString("X2")).Append("\r\n");
            return sb.ToString();
        }

        // Hex text (without ':' and CR LF) -> pdu without LRC; null if malformed or the LRC is wrong.
        static byte[] FromAscii(string hex)
        {
            if (hex.Length < 6 || hex.Length % 2 != 0)
                return null;
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                if (!byte.TryParse(hex.Substring(2 * i, 2), System.Globalization.NumberStyles.AllowHexSpecifier, null, out bytes[i]))
                    return null;
            byte[] pdu = bytes.Take(bytes.Length - 1).ToArray();
            return Lrc(pdu) == bytes[bytes.Length - 1] ? pdu : null;
        }
    }
}
