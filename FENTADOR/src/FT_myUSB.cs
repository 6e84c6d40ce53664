/*
 * Manages one FTDI D3XX FIFO device through a single shared instance. Open finds the device by
 * serial number, and CheckMyUSB caches its USB version and confirms its vendor, product and
 * serial. Open then gives both bulk pipes the same timeout. SendData and GetData run the blocking
 * pipe call on a pool task and wait on an event with a shorter limit, aborting the pipe when that
 * limit expires; both do nothing unless Open has set IsOpen. Every device call leaves its status
 * in the shared ftStatus field, and LogError turns failures into text for the log event and the
 * console. LoadImageData loads a bitmap, converts it to inverted grey and packs it after a
 * twelve-word header into an int array, eight 4-bit nibbles per int.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using FTD3XX_NET;
using static FTD3XX_NET.FTDI;
using System.Threading;
using System.Threading.Tasks;

namespace FENTADOR
{
    /// <summary>
    /// Holds one device handle and its cached state; callers reach the shared object through
    /// GetInstance.
    /// </summary>
    internal class FT_myUSB
    {
        /// <summary>
        /// Fixed identifier words; MakePacket writes the same values into its header as literals
        /// rather than reading these fields, so a change here must be repeated there.
        /// </summary>
        public readonly int USB_ACCESS_CODE_NULL   = unchecked((int)0x00000000);
        public readonly int USB_ACCESS_CODE_STX    = unchecked((int)0x00000002);
        public readonly int USB_ACCESS_CODE_A      = unchecked((int)0xFFFFFFFF);
        public readonly int USB_ACCESS_CODE_B      = unchecked((int)0x41893471);
        public readonly int USB_ACCESS_CODE_C      = unchecked((int)0x5348494E);
        public readonly int USB_ACCESS_CODE_D      = unchecked((int)0x27931847);
        public readonly int USB_ACCESS_CODE_E      = unchecked((int)0x4C454520);
        public readonly int USB_ACCESS_CODE_F      = unchecked((int)0x4859502E);
        public readonly int USB_ACCESS_CODE_G      = unchecked((int)0x76312E30);

        /// <summary>
        /// Command words; the value of CMD_IMGDATA also appears as a literal in header slot 10 of
        /// MakePacket.
        /// </summary>
        public readonly int CMD_RESET_ALL           = unchecked((int)0x52535441);
        public const int CMD_PCONFIG               = unchecked((int)0x434F4E46);

        public readonly int CMD_WAVEFORM            = unchecked((int)0x57415645);
        public readonly int CMD_IMGDATA             = unchecked((int)0x44415441);

        /// <summary>
        /// Device identity: Open selects the device by this serial, and CheckMyUSB accepts it only
        /// if serial, vendor ID and product ID all match these.
        /// </summary>
        public const ushort nVendorID = 0x403;
        public const ushort nProductID = 0x601F;
        public const string strMyUSBSerialnumber = "000000000001";
        /// <summary>
        /// Bulk endpoint addresses; in USB the 0x80 bit marks the device-to-host direction, so 0x02
        /// carries writes and 0x82 carries reads.
        /// </summary>
        public const byte bWritePipeID = 0x02;
        public const byte bReadPipeID = 0x82;
        /// <summary>
        /// Driver timeout given to both pipes in Open; SendData and GetData stop waiting earlier on
        /// their own timers.
        /// </summary>
        static uint ulTimeout = 10000;

        /// <summary>
        /// Gate checked by SendData and GetData; Open sets it after both pipe timeouts succeed,
        /// Close clears it, and CheckMyUSB copies it from the driver's own flag.
        /// </summary>
        public bool         IsOpen = false;
        /// <summary>
        /// Cached by CheckMyUSB from the device descriptor and reset to zero whenever the device is
        /// closed or found not open.
        /// </summary>
        private float       fMyUSBVersion = 0x00;
        private byte        byMaxPacketSize = 0x00;

        /// <summary>
        /// Status of whichever device call ran last, including the calls made inside the SendData
        /// and GetData tasks; those methods read it after their wait.
        /// </summary>
        private FT_STATUS   ftStatus        = FT_STATUS.FT_OK;
        private FTDI        myUSBDevice     = new FTDI();

        private static FT_myUSB m_instance;

        public event EventHandler_USB_Log hEventUSB_Log;

        /// <summary>
        /// Creates the instance on the first call and returns that same object afterwards, so every
        /// caller shares one device handle and one set of cached values.
        /// </summary>
        public static FT_myUSB GetInstance()
        {

            if (m_instance == null)
            {
                m_instance = new FT_myUSB();
            }
            return m_instance;
        }

        public bool Open()
        {
            // Reset first so that an early return reports failure.
            IsOpen = false;
            ftStatus = myUSBDevice.OpenBySerialNumber(strMyUSBSerialnumber);
            Console.WriteLine("======USB Open======");

            if (ftStatus != FT_STATUS.FT_OK)
            {
                LogError(ftStatus, "Open()-OpenBySerialNumber()");
                return IsOpen; 
            }

            // Short pause before the descriptor is read; CheckMyUSB then refreshes IsOpen, the
            // version and the packet size from the driver.
            Thread.Sleep(100);
            CheckMyUSB();


            // Both pipes get the same driver timeout; a failure on either one clears the IsOpen
            // that CheckMyUSB set and makes Open return false.
            ftStatus = myUSBDevice.SetPipeTimeout(bWritePipeID, ulTimeout);
            if (ftStatus != FT_STATUS.FT_OK)
            {
                LogError(ftStatus, "Open()-SetPipeTimeout()");
                IsOpen = false;
                return IsOpen;
            }

            ftStatus = myUSBDevice.SetPipeTimeout(bReadPipeID, ulTimeout);
            if (ftStatus != FT_STATUS.FT_OK)
            {
                LogError(ftStatus, "Open()-SetPipeTimeout()");
                IsOpen = false;
                return IsOpen;
            }

            IsOpen = true;
            Thread.Sleep(100);
            return IsOpen;
        }


        public bool Close()
        {
            bool bRet = false;

            // Cached state is cleared before the handle is closed, so GetUSBVersion reports zero
            // even if the driver close fails; the result is true only when the driver reports
            // FT_OK.
            IsOpen = false;
            fMyUSBVersion = 0x00;
            byMaxPacketSize = 0x00;
            hEventUSB_Log("Close USB");
            ftStatus = myUSBDevice.Close();
            Console.WriteLine("======USB Close======");
            if (ftStatus != FT_STATUS.FT_OK)
            {
                LogError(ftStatus, "Close()-Close()");
                return bRet;
            }

            bRet = true;
            return bRet;
        }
        public bool CheckMyUSB()
        {
            bool bRet = false;
            // Taken from the driver handle, so an open that succeeded by serial already counts as
            // open here.
            IsOpen = myUSBDevice.IsOpen;
            fMyUSBVersion = 0x00;
            byMaxPacketSize = 0x00;
            if (!IsOpen)
                return bRet;

            FT_DEVICE_DESCRIPTOR USBDescriptor = myUSBDevice.DeviceDescriptor;

            String    strMyUSBSN = myUSBDevice.SerialNumber;
            String    strBcdUSB = String.Format("{0:X4}", USBDescriptor.bcdUSB);
            // bcdUSB holds the version as binary-coded decimal, so its four hex digits are read
            // back as a decimal number: 0x0310 gives "0310", then 310, then 3.10 after the
            // division by 100.
            int           nUSBVersion = Convert.ToInt32(strBcdUSB);

            fMyUSBVersion = nUSBVersion/100.0f;

            // Maximum packet size of endpoint zero, from the standard device descriptor.
            byMaxPacketSize = USBDescriptor.bMaxPacketSize0;

            FT_60XCONFIGURATION configuration = new FT_60XCONFIGURATION();

            if (myUSBDevice.GetChipConfiguration(configuration) != FT_STATUS.FT_OK)
                bRet = false;

            // The result is true only when the serial, vendor ID and product ID all equal the
            // constants above; only then is success logged.
            if ( (strMyUSBSerialnumber == strMyUSBSN) && (USBDescriptor.idVendor  == nVendorID) && (USBDescriptor.idProduct == nProductID) )
            {
                bRet = true;
                hEventUSB_Log("Success ");
            }

            Thread.Sleep(100);
            return bRet;
        }
        /// <summary>
        /// Returns the version cached by CheckMyUSB; when the device is not open it clears the
        /// cache first and returns 0.
        /// </summary>
        public float GetUSBVersion()
        {
            if (!IsOpen)
            {
                fMyUSBVersion = 0x00;
                byMaxPacketSize = 0x00;
            }

            return fMyUSBVersion;
        }
        public void MakePacket(byte[] bigbuff , uint nSizeBigBuff)
        {
        }
        public FT_STATUS SendData(byte[] bigbuff , uint nSizeBigBuff)
        {
            UInt32 nTransferredSize = 0x00;
            uint nSizeOfTrans = 0x00;

            // With no open device it only logs and returns FT_OK without writing anything.
            if (!IsOpen)
            {
                hEventUSB_Log("No usb device");
                return FT_STATUS.FT_OK;
            }

            AutoResetEvent Event = new AutoResetEvent(false);
            int timeout = 5000;

            // One call writes at most 16 MiB (16,777,216 bytes); for a 20 MiB buffer only the
            // first 16 MiB are passed to WritePipe, and the rest is not sent.
            if (nSizeBigBuff > 16 * 1024 * 1024) //16MB
                nSizeOfTrans = 16 * 1024 * 1024;
            else
                nSizeOfTrans = nSizeBigBuff;

            // WritePipe blocks, so it runs on a pool task while this thread waits on the event;
            // the task writes ftStatus and nTransferredSize, which are read after the wait.
            Task.Run(() =>
            {
                ftStatus = myUSBDevice.WritePipe(bWritePipeID, bigbuff, nSizeOfTrans, ref nTransferredSize);
                Event.Set();
            });


            // After 5000 ms without the event the write pipe is aborted, the log compares the
            // requested size with the byte count seen so far, and the call reports a timeout.
            if (!Event.WaitOne(timeout))
            {
                myUSBDevice.AbortPipe(bWritePipeID);
                ftStatus = FT_STATUS.FT_TIMEOUT;
                string strMsg = "Transfer Error : " + nSizeBigBuff.ToString() + "Byte  --> " + nTransferredSize.ToString() + "Byte";
                hEventUSB_Log(strMsg);
            }
            else
            {
                Event.Close();
            }


            if (ftStatus != FT_STATUS.FT_OK)
            {
                LogError(ftStatus, "SendData()");
            }
            
            return ftStatus;
        }

        public bool GetData(ref byte[] bigbuff, uint nSizeBigBuff)
        {
            Boolean bRet = false ;
            UInt32 nReceivedSize = 0x00;
            // Reads into a newly allocated array, and the caller's reference is always replaced
            // with it, even on failure, so the caller's original array is never filled in place.
            byte[] readBytes = new byte[nSizeBigBuff];

            if (!IsOpen)
            {
                hEventUSB_Log("No usb device");
                return bRet;
            }

            AutoResetEvent Event = new AutoResetEvent(false);
            int timeout = 2000;
            
            Task.Run(() =>
            {
                // Buffered data on the read pipe is flushed before the read starts.
                myUSBDevice.FlushPipe(bReadPipeID);
                ftStatus = myUSBDevice.ReadPipe(bReadPipeID, readBytes, nSizeBigBuff, ref nReceivedSize);
                Event.Set();
            });

            // The read gets 2000 ms; when that runs out the read pipe is aborted and the read
            // counts as timed out.
            if(!Event.WaitOne(timeout))
            {
                myUSBDevice.AbortPipe(bReadPipeID);
                ftStatus = FT_STATUS.FT_TIMEOUT;
                bRet = false;
            }
            else
            {
                Event.Close();
            }

            if (ftStatus == FT_STATUS.FT_OK)
            {
                bRet = true;
            }
            else
            {
                LogError(ftStatus, "GetData()");
                bRet = false;
            }

            bigbuff = readBytes;
            return bRet;
        }
        public bool getDataWord()
        {
            return true;
        }
        /// <summary>
        /// For the write pipe and then the read pipe, it aborts pending transfers, flushes and
        /// clears the stream, logging each failure without stopping; it then always closes the
        /// device and returns the result of Close.
        /// </summary>
        public bool Abort()
        {
            if (myUSBDevice.IsOpen)
            {
                ftStatus = myUSBDevice.AbortPipe(bWritePipeID);
                if (ftStatus != FT_STATUS.FT_OK)
                {
                    LogError(ftStatus, "Abort()-AbortPipe()");
                }
                ftStatus = myUSBDevice.FlushPipe(bWritePipeID);
                if (ftStatus != FT_STATUS.FT_OK)
                {
                    LogError(ftStatus, "Abort()-FlushPipe()");
                }
                ftStatus = myUSBDevice.ClearStreamPipe(bWritePipeID);
                if (ftStatus != FT_STATUS.FT_OK)
                {
                    LogError(ftStatus, "Abort()-ClearStreamPipe()");
                }

                ftStatus = myUSBDevice.AbortPipe(bReadPipeID);
                if (ftStatus != FT_STATUS.FT_OK)
                {
                    LogError(ftStatus, "Abort()-AbortPipe()");
                }
                ftStatus = myUSBDevice.FlushPipe(bReadPipeID);
                if (ftStatus != FT_STATUS.FT_OK)
                {
                    LogError(ftStatus, "Abort()-FlushPipe()");
                }
                ftStatus = myUSBDevice.ClearStreamPipe(bReadPipeID);
                if (ftStatus != FT_STATUS.FT_OK)
                {
                    LogError(ftStatus, "Abort()-ClearStreamPipe()");
                }

            }
            return Close();
        }
        
        /// <summary>
        /// Flushes the write pipe and then the read pipe without closing the device; failures are
        /// logged and the method carries on.
        /// </summary>
        public void Flush()
        {
            ftStatus = myUSBDevice.FlushPipe(bWritePipeID);
            if (ftStatus != FT_STATUS.FT_OK)
            {
                LogError(ftStatus, "Abort()-FlushPipe()");
            }

            ftStatus = myUSBDevice.FlushPipe(bReadPipeID);
            if (ftStatus != FT_STATUS.FT_OK)
            {
                LogError(ftStatus, "Abort()-FlushPipe()");
            }
        }

        /// <summary>
        /// Writes a complete chip configuration with the same vendor and product IDs as the
        /// constants, FIFO mode, channel settings and new descriptor strings. It then closes the
        /// device and waits one second, so Open must be called again afterwards.
        /// </summary>
        private void setUSBSerialNumber()
        {
            FT_60XCONFIGURATION USBChipConfig = new FT_60XCONFIGURATION();

            // Set Vendor and Product ID
            USBChipConfig.VendorID = nVendorID;
            USBChipConfig.ProductID = nProductID;

            // USB Power
            USBChipConfig.PowerAttributes = 0xE0;
            USBChipConfig.PowerConsumption = 0x60;

            // MCU Boot Configuration
            USBChipConfig.BatteryChargingGPIOConfig = 0xE4;

            // For future use
            USBChipConfig.OptionalFeatureSupport = 0x00;
            USBChipConfig.MSIO_Control = unchecked((UInt32)0x00010800);
            USBChipConfig.GPIO_Control = unchecked((UInt32)0x00000000);
            USBChipConfig.FlashEEPROMDetection = 0x00;

            USBChipConfig.FIFOMode = 0x01;
            USBChipConfig.ChannelConfig = 0x02;

            // USB Descriptor Strings
            USBChipConfig.Manufacturer = "FTDI";
            USBChipConfig.Description = "FTDI SuperSpeed-FIFO Bridge";
            USBChipConfig.SerialNumber = "123456789012345";


            ftStatus = myUSBDevice.SetChipConfiguration(USBChipConfig);
            if (ftStatus != FT_STATUS.FT_OK)
            {
                // On failure the device is closed and the method returns without the pause.
                myUSBDevice.Close();
                return;
            }


            ftStatus = myUSBDevice.Close();
            if (ftStatus != FT_STATUS.FT_OK)
            {
                return;
            }

            Thread.Sleep(1000);
        }

        private void LogError(FT_STATUS ftStatus, uint n, string strMethod)
        {
            LogError(FT_STATUS.FT_DEVICE_LIST_NOT_READY, strMethod);
        }

        /// <summary>
        /// Builds "Error[status] :" from the enum name, adds a fixed description and the caller's
        /// label, and sends the line to both the log event and the console.
        /// </summary>
        private void LogError(FT_STATUS ftStatus, string strMethod)
        {
            string strStatus = String.Format("Error[{0}] :", ftStatus);
            string strDescription = "";

            switch (ftStatus)
            {
                case FT_STATUS.FT_OK:
                    strDescription = "Status OK";
                    break;
                case FT_STATUS.FT_INVALID_HANDLE:
                    strDescription = "The device handle is invalid";
                    break;
                case FT_STATUS.FT_DEVICE_NOT_FOUND:
                    strDescription = "Device not found";
                    break;
                case FT_STATUS.FT_DEVICE_NOT_OPENED:
                    strDescription = "Device is not open";
                    break;
                case FT_STATUS.FT_IO_ERROR:
                    strDescription = "IO error";
                    break;
                case FT_STATUS.FT_INSUFFICIENT_RESOURCES:
                    strDescription = "Insufficient resources";
                    break;
                case FT_STATUS.FT_INVALID_PARAMETER:
                    strDescription = "A parameter was invalid";
                    break;
                case FT_STATUS.FT_INVALID_BAUD_RATE:
                    strDescription = "The requested baud rate is invalid";
                    break;
                case FT_STATUS.FT_DEVICE_NOT_OPENED_FOR_ERASE:
                    strDescription = "Device not opened for erase";
                    break;
                case FT_STATUS.FT_DEVICE_NOT_OPENED_FOR_WRITE:
                    strDescription = "Device not opened for write";
                    break;
                case FT_STATUS.FT_FAILED_TO_WRITE_DEVICE:
                    strDescription = "Failed to write to device";
                    break;
                case FT_STATUS.FT_EEPROM_READ_FAILED:
                    strDescription = "Failed to read the device EEPROM";
                    break;
                case FT_STATUS.FT_EEPROM_WRITE_FAILED:
                    strDescription = "Failed to write the device EEPROM";
                    break;
                case FT_STATUS.FT_EEPROM_ERASE_FAILED:
                    strDescription = "Failed to erase the device EEPROM";
                    break;
                case FT_STATUS.FT_EEPROM_NOT_PRESENT:
                    strDescription = "An EEPROM is not fitted to the device";
                    break;
                case FT_STATUS.FT_EEPROM_NOT_PROGRAMMED:
                    strDescription = "Device EEPROM is blank";
                    break;
                case FT_STATUS.FT_INVALID_ARGS:
                    strDescription = "Invalid arguments";
                    break;
                case FT_STATUS.FT_NOT_SUPPORTED:
                    strDescription = "Functionality not supported";
                    break;
                case FT_STATUS.FT_NO_MORE_ITEMS:
                    strDescription = "No more items";
                    break;
                case FT_STATUS.FT_TIMEOUT:
                    strDescription = "Timed out";
                    break;
                case FT_STATUS.FT_OPERATION_ABORTED:
                    strDescription = "Operation aborted";
                    break;
                case FT_STATUS.FT_RESERVED_PIPE:
                    strDescription = "Reserved pipe";
                    break;
                case FT_STATUS.FT_INVALID_CONTROL_REQUEST_DIRECTION:
                    strDescription = "Invalid control request direction";
                    break;
                case FT_STATUS.FT_INVALID_CONTROL_REQUEST_TYPE:
                    strDescription = "Invalid control request type";
                    break;
                case FT_STATUS.FT_IO_PENDING:
                    strDescription = "IO pending";
                    break;
                case FT_STATUS.FT_IO_INCOMPLETE:
                    strDescription = "IO incomplete";
                    break;
                case FT_STATUS.FT_HANDLE_EOF:
                    strDescription = "End of file";
                    break;
                case FT_STATUS.FT_BUSY:
                    strDescription = "Busy";
                    break;
                case FT_STATUS.FT_NO_SYSTEM_RESOURCES:
                    strDescription = "No system resources";
                    break;
                case FT_STATUS.FT_DEVICE_LIST_NOT_READY:
                    strDescription = "Device not ready";
                    break;
                case FT_STATUS.FT_DEVICE_NOT_CONNECTED:
                    strDescription = "Device not connected";
                    break;
                case FT_STATUS.FT_INCORRECT_DEVICE_PATH:
                    strDescription = "Incorrect device path";
                    break;
                default:
                    // For a status with no case, the caller's label is replaced as well, so the
                    // line keeps only the status name and the generic text.
                    strDescription = "An other error has occurred";
                    strMethod = "Can't find matched method any more...";
                    break;

            }
            hEventUSB_Log(strStatus + " " + strDescription + " " + strMethod);
            Console.WriteLine(strStatus + " " + strDescription + " " + strMethod);
        }
        /// <summary>
        /// Accepts only 1, 2 or 4 bits per pixel and returns null for any other value; a null from
        /// MakeBitmap means the file could not be loaded as an image.
        /// </summary>
        public int[] LoadImageData( string strFilename , int nBpp)
        {

            if (!((nBpp == 1) || (nBpp == 2) || (nBpp == 4)))   // 被IT的人答說，目前的Controller還不支援三位元的BMP檔
            {
                hEventUSB_Log("Error, we can not suppot 3 bit bmp file " + strFilename);
                return null;
            }

            int[] imagePacket = MakeBitmap( strFilename ,  nBpp);

            string strMsg;
            if (imagePacket == null)
                strMsg = "Error, unable to open input file: " + strFilename;
            else
                strMsg = "Opened bitmap 1 OK";

            hEventUSB_Log(strMsg);
            return imagePacket;
        }


        /// <summary>
        /// Only ArgumentException, which the Bitmap constructor raises when the file cannot be
        /// loaded as an image, is caught and turned into null; other exceptions reach the caller.
        /// </summary>
        private static int[] MakeBitmap(string filename, int bpp)
        {
            try
            {
                using (Bitmap bitmap = new Bitmap(filename))
                    return MakePacket( bitmap , bpp);
            }
            catch (ArgumentException)
            {
                Console.WriteLine("Error, unable to open input file: " + filename);
            }
            return null;
        }

        /// <summary>
        /// A locked Format32bppArgb buffer stores each pixel as blue, green, red, alpha, so
        /// offset+2 is red and offset is blue. The weights sum to one, and the result is truncated:
        /// red 200, green 100, blue 50 gives about 124.5 and so 124.
        /// </summary>
        private static byte ArgbToGrey(byte[] image, int offset)
        {
            return (byte)((image[offset + 2]) * 0.3 + (image[offset + 1]) * 0.59 + (image[offset]) * 0.11);
        }

        /// <summary>
        /// Bitmap-only form; the command and buffer arguments of the full form are passed as 0 and
        /// null.
        /// </summary>
        private static int[] MakePacket(Bitmap bitmap, Int32 trueBpp)
        {
            return MakePacket(0, null, bitmap, trueBpp);
        }
        private static int[] MakePacket(uint nCmd, uint[] pBuff)
        {
            return MakePacket(nCmd, pBuff, null , 0);
        }


        private static int[] MakePacket(uint nCmd, uint[] pBuff, Bitmap bitmap, Int32 trueBpp)
        {
            int p, w, h;
            byte cur;
            byte m;
            // Header length in ints: twelve 32-bit words, so pixel data starts at index 12.
            int nHeaderWords = 12 * 4 / 4;
            int bpp = trueBpp;

            w = bitmap.Width;
            h = bitmap.Height;

            // Words per row are rounded up to whole 32-bit words, then multiplied by the height:
            // width 100 at 4 bpp needs 400 bits, (400 + 31) >> 5 = 13 words per row, and 50 rows
            // give 650 words plus the 12 header words.
            p = ((w * bpp + 31) >> 5) * h;
            int[] packet = new int[p + nHeaderWords];

            if (packet == null)
                return null;

            // The pixel loops only OR bits into words, so every data word must start at zero.
            for (int i = 0; i < packet.Length; ++i)
                packet[i] = 0;
            // These slots carry the values of the class fields named beside them, written as
            // literals because this method is static.
            packet[0 ] = 0x00000002;  // Host Packet (STX)
            packet[1 ] = unchecked((int)0xFFFFFFFF);  // CMD (RDS)
            packet[2 ] = 0x41893471;  // USB_ACCESS_CODE_B
            packet[3 ] = 0x5348494E;  // USB_ACCESS_CODE_C
            packet[4 ] = 0x27931847;  // USB_ACCESS_CODE_D
            packet[5 ] = 0x4C454520;  // USB_ACCESS_CODE_E
            packet[6 ] = 0x4859502E;  // USB_ACCESS_CODE_F
            packet[7 ] = 0x76312E30;  // USB_ACCESS_CODE_G
            packet[8 ] = 0x00000000;  // Select(3 bit) or Init (1 bit) Mode St   Mode Sel 3  Mode Sel 2;
            packet[9 ] = 0x00000032;  // Mode Sel 1   Mode Sel 0   nAAMin   nAAMax 
            packet[10] = 0x44415441;  // CMD_IMGDATA
            packet[11] = 0x00000000;  // Command is Packet Count


            int nOffset = nHeaderWords;

            Rectangle dstFormat = new Rectangle(0, 0, bitmap.Width, bitmap.Height);


            // The padded width always gains 1 to 4 columns: 101 becomes 104, and 100 also becomes
            // 104. The 1 and 2 bpp loops read up to three pixels past x, and the padding keeps
            // those reads inside the row.
            int NewWidth      = (bitmap.Width + (4 - bitmap.Width % 4)); 
            Bitmap NewBitmap  = new Bitmap(NewWidth, bitmap.Height);

            // Matching DPI keeps DrawImage from rescaling, so the source is copied pixel for pixel
            // into the left part of the wider bitmap.
            NewBitmap.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);

            using (Graphics g = Graphics.FromImage(NewBitmap))
            {
                g.DrawImage(bitmap, 0, 0, dstFormat, GraphicsUnit.Pixel);
            }


            Rectangle rect = new Rectangle(0, 0, NewBitmap.Width, NewBitmap.Height);

            // Locking as Format32bppArgb gives four bytes per pixel whatever the file's format;
            // the whole stride-by-height block is copied to a managed array, and pixel x of row y
            // starts at Stride * y + 4 * x.
            BitmapData data = NewBitmap.LockBits(rect, ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            int nImageBytes = data.Stride * data.Height;
            byte[] image = new byte[nImageBytes];
            Marshal.Copy(data.Scan0, image, 0, nImageBytes);

            // Each nibble holds four pixels, one bit each, taken from the top bit of the inverted
            // grey, so a pixel with grey below 128 gives 1: greys 0, 200, 100, 255 invert to 255,
            // 55, 155, 0 and pack as 1010, nibble 0xA.
            if (trueBpp == 1)
            {
                for (int y = 0; y < h; y++)
                {
                    int scanline = data.Stride * y;

                    for (int x = 0; x < w; x += 4)
                    {
                        int column = x >> 2;
                        // Nibble position in the current word: column 0 goes to bits 28 to 31 and
                        // column 7 to bits 0 to 3, so eight nibbles fill one word.
                        int shift = 4 * (7 - (column & 7));

                        cur = ArgbToGrey(image, scanline + ((x  ) << 2));
                        // Inverting makes dark pixels large, so black sets bits and white leaves
                        // them clear.
                        cur = (byte)(cur ^ 0xff);
                        cur = (byte)(cur >> 4);

                        byte temp = ArgbToGrey(image, scanline + ((x + 1) << 2));
                        temp = (byte)(temp ^ 0xff);
                        temp = (byte)(temp >> 5);

                        byte temp1 = ArgbToGrey(image, scanline + ((x + 2) << 2));
                        temp1 = (byte)(temp1 ^ 0xff);
                        temp1 = (byte)(temp1 >> 6);

                        byte temp2 = ArgbToGrey(image, scanline + ((x + 3) << 2));
                        temp2 = (byte)(temp2 ^ 0xff);
                        temp2 = (byte)(temp2 >> 7);

                        // Each shift above moves the pixel's top grey bit under its own mask bit,
                        // with the first pixel at bit 3 and the last at bit 0.
                        cur = (byte)((cur & 0x08) | (temp & 0x04) | (temp1 & 0x02)  | (temp2 & 0x01)) ;

                        packet[nOffset] |= (cur << shift);
                        // Moves to the next word after the eighth nibble or after the row's last
                        // group, so every row starts on a fresh word, which matches the row
                        // rounding used for the array size.
                        if (x >= (w- 4) || (column & 7) == 7)
                        {
                            nOffset++;
                        }
                    }
                }
            }
            else if (trueBpp == 2)
            {
                // Each nibble holds two pixels with the top two bits of inverted grey each, so a
                // word covers 16 pixels: greys 0 and 128 invert to 255 and 127 and pack as 11 and
                // 01, nibble 0xD.
                for (int y = 0; y < h; y++)
                {
                    int scanline = data.Stride * y;

                    for (int x = 0; x < w; x += 2)
                    {
                        int column = x >> 1;
                        int shift = 4 * (7 - (column & 7));

                        cur = ArgbToGrey(image, scanline + ((x) << 2));
                        cur = (byte)(cur ^ 0xff);
                        cur = (byte)(cur >> 4);


                        byte temp = ArgbToGrey(image, scanline + ((x + 1) << 2));
                        temp = (byte)(temp ^ 0xff);
                        temp = (byte)(temp >> 6);


                        cur = (byte)((cur & 0xc) | (temp & 0x3)) ;

                        packet[nOffset] |= (cur << shift);
                        // Same word advance as the 1 bpp loop, with the last group of a row
                        // starting at w - 2.
                        if (x >= (w- 2) || (column & 7) == 7)
                        {
                            nOffset++;
                        }
                    }
                }
            }
            else
            {
                // One pixel per nibble keeps the top four bits of the inverted grey, masked by m,
                // which is 15 at 4 bpp: grey 48 inverts to 207 (0xCF) and stores 0xC.
                m = (byte)((1 << trueBpp) - 1);

                for (int y = 0; y < h; y++)
                {
                    int scanline = data.Stride * y;

                    for (int x = 0; x < w; x += 1)
                    {
                        int column =(x);
                        int shift = 4 * (7 - (column & 7));

                        cur = ArgbToGrey(image, scanline + ((x  ) << 2));
                        cur = (byte)(cur ^ 0xff);
                        cur = (byte)(cur >> 4);
                        if (trueBpp == 3)
                            cur = (byte)(cur >> 1);
                        cur &= m;

                        packet[nOffset] |= (cur << shift);
                        // The word advances after every eighth pixel or at the row's last pixel.
                        if (x >= (w-1) || (column & 7) == 7)
                        {
                            nOffset++;
                        }
                    }
                }
            }
            // Ends direct access to the bitmap buffer; the packet already holds every value it
            // needs.
            NewBitmap.UnlockBits(data);
            NewBitmap.Dispose();

            return packet;
        }
    }
}
