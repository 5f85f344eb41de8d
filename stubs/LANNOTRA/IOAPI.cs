// Replacement of the maker's library LANNOTRA: the serial line and the DCON and Modbus commands.
// There is no serial hardware here, so each COM port is reached the way a serial device server
// does it: a TCP connection to the port's address from ports.ini, with the line settings sent as
// RFC 2217 COM-PORT-OPTION sub-negotiations.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.Text;

namespace LANNOTRA
{
    /// <summary>One COM port: a TCP connection carrying RFC 2217 line settings and data.</summary>
    public class UartPort
    {
        private const byte IAC = 255, SB = 250, SE = 240, COM_PORT_OPTION = 44;
        /// <summary>This stand-in's own sub-option: select the backplane slot that the line reaches.</summary>
        public const byte SELECT_SLOT = 100;

        private Socket socket;
        private byte[] buffer = new byte[4096];
        private int pos, len;
        private int baud, dataBits, parity, stopBits, slot = -1;

        public string PortName = string.Empty;
        public readonly object Lock = new object();

        public bool IsOpen
        {
            get { return socket != null; }
        }

        public bool Open(string address)
        {
            string[] hp = address.Split(':');
            Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                IAsyncResult ar = s.BeginConnect(hp[0], Convert.ToInt32(hp[1]), null, null);
                if (!ar.AsyncWaitHandle.WaitOne(1000))
                {
                    s.Close();
                    return false;
                }
                s.EndConnect(ar);
            }
            catch (Exception)
            {
                s.Close();
                return false;
            }
            s.NoDelay = true;
            socket = s;
            baud = dataBits = parity = stopBits = 0;
            slot = -1;
            pos = len = 0;
            return true;
        }

        public void Close()
        {
            if (socket != null)
                socket.Close();
            socket = null;
        }

        /// <summary>Sends the settings that differ from those last sent. Parity: 0 none, 1 odd, 2 even.</summary>
        public void SetLine(int newBaud, int newData, int newParity, int newStop)
        {
            if (newBaud != baud)
                SubOption(1, new byte[] { (byte)(newBaud >> 24), (byte)(newBaud >> 16), (byte)(newBaud >> 8), (byte)newBaud });
            if (newData != dataBits)
                SubOption(2, new byte[] { (byte)newData });
            if (newParity != parity)
                SubOption(3, new byte[] { (byte)(newParity + 1) });
            if (newStop != stopBits)
                SubOption(4, new byte[] { (byte)newStop });
            baud = newBaud;
            dataBits = newData;
            parity = newParity;
            stopBits = newStop;
        }

        public void SelectSlot(int newSlot)
        {
            if (newSlot != slot)
                SubOption(SELECT_SLOT, new byte[] { (byte)newSlot });
            slot = newSlot;
        }

        private void SubOption(byte code, byte[] value)
        {
            List<byte> b = new List<byte> { IAC, SB, COM_PORT_OPTION, code };
            foreach (byte v in value)
            {
                b.Add(v);
                if (v == IAC)
                    b.Add(IAC);
            }
            b.Add(IAC);
            b.Add(SE);
            socket.Send(b.ToArray());
        }

        /// <summary>Sends data bytes, each 0xFF doubled.</summary>
        public void Write(byte[] data)
        {
            List<byte> b = new List<byte>();
            foreach (byte v in data)
            {
                b.Add(v);
                if (v == IAC)
                    b.Add(IAC);
            }
            socket.Send(b.ToArray());
        }

        /// <summary>Drops whatever arrived before a new command, such as a late reply.</summary>
        public void Discard()
        {
            pos = len = 0;
            while (socket.Available > 0)
                socket.Receive(buffer);
        }

        /// <summary>The next data byte, or -1 when none comes by the deadline.</summary>
        public int ReadByte(Stopwatch watch, int deadlineMs)
        {
            int b = RawByte(watch, deadlineMs);
            if (b == IAC)
            {
                int next = RawByte(watch, deadlineMs);
                if (next == IAC)
                    return IAC;
                if (next == SB)
                {
                    while (next >= 0 && !(next == IAC && RawByte(watch, deadlineMs) == SE))
                        next = RawByte(watch, deadlineMs);
                }
                else
                    RawByte(watch, deadlineMs);
                return ReadByte(watch, deadlineMs);
            }
            return b;
        }

