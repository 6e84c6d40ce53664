/*
 * Streams print pass data from .dat files to a USB device through the shared PrintJobProcessor
 * instance, and can run on a thread started by startSendDataThread. A caller builds it with an
 * image and an inclusive pass range, sets m_callback, then starts a thread whose runner receives
 * this object. Each of three public loops walks the passes, reads a pass file into uints, cuts it
 * into chunks and hands them to the processor. Other threads steer a running loop through two
 * flags: m_isStopSend asks it to stop between steps, and m_isSendEnable shows whether it runs.
 * Once sending has begun, each exit closes USB, and success or stop reports 0.
 */
using System;
using System.IO;
using System.Threading;

namespace FENTADOR
{
    class SendData
    {
        /// <summary>
        /// Called with 0 when a send finishes or is stopped, and with FT_DEVICE_NOT_OPENED when USB
        /// cannot be opened; a failed pass is reported through the processor's own callback.
        /// </summary>
        public onSendData m_callback;
        
        /// <summary>
        /// Holds the thread started by the most recent startSendDataThread call; each call replaces
        /// it.
        /// </summary>
        private Thread m_thread;

        /// <summary>
        /// First and last pass numbers, both inclusive in every loop, so 1 and 3 give passes 1, 2
        /// and 3; a start above the end sends nothing but still closes USB and reports 0.
        /// </summary>
        private int m_nStartPass;
        private int m_nPassNum;
        private int m_nPrintMode;
        /// <summary>
        /// Reset to 0 at the start of each send loop and returned by getCompletePass.
        /// </summary>
        private int m_nCompletePass;

        /// <summary>
        /// False while a send loop is running and set back to true when it ends normally, by stop
        /// or by a failed pass.
        /// </summary>
        private Boolean m_isSendEnable;
        /// <summary>
        /// Set from another thread through setStopSend; each loop clears it when it starts and
        /// again when it acts on it, so a request made before a loop begins is discarded and one
        /// request stops one loop.
        /// </summary>
        private Boolean m_isStopSend;

        private ImageData m_currentImageData;
        private PrintJobProcessor m_printJobProcessor;

        private double m_dSendData;


        /// <summary>
        /// Takes the image whose path locates the pass files, and fetches the processor instance
        /// once so every send and every report goes through that one object.
        /// </summary>
        public SendData(ImageData imageData, int nStartPass, int nPassNum, int nPrintMode)
        {
            m_printJobProcessor = PrintJobProcessor.getInstance;

            m_currentImageData = imageData;

            m_nStartPass = nStartPass;
            m_nPassNum = nPassNum;

            m_nPrintMode = nPrintMode;

            m_isSendEnable = true;
        }
        
        /// <summary>
        /// Wraps this object in a SendDataThread and runs its run method on a new thread without
        /// waiting for it; a second call starts another thread and drops the reference to the
        /// first.
        /// </summary>
        public void startSendDataThread()
        {
            SendDataThread sendDataThread = new SendDataThread(this);
            ThreadStart sendDataThreadMethod = new ThreadStart(sendDataThread.run);
            this.m_thread = new Thread(sendDataThreadMethod);
            this.m_thread.Start();
        }

        public int getCompletePass()
        {
            return m_nCompletePass;
        }

        public void setCallback(onSendData callbackMethod)
        {
            m_callback = callbackMethod;
        }

        public void setSendEnable(Boolean isEnable)
        {
            m_isSendEnable = isEnable;
        }

        public Boolean getSendEnable()
        {
            return m_isSendEnable;
        }
        
        /// <summary>
        /// A stop is seen only between sends of whole pass files and during the memory wait; a pass
        /// file already being sent goes out in full first.
        /// </summary>
        public void setStopSend(Boolean isStop)
        {
            m_isStopSend = isStop;
        }

        public Boolean getStopSend()
        {
            return m_isStopSend;
        }

