// Stand-in for a module configuration plug-in (system\ioLib\UI_IO.dll, the DLL name the module
// data gives). Its window shows the module it was given; each Update reads the module's inputs
// over the line (DCON "#AA", Modbus input registers) and hands them on as the module's fresh data;
// closing the window lets the program shut it down.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace LANNOTRA
{
    public class IOPlugin : Form, IPlugin
    {
        private CIO io;
        private bool closed;
        private bool busy;
        private Label lbModule;
        private Label lbStatus;
        private ListBox lstValues;

        public IOPlugin(CIO module, bool offline)
        {
            io = module;
            Text = io.module.ID + " configuration";
            ClientSize = new Size(360, 260);
            lbModule = new Label();
            lbModule.Location = new Point(8, 8);
            lbModule.Size = new Size(344, 40);
            lbModule.Text = string.Format("{0} COM{1} address {2} ({3}h), {4}, {5}, {6}{7}", io.module.ID, io.usePort, io.netAddress,
                io.netAddress.ToString("X2"), Var.BaudRateSelection[io.useBaudrate], Var.parityFormatStr[io.parityIndex],
                Var.protocolStr[io.useProtocol], offline ? ", offline" : string.Empty);
            lstValues = new ListBox();
            lstValues.Location = new Point(8, 52);
            lstValues.Size = new Size(344, 170);
            lbStatus = new Label();
            lbStatus.Location = new Point(8, 230);
            lbStatus.Size = new Size(344, 24);
            Controls.Add(lbModule);
            Controls.Add(lstValues);
            Controls.Add(lbStatus);
            FormClosed += delegate { closed = true; };
        }

        public CIO GetIO()
        {
            return io;
        }

        public bool CanUpdate()
        {
            return !busy && !closed;
        }

        void IPlugin.Update()
        {
            if (io.isOffline || closed)
                return;
            busy = true;
            Stopwatch watch = Stopwatch.StartNew();
            CmdDebug p = new CmdDebug(string.Empty);
            short readCnt = 0, wT = 0, res = -1;
            string values = string.Empty;
            if (io.slotLocate >= 0 && !io.module.ru87K)
                Platform.ChangeToSlot((byte)io.slotLocate);
            if (IOAPI.uart_Open(io.usePort, Var.BaudRateSelection[io.useBaudrate], (byte)io.useDataBit, (byte)io.useParity, (byte)io.useStopBit) == 0)
            {
                if (io.useProtocol == 0)
                {
                    string rec = string.Empty;
                    res = IOAPI.doDCONCmd(io, p, ref readCnt, "#" + io.netAddress.ToString("X2"), ref rec, ref wT);
                    if (res == 0)
                        values = rec.Substring(1).Replace("+", "\n+").Replace("-", "\n-").Trim();
                }
                else
                {
                    byte[] resp = new byte[256];
                    res = IOAPI.doModbusCmd(io, p, 6, new byte[] { (byte)io.netAddress, 0x04, 0, 0, 0, 8 }, ref readCnt, resp, ref wT);
                    for (int i = 0; res == 0 && i < resp[2] / 2; i++)
                        values += (i > 0 ? "\n" : string.Empty) + ((short)(resp[3 + i * 2] << 8 | resp[4 + i * 2])).ToString();
                }
            }
            io.failedCnt = res == 0 ? 0 : io.failedCnt + 1;
            io.oneLoopTime = watch.ElapsedMilliseconds;
            io.hasFinishFirstUpdate = true;
            busy = false;
            if (res == 0)
                EventCenter.UpdateMessage(io, values);
        }

        public bool CanShutDown()
        {
            return closed;
        }

        public void Shutdown()
        {
            closed = true;
            if (!IsDisposed)
                Close();
        }

        public void OnUpdateMessage(string msg)
        {
            lstValues.Items.Clear();
            int ch = 0;
            foreach (string v in msg.Split('\n'))
                lstValues.Items.Add("Channel " + ch++ + ": " + v);
            lbStatus.Text = "Updated " + DateTime.Now.ToString("HH:mm:ss.f");
        }

        public void OnConfigEvent(int grade, string title, string message)
        {
            lbStatus.Text = title + " ==> " + message;
        }
    }
}
