/*
 * Wraps one TCP client socket in asynchronous callbacks and reports received text, send results
 * and errors as strings through one onMessage delegate. ConnectToServer closes any earlier socket
 * and starts BeginConnect. handleConnect then posts a 4096-byte receive, which handleDataReceive
 * posts again after each chunk until the peer closes or a read fails. The callers and the I/O
 * callbacks share m_ClientSocket, m_isConnected and m_nStatus. Callbacks compare their socket with
 * m_ClientSocket, so a socket replaced by a newer connect stays silent. m_callback is invoked
 * without a null check, so setCallback must come first.
 */
using System;
using System.Net.Sockets;
using System.Text;

namespace FENTADOR
{
    public class SocketClient
    {
        /// <summary>
        /// Passed as AsyncState: the buffer being read into or sent from, plus the socket the
        /// operation started on.
        /// </summary>
        public class AsyncObject
        {
            public byte[] Buffer;
            public Socket WorkingSocket;
            public AsyncObject(int bufferSize)
            {
                Buffer = new byte[bufferSize];
            }
        }

        private Socket m_ClientSocket = null;
        /// <summary>
        /// Becomes 1 when handleConnect accepts a connection, and 0 again after StopClient or a
        /// disconnect.
        /// </summary>
        private int m_nStatus = 0;
        private static SocketClient instance;
        public SocketClient()
        {
            m_fnReceiveHandler = new AsyncCallback(handleDataReceive);
            m_fnSendHandler = new AsyncCallback(handleDataSend);
            m_fnConnectCallback = new AsyncCallback(handleConnect);
            m_fnDisconnectCallback = new AsyncCallback(handleDisconnect);
        }

        /// <summary>
        /// Creates one shared instance on first read; the public constructor still allows others.
        /// </summary>
        public static SocketClient getInstance
        {
            get
            {
                if (instance == null)
                    instance = new SocketClient();

                return instance;
            }
        }

        private bool m_isConnected;
        public bool Connected
        {
            get
            {
                return m_isConnected;
            }
        }

        public void ConnectToServer(string hostName, UInt16 hostPort)
        {
            // Closing the earlier socket makes its pending callbacks fail or see a different
            // m_ClientSocket, so they report nothing.
            StopClient();
            m_ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);
            // This is set before the attempt because handleConnect proceeds only while it is true,
            // so a StopClient in between makes a late completion do nothing.
            m_isConnected = true;
            try {
                m_ClientSocket.BeginConnect(hostName, hostPort, m_fnConnectCallback, m_ClientSocket);
            } catch(Exception e)
            {
                m_isConnected = false;
                m_ClientSocket.Close();
                string strMessage = string.Format("Connect Error : {0}", e.Message);
                m_callback(strMessage);
            }
        }

        /// <summary>
        /// The flags are cleared before Close, so callbacks fired by the close see m_isConnected
        /// false and stay quiet.
        /// </summary>
        public void StopClient()
        {
            m_isConnected = false;
            m_nStatus = 0;
            if (m_ClientSocket != null)
                m_ClientSocket.Close();
        }

        public int GetStatus()
        {
            return m_nStatus;
        }

        public delegate void onMessage(string strMessage);
        private onMessage m_callback;
        private AsyncCallback m_fnReceiveHandler;
        private AsyncCallback m_fnSendHandler;
        private AsyncCallback m_fnConnectCallback;
        private AsyncCallback m_fnDisconnectCallback;

        public void setCallback(onMessage _callMessageMethod)
        {
            m_callback = _callMessageMethod;
        }

        /// <summary>
        /// If called before ConnectToServer, the null socket throws inside the try and is reported
        /// as a send error.
        /// </summary>
        public void SendMessage(string message)
        {
            AsyncObject obj = new AsyncObject(1);
            obj.Buffer = Encoding.UTF8.GetBytes(message);
            obj.WorkingSocket = m_ClientSocket;

            try {
                m_ClientSocket.BeginSend(obj.Buffer, 0, obj.Buffer.Length, SocketFlags.None, m_fnSendHandler, obj);
            }
            catch (Exception e)
            {
                string strMessage = string.Format("Send Error : {0}", e.Message);
                m_callback(strMessage);
            }
        }

