/*
 * Starts and sets up the main window, brings the printer hardware up in stages, and holds shared
 * helpers for the job list, popups and logs. The constructor raises process priority, takes the
 * shared settings, maintenance, socket server, print job and sensor objects, registers callbacks,
 * and restores the last maintenance file and image folder. Loaded fills the setup fields, starts
 * three polling timers and builds the tray icon. ContentRendered then either runs initialize or
 * only opens USB. initialize moves through socket link, USB reset and open, servo, home check and
 * sensor stages. Each stage polls flags that initialize itself only reads, and a failed stage
 * shows the OK button and runs no later stage.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace FENTADOR
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Tray icon that Loaded sets up. Double-clicking it or choosing Show brings back a window
        /// that OnClosing has hidden.
        /// </summary>
        public System.Windows.Forms.NotifyIcon m_notifyIcon = new System.Windows.Forms.NotifyIcon();
        /// <summary>
        /// While this is false, OnClosing cancels every close and hides the window to the tray
        /// instead.
        /// </summary>
        private bool m_realClose = false;
        /// <summary>
        /// Set from Environment.CurrentDirectory in the constructor. Relative paths such as the one
        /// in setDirectPrintReceiver resolve against that same directory.
        /// </summary>
        private string m_strCurrentProjectDir = ""; // 프로젝트 디렉토리
        private string m_strCurrentImageDir = ""; // 이미지 디렉토리
        private int m_nCurrentJobListIndex = 0; // 잡리스트 인덱스
        /// <summary>
        /// Kept equal to lvDataBinding.Items.Count after each addJobList.
        /// </summary>
        private int m_nCurrentJobListImageNumber = 0; // 최대 이미지 개수
        private int m_nCurrentJob = -1; // 출력중인 잡
        private int m_nCurrentCopy = 0; // 현재 카피
        private int m_nCurrentCopyTable = 0; // 테이블 카피 개수 (테이블 내 카피)

        private int m_nCurrentFolderListIndex = -1; // 폴더리스트 인덱스
        private int m_nCurrentFolderListImageNumber = 0; // 폴더리스트 최대 이미지 개수

        private int m_nCurrentForwardAdjustmentIndex = 0; // 포워드 방향 조절기 인덱스
        private int m_nCurrentReverseAdjustmentIndex = 0; // 리버스 방향 조절기 인덱스
        private int m_nCurrentBiOffsetAdjustmentIndex = 0; // 바이오프셋 조절기 인덱스
        private int m_nCurrentFeedingAdjustmentIndex = 0; // 급지 조절기 인덱스

        private int m_nCurrentMeasureIndex = 0; // 측정 인덱스

        /// <summary>
        /// Relative resource path that is used when no job image is shown.
        /// </summary>
        private string m_strDefaultPrintingPreviewImageFileName = "Resources/pantera_sample.jpg"; // 출력 미리보기 기본 이미지 명
        /// <summary>
        /// addJobList compares m_strCurrentImageDir to this name and passes true to loadImageThread
        /// only on a match.
        /// </summary>
        private string m_strDefaultChartFolder = "Test"; // 테스트 폴더명
        private bool m_isFolderLoading = false;

        /// <summary>
        /// 16 * 10 = 160 wide and 22 * 10 = 220 high, which setTableGrid passes to table1.setValue.
        /// </summary>
        private int m_nTableWidth = 16 * 10; // 테이블 폭
        private int m_nTableHeight = 22 * 10; // 테이블 높이
        private int m_nImageWidth = 0; // 이미지 폭
        private int m_nImageHeight = 0; // 이미지 높이
        private int m_nMarginLeft = 0; // 좌측 여백
        private int m_nMarginTop = 0; // 상측 여백
        /// <summary>
        /// Position recorded when a drag of the preview image starts.
        /// </summary>
        private Point m_pointDragStart; // where a drag of the preview image started

        private int m_nAxisXDest = 0; // X축 목표좌표
        private int m_nAxisYDest = 0; // Y축 목표좌표
        private int m_nAxisBDest = 0; // B축 목표좌표
        private bool m_isAxisXRepeat = false; // X축 반복
        private bool m_isAxisYRepeat = false; // Y축 반복
        private bool m_isAxisBRepeat = false; // B축 반복
        private int m_nSpeed = 0; // 속도
        private bool m_isSampleIncrease = true; // 상승하는 샘플 (true : 상승, false : 하락)
        /// <summary>
        /// Both servo flags must be true before initialize passes its servo stage. initialize only
        /// reads them and waits for them to turn true.
        /// </summary>
        private bool m_isXservoOn = false;
        private bool m_isYservoOn = false;
        /// <summary>
        /// Both home flags must be true for the home stage to pass. A true m_isHomeCheckFailed ends
        /// that wait early, and initialize resets it to false.
        /// </summary>
        private bool m_isXhomeChecked = false;
        private bool m_isYhomeChecked = false;
        private bool m_isHomeCheckFailed = false;
        private bool m_isIsbAuto = false;
        private bool m_isCirculation = false;
        private bool m_isStirrer = false;

        private int m_nMotionMode = 0; // 모션모드

        private double m_dXPos = 0.0;
        private double m_dY1Pos = 0.0;
        private double m_dY2Pos = 0.0;

        private int m_nCleaning = 0;
        /// <summary>
        /// Step codes for the cleaning sequence. m_nCleaning starts at 0, which none of them uses.
        /// </summary>
        private const int CLEANING_PROC_MOVE_WIPER_CAP_DOWN = 1;
        private const int CLEANING_PROC_MOVE_WIPER_END = 2;
        private const int CLEANING_PROC_WIPERING = 3;

        private int m_nWaveformProgress = 0;
        private int m_nWaveformRow = 4;
        private bool m_isWaveformComplete = false;
        /// <summary>
        /// Passed to setOrderText when the window loads.
        /// </summary>
        private int m_nOrder = ORDER_DATE_DESC;
        private bool m_isNoImage = false;
        private bool m_isSuction = false;
        /// <summary>
        /// Polled by initialize after it calls resetUsb(false). The USB open is tried only once
        /// this flag is true.
        /// </summary>
        private bool m_isUsbResetComplete = false;
        private int m_nWasabiTxCounter = 0;
        private int m_nWasabiRxCounter = 0;
        /// <summary>
        /// When true within the first 30 checks of initialize, all hardware stages are skipped.
        /// </summary>
        private bool m_bPassInit = false;
        private bool m_isError = false;
        /// <summary>
        /// Set to true by directPrintCallback just before the received image is added to the job
        /// list.
        /// </summary>
        private bool m_isDirectPrintLoading = false;
        private int m_nTitleClickCount = 0;
        private string m_strWaveformFile = "";

        public MainWindow()
        {
            InitializeComponent();

            // RealTime is requested. Without the needed privilege, Windows grants High instead.
            System.Diagnostics.Process.GetCurrentProcess().PriorityBoostEnabled = true;
            System.Diagnostics.Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.RealTime;

            KeyDown += new KeyEventHandler(OnKeyDown);
            titlebar.MouseLeftButtonDown += leftButtonDown;
            m_strCurrentProjectDir = System.Environment.CurrentDirectory;
            m_setting = Setting.getInstance;
            m_maintenance = Maintenance.getInstance;
            m_socketServer = SocketServer.getInstance;
            // The message callback is registered before StartServer, so a message that arrives as
            // soon as the server starts already has a receiver.
            m_socketServer.setMainCallback(new SocketServer.onMessage(messageCallback), this);
            m_socketServer.StartServer();
            m_printJobProcessor = PrintJobProcessor.getInstance;
            // printJobCallback receives the processor's job events for this window.
            m_printJobProcessor.setCallback(new onPrintJob(printJobCallback), this);
            m_machineInfo = MachineInfo.getInstance; // 머신 정보
            m_stopwatch = new Stopwatch(); // 스톱워치
            m_xmlParser = new XmlParser();
            // These three values are forced after loadSetting on every run, so whatever the
            // settings file holds for them is overridden.
            m_setting.loadSetting();
            m_setting.dataEnable = true;
            m_setting.motionEnable = true;
            m_setting.headTest = false;
            m_sensorStatus = SensorStatus.getInstance;

            // If a maintenance file was used last time, it is reloaded. Otherwise the maintenance
            // data starts from initialize().
            if(m_setting.LastMaintenance.Length > 0)
            {
                m_maintenance.loadMaintenance(m_setting.LastMaintenance);
            }
            else
            {
                m_maintenance.initialize();
            }

            // The handler is attached before setFolderList, so any selection change made while the
            // folder list is filled already reaches it.
            listview_folder.SelectionChanged += new SelectionChangedEventHandler(listview_folder_SelectionChanged);

            // Reopens the last image folder, starting from index 0. An empty setting leaves the
            // image directory empty.
            if (m_setting.LastOpenFolder.Length > 0)
            {
                m_strCurrentImageDir = m_setting.LastOpenFolder;
                setFolderList(0);
            }

            setErrorLog();
            SetCompositionTarget();
            lvDataBinding.SelectionChanged += new SelectionChangedEventHandler(LvDataBinding_SelectionChanged);

            // These steps wait for Loaded because they write to named controls and start timers
            // that read the hardware.
            Loaded += delegate {
                label_sw_version.Content = "SW Ver. : " + SW_VERSION;
                textbox_maintenance_filepath.Text = m_setting.LastMaintenance;
                tb_setup_waveform_k.Text = m_setting.LastOpenWaveformK;
                tb_setup_waveform_c.Text = m_setting.LastOpenWaveformC;
                tb_setup_waveform_m.Text = m_setting.LastOpenWaveformM;
                tb_setup_waveform_y.Text = m_setting.LastOpenWaveformY;
                tb_pre_spit_time.Text = m_setting.PreSpitTime.ToString();
                tb_auto_cleaning_interval.Text = m_setting.AutoCleaningInterval.ToString();
                tb_spit_time.Text = m_setting.SpitTime.ToString();
                // Each adjustment index still holds its initial 0 here, so the first entry of each
                // table is shown.
                getReverseAdjustmentValues(m_nCurrentReverseAdjustmentIndex);
                getForwardAdjustmentValues(m_nCurrentForwardAdjustmentIndex);
                getFeedingAdjustment(m_nCurrentFeedingAdjustmentIndex);
                getBiOffset(m_nCurrentBiOffsetAdjustmentIndex);
                getHomeAdjustment();
                getMechanicalOffset();

                // The measure index is restored from settings, and both its values and its UI are
                // set from it.
                m_nCurrentMeasureIndex = m_setting.Measure;
                getMeasure(m_nCurrentMeasureIndex);
                setMeasureUI(m_nCurrentMeasureIndex);

                setBtnAutoCleaning(m_setting.AutoCleaning);

                // 모션보드, ISB 타이머 초기 설정
                m_mcbTimer = new Timer(getAllServo, null, 0, 1000);
                // Board IO is polled every 1000 ms, starting after 500 ms. The two polls therefore
                // alternate, one every 500 ms.
                m_isbTimer = new Timer(getBoardIO, null, 500, 1000);
                // The status indicator refreshes every 100 ms, starting at once.
                m_statusTimer = new Timer(setStatusIndicator, null, 0, 100);
                m_setting.SlowMode = false;
                setOrderText(m_nOrder);

                try
                {

                    // Close() here runs OnClosing while m_realClose is false, so the window is
                    // only hidden. Execution then goes on, and the tray icon below is still built,
                    // so the app starts in the tray.
                    if (m_setting.Hidden)
                    {
                        Close();
                    }

                    // Tray menu with two items. Show restores the window, and Close goes through
                    // closePopupCallback(0) rather than closing directly.
                    System.Windows.Forms.ContextMenu cxMenu = new System.Windows.Forms.ContextMenu();
                    System.Windows.Forms.MenuItem itemShow = new System.Windows.Forms.MenuItem();
                    itemShow.Index = 0;
                    itemShow.Text = "Show";
                    itemShow.Click += delegate (object click, EventArgs eClick)
                    {
                        Show();
                    };

                    System.Windows.Forms.MenuItem itemClose = new System.Windows.Forms.MenuItem();
                    itemClose.Index = 1;
                    itemClose.Text = "Close";
                    itemClose.Click += delegate (object click, EventArgs eClick)
                    {
                        closePopupCallback(0);
                    };

                    cxMenu.MenuItems.Add(itemShow);
                    cxMenu.MenuItems.Add(itemClose);

                    m_notifyIcon.Icon = FENTADOR.Properties.Resources.icon;
                    m_notifyIcon.Visible = true;
                    m_notifyIcon.DoubleClick += delegate (object senders, EventArgs args)
                    {
                        Show();
                    };

                    m_notifyIcon.ContextMenu = cxMenu;
                    // Tooltip text shown when hovering over the tray icon.
                    m_notifyIcon.Text = "WJP";
                }
                catch (Exception ex)
                {

                }
            };
            // ContentRendered fires after the first frame is drawn, so the init popup that
            // initialize shows is already on screen. Without AutoInit, only the USB open is tried,
            // and a failure is reported in a popup.
            ContentRendered += delegate {
                if (m_setting.AutoInit)
                {
                    initialize();
                }
                else
                {
                    if (!m_printJobProcessor.openUSB(true))
                    {
                        messagePopup("USB Error", "Please reboot device and try again.");
                    }
                }
            };
        }



        // Enables Closing to keep to Tray
        protected override void OnClosing(CancelEventArgs e)
        {
            // Every close attempt lands here, the tray menu's included. Only a prior m_realClose =
            // true lets the window really close.
            if (!m_realClose)
            {
                e.Cancel = true;
                Hide();
            }
            // deleteDataFiles runs on every close attempt, including one that only hides the
            // window.
            deleteDataFiles();
            base.OnClosing(e);
        }


        private void initialize()
        {
            // The close button is shown only during the 3 s bypass wait below and is hidden before
            // the hardware stages start.
            init_popup.Visibility = Visibility.Visible;
            btn_init_close.Visibility = Visibility.Visible;
            Console.WriteLine("............");

            // Checks m_bPassInit up to 30 times, 100 ms apart, for about 3 s. If set, USB is
            // opened (a failure only shows a popup), the popup is hidden, and info and the direct
            // print receiver are set up before returning.
            int i = 0;
            while (i < 30)
            {
                i++;
                if (m_bPassInit)
                {
                    if (!m_printJobProcessor.openUSB(true))
                    {
                        messagePopup("USB Error", "Please reboot device and try again.");
                    }
                    init_popup.Visibility = Visibility.Hidden;
                    getInfo();
                    setDirectPrintReceiver();

                    return;
                }
                Delay(100);
            }

            // From here on, any failed stage turns its lamp red, shows btn_init_ok and runs no
            // later stage.
            btn_init_close.Visibility = Visibility.Hidden;
            int nTry = 0;

            label_init_text.Content = "Wabit Connection Checking";
            // Polls the link flag up to 20 times. The lamp blinks yellow-green and gray between
            // polls, so the total wait is 40 Delay calls of 250 ms.
            for (; nTry < 20; nTry++)
            {
                ellipse_wasabi_connection.Fill = new SolidColorBrush(Colors.YellowGreen);

                if (m_socketServer.wasabi_connection)
                {
                    break;  // for문을 빠져나감.
                }
                Delay(250);
                ellipse_wasabi_connection.Fill = new SolidColorBrush(Colors.Gray);
                Delay(250);
            }

            // The flag is read again because the loop can also end by running out of tries, after
            // 20 polls or about 10 s.
            if (!m_socketServer.wasabi_connection)
            {
                ellipse_wasabi_connection.Fill = new SolidColorBrush(Colors.Red);
                label_init_text.Content = "Wabit Connection Failed";
                btn_init_ok.Visibility = Visibility.Visible;
            }
            else
            {
                // The USB reset uses the same pattern as the link stage: yellow-green and gray
                // blinking, up to 20 polls of 500 ms each.
                Delay(500);
                nTry = 0;
                label_init_text.Content = "USB Connection";
                resetUsb(false);
                for (; nTry < 20; nTry++)
                {
                    ellipse_usb_connection.Fill = new SolidColorBrush(Colors.YellowGreen);
                    if (m_isUsbResetComplete)
                    {
                        break;  // for문을 빠져나감.
                    }
                    Delay(250);
                    ellipse_usb_connection.Fill = new SolidColorBrush(Colors.Gray);
                    Delay(250);

                }

                if (!m_isUsbResetComplete)
                {
                    ellipse_usb_connection.Fill = new SolidColorBrush(Colors.Red);
                    label_init_text.Content = "USB Reset Failed";
                    btn_init_ok.Visibility = Visibility.Visible;
                }
                else
                {
                    // Waits 800 ms after the reset is reported before opening the USB port.
                    Delay(800);
                    /*** USB connecting ***/
                    if (!m_printJobProcessor.openUSB(true))
                    {
                        Console.WriteLine("USB Connection Failed");
                        ellipse_usb_connection.Fill = new SolidColorBrush(Colors.Red);
                        label_init_text.Content = "USB Connection Failed";
                        btn_init_ok.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        Console.WriteLine("USB Connection Success");
                        /*** 프린터 메모리 읽기 ***/
                        Console.WriteLine("Read USB Memory");
                        // The printer memory is read while the port is open, and the port is
                        // closed right after. It stays closed through the remaining stages.
                        m_printJobProcessor.getMemory();
                        m_printJobProcessor.closeUSB();
                        Console.WriteLine("USB OK");
                        Delay(500);

                        /*** Servo On ***/
                        label_init_text.Content = "Servo On";

                        // 서보가 이미 켜져있으면 건너뛰기.
                        if ((m_isXservoOn == true) && (m_isYservoOn == true))
                        {
                            // toggleServo is called only when at least one axis reports off. Here
                            // both are already on, so it is not called.
                            ellipse_servo.Fill = new SolidColorBrush(Colors.YellowGreen);
                        }
                        else
                        {
                            toggleServo();

                            // Waits up to 20 × 500 ms, about 10 s, for both axes to report servo
                            // on.
                            for (nTry = 0; nTry < 20; nTry++)
                            {
                                Console.WriteLine("Servo On - " + nTry.ToString());
                                ellipse_servo.Fill = new SolidColorBrush(Colors.YellowGreen);
                                if ((m_isXservoOn == true) && (m_isYservoOn == true))
                                {
                                    Console.WriteLine("Servo On OK");
                                    break;  // for문을 빠져나감.
                                }
                                Delay(250);
                                ellipse_servo.Fill = new SolidColorBrush(Colors.Gray);
                                Delay(250);

                            }



                            // If either axis is still off after the wait, the method returns,
                            // leaving the popup on screen with the OK button.
                            if ((m_isXservoOn == false) || (m_isYservoOn == false))
                            {
                                ellipse_servo.Fill = new SolidColorBrush(Colors.Red);
                                Console.WriteLine("Servo On Fail");
                                label_init_text.Content = "Servo On Failed";
                                btn_init_ok.Visibility = Visibility.Visible;
                                return;
                            }
                        }

                        /*** 서보가 켜진 직후, 서보에 대한 명령 위험 ***/
                        Delay(2000);



                        /*** 원점 체크 ***/
                        label_init_text.Content = "Home Checking";
                        // 원점 체크가 이미 완료되었으면 건너뛰기.
                        if ((m_isXhomeChecked == true) && (m_isYhomeChecked == true))
                        {
                            // Even on this path, the sensor stage below still runs after the home
                            // stage.
                            ellipse_home_check.Fill = new SolidColorBrush(Colors.YellowGreen);
                            label_init_text.Content = "Home Checking OK";
                            btn_init_ok.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            // Starts homing and then waits up to 60 × 500 ms, about 30 s. The wait
                            // ends early when both axes report home or when the failure flag is
                            // raised.
                            homeCheckAll();

                            for (nTry = 0; nTry < 60; nTry++)
                            {
                                Console.WriteLine("Home Check - " + nTry.ToString());
                                ellipse_home_check.Fill = new SolidColorBrush(Colors.YellowGreen);
                                if ((m_isXhomeChecked == true) && (m_isYhomeChecked == true))
                                {
                                    Console.WriteLine("Home Check OK");
                                    label_init_text.Content = "Home Checking OK";
                                    btn_init_ok.Visibility = Visibility.Visible;
                                    break;  // for문을 빠져나감.
                                }
                                if (m_isHomeCheckFailed == true)
                                {
                                    // The failure flag is cleared so that the next run of
                                    // initialize does not stop at once.
                                    m_isHomeCheckFailed = false;
                                    break;  // for문을 빠져나감.
                                }
                                Delay(250);
                                ellipse_home_check.Fill = new SolidColorBrush(Colors.Gray);
                                Delay(250);

                            }

                            // On success the OK button was already shown inside the loop. This
                            // branch covers both a raised failure flag and a timeout.
                            if ((m_isXhomeChecked == false) || (m_isYhomeChecked == false))
                            {
                                ellipse_home_check.Fill = new SolidColorBrush(Colors.Red);
                                Console.WriteLine("Home Check Fail");
                                label_init_text.Content = "Home Checking Failed";
                                btn_init_ok.Visibility = Visibility.Visible;
                                return;
                            }
                        }


                        /*** 센서 체크 ***/
                        Delay(500);
                        // Each of the up to 20 passes recomputes both flags, 500 ms apart, so only
                        // the last pass decides the outcome.
                        label_init_text.Content = "Sensor Checking";

                        // These flags are true when the sensors are clear.
                        // The alarm check passes when neither servo alarm is set, and the limit
                        // check passes when no end or home limit is active on X or Y2.
                        bool isAlarmClear = false;
                        bool isLimitClear = false;

                        for (nTry = 0; nTry < 20; nTry++)
                        {
                            Console.WriteLine("Sensor Check - " + nTry.ToString());
                            // 서보에러 체크
                            if ((m_sensorStatus.ServoAlmX == false) && (m_sensorStatus.ServoAlmY2 == false))
                            {
                                isAlarmClear = true;
                                ellipse_alarm.Fill = new SolidColorBrush(Colors.YellowGreen);
                            }
                            else
                            {
                                isAlarmClear = false;
                                ellipse_alarm.Fill = new SolidColorBrush(Colors.Gray);

                            }
                            //리밋센서 체크
                            if (
                                (m_sensorStatus.EndLimitX == false) && (m_sensorStatus.EndLimitY2 == false) &&
                                (m_sensorStatus.HomeLimitX == false) && (m_sensorStatus.HomeLimitY2 == false))
                            {
                                isLimitClear = true;
                                ellipse_limit.Fill = new SolidColorBrush(Colors.YellowGreen);
                            }
                            else
                            {
                                isLimitClear = false;
                                ellipse_limit.Fill = new SolidColorBrush(Colors.Gray);
                            }
                            if (isAlarmClear && isLimitClear)
                            {
                                Console.WriteLine("Initialize Complete");
                                break;
                            }

                            Delay(500);
                        }
                        // When both checks fail, only the alarm is reported, because it is tested
                        // first. The limit lamp is then left gray.
                        if (isAlarmClear == false)
                        {
                            Console.WriteLine("Sensor Check Fail");
                            label_init_text.Content = "Alarm On";
                            ellipse_alarm.Fill = new SolidColorBrush(Colors.Red);
                            btn_init_ok.Visibility = Visibility.Visible;
                        }
                        else if (isLimitClear == false)
                        {
                            Console.WriteLine("Sensor Check Fail");
                            label_init_text.Content = "Limit On";
                            ellipse_limit.Fill = new SolidColorBrush(Colors.Red);
                            btn_init_ok.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            // Finishing steps run only when every stage has passed. The init popup
                            // stays visible, with the OK button shown at the home stage.
                            getInfo();
                            setDirectPrintReceiver();
                            setPreSpitTime();
                            setAutoCleaning(m_setting.AutoCleaning);
                        }

                    }
                }// if (m_isUsbResetComplete == false)
                
            } // if (!m_socketServer.wasabi_connection)
        }


        private void setDirectPrintReceiver()
        {
            // A relative file name, so it is looked up in the current directory. If the file is
            // absent, no callback is registered and nothing is started.
            string I_FILE = "DirectPrintReceiver.exe";
            FileInfo info = new FileInfo(I_FILE);
            if (info.Exists)
            {
                m_directPrintProcessor = DirectPrintProcessor.getInstance;
                // The callback is set before the process starts, so the first image it sends
                // already has a handler.
                m_directPrintProcessor.setCallback(new DirectPrintProcessor.onDirectJob(directPrintCallback), this);
                Process.Start("DirectPrintReceiver.exe");
            }
        }
        /// <summary>
        /// Runs on a non-UI thread. Invoke marshals the work to the UI thread and blocks until the
        /// image is added, so the flag is set before addJobList runs.
        /// </summary>
        private void directPrintCallback(ImageData imageData)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    m_isDirectPrintLoading = true;
                    addJobList(imageData);
                }));
        }

        private void SetCompositionTarget()
        {
            // Rendering fires once per frame drawn, so the clock label updates at the frame rate
            // rather than once a second.
            CompositionTarget.Rendering += CompositionTarget_Rendering;
        }

        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            // Shows the current time in a format such as "2024-01-31 13:05:09", using a 24-hour
            // clock.
            label_date.Content = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        private void leftButtonDown(object sender, RoutedEventArgs e)
        {
            // DragMove needs the left button to be down, which it is, since this runs only from
            // the title bar's MouseLeftButtonDown.
            DragMove();
        }

        private void setSampleGraph()
        {
            // Builds four identical series of five label/value pairs.
            List<KeyValuePair<string, int>> Data1 = new List<KeyValuePair<string, int>>();
            Data1.Add(new KeyValuePair<string, int>("13", 100));
            Data1.Add(new KeyValuePair<string, int>("14", 80));
            Data1.Add(new KeyValuePair<string, int>("15", 50));
            Data1.Add(new KeyValuePair<string, int>("16", 90));
            Data1.Add(new KeyValuePair<string, int>("17", 0));
            List<KeyValuePair<string, int>> Data2 = new List<KeyValuePair<string, int>>();
            Data2.Add(new KeyValuePair<string, int>("13", 100));
            Data2.Add(new KeyValuePair<string, int>("14", 80));
            Data2.Add(new KeyValuePair<string, int>("15", 50));
            Data2.Add(new KeyValuePair<string, int>("16", 90));
            Data2.Add(new KeyValuePair<string, int>("17", 0));
            List<KeyValuePair<string, int>> Data3 = new List<KeyValuePair<string, int>>();
            Data3.Add(new KeyValuePair<string, int>("13", 100));
            Data3.Add(new KeyValuePair<string, int>("14", 80));
            Data3.Add(new KeyValuePair<string, int>("15", 50));
            Data3.Add(new KeyValuePair<string, int>("16", 90));
            Data3.Add(new KeyValuePair<string, int>("17", 0));
            List<KeyValuePair<string, int>> Data4 = new List<KeyValuePair<string, int>>();
            Data4.Add(new KeyValuePair<string, int>("13", 100));
            Data4.Add(new KeyValuePair<string, int>("14", 80));
            Data4.Add(new KeyValuePair<string, int>("15", 50));
            Data4.Add(new KeyValuePair<string, int>("16", 90));
            Data4.Add(new KeyValuePair<string, int>("17", 0));
        }

        private void setSampleSpeedMeter()
        {
        }

        private void setSampleLog()
        {
            // Writes the same block of six fixed lines into the job log twice.
            textbox_jobLog.AppendText("[2018.05.18 13:24:54:003] System Initialize… Ok\r\n");
            textbox_jobLog.AppendText("[2018.05.18 13:24:56:013] Load Image\r\n");
            textbox_jobLog.AppendText("[2018.05.18 13:24:57:031] Start print “Pantera 3.bmp” 1/3\r\n");
            textbox_jobLog.AppendText("[2018.05.18 13:24:57:031] Start print “Pantera 3.bmp” 2/3\r\n");
            textbox_jobLog.AppendText("[2018.05.18 13:24:58:037] Start print “Pantera 3.bmp” 3/3\r\n");
            textbox_jobLog.AppendText("[2018.05.18 13:24:58:037] All job was Finished.\r\n");

            textbox_jobLog.AppendText("[2018.05.18 13:24:54:003] System Initialize… Ok\r\n");
            textbox_jobLog.AppendText("[2018.05.18 13:24:56:013] Load Image\r\n");
            textbox_jobLog.AppendText("[2018.05.18 13:24:57:031] Start print “Pantera 3.bmp” 1/3\r\n");
            textbox_jobLog.AppendText("[2018.05.18 13:24:57:031] Start print “Pantera 3.bmp” 2/3\r\n");
            textbox_jobLog.AppendText("[2018.05.18 13:24:58:037] Start print “Pantera 3.bmp” 3/3\r\n");
            textbox_jobLog.AppendText("[2018.05.18 13:24:58:037] All job was Finished.\r\n");
        }

        private void setTableGrid()
        {
            // With the defaults, this passes 160 × 220.
            table1.setValue(m_nTableWidth, m_nTableHeight);
        }

        private void addJobList(ImageData data)
        {
            // Change(-1, -1) stops both polling timers while the image loads. Neither timer is
            // restarted here.
            m_mcbTimer.Change(-1, -1);
            m_isbTimer.Change(-1, -1);
            toggleLoadingSpinner(true);
            // Index is the item count before the add, so it is 0-based. For example, with 3 items
            // the new one gets Index 3 and the count becomes 4.
            data.Index = lvDataBinding.Items.Count;
            lvDataBinding.Items.Add(data);
            m_nCurrentJobListImageNumber = lvDataBinding.Items.Count;
            // CompareTo returns 0 only when the names compare equal, and only then is true passed
            // to loadImageThread.
            if (m_strCurrentImageDir.CompareTo(m_strDefaultChartFolder) == 0)
            {
                m_printJobProcessor.loadImageThread(data, true);
            }
            else
            {
                m_printJobProcessor.loadImageThread(data, false);
            }
        }

        private void toggleLoadingSpinner(bool isOn, String strText = "Loading...")
        {
            // The status label always shows "Loading...", whatever strText is. strText goes only
            // to the spinner.
            if (isOn) {
                label_status.Content = "Loading...";
                LoadingSpinner.Visibility = Visibility.Visible;
                LoadingSpinner.setText(strText);
            }else
            {
                LoadingSpinner.Visibility = Visibility.Hidden;
                label_status.Content = "Ready";
            }
        }

        /// <summary>
        /// Works like toggleLoadingSpinner but does not set the spinner text, so the last text set
        /// is shown again.
        /// </summary>
        private void toggleInitSpinner(bool isOn)
        {
            if (isOn)
            {
                label_status.Content = "Loading...";
                LoadingSpinner.Visibility = Visibility.Visible;
            }
            else
            {
                LoadingSpinner.Visibility = Visibility.Hidden;
                label_status.Content = "Ready";
            }
        }

        /// <summary>
        /// Also called from timer and print threads, so the popup is filled through the
        /// Dispatcher. btn_message_popup_ok_Click hides it again.
        /// </summary>
        public void messagePopup(string strTitle, string strMessage)
        {
            // Invoke is synchronous, so a calling thread waits until the UI thread has filled and
            // shown the popup.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    label_message_popup_title.Content = strTitle;
                    textblock_message_popup.Text = strMessage;
                    message_popup.Visibility = Visibility.Visible;
                }));
        }

        /// <summary>
        /// The callers attach their own Click handlers to the two buttons after opening; those of
        /// a popup opened before are detached first.
        /// </summary>
        private void selectPopupOpen(string strTitle, string strMessage, string strButton1, string strButton2)
        {
            // Clearing first drops the button handlers of any earlier popup before the caller
            // attaches new ones.
            selectPopupClose();
            label_select_popup_title.Content = strTitle;
            textblock_select_popup.Text = strMessage;
            btn_select_popup_1.Content = strButton1;
            btn_select_popup_2.Content = strButton2;
            select_popup.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Detaches every handler the callers attach on open, so a choice made in one popup
        /// does not also run the handlers of an earlier one.
        /// </summary>
        private void selectPopupClose()
        {
            select_popup.Visibility = Visibility.Hidden;
            // Removing a handler that is not attached has no effect, so this also works when no
            // popup was open.
            btn_select_popup_1.Click -= closePopupOK;
            btn_select_popup_2.Click -= closePopupCancel;
            btn_select_popup_1.Click -= selectCancelAll;
            btn_select_popup_2.Click -= selectSkip;
        }

        /// <summary>
        /// Each line gets a time stamp, e.g. "[2018.05.18 13:24:54:003] SW Close". Also called
        /// from the print thread, so the text box is written through the Dispatcher.
        /// </summary>
        private void addSystemLog(string strLog)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    // The fff specifier adds milliseconds, and the time is joined to them with a
                    // colon, not a period.
                    textbox_systemLog.AppendText("[" + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss:fff") + "] " + strLog + "\r\n");
                }));
        }

        /// <summary>
        /// Same format as addSystemLog, but writes to the job log box. It is also marshalled,
        /// because print callbacks can run off the UI thread.
        /// </summary>
        private void addJobLog(string strLog)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    textbox_jobLog.AppendText("[" + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss:fff") + "] " + strLog + "\r\n");
                }));
        }

        /// <summary>
        /// The error log starts empty each run; btn_advanced_export_Click exports this list.
        /// </summary>
        private void setErrorLog()
        {
            // A plain List is bound as the source, so the view is not told of additions.
            // addErrorLog therefore refreshes the view after each one.
            listview_error_log.ItemsSource = new List<ErrorLogData>();
        }

        /// <summary>
        /// A board's error report becomes the next numbered row, and the list view shows it.
        /// </summary>
        private void addErrorLog(string strTask, string strCode, string strMsg)
        {
            // Expects the List that setErrorLog bound. The new row is appended to that list.
            List<ErrorLogData> listError = listview_error_log.ItemsSource as List<ErrorLogData>;
            // Date and Time are both taken from this single reading, so they always belong to the
            // same moment.
            DateTime now = DateTime.Now;
            listError.Add(new ErrorLogData()
            {
                No = listError.Count + 1,
                Date = now.ToString("yyyy.MM.dd"),
                Time = now.ToString("HH:mm:ss"),
                Event = strTask,
                Status = strCode,
                Contents = strMsg,
            });
            // Needed because List<T> raises no change events. Without the refresh, the new row
            // would not appear.
            listview_error_log.Items.Refresh();
        }
    }
}
