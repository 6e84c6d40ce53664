/*
 * Runs the main window's message loop until it closes.
 */
using System;
using System.Windows.Forms;

namespace DirectPrintReceiver
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new MainWindow());
        }
    }
}