        /// <summary>
        /// Sends the caller's array by reference, not a copy, and handleDataSend later decodes it
        /// as UTF-8 for its report.
        /// </summary>
        public void SendData(byte[] data)
        {
            AsyncObject obj = new AsyncObject(1);
            obj.Buffer = data;
            obj.WorkingSocket = m_ClientSocket;

            try
            {
                m_ClientSocket.BeginSend(obj.Buffer, 0, obj.Buffer.Length, SocketFlags.None, m_fnSendHandler, obj);
            }
            catch (Exception e)
            {
                string strMessage = string.Format("Send Error : {0}", e.Message);
                m_callback(strMessage);
            }
        }
        

        /// <summary>
        /// Completes one read, hands the bytes to m_callback as UTF-8 and posts the next read into
        /// the same buffer, so only one read is ever pending. One read returns whatever bytes have
        /// arrived, which need not match one send from the peer.
        /// </summary>
        private void handleDataReceive(IAsyncResult ar)
        {
            AsyncObject obj = (AsyncObject)ar.AsyncState;
            int received;
            try
            {
                received = obj.WorkingSocket.EndReceive(ar);
            }
            catch (Exception e)
            {
                // A failed read is treated like a close, and the error is shown only for the
                // current, still-open socket.
                received = 0;
                if (m_isConnected && obj.WorkingSocket == m_ClientSocket)
                    m_callback(string.Format("Receive Error : {0}", e.Message));
            }
            if (received > 0)
            {
                // Copies only the received prefix, e.g. 12 of 4096 bytes, so stale bytes from
                // longer earlier reads are not decoded.
                byte[] packet = new byte[received];
                Array.Copy(obj.Buffer, packet, received);
                string message = Encoding.UTF8.GetString(packet);
                m_callback(message);
            }
            else
            {
                // Zero bytes means the peer closed. Returning without BeginReceive ends the read
                // loop.
                if (obj.WorkingSocket == m_ClientSocket)
                    StopClient();
                return;
            }
            try
            {
                obj.WorkingSocket.BeginReceive(obj.Buffer, 0, obj.Buffer.Length, SocketFlags.None, m_fnReceiveHandler, obj);
            }
            catch (Exception e)
            {
                string strMessage = string.Format("Receive Error : {0}", e.Message);
                m_callback(strMessage);
            }
        }

        /// <summary>
        /// Reports a finished send as "Send message : " plus the buffer decoded as UTF-8; a failed
        /// EndSend is reported instead.
        /// </summary>
        private void handleDataSend(IAsyncResult ar)
        {
            AsyncObject obj = (AsyncObject)ar.AsyncState;
            int sent;
            try
            {
                sent = obj.WorkingSocket.EndSend(ar);
            }
            catch (Exception e)
            {
                string strMessage = string.Format("Send Error : {0}", e.Message);
                m_callback(strMessage);
                return;
            }
            if (sent > 0)
            {
                byte[] packet = new byte[sent];
                Array.Copy(obj.Buffer, packet, sent);

                string message = Encoding.UTF8.GetString(obj.Buffer);
                string strMessage = string.Format("Send message : {0}", message);
                m_callback(strMessage);
            }
        }

        /// <summary>
        /// An error is reported, with StopClient, only if this socket is still current and no
        /// StopClient came first. On success the status becomes 1 and the first receive starts the
        /// loop.
        /// </summary>
        private void handleConnect(IAsyncResult ar)
        {
            Console.WriteLine("handleConnect");
            Socket socket = (Socket)ar.AsyncState;
            try
            {
                socket.EndConnect(ar);
            }
            catch (Exception e)
            {
                if (m_isConnected && socket == m_ClientSocket)
                {
                    StopClient();
                    string strMessage = string.Format("Connect Error : {0}", e.Message);
                    m_callback(strMessage);
                }
                return;
            }
            if (m_isConnected && socket == m_ClientSocket)
            {
                m_nStatus = 1;
                
                AsyncObject obj = new AsyncObject(4096);
                obj.WorkingSocket = m_ClientSocket;
                try
                {
                    m_ClientSocket.BeginReceive(obj.Buffer, 0, obj.Buffer.Length, SocketFlags.None, m_fnReceiveHandler, obj);
                }
                catch(Exception e)
                {
                    string strMessage = string.Format("BeginReceive Error : {0}", e.Message);
                    m_callback(strMessage);
                }
            }
        }

        /// <summary>
        /// Zeroes the status, ends the asynchronous disconnect and closes m_ClientSocket, which
        /// must be non-null.
        /// </summary>
        private void handleDisconnect(IAsyncResult ar)
        {
            Console.WriteLine("handleDisconnect");
            m_nStatus = 0;
            m_ClientSocket.EndDisconnect(ar);
            m_ClientSocket.Close();
        }
    }
}
