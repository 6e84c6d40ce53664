/*
 * Drives the main window's print-job display and its maintenance and motion panel.
 * printJobCallback receives keyed events with a message and two integers, updates the copy and job
 * counters, and hands UI work to the window's Dispatcher. The job list in lvDataBinding and
 * m_nCurrentJobListIndex together decide what setInfo, setTablePreviewImage and
 * setPrintingPreviewImage show. The motion, servo, wiper and cleaning handlers send commands
 * through m_socketServer.makeMessage, and many of them first check that m_waitingResponseStatus is
 * None and then record which reply they now wait for. Maintenance values pass between the text
 * boxes and m_maintenance, which is saved to or loaded from a file the user picks.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Threading;
using System.Net.Sockets;
using System.Xml.Serialization;

namespace FENTADOR
{

    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Dispatches one event from the print job processor by strKey; nValue1 and nValue2 mean
        /// different things for each key. Counter fields are written on the calling thread before
        /// the UI work. Dispatcher.Invoke is synchronous, so the caller waits until the UI delegate
        /// has finished. An unknown key falls through the switch and does nothing.
        /// </summary>
        private void printJobCallback(string strKey, string strMessage, int nValue1 = 0, int nValue2 = 0)
        {
            switch (strKey)
            {
                case "copy":
                    {
                        // nValue1 is the copy now being printed and nValue2 the copy table;
                        // setCopyNumber below reads m_nCurrentCopy, so it must be set first.
                        m_nCurrentCopy = nValue1;
                        m_nCurrentCopyTable = nValue2;

                        Console.WriteLine("m_nCurrentCopy = " + m_nCurrentCopy.ToString() + ", m_nCurrentCopyTable = " + m_nCurrentCopyTable.ToString());

                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                            delegate ()
                            {
                                setCopyNumber();

                                // A new copy always shows the head of the list, the job being
                                // printed, and passing true empties the table progress bar so the
                                // new copy's passes fill it again from zero.
                                m_nCurrentJobListIndex = 0;
                                setTablePreviewImage(true);

                                setAutoCleaning(m_setting.AutoCleaning);
                                // The finished copy's elapsed time moves to the "Last time" label
                                // and the running label is cleared, so the next copy starts from
                                // an empty label; an already empty label is left alone so the last
                                // time is not overwritten with nothing.
                                if (label_elapsed_time.Content.ToString().Length > 0)
                                {
                                    label_last_elapsed_time.Content = "Last time : " + label_elapsed_time.Content?.ToString();
                                    label_elapsed_time.Content = "";
                                }
                            }
                            ));
                    }
                    break;

                case "job":
                    {
                        // A new job resets the copy counter to zero; nValue1 is the job number and
                        // nValue2 again the copy table.
                        m_nCurrentJob = nValue1;
                        m_nCurrentCopy = 0;
                        m_nCurrentCopyTable = nValue2;

                        Console.WriteLine("m_nCurrentJob = " + m_nCurrentJob.ToString() + ", m_nCurrentCopyTable = " + m_nCurrentCopyTable.ToString());

                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                            delegate ()
                            {
                                // "finish" removes the head of the list, the job just printed.
                                // Selecting index 0 raises the list's SelectionChanged, whose
                                // handler refreshes the labels and previews for the next job. With
                                // an empty list, -1 makes both previews show nothing.
                                if (strMessage.CompareTo("finish") == 0)
                                {
                                    deleteJobListItem(0);

                                    if (lvDataBinding.Items.Count > 0)
                                    {
                                        lvDataBinding.SelectedIndex = 0;
                                    }
                                    else
                                    {
                                        m_nCurrentJobListIndex = -1;
                                        setTablePreviewImage(true);
                                        setPrintingPreviewImage(true);
                                    }

                                }
                                else if (strMessage.CompareTo("cancel") == 0)
                                {
                                    // "cancel" drops every queued job, not just the current one,
                                    // and clears both previews the same way an empty list does.
                                    clearJobList();

                                    m_nCurrentJobListIndex = -1;
                                    setTablePreviewImage(true);
                                    setPrintingPreviewImage(true);
                                }
                                else
                                {
                                    // Any other job message only refreshes the info labels for the
                                    // head of the list.
                                    setInfo(0);
                                }

                            }
                            ));
                    }
                    break;

                case "loading":
                    // Only the "complete" message acts; any other loading message is ignored.
                    if (strMessage.CompareTo("complete") == 0)
                    {
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                            delegate ()
                            {
                                toggleLoadingSpinner(false, "Loading...");

                                // The servo and board polls start only after loading completes.
                                // They are staggered by 500 ms so both one-second polls do not
                                // fire together. Each "complete" disposes the old timers and
                                // creates new ones.
                                m_mcbTimer.Dispose();
                                m_isbTimer.Dispose();
                                m_mcbTimer = new System.Threading.Timer(new TimerCallback(getAllServo), null, 0, 1000);
                                m_isbTimer = new System.Threading.Timer(new TimerCallback(getBoardIO), null, 500, 1000);

                                // The flag is cleared before startPrint so a later "complete" from
                                // another load does not start a print again.
                                if (m_isDirectPrintLoading)
                                {
                                    m_isDirectPrintLoading = false;
                                    startPrint();
                                }
                            }
                            ));
                    }
                    break;

                case "pass":
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                        delegate ()
                        {
                            // nValue1 and nValue2 give a pass count against a total, and
                            // strMessage names the table. Only table "1" moves the progress bar,
                            // but every table gets a job log line.
                            if (nValue2 != 0)
                            {
                                // nValue1 is scaled against nValue2 and subtracted from
                                // 100, so the bar fills as nValue1 falls toward
                                // zero. Integer division truncates before the subtraction. The
                                // nValue2 check above guards the division.
                                int progress = 100 - nValue1 * 100 / nValue2;

                                if (strMessage.CompareTo("1") == 0)
                                {
                                    // The bar is anchored to the bottom of the image border. Its
                                    // height is progress percent of the border, and its top margin
                                    // is pushed down by the unfilled part. With a 200-high border
                                    // and progress 63 the bar is 126 high and starts 74 below the
                                    // border's top.
                                    double height = table1ImageBorder.Height * progress / 100;
                                    Thickness thickness = table1ImageBorder.Margin;
                                    thickness.Top = thickness.Top + (table1ImageBorder.Height - height);
                                    table1ImageProgress.Height = height;
                                    table1ImageProgress.Margin = thickness;
                                }

                                addJobLog("Pass : Table " + strMessage + " " + nValue1.ToString() + "/" + nValue2.ToString());
                            }
                        }
                        ));
                    break;

                case "layer":
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                        delegate ()
                        {
                        }
                        ));
                    break;

                case "done":
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                        delegate ()
                        {
                            // Returns the panel to its ready state: play and the manual motion,
                            // cleaning, scan, table and wiper controls are enabled again, while
                            // pause and cancel are disabled because nothing is running.
                            label_status.Content = "Ready";

                            btn_play.IsEnabled = true;
                            btn_pause.IsEnabled = false;
                            btn_cancel.IsEnabled = false;
                            motion_jog.IsEnabled = true;
                            btn_cleaning.IsEnabled = true;
                            btn_autoscan.IsEnabled = true;
                            btn_table_in.IsEnabled = true;
                            btn_table_out.IsEnabled = true;
                            btn_wiper_in.IsEnabled = true;
                            btn_wiper_out.IsEnabled = true;
                        }
                        ));
                    break;

                case "pause":
                    break;

                case "resume":
                    break;

                case "stop":
                    break;

                case "time":
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                        delegate ()
                        {
                        }
                        ));
                    break;

                case "system_log":
                    // The log keys call their handlers straight away on the caller's thread,
                    // without the Dispatcher; "error" is written to the job log like an ordinary
                    // job message.
                    addSystemLog(strMessage);
                    break;

                case "job_log":
                    addJobLog(strMessage);
                    break;

                case "error":
                    addJobLog(strMessage);
                    break;

                case "progress":
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                        delegate ()
                        {
                            // Here nValue1 is the table number and nValue2 is used directly as the
                            // amount left. Example: nValue2 = 30 gives progress 70. The bar
                            // geometry then follows the same bottom-anchored rule as "pass".
                            int progress = 100 - nValue2;
                            if (nValue1 == 1)
                            {
                                double height = table1ImageBorder.Height * progress / 100;
                                Thickness thickness = table1ImageBorder.Margin;
                                thickness.Top = thickness.Top + (table1ImageBorder.Height - height);
                                table1ImageProgress.Height = height;
                                table1ImageProgress.Margin = thickness;
                            }
                        }
                        ));
                    break;

                case "send":
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                        delegate ()
                        {
                            // Send events only touch the popup while the motion checkbox is
                            // checked; with it unchecked they are ignored completely, including
                            // errors.
                            if (checkbox_enable_motion.IsChecked == true)
                            {
                                // "start" opens the popup with an empty bar and "0%"; the numeric
                                // updates in the final branch then widen it.
                                if (strMessage.CompareTo("start") == 0)
                                {
                                    Console.WriteLine("Send start");
                                    progress_popup.Visibility = Visibility.Visible;
                                    label_progress_title.Content = "Sending...";
                                    progressbar.Width = 0;
                                    label_progress.Content = "0%";
                                }
                                else if (strMessage.CompareTo("error") == 0)
                                {
                                    // On an error the popup is hidden, the print is stopped, the
                                    // processor's cancel mode is set to 0 and m_isError is raised
                                    // before the user sees the message, so the state is already
                                    // settled when the popup appears.
                                    Console.WriteLine("Send Error");
                                    progress_popup.Visibility = Visibility.Hidden;

                                    // cancel print
                                    stopPrint();
                                    m_printJobProcessor.setCancelMode(0);
                                    m_isError = true;

                                    messagePopup("Error", "Data transmission error");
                                }
                                else if (strMessage.CompareTo("aborted") == 0)
                                {
                                    // "aborted" follows exactly the same stop steps as "error";
                                    // only the popup's title and text differ.
                                    Console.WriteLine("Send Aborted");
                                    progress_popup.Visibility = Visibility.Hidden;

                                    // cancel print
                                    stopPrint();
                                    m_printJobProcessor.setCancelMode(0);
                                    m_isError = true;

                                    messagePopup("Aborted", "Data transmission aborted");
                                }
                                else if (strMessage.CompareTo("complete") == 0)
                                {
                                    Console.WriteLine("Send Complete");
                                    progress_popup.Visibility = Visibility.Hidden;
                                }
                                else
                                {
                                    // Example: nValue2 = 40 gives a bar 500 * 40 / 100 = 200
                                    // pixels wide.
                                    Console.WriteLine("Send - " + nValue2.ToString() + "%");
                                    // Maps nValue2 onto a 500-pixel-wide bar, with
                                    // 100 as the full-scale value. The label
                                    // shows nValue2 unscaled.
                                    progressbar.Width = 500 * nValue2 / 100;
                                    label_progress.Content = nValue2.ToString() + "%";
                                }
                            }
                        }
                        ));
                    break;
            }
        }

        /// <summary>
        /// Broadcasts strMessage to every client the socket server holds.
        /// </summary>
        private void sendMessage(string strMessage)
        {
            m_socketServer.SendMessageAll(strMessage);
        }

        private void btn_siren_Click(object sender, RoutedEventArgs e)
        {
            m_printJobProcessor.setSendEnable(true);
        }

        private void Textbox_copy_GotFocus(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("Textbox_copy_GotFocus");
        }

        private void Set_copy_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Console.WriteLine("Set_copy_MouseDown");

            // The current copy count is read back from the label, so the label must hold a whole
            // number; the dialog then limits the new value to 1 through 100 and
            // numberPopupCopyCallback receives the result.
            int nValue = int.Parse(label_copy.Content.ToString());
            var inputDialog = new InputNumberDialog(this, nValue, 1, 100, false, false);
            inputDialog.setCallback(new onComplete(numberPopupCopyCallback));
            inputDialog.ShowDialog();

        }

        /// <summary>
        /// Resets the copy count whenever the mode changes: index 4 sets it to 2 and every other
        /// index sets it to 1, so index 3 and indices below 3 end up the same.
        /// </summary>
        private void Combobox_mode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;

            System.Console.WriteLine("comboBox.SelectedIndex = " + comboBox.SelectedIndex.ToString());

            if (comboBox.SelectedIndex >= 3)
            {
                if (comboBox.SelectedIndex == 4)
                {
                    label_copy.Content = 2;
                }
                else
                {
                    label_copy.Content = 1;
                }
            }
            else
            {
                label_copy.Content = 1;
            }

        }

        /// <summary>
        /// Cleaning needs a completed X home check; without it the user is told to run the home
        /// check. With the check done but a reply still pending, the click is silently dropped.
        /// </summary>
        private void cleaning(int nSec)
        {
            if (m_isXhomeChecked)
            {
                if (m_waitingResponseStatus == WaitingStatus.None)
                {
                    toggleLoadingSpinner(true, "Cleaning...");

                    // Cleaning waits with 60000, six times the 10000 used for moves, before the
                    // wait is given up.
                    setWaitingStatus(WaitingStatus.Cleaning, 60000);

                    // nSec is sent as the "row1" value of the clean command.
                    m_socketServer.makeMessage("0", "WASABI", "0", "clean", new List<string> { "row1=" + nSec.ToString() });
                }
            }
            else
            {
                messagePopup("Alert", "Please perform homecheck first.");
            }
        }

        private void Btn_maintenance_carriage_home_Click(object sender, RoutedEventArgs e)
        {
            // m_nCleaning records which target is meant (carriage home or purge position). X speed
            // is set first, and the SetX reply then sends the move.
            m_nCleaning = CLEANING_PROC_MOVE_WIPER_CAP_DOWN;
            setWaitingStatus(WaitingStatus.SetX, 10000);
            // The same text box supplies both acceleration and deceleration, so the two are always
            // sent equal.
            m_socketServer.makeMessage("0", "WASABI", "0", "set", new List<string> { "x_acc=" + textbox_axisxAccDec.Text, "x_dec=" + textbox_axisxAccDec.Text, "x_vel=" + textbox_axisxVelocity.Text });
        }

        private void Btn_maintenance_purge_position_Click(object sender, RoutedEventArgs e)
        {
            // Same X speed setup as carriage home; only the m_nCleaning target differs, so the
            // SetX reply handler decides which move to send.
            m_nCleaning = CLEANING_PROC_MOVE_WIPER_END;
            setWaitingStatus(WaitingStatus.SetX, 10000);
            m_socketServer.makeMessage("0", "WASABI", "0", "set", new List<string> { "x_acc=" + textbox_axisxAccDec.Text, "x_dec=" + textbox_axisxAccDec.Text, "x_vel=" + textbox_axisxVelocity.Text });
        }

        private void Btn_maintenance_wiper_home_Click(object sender, RoutedEventArgs e)
        {
            wiperHome();
        }

        /// <summary>
        /// Sends the wiper home move with no precondition, unlike wiperEnd, and waits for its reply
        /// with 10000.
        /// </summary>
        private void wiperHome()
        {
            setWaitingStatus(WaitingStatus.MoveWiperHome, 10000);
            m_socketServer.makeMessage("0", "WASABI", "0", "move", new List<string> { "wiper=home" });
        }

        private void Btn_maintenance_wiper_end_Click(object sender, RoutedEventArgs e)
        {
            // The move to the end is allowed only while the home sensor reports the wiper at home.
            if(m_sensorStatus.HomeWiper)
            {
                wiperEnd();
            }
            else
            {
                messagePopup("Alert", "The wiper must be in the home position.");
            }
        }

        private void wiperEnd()
        {
            setWaitingStatus(WaitingStatus.MoveWiperEnd, 10000);
            m_socketServer.makeMessage("0", "WASABI", "0", "move", new List<string> { "wiper=end" });
        }

        private void Btn_maintenance_purge_Click(object sender, RoutedEventArgs e)
        {
            purging();
        }

        private void purging()
        {
        }

        private void Btn_maintenance_cleaning_Click(object sender, RoutedEventArgs e)
        {
            // The purge time is parsed from the combo box text, so it must hold a whole number of
            // seconds before cleaning is asked for.
            int nSec = int.Parse(cb_purge_time.Text);
            cleaning(nSec);
        }

        private void Btn_maintenance_wiper_homing_Click(object sender, RoutedEventArgs e)
        {
            // Homing the wiper sets no waiting status and skips the pending-reply check, so it can
            // be sent even while another reply is awaited.
            m_socketServer.makeMessage("0", "WASABI", "0", "move", new List<string> { "wiper=homing" });
        }

        /// <summary>
        /// Pressing Up starts a Y jog toward home (Down jogs toward the end), and the release
        /// handler stops it. In distance mode the move is sent on release instead.
        /// </summary>
        private void btn_motion_jog_arrowUp1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Console.WriteLine("btn_motion_jog_arrowUp_PreviewMouseDown");

            // Only motion mode 0 sends the jog on press.
            if (m_nMotionMode == 0)
            {
                m_socketServer.makeMessage("0", "WASABI", "0", "move", new List<string> { "y=joghome" });
            }
        }

        private void Btn_motion_axisb_home_Click(object sender, RoutedEventArgs e)
        {
            // Each axis button sends its command only when no reply is pending, and records a
            // waiting status of its own so the reply can be matched; clicks while waiting are
            // dropped without notice.
            if (m_waitingResponseStatus == WaitingStatus.None)
            {
                setWaitingStatus(WaitingStatus.HomingB, 10000);
                m_socketServer.makeMessage("0", "WASABI", "0", "move", new List<string> { "b=homing" });
            }
        }

        private void Btn_motion_axisb_end_Click(object sender, RoutedEventArgs e)
        {
            if (m_waitingResponseStatus == WaitingStatus.None)
            {
                setWaitingStatus(WaitingStatus.MoveB, 10000);
                m_socketServer.makeMessage("0", "WASABI", "0", "move", new List<string> { "b=end" });
            }
        }

        private void Btn_motion_axisy_home_Click(object sender, RoutedEventArgs e)
        {
            if (m_waitingResponseStatus == WaitingStatus.None)
            {
                setWaitingStatus(WaitingStatus.HomingY, 10000);
                m_socketServer.makeMessage("0", "WASABI", "0", "move", new List<string> { "y=homing" });
            }
        }

        private void Btn_motion_axisy_end_Click(object sender, RoutedEventArgs e)
        {
            if (m_waitingResponseStatus == WaitingStatus.None)
            {
                setWaitingStatus(WaitingStatus.MoveY, 10000);
                m_socketServer.makeMessage("0", "WASABI", "0", "move", new List<string> { "y=end" });
            }
        }

        private void Btn_motion_axisx_home_Click(object sender, RoutedEventArgs e)
        {
            if (m_waitingResponseStatus == WaitingStatus.None)
            {
                setWaitingStatus(WaitingStatus.HomingX, 10000);
                m_socketServer.makeMessage("0", "WASABI", "0", "move", new List<string> { "x=homing" });
            }
        }

        private void Btn_motion_axisx_end_Click(object sender, RoutedEventArgs e)
        {
            if (m_waitingResponseStatus == WaitingStatus.None)
            {
                setWaitingStatus(WaitingStatus.MoveX, 10000);
                m_socketServer.makeMessage("0", "WASABI", "0", "move", new List<string> { "x=end" });
            }
        }



        private void Btn_all_servo_connect_Click(object sender, RoutedEventArgs e)
        {
            toggleServo();
        }

        /// <summary>
        /// Switches all servos together. They go off only when both the X and Y flags are on; any
        /// mix, such as X on and Y off, turns everything on. No B flag is kept or checked.
        /// </summary>
        private void toggleServo()
        {
            if (m_waitingResponseStatus == WaitingStatus.None)
            {
                if (m_isXservoOn && m_isYservoOn)
                {
                    m_isXservoOn = false;
                    m_isYservoOn = false;

                    // The icons change before the controller replies, so they show the requested
                    // state, not a confirmed one.
                    Uri servoUri = new Uri("Resources/off.png", UriKind.Relative);
                    BitmapImage servoImage = new BitmapImage(servoUri);

                    image_all_servo_connect.Source = servoImage;
                    image_x_servo_connect.Source = servoImage;
                    image_y_servo_connect.Source = servoImage;
                    image_b_servo_connect.Source = servoImage;

                    setWaitingStatus(WaitingStatus.ServoAll, 10000);
                    m_socketServer.makeMessage("0", "WASABI", "0", "set", new List<string> { "all_servo=off" });

                    // With the servos off, the home-check and per-axis home buttons are disabled
                    // so no homing can be sent to an unpowered axis.
                    btn_homecheck_all.IsEnabled = false;

                    btn_motion_axisx_home.IsEnabled = false;

                    btn_motion_axisy_home.IsEnabled = false;

                    btn_motion_axisb_home.IsEnabled = false;
                }
                else
                {
                    m_isXservoOn = true;
                    m_isYservoOn = true;

                    Uri servoUri = new Uri("Resources/on.png", UriKind.Relative);
                    BitmapImage servoImage = new BitmapImage(servoUri);

                    image_all_servo_connect.Source = servoImage;
                    image_x_servo_connect.Source = servoImage;
                    image_y_servo_connect.Source = servoImage;
                    image_b_servo_connect.Source = servoImage;

                    setWaitingStatus(WaitingStatus.ServoAll, 10000);
                    // Switching on also sends the home offsets of X, Y, B and the wiper taken from
                    // the adjustment text boxes, so those boxes should hold valid values first.
                    m_socketServer.makeMessage("0", "WASABI", "0", "set", new List<string> {
                                                                                        "all_servo=on",
                                                                                        "x_h_offset=" + textbox_adjustment_x.Text,
                                                                                        "y_h_offset=" + textbox_adjustment_y.Text,
                                                                                        "b_h_offset=" + textbox_adjustment_b.Text,
                                                                                        "w_h_offset=" + textbox_adjustment_wiper.Text
                    });

                    btn_homecheck_all.IsEnabled = true;

                    btn_motion_axisx_home.IsEnabled = true;

                    btn_motion_axisy_home.IsEnabled = true;

                    btn_motion_axisb_home.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Toggles only the X servo. Turning it off also shows the all-servo icon as off and
        /// disables the home check. Turning it on shows the all icon as on, and enables the home
        /// check, only when Y is on as well.
        /// </summary>
        private void Btn_x_servo_connect_Click(object sender, RoutedEventArgs e)
        {
            if (m_waitingResponseStatus == WaitingStatus.None)
            {
                if (m_isXservoOn)
                {
                    m_isXservoOn = false;

                    Uri servoUri = new Uri("Resources/off.png", UriKind.Relative);
                    BitmapImage servoImage = new BitmapImage(servoUri);

                    image_x_servo_connect.Source = servoImage;
                    image_all_servo_connect.Source = servoImage;

                    btn_homecheck_all.IsEnabled = false;
                    btn_motion_axisx_home.IsEnabled = false;

                    setWaitingStatus(WaitingStatus.ServoX, 10000);
                    m_socketServer.makeMessage("0", "WASABI", "0", "set", new List<string> { "x_servo=off" });
                }
                else
                {
                    m_isXservoOn = true;

                    Uri servoUri = new Uri("Resources/on.png", UriKind.Relative);
                    BitmapImage servoImage = new BitmapImage(servoUri);

                    image_x_servo_connect.Source = servoImage;
                    btn_motion_axisx_home.IsEnabled = true;

                    if (m_isXservoOn && m_isYservoOn)
                    {
                        image_all_servo_connect.Source = servoImage;
                        btn_homecheck_all.IsEnabled = true;
                    }

                    setWaitingStatus(WaitingStatus.ServoX, 10000);
                    m_socketServer.makeMessage("0", "WASABI", "0", "set", new List<string> { "x_servo=on", "x_h_offset=" + textbox_adjustment_x.Text });
                }
            }
        }

        /// <summary>
        /// Y mirrors the X handler, with the Y flag, Y icon, Y home button and the Y home offset.
        /// </summary>
        private void Btn_y_servo_connect_Click(object sender, RoutedEventArgs e)
        {
            if (m_waitingResponseStatus == WaitingStatus.None)
            {
                if (m_isYservoOn)
                {
                    m_isYservoOn = false;

                    Uri servoUri = new Uri("Resources/off.png", UriKind.Relative);
                    BitmapImage servoImage = new BitmapImage(servoUri);

                    image_y_servo_connect.Source = servoImage;
                    image_all_servo_connect.Source = servoImage;

                    btn_homecheck_all.IsEnabled = false;
                    btn_motion_axisy_home.IsEnabled = false;

                    setWaitingStatus(WaitingStatus.ServoY, 10000);
                    m_socketServer.makeMessage("0", "WASABI", "0", "set", new List<string> { "y_servo=off" });
                }
                else
                {
                    m_isYservoOn = true;

                    Uri servoUri = new Uri("Resources/on.png", UriKind.Relative);
                    BitmapImage servoImage = new BitmapImage(servoUri);

                    image_y_servo_connect.Source = servoImage;
                    btn_motion_axisy_home.IsEnabled = true;

                    if (m_isXservoOn && m_isYservoOn)
                    {
                        image_all_servo_connect.Source = servoImage;
                        btn_homecheck_all.IsEnabled = true;
                    }

                    setWaitingStatus(WaitingStatus.ServoY, 10000);
                    m_socketServer.makeMessage("0", "WASABI", "0", "set", new List<string> { "y_servo=on", "y_h_offset=" + textbox_adjustment_y.Text });
                }
            }
        }

        private void Btn_b_servo_connect_Click(object sender, RoutedEventArgs e)
        {
            if (m_waitingResponseStatus == WaitingStatus.None)
            {
            }
        }

        private void powerOnSequence()
        {
        }

        private void powerOffSequence()
        {
        }

        /// <summary>
        /// Handles the ink head check boxes. The "all" box sets or clears all four colours. A
        /// single colour box being cleared clears "all", and "all" is ticked again once every
        /// colour box is ticked. Afterwards the disabled heads are stored as a bit mask.
        /// </summary>
        private void Checkbox_enable_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;

            switch (cb.Name)
            {
                case "checkbox_enable_all":
                    if (cb.IsChecked == true)
                    {
                        // ALL
                        checkbox_enable_k.IsChecked = true;
                        checkbox_enable_c.IsChecked = true;
                        checkbox_enable_m.IsChecked = true;
                        checkbox_enable_y.IsChecked = true;
                    }
                    else
                    {
                        // All clear
                        checkbox_enable_k.IsChecked = false;
                        checkbox_enable_c.IsChecked = false;
                        checkbox_enable_m.IsChecked = false;
                        checkbox_enable_y.IsChecked = false;
                    }
                    break;

                case "checkbox_enable_k":
                case "checkbox_enable_c":
                case "checkbox_enable_m":
                case "checkbox_enable_y":
                    if (cb.IsChecked == true)
                    {
                        if ((checkbox_enable_k.IsChecked == true) && (checkbox_enable_c.IsChecked == true) && (checkbox_enable_m.IsChecked == true) && (checkbox_enable_y.IsChecked == true))
                        {
                            checkbox_enable_all.IsChecked = true;
                        }
                    }
                    else
                    {
                        // remove all box check
                        checkbox_enable_all.IsChecked = false;
                    }
                    break;
            }

            // Each unchecked colour adds its bit: K = 1, C = 2, M = 4, Y = 8. Example: K and M
            // unchecked gives 1 | 4 = 5; all checked gives 0.
            uint head_disable = 0;
            if (checkbox_enable_k.IsChecked == false)
            {
                head_disable |= 1;
            }

            if (checkbox_enable_c.IsChecked == false)
            {
                head_disable |= 2;
            }

            if (checkbox_enable_m.IsChecked == false)
            {
                head_disable |= 4;
            }

            if (checkbox_enable_y.IsChecked == false)
            {
                head_disable |= 8;
            }

            m_setting.HeadDisable = head_disable;
        }

        /// <summary>
        /// Same as the mouse-down handler: the label must hold a whole number, and the dialog
        /// allows 1 to 100.
        /// </summary>
        private void Set_copy_Click(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("Set_copy_Click");

            int nValue = int.Parse(label_copy.Content.ToString());
            var inputDialog = new InputNumberDialog(this, nValue, 1, 100, false, false);
            inputDialog.setCallback(new onComplete(numberPopupCopyCallback));
            inputDialog.ShowDialog();
        }

        private void Btn_joblist_delete_Click(object sender, RoutedEventArgs e)
        {
            // Deleting is allowed only when the processor is stopped or loading is complete.
            if (m_printJobProcessor.getStatus() == PrintJobProcessor.PRINT_STATUS.PRINT_STATUS_STOP || m_printJobProcessor.getStatus() == PrintJobProcessor.PRINT_STATUS.PRINT_STATUS_LOAD_IMAGE_COMPLETE)
            {
                var btn = sender as Button;
                // The clicked row's ImageData comes from the button's DataContext, and its Index
                // field picks the item to remove, so Index must match the item's position in the
                // list.
                ImageData itemData = btn.DataContext as ImageData;

                // The preview index goes back to the head of the list before the delete, so it
                // does not point past the shortened list.
                m_nCurrentJobListIndex = 0;
                int index = itemData.Index;

                deleteJobListItem(index);
            }
        }

        /// <summary>
        /// An index at or past the end is ignored. After removal, the Index of each later item
        /// drops by one to match its new position. Example: removing index 1 from four items
        /// renumbers the former items 2 and 3 as 1 and 2. Refresh makes the list show the new
        /// numbers.
        /// </summary>
        private void deleteJobListItem(int nIndex)
        {
            if (lvDataBinding.Items.Count > nIndex)
            {
                lvDataBinding.Items.RemoveAt(nIndex);

                for (int i = nIndex; i < lvDataBinding.Items.Count; i++)
                {
                    ImageData data = lvDataBinding.Items[i] as ImageData;
                    data.Index = i;
                }

                lvDataBinding.Items.Refresh();
            }
        }

        private void clearJobList()
        {
            lvDataBinding.Items.Clear();
            lvDataBinding.Items.Refresh();
        }

        /// <summary>
        /// Shows the chosen job on the print tab. The table keeps its progress, since a job may
        /// be chosen while one prints.
        /// </summary>
        private void LvDataBinding_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected. The table preview then draws nothing,
            // and the job-list preview is cleared instead of being loaded from a bad index.
            m_nCurrentJobListIndex = lvDataBinding.SelectedIndex;
            setInfo(m_nCurrentJobListIndex);
            setTablePreviewImage(false);
            setPrintingPreviewImage(m_nCurrentJobListIndex < 0);
        }

        /// <summary>
        /// An index outside the job list leaves the labels as they are; test prints run with no
        /// job in the list.
        /// </summary>
        private void setInfo(int nIndex)
        {
            if (nIndex < 0 || nIndex >= lvDataBinding.Items.Count)
                return;

            // The labels show the name, pixel size, resolution and left / top margins of the job.
            ImageData data = lvDataBinding.Items[nIndex] as ImageData;
            label_info_name.Content = data.Name;
            label_info_w_h.Content = data.ImageInformation.Xpixel.ToString() + " x " + data.ImageInformation.Ypixel.ToString();
            label_info_resolution.Content = data.ResolutionText;
            label_info_margin.Content = data.LeftMarginString + " / " + data.TopMarginString;

            // Only the inks the job uses are shown.
            List<string> colors = data.ImageInformation.ChannelColors;
            image_colors_k.Visibility = colors.Contains("K") ? Visibility.Visible : Visibility.Collapsed;
            image_colors_c.Visibility = colors.Contains("C") ? Visibility.Visible : Visibility.Collapsed;
            image_colors_m.Visibility = colors.Contains("M") ? Visibility.Visible : Visibility.Collapsed;
            image_colors_y.Visibility = colors.Contains("Y") ? Visibility.Visible : Visibility.Collapsed;
            image_colors_w1.Visibility = colors.Contains("W1") ? Visibility.Visible : Visibility.Collapsed;
            image_colors_w2.Visibility = colors.Contains("W2") ? Visibility.Visible : Visibility.Collapsed;
            image_colors_w3.Visibility = colors.Contains("W3") ? Visibility.Visible : Visibility.Collapsed;
            image_colors_w4.Visibility = colors.Contains("W4") ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The job being printed is the head of the list, since finished jobs are removed.
        /// </summary>
        private void setCopyNumber()
        {
            // The current copy is the counter set by the "copy" event; the total comes from the
            // Copy value of the job at the head of the list, and it is left as it was when the
            // list is empty.
            label_current_copy.Content = m_nCurrentCopy;
            if (lvDataBinding.Items.Count > 0)
            {
                label_total_copy.Content = (lvDataBinding.Items[0] as ImageData).Copy;
            }
        }

        /// <summary>
        /// Draws the job at m_nCurrentJobListIndex on the print tab's table at its margins, scaled
        /// from table mm to the smaller preview. With no job there (-1 once the list is empty) the
        /// image and its marks get no size. isResetProgress empties the progress bar.
        /// </summary>
        private void setTablePreviewImage(bool isResetProgress)
        {
            if (isResetProgress)
            {
                table1ImageProgress.Height = 0;
            }

            int nWidth = 0;
            int nHeight = 0;
            Thickness margin = new Thickness();
            imgTable1Preview.Source = null;
            // An index outside the list leaves width, height and margin at zero, so the image, its
            // border, the bar and both margin marks collapse to nothing.
            if (m_nCurrentJobListIndex >= 0 && m_nCurrentJobListIndex < lvDataBinding.Items.Count)
            {
                ImageData data = lvDataBinding.Items[m_nCurrentJobListIndex] as ImageData;
                getImageSize(data.ImageInformation, out nWidth, out nHeight);
                // Table millimetres are scaled by PREVIEW_UI_WIDTH / m_nTableWidth across and
                // PREVIEW_UI_HEIGHT / m_nTableHeight down. For example, if the preview were half
                // the table's width, a 100 mm left margin would be drawn 50 units in.
                margin = new Thickness(data.LeftMargin * PREVIEW_UI_WIDTH / m_nTableWidth, data.TopMargin * PREVIEW_UI_HEIGHT / m_nTableHeight, 0, 0);
                imgTable1Preview.Source = loadPreviewImage(data.Image);
            }

            imgTable1Preview.Width = nWidth * PREVIEW_UI_WIDTH / m_nTableWidth;
            imgTable1Preview.Height = nHeight * PREVIEW_UI_HEIGHT / m_nTableHeight;
            imgTable1Preview.Margin = margin;
            // The border and the progress bar take the image's size and place, so the progress
            // geometry in printJobCallback lines up with the image.
            table1ImageBorder.Width = imgTable1Preview.Width;
            table1ImageBorder.Height = imgTable1Preview.Height;
            table1ImageBorder.Margin = margin;
            table1ImageProgress.Width = imgTable1Preview.Width;

            // The margin marks run from the table edges to the image, as on the setup preview.
            table1ImageLeftMargin.Margin = new Thickness(0, margin.Top, 0, 0);
            // The left mark spans from the table edge to the image at the image's top; the top
            // mark spans from the table's top edge down to the image at its left.
            table1ImageLeftMargin.Width = margin.Left;
            table1ImageTopMargin.Margin = new Thickness(margin.Left, 0, 0, 0);
            table1ImageTopMargin.Height = margin.Top;
        }

        /// <summary>
        /// Shows the preview of the job at m_nCurrentJobListIndex beside the job list, or
        /// nothing when isClear is set.
        /// </summary>
        private void setPrintingPreviewImage(bool isClear)
        {
            // The source is cleared first, so a set isClear leaves the preview empty. Without
            // isClear, m_nCurrentJobListIndex must be a valid list index.
            image_joblist_preview.Source = null;
            if (!isClear)
            {
                image_joblist_preview.Source = loadPreviewImage((lvDataBinding.Items[m_nCurrentJobListIndex] as ImageData).Image);
            }
        }

        /// <summary>
        /// The file is read at once and not kept open, since preview files are deleted while the
        /// program runs.
        /// </summary>
        private BitmapImage loadPreviewImage(string strPath)
        {
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            // OnLoad reads the whole file during EndInit. strPath must be absolute, because the
            // one-argument Uri constructor rejects relative strings.
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.UriSource = new Uri(strPath);
            bitmap.EndInit();
            return bitmap;
        }

        private void Btn_maintenance_save_Click(object sender, RoutedEventArgs e)
        {
            // The current text box values go into m_maintenance before the dialog opens, so they
            // stay in m_maintenance even if the save is cancelled.
            setForwardAdjustmentValues(m_nCurrentForwardAdjustmentIndex);
            setReverseAdjustmentValues(m_nCurrentReverseAdjustmentIndex);
            setFeedingAdjustment(m_nCurrentFeedingAdjustmentIndex);
            setBiOffset(m_nCurrentBiOffsetAdjustmentIndex);

            setHomeAdjustment();
            setMechanicalOffset();

            string path = "";
            DateTime now = DateTime.Now;
            // The default name follows the pattern Maintenance_yyyyMMdd_HHmmss, built from the
            // local time when the save starts.
            string defaultFileName = "Maintenance_" + now.ToString("yyyyMMdd_") + now.ToString("HHmmss");

            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                FileName = defaultFileName,
                Filter = "Log Files(*.xml)|*.xml|All(*.*)|*"
            };

            if (dialog.ShowDialog() == true)
            {
                path = dialog.FileName;
                // Only a confirmed save writes the file and stores its path as LastMaintenance in
                // the saved settings.
                m_maintenance.saveMaintenance(path);

                textbox_maintenance_filepath.Text = path;
                m_setting.LastMaintenance = path;
                m_setting.saveSetting();
            }
        }

        private void Btn_maintenance_load_Click(object sender, RoutedEventArgs e)
        {
            string path = "";

            // The load dialog is the Windows Forms one, so its result is checked against
            // DialogResult.OK, not the nullable bool the WPF save dialog returns.
            var dialog = new System.Windows.Forms.OpenFileDialog
            {
                Filter = "Log Files(*.xml)|*.xml|All(*.*)|*"
            };

            var result = dialog.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                path = dialog.FileName;
                // After loading, the values are pushed back into the text boxes for the adjustment
                // indexes currently selected, and the loaded path is remembered in the settings.
                m_maintenance.loadMaintenance(path);

                getForwardAdjustmentValues(m_nCurrentForwardAdjustmentIndex);
                getReverseAdjustmentValues(m_nCurrentReverseAdjustmentIndex);
                getFeedingAdjustment(m_nCurrentFeedingAdjustmentIndex);
                getBiOffset(m_nCurrentBiOffsetAdjustmentIndex);

                getHomeAdjustment();
                getMechanicalOffset();

                textbox_maintenance_filepath.Text = path;
                m_setting.LastMaintenance = path;
                m_setting.saveSetting();
            }
        }

        /// <summary>
        /// Index 0 selects the 600 forward offsets and index 1 the 1200 ones for the four heads K,
        /// C, M and Y; any other index leaves the boxes unchanged.
        /// </summary>
        private void getForwardAdjustmentValues(int nIndex)
        {
            if(nIndex == 0)
            {
                textbox_forward_k.Text = m_maintenance.headOffsetParameters.XoffsetH1_600_forward_dot.ToString();
                textbox_forward_c.Text = m_maintenance.headOffsetParameters.XoffsetH2_600_forward_dot.ToString();
                textbox_forward_m.Text = m_maintenance.headOffsetParameters.XoffsetH3_600_forward_dot.ToString();
                textbox_forward_y.Text = m_maintenance.headOffsetParameters.XoffsetH4_600_forward_dot.ToString();
            }
            else if(nIndex == 1)
            {
                textbox_forward_k.Text = m_maintenance.headOffsetParameters.XoffsetH1_1200_forward_dot.ToString();
                textbox_forward_c.Text = m_maintenance.headOffsetParameters.XoffsetH2_1200_forward_dot.ToString();
                textbox_forward_m.Text = m_maintenance.headOffsetParameters.XoffsetH3_1200_forward_dot.ToString();
                textbox_forward_y.Text = m_maintenance.headOffsetParameters.XoffsetH4_1200_forward_dot.ToString();
            }
        }

        private void setForwardAdjustmentValues(int nIndex)
        {
            // If any box holds empty or non-numeric text, nothing is written.
            int nValue;
            // All four boxes are checked before anything is stored, so one bad box never leaves a
            // half-updated set; the values are then parsed again for storing.
            if (!int.TryParse(textbox_forward_k.Text, out nValue) || !int.TryParse(textbox_forward_c.Text, out nValue) ||
                !int.TryParse(textbox_forward_m.Text, out nValue) || !int.TryParse(textbox_forward_y.Text, out nValue))
            {
                return;
            }
            // Index 0 writes the 600 forward offsets and 1 the 1200 ones; any other index writes
            // nothing even when all four boxes are valid.
            if(nIndex == 0)
            {
                m_maintenance.headOffsetParameters.XoffsetH1_600_forward_dot = int.Parse(textbox_forward_k.Text);
                m_maintenance.headOffsetParameters.XoffsetH2_600_forward_dot = int.Parse(textbox_forward_c.Text);
                m_maintenance.headOffsetParameters.XoffsetH3_600_forward_dot = int.Parse(textbox_forward_m.Text);
                m_maintenance.headOffsetParameters.XoffsetH4_600_forward_dot = int.Parse(textbox_forward_y.Text);
            }
            else if (nIndex == 1)
            {
                m_maintenance.headOffsetParameters.XoffsetH1_1200_forward_dot = int.Parse(textbox_forward_k.Text);
                m_maintenance.headOffsetParameters.XoffsetH2_1200_forward_dot = int.Parse(textbox_forward_c.Text);
                m_maintenance.headOffsetParameters.XoffsetH3_1200_forward_dot = int.Parse(textbox_forward_m.Text);
                m_maintenance.headOffsetParameters.XoffsetH4_1200_forward_dot = int.Parse(textbox_forward_y.Text);
            }
        }

        /// <summary>
        /// The reverse offsets use the same index rule as the forward ones: 0 reads the 600 values,
        /// 1 the 1200 values, and any other index leaves the boxes as they are.
        /// </summary>
        private void getReverseAdjustmentValues(int nIndex)
        {
            if(nIndex == 0)
            {
                textbox_reverse_k.Text = m_maintenance.headOffsetParameters.XoffsetH1_600_reverse_dot.ToString();
                textbox_reverse_c.Text = m_maintenance.headOffsetParameters.XoffsetH2_600_reverse_dot.ToString();
                textbox_reverse_m.Text = m_maintenance.headOffsetParameters.XoffsetH3_600_reverse_dot.ToString();
                textbox_reverse_y.Text = m_maintenance.headOffsetParameters.XoffsetH4_600_reverse_dot.ToString();
            }
            else if (nIndex == 1)
            {
                textbox_reverse_k.Text = m_maintenance.headOffsetParameters.XoffsetH1_1200_reverse_dot.ToString();
                textbox_reverse_c.Text = m_maintenance.headOffsetParameters.XoffsetH2_1200_reverse_dot.ToString();
                textbox_reverse_m.Text = m_maintenance.headOffsetParameters.XoffsetH3_1200_reverse_dot.ToString();
                textbox_reverse_y.Text = m_maintenance.headOffsetParameters.XoffsetH4_1200_reverse_dot.ToString();
            }
        }
    }
}
