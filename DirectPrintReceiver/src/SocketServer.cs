/*
 * Runs a TCP listener that receives print jobs as a stream of framed commands mixed with raw file
 * bytes, and writes each file into a per-job folder under Setting.DirectPrintPath. StartServer
 * arms an asynchronous accept, and each accepted client gets its own receive loop in
 * handleDataReceive. That loop parses commands and copies file bytes using fields of this single
 * instance, so the parse state is shared by all connections and carries over between reads. A job
 * names an image folder, sends each file as a name and a length followed by that many bytes, and
 * ends with a data-end command. That command checks the file count and drops every client. Status
 * text goes to the registered main callback on socket threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.IO;

namespace DirectPrintReceiver
{
    class SocketServer
    {
        /// <summary>
        /// Overwritten from Setting.DirectPrintPath whenever an image-name command is accepted.
        /// </summary>
        private string m_strDefaultPath = @"d:\direct\";
        private string m_strImagePath = "";
        private string m_strImageName = "";
        private string m_strFileName = "";
        private string m_strPreviewFileName = "";

        #region Class Declaration ( Class 선언부 )
        /// <summary>
        /// Per-operation state handed to BeginReceive or BeginSend and returned as AsyncState,
        /// which ties a buffer to the socket it belongs to.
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
        #endregion

        /// <summary>
        /// Port for incoming jobs; the listener binds it on every local IPv4 address.
        /// </summary>
        private const int PORT = 9100;
        public const string DEVICE_NAME = "Cheetah";

        private const string IP_PMB = "192.168.100.2";
        private const string IP_MCB_AC = "192.168.100.3";
        private const string IP_MCB_DC = "192.168.100.5";
        private const string IP_ISB_M = "192.168.100.4";
        private const string IP_ISB_S = "192.168.100.7";
        private const string IP_HDB = "192.168.100.30";
        private const string IP_TEST = "192.168.100.11";
        private const string IP_LOCAL = "192.168.100.1";

        static SocketServer instance;
        Setting m_setting;

        public static SocketServer getInstance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SocketServer();
                }
                return instance;
            }
        }

        Socket m_ServerSocket;
        AsyncCallback m_fnReceiveHandler;
        AsyncCallback m_fnSendHandler;
        AsyncCallback m_fnAcceptHandler;

        /// <summary>
        /// Must be registered through setMainCallback before StartServer, because the error paths
        /// call it directly and it is invoked from socket threads.
        /// </summary>
        onMessage m_mainCallback = null;
        MainWindow m_mainWindow;
        public delegate void onMessage(string strMessage, int nType);

        /// <summary>
        /// Set to 1 at the end of StartServer and to 0 by StopServer; StopServer uses it to decide
        /// whether to close the listener.
        /// </summary>
        int m_nStatus;
        /// <summary>
        /// Assembly buffer for the file currently arriving, sized to m_nFileLength when its first
        /// bytes come in; m_nBufferIndex counts the bytes filled so far.
        /// </summary>
        byte[] m_buffer;                        // for receive
        int m_nBufferIndex;                     // for receive
        int m_nFileIndex;                       // for receive

        int m_nFileLength;                      // for receive

        /// <summary>
        /// Tail of a read that began a command whose end byte had not yet arrived; it is placed in
        /// front of the next read before commands are searched for.
        /// </summary>
        byte[] m_commandTemp = null;            // for receive
        /// <summary>
        /// m_nTotalFileCount comes from the file-count command. m_nFileCount counts accepted
        /// file-name commands minus failed writes. The two are compared at data end.
        /// </summary>
        int m_nTotalFileCount;                  // for receive
        int m_nFileCount;                       // for receive

        /// <summary>
        /// Sockets of accepted clients, guarded by locking the list itself, since the accept,
        /// receive and send callbacks touch it from different threads.
        /// </summary>
        List<Socket> m_listConnectedClients;

        /// <summary>
        /// Each command is framed as CMD_START, one command byte, a UTF-8 text payload, then
        /// CMD_END. Example: CMD_START 'L' '1' '2' '8' CMD_END sets the file length to 128.
        /// </summary>
        const byte CMD_START = 27;
        const byte CMD_END = 42;
        const byte CMD_IMAGE_NAME = (byte)'I';
        const byte CMD_FILE_NAME = (byte)'F';
        const byte CMD_FILE_LENGTH = (byte)'L';
        const byte CMD_FILE_COUNT = (byte)'N';
        const byte CMD_DATA_END = (byte)'E';

        #region Main Function
        /// <summary>
        /// Loads settings, binds, listens with a backlog of 5 and arms the first accept; each later
        /// accept is re-armed from the accept callback.
        /// </summary>
        public void StartServer()   // Server 시작 Main 함수
        {
            m_setting = Setting.getInstance;
            m_setting.loadSetting();

            m_listConnectedClients = new List<Socket>();

            m_fnReceiveHandler = new AsyncCallback(handleDataReceive);
            m_fnSendHandler = new AsyncCallback(handleDataSend);
            m_fnAcceptHandler = new AsyncCallback(handleClientConnectionRequest);

            try
            {
                // 소켓을 생성한다. 
                m_ServerSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);

                // 소켓을 자신의 포트에 연결한다. 
                m_ServerSocket.Bind(new IPEndPoint(IPAddress.Any, PORT));

                // 연결 수신 상태로 소켓의 상태를 변화시킨다. 
                m_ServerSocket.Listen(5);

                // Client의 연결을 비동기식으로 받아들인다. 
                m_ServerSocket.BeginAccept(m_fnAcceptHandler, null);
            }
            catch (Exception ex)
            {
                string strException = string.Format("Socket Error : {0}", ex.Message);
                m_mainCallback(strException, 0);
            }
            m_nStatus = 1;
        }

        /// <summary>
        /// Closing the listener makes the pending accept callback catch ObjectDisposedException and
        /// return. Sockets that were already accepted are not closed here.
        /// </summary>
        public void StopServer()// Server 종료 Main 함수
        {
            if (m_nStatus == 1)
                m_ServerSocket.Close();

            m_nStatus = 0;
        }

        public int GetStatus() // Server Status Return 함수
        {
            return m_nStatus;
        }

        /// <summary>
        /// Returns the last address in this host's DNS entry, whatever its address family.
        /// </summary>
        public string GetIP()
        {
            IPAddress[] ips;
            string strHost = Dns.GetHostName();
            ips = Dns.GetHostEntry(strHost).AddressList;

            return ips[ips.Length - 1].ToString();
        }
        #endregion

        #region For CallBack Declaration ( Callback 선언부 )
        /// <summary>
        /// Stores the message sink and window; MainWindow calls this in its Load handler just
        /// before StartServer.
        /// </summary>
        public void setMainCallback(onMessage _callMessageMethod, MainWindow mainWindow) // Main Message Control Function
        {
            m_mainCallback = _callMessageMethod;
            m_mainWindow = mainWindow;
        }

        /// <summary>
        /// The lock covers the whole foreach, so clients cannot be added or removed while the sends
        /// are being started.
        /// </summary>
        public void SendMessageAll(string message)  // 보낼 메시지를 만드는 함수 호출 
        {
            lock (m_listConnectedClients)
            foreach (Socket client in m_listConnectedClients)
            {
                sendMessage(message, client);
            }
        }

        /// <summary>
        /// Encodes the text as UTF-8 and starts an asynchronous send. A true result means only that
        /// BeginSend did not throw; completion is checked later in handleDataSend.
        /// </summary>
        public bool sendMessage(string message, Socket client)  // 보낼 메시지를 만드는 함수 
        {
            bool isSendSuccess = true;

            AsyncObject asyncObject = new AsyncObject(1);
            asyncObject.Buffer = Encoding.UTF8.GetBytes(message);
            asyncObject.WorkingSocket = client;

            try
            {
                client.BeginSend(asyncObject.Buffer, 0, asyncObject.Buffer.Length, SocketFlags.None, m_fnSendHandler, asyncObject);
            }
            catch (Exception ex)
            {
                string strException = string.Format("Send Error1 : {0}", ex.Message);
                m_mainCallback(strException, 0);
                isSendSuccess = false;
            }

            return isSendSuccess;
        }

        /// <summary>
        /// Starts sending the same byte array to every connected client under the list lock. A
        /// client whose BeginSend throws is reported, and the remaining clients still get the data.
        /// </summary>
        public void sendData(byte[] data)
        {
            lock (m_listConnectedClients)
            foreach (Socket client in m_listConnectedClients)
            {
                AsyncObject asyncObject = new AsyncObject(1);
                asyncObject.Buffer = data;
                asyncObject.WorkingSocket = client;

                try
                {
                    client.BeginSend(asyncObject.Buffer, 0, asyncObject.Buffer.Length, SocketFlags.None, m_fnSendHandler, asyncObject);
                }
                catch (Exception ex)
                {
                    string strException = string.Format("Send Error : {0}", ex.Message);
                    m_mainCallback(strException, 0);
                }
            }
        }

        /// <summary>
        /// Completes one accept and re-arms the next before doing anything else, so later clients
        /// keep being accepted. It then registers the client and starts that client's first
        /// 4096-byte receive.
        /// </summary>
        private void handleClientConnectionRequest(IAsyncResult ar) // Client의 연결을 받아들이는 CALLBACK 함수 
        {
            Console.WriteLine("Client Connected");

            Socket acceptedClient;
            try
            {
                acceptedClient = m_ServerSocket.EndAccept(ar);
            }
            catch (ObjectDisposedException)
            {
                return; // StopServer closed the listening socket
            }
            m_ServerSocket.BeginAccept(m_fnAcceptHandler, null);

            string strIP = acceptedClient.RemoteEndPoint.ToString();
            Console.WriteLine("strIP = " + strIP);
     
            m_mainCallback("Client Connected - " + acceptedClient.RemoteEndPoint.ToString(), 0);

            AsyncObject asyncObject = new AsyncObject(4096);
            asyncObject.WorkingSocket = acceptedClient;
            lock (m_listConnectedClients) m_listConnectedClients.Add(acceptedClient);
            acceptedClient.BeginReceive(asyncObject.Buffer, 0, asyncObject.Buffer.Length, SocketFlags.None, m_fnReceiveHandler, asyncObject);
        }

        private int m_nExistCount = 0;

        /// <summary>
        /// Handles one completed read. While the image name, file name or file length is unset, the
        /// bytes are scanned for commands; once all three are set, the bytes that follow are copied
        /// into the current file. The two steps alternate until the read is used up, and a new
        /// receive is then armed.
        /// </summary>
        private void handleDataReceive(IAsyncResult ar) // Client에게 데이터를 받아들이는 CALLBACK 함수 
        {
            AsyncObject asyncObject = (AsyncObject)ar.AsyncState;


            int nReceived;
            try
            {
                nReceived = asyncObject.WorkingSocket.EndReceive(ar);
            }
            catch
            {
                nReceived = 0; // a reset connection ends like a closed one
            }

            if (nReceived == 0) // the client closed the connection
            {
                asyncObject.WorkingSocket.Close();
                lock (m_listConnectedClients) m_listConnectedClients.Remove(asyncObject.WorkingSocket);
                m_buffer = null; m_nBufferIndex = 0; m_commandTemp = null; // a job cut off here does not run into the next one
                m_strFileName = ""; m_nFileLength = 0; m_nFileCount = 0; m_strPreviewFileName = "";
                return;
            }

            if (nReceived > 0)
            {
                // Copies only the received bytes, since the 4096-byte receive buffer may be only
                // partly filled.
                byte[] byteRecv = new byte[nReceived];
                Array.Copy(asyncObject.Buffer, byteRecv, nReceived);

                // nTempStartIndex drives the outer loop. nTempEndIndex is where the next command
                // search starts and, after a command, where file data begins.
                int nTempStartIndex = 0;
                int nTempEndIndex = 0;

                while (nTempStartIndex < byteRecv.Length)
                {
                    #region COMMAND PROCESSING
                    // Loops over commands until image name, file name and length are all known, or
                    // a break ends it because the read holds no further complete command.
                    while ((m_strImageName.Length == 0) ||
                        (m_strFileName.Length == 0) ||
                        (m_nFileLength == 0))
                    {
                        // A fragment kept from the previous read goes in front of this read so the
                        // split command is parsed whole. The fragment is only ever kept at the end
                        // of a read, so nTempEndIndex is still 0 here.
                        if (m_commandTemp != null)
                        {
                            Console.WriteLine("Command Cut2");

                            byte[] byteTemp = new byte[byteRecv.Length];
                            Array.Copy(byteRecv, byteTemp, byteRecv.Length);

                            Array.Resize(ref byteRecv, byteRecv.Length + m_commandTemp.Length);

                            Array.Copy(m_commandTemp, 0, byteRecv, 0, m_commandTemp.Length);
                            Array.Copy(byteTemp, 0, byteRecv, m_commandTemp.Length, byteTemp.Length);

                            m_commandTemp = null; byteTemp = null;
                        }

                        // Array.IndexOf returns -1 when no start byte remains, which is below
                        // nTempEndIndex and so ends the scan.
                        nTempStartIndex = Array.IndexOf(byteRecv, CMD_START, nTempEndIndex);
                        if (nTempStartIndex < nTempEndIndex)
                        {
                            nTempStartIndex = byteRecv.Length; // no command starts in the rest of this read
                            break;
                        }

                        // A missing end byte means the command continues in the next read.
                        nTempEndIndex = Array.IndexOf(byteRecv, CMD_END, nTempStartIndex);
                        if (nTempEndIndex < nTempStartIndex)
                        {
                            Console.WriteLine("Command Cut1");

                            int nCutLength = byteRecv.Length - nTempStartIndex;
                            m_commandTemp = new byte[nCutLength];
                            Array.Copy(byteRecv, nTempStartIndex, m_commandTemp, 0, nCutLength);
                            nTempStartIndex = byteRecv.Length; // the next read completes it
                            break;
                        }

                        // The length excludes CMD_END. For CMD_START 'N' '3' CMD_END at positions
                        // 0 to 3, the length is 3, the command byte is 'N', and Substring(2)
                        // leaves the payload "3".
                        int nCommandLength = nTempEndIndex - nTempStartIndex;
                        byte[] byteCmd = new byte[nCommandLength];
                        Array.Copy(byteRecv, nTempStartIndex, byteCmd, 0, nCommandLength);
                        byte byteCommand = byteCmd[1];
                        string strCommand = Encoding.UTF8.GetString(byteCmd);
                        strCommand = strCommand.Substring(2, strCommand.Length - 2);

                        switch (byteCommand)
                        {
                            case CMD_IMAGE_NAME:
                                // A name with invalid file-name characters, or one that is empty
                                // or ends in a dot or space, clears the image name and path, which
                                // keeps the parser in command mode.
                                if (!isPlainName(strCommand))
                                {
                                    Console.WriteLine("Invalid image name = " + strCommand);
                                    m_strImageName = "";
                                    m_strImagePath = "";
                                    break;
                                }
                                m_strImageName = strCommand;
                                // Reloads Setting.xml for every job so a changed DirectPrintPath
                                // applies without a restart; that path ends in a backslash, so the
                                // image name is appended directly.
                                m_setting.loadSetting();
                                m_strDefaultPath = m_setting.DirectPrintPath;
                                m_strImagePath = m_strDefaultPath + m_strImageName;
                                Console.WriteLine("m_strImagePath = " + m_strImagePath);

                                // Example: if job and job(1) already exist, checkDirExist returns
                                // 2, so the name becomes job(2) and the folder job(2)\. If job
                                // does not exist, it returns 0 and job\ is used.
                                m_nExistCount = checkDirExist(m_strImagePath);
                                if (m_nExistCount == 0)
                                {
                                    m_strImagePath = m_strImagePath + @"\";
                                }
                                else
                                {
                                    m_strImageName = m_strImageName + "(" + m_nExistCount.ToString() + ")";
                                    m_strImagePath = m_strImagePath + "(" + m_nExistCount.ToString() + @")\";
                                }

                                // Creates the folder, along with any missing parent folders, if it
                                // is still absent.
                                DirectoryInfo directoryInfo = new DirectoryInfo(m_strImagePath);
                                if (!directoryInfo.Exists)
                                {
                                    directoryInfo.Create();
                                }
                                break;

                            case CMD_FILE_COUNT:
                                // Total number of files expected for this job. It may arrive after
                                // some file-name commands, since the counts are only compared at
                                // data end.
                                m_nTotalFileCount = int.Parse(strCommand);
                                Console.WriteLine("m_nTotalFileCount = " + m_nTotalFileCount.ToString());
                                break;

                            case CMD_FILE_NAME:
                                // Only names whose last dot is four characters from the end, that
                                // is with a three-letter extension such as job_K.bmp, and that
                                // pass isPlainName are accepted. Any other name is skipped and
                                // leaves the file name unset.
                                int nIndex = strCommand.LastIndexOf(".");
                                if (nIndex == (strCommand.Length - 4) && isPlainName(strCommand))
                                {

                                    if (m_nExistCount == 0)
                                    {
                                        m_strFileName = strCommand;
                                    }
                                    else
                                    {
                                        // Assumes the sent file name starts with the image name as
                                        // the client sent it: the characters before the position
                                        // of ( are replaced by the suffixed image name.
                                        m_strFileName = m_strImageName + strCommand.Substring(m_strImageName.LastIndexOf("(")); // job_K.bmp -> job(1)_K.bmp
                                    }
                                    // A preview name ends in _Preview plus a four-character
                                    // extension: job_Preview.bmp has length 15 and _Preview at
                                    // index 3, which is 15 - 12.
                                    if (m_strFileName.Length >= 12 && m_strFileName.IndexOf("_Preview") == (m_strFileName.Length - 12)) // an 11-letter name is no preview
                                    {
                                        m_strPreviewFileName = m_strFileName;
                                    }
                                    
                                    Console.WriteLine("m_strFileName = " + m_strFileName);
                                    // Counted when the name is accepted, before its bytes arrive;
                                    // a failed write takes the count back down later.
                                    m_nFileCount++; // m_nFileCount가 m_nTotalFileCount보다 먼저 나오는 경우

                                }

                                break;

                            case CMD_FILE_LENGTH:
                                // A length of 0 keeps the parser in command mode, so no bytes are
                                // collected for that file.
                                m_nFileLength = int.Parse(strCommand);
                                break;

                            case CMD_DATA_END:                            
                                Console.WriteLine("m_nTotalFileCount = " + m_nTotalFileCount.ToString());
                                Console.WriteLine("m_nFileCount = " + m_nFileCount.ToString());

                                // No valid image folder was set up for this job, so there is
                                // nothing to check or clean up.
                                if (m_strImagePath.Length == 0)
                                {
                                    Console.WriteLine("CMD_DATA_END Error");
                                }
                                else if (m_nTotalFileCount == m_nFileCount)
                                {
                                    Console.WriteLine("CMD_DATA_END Complete");
                                    // The preview, if any, moves from the job folder to the
                                    // DirectPrintPath folder itself; File.Move throws if a file of
                                    // that name already exists there.
                                    if (m_strPreviewFileName.Length > 0)
                                        File.Move(m_strImagePath + m_strPreviewFileName, m_strDefaultPath + m_strPreviewFileName);
                                }
                                else
                                {
                                    // A count mismatch deletes the job folder along with every
                                    // file already written into it.
                                    Console.WriteLine("CMD_DATA_END Error");
                                    DirectoryInfo directoryInfo2 = new DirectoryInfo(m_strImagePath);
                                    directoryInfo2.Delete(true);
                                }
                                // Every connected client is closed, not only the sender. Iterating
                                // backwards keeps the indexes valid while entries are removed.
                                lock (m_listConnectedClients)
                                for (int i = m_listConnectedClients.Count - 1; i >= 0; i--)
                                {
                                    m_listConnectedClients[i].Close();
                                    m_listConnectedClients.RemoveAt(i);
                                }
                                // Resets the per-job counters; the image name, image path and
                                // default path keep their values.
                                m_nTotalFileCount = 0;
                                m_nFileCount = 0;
                                m_strPreviewFileName = "";

                                m_nExistCount = 0;

                                break;

                            // 'G' and 'H' are recognised but do nothing.
                            case ((byte)'G'):
                                break;

                            case ((byte)'H'):
                                break;

                            default:
                                break;
                        }

                        // Moves the search position past CMD_END so that file data or the next
                        // command is read from right after it.
                        nTempEndIndex++; // pass 42 : 42 is end code
                    }
                    #endregion

                    #region SAVE FILE PROCESSING
                    // File mode: the bytes after the last command belong to the current file until
                    // m_nFileLength bytes have been collected, possibly across many reads.
                    if (((m_strImageName.Length > 0) &&
                        (m_strFileName.Length > 0)) &&
                        (m_nFileLength > 0))
                    {
                        if (m_buffer == null)
                        {
                            m_buffer = new byte[m_nFileLength];
                            m_nBufferIndex = 0;
                        } // 처음 수신

                        // Copies the smaller of what the file still needs and what this read still
                        // holds. Example: with length 10000 and 2980 bytes left in this read, all
                        // 2980 are taken and the next read continues the file. If only 500 were
                        // still needed, 500 are taken and command scanning resumes right after
                        // them.
                        int nBufferRemainCount = m_nFileLength - m_nBufferIndex;
                        int nByteArrayRecv = byteRecv.Length - nTempEndIndex;

                        if (nByteArrayRecv <= nBufferRemainCount)
                        {
                            Array.Copy(byteRecv, nTempEndIndex, m_buffer, m_nBufferIndex, nByteArrayRecv);
                            m_nBufferIndex += nByteArrayRecv;

                            nTempStartIndex = nTempEndIndex + nByteArrayRecv;

                        }
                        else
                        {
                            Array.Copy(byteRecv, nTempEndIndex, m_buffer, m_nBufferIndex, nBufferRemainCount);
                            m_nBufferIndex += nBufferRemainCount;

                            nTempStartIndex = nTempEndIndex + nBufferRemainCount;
                        }

                        // Both positions now sit after the copied bytes, so a following command is
                        // searched for from there.
                        nTempEndIndex = nTempStartIndex;

                        // A full buffer is appended to the file, and the file name and length are
                        // cleared, which sends the next loop pass back into command mode.
                        if (m_nBufferIndex == m_nFileLength)
                        {
                            if (!ByteArrayToFile(m_strImagePath + m_strFileName, m_buffer, true))
                                m_nFileCount--; // a file not written leaves the job incomplete

                            m_buffer = null; m_nBufferIndex = 0;
                            m_strFileName = ""; m_nFileLength = 0;
                            GC.Collect();
                        }
                    }
                    #endregion
                }
            }

            // Re-arms the receive on this socket. If the socket was closed meanwhile, for example
            // by a data-end command, BeginReceive throws and the error is reported through the
            // main callback.
            try
            {
                asyncObject.ClearBuffer();
                asyncObject.WorkingSocket.BeginReceive(asyncObject.Buffer, 0, asyncObject.Buffer.Length, SocketFlags.None, m_fnReceiveHandler, asyncObject);
            }
            catch (Exception ex)
            {
                string strException = string.Format("Receive Error : {0}", ex.Message);
                m_mainCallback(strException, 0);
            }
        }

        // 경로 구분자 없이 한 폴더 안의 이름으로만 쓰일 수 있는지 확인
        private static bool isPlainName(string strName)
        {
            // Example: job_K.bmp passes, while a name containing a path separator, a name ending
            // in a dot or space, and an empty name all fail.
            return strName.Length > 0 &&
                strName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 &&
                strName.TrimEnd('.', ' ').Length == strName.Length;
        }

        // imagename과 imagename+count(n) 중 안쓰는 최초 count를 반환
        private int checkDirExist(string strPath)
        {
            // Example: with job and job(1) present and job(2) absent, the loop tries 1, then 2,
            // and returns 2; with job absent it returns 0 without probing.
            int nCount = 0;
            DirectoryInfo directoryInfo = new DirectoryInfo(strPath);
            if (directoryInfo.Exists)
            {
                while (nCount >= 0)
                {
                    nCount++;
                    DirectoryInfo directoryInfo1 = new DirectoryInfo(strPath + "(" + nCount.ToString() + ")");
                    if (!directoryInfo1.Exists)  break; 
                }
            }

            return nCount;
        }

        /// <summary>
        /// Completes a send started by sendMessage or sendData; an EndSend failure is reported
        /// through the main callback and ends the handler.
        /// </summary>
        private void handleDataSend(IAsyncResult ar)    // Client에게 데이터를 보내는 CALLBACK 함수 
        {
            AsyncObject asyncObject = (AsyncObject)ar.AsyncState;

            int nSent;
            try
            {
                nSent = asyncObject.WorkingSocket.EndSend(ar);
            }
            catch(Exception ex)
            {
                string strException = string.Format("Send Error2 : {0}", ex.Message);
                m_mainCallback(strException, 0);
                return;
            }

            if (nSent > 0)
            {
                byte[] byteRet = new byte[nSent];
                Array.Copy(asyncObject.Buffer, byteRet, nSent);

                string strData = Encoding.UTF8.GetString(asyncObject.Buffer);
            }
        }
        #endregion

        #region 변환
        /// <summary>
        /// Writes the bytes to fileName, appending when isAppend is true. The receive path passes
        /// true, so a second file of the same name in one job folder is added to the end of the
        /// first. Any exception is logged and turns into false.
        /// </summary>
        private bool ByteArrayToFile(string fileName, byte[] byteArray, bool isAppend = false) // Original File Save
        {
            try
            {
                FileMode _filemode = new FileMode();
                if(isAppend)
                {
                    _filemode = FileMode.Append;
                }
                else
                {
                    _filemode = FileMode.Create;
                }

                using (var fs = new FileStream(fileName, _filemode, FileAccess.Write))
                {
                    fs.Write(byteArray, 0, byteArray.Length);
                    fs.Close();
                    return true;
                }
            }
            catch (Exception exp)
            {
                Console.WriteLine("Exception caught in process: {0}", exp);
                return false;
            }
        }
        #endregion
    }
}
