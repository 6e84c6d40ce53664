/*
 * Shows a list that fills the window and collects messages from the socket server, which the form
 * registers with and starts on Load and stops when it closes.
 */
using System;
using System.Windows.Forms;

namespace DirectPrintReceiver
{
    class MainWindow : Form
    {
        ListBox m_listMessage = new ListBox { Dock = DockStyle.Fill };

        public MainWindow()
        {
            Text = "DirectPrintReceiver";
            Controls.Add(m_listMessage);
            Load += (sender, e) =>
            {
                SocketServer.getInstance.setMainCallback(onMessage, this);
                SocketServer.getInstance.StartServer();
            };
            FormClosed += (sender, e) => SocketServer.getInstance.StopServer();
        }

        void onMessage(string strMessage, int nType) // called from socket threads
        {
            // BeginInvoke moves the add onto the UI thread, where ListBox changes must happen;
            // nType is ignored.
            BeginInvoke(new Action(() => m_listMessage.Items.Add(strMessage)));
        }
    }
}
