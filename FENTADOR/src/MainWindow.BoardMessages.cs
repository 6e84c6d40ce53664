/*
 * Turns each message from the WASABI and PMB boards and the NAME_WAVEFORM sender into UI updates
 * and follow-up commands. messageCallback has ParsingData split the message into a sender, a
 * command and name=value fields, then branches first on sender and then on command. UI work runs
 * through synchronous Dispatcher.Invoke calls, so the receive thread waits for the window each
 * time. Replies are matched against the shared m_waitingResponseStatus. The cleaning sequence and
 * repeated axis moves advance one reply at a time, each reply sending the next command from here.
 * Fields such as m_nCleaning, the axis destination flags and the servo and home-check flags carry
 * state between messages.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Threading;
using System.Diagnostics;
using System.Collections.Generic;

using System.Windows.Media.Animation;

using System.Windows.Forms;


using MessageBox = System.Windows.MessageBox;


namespace FENTADOR
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Handles one received message; nType is not read. There is no return value: the effects
        /// are UI changes, log entries, updates to shared fields such as m_waitingResponseStatus,
        /// and the next commands sent through m_socketServer. Each UI block runs with
        /// Dispatcher.Invoke, so the method does not return until the window has finished every
        /// block it started.
        /// </summary>
        private void messageCallback(string strData, int nType)
        {
            // Each call builds its own ParsingData. Every strtok pair below goes through this one
            // instance, including the pairs run later inside Invoke delegates, which capture it.
            ParsingData parsingData = new ParsingData();
            // When parsingCommand reports failure, the message is dropped with no status update,
            // log entry or reply.
            if (parsingData.parsingCommand(strData) == true)
            {
                String strSenderName = parsingData.getSenderName();
                String strDeviceCmd = parsingData.getDeviceCMD();

                // setStatus is told about every parsed message, from any sender and with any
                // command, before anything else is examined.
                setStatus(strSenderName, "receive");

                // Only messages from the literal sender "WASABI" with the command "get" are kept
                // off the console; every other parsed message is echoed with its raw text. The
                // test is an OR, so a WASABI message with another command, or a "get" from another
                // sender, is still printed.
                if (strSenderName.CompareTo("WASABI") != 0 || strDeviceCmd.CompareTo("get") != 0)
                {
                    Console.WriteLine("Main messageCallback - " + strData);
                }


                // dataArray holds the message's fields in order, each of the form name=value. When
                // it is null or empty, nothing below runs. So even a stop reply without fields
                // leaves m_waitingResponseStatus unchanged.
                string[] dataArray = parsingData.getDataArray();
                if (dataArray != null && dataArray.Length > 0)
                {
                    String strFirstField = dataArray[0];
                    // strtok is called twice per field: first with the field and '=' to get the
                    // name, then with null to get what follows. The code relies on the second call
                    // continuing the field given to the first. The two calls of a pair must stay
                    // adjacent, with no other strtok between them. For example, a field x=12.5
                    // gives the name x and the value 12.5.
                    String strFirstParam = parsingData.strtok(strFirstField, '=');
                    String strFirstValue = parsingData.strtok(null, '=');

                    // The status is read from the last field. With a single field, the first and
                    // last fields are the same, and the code tokenizes it a second time.
                    // strStatusValue is also read later by the homing branch, inside a delegate
                    // that captures it.
                    String strStatusField = dataArray[dataArray.Length - 1];
                    String strStatusParam = parsingData.strtok(strStatusField, '=');
                    String strStatusValue = parsingData.strtok(null, '=');


                    // The status value is compared against "0\n", so here the trailing newline of
                    // the message is expected to stay on the last field, as in the homing check
                    // further down.
                    if (strStatusParam.CompareTo("status") == 0)
                    {
                        if (strStatusValue.CompareTo("0\n") == 0)
                        {
                            // OK
                        }
                        else
                        {
                            switch (strStatusValue)
                            {
                                case ParsingData.kCMD_ERROR_ERRORDATA: // 1:ERROR_ERRORDATA
                                    break;

                                case ParsingData.kCMD_ERROR_NOTSUPPORTED: // 2:ERROR_NOTSUPPORTED
                                    break;

                                case ParsingData.kCMD_ERROR_OUTOFRANGE: // 3:ERROR_OUTOFRANGE
                                    break;

                                case ParsingData.kCMD_ERROR_NOTSUPPORTEDCMD: // 4:ERROR_NOTSUPPORTEDCMD
                                    break;

                                case ParsingData.kCMD_ERROR_INVALIDSTATUS: // 5:ERROR_INVALIDSTATUS
                                    break;

                                default:
                                    break;
                            }
                        }
                    }

                    
                    // Only three senders are handled: NAME_WAVEFORM, BOARD_NAME_WASABI and
                    // BOARD_NAME_PMB. A message from any other sender ends after the status and
                    // console steps above.
                    if (strSenderName.CompareTo(ParsingData.NAME_WAVEFORM) == 0)
                    {
                        // Waveformeditor.exe Parsing값입니다.
                        switch (strDeviceCmd)
                        {
                            case ParsingData.CMD_WAVEFORM_APPLY:
                                // Dispatcher.Invoke runs the delegate on the window's thread and
                                // blocks this thread until it finishes, which lets the delegate
                                // touch controls and window fields. Because this thread waits, the
                                // strtok calls inside the delegate never overlap with strtok calls
                                // on the receive thread.
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                {
                                    foreach (string param in dataArray)
                                    {
                                        String strParam = parsingData.strtok(param, '=');
                                        String strValue = parsingData.strtok(null, '=');

                                        // showWaveformPopup is called once for each field named
                                        // PARAMETER_FILE, so with two such fields it runs twice
                                        // and m_strWaveformFile ends holding the later value.
                                        // Fields with other names are skipped.
                                        if (strParam.CompareTo(ParsingData.PARAMETER_FILE) == 0)
                                        {
                                            m_strWaveformFile = strValue;
                                            showWaveformPopup();
                                        }
                                    }
                                }));
                                break;

                            default:
                                break;
                        }
                    }
                    else if (strSenderName.CompareTo(ParsingData.BOARD_NAME_WASABI) == 0)
                    {
                        // Commands from the WASABI board. Replies to get, move, set and clean are
                        // matched against m_waitingResponseStatus, which the sends below set
                        // before the command goes out. Error and debug messages are logged
                        // whatever the wait state is.
                        switch (strDeviceCmd)
                        {
                            // Host는 Error, Debug, get을 Wasabi로 보내는 Device는 동일합니다.
                            case ParsingData.CMD_ERROR:
                                // Fields are picked by name, not by position, and unknown names
                                // are skipped. A name that appears twice keeps its last value, and
                                // a missing name leaves an empty string in its place.
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                {
                                    String strTask = "";
                                    String strCode = "";
                                    String strMsg = "";
                                    foreach (string param in dataArray)
                                    {
                                        String strParam = parsingData.strtok(param, '=');
                                        String strValue = parsingData.strtok(null, '=');

                                        if (strParam.CompareTo(ParsingData.PARAMETER_TASK) == 0)
                                        {
                                            strTask = strValue;
                                        }
                                        else if (strParam.CompareTo(ParsingData.PARAMETER_CODE) == 0)
                                        {
                                            strCode = strValue;
                                        }
                                        else if (strParam.CompareTo(ParsingData.PARAMETER_MESSAGE) == 0)
                                        {
                                            strMsg = strValue;
                                        }
                                    }

                                    // For example, with a task value of A, a code value of 7 and a
                                    // message value of jam, the system log gets "[Error][A][7]
                                    // jam" and addErrorLog gets the same three values separately.
                                    String strLog = "[Error][" + strTask + "][" + strCode + "] " + strMsg;
                                    addSystemLog(strLog);
                                    addErrorLog(strTask, strCode, strMsg);
                                }));
                                break;

                            case ParsingData.CMD_DEBUG:
                                // Debug messages are collected the same way, without a code. For
                                // example, a task of A with the message ok logs "[Debug][A] ok".
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                {
                                    String strTask = "";
                                    String strMsg = "";
                                    foreach (string param in dataArray)
                                    {
                                        String strParam = parsingData.strtok(param, '=');
                                        String strValue = parsingData.strtok(null, '=');

                                        if (strParam.CompareTo(ParsingData.PARAMETER_TASK) == 0)
                                        {
                                            strTask = strValue;
                                        }
                                        else if (strParam.CompareTo(ParsingData.PARAMETER_MESSAGE) == 0)
                                        {
                                            strMsg = strValue;
                                        }
                                    }

                                    String strLog = "[Debug][" + strTask + "] " + strMsg;
                                    addSystemLog(strLog);

                                    // Within the Print task, a message containing "Table In"
                                    // anywhere starts timing, and a message equal to "_____PRINT
                                    // DONE_____" stops it. Both checks run on every Print message,
                                    // each on its own.
                                    if (strTask.CompareTo("Print") == 0)
                                    {
                                        if (strMsg.IndexOf("Table In") >= 0)
                                        {
                                            Console.WriteLine("Table In");

                                            // Reset then Start restarts the stopwatch from zero on
                                            // each Table In. A second Table In before PRINT DONE
                                            // therefore starts the count again instead of adding
                                            // to it.
                                            m_stopwatch.Reset();
                                            m_stopwatch.Start();

                                            if (m_elapsedTimer != null)
                                            {
                                                // Change(-1, -1) keeps the previous timer from
                                                // firing again before a new one replaces it in
                                                // m_elapsedTimer; without this step, two timers
                                                // would both keep calling elapsedTime.
                                                m_elapsedTimer.Change(-1, -1);
                                            }
                                            // The new timer calls elapsedTime at once and then
                                            // every 50 ms, on a thread-pool thread, until PRINT
                                            // DONE or the next Table In stops it.
                                            m_elapsedTimer = new System.Threading.Timer(elapsedTime, null, 0, 50);
                                        }

                                        // Unlike the substring test above, this test needs the
                                        // whole message value to equal the marker exactly. The
                                        // stopped stopwatch keeps its elapsed time, and the
                                        // stopped timer is not replaced.
                                        if (strMsg.CompareTo("_____PRINT DONE_____") == 0)
                                        {
                                            Console.WriteLine("Print End");

                                            m_stopwatch.Stop();

                                            if (m_elapsedTimer != null)
                                            {
                                                m_elapsedTimer.Change(-1, -1);
                                            }
                                        }
                                    }
                                }));
                                break;

                            case ParsingData.CMD_GET:
                                // Get replies are told apart by the name of their first field: all
                                // servo state, home-check state, board IO bits, system lines or
                                // machine info. A reply whose first field matches none of these
                                // still reaches the wait-state step after this chain.
                                if (strFirstParam.CompareTo(ParsingData.PARAMETER_ALL_SERVO) == 0)
                                {
                                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                    {
                                        foreach (string param in dataArray)
                                        {
                                            String strParam = parsingData.strtok(param, '=');
                                            String strValue = parsingData.strtok(null, '=');
                                            if (strParam.CompareTo(ParsingData.PARAMETER_X_SERVO) == 0)
                                            {
                                                // image starts as null, so a value that is neither
                                                // VALUE_ON nor VALUE_OFF clears the icon and leaves
                                                // m_isXservoOn and the home button as they were. The
                                                // Y field below works the same way.
                                                BitmapImage image = null;
                                                if (strValue.CompareTo(ParsingData.VALUE_ON) == 0)
                                                {
                                                    m_isXservoOn = true;

                                                    Uri uri = new Uri("Resources/on.png", UriKind.Relative);
                                                    image = new BitmapImage(uri);
                                                    btn_motion_axisx_home.IsEnabled = true;
                                                }
                                                else if (strValue.CompareTo(ParsingData.VALUE_OFF) == 0)
                                                {
                                                    m_isXservoOn = false;

                                                    Uri uri = new Uri("Resources/off.png", UriKind.Relative);
                                                    image = new BitmapImage(uri);
                                                    btn_motion_axisx_home.IsEnabled = false;
                                                }

                                                image_x_servo_connect.Source = image;
                                            }
                                            else if (strParam.CompareTo(ParsingData.PARAMETER_Y_SERVO) == 0)
                                            {
                                                BitmapImage image = null;
                                                if (strValue.CompareTo(ParsingData.VALUE_ON) == 0)
                                                {
                                                    m_isYservoOn = true;

                                                    Uri uri = new Uri("Resources/on.png", UriKind.Relative);
                                                    image = new BitmapImage(uri);
                                                    btn_motion_axisy_home.IsEnabled = true;
                                                }
                                                else if (strValue.CompareTo(ParsingData.VALUE_OFF) == 0)
                                                {
                                                    m_isYservoOn = false;

                                                    Uri uri = new Uri("Resources/off.png", UriKind.Relative);
                                                    image = new BitmapImage(uri);
                                                    btn_motion_axisy_home.IsEnabled = false;
                                                }

                                                image_y_servo_connect.Source = image;
                                            }
                                        }

                                        // The combined icon is on only when both stored axis flags
                                        // are true. An axis missing from this reply keeps its
                                        // state from an earlier reply; for example, X on now and Y
                                        // on from before show the all-servo icon as on. The
                                        // home-check-all button is enabled in both branches.
                                        if (m_isXservoOn == true && m_isYservoOn == true)
                                        {
                                            Uri uri = new Uri("Resources/on.png", UriKind.Relative);
                                            BitmapImage image = new BitmapImage(uri);
                                            image_all_servo_connect.Source = image;

                                            btn_homecheck_all.IsEnabled = true;
                                        }
                                        else
                                        {
                                            Uri uri = new Uri("Resources/off.png", UriKind.Relative);
                                            BitmapImage image = new BitmapImage(uri);
                                            image_all_servo_connect.Source = image;

                                            btn_homecheck_all.IsEnabled = true;
                                        }
                                    }));
                                    // This runs on the receive thread after the Invoke above has
                                    // returned, so the servo flags are already updated. Only this
                                    // get branch is followed by a getAllHomeChecked call.
                                    getAllHomeChecked();
                                }
                                else if (strFirstParam.CompareTo(ParsingData.PARAMETER_ALL_HOMECHECKED) == 0)
                                {
                                    // Each axis's home-check field sets its flag and turns that
                                    // axis's motion buttons on or off. A value other than VALUE_ON
                                    // or VALUE_OFF changes neither the flag nor the buttons.
                                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                    {
                                        foreach (string param in dataArray)
                                        {
                                            String strParam = parsingData.strtok(param, '=');
                                            String strValue = parsingData.strtok(null, '=');
                                            if (strParam.CompareTo(ParsingData.PARAMETER_X_HOMECHECKED) == 0)
                                            {
                                                if (strValue.CompareTo(ParsingData.VALUE_ON) == 0)
                                                {
                                                    m_isXhomeChecked = true;
                                                    enableXMotionButtons(true);
                                                }
                                                else if (strValue.CompareTo(ParsingData.VALUE_OFF) == 0)
                                                {
                                                    m_isXhomeChecked = false;
                                                    enableXMotionButtons(false);
                                                }
                                            }
                                            else if (strParam.CompareTo(ParsingData.PARAMETER_Y_HOMECHECKED) == 0)
                                            {
                                                if (strValue.CompareTo(ParsingData.VALUE_ON) == 0)
                                                {
                                                    m_isYhomeChecked = true;
                                                    enableYMotionButtons(true);
                                                }
                                                else if (strValue.CompareTo(ParsingData.VALUE_OFF) == 0)
                                                {
                                                    m_isYhomeChecked = false;
                                                    enableYMotionButtons(false);
                                                }
                                            }
                                        }

                                        // Jog home is enabled only when both stored flags are
                                        // true. A reply that carries only one axis is therefore
                                        // combined with the other axis's last known state.
                                        if (m_isXhomeChecked == true && m_isYhomeChecked == true)
                                        {
                                            btn_motion_jog_home.IsEnabled = true;

                                            btn_homecheck_all.IsEnabled = true;
                                        }
                                        else
                                        {
                                            btn_motion_jog_home.IsEnabled = false;

                                            btn_homecheck_all.IsEnabled = true;
                                        }
                                    }));
                                }
                                else if (strFirstParam.CompareTo(ParsingData.PARAMETER_MCB_DC_IO) == 0)
                                {
                                    // Board IO reply. A PARAMETER_X or PARAMETER_Y field carries a
                                    // hex byte whose eight bits are stored in m_sensorStatus. Each
                                    // bit is then shown on its ellipse, YellowGreen when set and
                                    // Gray when clear. Fields with other names are ignored.
                                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                    {
                                        foreach (string param in dataArray)
                                        {
                                            String strParam = parsingData.strtok(param, '=');
                                            String strValue = parsingData.strtok(null, '=');
                                            byte n;

                                            switch (strParam)
                                            {
                                                case ParsingData.PARAMETER_X:
                                                    // The value is read as base 16 and cast to byte,
                                                    // which keeps only the low eight bits; 1FF, for
                                                    // instance, becomes 0xFF. For example, A5 gives
                                                    // binary 10100101, so FrontWiper, DownCap, HomeX and
                                                    // ServoAlmX are true and the other four are false. A
                                                    // non-hex value makes Convert.ToInt32 throw, and
                                                    // Invoke passes that exception back to this thread.
                                                    int val = Convert.ToInt32(strValue, 16);
                                                    n = (byte)val;
                                                    // Bit layout for X, lowest bit first: FrontWiper,
                                                    // HomeWiper, DownCap, UpCap, EndLimitX, HomeX,
                                                    // HomeLimitX, ServoAlmX.
                                                    m_sensorStatus.FrontWiper = ((n & 0x01) == 0x01) ? true : false;
                                                    m_sensorStatus.HomeWiper = ((n & 0x02) == 0x02) ? true : false;
                                                    m_sensorStatus.DownCap = ((n & 0x04) == 0x04) ? true : false;
                                                    m_sensorStatus.UpCap = ((n & 0x08) == 0x08) ? true : false;
                                                    m_sensorStatus.EndLimitX = ((n & 0x10) == 0x10) ? true : false;
                                                    m_sensorStatus.HomeX = ((n & 0x20) == 0x20) ? true : false;
                                                    m_sensorStatus.HomeLimitX = ((n & 0x40) == 0x40) ? true : false;
                                                    m_sensorStatus.ServoAlmX = ((n & 0x80) == 0x80) ? true : false;

                                                    // A new brush is set on every X field, so each X
                                                    // field repaints all eight of its indicators from
                                                    // the bits of this reply alone.
                                                    if (m_sensorStatus.FrontWiper == true)
                                                    {
                                                        ellipse_wiper_end.Fill = new SolidColorBrush(Colors.YellowGreen);
                                                    }
                                                    else
                                                    {
                                                        ellipse_wiper_end.Fill = new SolidColorBrush(Colors.Gray);
                                                    }

                                                    if (m_sensorStatus.HomeWiper == true)
                                                    {
                                                        ellipse_wiper_home.Fill = new SolidColorBrush(Colors.YellowGreen);
                                                    }
                                                    else
                                                    {
                                                        ellipse_wiper_home.Fill = new SolidColorBrush(Colors.Gray);
                                                    }

                                                    if (m_sensorStatus.DownCap == true)
                                                    {
                                                        ellipse_capping_down.Fill = new SolidColorBrush(Colors.YellowGreen);
                                                    }
                                                    else
                                                    {
                                                        ellipse_capping_down.Fill = new SolidColorBrush(Colors.Gray);
                                                    }

                                                    if (m_sensorStatus.UpCap == true)
                                                    {
                                                        ellipse_capping_up.Fill = new SolidColorBrush(Colors.YellowGreen);
                                                    }
                                                    else
                                                    {
                                                        ellipse_capping_up.Fill = new SolidColorBrush(Colors.Gray);
                                                    }

                                                    if (m_sensorStatus.EndLimitX == true)
                                                    {
                                                        ellipse_x_end_limit.Fill = new SolidColorBrush(Colors.YellowGreen);
                                                    }
                                                    else
                                                    {
                                                        ellipse_x_end_limit.Fill = new SolidColorBrush(Colors.Gray);
                                                    }

                                                    if (m_sensorStatus.HomeX == true)
                                                    {
                                                        ellipse_x_home.Fill = new SolidColorBrush(Colors.YellowGreen);
                                                    }
                                                    else
                                                    {
                                                        ellipse_x_home.Fill = new SolidColorBrush(Colors.Gray);
                                                    }

                                                    if (m_sensorStatus.HomeLimitX == true)
                                                    {
                                                        ellipse_x_home_limit.Fill = new SolidColorBrush(Colors.YellowGreen);
                                                    }
                                                    else
                                                    {
                                                        ellipse_x_home_limit.Fill = new SolidColorBrush(Colors.Gray);
                                                    }

                                                    if (m_sensorStatus.ServoAlmX == true)
                                                    {
                                                        ellipse_x_alarm.Fill = new SolidColorBrush(Colors.YellowGreen);
                                                    }
                                                    else
                                                    {
                                                        ellipse_x_alarm.Fill = new SolidColorBrush(Colors.Gray);
                                                    }
                                                    break;

                                                case ParsingData.PARAMETER_Y:
                                                    // val is the variable declared in the PARAMETER_X
                                                    // section. Switch sections share one scope, so this
                                                    // assignment depends on that declaration, and
                                                    // declaring val again here would not compile.
                                                    val = Convert.ToInt32(strValue, 16);
                                                    n = (byte)val;
                                                    // Bit layout for Y, lowest bit first: LaserY2,
                                                    // DownZ2, UpZ2, StandbyY2, EndLimitY2, HomeLimitY2,
                                                    // HomeY2, ServoAlmY2. Home limit and home sit at
                                                    // 0x20 and 0x40 here, the reverse of the X byte, so
                                                    // the same byte value lights different indicators on
                                                    // the two axes.
                                                    m_sensorStatus.LaserY2 = ((n & 0x01) == 0x01) ? true : false;
                                                    m_sensorStatus.DownZ2 = ((n & 0x02) == 0x02) ? true : false;
                                                    m_sensorStatus.UpZ2 = ((n & 0x04) == 0x04) ? true : false;
                                                    m_sensorStatus.StandbyY2 = ((n & 0x08) == 0x08) ? true : false;
                                                    m_sensorStatus.EndLimitY2 = ((n & 0x10) == 0x10) ? true : false;
                                                    m_sensorStatus.HomeLimitY2 = ((n & 0x20) == 0x20) ? true : false;
                                                    m_sensorStatus.HomeY2 = ((n & 0x40) == 0x40) ? true : false;
                                                    m_sensorStatus.ServoAlmY2 = ((n & 0x80) == 0x80) ? true : false;

                                                    if (m_sensorStatus.LaserY2 == true)
                                                    {
                                                        ellipse_yg_top.Fill = new SolidColorBrush(Colors.YellowGreen);
                                                    }
                                                    else
                                                    {
                                                        ellipse_yg_top.Fill = new SolidColorBrush(Colors.Gray);
                                                    }

                                                    if (m_sensorStatus.DownZ2 == true)
                                                    {
                                                        ellipse_yg_down.Fill = new SolidColorBrush(Colors.YellowGreen);
                                                    }
                                                    else
                                                    {
                                                        ellipse_yg_down.Fill = new SolidColorBrush(Colors.Gray);
                                                    }

                                                    if (m_sensorStatus.UpZ2 == true)
                                                    {
                                                        ellipse_yg_up.Fill = new SolidColorBrush(Colors.YellowGreen);
                                                    }
                                                    else
                                                    {
                                                        ellipse_yg_up.Fill = new SolidColorBrush(Colors.Gray);
                                                    }

                                                    if (m_sensorStatus.EndLimitY2 == true)
                                                    {
                                                        ellipse_yg_end_limit.Fill = new SolidColorBrush(Colors.YellowGreen);
                                                    }
                                                    else
                                                    {
                                                        ellipse_yg_end_limit.Fill = new SolidColorBrush(Colors.Gray);
                                                    }

                                                    if (m_sensorStatus.HomeY2 == true)
                                                    {
                                                        ellipse_yg_home.Fill = new SolidColorBrush(Colors.YellowGreen);
                                                    }
                                                    else
                                                    {
                                                        ellipse_yg_home.Fill = new SolidColorBrush(Colors.Gray);
                                                    }

                                                    if (m_sensorStatus.HomeLimitY2 == true)
                                                    {
                                                        ellipse_yg_home_limit.Fill = new SolidColorBrush(Colors.YellowGreen);
                                                    }
                                                    else
                                                    {
                                                        ellipse_yg_home_limit.Fill = new SolidColorBrush(Colors.Gray);
                                                    }

                                                    if (m_sensorStatus.ServoAlmY2 == true)
                                                    {
                                                        ellipse_yg_alarm.Fill = new SolidColorBrush(Colors.YellowGreen);
                                                    }
                                                    else
                                                    {
                                                        ellipse_yg_alarm.Fill = new SolidColorBrush(Colors.Gray);
                                                    }
                                                    break;

                                                default:
                                                    break;
                                            }
                                        }
                                    }));
                                }
                                else if (strFirstParam.CompareTo(ParsingData.PARAMETER_SYSTEM) == 0)
                                {
                                    // The reply to the system log's error-code button: each field
                                    // goes into the system log.
                                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                    {
                                        foreach (string param in dataArray)
                                        {
                                            // Each field is logged whole, name and value together.
                                            // Trim drops the trailing newline kept on the last
                                            // field, along with any surrounding spaces.
                                            addSystemLog("[System] " + param.Trim());
                                        }
                                    }));
                                }
                                else if (strFirstParam.CompareTo(ParsingData.CMD_INFO) == 0)
                                {
                                    // Machine info reply. Each recognised field is stored in
                                    // m_machineInfo, and the top and left offsets also fill their
                                    // text boxes. Unknown field names are ignored, and a missing
                                    // field leaves its stored value untouched.
                                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                    {
                                        foreach (string param in dataArray)
                                        {
                                            String strParam = parsingData.strtok(param, '=');
                                            String strValue = parsingData.strtok(null, '=');
                                            switch (strParam)
                                            {
                                                case ParsingData.CMD_TIME:
                                                    Console.WriteLine("Time : " + strValue);

                                                    // The time value is passed to setDate as received;
                                                    // it is not parsed here.
                                                    m_machineInfo.setDate(strValue);

                                                    break;

                                                case ParsingData.PARAMETER_VERSION:
                                                    Console.WriteLine("Version : " + strValue);

                                                    m_machineInfo.setVersion(strValue);
                                                    break;

                                                case ParsingData.PARAMETER_SERIAL:
                                                    Console.WriteLine("Serial : " + strValue);

                                                    m_machineInfo.setSerial(strValue);
                                                    break;

                                                case ParsingData.PARAMETER_TOP:
                                                    Console.WriteLine("Top : " + strValue);

                                                    // float.Parse uses the current culture, so a value
                                                    // such as 12.5 parses only where the period is the
                                                    // decimal separator. A value that fails to parse
                                                    // throws before the text box is filled.
                                                    m_machineInfo.setTopOffset(float.Parse(strValue));
                                                    textbox_mechanic_offset_y1.Text = strValue;
                                                    break;

                                                case ParsingData.PARAMETER_LEFT:
                                                    Console.WriteLine("Left : " + strValue);

                                                    m_machineInfo.setLeftOffset(float.Parse(strValue));
                                                    // The left offset goes to the X1 box and the top
                                                    // offset to the Y1 box; both boxes show the raw
                                                    // text, not the parsed float.
                                                    textbox_mechanic_offset_x1.Text = strValue;
                                                    break;

                                                default:
                                                    break;
                                            }
                                        }

                                        // The software version is the constant SW_VERSION. The
                                        // firmware version and serial come from m_machineInfo, so
                                        // any field this reply did not carry shows its earlier
                                        // value.
                                        addSystemLog("SW Ver. : " + SW_VERSION);
                                        addSystemLog("FW Ver. : " + m_machineInfo.getVersion());
                                        addSystemLog("Serial : " + m_machineInfo.getSerial());

                                        label_sw_version.Content = "SW Ver. : " + SW_VERSION;
                                        label_fw_version.Content = "FW Ver. : " + m_machineInfo.getVersion();
                                        label_serial.Content = "Serial : " + m_machineInfo.getSerial();
                                    }));
                                }

                                // After any get reply, whatever its first field, a pending
                                // GetServoAll or servo wait is cleared. Other wait states are left
                                // for their own replies.
                                switch (m_waitingResponseStatus)
                                {
                                    case WaitingStatus.None:
                                        break;

                                    case WaitingStatus.GetServoAll:
                                        m_waitingResponseStatus = WaitingStatus.None;
                                        break;

                                    case WaitingStatus.ServoX:
                                    case WaitingStatus.ServoY:
                                    case WaitingStatus.ServoB:
                                    case WaitingStatus.ServoAll:
                                        m_waitingResponseStatus = WaitingStatus.None;
                                        break;

                                    default:
                                        break;
                                }
                                break;


                            // A move reply carries positions and also marks the move recorded in
                            // m_waitingResponseStatus as complete. The positions are shown first;
                            // then the wait state decides the next command.
                            case ParsingData.CMD_MOVE:
                                Console.WriteLine("ParsingData.CMD_MOVE");
                                string[] moveArray = dataArray;
                                // Each field gets its own Invoke. strField is declared inside the
                                // loop, so each delegate sees its own field, and because each
                                // Invoke waits, the fields are handled in order.
                                for (int i = 0; i < moveArray.Length; i++)
                                {
                                    String strField = moveArray[i];
                                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                    {
                                        String strParam = parsingData.strtok(strField, '=');
                                        String strValue = parsingData.strtok(null, '=');

                                        // x updates the X label and m_dXPos; xe logs that stored
                                        // position together with its own value; b1 and b2 only
                                        // update the Y1 and Y2 labels. Other names are ignored.
                                        if (strParam.CompareTo("x") == 0)
                                        {
                                            labelEncoderX.Content = strValue + " mm";

                                            // double.Parse follows the current culture. The label
                                            // is set first, so a value that fails to parse still
                                            // appears on screen before the exception.
                                            m_dXPos = double.Parse(strValue);
                                        }
                                        else if (strParam.CompareTo("xe") == 0)
                                        {
                                            // The job log line pairs m_dXPos with element 261 of
                                            // the print job processor's data, which must hold at
                                            // least 262 elements. If x comes before xe in the same
                                            // message, the logged position is from this message;
                                            // otherwise it is from an earlier one.
                                            uint[] readData = m_printJobProcessor.getData();
                                            uint encoder = readData[261];
                                            String strLog = "position : " + m_dXPos + " || Encoder(Servo) : " + strValue + " || Encoder(PMB) : " + encoder;
                                            addJobLog(strLog);
                                        }
                                        else if (strParam.CompareTo("b1") == 0)
                                        {
                                            labelEncoderY1.Content = strValue + " mm";
                                        }
                                        else if (strParam.CompareTo("b2") == 0)
                                        {
                                            labelEncoderY2.Content = strValue + " mm";
                                        }
                                    }));
                                }

                                switch (m_waitingResponseStatus)
                                {
                                    // The X move has finished. During cleaning, the wipering step
                                    // goes on to purging and any other cleaning step ends the
                                    // wait. Outside cleaning, repeat mode sends the next leg;
                                    // otherwise the wait is cleared.
                                    case WaitingStatus.MoveX:
                                        Console.WriteLine("WaitingStatus.MoveX");
                                        if (m_nCleaning > 0)
                                        {
                                            if (m_nCleaning == CLEANING_PROC_WIPERING)
                                            {
                                                // The sleep runs inside Invoke, so both the window
                                                // thread and this receive thread are held for the
                                                // 500 ms before purging is called.
                                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                                {
                                                    //PMB와의 타이밍의 문제로 0.5초의 충분한 지연 후 Purging Start합니다.
                                                    Thread.Sleep(500);

                                                    purging();
                                                }));
                                            }
                                            else
                                            {
                                                // A cleaning step other than wipering finishes with
                                                // this reply, and the wait goes back to None.
                                                setWaitingStatus(WaitingStatus.None, 10000);
                                            }
                                        }
                                        else
                                        {
                                            // Repeat mode alternates legs with m_nAxisXDest. A
                                            // value of 0 sends the next move to textbox_axisxEnd
                                            // and sets the flag to 1; a value of 1 sends it to
                                            // textbox_axisxStart and sets it to 0. So the moves go
                                            // start, end, start, end until m_isAxisXRepeat is
                                            // false, and then the next reply clears the wait.
                                            if (m_isAxisXRepeat == true)
                                            {
                                                if (m_nAxisXDest == 0)
                                                {
                                                    // The pause between legs sleeps this receive thread
                                                    // for 100 ms, so no other message is
                                                    // handled while it waits.
                                                    Thread.Sleep(100);

                                                    // The flag flips before the command is sent, so the
                                                    // reply to this move takes the other branch. The box
                                                    // text is sent exactly as typed.
                                                    m_nAxisXDest = 1;

                                                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                                    {
                                                        // Only the leg toward the end calls setWaitingStatus
                                                        // again. The leg toward the start sends its command
                                                        // with the wait state left at MoveX.
                                                        setWaitingStatus(WaitingStatus.MoveX, 10000);
                                                        m_socketServer.makeMessage(ParsingData.DEVICE_ADDRESS, ParsingData.BOARD_NAME_WASABI, ParsingData.DEVICE_ADDRESS, ParsingData.CMD_MOVE, new List<String>() { ParsingData.PARAMETER_X + "=" + textbox_axisxEnd.Text });

                                                        Console.WriteLine("To End");
                                                    }));
                                                }
                                                else if (m_nAxisXDest == 1)
                                                {
                                                    Thread.Sleep(100);

                                                    m_nAxisXDest = 0;

                                                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                                    {
                                                        m_socketServer.makeMessage(ParsingData.DEVICE_ADDRESS, ParsingData.BOARD_NAME_WASABI, ParsingData.DEVICE_ADDRESS, ParsingData.CMD_MOVE, new List<String>() { ParsingData.PARAMETER_X + "=" + textbox_axisxStart.Text });

                                                        Console.WriteLine("To Start");
                                                    }));
                                                }
                                            }
                                            else
                                            {
                                                setWaitingStatus(WaitingStatus.None, 10000);
                                            }
                                        }
                                        break;

                                    case WaitingStatus.MoveY:
                                        Console.WriteLine("WaitingStatus.MoveY");
                                        // Y repeat works like X, using textbox_axisyStart and
                                        // textbox_axisyEnd, but with no 100 ms pause and no
                                        // setWaitingStatus call on either leg. SetY has already
                                        // stopped the timeout when repeat is on.
                                        if (m_isAxisYRepeat == true)
                                        {
                                            if (m_nAxisYDest == 0)
                                            {
                                                m_nAxisYDest = 1;

                                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                                {
                                                    m_socketServer.makeMessage(ParsingData.DEVICE_ADDRESS, ParsingData.BOARD_NAME_WASABI, ParsingData.DEVICE_ADDRESS, ParsingData.CMD_MOVE, new List<String>() { ParsingData.PARAMETER_Y + "=" + textbox_axisyEnd.Text });
                                                }));
                                            }
                                            else if (m_nAxisYDest == 1)
                                            {
                                                m_nAxisYDest = 0;

                                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                                {
                                                    m_socketServer.makeMessage(ParsingData.DEVICE_ADDRESS, ParsingData.BOARD_NAME_WASABI, ParsingData.DEVICE_ADDRESS, ParsingData.CMD_MOVE, new List<String>() { ParsingData.PARAMETER_Y + "=" + textbox_axisyStart.Text });
                                                }));
                                            }
                                        }
                                        else
                                        {
                                            setWaitingStatus(WaitingStatus.None, 10000);
                                        }
                                        break;

                                    case WaitingStatus.MoveB:
                                        Console.WriteLine("WaitingStatus.MoveB");
                                        // B repeat matches Y, using textbox_axisbStart and
                                        // textbox_axisbEnd. When repeat is off, the wait is
                                        // cleared by assigning None directly.
                                        if (m_isAxisBRepeat == true)
                                        {
                                            if (m_nAxisBDest == 0)
                                            {
                                                m_nAxisBDest = 1;

                                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                                {
                                                    m_socketServer.makeMessage(ParsingData.DEVICE_ADDRESS, ParsingData.BOARD_NAME_WASABI, ParsingData.DEVICE_ADDRESS, ParsingData.CMD_MOVE, new List<String>() { ParsingData.PARAMETER_B + "=" + textbox_axisbEnd.Text });
                                                }));
                                            }
                                            else if (m_nAxisBDest == 1)
                                            {
                                                m_nAxisBDest = 0;

                                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                                {
                                                    m_socketServer.makeMessage(ParsingData.DEVICE_ADDRESS, ParsingData.BOARD_NAME_WASABI, ParsingData.DEVICE_ADDRESS, ParsingData.CMD_MOVE, new List<String>() { ParsingData.PARAMETER_B + "=" + textbox_axisbStart.Text });
                                                }));
                                            }
                                        }
                                        else
                                        {
                                            m_waitingResponseStatus = WaitingStatus.None;
                                        }
                                        break;

                                    // A capping-up reply is only logged; m_waitingResponseStatus
                                    // stays CappingUp.
                                    case WaitingStatus.CappingUp:
                                        Console.WriteLine("WaitingStatus.CappingUp");

                                        break;

                                    case WaitingStatus.CappingDown:
                                        Console.WriteLine("WaitingStatus.CappingDown");

                                        // During wipering, the capping-down reply leads to setting
                                        // the X motion parameters. Their set reply arrives as SetX
                                        // and, with m_nCleaning still at wipering, sends the X
                                        // move that leads to purging. Outside wipering, the wait
                                        // stays CappingDown.
                                        if (m_nCleaning == CLEANING_PROC_WIPERING)
                                        {
                                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                            {
                                                Thread.Sleep(500);

                                                setWaitingStatus(WaitingStatus.SetX, 10000);

                                                // Acceleration and deceleration both come from
                                                // textbox_axisxAccDec, and velocity from
                                                // textbox_axisxVelocity, as typed. setWaitingStatus
                                                // runs first, so the reply finds SetX waiting.
                                                m_socketServer.makeMessage(ParsingData.DEVICE_ADDRESS, ParsingData.BOARD_NAME_WASABI, ParsingData.DEVICE_ADDRESS, ParsingData.CMD_SET, new List<String>() { ParsingData.PARAMETER_X_ACC + "=" + textbox_axisxAccDec.Text, ParsingData.PARAMETER_X_DEC + "=" + textbox_axisxAccDec.Text, ParsingData.PARAMETER_X_VEL + "=" + textbox_axisxVelocity.Text });

                                            }));
                                        }
                                        break;

                                    case WaitingStatus.MoveWiperHome:
                                        Console.WriteLine("WaitingStatus.MoveWiperHome");
                                        // When the wiper reaches home during wipering, the
                                        // sequence ends; outside wipering, the reply only clears
                                        // the wait.
                                        if (m_nCleaning == CLEANING_PROC_WIPERING)
                                        {
                                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                            {
                                                Thread.Sleep(500);

                                                // m_nCleaning is cleared first. The wait stays
                                                // MoveWiperHome, so the reply to the X=0 move sent
                                                // next comes back here with m_nCleaning at 0, takes
                                                // the else branch and clears the wait.
                                                m_nCleaning = 0;

                                                m_socketServer.makeMessage(ParsingData.DEVICE_ADDRESS, ParsingData.BOARD_NAME_WASABI, ParsingData.DEVICE_ADDRESS, ParsingData.CMD_MOVE, new List<String>() { ParsingData.PARAMETER_X + "=" + 0.ToString() });

                                                // Status polling starts again, with servo and board
                                                // IO offset by 500 ms so their replies do not arrive
                                                // together. The old timers are disposed first.
                                                m_mcbTimer.Dispose();
                                                m_isbTimer.Dispose();
                                                m_mcbTimer = new System.Threading.Timer(getAllServo, null, 0, 1000);
                                                m_isbTimer = new System.Threading.Timer(getBoardIO, null, 500, 1000);
                                                // The jog, cleaning and autoscan controls are
                                                // enabled again once the sequence ends.
                                                motion_jog.IsEnabled = true;
                                                btn_cleaning.IsEnabled = true;
                                                btn_autoscan.IsEnabled = true;

                                            }));
                                        }
                                        else
                                        {
                                            m_waitingResponseStatus = WaitingStatus.None;
                                        }
                                        break;

                                    case WaitingStatus.MoveWiperEnd:
                                        Console.WriteLine("WaitingStatus.MoveWiperEnd");
                                        // At the wiper end, wipering continues with cappingDown
                                        // after a 500 ms pause held on the window thread. Outside
                                        // wipering, the reply only clears the wait.
                                        if (m_nCleaning == CLEANING_PROC_WIPERING)
                                        {
                                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                            {
                                                Thread.Sleep(500);
                                                cappingDown();
                                            }));
                                        }
                                        else
                                        {
                                            m_waitingResponseStatus = WaitingStatus.None;
                                        }
                                        break;

                                    // Any homing reply ends the wait and hides the spinner. The
                                    // failure flag changes only when the first field is
                                    // PARAMETER_ALL_SERVO with VALUE_HOMING: a status of 0 clears
                                    // it and any other status sets it. Other homing replies leave
                                    // the flag as it was.
                                    case WaitingStatus.HomingX:
                                    case WaitingStatus.HomingY:
                                    case WaitingStatus.HomingB:
                                    case WaitingStatus.HomingAll:
                                        m_waitingResponseStatus = WaitingStatus.None;

                                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                        {
                                            toggleLoadingSpinner(false, "Loading...");

                                            // Home Check결과를 받아 Home Check Failed를 확인합니다.
                                            // On : Success / Off : Failed
                                            if (strFirstParam.CompareTo(ParsingData.PARAMETER_ALL_SERVO) == 0 && strFirstValue.CompareTo(ParsingData.VALUE_HOMING) == 0)
                                            {
                                                if (strStatusValue.CompareTo("0\n") == 0)
                                                {
                                                    m_isHomeCheckFailed = false;
                                                }
                                                else
                                                {
                                                    m_isHomeCheckFailed = true;
                                                }
                                            }

                                            // Each axis named in the reply is marked home-checked
                                            // and gets its motion buttons enabled, whatever its
                                            // value; PARAMETER_ALL_SERVO marks both axes. So a
                                            // reply with only an X field leaves m_isYhomeChecked
                                            // as it was, and jog home then follows both flags.
                                            foreach (string param in dataArray)
                                            {
                                                String strParam = parsingData.strtok(param, '=');
                                                String strValue = parsingData.strtok(null, '=');

                                                if (strParam.CompareTo(ParsingData.PARAMETER_ALL_SERVO) == 0)
                                                {
                                                    m_isXhomeChecked = true;
                                                    enableXMotionButtons(true);
                                                    m_isYhomeChecked = true;
                                                    enableYMotionButtons(true);
                                                }
                                                else if (strParam.CompareTo(ParsingData.PARAMETER_X) == 0)
                                                {
                                                    m_isXhomeChecked = true;
                                                    enableXMotionButtons(true);
                                                }
                                                else if (strParam.CompareTo(ParsingData.PARAMETER_Y) == 0)
                                                {
                                                    m_isYhomeChecked = true;
                                                    enableYMotionButtons(true);
                                                }
                                            }

                                            if (m_isXhomeChecked == true && m_isYhomeChecked == true)
                                            {
                                                btn_motion_jog_home.IsEnabled = true;
                                            }
                                            else
                                            {
                                                btn_motion_jog_home.IsEnabled = false;
                                            }
                                        }));

                                        break;

                                    default:
                                        break;
                                }
                                break;

                            // A stop reply clears any wait state, whichever command was pending,
                            // and does not hide the spinner.
                            case ParsingData.CMD_STOP:
                                Console.WriteLine("ParsingData.CMD_STOP");
                                m_waitingResponseStatus = WaitingStatus.None;
                                break;

                            case ParsingData.CMD_SET:
                                Console.WriteLine("ParsingData.CMD_SET");
                                // A set reply whose first field is PARAMETER_USB_30 with
                                // VALUE_USB_RESET marks the USB reset as complete. The same reply
                                // still goes through the wait-state switch below.
                                if (strFirstParam.CompareTo(ParsingData.PARAMETER_USB_30) == 0 && strFirstValue.CompareTo(ParsingData.VALUE_USB_RESET) == 0)
                                {
                                    m_isUsbResetComplete = true;
                                }
                                switch (m_waitingResponseStatus)
                                {
                                    // The X motion parameters are set, so the X move follows and
                                    // the wait becomes MoveX. A cleaning step picks a fixed
                                    // target; otherwise m_nAxisXDest picks the start or end box.
                                    case WaitingStatus.SetX:
                                        Console.WriteLine("WaitingStatus.SetX");
                                        setWaitingStatus(WaitingStatus.MoveX, 10000);
                                        if (m_nCleaning > 0)
                                        {
                                            switch (m_nCleaning)
                                            {
                                                // For these two steps, m_nCleaning is cleared before
                                                // sending, so the reply to the move takes the
                                                // non-cleaning path in the MoveX case.
                                                case CLEANING_PROC_MOVE_WIPER_CAP_DOWN:
                                                    m_nCleaning = 0;

                                                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                                    {
                                                        m_socketServer.makeMessage(ParsingData.DEVICE_ADDRESS, ParsingData.BOARD_NAME_WASABI, ParsingData.DEVICE_ADDRESS, ParsingData.CMD_MOVE, new List<String>() { ParsingData.PARAMETER_X + "=" + 0.ToString() });
                                                    }));

                                                    break;

                                                case CLEANING_PROC_MOVE_WIPER_END:
                                                    m_nCleaning = 0;

                                                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                                    {
                                                        m_socketServer.makeMessage(ParsingData.DEVICE_ADDRESS, ParsingData.BOARD_NAME_WASABI, ParsingData.DEVICE_ADDRESS, ParsingData.CMD_MOVE, new List<String>() { ParsingData.PARAMETER_X + "=" + 1904.ToString() });
                                                    }));

                                                    break;

                                                // Wipering keeps m_nCleaning set, so the MoveX reply
                                                // to this move pauses and then calls purging.
                                                case CLEANING_PROC_WIPERING:
                                                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                                    {
                                                        m_socketServer.makeMessage(ParsingData.DEVICE_ADDRESS, ParsingData.BOARD_NAME_WASABI, ParsingData.DEVICE_ADDRESS, ParsingData.CMD_MOVE, new List<String>() { ParsingData.PARAMETER_X + "=" + 1904.ToString() });
                                                    }));

                                                    break;

                                                default:
                                                    break;
                                            }
                                        }
                                        else
                                        {
                                            // With m_nAxisXDest at 0, the first move goes to the
                                            // start box; with 1, it goes to the end box. Any other
                                            // value sends nothing and leaves the wait at MoveX.
                                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                            {
                                                if (m_nAxisXDest == 0)
                                                {
                                                    m_socketServer.makeMessage(ParsingData.DEVICE_ADDRESS, ParsingData.BOARD_NAME_WASABI, ParsingData.DEVICE_ADDRESS, ParsingData.CMD_MOVE, new List<String>() { ParsingData.PARAMETER_X + "=" + textbox_axisxStart.Text });
                                                }
                                                else if (m_nAxisXDest == 1)
                                                {
                                                    m_socketServer.makeMessage(ParsingData.DEVICE_ADDRESS, ParsingData.BOARD_NAME_WASABI, ParsingData.DEVICE_ADDRESS, ParsingData.CMD_MOVE, new List<String>() { ParsingData.PARAMETER_X + "=" + textbox_axisxEnd.Text });
                                                }
                                            }));
                                        }
                                        break;

                                    case WaitingStatus.SetY:
                                        Console.WriteLine("WaitingStatus.SetY1");
                                        // When repeating, the wait status is set without a
                                        // timeout and the one armed with SetY is stopped, so a
                                        // repeat run is never cut off by the 10 s timer.
                                        if (m_isAxisYRepeat)
                                        {
                                            m_waitingResponseStatus = WaitingStatus.MoveY;
                                            m_timeoutTimer.Change(-1, -1);
                                        }
                                        else
                                        {
                                            setWaitingStatus(WaitingStatus.MoveY, 10000);
                                        }
                                        // m_nAxisYDest picks the first target the same way as for
                                        // X. The MoveY reply then continues the repeat or clears
                                        // the wait.
                                        if (m_nAxisYDest == 0)
                                        {
                                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                            {
                                                m_socketServer.makeMessage(ParsingData.DEVICE_ADDRESS, ParsingData.BOARD_NAME_WASABI, ParsingData.DEVICE_ADDRESS, ParsingData.CMD_MOVE, new List<String>() { ParsingData.PARAMETER_Y + "=" + textbox_axisyStart.Text });
                                            }));
                                        }
                                        else if (m_nAxisYDest == 1)
                                        {
                                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                            {
                                                m_socketServer.makeMessage(ParsingData.DEVICE_ADDRESS, ParsingData.BOARD_NAME_WASABI, ParsingData.DEVICE_ADDRESS, ParsingData.CMD_MOVE, new List<String>() { ParsingData.PARAMETER_Y + "=" + textbox_axisyEnd.Text });
                                            }));
                                        }
                                        break;

                                    case WaitingStatus.SetB:
                                        Console.WriteLine("WaitingStatus.SetY2");
                                        // SetB mirrors SetY for the B axis, including stopping
                                        // m_timeoutTimer when repeat is on.
                                        if (m_isAxisBRepeat)
                                        {
                                            m_waitingResponseStatus = WaitingStatus.MoveB;
                                            m_timeoutTimer.Change(-1, -1);
                                        }
                                        else
                                        {
                                            setWaitingStatus(WaitingStatus.MoveB, 10000);
                                        }
                                        if (m_nAxisBDest == 0)
                                        {
                                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                            {
                                                m_socketServer.makeMessage(ParsingData.DEVICE_ADDRESS, ParsingData.BOARD_NAME_WASABI, ParsingData.DEVICE_ADDRESS, ParsingData.CMD_MOVE, new List<String>() { ParsingData.PARAMETER_B + "=" + textbox_axisbStart.Text });
                                            }));
                                        }
                                        else if (m_nAxisBDest == 1)
                                        {
                                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                            {
                                                m_socketServer.makeMessage(ParsingData.DEVICE_ADDRESS, ParsingData.BOARD_NAME_WASABI, ParsingData.DEVICE_ADDRESS, ParsingData.CMD_MOVE, new List<String>() { ParsingData.PARAMETER_B + "=" + textbox_axisbEnd.Text });
                                            }));
                                        }
                                        break;

                                    // A set reply that completes a servo on/off command only
                                    // clears the wait.
                                    case WaitingStatus.ServoX:
                                    case WaitingStatus.ServoY:
                                    case WaitingStatus.ServoB:
                                    case WaitingStatus.ServoAll:
                                        Console.WriteLine("WaitingStatus.ServoX/Y1/Y2/All");
                                        m_waitingResponseStatus = WaitingStatus.None;
                                        break;

                                    case WaitingStatus.Spitting:
                                        // Spitting ends with its set reply, which clears the wait
                                        // and hides the spinner on the window thread.
                                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                        {
                                            setWaitingStatus(WaitingStatus.None, 10000);
                                            toggleLoadingSpinner(false, "Loading...");
                                        }));
                                        break;

                                    default:
                                        break;
                                }
                                break;

                            case ParsingData.CMD_PRINT:
                                break;

                            case ParsingData.CMD_CLEAN:
                                // A clean reply ends the wait only while Cleaning is pending;
                                // otherwise it is ignored.
                                if (m_waitingResponseStatus == WaitingStatus.Cleaning)
                                {
                                    m_waitingResponseStatus = WaitingStatus.None;

                                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                    {
                                        toggleLoadingSpinner(false, "Loading...");
                                    }));
                                }
                                break;

                            default:
                                break;
                        }
                    }
                    else if (strSenderName.CompareTo(ParsingData.BOARD_NAME_PMB) == 0)
                    {
                        // PMB messages. Error and debug messages are logged the same way as from
                        // WASABI, set watches only for the USB reset reply, and get, waveform-set
                        // and any other commands are ignored.
                        switch (strDeviceCmd)
                        {
                            // Host는 Error, Debug, get을 Wasabi로 보내는 Device는 동일합니다.
                            case ParsingData.CMD_ERROR:
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                {
                                    String strTask = "";
                                    String strCode = "";
                                    String strMsg = "";
                                    foreach (string param in dataArray)
                                    {
                                        String strParam = parsingData.strtok(param, '=');
                                        String strValue = parsingData.strtok(null, '=');

                                        if (strParam.CompareTo(ParsingData.PARAMETER_TASK) == 0)
                                        {
                                            strTask = strValue;
                                        }
                                        else if (strParam.CompareTo(ParsingData.PARAMETER_CODE) == 0)
                                        {
                                            strCode = strValue;
                                        }
                                        else if (strParam.CompareTo(ParsingData.PARAMETER_MESSAGE) == 0)
                                        {
                                            strMsg = strValue;
                                        }
                                    }

                                    String strLog = "[Error][" + strTask + "][" + strCode + "] " + strMsg;
                                    addSystemLog(strLog);
                                    addErrorLog(strTask, strCode, strMsg);
                                }));
                                break;

                            case ParsingData.CMD_DEBUG:
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                {
                                    String strTask = "";
                                    String strMsg = "";
                                    foreach (string param in dataArray)
                                    {
                                        String strParam = parsingData.strtok(param, '=');
                                        String strValue = parsingData.strtok(null, '=');

                                        if (strParam.CompareTo(ParsingData.PARAMETER_TASK) == 0)
                                        {
                                            strTask = strValue;
                                        }
                                        else if (strParam.CompareTo(ParsingData.PARAMETER_MESSAGE) == 0)
                                        {
                                            strMsg = strValue;
                                        }
                                    }

                                    String strLog = "[Debug][" + strTask + "] " + strMsg;
                                    addSystemLog(strLog);
                                }));
                                break;


                            case ParsingData.CMD_GET:
                                break;


                            case ParsingData.CMD_SET:
                                // USB reset completion can come from either board; both set the
                                // same m_isUsbResetComplete flag, and a PMB set reply does not
                                // touch the wait state.
                                if (strFirstParam.CompareTo(ParsingData.PARAMETER_USB_30) == 0 && strFirstValue.CompareTo(ParsingData.VALUE_USB_RESET) == 0)
                                {
                                    m_isUsbResetComplete = true;
                                }
                                break;


                            case ParsingData.CMD_WAVEFORM_SET:
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }
    }
}
