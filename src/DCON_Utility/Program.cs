/*
 * Starts the Windows Forms message loop on an STA thread with frmMain as the main form.
 */
using System;
using System.Windows.Forms;

namespace DCON_Utility
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new frmMain());
        }
    }
}
