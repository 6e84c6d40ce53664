/*
 * Runs SocketClient against a real TcpListener on loopback; port 0 lets the system pick a free
 * port. Connecting and receiving finish asynchronously, so the tests poll with waitFor. The
 * callback's messages are kept in a list that is locked on both write and read, because the
 * callback and the polling test can run on different threads. Dispose stops the client in whatever
 * state the test leaves it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace FENTADOR.Tests
{
    // SocketClient against a loopback listener on a free port: the connection's outcome and its end
    // are what Connected and GetStatus report.
    public class SocketClientTests : IDisposable
    {
        readonly SocketClient m_client = new SocketClient();
        readonly List<string> m_messages = new List<string>();

        public SocketClientTests()
        {
            m_client.setCallback(message => { lock (m_messages) m_messages.Add(message); });
        }

        public void Dispose()
        {
            m_client.StopClient();
        }

        /// <summary>
        /// This polls up to 100 times at 50 ms, about five seconds, then checks once more so the
        /// result reflects the last state.
        /// </summary>
        static bool waitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(50);
            return condition();
        }

        bool hasMessage(string start)
        {
            lock (m_messages)
                return m_messages.Exists(m => m.StartsWith(start));
        }

        [Fact]
        public void RefusedConnection_IsReportedAndNotConnected()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // The listener is stopped before connecting, so nothing listens on the port and the
            // connection is refused.
            listener.Stop();

            m_client.ConnectToServer("127.0.0.1", (UInt16)port);

            Assert.True(waitFor(() => hasMessage("Connect Error")));
            Assert.False(m_client.Connected);
            // After a refusal, GetStatus must read 0, the same value as after a closed connection.
            Assert.Equal(0, m_client.GetStatus());
        }

        [Fact]
        public void ServerData_IsReceived_AndServerClose_EndsTheConnection()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                m_client.ConnectToServer("127.0.0.1", (UInt16)((IPEndPoint)listener.LocalEndpoint).Port);
                // AcceptSocket blocks until the client's connect arrives; leaving the using block
                // closes the server side.
                using (Socket server = listener.AcceptSocket())
                {
                    // A status of 1 means connected; the test waits for it because ConnectToServer
                    // returns before the connection is made.
                    Assert.True(waitFor(() => m_client.GetStatus() == 1));
                    Assert.True(m_client.Connected);
                    server.Send(Encoding.UTF8.GetBytes("hello"));
                    Assert.True(waitFor(() => hasMessage("hello")));
                }

                // The server socket was disposed above, so the client should see the connection
                // end and report that it is not connected.
                Assert.True(waitFor(() => !m_client.Connected));
                Assert.Equal(0, m_client.GetStatus());
            }
            finally
            {
                // This runs even when an assertion fails, so the port is released.
                listener.Stop();
            }
        }
    }
}