        /// <summary>
        /// Opens USB, then for each pass polls device memory every 100 ms until it reads more than
        /// 1 and sends the pass through sendPassData; a stop is honoured while waiting and again
        /// just before the send.
        /// </summary>
        public void sendImageDataFullOld()
        {
            Console.WriteLine("sendImageDataFull()");

            m_isStopSend = false;
            m_isSendEnable = false;

            // A failed open ends the send and reports the device as not opened.
            if (!m_printJobProcessor.openUSB(true))
            {
                m_isSendEnable = true;
                m_callback((int)FTD3XX_NET.FTDI.FT_STATUS.FT_DEVICE_NOT_OPENED);
                return;
            }

            m_nCompletePass = 0;

            for (int i = m_nStartPass; i <= m_nPassNum; i++)
            {
                Console.WriteLine("sendImageData() - nPass = " + i);
                
                while (true)
                {
                    // Any value of 1 or less, including 0 or a negative number, keeps the loop
                    // waiting; only 2 or more lets the pass go.
                    int nMemory = m_printJobProcessor.getMemory();

                    if (nMemory > 1)
                    {
                        break;
                    }
                    else
                    {
                        if (m_isStopSend == true)
                        {
                            m_printJobProcessor.closeUSB();
                            m_isStopSend = false;
                            m_isSendEnable = true;
                            m_callback(0);
                            return;
                        }
                        else
                        {
                            Thread.Sleep(100);
                        }
                    }
                }

                // Catches a stop set right after the memory check passed, so the pass is not
                // started once a stop is pending.
                if (m_isStopSend == true)
                {
                    m_printJobProcessor.closeUSB();
                    m_isStopSend = false;
                    m_isSendEnable = true;
                    m_callback(0);
                    return;
                }

                // Returns the words sent or -1; an empty pass file sends nothing and returns 0,
                // which counts as success.
                double result = sendPassData(i);

                // A failed pass has been reported through the processor's callback; the send
                // ends with USB closed.
                if (result == -1)
                {
                    m_printJobProcessor.closeUSB();
                    m_isSendEnable = true;
                    return;
                }
            }

            m_printJobProcessor.closeUSB();
            m_isSendEnable = true;
            m_callback(0);
        }

        /// <summary>
        /// Reads each pass file whole with loadPassData before waiting for device memory, then
        /// sends it with sendData. Unlike the other loops it does not call openUSB, yet it closes
        /// USB on every exit: a missing pass file, a stop, a failed chunk or the end of the range.
        /// </summary>
        public void sendImageDataFull()
        {
            Console.WriteLine("sendImageDataFull()");

            m_isStopSend = false;
            m_isSendEnable = false;

            m_nCompletePass = 0;

            for (int i = m_nStartPass; i <= m_nPassNum; i++)
            {
                Console.WriteLine("sendImageData() - nPass = " + i);

                // Null means the pass file does not exist; an existing but empty file gives an
                // empty array and sends nothing.
                uint[] imageData = loadPassData(i);
                if (imageData != null)
                {
                    // A stop request also ends this memory wait.
                    while (true)
                    {
                        int nMemory = m_printJobProcessor.getMemory();

                        if (nMemory > 1 || m_isStopSend == true)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(100);
                        }
                    }

                    if (m_isStopSend == true)
                    {
                        m_printJobProcessor.closeUSB();
                        m_isStopSend = false;
                        m_isSendEnable = true;
                        m_callback(0);
                        imageData = null;
                        GC.Collect();
                        return;
                    }

                    // A chunk failure has been reported through the processor callback and ends
                    // the send.
                    if (sendData(imageData) == -1)
                    {
                        m_printJobProcessor.closeUSB();
                        m_isSendEnable = true;
                        return;
                    }
                }
                else
                {
                    // A missing pass file is reported and ends the send.
                    m_printJobProcessor.m_callback("send", "error", 0, 0);
                    m_printJobProcessor.closeUSB();
                    m_isSendEnable = true;
                    return;
                }
            }

            m_printJobProcessor.closeUSB();
            m_isSendEnable = true;
            m_callback(0);
        }
        /// <summary>
        /// Opens USB and sends every pass twice in a row through sendPassData, with no memory wait,
        /// so passes 1 to 3 make six sends. A stop is checked before each of the two sends and can
        /// therefore land between the two copies of one pass.
        /// </summary>
        public void sendImageData()
        {
            Console.WriteLine("sendImageData()");

            m_isStopSend = false;
            m_isSendEnable = false;

            if (!m_printJobProcessor.openUSB(true))
            {
                m_isSendEnable = true;
                m_callback((int)FTD3XX_NET.FTDI.FT_STATUS.FT_DEVICE_NOT_OPENED);
                return;
            }

            m_nCompletePass = 0;

            for (int i = m_nStartPass; i <= m_nPassNum; i++)
            {
                Console.WriteLine("sendImageData() - nPass = " + i);

                for (int j = 0; j < 2; j++)
                {
                    if (m_isStopSend == true)
                    {
                        m_printJobProcessor.closeUSB();
                        m_isStopSend = false;
                        m_isSendEnable = true;
                        m_callback(0);
                        return;
                    }

                    double result = sendPassData(i);

                    if (result == -1)
                    {
                        m_printJobProcessor.closeUSB();
                        m_isSendEnable = true;
                        return;
                    }
                }
            }

            m_printJobProcessor.closeUSB();
            m_isSendEnable = true;
            m_callback(0);
        }

