// Device stand-in: plays the I/O modules of stubs/ports.ini on each COM port's TCP address,
// for the program's tests and tries; not part of the program.
//
// This file: the state of one played module and its answers to DCON and Modbus requests.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace ModuleSim
{
    /// <summary>One played I/O module. Tests may read and change the fields at any time.</summary>
    public class Module
    {
        public string ID = "";
        public int Address;
        public int Baud = 9600;
        public int Parity;              // 0 none, 1 odd, 2 even
        public int StopBits = 1;
        public int DataBits = 8;
        public string Protocol = "DCON"; // "DCON", "RTU" or "ASCII"
        public bool Checksum;
        public string Firmware = "A1.00";
        public int TT;                  // DCON type code
        public int FF;                  // DCON data format (bit 0x40 follows Checksum)
        public int Inputs = 4;          // number of input channels
        public bool AutoConfig = true;  // RU-87Pn only
        public List<int> Slots = new List<int>(); // RU-87Pn only: address per slot, -1 = empty slot
        public bool Online = true;      // false: the module never answers

        static readonly int[] BaudCodes = { 0, 0, 0, 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200 };
        static readonly DateTime Epoch = DateTime.UtcNow;

        /// <summary>Parses "ID,address,baud,format,protocol,checksum,firmware[,key=value...]".</summary>
        public static Module Parse(string line)
        {
            string[] f = line.Split(',');
            if (f.Length < 7)
                throw new FormatException("module line needs at least 7 fields: " + line);
            var m = new Module();
            m.ID = f[0].Trim();
            m.Address = int.Parse(f[1].Trim(), CultureInfo.InvariantCulture);
            m.Baud = int.Parse(f[2].Trim(), CultureInfo.InvariantCulture);
            string fmt = f[3].Trim().ToUpperInvariant();
            if (fmt.Length != 3)
                throw new FormatException("bad format " + fmt);
            m.Parity = fmt[0] == 'O' ? 1 : fmt[0] == 'E' ? 2 : 0;
            m.DataBits = fmt[1] - '0';
            m.StopBits = fmt[2] - '0';
            m.Protocol = f[4].Trim().ToUpperInvariant();
            m.Checksum = f[5].Trim() == "1";
            m.Firmware = f[6].Trim();
            m.ApplyExtras(f, 7);
            return m;
        }

        /// <summary>Parses a controller.ini slot line "87017[,firmware][,key=value...]" into a backplane module.</summary>
        public static Module ParseSlot(string line)
        {
            string[] f = line.Split(',');
            var m = new Module { ID = f[0].Trim(), Address = 0, Baud = 115200 };
            int next = 1;
            if (f.Length > 1 && f[1].IndexOf('=') < 0)
            {
                m.Firmware = f[1].Trim();
                next = 2;
            }
            m.ApplyExtras(f, next);
            return m;
        }

        // Reads the key=value extras: tt, ff, in, autoconfig, slotN.
        void ApplyExtras(string[] f, int start)
        {
            for (int i = start; i < f.Length; i++)
            {
                int eq = f[i].IndexOf('=');
                if (eq < 0)
                    continue;
                string key = f[i].Substring(0, eq).Trim().ToLowerInvariant();
                string val = f[i].Substring(eq + 1).Trim();
                if (key == "tt")
                    TT = int.Parse(val, NumberStyles.HexNumber);
                else if (key == "ff")
                    FF = int.Parse(val, NumberStyles.HexNumber);
                else if (key == "in")
                    Inputs = int.Parse(val, CultureInfo.InvariantCulture);
                else if (key == "autoconfig")
                    AutoConfig = val != "0";
                else if (key.StartsWith("slot") && int.TryParse(key.Substring(4), out int n) && n >= 0)
                {
                    while (Slots.Count <= n)
                        Slots.Add(-1);
                    Slots[n] = val.Length == 0 ? -1 : int.Parse(val, CultureInfo.InvariantCulture);
                }
            }
            FF = (FF & ~0x40) | (Checksum ? 0x40 : 0);
        }

        /// <summary>The value of input channel ch now: a slow sine, different per channel.</summary>
        public double Value(int ch)
        {
            double t = (DateTime.UtcNow - Epoch).TotalSeconds;
            return 5.0 * Math.Sin(2 * Math.PI * t / 20.0 + ch * 0.7) + ch * 0.5;
        }

        // ---- DCON ----

        /// <summary>DCON checksum: sum of the chars mod 256 as two upper-case hex digits.</summary>
        public static string DconSum(string s)
        {
            return (s.Sum(c => (int)c) & 0xFF).ToString("X2");
        }

        /// <summary>Answers a DCON frame (text without the CR); null means silence.</summary>
        public string AnswerDcon(string text, List<Module> portModules)
        {
            bool checksum = Checksum; // the reply uses the settings in force when the request came
            string body = text;
            if (checksum)
            {
                if (body.Length < 5)
                    return null;
                string sum = body.Substring(body.Length - 2);
                body = body.Substring(0, body.Length - 2);
                if (!string.Equals(sum, DconSum(body), StringComparison.OrdinalIgnoreCase))
                    return null;
            }
            if (body.Length < 3 || !TryHex(body.Substring(1, 2), out int addr) || addr != Address)
                return null;

            char lead = body[0];
            string cmd = body.Substring(3);
            string aa = Address.ToString("X2");
            string reply = "?" + aa;

            if (lead == '$' && cmd == "M")
                reply = "!" + aa + ID;
            else if (lead == '$' && cmd == "F")
                reply = "!" + aa + Firmware;
            else if (lead == '$' && cmd == "2")
                reply = "!" + aa + TT.ToString("X2") + BaudCode(Baud).ToString("X2")
                    + ((FF & ~0x40) | (Checksum ? 0x40 : 0)).ToString("X2");
            else if (lead == '$' && cmd == "U" && ID.StartsWith("RU", StringComparison.OrdinalIgnoreCase))
                reply = "!" + aa + SlotStatus(portModules);
            else if (lead == '#' && cmd.Length == 0)
                reply = ">" + ReadAll();
            else if (lead == '%' && cmd.Length == 8
                && TryHex(cmd.Substring(0, 2), out int nn) && TryHex(cmd.Substring(2, 2), out int tt)
                && TryHex(cmd.Substring(4, 2), out int cc) && TryHex(cmd.Substring(6, 2), out int ff)
                && cc < BaudCodes.Length && BaudCodes[cc] != 0)
            {
                reply = "!" + nn.ToString("X2");
                Address = nn;
                TT = tt;
                Baud = BaudCodes[cc];
                Checksum = (ff & 0x40) != 0;
                FF = ff;
            }

            if (checksum)
                reply += DconSum(reply);
            return reply + "\r";
        }

        static int BaudCode(int baud)
        {
            int i = Array.IndexOf(BaudCodes, baud);
            return i < 3 ? 0 : i;
        }

        // "+05.123-01.500..." for all input channels.
        string ReadAll()
        {
            var sb = new StringBuilder();
            for (int ch = 0; ch < Inputs; ch++)
            {
                double v = Math.Max(-99.999, Math.Min(99.999, Value(ch)));
                sb.Append(v < 0 ? '-' : '+');
                sb.Append(Math.Abs(v).ToString("00.000", CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }

        // RU-87Pn: autoconfig digit, then status digit + address per slot.
        string SlotStatus(List<Module> portModules)
        {
            var sb = new StringBuilder(AutoConfig ? "1" : "0");
            foreach (int a in Slots)
            {
                if (a < 0)
                {
                    sb.Append("0--");
                    continue;
                }
                bool present = portModules.Exists(m => m.Address == a && m.Online);
                sb.Append(present ? '2' : '3').Append(a.ToString("X2"));
            }
            return sb.ToString();
        }

        static bool TryHex(string s, out int value)
        {
            return int.TryParse(s, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value);
        }

        // ---- Modbus (RTU and ASCII share this; pdu = [addr][fn][data...] without CRC/LRC) ----

        /// <summary>Answers a Modbus request; null means silence (not this module).</summary>
        public byte[] AnswerModbus(byte[] pdu)
        {
            if (pdu.Length < 2 || pdu[0] != Address)
                return null;
            byte fn = pdu[1];
            if (fn == 0x46 && pdu.Length == 3 && pdu[2] == 0x00)
            {
                byte[] name = Encoding.ASCII.GetBytes(ID);
                var r = new List<byte> { pdu[0], 0x46, 0x00, (byte)name.Length };
                r.AddRange(name);
                return r.ToArray();
            }
            if ((fn == 0x03 || fn == 0x04) && pdu.Length == 6)
            {
                int start = (pdu[2] << 8) | pdu[3];
                int count = (pdu[4] << 8) | pdu[5];
                if (count >= 1 && count <= 125)
                {
                    var r = new List<byte> { pdu[0], fn, (byte)(2 * count) };
                    for (int i = 0; i < count; i++)
                    {
                        int reg = start + i;
                        double v = Inputs > 0 ? Value(reg % Inputs) * 1000.0 : 0;
                        short s = (short)Math.Max(short.MinValue, Math.Min(short.MaxValue, Math.Round(v)));
                        r.Add((byte)(s >> 8));
                        r.Add((byte)s);
                    }
                    return r.ToArray();
                }
            }
            return new byte[] { pdu[0], (byte)(fn | 0x80), 0x01 };
        }
    }
}
