/*
 * Turns image jobs into prints on a USB-connected printing device. loadImage builds per-pass .dat
 * files through one ImageLoader per channel. startPrintJob and motionTable1 walk the jobs, copies
 * and layers. printJob configures the motion board through the socket server, streams pass data
 * over USB and starts the motion. Progress is a state machine in m_printStatus: printJob writes a
 * status and polls for the next one in waitingResponse, while messageCallback, registered with the
 * socket server, advances it as replies arrive. Passes beyond the first 16 go out later through
 * SendData objects, and events and logs are reported through m_callback, so setCallback has to run
 * before any method that logs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using FTD3XX_NET;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace FENTADOR
{
    /// <summary>
    /// All job, image and device state lives in instance fields shared by the print thread, the
    /// loader threads and the socket reply handler, so only one job can be in flight at a time.
    /// </summary>
    public class PrintJobProcessor
    {
        #region Carriage and Nozzle Attribute

        /// <summary>
        /// X-axis speeds that printJob picks from the image's XCDpi: the 600 pair for 600 and the
        /// 1200 pair for 1200, with SLOW under Setting.SlowMode. Any other XCDpi keeps
        /// X_VEL_1200_FAST. Each value is sent as x_vel.
        /// </summary>
        public const double X_VEL_600_FAST = 423.3;
		public const double X_VEL_600_SLOW = 320.0;
		public const double X_VEL_1200_FAST = 320.0;
		public const double X_VEL_1200_SLOW = 240.0;

		/// <summary>
		/// X acceleration paired with the velocities above. printJob sends it as both x_acc and
		/// x_dec, and also uses it as a length in mm, subtracting it from the start and adding it
		/// to the end of the X travel window.
		/// </summary>
		public const double X_ACC_600_FAST = 20.0;
		public const double X_ACC_600_SLOW = 20.0;
        public const double X_ACC_1200_FAST = 20.0;
		public const double X_ACC_1200_SLOW = 25.0;

        /// <summary>
        /// Compared with m_dWidth in printJob when m_dSafetyArea is derived for 600 and 1200 dpi.
        /// </summary>
        public const double X_WIDTH_MIN = 40.0;

        /// <summary>
        /// Y-axis speeds that printJob picks from the image's YCDpi: 300 and 600 use FAST, 1200
        /// DEFAULT, 1800 SLOW and 2400 MIN. Any other YCDpi keeps DEFAULT.
        /// </summary>
        public const double Y_VEL_FAST = 100.0;
		public const double Y_VEL_DEFAULT = 60.0;
        public const double Y_VEL_SLOW = 30.0;
		public const double Y_VEL_MIN = 20.0;

		/// <summary>
		/// Y accelerations chosen together with the Y speeds above; each is sent as both y_acc and
		/// y_dec.
		/// </summary>
		public const double Y_ACC_FAST = 4.5;
		public const double Y_ACC_DEFAULT = 2.0;
		public const double Y_ACC_SLOW = 1.4;
		public const double Y_ACC_MIN = 0.8;

        public const double SENSOR_CORRECTION = 0.0;
        public const double MECHANICAL_X_OFFSET = 0.0;
        public const double MECHANICAL_Y_OFFSET = 0.0;
        public const double LAYER_Y_OFFSET = 0.0;

        public const double X_HOME = 0.0;
        public const double X_END = 245.0;
        public const double Y_HOME = 0.0;
		public const double Y_END = 350.0;

        /// <summary>
        /// Table geometry in millimetres. TABLE1_X_START is the base of both the fire start
        /// position (dStartPos) and the X travel window in printJob. TABLE1_WIDTH becomes spit zone
        /// word 99 in setConfigData.
        /// </summary>
        public const double TABLE1_X_CENTER = 159.0;
        public const double TABLE1_WIDTH = 160.0;
        public const double TABLE1_HEIGHT = 200.0;
        public const double TABLE1_X_START = 79.0;

        /// <summary>
        /// Subtracted from the start of the X travel window in printJob, so the window begins a
        /// carriage width before the image edge.
        /// </summary>
        public const double CARRIAGE_WIDTH = 27.093;
        public const double CARRIAGE_HEIGHT = 95.0;
        public const double CARRIAGE_X_SAFETY_AREA = 0.0;

        public const double HEAD_HEIGHT = 65.75;
        public const double HEAD_DISTANCE = 60.0;
        public const double HEAD_MARGIN_X_COLOR = 31.6;
        public const double HEAD_MARGIN_Y_COLOR = 42.6;
        public const double HEAD_MARGIN_X_WHITE = 60.6;
        public const double HEAD_MARGIN_Y_WHITE = 185.19;
        /// <summary>
        /// Length in mm that getExtendLine turns into extra image lines. At 1200 dpi with a zero
        /// feed adjustment it spans 135.44 / 6.7098 ≈ 20 whole feeds.
        /// </summary>
        public const double HEAD_WHITE_COLOR_DISTANCE = 135.44;
        public const double HEAD_WHITE_BOTTOM_MARGIN = 36.06;

        /// <summary>
        /// Head row spacings in mm that setConfigData turns into per-row dot offsets. At 600 dpi,
        /// 2.2856 mm is 2.2856 × 600 / 25.4 ≈ 53.99 dots, which becomes 53 after the later
        /// truncating cast.
        /// </summary>
        public const double ROW_DISTANCE = 2.2856;
        public const double SWATH_DISTANCE = 6.0948;

        public const double NOZZLE_HEIGHT = 27.093;
        public const double NOZZLE_X_PADDING = 6.074;
        public const double NOZZLE_Y_PADDING = 17.45;
        public const double NOZZLE_COLOR_AREA_WIDTH = 68.3804;
        public const double NOZZLE_COLOR_AREA_X_MARGIN = 37.674;
        public const double NOZZLE_WHITE_AREA_WIDTH = 68.3804;
        public const double NOZZLE_WHITE_AREA_X_MARGIN = 66.674;

        /// <summary>
        /// Spit zone edges in mm. printJob sends all four converted to dots: at 600 dpi zone A is
        /// 52 / 0.0423333 ≈ 1228. setConfigData uses only A and B and fills zones 3 and 4 from
        /// other values.
        /// </summary>
        public const double SPIT_ZONE_A = 52.0;
        public const double SPIT_ZONE_B = 262.0;
        public const double SPIT_ZONE_C = 300.0;
        public const double SPIT_ZONE_D = 510.0; 
        /// <summary>
        /// Written unchanged as config word 100.
        /// </summary>
        public const uint SPIT_WIDTH = 50;

        /// <summary>
        /// Millimetres per inch. INCH / dpi is the dot pitch in mm, for example 25.4 / 600 ≈
        /// 0.0423333; a distance in mm divided by it gives dots.
        /// </summary>
        public const double INCH = 25.4;
        public const double HEAD_OFFSET = 142.0;
        /// <summary>
        /// NOZZLES is the nozzle count of one row and HEAD_DPI the native row pitch. The Y
        /// resolution divided by HEAD_DPI gives m_nPass, the number of interleaved passes, for
        /// example 1200 / 300 = 4.
        /// </summary>
        public const int NOZZLES = 320;
        public const int HEAD_DPI = 300;

        public const int HOME_POSITION = 0;
        public const int PURGING_POSITION = 1904;

        /// <summary>
        /// Result codes returned by printJob and motionTable1; startPrintJob turns each non-zero
        /// code into an error callback with its own message. sendPassData returns the negated
        /// ERROR_SEND, so a failure can be told apart from a word count.
        /// </summary>
        public const int NO_ERROR = 0;
        public const int ERROR_USB = 1;
        public const int ERROR_FILE = 2;
        public const int ERROR_SEND = 3;
        public const int ERROR_MCB = 4;
        public const int ERROR_ISB = 5;
        public const int ERROR_TIMEOUT = 6;
        public const int ERROR_CAPPING = 7;

        #endregion

        #region PrintJobProcessor Attribute

        /// <summary>
        /// Channel order for loading. Its count sets m_nChannelNum and the number of loaders, and
        /// each name's index is the channel number imageLoaderCallback uses, so a merged pass file
        /// holds the channels in this order. A name containing W marks that loader's channel as
        /// white in All mode.
        /// </summary>
        public List<string> m_colorOrder = new List<string>() { "K", "C", "M", "Y" };

        private uint[] m_arrayConfig = null;
        private double m_dXPos = 0;
        private double m_dY1Pos = 0;
        private double m_dY2Pos = 0;
        /// <summary>
        /// Bidirectional offset in mm, taken from maintenance settings at 600 or 1200 X dpi. It is
        /// added to the fire start before the conversion to dots for the reverse start position.
        /// </summary>
        private float m_fBiOffset = 0;
        private int m_nStartTable = 1;
        /// <summary>
        /// Written into the config block after the zero padding, where configLog prints it as the
        /// system margin.
        /// </summary>
        private uint m_uSystemMargin = 10;
        private bool m_isLoaded = false;
        /// <summary>
        /// Attempt counter for openUSB. It is reset to 0 on both exits of openUSB, so each call
        /// starts with three attempts.
        /// </summary>
        private int m_nOpenRetryCount = 0;
        private int m_nSendRetryCount = 0;
        private bool m_isDebug = true;
        /// <summary>
        /// True while imageLoaderCallback is inside its lock writing pass data; read through
        /// getDataWritingStatus.
        /// </summary>
        private bool m_isDataWriting = false;

        /// <summary>
        /// Handshake state shared between threads. printJob writes START and PRINTING_START and
        /// then polls for later values in waitingResponse. messageCallback advances it as board
        /// replies arrive, and stopPrint, setStatus and pausePrintJobThread overwrite it from
        /// outside.
        /// </summary>
        private PRINT_STATUS m_printStatus = PRINT_STATUS.PRINT_STATUS_STOP;
        /// <summary>
        /// -1 means no cancel request. 0 ends the copy loop in motionTable1 and the job loop in
        /// startPrintJob. 1 ends the current copy, skipping its remaining layers in layer mode, and
        /// is then set back to -1. messageCallback waits for it to leave -1 when a cancelled print
        /// reports its end.
        /// </summary>
        private int m_nCancelMode = -1;
        /// <summary>
        /// First pass number not yet sent, or 0 when none is pending. makeSendData sets it to 17
        /// when a job has more than 16 passes. printJob and the mem handler in messageCallback
        /// start SendData from this pass.
        /// </summary>
        private int m_nStartPass = 0;
        /// <summary>
        /// Feed correction from maintenance settings for 2, 4, 6 or 8 passes, added to the nozzle
        /// span in m_dYFeeding. For any other pass count it keeps the previous job's value.
        /// </summary>
        private double m_dFeedingAdjust = 0;
        private double m_dSafetyArea = 0;

        /// <summary>
        /// One of the four ConfigIndex direction values. It selects the direction bit in
        /// getConfigRegister, the print_mode text and the X window used by printJob.
        /// </summary>
        private int m_nDirection;
        private int m_nTableMode;
        /// <summary>
        /// 0 All, 1 Color, 2 White, 3 Layer M1, 4 Layer M2, mapped from the ImageData.PrintMode
        /// text; unknown text maps to 0.
        /// </summary>
        private int m_nPrintMode;
        private int m_nLayerColor;
        private int m_nLayerWhite;
        /// <summary>
        /// 1-based layer number within the current copy in layer mode. printJob subtracts it from
        /// the total layer count to get the remaining layers.
        /// </summary>
        private int m_nLayerCount;
        /// <summary>
        /// Interleave count, computed as Y resolution / HEAD_DPI with integer division; 1200 dpi
        /// gives 4.
        /// </summary>
        private int m_nPass;
        /// <summary>
        /// Total passes from getPassNum; pass files are numbered 1 to this value.
        /// </summary>
        private int m_nPassNum;
        /// <summary>
        /// Pass currently reported by the board in pass_num replies, clamped to m_nPassNum;
        /// printJob resets it to 1.
        /// </summary>
        private int m_nPassCount;
        private int m_nJobNum;
        private int m_nJobCount;
        private int m_nCopyNum;
        private int m_nCopyCount;

        private int m_nTable;
        private double m_dWidth;
        private double m_dHeight;
        private double m_dMarginLeft;
        private double m_dMarginTop;
        /// <summary>
        /// Resolution in dpi. X selects the head offsets, clock value and speeds. Y sets m_nPass
        /// and the Y dot pitch.
        /// </summary>
        private double m_dResolutionX;
        private double m_dResolutionY;
        /// <summary>
        /// Dot pitch in mm rounded to 7 decimals, for example 25.4 / 1200 = 0.021166666… becomes
        /// 0.0211667.
        /// </summary>
        private double m_dDotDistanceX;
        private double m_dDotDistanceY;
        /// <summary>
        /// Y feed per pass in mm, sent as y_r and y_start's base; startPrintJob derives it from the
        /// used nozzles and the dot pitch.
        /// </summary>
        private double m_dYFeeding;
        /// <summary>
        /// Nozzle rows actually used per pass group: m_nPass × nozzles per pass + 1, for example
        /// 317 at 4 passes.
        /// </summary>
        private double m_dUsedNozzle;

        private SocketServer m_socketServer;
        private ParsingData m_parsingData;
        private SendData m_sendData;
        private Thread m_thread;
        private MachineInfo m_machineInfo;
        public onPrintJob m_callback;
        private MainWindow m_mainWindow;

        private List<ImageData> m_listImageData;
        /// <summary>
        /// Number of loaders started for the current load. loadImage waits while it equals 4, and
        /// imageLoaderCallback sets it back to 0 after the last pass.
        /// </summary>
        private int m_nLoadingCount = 0;
        private int m_nChannelNum;
        private List<int[]> m_listImageParsedData;
        /// <summary>
        /// One flag per channel, set when that channel's data for the current pass arrives. When
        /// all flags are true the pass file is written and the flags are recreated as false.
        /// </summary>
        private List<bool> m_listImageParsed;

        Stopwatch m_stopwatch;
        int m_nElapsedTime = 0;

        private ImageData m_currentImageData;

        private FT_myUSB m_myUSBDevice;
        private Setting m_setting;
        private Maintenance m_maintenance;
        /// <summary>
        /// Serialises imageLoaderCallback calls from the loader threads, so a pass is assembled and
        /// written by one caller at a time.
        /// </summary>
        private object m_lockObject;
        private bool m_isReset = false;
        private bool m_isUSBConnected = false;

        /// <summary>
        /// Per-channel bytes of the pass being assembled, indexed by channel number. It is set to
        /// null after each pass is written, so the next callback allocates a fresh array.
        /// </summary>
        private byte[][] m_imageDataArray;
        private List<ImageLoader> m_imageLoaderList;
        /// <summary>
        /// Length of the last channel buffer received; used to size zero rows for channels that
        /// delivered nothing.
        /// </summary>
        private int m_nRowLength;

        /// <summary>
        /// Chosen by motionTable1 from the print mode and from whether the image has a white
        /// channel, then passed to printJob.
        /// </summary>
        private enum ColorMode { 
            PRINT_MODE_COLOR = 0, 
            PRINT_MODE_WHITE = 1, 
            PRINT_MODE_COLOR_WHITE = 2
        };

        /// <summary>
        /// SET1 to SET5, SET_FILENAME, PRINTING_START and PRINTING follow the order of printJob's
        /// handshake: each set reply moves messageCallback one step along it. CANCEL1 and CANCEL2
        /// track a stop request through the board's pause and status replies.
        /// </summary>
        public enum PRINT_STATUS
        {
            PRINT_STATUS_STOP,
            PRINT_STATUS_LOAD_IMAGE,
            PRINT_STATUS_LOAD_IMAGE_COMPLETE,

            PRINT_STATUS_START,
            PRINT_STATUS_SET1,
            PRINT_STATUS_SET2,
            PRINT_STATUS_SET3,
            PRINT_STATUS_SET4,
            PRINT_STATUS_SET5,
            PRINT_STATUS_READY1,
            PRINT_STATUS_READY2,
            PRINT_STATUS_WAITING,
            PRINT_STATUS_SET_FILENAME,
            PRINT_STATUS_PRINTING_START,
            PRINT_STATUS_PRINTING,
            PRINT_STATUS_PRINTING_END,
            PRINT_STATUS_FINISH,

            PRINT_STATUS_PAUSE,
            PRINT_STATUS_CANCEL1,
            PRINT_STATUS_CANCEL2,

            PRINT_STATUS_READY,
        };

        // Rows (one per head) that the config block and the row offsets are laid out for.
        private enum HeadIndex
        {
            HEAD_END = 4
        };

        // Number of heads sent to the board with the row offsets.
        private enum HEADS
        {
            HEAD = 4
        };

        // Bits of the control register (config word 105).
        [Flags]
        private enum MCB_CONFIG : uint
        {
            NONE = 0x0,
            TB1 = 0x1,
            TB2 = 0x2,
            BI_FORWARD = 0x4,
            BI_REVERSE = 0x8,
            UNI_FORWARD = 0x10,
            UNI_REVERSE = 0x20,
            ENCODER = 0x40,
            ENCODER_MPGPIN1X = 0x80,
            ENCODER_MPGPIN1Y = 0x100,
            SPIT = 0x200
        };

        // Print directions (m_nDirection) and word indices of the config block.
        private enum ConfigIndex
        {
            PRINT_DIRECTION_BI_FORWARD = 0,
            PRINT_DIRECTION_BI_REVERSE = 1,
            PRINT_DIRECTION_UNI_FORWARD_BOTTOM = 2,
            PRINT_DIRECTION_UNI_REVERSE_BOTTOM = 3,
            SPIT_COUNT = 93,
            SPIT_FREQUENCY = 94,
            SPIT_INTERVAL_TIME = 95,
            SPIT_ENABLE = 105
        };

        /// <summary>
        /// Selects the data code word that sendData places in word 9 of each packet header.
        /// </summary>
        public enum SendDataMode
        {
            CONFIG,
            IMAGE,
            WAVEFORM,
            RESET_ALL,
            FIRMWARE
        };

        #endregion

        /// <summary>
        /// Created on the first read of getInstance; the null check runs without a lock.
        /// </summary>
        private static PrintJobProcessor instance = null;
        public static PrintJobProcessor getInstance
        {
            get {
                if (instance == null)
                {
                    instance = new PrintJobProcessor();
                }
                return instance;
            }
        }

        /// <summary>
        /// Routes socket replies to messageCallback and USB log events to Event_USB_Log. Both call
        /// m_callback, so setCallback must follow before any reply or USB log arrives.
        /// </summary>
        public PrintJobProcessor()
        {
            m_socketServer = SocketServer.getInstance;
            m_socketServer.setPrintCallback(new SocketServer.onMessage(messageCallback));
            m_parsingData = new ParsingData();
            m_stopwatch = new Stopwatch();

            m_myUSBDevice = FT_myUSB.GetInstance();
            m_myUSBDevice.hEventUSB_Log += new EventHandler_USB_Log(Event_USB_Log);

            m_setting = Setting.getInstance;
            m_maintenance = Maintenance.getInstance;
            m_machineInfo = MachineInfo.getInstance;
            m_lockObject = new object();
        }


        /// <summary>
        /// Formats the message with string.Format and forwards it as a system_log event. If
        /// m_callback is still null, invoking it throws NullReferenceException.
        /// </summary>
        public void Event_USB_Log(string format, params object[] values)
        {
            m_callback("system_log", "[USB] : " + string.Format(format, values), 0, 0);
        }

        /// <summary>
        /// m_mainWindow serves for the USB error popup in printJob.
        /// </summary>
        public void setCallback(onPrintJob callbackMethod, MainWindow mainWindow )
        {
            m_callback = callbackMethod;
            m_mainWindow = mainWindow;
        }

        /// <summary>
        /// Besides recording the mode, this releases messageCallback, which polls every 100 ms
        /// while m_nCancelMode is -1 after a cancelled print reports its end.
        /// </summary>
        public void setCancelMode(int nCancelMode)
        {
            Console.WriteLine("setCancelMode - " + nCancelMode);
            m_nCancelMode = nCancelMode;
        }

        /// <summary>
        /// Pixels to mm: 2400 px at 600 dpi is 25.4 / 600 × 2400 = 101.6 mm. Because INCH is a
        /// double, a dpi of 0 yields infinity, or NaN for 0 pixels, rather than an exception.
        /// </summary>
        public double calcMmFromPixel(int nPixels, int nDpi) {
			return (INCH / nDpi) * nPixels;
		}

		/// <summary>
		/// Runs PrintJobThread.run on a new thread and keeps the thread in m_thread.
		/// </summary>
		public void startPrintJobThread() {
            PrintJobThread printJobThread = new PrintJobThread(this);
			ThreadStart threadStart = new ThreadStart(printJobThread.run);
			m_thread = new Thread(threadStart);
			m_thread.Start();
		}

		/// <summary>
		/// The image and reset flag are stored in fields before the thread starts, because
		/// loadImage takes no arguments. A second call before the thread reads them replaces them.
		/// </summary>
		public void loadImageThread(ImageData imageData, bool isReset = false)
        {
            this.m_currentImageData = imageData;
            m_isReset = isReset;

            Thread thread = new Thread(new ThreadStart(loadImage));
            thread.Start();
        }

        /// <summary>
        /// Checks whether the pass files for m_currentImageData exist with the expected size. If
        /// not, it deletes them and starts one ImageLoader per channel. Completion is reported as
        /// loading/complete, either at once when the files are reused or from imageLoaderCallback
        /// after the last pass. Along the way it sets the print mode, layers, resolution, m_nPass,
        /// dot pitch, m_dUsedNozzle and m_nPassNum, which later steps read.
        /// </summary>
        public void loadImage()
        {
            // 이미지를 로딩 중인 동안에는 버튼이 동작하지 않아야 한다.

            m_printStatus = PRINT_STATUS.PRINT_STATUS_LOAD_IMAGE;

            int nGrayScale = 2; /* Grayscale 2bit(00:0Droplet, 01:1Drop, 10:2Droplet, 11:3Droplet)
                                      Grayscale 3bit(000:0Droplet, 001:1Drop, 010:2Droplet, 011:3Droplet */
            string sourceFile = m_currentImageData.Image;
            // Pass file base path traced for C:\a\job\pictureABCDEFGH.png: the extension goes,
            // then the last 8 characters, giving C:\a\job\picture; the last \-segment is appended,
            // giving C:\a\job\picture\picture, and passes become ..._1.dat, ..._2.dat. The name
            // needs a dot, at least 8 characters before it and a backslash, or Substring and
            // Remove throw.
            string tmpSourceFile = sourceFile.Substring(0, sourceFile.LastIndexOf("."));
            tmpSourceFile = tmpSourceFile.Remove(tmpSourceFile.Length - 8, 8);
            var folderName = tmpSourceFile.Substring(tmpSourceFile.LastIndexOf("\\"));
            string strFilePath = tmpSourceFile + folderName;

            // startPrintJob repeats this mapping, so both copies must agree for the pass layout to
            // match.
            switch (m_currentImageData.PrintMode)
            {
                case "All":
                    m_nPrintMode = 0;
                    break;
                case "Color":
                    m_nPrintMode = 1;
                    break;
                case "White":
                    m_nPrintMode = 2;
                    break;
                case "Layer M1":
                    m_nPrintMode = 3;
                    break;
                case "Layer M2":
                    m_nPrintMode = 4;
                    break;

                default:
                    m_nPrintMode = 0;
                    break;
            }

            m_nLayerColor = m_currentImageData.LayerColor;
            m_nLayerWhite = m_currentImageData.LayerWhite;
            // int.Parse throws FormatException on non-numeric Grayscale text, and nothing on this
            // thread catches it.
            nGrayScale = int.Parse(m_currentImageData.Grayscale);

            // Color dpi is used when both of its axes are non-zero, otherwise white dpi. If
            // neither pair is complete, or Y is below 300, m_nPass becomes 0 and NOZZLES / m_nPass
            // throws DivideByZeroException. For example, 1200 gives m_nPass 4 and 600 gives 2.
            int nResolutionX = 0;
            int nResolutionY = 0;

            // Unidirection일때 cDpi 반대 방향 윗쪽 Head - Dpi, 아랫쪽 Head - cDpi
            if (m_currentImageData.ImageInformation.XCDpi != 0 && m_currentImageData.ImageInformation.YCDpi != 0)
            {
                nResolutionX = m_currentImageData.ImageInformation.XCDpi;
                nResolutionY = m_currentImageData.ImageInformation.YCDpi;
            }
            else if (m_currentImageData.ImageInformation.XWDpi != 0 && m_currentImageData.ImageInformation.YWDpi != 0)
            {
                nResolutionX = m_currentImageData.ImageInformation.XWDpi;
                nResolutionY = m_currentImageData.ImageInformation.YWDpi;
            }

            m_dResolutionX = nResolutionX;
            m_dResolutionY = nResolutionY;
            m_nPass = (int)m_dResolutionY / HEAD_DPI;

            // 노즐간 Pixel 간격 (Unidirection일때는 반대 방향)
            m_dDotDistanceX = (Math.Round((INCH / m_dResolutionX) * 10000000)) / 10000000;
            // Y pitch at 1200 dpi: 0.0211667 mm.
            m_dDotDistanceY = (Math.Round((INCH / m_dResolutionY) * 10000000)) / 10000000;
            // Integer division before widening to double, for example 320 / 6 = 53.
            double nozzlesPerPass = NOZZLES / m_nPass;

            // 딱 맞춰 True 일때 생기던 소숫점 오차 때문에, 혹시나해서 MaxNozzle 보다 제작사 스펙상 딱 맞춰 True가 되면 1개 뺌
            // ex. 12pass 프린팅 하다가 2pass 더해질 경우
            if ((m_nPass * nozzlesPerPass) + 1 > NOZZLES)
                --nozzlesPerPass;

            // Traced: 2 passes give 160, and 2 × 160 + 1 = 321 > 320, so 159 and 319 used. 4
            // passes give 80 → 79 and 317. 6 passes give 53, and 6 × 53 + 1 = 319, which is kept.
            // 8 passes give 40 → 39 and 313.
            m_dUsedNozzle = (m_nPass * nozzlesPerPass) + 1; // 320, 319, 318, 320 @over50mm, 320 @under50mm

            int outputPos = 0;
            // Equals m_colorOrder.Count, four with the list above.
            m_nChannelNum = m_colorOrder.Count;

            m_listImageParsed = new List<bool>();
            for (int i = 0; i < m_nChannelNum; i++)
            {
                m_listImageParsed.Add(false);
            }

            // getPassNum reads m_dUsedNozzle, m_nPass and the print mode, and through
            // getExtendLine m_dDotDistanceY, so it must stay after they are set.
            m_nPassNum = getPassNum();
            int nExtendLines = 0;

            // Extra lines apply only in All mode when the image has a white channel; the same
            // value is passed to every loader below.
            if (hasWhiteData() && m_nPrintMode == 0)
            {
                nExtendLines = getExtendLine();
            }

            bool isNeedToLoad = false;
            

            // Row width rounded up to a multiple of 32 pixels, for example 1000 → 1024.
            double dWidthValue = Math.Ceiling(m_currentImageData.ImageInformation.Xpixel / 32.0) * 32.0;

            // 1Droplet : 1bit
            // 2Droplet : 2bit (Dat File 생성시, 2Droplet data는 1Drop data 2배 만듬)
            // 그에 따라 용량 2배
            dWidthValue = dWidthValue * 2;

            // Expected size in bytes of one pass file. The /8 and ×8 cancel, so this is padded
            // width × 2 × NOZZLES: 1024 × 2 × 320 = 655360.
            double dHeightValue = NOZZLES;
            double dWholePlane = dWidthValue * dHeightValue / 8.0;
            dWholePlane = dWholePlane * 8;
            // With m_isReset, each existing pass file up to the first missing one is deleted and a
            // reload is requested. Without it, the first missing or wrongly sized file stops the
            // scan and requests a reload, and fully valid files lead to no reload.
            for (int nPass = 1; nPass <= m_nPassNum; nPass++)
            {
                string strFileName = strFilePath + "_" + nPass + ".dat";
                FileInfo fileInfo = new FileInfo(strFileName);

                if (fileInfo.Exists)
                {
                    System.Console.WriteLine(strFileName + " - Already Loaded.");

                    if (m_isReset)
                    {
                        try
                        {
                            fileInfo.Delete();
                            isNeedToLoad = true;
                        }
                        catch (IOException e)
                        {
                            System.Console.WriteLine(e.Message);
                        }
                    }
                    else
                    {
                        if (fileInfo.Length != dWholePlane)
                        {
                            try
                            {

                                isNeedToLoad = true;
                            }
                            catch (IOException e)
                            {
                                System.Console.WriteLine(e.Message);
                            }
                            break;
                        }
                    }
                }
                else
                {
                    isNeedToLoad = true;
                    break;
                }
            }

            // Before a reload without reset, every pass file from 1 to m_nPassNum is deleted.
            // imageLoaderCallback writes in append mode, so a file left in place as a target would
            // keep its old bytes in front.
            if (!m_isReset && isNeedToLoad)
            {
                // case no reset but need to load
                for (int nPass = 1; nPass <= m_nPassNum; nPass++)
                {
                    string strFileName = strFilePath + "_" + nPass + ".dat";
                    FileInfo fileInfo = new FileInfo(strFileName);
                    if (fileInfo.Exists)
                    {
                        try
                        {
                            fileInfo.Delete();
                        }
                        catch (IOException e)
                        {
                            System.Console.WriteLine(e.Message);
                        }
                    }
                }
            }

            // Loading timing starts here and is logged when the last pass has been written.
            if (isNeedToLoad)
            {
                m_stopwatch.Reset();
                m_stopwatch.Start();

                int nIntervalTime = 10;

                Console.WriteLine("imageData.Size = " + m_currentImageData.Size);
                Console.WriteLine("imageData.SizeByte = " + m_currentImageData.SizeByte);
                Console.WriteLine("nIntervalTime = " + nIntervalTime);
                this.m_imageLoaderList = new List<ImageLoader>();
                this.m_nLoadingCount = 0;

                for (int channelIndex = 0; channelIndex < m_colorOrder.Count; channelIndex++)
                {
                    string strChannel = m_colorOrder[channelIndex];
                    Console.WriteLine("strChannel = " + strChannel);

                    bool isWhiteLine = false;
                    if (hasWhiteData() && m_nPrintMode == 0)
                    {
                        nExtendLines = getExtendLine();

                        if (strChannel.IndexOf("W") < 0)
                        {
                            isWhiteLine = false;
                        }
                        else
                        {
                            isWhiteLine = true;
                        }
                    }

                    // After the fourth loader the count is 4, so with the four channels of
                    // m_colorOrder the while loop below holds this thread. It is released when
                    // imageLoaderCallback resets the count after the last pass, so loadImage
                    // returns after loading ends.
                    m_nLoadingCount++;
                    ImageLoader imageLoader = new ImageLoader(strFilePath, m_dUsedNozzle, m_nPass, channelIndex,
                        m_currentImageData.ImageInformation.Xpixel,
                        m_currentImageData.ImageInformation.Ypixel,
                        m_currentImageData.ImageInformation.BitPerPixel,
                        nExtendLines,
                        m_nPassNum,
                        isWhiteLine,
                        m_isReset);
                    imageLoader.setCallback(new OnDataSet(imageLoaderCallback));
                    imageLoader.startImageLoaderThread();
                    m_imageLoaderList.Add(imageLoader);
                    outputPos++;

                    // 딜레이
                    Thread.Sleep(nIntervalTime);

                    while (m_nLoadingCount == 4)
                    {
                        Thread.Sleep(50);
                    }
                }
            }
            else
            {
                // Valid files already exist: loading completes at once, without any loader.
                m_printStatus = PRINT_STATUS.PRINT_STATUS_LOAD_IMAGE_COMPLETE;
                m_callback("loading", "complete", 0, 0);
            }
        }

        /// <summary>
        /// FileMode.Create truncates an existing file; Append adds to its end, creating it if
        /// missing. Any exception is printed to the console and turned into false.
        /// </summary>
        public bool ByteArrayToFile(string fileName, byte[] byteArray, bool isAppend = false)
        {
            try
            {
                FileMode fileMode = FileMode.Create;
                if (isAppend)
                {
                    fileMode = FileMode.Append;
                }

                using (var fs = new FileStream(fileName, fileMode, FileAccess.Write))
                {
                    fs.Write(byteArray, 0, byteArray.Length);
                    fs.Close();
                    return true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception caught in process: {0}", ex);
                return false;
            }
        }

        /// <summary>
        /// A 256-word block whose single non-zero word is the reset register at index 104, the word
        /// checkResetRegister compares.
        /// </summary>
        public uint[] setResetRegister(uint uResetRegister)
        {
            uint[] uConfigData = new uint[256];
            for (int i = 0; i < uConfigData.Length; i++)
            {
                uConfigData[i] = 0;
            }
            uConfigData[104] = uResetRegister;

            return uConfigData;
        }

        /// <summary>
        /// A 256-word block whose single non-zero word is the control register at index 105.
        /// </summary>
        public uint[] setControlRegister(uint uControlRegister)
        {
            uint[] uConfigData = new uint[256];
            for (int i = 0; i < uConfigData.Length; i++)
            {
                uConfigData[i] = 0;
            }
            uConfigData[105] = uControlRegister;

            return uConfigData;
        }

		/// <summary>
		/// Builds the 256-word config block. Words 0–3 hold forward row offsets and 40–43 reverse
		/// row offsets in dots; 80–92 describe the image and firing; 93–100 the spit settings; 105
		/// the control register; 106 the head-disable mask. printJob reads the row-offset words for
		/// its offset and row-distance messages.
		/// </summary>
		private uint[] setConfigData(double dFireStart, int nPassNum, ColorMode colorMode, int nTable, int nDirection) {
            uint[] configArray = new uint[256];

            // One dot in mm at the X resolution: 25.4 / 600 ≈ 0.0423333, so dividing a distance by
            // it gives dots.
            double dUnitStepResol = INCH / m_dResolutionX;

            int nDataIndex = 0;

            // 0 index ~ 39 index
            int nForwardOffset = 0;
            int nReverseOffset = 0;
            // At 600 and 1200 dpi the forward offset is head 1's and the reverse offset is head
            // 4's; any other resolution leaves both at 0.
            if (m_dResolutionX == 600.0)
            {
                nForwardOffset = m_maintenance.headOffsetParameters.XoffsetH1_600_forward_dot;
                nReverseOffset = m_maintenance.headOffsetParameters.XoffsetH4_600_reverse_dot;
            }
            else if (m_dResolutionX == 1200.0)
            {
                nForwardOffset = m_maintenance.headOffsetParameters.XoffsetH1_1200_forward_dot;
                nReverseOffset = m_maintenance.headOffsetParameters.XoffsetH4_1200_reverse_dot;
            }

            double dRow1 = 0.0;
            double dRow2 = ROW_DISTANCE;
            double dSwath1 = SWATH_DISTANCE;
            double dSwath2 = 8.3804;

            int nHeadOffset = 0;
            if (m_dResolutionX == 600.0)
            {
                nHeadOffset = m_maintenance.headOffsetParameters.XoffsetH1_600_forward_dot;
            }
            else if (m_dResolutionX == 1200.0)
            {
                nHeadOffset = m_maintenance.headOffsetParameters.XoffsetH1_1200_forward_dot;
            }

            Console.WriteLine(nDataIndex + " : nHeadOffset = " + nHeadOffset + " nForwardOffset = " + nForwardOffset);
            // nHeadOffset and nForwardOffset hold the same head-1 value here. After the
            // subtraction and the default 250, nHeadOffset is 250 at 600 and 1200 dpi, and each
            // row then adds its own head's 600-dpi forward offset.
            nHeadOffset -= nForwardOffset;

            // default offset
            nHeadOffset += 250;

            uint uRowData = 0;
            // Traced at 600 dpi with zero head offsets: row 0 = 250; row 1 = (uint)(53.99 + 250) =
            // 303; row 2 = (uint)(143.97 + 250) = 393; row 3 = (uint)(197.96 + 250) = 447. The
            // casts truncate.
            for (int i = 0; i < (int)HeadIndex.HEAD_END; i++)
            {
                switch (i)
                {
                    case 0:
                        uRowData = (uint)(dRow1 / dUnitStepResol + nHeadOffset + m_maintenance.headOffsetParameters.XoffsetH1_600_forward_dot);
                        break;
                    case 1:
                        uRowData = (uint)(dRow2 / dUnitStepResol + nHeadOffset + m_maintenance.headOffsetParameters.XoffsetH2_600_forward_dot);
                        break;
                    case 2:
                        uRowData = (uint)(dSwath1 / dUnitStepResol + nHeadOffset + m_maintenance.headOffsetParameters.XoffsetH3_600_forward_dot);
                        break;
                    case 3:
                        uRowData = (uint)(dSwath2 / dUnitStepResol + nHeadOffset + m_maintenance.headOffsetParameters.XoffsetH4_600_forward_dot);
                        break;
                    default:
                        break;
                }
                configArray[nDataIndex++] = uRowData; 
                Console.WriteLine("row " + (nDataIndex - 1) + " : " + configArray[nDataIndex - 1]);
            }

            // Words 4–39 are zero. The reverse block must start at index 40, since printJob and
            // the row-distance code below read words 40–43.
            while (nDataIndex < 40)
            {
                configArray[nDataIndex++] = 0;
            }

            // 40 index ~ 79 index
            dRow1 = 8.3804;
            // The reverse block lists the forward distances in the opposite order (8.3804, 6.0948,
            // 2.2856, 0), so word 40 carries the largest distance and word 43 none.
            dRow2 = SWATH_DISTANCE;
            dSwath1 = ROW_DISTANCE;
            dSwath2 = 0.0;

            nHeadOffset = 0;
            if (m_dResolutionX == 600.0)
            {
                nHeadOffset = m_maintenance.headOffsetParameters.XoffsetH1_600_reverse_dot;
            }
            else if (m_dResolutionX == 1200.0)
            {
                nHeadOffset = m_maintenance.headOffsetParameters.XoffsetH1_1200_reverse_dot;
            }

            Console.WriteLine(nDataIndex + " : nHeadOffset = " + nHeadOffset + " nReverseOffset = " + nReverseOffset);
            nHeadOffset -= nReverseOffset;

            // default offset
            nHeadOffset += 490;

            // Traced at 600 dpi with zero offsets, where nHeadOffset is 490: 687, 633, 543 and 490
            // for words 40 to 43.
            configArray[nDataIndex++] = (uint)(dRow1 / dUnitStepResol + nHeadOffset);
            configArray[nDataIndex++] = (uint)(dRow2 / dUnitStepResol + nHeadOffset);
            configArray[nDataIndex++] = (uint)(dSwath1 / dUnitStepResol + nHeadOffset);
            configArray[nDataIndex++] = (uint)(dSwath2 / dUnitStepResol + nHeadOffset);

            while (nDataIndex < 80)
            {
                configArray[nDataIndex++] = 0;
            }

            // Row width rounded up to a multiple of 32 pixels, for example 1000 → 1024; written as
            // word 85 and also added to the reverse fire start.
            int nWidthDummy = (int)Math.Ceiling(m_currentImageData.ImageInformation.Xpixel / 32.0) * 32;

            configArray[nDataIndex++] = NOZZLES;                                                            // Data Index 80 : Number of nozzles per 1 row(32bit)
            configArray[nDataIndex++] = (uint)HeadIndex.HEAD_END;                                           // Data Index 81 : Total row num
            configArray[nDataIndex++] = (uint)HeadIndex.HEAD_END;                                           // Data Index 82 : Total number of head
            
            // Spread of each row block in dots; the larger one plus 500 becomes word 83. With the
            // traces above both are 197 (447 − 250 and 687 − 490), giving 697. printJob repeats
            // this calculation for xrowdis.
            uint uXrowDistance1 = configArray[3] - configArray[0];
            uint uXrowDistance2 = configArray[40] - configArray[43];
            uint uXrowDistance = uXrowDistance1;
            if (uXrowDistance < uXrowDistance2)
            {
                uXrowDistance = uXrowDistance2;
            }

            configArray[nDataIndex++] = uXrowDistance + 500;                                   // Data Index 83 : X row distance (Total Distance = (320 - 1) x dot Distance + Offset(Row1 0 ~ 3))
            configArray[nDataIndex++] = 0;                                                                  // Data Index 84 : Bi direction offset
            configArray[nDataIndex++] = (uint)nWidthDummy;                                                  // Data Index 85 : X dot (Include Dummy)
            configArray[nDataIndex++] = (uint)(nPassNum * NOZZLES);                                         // Data Index 86 : Y dot (Include Dummy)
            configArray[nDataIndex++] = (uint)m_nCopyNum;
            // Word 87 is the copy count and word 88 the pass count.
            configArray[nDataIndex++] = (uint)nPassNum;

            // 2Bit Grayscale (0 or 3 Droplet 2 Level) use 3, 1 Bit Grayscale (1 Droplet 1 Level) user 1
            uint uGrayScale = (uint)m_currentImageData.ImageInformation.BitPerPixel;
            // Word 89: 2 bits per pixel is sent as 3; other depths are sent as they are.
            if (uGrayScale == 2)
            {
                uGrayScale = 3;
            }
            configArray[nDataIndex++] = uGrayScale;

            // Traced at 600 dpi with dFireStart 89 mm, zero offsets and zero bi-offset: 89 /
            // 0.0423333 = 2102.36 → 2102 − 250 = 1852 for word 90. With a 2400-dot width, 2102.36
            // + 2400 truncates to 4502 for word 91.
            configArray[nDataIndex++] = (uint)(dFireStart / dUnitStepResol + nForwardOffset) - 250;        // Data Index 90 : Fire Forward Start (Unit : dot (dUnitStepResol = 1 dot))
            configArray[nDataIndex++] = (uint)((dFireStart + m_fBiOffset) / dUnitStepResol + nWidthDummy + nReverseOffset);  // Data Index 91 : Fire Reverse Start (Unit : dot (dUnitStepResol = 1 dot))

            // Word 92 is the clock setting: 51 at 600 dpi or 55 at 1200 dpi when
            // Setting.dataEnable is on, 0 when it is off.
            if (m_setting.dataEnable)
            {
                if (m_dResolutionX == 600.0)
                {
                    configArray[nDataIndex++] = 51;                                                         // ScomCLK = 3 : clock divider 1/16, MScanCLK 1/4
                }
                else if (m_dResolutionX == 1200.0)
                {
                    configArray[nDataIndex++] = 55;                                                         // ScomCLK = 3 : clock divider 1/16, MScanCLK 1/8
                }
            }
            else
            {
                configArray[nDataIndex++] = 0;
            }

            // Words 93–95 come from Setting here, while spitOn and spitOff fill the same words
            // from maintenance values.
            configArray[nDataIndex++] = (uint)m_setting.SpitCount;                                          // Data Index 93 : 
            configArray[nDataIndex++] = (uint)m_setting.SpitFrequency;                                      // Data Index 94 : 
            configArray[nDataIndex++] = (uint)m_setting.SpitInterval;                                       // Data Index 95 : 

            // Words 96, 97 and 99 in dots at 600 dpi: zone A 52 mm → 1228, zone B 262 mm → 6188,
            // TABLE1_WIDTH 160 mm → 3779.
            configArray[nDataIndex++] = (uint)(SPIT_ZONE_A / dUnitStepResol);                               // Data Index 96 : 
            configArray[nDataIndex++] = (uint)(SPIT_ZONE_B / dUnitStepResol);                               // Data Index 97 : 
            configArray[nDataIndex++] = (uint)(-50.0 / dUnitStepResol);                                               // Data Index 98 : Spit Zone 3
            configArray[nDataIndex++] = (uint)(TABLE1_WIDTH / dUnitStepResol);                                              // Data Index 99 : Spit Zone 4

            configArray[nDataIndex++] = SPIT_WIDTH;                                                         // Data Index 100 : Spit Width

            // Words 101–104 are zero; 104 is the reset register that setResetRegister fills.
            configArray[nDataIndex++] = 0;
            configArray[nDataIndex++] = 0;
            configArray[nDataIndex++] = 0;
            configArray[nDataIndex++] = 0;

            // Word 105 is the control register with table and direction bits; table 1 bi-forward
            // gives 0x1 | 0x4 = 0x5.
            uint uConfigRegister = getConfigRegister(0x0, nTable, nDirection);
            configArray[nDataIndex++] = uConfigRegister;                                                    // Data Index 105 : Control Register

            uint uHeadDisable = 0x0;
			// Word 106 is the head-disable mask, taken from Setting in head-test mode and 0
			// otherwise.
			if (m_setting.headTest) {
				uHeadDisable = m_setting.HeadDisable;
			}
            configArray[nDataIndex++] = uHeadDisable;                                                       // Head disable

            // Twelve zero words; with the clock word written, the system margin below falls at
            // index 119, where configLog prints it.
            configArray[nDataIndex++] = 0;
            configArray[nDataIndex++] = 0;
            configArray[nDataIndex++] = 0;
            configArray[nDataIndex++] = 0;
            configArray[nDataIndex++] = 0;
            configArray[nDataIndex++] = 0;
            configArray[nDataIndex++] = 0;
            configArray[nDataIndex++] = 0;
            configArray[nDataIndex++] = 0;
            configArray[nDataIndex++] = 0;
            configArray[nDataIndex++] = 0;
            configArray[nDataIndex++] = 0;
            configArray[nDataIndex++] = m_uSystemMargin;                                                    // Data Index 118 : System margin 0 ~ 10. default 10

            for (int i = nDataIndex; i < configArray.Length; i++) {
                configArray[i] = 0;
            }

			return configArray;
		}

		/// <summary>
		/// Logs the block through m_callback when m_isDebug is set: all 80 row-offset words, then
		/// chosen fields up to word 106, then words 118 and 119. In each line the label takes i
		/// first, and dataArray[i].ToString and dataArray[i++] read the same element before i
		/// advances, so hex and decimal show one word.
		/// </summary>
		public void configLog(uint[] dataArray, string strTitle) {

			if (m_isDebug) {
				m_callback("job_log", "[USB] ================= Config Start (" + strTitle + ") ================", 0, 0);

                int i = 0;
                for (i = 0; i < (int)HeadIndex.HEAD_END * 20; i++)
                {
					m_callback("job_log", "[USB] " + i + " : Row Offset : " + dataArray[i].ToString("X8") + "(" + dataArray[i] + ")", 0, 0);
					
				}

				m_callback("job_log", "[USB] " + i + " : nozzles per 1 row(32bit) : " + dataArray[i].ToString("X8") + "(" + dataArray[i++] + ")", 0, 0);
				m_callback("job_log", "[USB] " + i + " : total row num : " + dataArray[i].ToString("X8") + "(" + dataArray[i++] + ")", 0, 0);
				m_callback("job_log", "[USB] " + i + " : total number of head : " + dataArray[i].ToString("X8") + "(" + dataArray[i++] + ")", 0, 0);
				m_callback("job_log", "[USB] " + i + " : x  row distance (total distance) : " + dataArray[i].ToString("X8") + "(" + dataArray[i++] + ")", 0, 0);
				m_callback("job_log", "[USB] " + i + " : Bi direction offset : " + dataArray[i].ToString("X8") + "(" + dataArray[i++] + ")", 0, 0);
				m_callback("job_log", "[USB] " + i + " : X dot (Include Dummy) : " + dataArray[i].ToString("X8") + "(" + dataArray[i++] + ")", 0, 0);

                // Skips words 86–89 and continues at 90, which is HEAD_END × 20 + 10.
                i = (int)HeadIndex.HEAD_END * 20 + 10;
				m_callback("job_log", "[USB] " + i + " : Fire Forward Start : " + dataArray[i].ToString("X8") + "(" + dataArray[i++] + ")", 0, 0);
				m_callback("job_log", "[USB] " + i + " : Fire Reverse Start : " + dataArray[i].ToString("X8") + "(" + dataArray[i++] + ")", 0, 0);
				m_callback("job_log", "[USB] " + i + " : Encoder Register : " + dataArray[i++].ToString("X8"), 0, 0);
				m_callback("job_log", "[USB] " + i + " : Spit Count : " + dataArray[i].ToString("X8") + "(" + dataArray[i++] + ")", 0, 0);
				m_callback("job_log", "[USB] " + i + " : Spit Frequency : " + dataArray[i].ToString("X8") + "(" + dataArray[i++] + ")", 0, 0);
				m_callback("job_log", "[USB] " + i + " : Spit Interval Time : " + dataArray[i].ToString("X8") + "(" + dataArray[i++] + ")", 0, 0);

				m_callback("job_log", "[USB] " + i + " : Spit Zone 1 : " + dataArray[i].ToString("X8") + "(" + dataArray[i++] + ")", 0, 0);
				m_callback("job_log", "[USB] " + i + " : Spit Zone 2 : " + dataArray[i].ToString("X8") + "(" + dataArray[i++] + ")", 0, 0);
				m_callback("job_log", "[USB] " + i + " : Spit Zone 3 : " + dataArray[i].ToString("X8") + "(" + dataArray[i++] + ")", 0, 0);
				m_callback("job_log", "[USB] " + i + " : Spit Zone 4 : " + dataArray[i].ToString("X8") + "(" + dataArray[i++] + ")", 0, 0);
				m_callback("job_log", "[USB] " + i + " : Spit Width : " + dataArray[i].ToString("X8") + "(" + dataArray[i++] + ")", 0, 0);

				// Jumps to word 104; the end marker is logged before words 118 and 119 are
				// printed.
				i = (int)HeadIndex.HEAD_END * 20 + 24;
				m_callback("job_log", "[USB] " + i + " : Reset Register : " + dataArray[i++].ToString("X8"), 0, 0);
				m_callback("job_log", "[USB] " + i + " : Control Register : " + dataArray[i++].ToString("X8"), 0, 0);
				m_callback("job_log", "[USB] " + i + " : Head Disable : " + dataArray[i++].ToString("X8"), 0, 0);
				m_callback("job_log", "[USB] ================= Config End (" + strTitle + ") ===============\n", 0, 0);

				i = (int)HeadIndex.HEAD_END * 20 + 38;
				m_callback("job_log", "[USB] " + i + " : Tickle Config : " + dataArray[i].ToString("X8") + "(" + dataArray[i++] + ")", 0, 0);
				m_callback("job_log", "[USB] " + i + " : System Margin : " + dataArray[i].ToString("X8") + "(" + dataArray[i++] + ")", 0, 0);
			}

		}

		/// <summary>
		/// Called by each ImageLoader with one channel's bytes for pass nPassCount. Under
		/// m_lockObject it stores the buffer. Once all four channel flags are set, it appends the
		/// channels in index order to strFileName, resets the flags and signals every loader. After
		/// the last pass it reports loading complete.
		/// </summary>
		private void imageLoaderCallback(int nChannel, int nPassCount, byte[] channelPassData, string strFileName)
        {
            lock (m_lockObject)
            {
                // The writing flag is raised inside the lock and lowered at its end, so
                // getDataWritingStatus sees true for the whole of one callback.
                setDataWritingStatus(true);

                System.Console.WriteLine("imageLoaderDataCallback - nChannel = " + nChannel);
                System.Console.WriteLine("imageLoaderDataCallback - nPassCount = " + nPassCount);

                byte[] emptyRowData = null;

                m_listImageParsed[nChannel] = true;

                if (m_imageDataArray == null)
                {
                    // Allocated on the first channel of each pass, because it is set to null after
                    // the previous pass was written.
                    m_imageDataArray = new byte[(int)HeadIndex.HEAD_END][];
                }

                // Zero rows for missing channels take the length of the most recent buffer.
                m_nRowLength = channelPassData.Length;

                switch (nChannel)
                {
                    case 0:
                        m_imageDataArray[0] = channelPassData;
                        break;
                    case 1:
                        m_imageDataArray[1] = channelPassData;
                        break;
                    case 2:
                        m_imageDataArray[2] = channelPassData;
                        break;
                    case 3:
                        m_imageDataArray[3] = channelPassData;
                        break;
                }

                // The pass is complete when channels 0 to HEAD_END − 1 have all reported; a single
                // false flag stops the check.
                bool isFull = true;
                for (int i = 0; i < (int)HeadIndex.HEAD_END; i++)
                {
                    bool isLoaded = m_listImageParsed[i];
                    string strLoaded = isLoaded ? "Loaded" : "Not Loaded";
                    System.Console.WriteLine(i + " array : " + strLoaded);
                    if (!isLoaded)
                    {
                        isFull = false;
                        break;
                    }
                }

                if (isFull)
                {
                    System.Console.WriteLine(nPassCount + " Pass complete");

                    System.Console.WriteLine("strFileName = " + strFileName);

                    // Channels are appended in index order 0–3, matching m_colorOrder. A null or
                    // empty channel is written as zero bytes of m_nRowLength, so each pass file
                    // holds four equal-length blocks.
                    for (int i = 0; i < m_imageDataArray.Length; i++)
                    {
                        if (m_imageDataArray[i] != null && m_imageDataArray[i].Length != 0)
                        {
                            ByteArrayToFile(strFileName, m_imageDataArray[i], true);
                        }
                        else
                        {
                            if (emptyRowData == null)
                            {
                                emptyRowData = new byte[m_nRowLength];
                            }
                            ByteArrayToFile(strFileName, emptyRowData, true);
                        }
                    }

                    // Dropping the pass buffers before GC.Collect lets the memory of a finished
                    // pass be reclaimed before the next one arrives.
                    m_imageDataArray = null;
                    emptyRowData = null;

                    GC.Collect();

                    // init isParsed list
                    m_listImageParsed = new List<bool>();

                    for (int i = 0; i < m_nChannelNum; i++)
                    {
                        m_listImageParsed.Add(false);
                    }

                    // Every loader is signalled after the file write and the flag reset, so data
                    // for the next pass lands in a clean state.
                    foreach (ImageLoader imageLoader in m_imageLoaderList)
                    {
                        imageLoader.setPassComplete();
                    }

                    // The final pass resets m_nLoadingCount to 0, which releases the wait loop in
                    // loadImage, and sets LOAD_IMAGE_COMPLETE before the loading/complete event.
                    if (nPassCount == m_nPassNum)
                    {
                        m_imageLoaderList.Clear();
                        m_imageLoaderList = new List<ImageLoader>();

                        GC.Collect();

                        System.Console.WriteLine("m_nLoadingCount = 0");
                        m_nLoadingCount = 0;
                        m_stopwatch.Stop();
                        System.Console.WriteLine("Image load complete - " + m_stopwatch.ElapsedMilliseconds);
                        m_printStatus = PRINT_STATUS.PRINT_STATUS_LOAD_IMAGE_COMPLETE;

                        m_callback("loading", "complete", 0, 0);
                    }
                }

                setDataWritingStatus(false);
            }
        }

        public bool getDataWritingStatus()
        {
            return this.m_isDataWriting;
        }

        public void setDataWritingStatus(bool isWriting)
        {
            this.m_isDataWriting = isWriting;
        }

        /// <summary>
        /// Sends up to the first 16 pass files over USB, reporting send progress, and leaves any
        /// remaining passes to SendData after the print starts. Returns NO_ERROR, ERROR_FILE when a
        /// pass file is missing, or ERROR_SEND when a chunk fails.
        /// </summary>
        private int makeSendData(double dFireStart, int nPrintPassCount, ColorMode colorMode, int nTable, int nDirection, int nCurrentLayer)
        {
            m_stopwatch.Reset();
            m_stopwatch.Start();

            int nChannelNum = m_currentImageData.ImageInformation.ChannelColors.Count;

            // 1 : K(White), 2 : C, 3 : M, 4 : Y
            int inputPos = nChannelNum;
            int outputPos = 0;

            m_callback("send", "start", 0, 0);
            double dTotalSize = 0;

            m_nStartPass = 0;
            int nSendPassCount = m_nPassNum;
            // With more than 16 passes, 1–16 are sent now and m_nStartPass becomes 17; 20 passes
            // leave 17–20 for later.
            if (nSendPassCount > 16)
            {
                nSendPassCount = 16;
                m_nStartPass = nSendPassCount + 1;
            }

            // The first loop sums file sizes in bytes for the progress denominator. A missing file
            // is only logged here; sendPassData reports it in the second loop as ERROR_FILE.
            for (int nPass = 1; nPass <= nSendPassCount; nPass++)
            {
                string sourceFile = m_currentImageData.Image;
                string tmpSourceFile = sourceFile.Substring(0, sourceFile.LastIndexOf("."));
                tmpSourceFile = tmpSourceFile.Remove(tmpSourceFile.Length - 8, 8);
                var folderName = tmpSourceFile.Substring(tmpSourceFile.LastIndexOf("\\"));
                string strFilePath = tmpSourceFile + folderName;

                string strFullPath = strFilePath + "_" + nPass;

                strFullPath += ".dat";
                System.Console.WriteLine("strFilePath = " + strFullPath);
                FileInfo fileInfo = new FileInfo(strFullPath);

                if (fileInfo.Exists)
                {
                    dTotalSize += fileInfo.Length;
                }
                else
                {
                    System.Console.WriteLine("No file");
                }
            }
            System.Console.WriteLine("dTotalSize = " + dTotalSize);

            double dAccSize = 0;


            for (int nPass = 1; nPass <= nSendPassCount; nPass++)
            {
                // A missing file or failed chunk ends the send at once, so later passes are not
                // sent.
                double dSize = sendPassData(nPass);
                // sendPassData returns -1 for a missing file and -ERROR_SEND for a failed send.
                if (dSize == -1)
                {
                    return ERROR_FILE;
                }
                if (dSize == -ERROR_SEND)
                {
                    return ERROR_SEND;
                }

                dAccSize += dSize;
                // sendPassData returns words, so ×4 turns them into bytes before the percentage.
                // Two 1,000,000-byte files give 250,000 words after the first, and 250,000 × 4 ×
                // 100 / 2,000,000 = 50.
                int nProgress = (int)((dAccSize * 4 * 100.0) / dTotalSize);

                m_callback("send", "", (int)dAccSize, nProgress);
            }
            m_callback("send", "complete", 0, 0);

            Thread.Sleep(1);

            m_stopwatch.Stop();
            System.Console.WriteLine("Send Image - " + m_stopwatch.ElapsedMilliseconds);
            
            return NO_ERROR;
        }

        /// <summary>
        /// Sends one color's pass file, chunked like sendPassData. The head number starts at 1 for
        /// a color name containing W (0 otherwise) and grows by one with each chunk sent. Returns
        /// the words sent, -1 for a missing file, or -ERROR_SEND on a failed chunk.
        /// </summary>
        private double sendImageData(string strColor, int nPass)
        {
            double dDataSize = 0;

            int nHeadNumber = 0;
            if (strColor.Contains("W"))
            {
                nHeadNumber = 1;
            }

            string sourceFile = m_currentImageData.Image;
            string tmpSourceFile = sourceFile.Substring(0, sourceFile.LastIndexOf("."));
            tmpSourceFile = tmpSourceFile.Remove(tmpSourceFile.Length - 8, 8);
            var folderName = tmpSourceFile.Substring(tmpSourceFile.LastIndexOf("\\"));
            string strFilePath = tmpSourceFile + folderName;

            // \\running_test_v058_k_val__255__240.bmp
            string strFile = strFilePath + "_" + strColor + ".bmp" + nPass;
            // For base C:\a\job\picture\picture, color K and pass 3, the file read is
            // C:\a\job\picture\picture_K.bmp3.dat.
            string strFullPath = strFile;

            strFullPath += ".dat";
            FileInfo fileInfo = new FileInfo(strFullPath);

            if (fileInfo.Exists)
            {
                FileStream fileStream = File.Open(strFullPath, FileMode.Open, FileAccess.Read, FileShare.Read);
                System.Console.WriteLine("strFilePath = " + strFullPath + "length = " + fileStream.Length);

                // Reads until the whole file is in memory or Read returns 0. If the file shrinks
                // while being read, the tail of the array stays zero.
                int numBytesToRead = (int)fileStream.Length;
                byte[] imageDataArray = new byte[fileStream.Length];
                int nStartIndex = 0;
                while (numBytesToRead > 0)
                {
                    System.Console.WriteLine("numBytesToRead = " + numBytesToRead);
                    // Read may return anything from 0 to numBytesToRead.
                    int nReadCount = fileStream.Read(imageDataArray, nStartIndex, numBytesToRead);

                    // Break when the end of the file is reached.
                    if (nReadCount == 0)
                    {
                        break;
                    }

                    nStartIndex += nReadCount;
                    numBytesToRead -= nReadCount;
                }
                numBytesToRead = imageDataArray.Length;

                // Any 1 to 3 trailing bytes fill the last uint, zero-padded.
                uint[] imageWords = new uint[(imageDataArray.Length + 3) / 4];

                // BlockCopy copies raw bytes, so each word takes its four bytes in machine byte
                // order. On little-endian x86/x64, bytes 01 02 03 04 become 0x04030201, and 1 to 3
                // trailing bytes fill the low end of the last word.
                Buffer.BlockCopy(imageDataArray, 0, imageWords, 0, imageDataArray.Length);

                int index = 0;
                // 0x00fffff4 equals sendData's payload limit of 0x1000000 − 12 header words, so
                // each chunk goes out as one packet.
                int nMaxChunkWords = 0x00fffff4;

                while (index < imageWords.Length)
                {
                    int nChunkWords = nMaxChunkWords;

                    if (index + nMaxChunkWords > imageWords.Length)
                    {
                        nChunkWords = imageWords.Length - index;
                    }

                    uint[] buf = new uint[nChunkWords];
                    Array.Copy(imageWords, index, buf, 0, nChunkWords);

                    index += nChunkWords;

                    FTDI.FT_STATUS ftStatus = sendData(0, buf, SendDataMode.IMAGE, (uint)nHeadNumber);

                    // An aborted chunk is reported and the loop moves on, still counting its words
                    // in dDataSize.
                    if (ftStatus != FTDI.FT_STATUS.FT_OK)
                    {
                        if (ftStatus == FTDI.FT_STATUS.FT_OPERATION_ABORTED) // abort error
                        {
                            m_callback("send", "aborted", 0, 0);
                        }
                        else
                        {
                            m_callback("send", "error", 0, 0);
                            fileStream.Close();
                            return -ERROR_SEND;
                        }
                    }

                    nHeadNumber++;
                    dDataSize += nChunkWords;

                    System.Console.WriteLine("nIndex = " + index + ", nSize = " + nChunkWords + ", imageDataArray.Length = " + imageWords.Length);
                }
                fileStream.Close();
                GC.Collect();
            }
            else
            {
                System.Console.WriteLine("No file : strFilePath = " + strFullPath);
                return -1;
            }

            return dDataSize;
        }

        /// <summary>
        /// Reads one merged pass file and sends it as image packets of at most 0x00fffff4 words.
        /// Returns the number of words sent, -1 if the file is missing, or -ERROR_SEND if a chunk
        /// fails. An aborted transfer is reported but the loop continues with the next chunk.
        /// </summary>
        private double sendPassData(int nPass)
        {
            double dDataSize = 0;

            string sourceFile = m_currentImageData.Image;
            string tmpSourceFile = sourceFile.Substring(0, sourceFile.LastIndexOf("."));
            tmpSourceFile = tmpSourceFile.Remove(tmpSourceFile.Length - 8, 8);
            var folderName = tmpSourceFile.Substring(tmpSourceFile.LastIndexOf("\\"));
            // For C:\a\job\pictureABCDEFGH.png and pass 2 this yields
            // C:\a\job\picture\picture_2.dat, the file imageLoaderCallback filled.
            string strFilePath = tmpSourceFile + folderName + "_" + nPass;

            strFilePath += ".dat";
            System.Console.WriteLine("strFilePath = " + strFilePath);
            FileInfo fileInfo = new FileInfo(strFilePath);

            if (fileInfo.Exists)
            {
                FileStream fileStream = File.Open(strFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                System.Console.WriteLine("strFilePath = " + strFilePath + "length = " + fileStream.Length);

                int numBytesToRead = (int)fileStream.Length;
                byte[] imageDataArray = new byte[fileStream.Length];
                int nStartIndex = 0;
                while (numBytesToRead > 0)
                {
                    System.Console.WriteLine("numBytesToRead = " + numBytesToRead);
                    // Read may return anything from 0 to numBytesToRead.
                    int nReadCount = fileStream.Read(imageDataArray, nStartIndex, numBytesToRead);

                    // Break when the end of the file is reached.
                    if (nReadCount == 0)
                    {
                        break;
                    }

                    nStartIndex += nReadCount;
                    numBytesToRead -= nReadCount;
                }
                numBytesToRead = imageDataArray.Length;

                // The word count rounds up, so 10 bytes become 3 words with the last two bytes
                // zero-padded.
                uint[] imageWords = new uint[(imageDataArray.Length + 3) / 4];

                Buffer.BlockCopy(imageDataArray, 0, imageWords, 0, imageDataArray.Length);

                int index = 0;
                // Same packet-sized chunks as sendImageData; every chunk of a merged pass file is
                // sent with head number 0.
                int nMaxChunkWords = 0x00fffff4;

                while (index < imageWords.Length)
                {
                    int nChunkWords = nMaxChunkWords;

                    if (index + nMaxChunkWords > imageWords.Length)
                    {
                        nChunkWords = imageWords.Length - index;
                    }

                    uint[] buf = new uint[nChunkWords];
                    Array.Copy(imageWords, index, buf, 0, nChunkWords);

                    index += nChunkWords;

                    // FT_OK lets the loop continue; abort is reported but not returned; any other
                    // status closes the file and returns -ERROR_SEND.
                    FTDI.FT_STATUS ftStatus = sendData(0, buf, SendDataMode.IMAGE, 0);

                    if (ftStatus != FTDI.FT_STATUS.FT_OK)
                    {
                        if (ftStatus == FTDI.FT_STATUS.FT_OPERATION_ABORTED) // abort error
                        {
                            m_callback("send", "aborted", 0, 0);
                        }
                        else
                        {
                            m_callback("send", "error", 0, 0);
                            fileStream.Close();
                            return -ERROR_SEND;
                        }
                    }

                    dDataSize += nChunkWords;

                    System.Console.WriteLine("nIndex = " + index + ", nSize = " + nChunkWords + ", imageDataArray.Length = " + imageWords.Length);
                }
                fileStream.Close();
                GC.Collect();
            }
            else
            {
                System.Console.WriteLine("No file : strFilePath = " + strFilePath);
                return -1;
            }

            return dDataSize;
        }

        private void waitPrintEnable()
        {
        }

        /// <summary>
        /// Starts from nValue and ORs in TB1 or TB2 for table 1 or 2, and one direction bit for the
        /// four ConfigIndex directions; other tables or directions add nothing. Table 1 bi-forward
        /// from 0x200 gives 0x200 | 0x1 | 0x4 = 0x205.
        /// </summary>
        private uint getConfigRegister(uint nValue, int nTable, int nDirection) {
            uint uValue = nValue;

            if (nTable == 1) {
                uValue |= (uint)MCB_CONFIG.TB1;
            }
            else if (nTable == 2) {
                uValue |= (uint)MCB_CONFIG.TB2;
            }

            if (nDirection == (int)ConfigIndex.PRINT_DIRECTION_BI_FORWARD) {
                uValue |= (uint)MCB_CONFIG.BI_FORWARD;
            }
            else if (nDirection == (int)ConfigIndex.PRINT_DIRECTION_BI_REVERSE) {
                uValue |= (uint)MCB_CONFIG.BI_REVERSE;
            }
            else if (nDirection == (int)ConfigIndex.PRINT_DIRECTION_UNI_FORWARD_BOTTOM) {
                uValue |= (uint)MCB_CONFIG.UNI_FORWARD;
            }
            else if (nDirection == (int)ConfigIndex.PRINT_DIRECTION_UNI_REVERSE_BOTTOM) {
                uValue |= (uint)MCB_CONFIG.UNI_REVERSE;
            }

            // The two encoder pin bits are added only when nValue is exactly ENCODER; ENCODER
            // combined with other bits gets none.
            if (nValue == (uint)MCB_CONFIG.ENCODER) {
                uValue |= (uint)(MCB_CONFIG.ENCODER_MPGPIN1X | MCB_CONFIG.ENCODER_MPGPIN1Y);
            }
            return uValue;
        }

        /// <summary>
        /// Toggles pause. From PAUSE it sets PRINTING and sends job=resume; from any other status
        /// it sets PAUSE and sends job=pause. The status is overwritten at once, so a
        /// waitingResponse call waiting for another value keeps waiting.
        /// </summary>
        public void pausePrintJobThread() {
            if (m_printStatus == PRINT_STATUS.PRINT_STATUS_PAUSE) {
                m_printStatus = PRINT_STATUS.PRINT_STATUS_PRINTING;
                restartPrint();
            }
            else {
                m_printStatus = PRINT_STATUS.PRINT_STATUS_PAUSE;
                pausePrint();
            }
        }

        public void stopPrintJobThread()
        {
            stopPrint();
        }

        public void setJobList(List<ImageData> listImageData) {
            m_listImageData = listImageData;
        }

        /// <summary>
        /// Runs each job in m_listImageData in order. It derives the size, mode, resolution, pass
        /// layout, feed and direction into instance fields, then prints the copies through
        /// motionTable1. Cancel mode 0 after a job ends the list. The status and the done or error
        /// event after the loop come from the last job run, and that job's working folder is
        /// deleted if it was a direct print.
        /// </summary>
        public void startPrintJob() {
            int nResult = NO_ERROR;

            m_nJobCount = 0;
            m_nJobNum = m_listImageData.Count;

            m_nCancelMode = -1;

            foreach (ImageData imageData in m_listImageData) {
                m_callback("job", "", m_nJobCount, 0);

                m_currentImageData = imageData;

                int nResolutionX = 0;
                int nResolutionY = 0;
                // Unidirection일때 cDpi 반대 방향 윗쪽 Head - Dpi, 아랫쪽 Head - cDpi
                if (imageData.ImageInformation.XCDpi != 0 && imageData.ImageInformation.YCDpi != 0)
                {
                    nResolutionX = imageData.ImageInformation.XCDpi;
                    nResolutionY = imageData.ImageInformation.YCDpi;
                }
                else if (imageData.ImageInformation.XWDpi != 0 && imageData.ImageInformation.YWDpi != 0)
                {
                    nResolutionX = imageData.ImageInformation.XWDpi;
                    nResolutionY = imageData.ImageInformation.YWDpi;
                }

                // Image size in mm rounded to 3 decimals: 2400 px at 600 dpi gives 101.6. The X
                // value feeds the motion window in printJob.
                double dWidth = Math.Round(calcMmFromPixel(imageData.ImageInformation.Xpixel, nResolutionX) * 1000) / 1000;
                double dHeight = Math.Round(calcMmFromPixel(imageData.ImageInformation.Ypixel, nResolutionY) * 1000) / 1000;
                m_dWidth = dWidth;
                m_dHeight = dHeight;

                m_nCopyNum = imageData.Copy;

                switch (imageData.PrintMode)
                {
                    case "All":
                        m_nPrintMode = 0;
                        break;
                    case "Color":
                        m_nPrintMode = 1;
                        break;
                    case "White":
                        m_nPrintMode = 2;
                        break;
                    case "Layer M1":
                        m_nPrintMode = 3;
                        break;
                    case "Layer M2":
                        m_nPrintMode = 4;
                        break;

                    default:
                        m_nPrintMode = 0;
                        break;
                }

                m_nLayerColor = imageData.LayerColor;
                m_nLayerWhite = imageData.LayerWhite;

                m_dMarginLeft = imageData.LeftMargin;
                m_dMarginTop = imageData.TopMargin;

                m_dResolutionX = nResolutionX;
                m_dResolutionY = nResolutionY;
                // Same pass layout as loadImage; a Y resolution below 300 makes m_nPass 0 and the
                // division below throw.
                m_nPass = (int)m_dResolutionY / HEAD_DPI;
                System.Console.WriteLine("m_nPass = " + m_nPass);

                // 노즐간 Pixel 간격 (Unidirection일때는 반대 방향)
                m_dDotDistanceX = Math.Round((INCH / m_dResolutionX) * 10000000) / 10000000;
                m_dDotDistanceY = Math.Round((INCH / m_dResolutionY) * 10000000) / 10000000;
                System.Console.WriteLine("m_dDotDistanceX = " + m_dDotDistanceX);
                System.Console.WriteLine("m_dDotDistanceY = " + m_dDotDistanceY);
                double nozzlesPerPass = NOZZLES / m_nPass;

                // 딱 맞춰 True 일때 생기던 소숫점 오차 때문에, 혹시나해서 MaxNozzle 보다 제작사 스펙상 딱 맞춰 True가 되면 1개 뺌
                // ex. 12pass 프린팅 하다가 2pass 더해질 경우
                if ((m_nPass * nozzlesPerPass) + 1 > NOZZLES)
                    --nozzlesPerPass;

                m_dUsedNozzle = (m_nPass * nozzlesPerPass) + 1;        // 320, 319, 318, 320 @over50mm, 320 @under50mm
                System.Console.WriteLine("m_dUsedNozzle = " + m_dUsedNozzle);

                // Maintenance feed correction per pass count. For other counts m_dFeedingAdjust
                // keeps its earlier value.
                switch (m_nPass)
                {
                    case 2:
                        m_dFeedingAdjust = m_maintenance.headOffsetParameters.FAum600;
                        break;
                    case 4:
                        m_dFeedingAdjust = m_maintenance.headOffsetParameters.FAum1200;
                        break;
                    case 6:
                        m_dFeedingAdjust = m_maintenance.headOffsetParameters.FAum1800;
                        break;
                    case 8:
                        m_dFeedingAdjust = m_maintenance.headOffsetParameters.FAum2400;
                        break;
                    default:
                        break;
                }

                // At any X dpi other than 600 or 1200, m_fBiOffset keeps its earlier value.
                if (m_dResolutionX == 600.0)
                {
                    m_fBiOffset = m_maintenance.headOffsetParameters.BiOffset600;
                }
                else if (m_dResolutionX == 1200.0)
                {
                    m_fBiOffset = m_maintenance.headOffsetParameters.BiOffset1200;
                }

                // Feed per pass in mm rounded to 3 decimals: at 1200 dpi, 317 × 0.0211667 =
                // 6.7098, which with a zero adjustment becomes 6.710.
                m_dYFeeding = Math.Round(((m_dUsedNozzle * m_dDotDistanceY) + m_dFeedingAdjust) * 1000) / 1000;
                System.Console.WriteLine("m_dYFeeding = " + m_dYFeeding);

                // getPassNum depends on the mode, nozzle count, pass layout and dot pitch set
                // above, so it must stay after them.
                m_nPassNum = getPassNum();
                System.Console.WriteLine("m_nPassNum = " + m_nPassNum);

                // Bi starts as BI_FORWARD. Unknown text keeps m_nDirection from the previous job,
                // or 0 (BI_FORWARD) for the first.
                switch (imageData.PrintDirection)
                {
                    case "Bi":
                        m_nDirection = (int)ConfigIndex.PRINT_DIRECTION_BI_FORWARD;
                        break;
                    case "Uni F":
                        m_nDirection = (int)ConfigIndex.PRINT_DIRECTION_UNI_FORWARD_BOTTOM;
                        break;
                    case "Uni R":
                        m_nDirection = (int)ConfigIndex.PRINT_DIRECTION_UNI_REVERSE_BOTTOM;
                        break;
                    default:
                        break;
                }

                m_nTableMode = 1;

                nResult = motionTable1();

                // Cancel mode 0 stops the job list without the finish event for this job and
                // resets the mode to -1.
                if (m_nCancelMode == 0)
                {
                    m_nCancelMode = -1;

                    m_callback("job", "cancel", 0, 0);
                    m_isLoaded = false;

                    break;
                }

                m_nJobCount++;
                m_callback("job", "finish", 0, 0);
                m_isLoaded = false;

            }

            // nResult holds the result of the last job run; NO_ERROR ends with STOP and a done
            // event, each error code with STOP and its message.
            switch (nResult)
            {
                case NO_ERROR:
                    m_printStatus = PRINT_STATUS.PRINT_STATUS_STOP;
                    Console.WriteLine("PRINT_STATUS.PRINT_STATUS_STOP");
                    m_isLoaded = false;
                    m_callback("done", "", 0, 0);
                    break;
                case ERROR_USB:
                    m_printStatus = PRINT_STATUS.PRINT_STATUS_STOP;
                    m_callback("error", "Print job failed. (USB Error)", 0, 0);
                    m_isLoaded = false;
                    break;
                case ERROR_FILE:
                    m_printStatus = PRINT_STATUS.PRINT_STATUS_STOP;
                    m_callback("error", "Print job failed. (File Error)", 0, 0);
                    m_isLoaded = false;
                    break;
                case ERROR_SEND:
                    m_printStatus = PRINT_STATUS.PRINT_STATUS_STOP;
                    m_callback("error", "Print job failed. (Data Send Error)", 0, 0);
                    m_isLoaded = false;
                    break;
                case ERROR_MCB:
                    m_printStatus = PRINT_STATUS.PRINT_STATUS_STOP;
                    m_callback("error", "Print job failed. (MCB Command Error)", 0, 0);
                    m_isLoaded = false;
                    break;
                case ERROR_ISB:
                    m_printStatus = PRINT_STATUS.PRINT_STATUS_STOP;
                    m_callback("error", "Print job failed. (ISB Command Error)", 0, 0);
                    m_isLoaded = false;
                    break;
                case ERROR_TIMEOUT:
                    m_printStatus = PRINT_STATUS.PRINT_STATUS_STOP;
                    m_callback("error", "Print job failed. (Command Timeout)", 0, 0);
                    m_isLoaded = false;
                    break;
                case ERROR_CAPPING:
                    m_printStatus = PRINT_STATUS.PRINT_STATUS_STOP;
                    m_callback("error", "Print job failed. (Capping Down Error)", 0, 0);
                    m_isLoaded = false;
                    break;
                default:
                    break;
            }

            // Deletes the folder that holds the pass files: for C:\a\job\pictureABCDEFGH.png it
            // removes C:\a\job\picture with everything in it.
            if (m_currentImageData.IsDirectPrint) {
                string sourceFile = m_currentImageData.Image;
                string tmpSourceFile = sourceFile.Substring(0, sourceFile.LastIndexOf("."));
                Console.WriteLine("delete : " + tmpSourceFile);
                tmpSourceFile = tmpSourceFile.Remove(tmpSourceFile.Length - 8, 8);
                DirectoryInfo directoryInfo = new DirectoryInfo(tmpSourceFile);

                if (directoryInfo.Exists)
                {
                    directoryInfo.Delete(true);
                }
            }
        }

        /// <summary>
        /// Sets STOP and sends job=pause. The board's pause reply then finds STOP and moves the
        /// status to CANCEL1 in messageCallback, which starts the cancel sequence that ends with
        /// job=stop.
        /// </summary>
        private void stopPrint()
        {
            m_printStatus = PRINT_STATUS.PRINT_STATUS_STOP;
            m_socketServer.makeMessage("0", "WASABI", "0", "print", new List<string>() { "job=pause" });
        }

        private void pausePrint()
        {
            m_socketServer.makeMessage("0", "WASABI", "0", "print", new List<string>() { "job=pause" });
        }

        private void restartPrint()
        {
            m_socketServer.makeMessage("0", "WASABI", "0", "print", new List<string>() { "job=resume" });
        }

        public void setStatus(PRINT_STATUS status)
        {
            m_printStatus = status;
        }

        public PRINT_STATUS getStatus()
        {
            return this.m_printStatus;
        }

        /// <summary>
        /// True when any channel name of the current image contains W, for example K, C, M, Y, W.
        /// </summary>
        private bool hasWhiteData()
        {
            foreach (string strColor in m_currentImageData.ImageInformation.ChannelColors)
            {
                if (strColor.IndexOf("W") >= 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Prints copies 1 to m_nCopyNum of the current job, one printJob call per copy, or per
        /// layer in mode 3. The loop stops when the status is STOP at the top of an iteration, on
        /// cancel mode 0, or on the first non-zero printJob result. The status must be something
        /// other than STOP on entry, or nothing prints.
        /// </summary>
        public int motionTable1() {
			int nResult = NO_ERROR;
						
			int nLayerCount = 0;
			m_nCopyCount = 1;
            m_nLayerCount = 1;
            
            while (m_nCopyCount <= m_nCopyNum) {
                if ((m_printStatus == PRINT_STATUS.PRINT_STATUS_STOP))
                {
                    break;
                }
                m_callback("copy", "", m_nCopyCount, 0);
                if (m_nPrintMode == 3)
                {
                    // Layer trace with 2 white and 3 color layers: nLayerTot is 5; layers 0 and 1
                    // print white and 2, 3 and 4 print color, and layer 4 ends the copy. The
                    // running nLayerCount keeps counting across copies, and the modulo restarts
                    // each copy at 0.
                    int nLayerTot = m_nLayerColor + m_nLayerWhite;

                    // W M W M W M W #(=nLayerColor 4) M1 W M2 W M W M W
                    int nCurrentLayer = nLayerCount % nLayerTot;

                    // White layers come first in each copy; color layers report their number
                    // counted from the first color layer.
                    if (nCurrentLayer < m_nLayerWhite)
                        {
                        m_callback("layer", "", nCurrentLayer, 0);
                        nResult = printJob(1, ColorMode.PRINT_MODE_WHITE, nCurrentLayer);
                    }
                    else
                    {
                        m_callback("layer", "", m_nLayerWhite, nCurrentLayer - m_nLayerWhite);
                        nResult = printJob(1, ColorMode.PRINT_MODE_COLOR, nCurrentLayer);
                    }

                    // Cancel mode 1 skips to the next copy: with nLayerTot 5 and nCurrentLayer 1,
                    // nLayerCount grows by 3 and then by 1, landing on the next multiple of 5,
                    // which is layer 0 of the next copy.
                    if (m_nCancelMode == 1)
                    {
                        m_nCancelMode = -1;
                        nLayerCount += (nLayerTot - nCurrentLayer - 1);
                        m_nLayerCount = 1;
                        m_nCopyCount++;

                        m_callback("layer", "", 0, 0);
                    }
                    else if (nCurrentLayer == (nLayerTot - 1))
                    {
                        m_nLayerCount = 1;
                        m_nCopyCount++;

                        m_callback("layer", "", 0, 0);
                    }
                    else
                    {
                        m_nLayerCount++;
                    }

                    nLayerCount++;

                }
                else if (m_nPrintMode == 0)
                {
                    // All mode prints color and white together when the image has a white channel,
                    // and color alone otherwise.
                    if (hasWhiteData())
                    {
                        nResult = printJob(1, ColorMode.PRINT_MODE_COLOR_WHITE, 0);
                    }
                    else
                    {
                        nResult = printJob(1, ColorMode.PRINT_MODE_COLOR, 0);
                    }
                    m_nCopyCount++;
                }
                else if (m_nPrintMode == 1)
                {
                    nResult = printJob(1, ColorMode.PRINT_MODE_COLOR, 0);
                    m_nCopyCount++;
                }
                else if (m_nPrintMode == 2)
                {
                    nResult = printJob(1, ColorMode.PRINT_MODE_WHITE, 0);
                    m_nCopyCount++;
                }

                // Mode 0 leaves the loop. Mode 1 is cleared here, so it affects just the copy it
                // interrupted.
                if (m_nCancelMode == 0)
                {
                    break;
                }
                else if (m_nCancelMode == 1)
                {
                    m_nCancelMode = -1;
                }

                if (nResult != NO_ERROR)
                {
                    return nResult;
                }

            }

            return nResult;
        }
        
        /// <summary>
        /// Prints one copy or layer. It opens USB and works out motion limits and speeds. With
        /// Setting.motionEnable it then runs the set handshake, sends pass data, starts the print
        /// and waits with no time limit for the end report. A failed send or missed reply restarts
        /// the whole handshake, for up to three attempts, before it returns ERROR_MCB or
        /// ERROR_TIMEOUT. With motion disabled it returns NO_ERROR and sends nothing.
        /// </summary>
        private int printJob(int nTable, ColorMode colorMode, int nCurrentLayer) {
            if (!openUSB(false))
            {
                m_mainWindow.messagePopup("USB open Error", "Please reboot device and try again.");
                return ERROR_USB;
            }

            m_nTable = nTable;
            int nResult = NO_ERROR;
            
			Console.WriteLine("m_machineInfo.getTopOffset() = " + m_machineInfo.getTopOffset());

			Stopwatch watch = new Stopwatch();
			watch.Reset();
			watch.Start();

			double dYdelayStart = 0.0;
            double dYdelayEnd = 0.0;
            
            // 노즐이 원점에서 Y-Motor Axis Center에 있는 노즐 까지 길이
            // 노즐 잉크 분사 시작 위치 = Y_START + CN - LN (80.0 = 100.0 - 20.0)
            double dYline = m_dYFeeding + m_machineInfo.getTopOffset() + 18.0;

            // These defaults apply when XCDpi or YCDpi matches none of the cases below: 600-fast X
            // acceleration with 1200-fast X velocity, and default Y values.
            double dXacc = X_ACC_600_FAST;
            double dXvel = X_VEL_1200_FAST;
            double dYacc = Y_ACC_DEFAULT;
            double dYvel = Y_VEL_DEFAULT;

            double dCarriageArea = CARRIAGE_WIDTH;
            double dTable1Xstart = 0.0;
            double dTable1Xend = 0.0;
            double dTable1Ystart = 0.0;

			// Fire start in mm, the table start plus the left margin and the mechanical X offset,
			// for example 79 + 10 + 0 = 89.
			double dStartPos = TABLE1_X_START + m_dMarginLeft + m_maintenance.headOffsetParameters.MechanicalOffsetX1;
			string strTable = "b" + nTable;

            // Chosen from the color X dpi, so a white-only image whose XCDpi is 0 keeps the
            // default X acceleration and velocity.
            switch (m_currentImageData.ImageInformation.XCDpi)
            {
                case 600:
                    if (m_dWidth + X_WIDTH_MIN < X_WIDTH_MIN)
                    {
                        m_dSafetyArea = ((X_WIDTH_MIN - m_dWidth) - X_WIDTH_MIN) / 2.0;
                    }
                    else
                    {
                        m_dSafetyArea = 0.0;
                    }

                    if (m_setting.SlowMode) {
                        dXacc = X_ACC_600_SLOW;
                        dXvel = X_VEL_600_SLOW;
                    }
                    else {
                        dXacc = X_ACC_600_FAST;
                        dXvel = X_VEL_600_FAST;
                    }
                    break;
                case 1200:
                    if (m_dWidth + X_WIDTH_MIN < X_WIDTH_MIN)
                    {
                        m_dSafetyArea = ((X_WIDTH_MIN - m_dWidth) - X_WIDTH_MIN) / 2.0;
                    }
                    else
                    {
                        m_dSafetyArea = 0.0;
                    }

                    if (m_setting.SlowMode) {
                        dXacc = X_ACC_1200_SLOW;
                        dXvel = X_VEL_1200_SLOW;
                    }
                    else {
                        dXacc = X_ACC_1200_FAST;
                        dXvel = X_VEL_1200_FAST;
                    }
                    break;
                default:
                    break;
            }
            
            // Y speed falls as Y resolution rises; an unlisted YCDpi, including 0 for a white-only
            // image, keeps the default.
            switch (m_currentImageData.ImageInformation.YCDpi)
            {
                case 300:
                case 600:
                    dYacc = Y_ACC_FAST;
                    dYvel = Y_VEL_FAST;
                    break;
                case 1200:
                    dYacc = Y_ACC_DEFAULT;
                    dYvel = Y_VEL_DEFAULT;
                    break;
                case 1800:
                    dYacc = Y_ACC_SLOW;
                    dYvel = Y_VEL_SLOW;
                    break;
                case 2400:
                    dYacc = Y_ACC_MIN;
                    dYvel = Y_VEL_MIN;
                    break;
                default:
                    break;
            }

            double dXmargin = 20.0;

            // m_dXPos는 프린터 0점 기준
            // TABLE1_X_START(테이블 물리적 좌표) + m_dMarginLeft(마진을 더해줘야 실제 테이블 시작 위치가 됨)
            // X = 이미지 넓이 왼쪽 감속 끝 부분
            dTable1Xstart = TABLE1_X_START + m_dMarginLeft - dCarriageArea - dXacc - m_dSafetyArea - CARRIAGE_X_SAFETY_AREA + m_machineInfo.getLeftOffset() + dXmargin;
            // X travel window in mm traced at 600 dpi fast with a 10 mm margin, 101.6 mm width,
            // and zero safety area and left offset: start = 79 + 10 − 27.093 − 20 + 20 = 61.907,
            // end = 79 + 10 + 101.6 + 20 + 20 = 230.6. The acceleration value serves as a run-up
            // length on each side.
            dTable1Xend = TABLE1_X_START + m_dMarginLeft + m_dWidth + dXacc + m_dSafetyArea + CARRIAGE_X_SAFETY_AREA + m_machineInfo.getLeftOffset() + dXmargin;

            Console.WriteLine("dTable1Xstart = " + dTable1Xstart);
            Console.WriteLine("TABLE1_X_START = " + TABLE1_X_START);
            Console.WriteLine("m_dMarginLeft = " + m_dMarginLeft);
            Console.WriteLine("dCarriageArea = " + dCarriageArea);
            Console.WriteLine("dXacc = " + dXacc);
            Console.WriteLine("m_dSafetyArea = " + m_dSafetyArea);
            Console.WriteLine("dTable1Xend = " + dTable1Xend);
            // These values are sent as x_start and x_end. Bidirectional printing uses the fixed
            // values 20 and 280; uni forward ends at the window end and uni reverse starts at the
            // window start. For a table other than 1 both stay 0.
            if (nTable == 1)
            {
                switch (m_nDirection)
                {
                    case (int)ConfigIndex.PRINT_DIRECTION_BI_FORWARD:
                    case (int)ConfigIndex.PRINT_DIRECTION_BI_REVERSE:
                        {
                            dYdelayStart = 20.0;
                            dYdelayEnd = 280.0;
                        }
                        break;
                    case (int)ConfigIndex.PRINT_DIRECTION_UNI_FORWARD_BOTTOM:
                        {
                            dYdelayStart = 20.0;
                            dYdelayEnd = dTable1Xend;
                        }
                        break;
                    case (int)ConfigIndex.PRINT_DIRECTION_UNI_REVERSE_BOTTOM:
                        {
                            dYdelayStart = dTable1Xstart;
                            dYdelayEnd = 280.0;
                        }
                        break;
                    default:
                        break;
                }

            }
            
            if (nResult != NO_ERROR)
            {
                m_callback("send", "error", 0, 0);
                return nResult;
            }
            
            // Data Send 3 times
            int nTryCount = 3;
            // nTryCount counts whole handshake attempts. Each failure decrements it, and the
            // continue restarts from START, so a retry re-sends every set message in order.
            bool isSuccess = false;

			if (m_setting.motionEnable) {
				// dYline, sent as y_start, becomes the feed per pass + top offset + 18 + top
				// margin, for example 6.710 + 0 + 18 + 5 = 29.71.
				dYline += m_dMarginTop;

				string strPrintMode = "";

				switch (m_nDirection) {
					case (int)ConfigIndex.PRINT_DIRECTION_BI_FORWARD:
						strPrintMode = "bi_forward";
						break;
					case (int)ConfigIndex.PRINT_DIRECTION_BI_REVERSE:
						strPrintMode = "bi_reverse";
						break;
					case (int)ConfigIndex.PRINT_DIRECTION_UNI_FORWARD_BOTTOM:
						strPrintMode = "uni_forward";
						break;
					case (int)ConfigIndex.PRINT_DIRECTION_UNI_REVERSE_BOTTOM:
						strPrintMode = "uni_reverse";
						break;
					default:
						break;
				}

				string strTableMode = "";
				switch (m_nTableMode) {
					case 0:
						strTableMode = "0";
						break;
					case 1:
						strTableMode = "1";
						break;
					case 2:
						strTableMode = "2";
						break;
					case 3:
						strTableMode = "3";
						break;
					default:
						break;
				}

				// 인쇄만
				// 인쇄 + 흰잉크 인쇄
				// 흰잉크 인쇄만
				// 흰잉크 2개층 인쇄

				string strLayerMode = "";
				switch (m_nPrintMode) {
					case 0:
                    case 1:
                    case 2:
                        strLayerMode = "0";
						break;
					case 3:
                        strLayerMode = "1";
						break;
                    case 4:
                        strLayerMode = "2";
                        break;
					default:
						break;
				}

                // In layer mode, 2 white + 3 color on layer 2 leaves 3. Outside layer mode
                // m_nLayerCount stays 1, so the value is LayerWhite + LayerColor − 1, clamped at
                // 0.
                int nRemainLayer = m_nLayerWhite + m_nLayerColor - m_nLayerCount;

                if (nRemainLayer < 0)
                {
                    nRemainLayer = 0;
                }
                // m_nCopyCount is the copy being printed, so copy 2 of 3 leaves 1 and the last
                // copy leaves 0.
                int nRemainCopy = m_nCopyNum - m_nCopyCount;


                Console.WriteLine("m_nLayerWhite = " + m_nLayerWhite + ", m_nLayerColor = " + m_nLayerColor + ", m_nLayerCount = " + m_nLayerCount);
                Console.WriteLine("m_nCopyNum = " + m_nCopyNum + ", m_nCopyCount = " + m_nCopyCount);
                Console.WriteLine("nRemainLayer = " + nRemainLayer + ", nRemainCopy = " + nRemainCopy);
                // 흰잉크 2개층 인쇄

                if (m_nPrintMode == 4)
                {
                    // In mode 4 the copy value becomes a flag: 0 only when neither copies nor
                    // layers remain, otherwise 1.
                    if (nRemainCopy == 0 && nRemainLayer == 0)
                    {
                        nRemainCopy = 0;
                    }
                    else
                    {
                        nRemainCopy = 1;
                    }
                }
                
                Console.WriteLine("nRemainCopy = " + nRemainCopy);

                while (nTryCount > 0)
                {
                    #region Head Channel Set

                    // Each attempt starts the handshake at START; the board's first set reply
                    // moves it to SET1.
                    m_printStatus = PRINT_STATUS.PRINT_STATUS_START;

                    // From this block printJob reads the row-offset words 0–3 and 40–43, for the
                    // row distance and the offset message.
                    uint[] dataArray = setConfigData(dStartPos, m_nPassNum, colorMode, nTable, m_nDirection);

                    double dUnitStepResol = INCH / m_dResolutionX;
                    
                    int nForwardOffset = 0;
                    int nReverseOffset = 0;
                    if (m_dResolutionX == 600.0)
                    {
                        nForwardOffset = m_maintenance.headOffsetParameters.XoffsetH1_600_forward_dot;
                        nReverseOffset = m_maintenance.headOffsetParameters.XoffsetH4_600_reverse_dot;
                    }
                    else if (m_dResolutionX == 1200.0)
                    {
                        nForwardOffset = m_maintenance.headOffsetParameters.XoffsetH1_1200_forward_dot;
                        nReverseOffset = m_maintenance.headOffsetParameters.XoffsetH4_1200_reverse_dot;
                    }

                    // Same as config word 83: with zero offsets at 600 dpi, max(197, 197) + 500 =
                    // 697.
                    uint rowDistance1 = dataArray[3] - dataArray[0];
                    uint rowDistance2 = dataArray[40] - dataArray[43];
                    uint rowDistance = rowDistance1;

                    if (rowDistance < rowDistance2)
                    {
                        rowDistance = rowDistance2;
                    }
                    rowDistance += 500;

                    int nWidthDummy = (int)Math.Ceiling(m_currentImageData.ImageInformation.Xpixel / 32.0) * 32;
                    // Same formulas as config words 90 and 91, computed as int: 1852 and 4502 for
                    // an 89 mm start and a 2400-dot width at 600 dpi.
                    int nForwardStartPos = (int)(dStartPos / dUnitStepResol + nForwardOffset) - 250;
                    int nReverseStartPos = (int)((dStartPos + m_fBiOffset) / dUnitStepResol + nWidthDummy + nReverseOffset);

                    // bi_offset is sent as 0, while m_fBiOffset is already folded into rspos.
                    isSuccess = m_socketServer.makeMessage("0", "WASABI", "0", "set", 
                        new List<string>() { "xrowdis=" + rowDistance, 
                                    "xdotnum=" + nWidthDummy, 
                                    "ydotnum=" + m_nPassNum * NOZZLES, 
                                    "fspos=" + nForwardStartPos, 
                                    "rspos=" + nReverseStartPos,                              
                                    "xdpi=" + m_dResolutionX, 
                                    "bi_offset=" + 0 });
                    if (!isSuccess)
                    {
                        nTryCount--;

                        if (nTryCount > 0)
                        {
                            Console.WriteLine("Retry Set Acc1 - " + nTryCount);
                            m_callback("job_log", "[SW] Retry Acc1 - " + nTryCount, 0, 0);
                            Thread.Sleep(1000);

                            continue;
                        }
                        else
                        {
                            return ERROR_MCB;
                        }
                    }
                    // SET1 is in waitingResponse's 300-check group, so about 3 s pass before a
                    // retry.
                    isSuccess = waitingResponse(PRINT_STATUS.PRINT_STATUS_SET1);
                    if (!isSuccess)
                    {
                        nTryCount--;

                        if (nTryCount > 0)
                        {
                            Console.WriteLine("Retry Set Acc2 - " + nTryCount);
                            m_callback("job_log", "[SW] Retry Acc2 - " + nTryCount, 0, 0);
                            Thread.Sleep(1000);
                            continue;
                        }
                        else
                        {
                            return ERROR_MCB;
                        }
                    }

                    // Unlike config words 96–99, all four zones here come from SPIT_ZONE_A to D:
                    // at 600 dpi 1228, 6188, 7086 and 12047.
                    isSuccess = m_socketServer.makeMessage("0", "WASABI", "0", "set",
                        new List<string>() { "spit_zone_1=" + (uint)(SPIT_ZONE_A / dUnitStepResol), 
                                    "spit_zone_2=" + (uint)(SPIT_ZONE_B / dUnitStepResol), 
                                    "spit_zone_3=" + (uint)(SPIT_ZONE_C / dUnitStepResol), 
                                    "spit_zone_4=" + (uint)(SPIT_ZONE_D / dUnitStepResol) });

                    if (!isSuccess)
                    {
                        nTryCount--;

                        if (nTryCount > 0)
                        {
                            Console.WriteLine("Retry Set Acc1 - " + nTryCount);
                            m_callback("job_log", "[SW] Retry Acc1 - " + nTryCount, 0, 0);
                            Thread.Sleep(1000);

                            continue;
                        }
                        else
                        {
                            return ERROR_MCB;
                        }
                    }
                    isSuccess = waitingResponse(PRINT_STATUS.PRINT_STATUS_SET2);
                    if (!isSuccess)
                    {
                        nTryCount--;

                        if (nTryCount > 0)
                        {
                            Console.WriteLine("Retry Set Acc2 - " + nTryCount);
                            m_callback("job_log", "[SW] Retry Acc2 - " + nTryCount, 0, 0);
                            Thread.Sleep(1000);
                            continue;
                        }
                        else
                        {
                            return ERROR_MCB;
                        }
                    }

                    // With zero offsets at 600 dpi this is "250_303_393_447_687_633_543_490":
                    // forward rows, then reverse rows.
                    string offsetStr = dataArray[0] + "_" + dataArray[1] + "_" + dataArray[2] + "_" + dataArray[3]
                        + "_" + dataArray[40] + "_" + dataArray[41] + "_" + dataArray[42] + "_" + dataArray[43];

                    isSuccess = m_socketServer.makeMessage("0", "WASABI", "0", "set", new List<string>() { "head=" + (int)HEADS.HEAD, "row_num=" + (int)HeadIndex.HEAD_END, "offset=" + offsetStr });

                    if (!isSuccess)
                    {
                        nTryCount--;

                        if (nTryCount > 0)
                        {
                            Console.WriteLine("Retry Set Acc1 - " + nTryCount);
                            m_callback("job_log", "[SW] Retry Acc1 - " + nTryCount, 0, 0);
                            Thread.Sleep(1000);

                            continue;
                        }
                        else
                        {
                            return ERROR_MCB;
                        }
                    }
                    isSuccess = waitingResponse(PRINT_STATUS.PRINT_STATUS_SET3);
                    if (!isSuccess)
                    {
                        nTryCount--;

                        if (nTryCount > 0)
                        {
                            Console.WriteLine("Retry Set Acc2 - " + nTryCount);
                            m_callback("job_log", "[SW] Retry Acc2 - " + nTryCount, 0, 0);
                            Thread.Sleep(1000);
                            continue;
                        }
                        else
                        {
                            return ERROR_MCB;
                        }
                    }

                    // Deceleration is sent equal to acceleration on both axes.
                    isSuccess = m_socketServer.makeMessage("0", "WASABI", "0", "set",
                        new List<string>() { "x_acc=" + dXacc,
                                 "x_dec=" + dXacc,
                                 "x_vel=" + dXvel,
                                 "y_acc=" + dYacc,
                                 "y_dec=" + dYacc,
                                 "y_vel=" + dYvel });

                    if (!isSuccess)
                    {
                        nTryCount--;

                        if (nTryCount > 0)
                        {
                            Console.WriteLine("Retry Set Acc1 - " + nTryCount);
                            m_callback("job_log", "[SW] Retry Acc1 - " + nTryCount, 0, 0);
                            Thread.Sleep(1000);

                            continue;
                        }
                        else
                        {
                            return ERROR_MCB;
                        }
                    }
                    m_callback("job_log", "[MCB] Send : Set Acc Dec Velocity", 0, 0);
                    m_callback("job_log", "[MCB] Send : Xacc : " + dXacc, 0, 0);
                    m_callback("job_log", "[MCB] Send : Xdec : " + dXacc, 0, 0);
                    m_callback("job_log", "[MCB] Send : Xvel : " + dXvel, 0, 0);
                    m_callback("job_log", "[MCB] Send : Yacc : " + dYacc, 0, 0);
                    m_callback("job_log", "[MCB] Send : Yacc : " + dYacc, 0, 0);
                    m_callback("job_log", "[MCB] Send : Yvel : " + dYvel, 0, 0);

                    isSuccess = waitingResponse(PRINT_STATUS.PRINT_STATUS_SET4);
                    if (!isSuccess)
                    {
                        nTryCount--;

                        if (nTryCount > 0)
                        {
                            Console.WriteLine("Retry Set Acc2 - " + nTryCount);
                            m_callback("job_log", "[SW] Retry Acc2 - " + nTryCount, 0, 0);
                            Thread.Sleep(1000);
                            continue;
                        }
                        else
                        {
                            return ERROR_MCB;
                        }
                    }

                    // Job parameters; the window values go out as x_start and x_end, y_start is
                    // dYline and y_r is the feed per pass.
                    isSuccess = m_socketServer.makeMessage("0", "WASABI", "0", "set",
                        new List<string>() {
                            "x_start=" + dYdelayStart,
                            "x_end=" + dYdelayEnd,
                            "y_start=" + dYline,
                            "pass_num=" + m_nPassNum,
                            "y_r=" + m_dYFeeding,
                            "layer=" + nRemainLayer,
                            "copy=" + nRemainCopy,
                            "print_mode=" + strPrintMode,
                            "table_mode=" + strTableMode,
                            "layer_mode=" + strLayerMode,
                            "job_num=000000"});

                    if (!isSuccess)
                    {
                        nTryCount--;

                        if (nTryCount > 0)
                        {
                            Console.WriteLine("Retry Set data1 - " + nTryCount);
                            m_callback("job_log", "[SW] Retry data1 - " + nTryCount, 0, 0);
                            Thread.Sleep(1000);

                            continue;
                        }
                        else
                        {
                            return ERROR_MCB;
                        }
                    }
                    m_callback("job_log", "[MCB] Send : Set Job Data - dXstart = " + dYdelayStart + ", dXend = " + dYdelayEnd, 0, 0);
                    m_callback("job_log", "[MCB] Send : Xstart : " + dYdelayStart, 0, 0);
                    m_callback("job_log", "[MCB] Send : Xend : " + dYdelayEnd, 0, 0);
                    m_callback("job_log", "[MCB] Send : Ystart : " + dYline, 0, 0);
                    m_callback("job_log", "[MCB] Send : PassNum : " + m_nPassNum, 0, 0);
                    m_callback("job_log", "[MCB] Send : YFeeding : " + m_dYFeeding, 0, 0);
                    m_callback("job_log", "[MCB] Send : RemainLayer : " + nRemainLayer, 0, 0);
                    m_callback("job_log", "[MCB] Send : RemainCopy : " + nRemainCopy, 0, 0);


                    // Unlike the other set steps, a final miss here returns ERROR_TIMEOUT.
                    isSuccess = waitingResponse(PRINT_STATUS.PRINT_STATUS_SET5);
                    if (!isSuccess)
                    {
                        nTryCount--;

                        if (nTryCount > 0)
                        {
                            Console.WriteLine("Retry Set data2 - " + nTryCount);
                            m_callback("job_log", "[SW] Retry data2 - " + nTryCount, 0, 0);
                            Thread.Sleep(1000);
                            continue;
                        }
                        else
                        {
                            return ERROR_TIMEOUT;
                        }
                    }

                    // Resets the displayed pass before the board starts reporting pass_num.
                    m_nPassCount = 1;

                    string strTempFileName = m_currentImageData.ImageInformation.FileName;

                    // Names over 50 characters are cut to their first 50 plus "...", so a
                    // 60-character name is sent as 53 characters.
                    if (strTempFileName.Length > 50)
                    {
                        strTempFileName = strTempFileName.Substring(0, 50) + "...";
                    }

                    isSuccess = m_socketServer.makeMessage("0", "WASABI", "0", "set", 
                        new List<string>() { 
                                    "filename=" + strTempFileName});

                    if (!isSuccess)
                    {
                        nTryCount--;

                        if (nTryCount > 0)
                        {
                            Console.WriteLine("Retry filename1 - " + nTryCount);
                            m_callback("job_log", "[SW] Retry filename1 - " + nTryCount, 0, 0);
                            Thread.Sleep(1000);

                            continue;
                        }
                        else
                        {
                            return ERROR_MCB;
                        }
                    }

                    // SET_FILENAME is outside waitingResponse's 3-second group, so it waits about
                    // 5 s, and on a miss also forces STOP before the retry sets START again.
                    isSuccess = waitingResponse(PRINT_STATUS.PRINT_STATUS_SET_FILENAME);
                    if (!isSuccess)
                    {
                        nTryCount--;

                        if (nTryCount > 0)
                        {
                            Console.WriteLine("Retry filename1 - " + nTryCount);
                            m_callback("job_log", "[SW] Retry filename2 - " + nTryCount, 0, 0);
                            Thread.Sleep(1000);
                            continue;
                        }
                        else
                        {
                            return ERROR_MCB;
                        }
                    }

                    #endregion

                    // With data sending on, the first up to 16 passes must be on the device before
                    // print=start; a send failure closes USB and skips the retry loop.
                    if (m_setting.dataEnable)
                    {
						nResult = makeSendData(dStartPos, m_nPassNum, colorMode, nTable, m_nDirection, nCurrentLayer);
						if (nResult != NO_ERROR)
						{
							closeUSB();
							return nResult;
						}
					}

					// messageCallback moves PRINTING_START to PRINTING on the next set reply.
					m_printStatus = PRINT_STATUS.PRINT_STATUS_PRINTING_START;
                    isSuccess = m_socketServer.makeMessage("0", "WASABI", "0", "print", new List<string>() { "print=start" });
                    if (!isSuccess)
                    {
                        nTryCount--;

                        if (nTryCount > 0)
                        {
                            Console.WriteLine("Retry Start1 - " + nTryCount);
                            m_callback("job_log", "[SW] Retry Start1 - " + nTryCount, 0, 0);
                            Thread.Sleep(1000);

                            continue;
                        }
                        else
                        {
                            return ERROR_MCB;
                        }
                    }

                    // PRINTING is in the 3-second group of waitingResponse.
                    isSuccess = waitingResponse(PRINT_STATUS.PRINT_STATUS_PRINTING);

                    if (!isSuccess)
                    {
                        nTryCount--;

                        if (nTryCount > 0)
                        {
                            Console.WriteLine("Retry Start2 - " + nTryCount);
                            m_callback("job_log", "[SW] Retry Start2 - " + nTryCount, 0, 0);
                            Thread.Sleep(1000);
                            continue;
                        }
                        else
                        {
                            return ERROR_MCB;
                        }
                    }

                    m_callback("job_log", "[MCB] Send : Motion Start", 0, 0);

                    // Remaining passes are handed to SendData, which needs the USB device to stay
                    // open; without pending passes USB is closed now.
                    if (m_nStartPass > 0)
                    {
                        Console.WriteLine("m_nStartPass > 0");
                        int nPrintStartPass = m_nStartPass;
                        int nPrintPassCount = m_nPassNum;

                        m_sendData = new SendData(m_currentImageData, nPrintStartPass, nPrintPassCount, m_nPrintMode);
                        m_sendData.setCallback(new onSendData(sendDataCallback));
                        m_sendData.startSendDataThread();
                        m_nStartPass = 0;
                    }
                    else
                    {
                        closeUSB();
                    }

                    // A full successful attempt sets the counter to 0, which ends the retry loop.
                    nTryCount = 0;
                }

                // PRINTING_END is set by messageCallback when the board reports done, stop or
                // fail; this wait has no timeout.
                isSuccess = waitingResponse(PRINT_STATUS.PRINT_STATUS_PRINTING_END);
                if (!isSuccess)
                {
                    return ERROR_TIMEOUT;
                }
                m_callback("job_log", "[MCB] Send : Motion End", 0, 0);
            }

			watch.Stop();
			Console.WriteLine("Print job - " + watch.ElapsedMilliseconds);
            return NO_ERROR;
        }
        /// <summary>
        /// Polls m_printStatus every 10 ms until it equals the wanted status. PRINTING_END waits
        /// with no limit; SET1–SET5, PRINTING and READY give up after 300 polls, about 3 s. Any
        /// other status gives up after 500 polls, about 5 s, and then also sets STOP.
        /// </summary>
        private bool waitingResponse(PRINT_STATUS status)
        {
            int nCheckCount = 0;
            bool isResult = true;

            while (true)
            {
                if (status == m_printStatus)
                {
                    isResult = true;
                    break;
                }

                Thread.Sleep(10);

                nCheckCount++;

                // With no limit for PRINTING_END, only messageCallback can end this wait.
                if (status == PRINT_STATUS.PRINT_STATUS_PRINTING_END)
                {
                    continue;
                }
                if (status == PRINT_STATUS.PRINT_STATUS_SET1
                    || status == PRINT_STATUS.PRINT_STATUS_SET2
                    || status == PRINT_STATUS.PRINT_STATUS_SET3
                    || status == PRINT_STATUS.PRINT_STATUS_SET4
                    || status == PRINT_STATUS.PRINT_STATUS_SET5
                    || status == PRINT_STATUS.PRINT_STATUS_PRINTING
                    || status == PRINT_STATUS.PRINT_STATUS_READY)
                {
                    System.Console.WriteLine("Wait");

                    if (nCheckCount > 300)
                    {
                        isResult = false;
                        break;
                    }
                }
                else
                {
                    // Forcing STOP here also makes motionTable1 stop before its next copy.
                    if (nCheckCount > 500)
                    {
                        isResult = false;
                        m_printStatus = PRINT_STATUS.PRINT_STATUS_STOP;
                        break;
                    }
                }
            }

            return isResult;
        }

        private bool printJobAll(bool isWhite = false)
        {
            return true;
        }

        /// <summary>
        /// Handles replies from the socket server. A message is parsed into sender, device command
        /// and "id=value" entries, and messages from the board named by
        /// ParsingData.BOARD_NAME_WASABI are acted on. Set replies step the printJob handshake and
        /// carry pause and status notices. Get replies carry pass progress, free memory, print end
        /// and elapsed time, and drive deferred pass sending and cancellation.
        /// </summary>
        private void messageCallback(string strData, int nType) {
            ParsingData parsingData = new ParsingData();

            // Messages that fail to parse are dropped.
            if (parsingData.parsingCommand(strData) == true)
            {
                string strParamValue;

                string strSenderName = parsingData.getSenderName();
                string strDeviceCmd = parsingData.getDeviceCMD();
                string[] dataArray = parsingData.getDataArray();

                if (dataArray != null && dataArray.Length != 0)
                {
                    // The first entry is split into its id and value with strtok; the id is what
                    // the get branch uses to drop routine queries.
                    string strCmd = dataArray[0];
                    string strCmdId = parsingData.strtok(strCmd, '=');
                    string strCmdData = parsingData.strtok(null, '=');
                    
                    string strEthernetLedState = dataArray[dataArray.Length - 1];
                    string strEthernetLedStateId = parsingData.strtok(strEthernetLedState, '=');
                    string strEthernetLedStateData = parsingData.strtok(null, '=');

                    // Replies from other senders are ignored.
                    if (strSenderName.CompareTo(ParsingData.BOARD_NAME_WASABI) == 0)
                    {
                        switch (strDeviceCmd)
                        {
                            // A move reply ends a FINISH state by setting STOP.
                            case ParsingData.CMD_MOVE:
                                if (m_printStatus == PRINT_STATUS.PRINT_STATUS_FINISH)
                                {
                                    m_printStatus = PRINT_STATUS.PRINT_STATUS_STOP;
                                }
                                break;
                            // Each set reply advances one step, so replies must arrive in the
                            // order of printJob's messages. In SET_FILENAME or any other status
                            // outside this chain the status is left as it is.
                            case ParsingData.CMD_SET:
                                if (m_printStatus == PRINT_STATUS.PRINT_STATUS_START)
                                {
                                    m_printStatus = PRINT_STATUS.PRINT_STATUS_SET1;
                                }
                                else if (m_printStatus == PRINT_STATUS.PRINT_STATUS_SET1)
                                {
                                    m_printStatus = PRINT_STATUS.PRINT_STATUS_SET2;
                                }
                                else if (m_printStatus == PRINT_STATUS.PRINT_STATUS_SET2)
                                {
                                    m_printStatus = PRINT_STATUS.PRINT_STATUS_SET3;
                                }
                                else if (m_printStatus == PRINT_STATUS.PRINT_STATUS_SET3)
                                {
                                    m_printStatus = PRINT_STATUS.PRINT_STATUS_SET4;
                                }
                                else if (m_printStatus == PRINT_STATUS.PRINT_STATUS_SET4)
                                {
                                    m_printStatus = PRINT_STATUS.PRINT_STATUS_SET5;
                                }
                                else if (m_printStatus == PRINT_STATUS.PRINT_STATUS_SET5)
                                {
                                    m_printStatus = PRINT_STATUS.PRINT_STATUS_SET_FILENAME;
                                }
                                else if (m_printStatus == PRINT_STATUS.PRINT_STATUS_PRINTING_START)
                                {
                                    m_printStatus = PRINT_STATUS.PRINT_STATUS_PRINTING;
                                }

                                // Every entry is checked, so one set reply can carry both a job
                                // notice and a status.
                                foreach (string strTemp in dataArray)
                                {
                                    string strParamId = parsingData.strtok(strTemp, '=');
                                    string strParamData = parsingData.strtok(null, '=');

                                    if (strParamId.CompareTo(ParsingData.CMD_JOB) == 0)
                                    {
                                        switch (strParamData)
                                        {
                                            case ParsingData.CMD_STOP:
                                                break;
                                            // A pause reply while STOP means stopPrint asked for
                                            // it: the state becomes CANCEL1 instead of raising a
                                            // pause event.
                                            case ParsingData.PARAMETER_PAUSE:
                                                if (m_printStatus == PRINT_STATUS.PRINT_STATUS_STOP)
                                                {
                                                    m_printStatus = PRINT_STATUS.PRINT_STATUS_CANCEL1;
                                                }
                                                else
                                                {
                                                    m_callback("pause", "", 0, 0);
                                                }
                                                break;
                                            case ParsingData.PARAMETER_PAUSE_DONE:
                                                break;
                                            case ParsingData.PARAMETER_RESUME:
                                                m_callback("resume", "", 0, 0);
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                    else if (strParamId.CompareTo(ParsingData.PARAMETER_STATUS) == 0)
                                    {
                                        // In CANCEL1 a status entry moves to CANCEL2; if the board
                                        // is not printing, pending SendData is stopped and
                                        // job=stop is sent.
                                        if (m_printStatus == PRINT_STATUS.PRINT_STATUS_CANCEL1)
                                        {
                                            m_printStatus = PRINT_STATUS.PRINT_STATUS_CANCEL2;

                                            if (strParamData.CompareTo(ParsingData.CMD_STATUS_PRINTING) != 0)
                                            {
                                                if (m_sendData != null && (!m_sendData.getSendEnable()))
                                                {
                                                    System.Console.WriteLine("Sending Image");
                                                    m_sendData.setStopSend(true);
                                                }

                                                Thread.Sleep(10);

                                                m_socketServer.makeMessage("0", "WASABI", "0", "print", new List<string>() { ParsingData.CMD_JOB + "=" + ParsingData.CMD_STOP });
                                            }
                                        }
                                    }
                                }

                                break;
                            case ParsingData.CMD_GET:
                                // Routine servo, home and IO queries are dropped before logging.
                                if (strCmdId.CompareTo(ParsingData.PARAMETER_ALL_SERVO) == 0 || strCmdId.CompareTo(ParsingData.PARAMETER_ALL_HOMECHECKED) == 0 || strCmdId.CompareTo(ParsingData.PARAMETER_MCB_DC_IO) == 0)
                                {
                                    return;
                                }
                                Console.WriteLine("PrintJob messageCallback GET - " + strData);

                                // Get replies are processed only while printing, cancelling,
                                // stopped or paused.
                                if (m_printStatus == PRINT_STATUS.PRINT_STATUS_PRINTING
                                    || m_printStatus == PRINT_STATUS.PRINT_STATUS_CANCEL2
                                    || m_printStatus == PRINT_STATUS.PRINT_STATUS_STOP
                                    || m_printStatus == PRINT_STATUS.PRINT_STATUS_PAUSE)
                                {
                                    // An X entry marks the axis as moving for entries that follow
                                    // it in the same reply, so its position in the array matters
                                    // for the mem check.
                                    bool isXaxisMoving = false;
                                    foreach (string strTemp in dataArray)
                                    {
                                        string strParamId = parsingData.strtok(strTemp, '=');
                                        string strParamData = parsingData.strtok(null, '=');

                                        if (strParamId.CompareTo(ParsingData.PARAMETER_X) == 0)
                                        {
                                            isXaxisMoving = true;
                                        }

                                        if (strParamId.CompareTo("pass_num") == 0)
                                        {
                                            System.Console.WriteLine("PrintJob messageCallback - " + strData + ", nType = " + nType);
                                            // int.Parse throws on non-numeric text. A reported 12
                                            // with 10 passes is shown as 10.
                                            m_nPassCount = int.Parse(strParamData);

                                            if (m_nPassCount > m_nPassNum)
                                            {
                                                m_nPassCount = m_nPassNum;
                                            }

                                            m_callback("pass", m_nTable.ToString(), m_nPassCount, m_nPassNum);
                                        }
                                        else if (strParamId.CompareTo(ParsingData.PARAMETER_MEM) == 0)
                                        {
                                            // Free memory from the board. With a pass still
                                            // pending, the axis not moving and no SendData waiting
                                            // on its enable flag, a new SendData sends at most
                                            // nLeftCount passes.
                                            int nLeftCount = int.Parse(strParamData);
                                            if (nLeftCount < 1)
                                            {
                                                continue;
                                            }

                                            if (!isXaxisMoving)
                                            {
                                                if (m_nStartPass > 0)
                                                {
                                                    if (m_sendData != null && (!m_sendData.getSendEnable()))
                                                    {

                                                    }
                                                    else
                                                    {
                                                        int nPrintStartPass = m_nStartPass;
                                                        int nPrintPassCount = m_nPassNum;

                                                        // Traced: start 17, 30 passes and 5 free give 30 −
                                                        // 17 = 13 > 4, so passes 17–21 are sent and
                                                        // m_nStartPass becomes 22. With 30 free, 17–30 are
                                                        // sent and m_nStartPass becomes 0.
                                                        if (nPrintPassCount - nPrintStartPass > (nLeftCount - 1))
                                                        {
                                                            nPrintPassCount = (nPrintStartPass + (nLeftCount - 1));
                                                            m_nStartPass = nPrintPassCount + 1;
                                                        }
                                                        else
                                                        {
                                                            m_nStartPass = 0;
                                                        }
                                                        m_sendData = new SendData(m_currentImageData, nPrintStartPass, nPrintPassCount, m_nPrintMode);
                                                        m_sendData.setCallback(new onSendData(sendDataCallback));
                                                        m_sendData.startSendDataThread();
                                                    }
                                                }
                                            }
                                        }
                                        else if (strParamId.CompareTo(ParsingData.CMD_PRINT_STATUS) == 0)
                                        {
                                            System.Console.WriteLine("strParam.CompareTo(ParsingData.CMD_PRINT_STATUS) = " + strParamId.CompareTo(ParsingData.CMD_PRINT_STATUS));
                                            if (strParamData != null)
                                            {
                                                if (strParamData.CompareTo(ParsingData.CMD_PRINT_DONE) == 0
                                                    || strParamData.CompareTo(ParsingData.CMD_PRINT_STOP) == 0
                                                    || strParamData.CompareTo(ParsingData.CMD_PRINT_FAIL) == 0)
                                                {
                                                    System.Console.WriteLine("strValue.CompareTo(ParsingData.CMD_PRINT_DONE) = " + strParamData.CompareTo(ParsingData.CMD_PRINT_DONE));
                                                    // A cancelled print blocks this handler until
                                                    // setCancelMode replaces -1, polling every 100 ms.
                                                    if (m_printStatus == PRINT_STATUS.PRINT_STATUS_CANCEL2)
                                                    {
                                                        while (m_nCancelMode == -1)
                                                        {
                                                            System.Threading.Thread.Sleep(100);
                                                        }
                                                    }

                                                    // Pending sends are stopped before the end is
                                                    // signalled.
                                                    if (m_sendData != null && (!m_sendData.getSendEnable()))
                                                    {
                                                        m_sendData.setStopSend(true);
                                                    }
                                                    System.Console.WriteLine("PRINT_STATUS.PRINT_STATUS_PRINTING_END");
                                                    // This is the state that releases printJob's final
                                                    // wait.
                                                    m_printStatus = PRINT_STATUS.PRINT_STATUS_PRINTING_END;
                                                }
            									
                                            }
                                            else
                                            {
                                                System.Console.WriteLine("Parsing Error - strParamValue = " + strTemp);
                                            }
                                        }
                                        else if (strParamId.CompareTo(ParsingData.CMD_ELAPSED_TIME) == 0)
                                        {
                                            // Elapsed time counts only after the end report;
                                            // double.Parse then truncation turns "123.9" into 123.
                                            if (m_printStatus == PRINT_STATUS.PRINT_STATUS_PRINTING_END)
                                            {
                                                m_nElapsedTime = (int)double.Parse(strParamData);

                                                m_callback("time", "", m_nElapsedTime, 0);
                                            }
                                        }
                                    }

                                    // While CANCEL2 lasts, each get reply in this branch resends
                                    // job=stop after stopping pending sends.
                                    if (m_printStatus == PRINT_STATUS.PRINT_STATUS_CANCEL2)
                                    {
                                        if (m_sendData != null && (!m_sendData.getSendEnable()))
                                        {
                                            System.Console.WriteLine("Sending Image");
                                            m_sendData.setStopSend(true);
                                        }

                                        Thread.Sleep(10);

                                        m_socketServer.makeMessage("0", "WASABI", "0", "print", new List<string>() { ParsingData.CMD_JOB + "=" + ParsingData.CMD_STOP });
                                    }
                                }

                                break;
                            // A print reply while in SET2 jumps straight to PRINTING.
                            case "print":
                                if (m_printStatus == PRINT_STATUS.PRINT_STATUS_SET2)
                                {
                                    m_printStatus = PRINT_STATUS.PRINT_STATUS_PRINTING;
                                }
                                break;
                            default:
                                break;
                        }
                    }

                }
            }
        }
        
        /// <summary>
        /// Does nothing when no SendData has been created.
        /// </summary>
        public void setSendEnable(bool isEnable)
        {
            if (m_sendData != null)
            {
                m_sendData.setSendEnable(isEnable);
            }
        }

        /// <summary>
        /// Tries to open the USB device up to 3 times in total, with a pause between attempts. The
        /// retry counter is cleared after a final failure and after a success.
        /// </summary>
        public bool openUSB(bool isFirstOpen)
        {
            string strLog = "";
            bool isError = false;

            while (m_nOpenRetryCount < 3)
            {
                m_isUSBConnected = m_myUSBDevice.Open();
                if (m_isUSBConnected)
                {
                    isError = false;
                    strLog += "USB Connected";
                    m_callback("system_log", "[USB] : " + strLog, 0, 0);
                }
                else
                {
                    isError = true;
                    strLog = "Can't open USB...Error";
                }

                m_callback("system_log", "[USB] : " + strLog, 0, 0);
                Thread.Sleep(250);

                // A failed attempt closes the device before the next one. Attempts are 250 ms plus
                // 1000 ms apart, so three failures take about 3.5 s of sleeps, including
                // closeUSB's own 250 ms pauses.
                if (isError)
                {
                    closeUSB();

                    m_nOpenRetryCount++;
                    if (m_nOpenRetryCount < 3)
                    {
                        System.Threading.Thread.Sleep(1000);
                    }
                }
                else
                {
                    break;
                }
            }

            // All three attempts failed: the error is logged and the counter is cleared for the
            // next call.
            if (isError)
            {
                m_callback("system_log", "[USB] Error", 0, 0);
                m_nOpenRetryCount = 0;
                return false;
            }

            m_nOpenRetryCount = 0;
            return true;
        }

        /// <summary>
        /// The connected flag is cleared before Close whatever Close returns; the 250 ms pause
        /// follows every close.
        /// </summary>
        public bool closeUSB()
        {
            string strLog = "";
            bool isResult = false;

            m_isUSBConnected = false;
            if (m_myUSBDevice.Close())
            {
                strLog = "Disconnected...Ok";
                isResult = true;
            }
            else
            {
                strLog = "Disconnected...Error";
                isResult = false;
            }

            m_callback("system_log", "[USB] : " + strLog, 0, 0);
            Thread.Sleep(250);
            return isResult;
        }

        /// <summary>
        /// Compares the reset register word 104 of two config blocks; both arrays need at least 105
        /// words.
        /// </summary>
        private bool checkResetRegister(uint[] origin, uint[] get)
        {
            if (origin[104] == get[104])
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Sends dataArray to the open USB device as one or more packets. Each packet has a 12-word
        /// header and at most 0x1000000 − 12 payload words, sent as bytes. Returns the first non-OK
        /// status, FT_DEVICE_NOT_OPENED when the device is closed, or FT_OK. An empty array sends
        /// nothing and returns FT_OK.
        /// </summary>
        public FTDI.FT_STATUS sendData(uint XferByte, uint[] dataArray, SendDataMode sendDataMode, uint nHeadNumber, bool isRetry = false) {
            if (m_myUSBDevice.IsOpen) {
                string strDevice = "USB" + m_myUSBDevice.GetUSBVersion();
                string strDataMode;

                // The data code stays 0 for an unlisted mode.
                uint uDataCodeId = 0;
                switch (sendDataMode)
                {
                    case SendDataMode.CONFIG:
                        uDataCodeId = 0x434F4E46;
                        strDataMode = "config";
                        break;
                    case SendDataMode.IMAGE:
                        uDataCodeId = 0x44415441;
                        strDataMode = "image";
                        break;
                    case SendDataMode.WAVEFORM:
                        uDataCodeId = 0x57415645;
                        strDataMode = "waveform";
                        break;
                    case SendDataMode.RESET_ALL:
                        uDataCodeId = 0x52535441;
                        strDataMode = "reset all";
                        break;
                    case SendDataMode.FIRMWARE:
                        uDataCodeId = 0x46575550;
                        strDataMode = "firmware";
                        break;
                    default:
                        strDataMode = "unknown";
                        break;
                }
                System.Console.WriteLine("sendData() - " + strDataMode);
                m_callback("job_log", "[USB] Send : " + strDataMode, 0, 0);
                Stopwatch watch = new Stopwatch();
                watch.Reset();
                watch.Start();

                // Header layout: word 0 version 2, word 1 all ones, words 2–7 fixed values, word 8
                // zero, word 9 data code, word 10 payload word count, word 11 head number.
                int HEADSIZE = 12;
                int nMaxPayloadSize = 0x1000000 - HEADSIZE;
                int index = 0;
                while (index < dataArray.Length)
                {
                    uint[] packetHeader = new uint[HEADSIZE];
                    packetHeader[0] = 2;									// 패킷 버전
                    packetHeader[1] = 0xffffffff;							// 패킷 시퀀스
                    packetHeader[2] = 0x41893471;
                    packetHeader[3] = 0x5348494E;
                    packetHeader[4] = 0x27931847;
                    packetHeader[5] = 0x4C454520;
                    packetHeader[6] = 0x4859502E;
                    packetHeader[7] = 0x76312E30;
                    packetHeader[8] = 0;									// 사용안함
                    packetHeader[9] = uDataCodeId;							// 데이터타입(이미지 or config or waveform...)
                    packetHeader[11] = nHeadNumber;							// 헤드번호(-1: all)

                    // A 1000-word chunk becomes a 1012-word packet with word 10 = 1000, which is
                    // 4048 bytes on the wire.
                    if (dataArray.Length - index > nMaxPayloadSize)
                    {
                        Array.Resize(ref packetHeader, nMaxPayloadSize + HEADSIZE);
                        Array.Copy(dataArray, index, packetHeader, HEADSIZE, nMaxPayloadSize);
                    }
                    else
                    {
                        Array.Resize(ref packetHeader, dataArray.Length - index + HEADSIZE);
                        Array.Copy(dataArray, index, packetHeader, HEADSIZE, (dataArray.Length - index));
                    }

                    // index always grows by the full limit, and after a short last packet that
                    // just ends the loop.
                    index += nMaxPayloadSize;

                    // Bytes to send: four per header and payload word.
                    uint dataCount = (uint)(packetHeader.Length * 4);
                    int fpgaPackageSize = packetHeader.Length - HEADSIZE;
                    packetHeader[10] = (uint)fpgaPackageSize;				//패킷의 바이트수는 MAX보다 크지 못함

                    byte[] buf = new byte[dataCount];
                    Array.Clear(buf, 0, buf.Length);
                    // Pinning holds the array in place while Marshal.Copy reads its bytes, so the
                    // buffer takes the words in machine byte order; Free follows the send.
                    GCHandle pinnedPacketHeader = GCHandle.Alloc(packetHeader, GCHandleType.Pinned);
                    IntPtr pointer = pinnedPacketHeader.AddrOfPinnedObject();
                    System.Runtime.InteropServices.Marshal.Copy(pointer, buf, 0, (int)dataCount);
                    watch.Stop();
                    watch.Reset();
                    watch.Start();

                    uint length = (uint)buf.Length;
                    if (uDataCodeId == 0x44415441) Console.WriteLine("======  Write image : {0}({1}) ====== ", dataCount, length);
                    FTDI.FT_STATUS ftStatus = m_myUSBDevice.SendData(buf, (uint)(buf.Length));

                    watch.Stop();
                    pinnedPacketHeader.Free();
                    // The first failing packet ends the send, and the packets after it are not
                    // sent.
                    if (ftStatus != FTDI.FT_STATUS.FT_OK)
                    {
                        return ftStatus;
                    }
                }
            }
            else
            {
                // Nothing is sent when the device is closed.
                return FTDI.FT_STATUS.FT_DEVICE_NOT_OPENED;
            }
            return FTDI.FT_STATUS.FT_OK;
        }

        /// <summary>
        /// Closes then reopens the device with openUSB's three attempts.
        /// </summary>
        private void usbError()
        {
            closeUSB();
            openUSB(false);
        }

        /// <summary>
        /// Reads 8 bytes and decodes the first 4 as 16 two-bit fields. It counts fields equal to 1,
        /// returns -1 at once on a field equal to 3, and returns 0 if the read fails.
        /// </summary>
        public int getMemory() {
            int nFreeCount = 0;

            byte[] readBufArray = new byte[8];
            Array.Clear(readBufArray, 0, readBufArray.Length);

            // USB conmmunication error case handling
            bool isResult = m_myUSBDevice.GetData(ref readBufArray, (uint)(readBufArray.Length));
            if (!isResult)
            {
                Console.WriteLine("getMemory() Error");
            }
            else
            {
                // Fields are read from the low bits up: byte 0x15 (00 01 01 01) yields 1, 1, 1, 0,
                // adding 3 free slots.
                for (int i = 0; i < 4; i++)
                {
                    byte tmpByte = readBufArray[i];
                    for (int j = 0; j < 4; j++)
                    {
                        int dwCheck = tmpByte & 3;
                        switch (dwCheck)
                        {
                            case 1:
                                nFreeCount++;
                                break;
                            case 0:
                                break;
                            case 2:
                                break;
                            case 3:
                                nFreeCount = -1;
                                Console.WriteLine("getMemory() error - " + nFreeCount);
                                return nFreeCount;
                        }
                        tmpByte = (byte)(tmpByte >> 2);
                    }
                }
            }
            return nFreeCount;
        }

        /// <summary>
        /// Reads 2048 bytes into 512 words and logs each word as hex. The buffer is converted and
        /// returned even when the read fails, so a failure looks like the zero-filled or partial
        /// data GetData leaves behind.
        /// </summary>
        public uint[] getData() {
            byte[] readBufArray = new byte[2048];
            Array.Clear(readBufArray, 0, readBufArray.Length);

            // HEAD -> MCB 데이터 리딩.
            bool isResult = m_myUSBDevice.GetData(ref readBufArray, (uint)(readBufArray.Length));
            if (!isResult) {
                Console.WriteLine("getData() Error");
            }

            uint[] uRecvBuffer = new uint[512];

            // BitConverter.ToUInt32 uses machine byte order, matching how sendData packs words.
            for (int i = 0; i < readBufArray.Length; i += 4)
            {
                int nIndex = i / 4;
                uRecvBuffer[nIndex] = BitConverter.ToUInt32(readBufArray, i);
            }
            
            for (int i = 0; i < uRecvBuffer.Length; i++)
            {
                m_callback("job_log", "[USB] Receive : " + i + " : " + uRecvBuffer[i].ToString("X8"), 0, 0);
            }
            
            return uRecvBuffer;
        }

		/// <summary>
		/// Number of extra image lines that cover the white-to-color head distance, measured in Y
		/// dots. It feeds getPassNum and the loaders in All mode with white data.
		/// </summary>
		private int getExtendLine() {
			int nBlankLine = 0;
			int nozzlesPerPass = NOZZLES / m_nPass;

			if ((m_nPass * nozzlesPerPass) + 1 > NOZZLES)
				--nozzlesPerPass;
			double dUsedNozzle = (m_nPass * nozzlesPerPass) + 1;      // 320, 319, 318, 320 @over50mm, 320 @under50mm

			// Uses the color Y dpi for the pitch and its own 4-decimal feed, while the final
			// division uses m_dDotDistanceY, which must already be set.
			double dDotDistanceY = (Math.Round((INCH / m_currentImageData.ImageInformation.YCDpi) * 10000000)) / 10000000;
			double dFeedingAdjust = 0.0;
			switch (m_currentImageData.ImageInformation.YCDpi) {
				case 600:
					dFeedingAdjust = m_maintenance.headOffsetParameters.FAum600;
					break;
				case 1200:
					dFeedingAdjust = m_maintenance.headOffsetParameters.FAum1200;
					break;
				case 1800:
					dFeedingAdjust = m_maintenance.headOffsetParameters.FAum1800;
					break;
				case 2400:
					dFeedingAdjust = m_maintenance.headOffsetParameters.FAum2400;
					break;
				default:
					break;
			}
			// At 1200 dpi with zero adjustment: 317 × 0.0211667 = 6.7098; 135.44 / 6.7098 = 20.19,
			// so 20 feeds.
			double dYFeeding = Math.Round(((dUsedNozzle * dDotDistanceY) + dFeedingAdjust) * 10000) / 10000;
			nBlankLine = (int)(HEAD_WHITE_COLOR_DISTANCE / dYFeeding);
			double dFeedingGap = nBlankLine * dFeedingAdjust;
			// Traced with an adjustment of 0.01: the gap is 20 × 0.01 = 0.2, and (135.44 + 0.2) /
			// 0.0211667 = 6408.2 → 6408 lines; with zero adjustment, 6398.
			return (int)((HEAD_WHITE_COLOR_DISTANCE + dFeedingGap) / m_dDotDistanceY);
		}

		/// <summary>
		/// Total passes: the image height plus any extra lines, compared with the height covered by
		/// the base passes. Each further nozzle span costs one more pass.
		/// </summary>
		private int getPassNum() {

			// 잉크 토출 line
			int nHeight = m_currentImageData.ImageInformation.Ypixel;

			// Extra lines are added only in All mode with a white channel, matching loadImage.
			int nExtendLines = 0;

			if (hasWhiteData() && m_nPrintMode == 0)        // Only Color + White layer of M1 layer use nExtendLines * m_nLayerColor
			{
				nExtendLines = getExtendLine();
			}
			nHeight += nExtendLines;
			// 한 패스당 노즐 갯수
			int nNozzleCount = (int)m_dUsedNozzle;
			// 기본 패스 수
			int nBasePassCount = m_nPass;

			// 기본 패스 노즐 배열 수
			int nBaseHeight = nNozzleCount + (nBasePassCount - 1);

			// 추가 필요한 노즐 배열 수(높이)
			int nAdditionalHeight = nHeight - nBaseHeight;
			// Traced at 4 passes with 317 nozzles and 1000 lines: the base height is 317 + 3 =
			// 320, leaving 680, and ceil(680 / 317) = 3 extra passes, 7 in total. A height within
			// 320 gives 4.
			int nAdditionalPassCount = 0;

			// 추가Feeding 해야 하는 경우 계산
			if (nAdditionalHeight > 0) {
				// 추가 필요한 노즐 배열 수(높이)를 패스로 나누어 추가 Feeding 시 프린팅 해야 할 패스 수
				nAdditionalPassCount = (int)Math.Ceiling((double)nAdditionalHeight / nNozzleCount);
			}

			// 총 필요한 패스
			int ret = nBasePassCount + nAdditionalPassCount;

			Console.WriteLine("getPassCount()");
			Console.WriteLine("nHeight = " + nHeight);
			Console.WriteLine("nNozzleCount = " + nNozzleCount);
			Console.WriteLine("nBasePassCount = " + nBasePassCount);
			Console.WriteLine("nBaseHeight = " + nBaseHeight);
			Console.WriteLine("nAdditionalHeight = " + nAdditionalHeight);
			Console.WriteLine("nAdditionalPassCount = " + nAdditionalPassCount);
			Console.WriteLine("nTotalPassCount = " + ret);
			return ret;
		}

		/// <summary>
		/// Sends a sparse config block in which only words 93–95 and 105 are set, with SPIT in the
		/// control word, and then logs the block. The send status is not checked.
		/// </summary>
		public void spitOn() {
			uint[] uConfigData = new uint[256];
			uConfigData[(int)ConfigIndex.SPIT_ENABLE] = getConfigRegister((uint)MCB_CONFIG.SPIT, m_nTable, m_nDirection);
			uConfigData[(int)ConfigIndex.SPIT_COUNT] = (uint)m_maintenance.headOffsetParameters.SpitCount;
			// Fixed spit frequency; count and interval come from maintenance settings, not from
			// Setting as in setConfigData.
			uConfigData[(int)ConfigIndex.SPIT_FREQUENCY] = 10000; // 10000 x 10nsec = 0.1msec Fix
			uConfigData[(int)ConfigIndex.SPIT_INTERVAL_TIME] = (uint)m_maintenance.headOffsetParameters.SpitInterval;

			sendData(0, uConfigData, SendDataMode.CONFIG, 0, false);

			configLog(uConfigData, "Spit On");
		}

		/// <summary>
		/// Same block as spitOn without the SPIT bit, leaving only the table and direction bits in
		/// word 105.
		/// </summary>
		public void spitOff() {
			uint[] uConfigData = new uint[256];
			uConfigData[(int)ConfigIndex.SPIT_ENABLE] = getConfigRegister((uint)MCB_CONFIG.NONE, m_nTable, m_nDirection);
			uConfigData[(int)ConfigIndex.SPIT_COUNT] = (uint)m_maintenance.headOffsetParameters.SpitCount;
			uConfigData[(int)ConfigIndex.SPIT_FREQUENCY] = 10000; // 10000 x 10nsec = 0.1msec Fix
			uConfigData[(int)ConfigIndex.SPIT_INTERVAL_TIME] = (uint)m_maintenance.headOffsetParameters.SpitInterval;

			sendData(0, uConfigData, SendDataMode.CONFIG, 0, false);

			configLog(uConfigData, "Spit Off");
		}

		/// <summary>
		/// tableIn moves Y to home and tableOut moves Y to its end through move messages; no reply
		/// is awaited.
		/// </summary>
		public void tableIn() {
			m_socketServer.makeMessage("0", "WASABI", "0", "move",
				new List<string>() { "y=home"});
		}

		public void tableOut() {
			m_socketServer.makeMessage("0", "WASABI", "0", "move",
				new List<string>() { "y=end"});
		}

		/// <summary>
		/// Handles SendData results: FT_OK is logged, FT_DEVICE_NOT_OPENED reports a send error and
		/// stops the print through stopPrint, and other codes are ignored.
		/// </summary>
		private void sendDataCallback(int nCode)
		{
			switch (nCode)
			{
				case (int)FTDI.FT_STATUS.FT_OK:
					m_callback("system_log", "[USB] Transfer Done", 0, 0);
					break;
				case (int)FTDI.FT_STATUS.FT_DEVICE_NOT_OPENED:
					m_callback("system_log", "[USB] Transfer Error", 0, 0);
					m_callback("send", "error", 0, 0);
					stopPrint();
					break;
			}
		}
    }
}