        /// <summary>
        /// Sends a per-colour file, e.g. colour W and pass 3 give &lt;base&gt;_W.bmp3.dat, in
        /// chunks as sendPassData does. The fourth processor argument starts at 1 when the colour
        /// contains W and at 0 otherwise, and grows by one after each accepted chunk, so a
        /// two-chunk W file passes 1 then 2. Returns the words sent, or -1 after reporting aborted
        /// or error.
        /// </summary>
        private double sendImageData(String strColor, int nPass)
        {
            double dSentWords = 0;

            int nRepeat = 0;

            if (strColor.Contains("W"))
            {
                nRepeat = 1;
            }

            // The image path must contain a dot and a backslash, and the part before the last dot
            // must have at least 8 characters, or Substring or Remove throws. Example:
            // D:\jobs\card12345678.png drops its extension and last 8 characters to give
            // D:\jobs\card; the tail from the last backslash is \card, so the files are sought
            // under D:\jobs\card\card.
            String strFilePath = m_currentImageData.Image;
            String strDir = strFilePath.Substring(0, strFilePath.LastIndexOf("."));

            strDir = strDir.Remove(strDir.Length - 8, 8);

            String strFileName = strDir.Substring(strDir.LastIndexOf("\\"));
            String strTempPath = strDir + strFileName;

            String path = strTempPath + "_" + strColor + ".bmp" + nPass + ".dat";
            FileInfo fileInfo = new FileInfo(path);

            if (fileInfo.Exists)
            {
                // FileShare.Read lets other readers open the same file while it is being sent.
                FileStream fileStream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read);

                Console.WriteLine("strFilePath = " + path + " length = " + fileStream.Length);

                int nNumBytesToRead = (int)fileStream.Length;
                byte[] dataArray = new byte[fileStream.Length];
                int nNumBytesRead = 0;

                // Read may return fewer bytes than asked, so the loop keeps reading at the running
                // offset until the array is full or Read returns 0.
                while (nNumBytesToRead > 0)
                {
                    Console.WriteLine("numBytesToRead = " + nNumBytesToRead);

                    int n = fileStream.Read(dataArray, nNumBytesRead, nNumBytesToRead);

                    // Break when the end of the file is reached. 
                    if (n == 0)
                        break;

                    nNumBytesRead += n;
                    nNumBytesToRead -= n;
                }

                nNumBytesToRead = dataArray.Length;
                // Any 1 to 3 trailing bytes fill the last uint, zero-padded.
                uint[] imageDataArray = new uint[(dataArray.Length + 3) / 4];
                // BlockCopy moves raw bytes, so each group of four file bytes becomes one uint in
                // the machine's byte order.
                Buffer.BlockCopy(dataArray, 0, imageDataArray, 0, dataArray.Length);

                int nIndex = 0;

                // Chunk length in uints: 65536 * 256 - 12 = 16,777,204. Example: 20,000,000 words
                // go out as 16,777,204 and then 3,222,796.
                int nSize = (UInt16.MaxValue + 1) * 256 - 12;
                while (nIndex < imageDataArray.Length)
                {
                    int nTSize = nSize;

                    // The last chunk is cut to what remains, so no copy reads past the array end.
                    if (nIndex + nSize > imageDataArray.Length)
                    {
                        nTSize = imageDataArray.Length - nIndex;
                    }

                    uint[] dataCopyArray = new uint[nTSize];
                    Array.Copy(imageDataArray, nIndex, dataCopyArray, 0, nTSize);
                    nIndex += nTSize;
                    
                    FTD3XX_NET.FTDI.FT_STATUS result = m_printJobProcessor.sendData(0, dataCopyArray, PrintJobProcessor.SendDataMode.IMAGE, (uint)nRepeat, false);

                    // The first non-OK status ends the file: FT_OPERATION_ABORTED is reported as
                    // aborted and every other status as error, and chunks sent before it have
                    // already gone out.
                    if (result != FTD3XX_NET.FTDI.FT_STATUS.FT_OK)
                    {
                        if(result == FTD3XX_NET.FTDI.FT_STATUS.FT_OPERATION_ABORTED)
                        {
                            m_printJobProcessor.m_callback("send", "aborted", 0, 0);
                        }
                        else
                        {
                            m_printJobProcessor.m_callback("send", "error", 0, 0);
                        }

                        fileStream.Close();
                        return -1;
                    }
                    else
                    {
                        nRepeat++;
                        dSentWords += nTSize;
                    }

                    System.Console.WriteLine("nIndex = " + nIndex + ", nSize = " + nTSize + ", imageDataArray.Length = " + imageDataArray.Length);
                }

                fileStream.Close();

                GC.Collect();
            }
            else
            {
                // Notify the user that the file was not found.
                Console.WriteLine("No file : strFilePath = " + path);
                m_printJobProcessor.m_callback("send", "error", 0, 0);

                return -1;
            }

