/*
 * Runs a TCP server that accepts board connections, relays newline-ended text commands between
 * boards by mapping board names to fixed addresses, and reports messages and link status to the
 * main window through callbacks. Call setMainCallback and setPrintCallback before StartServer,
 * because the accept, send and receive paths call the stored callbacks and window directly.
 * Accepts run as a chain of BeginAccept calls, and each connection gets its own receive loop. A
 * timer pings every client every three seconds, drops those whose ping cannot be started, and
 * updates the three board flags. The list of connected sockets is shared by these thread-pool
 * callbacks, so every add, remove, clear and copy of it takes its lock.
 */
using System;
using System.Windows.Threading;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace FENTADOR
{
    public class SocketServer
    {
        const int PORT = 3471;
        const string IP_PMB = "192.168.100.2";
        const string IP_MCB_AC = "192.168.100.3";
        const string IP_MCB_DC = "192.168.100.5";
        const string IP_ISB_M = "192.168.100.4";
        const string IP_ISB_S = "192.168.100.6";
        const string IP_WASABI = "192.168.100.7";
        const string IP_HDB = "192.168.100.30";
        const string IP_TEST = "192.168.100.11";
        const string IP_LOCAL = "127.0.0.1";
        /// <summary>
        /// These latches are set on the first connection of each board, so the clock is sent only
        /// once per board for the life of this instance; later reconnects skip it.
        /// </summary>
        private bool m_isWasabiTimeSet = false;
        private bool m_isMcbTimeSet = false;
        private bool m_isPmbTimeSet = false;

        private Socket m_ServerSocket = null;
        /// <summary>
        /// This is 1 once StartServer has bound and started listening, and 0 before that, after
        /// StopServer, or when binding failed; StopServer closes the sockets only when it is 1.
        /// </summary>
        private int m_nStatus = 0;


        private static SocketServer instance;

        /// <summary>
        /// The instance is created on first access and never replaced, so a later StartServer
        /// reuses the same object and its time-set latches.
        /// </summary>
        public static SocketServer getInstance
        {
            get
            {
                if (instance == null)
                    instance = new SocketServer();

                return instance;
            }
        }



        /// <summary>
        /// These delegates are built once in StartServer and reused for every Begin call, so each
        /// async step completes into the matching handle method.
        /// </summary>
        private AsyncCallback m_fnReceiveHandler;
        private AsyncCallback m_fnSendHandler;
        private AsyncCallback m_fnAcceptHandler;

        /// <summary>
        /// nType is 0 for status and error text, and 1 for a message addressed to the server.
        /// </summary>
        public delegate void onMessage(string strMessage, int nType);
        private onMessage m_mainCallback;
        private onMessage m_printCallback;

        /// <summary>
        /// Carries the buffer and socket through BeginSend and BeginReceive to the completion
        /// handlers. BufferSize is fixed at construction, but the send paths replace Buffer with
        /// their payload, so there BufferSize (1) no longer matches Buffer.Length. Only the receive
        /// path calls ClearBuffer, and there both are 4096.
        /// </summary>
        public class AsyncObject
        {
            public byte[] Buffer;
            public Socket WorkingSocket;
            public readonly int BufferSize;
            public AsyncObject(int bufferSize)
            {
                BufferSize = bufferSize;
                Buffer = new byte[bufferSize];
            }

            public void ClearBuffer()
            {
                Array.Clear(Buffer, 0, BufferSize);
            }
        }

        List<Socket> m_listConnectedClients;
        System.Threading.Timer m_timer;
        MainWindow m_mainWindow;

        /// <summary>
        /// A flag turns true when that board's address connects or answers a ping, and false when a
        /// ping to it cannot be started.
        /// </summary>
        public bool wasabi_connection { get; set; }
        public bool mcb_connection { get; set; }
        public bool pmb_connection { get; set; }

        PrintJobProcessor m_printJobProcessor;

        /// <summary>
        /// The list and handlers are created before the listen socket, because the first accept
        /// callback can fire as soon as BeginAccept runs. On a bind or listen error the message
        /// goes to the main callback and the status stays 0, but the flags are still reset and the
        /// ping timer still starts.
        /// </summary>
        public void StartServer()
        {
            m_printJobProcessor = PrintJobProcessor.getInstance;
            m_listConnectedClients = new List<Socket>();

            m_fnReceiveHandler = new AsyncCallback(handleDataReceive);
            m_fnSendHandler = new AsyncCallback(handleDataSend);
            m_fnAcceptHandler = new AsyncCallback(handleClientConnectionRequest);
            try
            {
                m_ServerSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);
                m_ServerSocket.Bind(new IPEndPoint(IPAddress.Any, PORT));
                m_ServerSocket.Listen(5);
                m_ServerSocket.BeginAccept(m_fnAcceptHandler, null);
                m_nStatus = 1;
            }
            catch (Exception e)
            {
                string strMessage = string.Format("Socket Error : {0}", e.Message);
                m_mainCallback(strMessage, 0);
            }

            wasabi_connection = false;
            mcb_connection = false;
            pmb_connection = false;
             
            // The first ping round comes after three seconds, then one every three seconds, on a
            // thread-pool thread.
            m_timer = new System.Threading.Timer(checkClientsConnection, null, 3000, 3000);
        }

        /// <summary>
        /// Pings each client from a copy of the list, so removals made here don't disturb the loop.
        /// A client whose ping cannot be started is closed and removed; if its address is one of
        /// the three tracked boards, its flag and window status go to disconnect. Otherwise a
        /// tracked board is marked connected. Other addresses are pinged and dropped the same way,
        /// with no status change.
        /// </summary>
        public void checkClientsConnection(Object stateInfo)
        {
            Socket[] arrClients = getConnectedClients();
            for (int i = arrClients.Length - 1; i >= 0; i--)
            {
                Socket clientSocket = arrClients[i];
                Console.WriteLine(i.ToString() + " : " + clientSocket.Handle.ToString() + " : " + clientSocket.RemoteEndPoint.ToString());
                // sendMessage returns false only when BeginSend throws at once; errors that come
                // later reach handleDataSend, which leaves the list alone.
                if (!sendMessage("ping\n", clientSocket))
                {
                    string strIP = getRemoteIp(clientSocket);
                    if (strIP.CompareTo(IP_WASABI) == 0)
                    {
                        wasabi_connection = false;
                        m_mainWindow.setStatus("WASABI", "disconnect");
                    }
                    else if (strIP.CompareTo(IP_MCB_DC) == 0)
                    {
                        mcb_connection = false;
                        m_mainWindow.setStatus("MCB-DC", "disconnect");
                    } 
                    else if (strIP.CompareTo(IP_PMB) == 0)
                    {
                        pmb_connection = false;
                        m_mainWindow.setStatus("PMB", "disconnect");
                    }

                    clientSocket.Close();
                    lock (m_listConnectedClients)
                        m_listConnectedClients.Remove(clientSocket);
                }
                else
                {
                    string strIP = getRemoteIp(clientSocket);
                    if (strIP.CompareTo(IP_WASABI) == 0)
                    {
                        wasabi_connection = true;
                        m_mainWindow.setStatus("WASABI", "connect");
                    }
                    else if (strIP.CompareTo(IP_MCB_DC) == 0)
                    {
                        mcb_connection = true;
                        m_mainWindow.setStatus("MCB-DC", "connect");
                    }
                    else if (strIP.CompareTo(IP_PMB) == 0)
                    {
                        pmb_connection = true;
                        m_mainWindow.setStatus("PMB", "connect");
                    }
                }
            }
        }

        /// <summary>
        /// Asks WASABI for five sensor values as '&gt;Wasabi,0,Server,0,WASABI,0,get#sensor_x,...';
        /// makeMessage does not log get commands to the console.
        /// </summary>
        public void checkSensors(Object stateInfo)
        {
            makeMessage("0", "WASABI", "0", "get", new List<string> { "sensor_x", "sensor_b1", "sensor_b2", "sensor_cap", "sensor_wiper" });
        }

        /// <summary>
        /// Closing the listen socket ends the accept chain, since the pending accept callback gets
        /// ObjectDisposedException and returns. Change(-1,-1) stops the timer without disposing it,
        /// so StartServer must have run first.
        /// </summary>
        public void StopServer()
        {
            if (m_nStatus == 1)
            {
                m_ServerSocket.Close();
                foreach (var socket in getConnectedClients())
                    socket.Close();
                lock (m_listConnectedClients)
                    m_listConnectedClients.Clear();
            }
            m_nStatus = 0;
            m_timer.Change(-1, -1);
        }

        public int GetStatus()
        {
            return m_nStatus;
        }

        /// <summary>
        /// Returns the last entry of the address list that DNS gives for this machine's host name.
        /// </summary>
        public string GetIP()
        {
            string strHostName = Dns.GetHostName();
            IPHostEntry iPHostEntry = Dns.GetHostEntry(strHostName);
            IPAddress[] arrIP = iPHostEntry.AddressList;
            return arrIP[arrIP.Length - 1].ToString();
        }

        public void setPrintCallback(onMessage _callMessageMethod)
        {
            m_printCallback = _callMessageMethod;
        }

        public void setMainCallback(onMessage _callMessageMethod, MainWindow mainWindow)
        {
            m_mainCallback = _callMessageMethod;
            m_mainWindow = mainWindow;
        }

        /// <summary>
        /// The result of each individual send is ignored.
        /// </summary>
        public void SendMessageAll(string message)
        {
            foreach (var socket in getConnectedClients())
            {
                sendMessage(message, socket);
            }
        }

        /// <summary>
        /// Builds '&gt;Wasabi,&lt;device address&gt;,Server,0,&lt;receiver&gt;,&lt;receiver
        /// address&gt;,&lt;command&gt;', puts '#' before the first data item and ',' before each
        /// later one, and ends with a newline. Example: ("0","PMB","0","set",["time=T"]) gives
        /// '&gt;Wasabi,0,Server,0,PMB,0,set#time=T' plus the newline. An empty list leaves out the
        /// '#'. The receiver name chooses the socket, so an unknown name gives false.
        /// </summary>
        public bool makeMessage(string strDeviceAddress, string strReceiver, string strReceiverAddress, string strCommand, List<string> listStrData)
        {
            string strSendString = ">";
            strSendString += "Wasabi";
            strSendString += ",";
            strSendString += strDeviceAddress;
            strSendString += ",";
            strSendString += "Server";
            strSendString += ",0";
            strSendString += ",";
            strSendString += strReceiver;
            strSendString += ",";
            strSendString += strReceiverAddress;
            strSendString += ",";
            strSendString += strCommand;
            int nIndex = 0;
            foreach(string strData in listStrData)
            {
                if (nIndex == 0)
                {
                    strSendString += "#";
                }
                else
                {
                    strSendString += ",";
                }
                strSendString += strData;
                nIndex++;
            }
            strSendString += "\n";

            if (strCommand.CompareTo("get") != 0)
            {
                Console.WriteLine("makeMessage() - " + strSendString);
            }

            return sendMessage(strSendString, strReceiver);
        }

        /// <summary>
        /// Scans from the end of the list and sends to the first client from the board's address,
        /// which is the most recently added socket from that address. An unknown name maps to an
        /// empty string, which matches no client, so the result is false.
        /// </summary>
        public bool sendMessage(string message, string strBoardName)
        {
            string strDestinationIP = getIpFromBoardname(strBoardName);

            Socket[] arrClients = getConnectedClients();
            for (int j = arrClients.Length - 1; j >= 0; j--)
            {
                Socket clientSocket = arrClients[j];
                string strClientIPInfo = clientSocket.RemoteEndPoint.ToString();
                // The endpoint text is 'address:port', and only the part before the first ':' is
                // compared.
                strClientIPInfo = strClientIPInfo.Substring(0, strClientIPInfo.IndexOf(":"));
                if (strDestinationIP.CompareTo(strClientIPInfo) == 0)
                {
                    m_mainWindow.setStatus(strBoardName, "send");
                    return sendMessage(message, clientSocket);
                }
            }
            return false;
        }

        /// <summary>
        /// True means BeginSend was started, not that the bytes arrived; completion and later
        /// errors are handled in handleDataSend.
        /// </summary>
        public bool sendMessage(string message, Socket client)
        {
            bool isSuccess = true;
            AsyncObject obj = new AsyncObject(1);
            obj.Buffer = Encoding.UTF8.GetBytes(message);
            obj.WorkingSocket = client;

            try
            {
                client.BeginSend(obj.Buffer, 0, obj.Buffer.Length, SocketFlags.None, m_fnSendHandler, obj);
            }
            catch (Exception e)
            {
                string strMessage = string.Format("Send Error1 : {0}", e.Message);
                m_printCallback(strMessage, 0);
                m_mainCallback(strMessage, 0);
                isSuccess = false;
            }

            return isSuccess;
        }

        /// <summary>
        /// The same array goes to every client without being copied, so the caller must leave it
        /// unchanged until the sends complete.
        /// </summary>
        public void sendData(byte[] data)
        {
            foreach (var socket in getConnectedClients())
            {
                AsyncObject obj = new AsyncObject(1);
                obj.Buffer = data;
                obj.WorkingSocket = socket;

                try
                {
                    socket.BeginSend(obj.Buffer, 0, obj.Buffer.Length, SocketFlags.None, m_fnSendHandler, obj);
                }
                catch (Exception e)
                {
                    string strMessage = string.Format("Send Error : {0}", e.Message);
                    m_printCallback(strMessage, 0);
                    m_mainCallback(strMessage, 0);
                }
            }
        }
        
        /// <summary>
        /// BeginAccept is re-armed right after EndAccept, so the next client can connect while this
        /// one is being set up. After StopServer the closed listener throws ObjectDisposedException
        /// and the chain ends.
        /// </summary>
        private void handleClientConnectionRequest(IAsyncResult ar)
        {
            Console.WriteLine("Client Connected");
            Socket clientSocket;
            try
            {
                clientSocket = m_ServerSocket.EndAccept(ar);
                m_ServerSocket.BeginAccept(m_fnAcceptHandler, null);
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            // The remote address picks the board name. An address not listed gets an empty name:
            // it still joins the list and receives data, but gets no clock or device message.
            string strIP = getRemoteIp(clientSocket);
            string strBoardName = "";
            if (strIP.CompareTo(IP_WASABI) == 0)
            {
                wasabi_connection = true;
                strBoardName = "WASABI";
            }
            else if (strIP.CompareTo(IP_MCB_DC) == 0)
            {
                mcb_connection = true;
                strBoardName = "MCB-DC";
            }
            else if (strIP.CompareTo(IP_PMB) == 0)
            {
                pmb_connection = true;
                strBoardName = "PMB";
            }
            else if (strIP.CompareTo(IP_LOCAL) == 0)
            {
                strBoardName = "Waveform";
            }

            Console.WriteLine("strIP = " + strIP);
            Console.WriteLine("strBoardName = " + strBoardName);
            sendMessage("ping\n", clientSocket);
            m_mainCallback("Client Connected - " + clientSocket.RemoteEndPoint.ToString(), 0);

            AsyncObject obj = new AsyncObject(4096);
            obj.WorkingSocket = clientSocket;

            // The socket is added before the first receive, so the timer and senders can see the
            // client as soon as data can flow.
            lock (m_listConnectedClients)
                m_listConnectedClients.Add(clientSocket);
            clientSocket.BeginReceive(obj.Buffer, 0, obj.Buffer.Length, SocketFlags.None, m_fnReceiveHandler, obj);
            
            // Only the first connection of WASABI, MCB-DC or PMB falls through to the time
            // message; a repeat connection of those boards, or an unnamed address, returns.
            // Waveform gets set_device after a 100 ms pause on every connection.
            if(strBoardName.CompareTo("WASABI") == 0 && !m_isWasabiTimeSet)
            {
                m_isWasabiTimeSet = true;
            } 
            else
            if (strBoardName.CompareTo("MCB-DC") == 0 && !m_isMcbTimeSet)
            {
                m_isMcbTimeSet = true;
            }
            else if (strBoardName.CompareTo("PMB") == 0 && !m_isPmbTimeSet)
            {
                m_isPmbTimeSet = true;
            } else if (strBoardName.CompareTo("Waveform") == 0)
            {
                Thread.Sleep(100);
                makeMessage("0", "Waveform", "0", "set_device", new List<string> { "device=Wasabi" });
                return;
            } else
            {
                return;
            }

            // Local time is sent as 'time=yyyy-MM-dd-HH-mm-ss', and makeMessage routes it by board
            // name back to this socket's address.
            string strTime = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");
            makeMessage("0", strBoardName, "0", "set", new List<string> { "time=" + strTime });

        }

        /// <summary>
        /// This is one step of a client's receive loop. If EndReceive throws or returns 0 because
        /// the peer closed, the loop ends without re-arming, and the socket stays listed until a
        /// ping to it fails. Each read is decoded and parsed as one message.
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
                return;
            }
            if (received > 0)
            {
                byte[] packet = new byte[received];
                Array.Copy(obj.Buffer, packet, received);
                string message = Encoding.UTF8.GetString(packet);

                ParsingData parsingData = new ParsingData();
                if (parsingData.parsingCommand(message))
                {
                    string strTargetBoardName = parsingData.getReceiverName();
                    string strSenderBoardName = parsingData.getSenderName();

                    // Messages for the server go to both callbacks with type 1; all others are
                    // forwarded unchanged.
                    if (strTargetBoardName.CompareTo("Server") == 0)
                    {
                        m_printCallback(message, 1);
                        m_mainCallback(message, 1);
                    }
                    else
                    {
                        string strDestinationIP = getIpFromBoardname(strTargetBoardName);

                        Socket[] arrClients = getConnectedClients();
                        // Unlike sendMessage by board name, this sends to every client from the
                        // target address, not just the last one.
                        for (int j = arrClients.Length - 1; j >= 0; j--)
                        {
                            Socket clientSocket = arrClients[j];
                            string tmpClientIP = clientSocket.RemoteEndPoint.ToString();
                            tmpClientIP = tmpClientIP.Substring(0, tmpClientIP.IndexOf(":"));
                            if (strDestinationIP.CompareTo(tmpClientIP) == 0)
                            {
                                sendMessage(message, clientSocket);
                            }
                        }
                    }
                    
                }
            }
            else
            {
                return;
            }
            // The buffer is zeroed before reuse; a failure to re-arm is reported and ends this
            // client's loop.
            try {
                obj.ClearBuffer();
                obj.WorkingSocket.BeginReceive(obj.Buffer, 0, obj.Buffer.Length, SocketFlags.None, m_fnReceiveHandler, obj);
            }
            catch (Exception e)
            {
                string strMessage = string.Format("Receive Error : {0}", e.Message);
                m_printCallback(strMessage, 0);
                m_mainCallback(strMessage, 0);
            }
        }

        private Socket[] getConnectedClients()
        {
            lock (m_listConnectedClients)
                return m_listConnectedClients.ToArray();
        }

        /// <summary>
        /// Gives an empty string when the endpoint is not an IP endpoint; that compares unequal to
        /// every board address.
        /// </summary>
        private static string getRemoteIp(Socket socket)
        {
            IPEndPoint endPoint = socket.RemoteEndPoint as IPEndPoint;
            return endPoint == null ? string.Empty : endPoint.Address.ToString();
        }

        /// <summary>
        /// LOCAL and Waveform both map to loopback, and an unknown name is logged and gives an
        /// empty string.
        /// </summary>
        private string getIpFromBoardname(string strBoardName)
        {
            string strTargetIP = "";
            switch (strBoardName)
            {
                case "PMB":
                    strTargetIP = IP_PMB;
                    break;
                case "HDB":
                    strTargetIP = IP_HDB;
                    break;
                case "MCB-AC":
                    strTargetIP = IP_MCB_AC;
                    break;
                case "MCB-DC":
                    strTargetIP = IP_MCB_DC;
                    break;
                case "ISB-M":
                    strTargetIP = IP_ISB_M;
                    break;
                case "ISB-S":
                    strTargetIP = IP_ISB_S;
                    break;
                case "WASABI":
                    strTargetIP = IP_WASABI;
                    break;
                case "LOCAL":
					strTargetIP = IP_LOCAL;
					break;
                case "Waveform":
					strTargetIP = IP_LOCAL;
					break;
                case "TEST":
                    strTargetIP = IP_TEST;
                    break;
                default:
                    Console.WriteLine("strTargetIP = Error");
                    break;
            }

            return strTargetIP;
        }

        /// <summary>
        /// Completes a send started by sendMessage or sendData; an EndSend error goes to both
        /// callbacks.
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
                string strMessage = string.Format("Send Error2 : {0}", e.Message);
                m_printCallback(strMessage, 0);
                m_mainCallback(strMessage, 0);
                return;
            }
            if (sent > 0)
            {
                byte[] packet = new byte[sent];
                Array.Copy(obj.Buffer, packet, sent);

                string message = Encoding.UTF8.GetString(obj.Buffer);
            }
        }
         
    }
}
