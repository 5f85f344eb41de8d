// Stand-ins for the maker's tool plug-ins that the program opens from system\ioLib with
// Utility.LoadDLL: UI_Remote.dll (LANNOTRA.RemoteConfig), AutoConfig.dll (LANNOTRA.Auto_Config)
// and UI_Logger.dll (LANNOTRA.Logger). Each is a window that says what it stands for.
using System.Drawing;
using System.Windows.Forms;

namespace LANNOTRA
{
    public class ToolStandIn : Form
    {
        public ToolStandIn(string title, string text)
        {
            Text = title;
            ClientSize = new Size(420, 130);
            Label label = new Label();
            label.Text = text;
            label.Location = new Point(10, 10);
            label.Size = new Size(400, 70);
            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.Location = new Point(320, 90);
            Controls.Add(label);
            Controls.Add(ok);
            AcceptButton = ok;
        }
    }

    public class RemoteConfig : ToolStandIn
    {
        public RemoteConfig() : base("Remote I/O quick configuration", "Stand-in for the Remote I/O quick configuration tool (UI_Remote.dll).") { }
    }

    public class Auto_Config : ToolStandIn
    {
        public Auto_Config() : base("Backplane backup/restore", "Stand-in for the tool that backs up and restores the backplane 87K I/O configurations (AutoConfig.dll).") { }
    }

    public class Logger : ToolStandIn
    {
        public Logger() : base("Data Logger", "Stand-in for the data logger tool (UI_Logger.dll).") { }
    }
}