        private int RawByte(Stopwatch watch, int deadlineMs)
        {
            if (pos < len)
                return buffer[pos++];
            long left = deadlineMs - watch.ElapsedMilliseconds;
            if (left <= 0 || !socket.Poll((int)left * 1000, SelectMode.SelectRead))
                return -1;
            len = socket.Receive(buffer);
            pos = 0;
            if (len == 0)
                throw new SocketException((int)SocketError.ConnectionReset);
            return buffer[pos++];
        }
    }

    public class IOAPI
    {
        public static List<pacCOM> pacPortList = new List<pacCOM>();
        internal static int lastError;
        private static Dictionary<short, UartPort> uarts = new Dictionary<short, UartPort>();

        public static pacCOM GetPacCOM(short port)
        {
            foreach (pacCOM c in pacPortList)
            {
                if (c.portNum == port)
                    return c;
            }
            return null;
        }

        public static pacCOM GetPacCOM(string portName)
        {
            foreach (pacCOM c in pacPortList)
            {
                if (c.portName == portName)
                    return c;
            }
            return null;
        }

        public static UartPort GetUart(short port)
        {
            lock (uarts)
            {
                UartPort u;
                if (!uarts.TryGetValue(port, out u))
                {
                    u = new UartPort();
                    u.PortName = "COM" + port;
                    uarts[port] = u;
                }
                return u;
            }
        }

        /// <summary>
        /// Opens the port, if it is not open yet, and sets its line. Parity: 0 none, 1 odd, 2 even.
        /// Returns 0, -1 when the port does not exist or -2 when it can not be opened.
        /// </summary>
        public static int uart_Open(short port, int baud, byte dataBit, byte parity, byte stopBit)
        {
            pacCOM com = GetPacCOM(port);
            if (com == null)
            {
                lastError = 2;
                EventCenter.Raise("COM" + port + " does not exist", "Can not open COM port");
                return -1;
            }
            UartPort u = GetUart(port);
            lock (u.Lock)
            {
                try
                {
                    if (!u.IsOpen && !u.Open(com.address))
                    {
                        lastError = 1167;
                        EventCenter.Raise("COM" + port + " open failed, ErrorCode = " + lastError, "Can not open COM port");
                        return -2;
                    }
                    if (baud > 0)
                        u.SetLine(baud, dataBit, parity, stopBit);
                    if (com.isBackplaneCOM)
                        u.SelectSlot(Platform.selectedSlot);
                }
                catch (SocketException ex)
                {
                    u.Close();
                    lastError = ex.ErrorCode;
                    return -2;
                }
            }
            return 0;
        }

        public static int uart_Close(short port)
        {
            UartPort u = GetUart(port);
            lock (u.Lock)
            {
                u.Close();
            }
            return 0;
        }

        /// <summary>The DCON checksum: the sum of the bytes mod 256 as two upper-case hex digits.</summary>
        public static string DCONChecksum(string s)
        {
            int sum = 0;
            foreach (char c in s)
                sum += c;
            return (sum & 0xFF).ToString("X2");
        }

        /// <summary>
        /// Sends a DCON command (with its checksum when io.useChecksum is 1) and reads the reply up
        /// to CR. Returns a Var.ErrorCodeStr index: 0, 12 for a '?' reply, or an error.
        /// </summary>
        public static short doDCONCmd(CIO io, CmdDebug p, ref short readCnt, string cmd, ref string rec, ref short wT)
        {
            string frame = cmd + (io.useChecksum == 1 ? DCONChecksum(cmd) : string.Empty) + "\r";
            List<byte> reply = new List<byte>();
            short res = Transact(io, Encoding.ASCII.GetBytes(frame), reply, ref wT, false);
            string r = Encoding.ASCII.GetString(reply.ToArray()).TrimEnd('\r');
            if (res == 0)
            {
                if (io.useChecksum == 1)
                {
                    if (r.Length < 3 || DCONChecksum(r.Substring(0, r.Length - 2)) != r.Substring(r.Length - 2))
                        res = 4;
                    else
                        r = r.Substring(0, r.Length - 2);
                }
                if (res == 0 && r.StartsWith("?"))
                    res = 12;
                else if (res == 0 && !r.StartsWith("!") && !r.StartsWith(">"))
                    res = 5;
            }
            readCnt = (short)r.Length;
            rec = r;
            p.rec = r;
            EventCenter.Config(io, res, cmd, res == 0 || res == 12 ? r : Var.ErrorCodeStr[res]);
            return res;
        }

        /// <summary>
        /// Sends a Modbus command (cmd without CRC or LRC) in RTU or ASCII form by io.useProtocol,
        /// and puts the reply without CRC or LRC into resp. Returns a Var.ErrorCodeStr index: 0, 13
        /// for an exception reply, or an error. p.rec is the reply as received.
        /// </summary>
        public static short doModbusCmd(CIO io, CmdDebug p, short len, byte[] cmd, ref short readCnt, byte[] resp, ref short wT)
        {
            readCnt = 0;
            p.rec = string.Empty;
            if (len < 2)
                return 11;
            byte[] body = new byte[len];
            Array.Copy(cmd, body, len);
            bool ascii = io.useProtocol == 3;
            byte[] frame;
            if (ascii)
                frame = Encoding.ASCII.GetBytes(":" + Modbus.ToHex(body, "") + Modbus.LRC(body).ToString("X2") + "\r\n");
            else
            {
                ushort crc = Modbus.CRC16(body, body.Length);
                frame = new byte[len + 2];
                Array.Copy(body, frame, len);
                frame[len] = (byte)(crc & 0xFF);
                frame[len + 1] = (byte)(crc >> 8);
            }
            List<byte> reply = new List<byte>();
            short res = Transact(io, frame, reply, ref wT, !ascii);
            byte[] data = new byte[0];
            if (res == 0)
            {
                if (ascii)
                {
                    string text = Encoding.ASCII.GetString(reply.ToArray()).TrimEnd('\r', '\n');
                    p.rec = text;
                    try
                    {
                        byte[] all = Modbus.HexToBytes(text.Substring(1));
                        data = new byte[all.Length - 1];
                        Array.Copy(all, data, data.Length);
                        if (!text.StartsWith(":") || Modbus.LRC(data) != all[all.Length - 1])
                            res = 7;
                    }
                    catch (Exception)
                    {
                        res = 5;
                    }
                }
                else
                {
                    byte[] all = reply.ToArray();
                    p.rec = Modbus.ToHex(all, " ");
                    if (all.Length < 4 || Modbus.CRC16(all, all.Length - 2) != (all[all.Length - 2] | all[all.Length - 1] << 8))
                        res = 6;
                    else
                    {
                        data = new byte[all.Length - 2];
                        Array.Copy(all, data, data.Length);
                    }
                }
            }
            if (res == 0)
            {
                Array.Copy(data, resp, Math.Min(data.Length, resp.Length));
                readCnt = (short)data.Length;
                if (data.Length < 2)
                    res = 5;
                else if (data[0] != body[0])
                    res = 8;
                else if ((data[1] & 0x80) != 0)
                    res = 13;
            }
            EventCenter.Config(io, res, Modbus.ToHex(body, " "), res == 0 || res == 13 ? p.rec : Var.ErrorCodeStr[res]);
            return res;
        }

        /// <summary>
        /// Writes a frame and reads the reply: for text up to LF or CR, for RTU up to the length
        /// its function code gives, or the end of the bytes that follow without a pause.
        /// </summary>
        private static short Transact(CIO io, byte[] frame, List<byte> reply, ref short wT, bool rtu)
        {
            if (GetPacCOM(io.usePort) == null)
                return 9;
            UartPort u = GetUart(io.usePort);
            lock (u.Lock)
            {
                if (!u.IsOpen)
                    return 1;
                Stopwatch watch = Stopwatch.StartNew();
                try
                {
                    u.Discard();
                    u.Write(frame);
                    int deadline = io.useTimeout;
                    while (true)
                    {
                        int b = u.ReadByte(watch, deadline);
                        if (b < 0)
                            break;
                        reply.Add((byte)b);
                        if (rtu)
                        {
                            int expected = Modbus.RTUReplyLength(reply);
                            if (expected > 0 && reply.Count >= expected)
                                break;
                            deadline = (int)watch.ElapsedMilliseconds + 50;
                        }
                        else if (b == '\n' || (b == '\r' && frame[0] != ':'))
                            break;
                    }
                }
                catch (SocketException)
                {
                    u.Close();
                    return 10;
                }
                wT = (short)Math.Min(watch.ElapsedMilliseconds, short.MaxValue);
                if (reply.Count == 0 || (!rtu && reply[reply.Count - 1] != '\r' && reply[reply.Count - 1] != '\n'))
                    return 3;
            }
            return 0;
        }
    }

    public class Modbus
    {
        /// <summary>"01 46 00" to its bytes.</summary>
        public static byte[] ModbusStrToByte(string str)
        {
            string[] parts = str.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            byte[] b = new byte[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                b[i] = Convert.ToByte(parts[i], 16);
            return b;
        }

        public static ushort CRC16(byte[] data, int count)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < count; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc;
        }

        public static byte LRC(byte[] data)
        {
            int sum = 0;
            foreach (byte b in data)
                sum += b;
            return (byte)(-sum);
        }

        public static string ToHex(byte[] data, string separator)
        {
            List<string> s = new List<string>();
            foreach (byte b in data)
                s.Add(b.ToString("X2"));
            return string.Join(separator, s.ToArray());
        }

        public static byte[] HexToBytes(string hex)
        {
            byte[] b = new byte[hex.Length / 2];
            for (int i = 0; i < b.Length; i++)
                b[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return b;
        }

        /// <summary>The whole length of an RTU reply once its head is in, or 0 while unknown.</summary>
        public static int RTUReplyLength(List<byte> r)
        {
            if (r.Count < 2)
                return 0;
            int fn = r[1];
            if ((fn & 0x80) != 0)
                return 5;
            if (fn >= 1 && fn <= 4)
                return r.Count < 3 ? 0 : 5 + r[2];
            if (fn == 5 || fn == 6 || fn == 15 || fn == 16)
                return 8;
            if (fn == 0x46)
                return r.Count < 4 ? 0 : 6 + r[3];
            return 0;
        }
    }
}