            return dSentWords;
        }

        /// <summary>
        /// Returns pass file &lt;base&gt;_&lt;pass&gt;.dat as uints, or null when it does not
        /// exist; with the image above, pass 3 gives D:\jobs\card\card_3.dat. A 10-byte file gives
        /// (10 + 3) / 4 = 3 uints, the last holding 2 file bytes and 2 zero bytes.
        /// </summary>
        private UInt32[] loadPassData(int nPass)
        {
            // Same path derivation and the same preconditions as in the per-colour sendImageData.
            String strFilePath = m_currentImageData.Image;
            String strDir = strFilePath.Substring(0, strFilePath.LastIndexOf("."));

            strDir = strDir.Remove(strDir.Length - 8, 8);

            String strFileName = strDir.Substring(strDir.LastIndexOf("\\"));
            String strTempPath = strDir + strFileName;

            String path = strTempPath + "_" + nPass.ToString();
            path += ".dat";
            FileInfo fileInfo = new FileInfo(path);

            if (fileInfo.Exists)
            {
                FileStream fileStream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read);

                Console.WriteLine("strFilePath = " + path + "length = " + fileStream.Length);

                int nNumBytesToRead = (int)fileStream.Length;
                byte[] dataArray = new byte[fileStream.Length];
                int nNumBytesRead = 0;

                // Same short-read loop as in the per-colour send.
                while (nNumBytesToRead > 0)
                {
                    Console.WriteLine("numBytesToRead = " + nNumBytesToRead);

                    int n = fileStream.Read(dataArray, nNumBytesRead, nNumBytesToRead);

                    // Break when the end of the file is reached. 
                    if (n == 0)
                        break;

                    nNumBytesRead += n;
                    nNumBytesToRead -= n;
                }

                nNumBytesToRead = dataArray.Length;
                uint[] imageDataArray = new uint[(dataArray.Length + 3) / 4];
                Buffer.BlockCopy(dataArray, 0, imageDataArray, 0, dataArray.Length);

                fileStream.Close();

                return imageDataArray;// As UInt32
            }
            else
            {
                // Notify the user that the file was not found.
                Console.WriteLine("No file : strFilePath = " + path);

                return null;
            }
        }

        /// <summary>
        /// Sends an already loaded pass in 16,777,204-uint chunks with 0 as the fourth processor
        /// argument for every chunk, and returns the words sent. The first non-OK status is
        /// reported as aborted or error and returns -1 at once, so later chunks are not sent.
        /// </summary>
        private double sendData(UInt32[] imageDataArray)
        {
            double dSentWords = 0;

            int nIndex = 0;

            int nSize = (UInt16.MaxValue + 1) * 256 - 12;
            while (nIndex < imageDataArray.Length)
            {
                int nTSize = nSize;

                if (nIndex + nSize > imageDataArray.Length)
                {
                    nTSize = imageDataArray.Length - nIndex;
                }

                uint[] dataCopyArray = new uint[nTSize];
                Array.Copy(imageDataArray, nIndex, dataCopyArray, 0, nTSize);
                nIndex += nTSize;

                FTD3XX_NET.FTDI.FT_STATUS result = m_printJobProcessor.sendData(0, dataCopyArray, PrintJobProcessor.SendDataMode.IMAGE, 0, false);

                if (result != FTD3XX_NET.FTDI.FT_STATUS.FT_OK)
                {
                    if (result == FTD3XX_NET.FTDI.FT_STATUS.FT_OPERATION_ABORTED)
                    {
                        m_printJobProcessor.m_callback("send", "aborted", 0, 0);
                    }
                    else
                    {
                        m_printJobProcessor.m_callback("send", "error", 0, 0);
                    }

                    return -1;
                }
                else
                {
                    dSentWords += nTSize;
                }

                System.Console.WriteLine("nIndex = " + nIndex + ", nSize = " + nTSize + ", imageDataArray.Length = " + imageDataArray.Length);
            }

            imageDataArray = null;
            GC.Collect();

            return dSentWords;
        }

        /// <summary>
        /// Reads pass file &lt;base&gt;_&lt;pass&gt;.dat and sends it chunk by chunk as sendData
        /// does; a missing file is reported as error and returns -1, which each caller treats as
        /// the end of the send.
        /// </summary>
        private double sendPassData(int nPass)
        {
            double dSentWords = 0;

            String strFilePath = m_currentImageData.Image;
            String strDir = strFilePath.Substring(0, strFilePath.LastIndexOf("."));

            strDir = strDir.Remove(strDir.Length - 8 , 8);

            String strFileName = strDir.Substring(strDir.LastIndexOf("\\"));
            String strTempPath = strDir + strFileName;

            String path = strTempPath + "_" + nPass.ToString();
            path += ".dat";
            FileInfo fileInfo = new FileInfo(path);

            if (fileInfo.Exists)
            {
                FileStream fileStream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read);

                Console.WriteLine("strFilePath = " + path + "length = " + fileStream.Length);

                int nNumBytesToRead = (int)fileStream.Length;
                byte[] dataArray = new byte[fileStream.Length];
                int nNumBytesRead = 0;

                while (nNumBytesToRead > 0)
                {
                    Console.WriteLine("numBytesToRead = " + nNumBytesToRead);

                    int n = fileStream.Read(dataArray, nNumBytesRead, nNumBytesToRead);

                    // Break when the end of the file is reached. 
                    if (n == 0)
                        break;

                    nNumBytesRead += n;
                    nNumBytesToRead -= n;
                }

                nNumBytesToRead = dataArray.Length;
                uint[] imageDataArray = new uint[(dataArray.Length + 3) / 4];
                Buffer.BlockCopy(dataArray, 0, imageDataArray, 0, dataArray.Length);
                
                int nIndex = 0;

                int nSize = (UInt16.MaxValue + 1) * 256 - 12;
                while (nIndex < imageDataArray.Length)
                {
                    int nTSize = nSize;

                    if (nIndex + nSize > imageDataArray.Length)
                    {
                        nTSize = imageDataArray.Length - nIndex;
                    }

                    uint[] dataCopyArray = new uint[nTSize];
                    Array.Copy(imageDataArray, nIndex, dataCopyArray, 0, nTSize);
                    nIndex += nTSize;

                    FTD3XX_NET.FTDI.FT_STATUS result = m_printJobProcessor.sendData(0, dataCopyArray, PrintJobProcessor.SendDataMode.IMAGE, 0, false);

                    if (result != FTD3XX_NET.FTDI.FT_STATUS.FT_OK)
                    {
                        if (result == FTD3XX_NET.FTDI.FT_STATUS.FT_OPERATION_ABORTED)
                        {
                            m_printJobProcessor.m_callback("send", "aborted", 0, 0);
                        }
                        else
                        {
                            m_printJobProcessor.m_callback("send", "error", 0, 0);
                        }

                        // The stream is closed on this failure path as well as after the last
                        // chunk.
                        fileStream.Close();
                        return -1;
                    }
                    else
                    {
                        dSentWords += nTSize;
                    }

                    System.Console.WriteLine("nIndex = " + nIndex + ", nSize = " + nTSize + ", imageDataArray.Length = " + imageDataArray.Length);
                }
                
                fileStream.Close();

                GC.Collect();
            }
            else
            {
                // Notify the user that the file was not found.
                Console.WriteLine("No file : strFilePath = " + path);
                m_printJobProcessor.m_callback("send", "error", 0, 0);

                return -1;
            }

            return dSentWords;
        }

        /// <summary>
        /// True when any channel colour name contains an uppercase W; the match is case-sensitive
        /// and an empty channel list gives false.
        /// </summary>
        private bool hasWhiteData()
        {
            foreach(string str in m_currentImageData.ImageInformation.ChannelColors)
            {
                if(str.IndexOf("W") >= 0)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
