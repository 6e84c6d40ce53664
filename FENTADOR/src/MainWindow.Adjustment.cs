/*
 * Code for the maintenance window's adjustment, motion and option tabs: it moves calibration
 * values between text boxes and m_maintenance.headOffsetParameters, sends device commands through
 * m_socketServer.makeMessage, and starts fixed test print jobs. Adjustment values use get/set
 * pairs keyed by a resolution index, and the radio handlers always save the boxes under the old
 * index before loading the new one. Many command handlers only act while m_waitingResponseStatus
 * is None. setWaitingStatus records which reply is awaited and arms a single shared one-shot
 * timer, and checkTimeOut clears the status and hides the spinner when that timer expires.
 * Checkbox handlers copy UI state into m_setting.
 */
using System;
using System.Windows;
using System.Threading;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Media;
using System.Windows.Input;
using System.Windows.Media;
using System.Net.Sockets;


namespace FENTADOR
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region ADJUSTMENT TAB
        #region REVERSE ADJUSTMENT
        /// <summary> 
        /// Set reverse adjustment values for each head
        /// </summary>
        /// <param name="nIndex">0 = 600 dpi; 1 = 1200 dpi</param>
        private void setReverseAdjustmentValues(int nIndex)
        {
            HeadOffsetParameters defaultParameters = m_maintenance.getDefaultValueToShow();
            // Writes the four text boxes (K, C, M, Y) into head 1 to 4 for the selected dpi. If
            // any box holds empty or non-numeric text, or the index is not 0 or 1, nothing is
            // written.
            int nValue;
            if (!int.TryParse(textbox_reverse_k.Text, out nValue) || !int.TryParse(textbox_reverse_c.Text, out nValue) ||
                !int.TryParse(textbox_reverse_m.Text, out nValue) || !int.TryParse(textbox_reverse_y.Text, out nValue))
            {
                return;
            }
            // Index 0 writes the 600 fields and index 1 the 1200 fields. The radio handlers pass
            // the index that was selected before the click, so the boxes still hold that index's
            // values when this runs.
            if (nIndex == 0)
            {
                // The TryParse guard above has already accepted every box, so these int.Parse
                // calls succeed and all four fields change together. K goes to head 1, C to head
                // 2, M to head 3 and Y to head 4.
                m_maintenance.headOffsetParameters.XoffsetH1_600_reverse_dot = int.Parse(textbox_reverse_k.Text);
                m_maintenance.headOffsetParameters.XoffsetH2_600_reverse_dot = int.Parse(textbox_reverse_c.Text);
                m_maintenance.headOffsetParameters.XoffsetH3_600_reverse_dot = int.Parse(textbox_reverse_m.Text);
                m_maintenance.headOffsetParameters.XoffsetH4_600_reverse_dot = int.Parse(textbox_reverse_y.Text);
            }
            else if (nIndex == 1)
            {
                m_maintenance.headOffsetParameters.XoffsetH1_1200_reverse_dot = int.Parse(textbox_reverse_k.Text);
                m_maintenance.headOffsetParameters.XoffsetH2_1200_reverse_dot = int.Parse(textbox_reverse_c.Text);
                m_maintenance.headOffsetParameters.XoffsetH3_1200_reverse_dot = int.Parse(textbox_reverse_m.Text);
                m_maintenance.headOffsetParameters.XoffsetH4_1200_reverse_dot = int.Parse(textbox_reverse_y.Text);
            }
        }
        #endregion


        #region FEEDING ADJUSTMENT
        /// <summary>
        /// Get feeding adjustment value to display
        /// </summary>
        /// <param name="nIndex">0 = 600 dpi // 1 = 1200 dpi // 2 = 1800 dpi // 3 = 2400 dpi</param>
        private void getFeedingAdjustment(int nIndex)
        {
            // Any index outside 0 to 3 matches no case and leaves the box showing whatever it held
            // before.
            switch (nIndex)
            {
                // The value is shown with default float formatting in the current culture, which
                // is the same culture float.Parse reads in setFeedingAdjustment.
                case 0: textbox_feeding_adjustment.Text = m_maintenance.headOffsetParameters.FAum600.ToString(); break;
                case 1: textbox_feeding_adjustment.Text = m_maintenance.headOffsetParameters.FAum1200.ToString(); break;
                case 2: textbox_feeding_adjustment.Text = m_maintenance.headOffsetParameters.FAum1800.ToString(); break;
                case 3: textbox_feeding_adjustment.Text = m_maintenance.headOffsetParameters.FAum2400.ToString(); break;
            }
        }

        /// <summary>
        /// Set feeding adjustment values
        /// </summary>
        /// <param name="nIndex">0 = 600 dpi // 1 = 1200 dpi // 2 = 1800 dpi // 3 = 2400 dpi</param>
        private void setFeedingAdjustment(int nIndex)
        {
            // Empty or non-numeric text writes nothing.
            float fValue;
            if (!float.TryParse(textbox_feeding_adjustment.Text, out fValue))
            {
                return;
            }
            // Indexes outside 0 to 3 write nothing. Example: text "12.5" with index 2 sets
            // FAum1800 to 12.5 and leaves the other three feeding values unchanged.
            switch (nIndex)
            {
                case 0: m_maintenance.headOffsetParameters.FAum600 = float.Parse(textbox_feeding_adjustment.Text); break;
                case 1: m_maintenance.headOffsetParameters.FAum1200 = float.Parse(textbox_feeding_adjustment.Text); break;
                case 2: m_maintenance.headOffsetParameters.FAum1800 = float.Parse(textbox_feeding_adjustment.Text); break;
                case 3: m_maintenance.headOffsetParameters.FAum2400 = float.Parse(textbox_feeding_adjustment.Text); break;
            }
        }
        #endregion

        #region BI-DIRECTION OFFSET
        /// <summary>
        /// Get bi-offset value to display
        /// </summary>
        /// <param name="nIndex">0 = 600 dpi // 1 = 1200 dpi</param>
        private void getBiOffset(int nIndex)
        {
            // Only indexes 0 and 1 are handled; any other index leaves the box as it was.
            switch (nIndex)
            {
                case 0: textbox_bi_offset.Text = m_maintenance.headOffsetParameters.BiOffset600.ToString(); break;
                case 1: textbox_bi_offset.Text = m_maintenance.headOffsetParameters.BiOffset1200.ToString(); break;
            }
        }

        /// <summary>
        /// Set bi-offset value
        /// </summary>
        /// <param name="nIndex">0 = 600 dpi // 1 = 1200 dpi</param>
        private void setBiOffset(int nIndex)
        {
            float fValue;
            // Empty or non-numeric text returns before any field changes, so a partly typed entry
            // such as "-" keeps the stored offset.
            if (!float.TryParse(textbox_bi_offset.Text, out fValue))
            {
                return;
            }
            // Example: index 1 with text "0.25" stores 0.25 in BiOffset1200, and BiOffset600 is
            // untouched.
            switch (nIndex)
            {
                case 0: m_maintenance.headOffsetParameters.BiOffset600 = float.Parse(textbox_bi_offset.Text); break;
                case 1: m_maintenance.headOffsetParameters.BiOffset1200 = float.Parse(textbox_bi_offset.Text); break;
            }
        }
        #endregion

        #region HOME ADJUSTMENT
        /// <summary>
        /// Fills the X, Y, B and wiper boxes from the shared offset parameters; setHomeAdjustment
        /// reads the same four boxes back in the same order.
        /// </summary>
        private void getHomeAdjustment()
        {
            textbox_adjustment_x.Text = m_maintenance.headOffsetParameters.XHomeOffset.ToString();
            textbox_adjustment_y.Text = m_maintenance.headOffsetParameters.YHomeOffset.ToString();
            textbox_adjustment_b.Text = m_maintenance.headOffsetParameters.BHomeOffset.ToString();
            textbox_adjustment_wiper.Text = m_maintenance.headOffsetParameters.WiperHomeOffset.ToString();
        }

        private void setHomeAdjustment()
        {
            // If any box holds empty or non-numeric text, nothing is written.
            float fValue;
            if (!float.TryParse(textbox_adjustment_x.Text, out fValue) || !float.TryParse(textbox_adjustment_y.Text, out fValue) ||
                !float.TryParse(textbox_adjustment_b.Text, out fValue) || !float.TryParse(textbox_adjustment_wiper.Text, out fValue))
            {
                return;
            }
            // Every box has passed TryParse at this point, so either all four home offsets are
            // updated or, on an early return, none is.
            m_maintenance.headOffsetParameters.XHomeOffset = float.Parse(textbox_adjustment_x.Text);
            m_maintenance.headOffsetParameters.YHomeOffset = float.Parse(textbox_adjustment_y.Text);
            m_maintenance.headOffsetParameters.BHomeOffset = float.Parse(textbox_adjustment_b.Text);
            m_maintenance.headOffsetParameters.WiperHomeOffset = float.Parse(textbox_adjustment_wiper.Text);
        }
        #endregion

        #region Mechanical Offset X1

        /// <summary>
        /// Shows the two mechanical offsets, which are doubles rather than the floats used for the
        /// home and feeding values.
        /// </summary>
        private void getMechanicalOffset()
        {
            textbox_mechanic_offset_x1.Text = m_maintenance.headOffsetParameters.MechanicalOffsetX1.ToString();
            textbox_mechanic_offset_y1.Text = m_maintenance.headOffsetParameters.MechanicalOffsetY1.ToString();
        }

        private void setMechanicalOffset()
        {
            double dValue;
            // Both boxes must parse as double; if either fails, neither offset changes.
            if (!double.TryParse(textbox_mechanic_offset_x1.Text, out dValue) || !double.TryParse(textbox_mechanic_offset_y1.Text, out dValue))
            {
                return;
            }
            m_maintenance.headOffsetParameters.MechanicalOffsetX1 = double.Parse(textbox_mechanic_offset_x1.Text);
            m_maintenance.headOffsetParameters.MechanicalOffsetY1 = double.Parse(textbox_mechanic_offset_y1.Text);
        }
        #endregion

        private void setTopSensor()
        {
            // A null IsChecked (indeterminate) is not equal to false, so both checked and
            // indeterminate store true here.
            m_setting.TopSensor = cb_topsensor.IsChecked == false ? false : true;
        }
        #endregion

        #region MOTION TAB
        /// <summary>
        /// Moves B2 up 1 pixel
        /// </summary>
        private void Btn_motion_b2_up_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Press starts a continuous move and release sends a stop. The press is ignored while
            // any reply is awaited. The status is written directly rather than through
            // setWaitingStatus, so no timeout timer is armed by this handler.
            if (m_waitingResponseStatus == WaitingStatus.None)
            {
                m_waitingResponseStatus = WaitingStatus.MoveZ2;
                m_socketServer.makeMessage("0", "WASABI", "0", "move", new List<string>() { "z2=up" });
            }
        }

        private void Btn_motion_b2_up_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The stop is sent on every release, including when the matching press was ignored
            // because a reply was pending.
            m_socketServer.makeMessage("0", "WASABI", "0", "stop", new List<string>() { "z2=stop" });
        }

        /// <summary>
        /// Moves B2 down 1 pixel
        /// </summary>
        private void Btn_motion_b2_down_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Same pattern as the up press, with z2=down and the MoveZ2 status.
            if (m_waitingResponseStatus == WaitingStatus.None)
            {
                m_waitingResponseStatus = WaitingStatus.MoveZ2;
                m_socketServer.makeMessage("0", "WASABI", "0", "move", new List<string>() { "z2=down" });
            }
        }

        private void Btn_motion_b2_down_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_socketServer.makeMessage("0", "WASABI", "0", "stop", new List<string>() { "z2=stop" });
        }

        /// <summary>
        /// Moves B1 up 1 pixel
        /// </summary>
        private void Btn_motion_b1_up_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The B1 buttons use the z parameter key and the MoveZ1 status, while the B2 buttons
            // above use z2.
            if (m_waitingResponseStatus == WaitingStatus.None)
            {
                m_waitingResponseStatus = WaitingStatus.MoveZ1;
                m_socketServer.makeMessage("0", "WASABI", "0", "move", new List<string>() { "z=up" });
            }
        }

        /// <summary>
        /// Release always sends z=stop, whether or not the press sent a move.
        /// </summary>
        private void Btn_motion_b1_up_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_socketServer.makeMessage("0", "WASABI", "0", "stop", new List<string>() { "z=stop" });
        }

        /// <summary>
        /// Moves B1 down 1 pixel
        /// </summary>
        private void Btn_motion_b1_down_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (m_waitingResponseStatus == WaitingStatus.None)
            {
                m_waitingResponseStatus = WaitingStatus.MoveZ1;
                m_socketServer.makeMessage("0", "WASABI", "0", "move", new List<string>() { "z=down" });
            }
        }

        private void Btn_motion_b1_down_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_socketServer.makeMessage("0", "WASABI", "0", "stop", new List<string>() { "z=stop" });
        }

        /// <summary>
        /// Moves B2 up by tic
        /// </summary>
        private void Btn_motion_b2_up_tic_Click(object sender, RoutedEventArgs e)
        {
            // Single-step moves neither check nor set the waiting status and send no stop
            // afterwards.
            m_socketServer.makeMessage("0", "WASABI", "0", "move", new List<string>() { "z2=up_tic" });
        }

        /// <summary>
        /// Moves B2 down by tic
        /// </summary>
        private void Btn_motion_b2_down_tic_Click(object sender, RoutedEventArgs e)
        {
            m_socketServer.makeMessage("0", "WASABI", "0", "move", new List<string>() { "z2=down_tic" });
        }

        /// <summary>
        /// Moves B1 up by tic
        /// </summary>
        private void Btn_motion_b1_up_tic_Click(object sender, RoutedEventArgs e)
        {
            m_socketServer.makeMessage("0", "WASABI", "0", "move", new List<string>() { "z=up_tic" });
        }

        /// <summary>
        /// Moves B1 down by tic
        /// </summary>
        private void Btn_motion_b1_down_tic_Click(object sender, RoutedEventArgs e)
        {
            m_socketServer.makeMessage("0", "WASABI", "0", "move", new List<string>() { "z=down_tic" });
        }

        private void Btn_homecheck_all_Click(object sender, RoutedEventArgs e)
        {
            homeCheckAll();
        }

        private void homeCheckAll()
        {
            // Homing starts only when nothing is awaited. HomingAll gets a 30000 ms timeout
            // instead of the 10000 ms default. If the status is still set when that timer fires,
            // checkTimeOut hides the spinner and resets the status.
            if (m_waitingResponseStatus == WaitingStatus.None)
            {
                setWaitingStatus(WaitingStatus.HomingAll, 30000);
                toggleLoadingSpinner(true, "Homing...");
                m_socketServer.makeMessage("0", "WASABI", "0", "move", new List<string>() { "all_servo=homing" });
            }
        }
        #endregion

        #region PERSE CHANNEL
        /// <summary>
        /// Enable all motion buttons
        /// </summary>
        private void enableAllMotionButton()
        {
            // Uses the last recorded servo flags, so the X group follows m_isXservoOn and the Y
            // group follows m_isYservoOn. The B group is not changed here.
            enableXMotionButtons(m_isXservoOn);
            enableYMotionButtons(m_isYservoOn);
        }

        /// <summary>
        /// Enable X motion buttons
        /// </summary>
        /// <param name="isEnable">True or False</param>
        private void enableXMotionButtons(bool isEnable)
        {
            // The X group is six controls toggled together: home, the two step arrows, repeat and
            // the two jog arrows.
            if (isEnable)
            {
                btn_motion_axisx_home.IsEnabled = true;
                btn_motion_axisx_arrowLeft.IsEnabled = true;
                btn_motion_axisx_arrowRight.IsEnabled = true;
                btn_motion_axisx_repeat.IsEnabled = true;
                btn_motion_jog_arrowLeft.IsEnabled = true;
                btn_motion_jog_arrowRight.IsEnabled = true;
            }
            else
            {
                btn_motion_axisx_home.IsEnabled = false;
                btn_motion_axisx_arrowLeft.IsEnabled = false;
                btn_motion_axisx_arrowRight.IsEnabled = false;
                btn_motion_axisx_repeat.IsEnabled = false;
                btn_motion_jog_arrowLeft.IsEnabled = false;
                btn_motion_jog_arrowRight.IsEnabled = false;
            }
        }

        /// <summary>
        /// Enable Y motion buttons
        /// </summary>
        /// <param name="isEnable">True or False</param>
        private void enableYMotionButtons(bool isEnable)
        {
            // The Y group mirrors the X group, using the up and down arrows and the second pair of
            // jog arrows.
            if (isEnable)
            {
                btn_motion_axisy_home.IsEnabled = true;
                btn_motion_axisy_arrowUp.IsEnabled = true;
                btn_motion_axisy_arrowDown.IsEnabled = true;
                btn_motion_axisy_repeat.IsEnabled = true;
                btn_motion_jog_arrowUp1.IsEnabled = true;
                btn_motion_jog_arrowDown1.IsEnabled = true;
            }
            else
            {
                btn_motion_axisy_home.IsEnabled = false;
                btn_motion_axisy_arrowUp.IsEnabled = false;
                btn_motion_axisy_arrowDown.IsEnabled = false;
                btn_motion_axisy_repeat.IsEnabled = false;
                btn_motion_jog_arrowUp1.IsEnabled = false;
                btn_motion_jog_arrowDown1.IsEnabled = false;
            }
        }

        /// <summary>
        /// Enable B motion buttons
        /// </summary>
        /// <param name="isEnable">True or False</param>
        private void enableBMotionButtons(bool isEnable)
        {
            // The B group also covers the table in and out buttons alongside the home, arrow and
            // repeat controls.
            if (isEnable)
            {
                btn_motion_axisb_home.IsEnabled = true;
                btn_motion_axisb_arrowUp.IsEnabled = true;
                btn_motion_axisb_arrowDown.IsEnabled = true;
                btn_motion_axisb_repeat.IsEnabled = true;
                btn_table_in.IsEnabled = true;
                btn_table_out.IsEnabled = true;
            }
            else
            {
                btn_motion_axisb_home.IsEnabled = false;
                btn_motion_axisb_arrowUp.IsEnabled = false;
                btn_motion_axisb_arrowDown.IsEnabled = false;
                btn_motion_axisb_repeat.IsEnabled = false;
                btn_table_in.IsEnabled = false;
                btn_table_out.IsEnabled = false;
            }
        }

        /// <summary>
        /// The unused object parameter gives this method the TimerCallback signature. The query is
        /// skipped while any of the five manual move states is set.
        /// </summary>
        private void getAllServo(object stateInfo)
        {
            // Only these five states block the query; None, HomingAll and every other status let
            // it through.
            if (m_waitingResponseStatus == WaitingStatus.MoveZ1 ||
                    m_waitingResponseStatus == WaitingStatus.MoveZ2 ||
                    m_waitingResponseStatus == WaitingStatus.MoveX ||
                    m_waitingResponseStatus == WaitingStatus.MoveY ||
                    m_waitingResponseStatus == WaitingStatus.MoveB)
            {
                return;
            }
            m_socketServer.makeMessage("0", "WASABI", "0", "get", new List<string>() { "all_servo" });
        }

        private void getAllHomeChecked()
        {
            m_socketServer.makeMessage("0", "WASABI", "0", "get", new List<string>() { "all_homechecked" });
        }

        private void getSubInkLevel()
        {
            // Unlike the move handlers, this does not check for a pending reply. It overwrites any
            // current status and restarts the 10000 ms default timeout before the request is sent.
            setWaitingStatus(WaitingStatus.GetSubInkLevel);
            // The ink level queries use a different target string from the motion commands.
            m_socketServer.makeMessage("0", "ISB-M", "0", "get", new List<string>() { "sub_ink_level" });
        }

        private void getMainInkLevel()
        {
            setWaitingStatus(WaitingStatus.GetMainInkLevel);
            m_socketServer.makeMessage("0", "ISB-M", "0", "get", new List<string>() { "main_ink_level" });
        }


        /// <summary>
        /// The unused object parameter gives this method the TimerCallback signature; it only
        /// forwards to getMcbIO.
        /// </summary>
        private void getBoardIO(object stateInfo)
        {
            getMcbIO();
        }

        private void getMcbIO()
        {
            m_socketServer.makeMessage("0", "WASABI", "0", "get", new List<string>() { "mcb_dc_io" });
        }

        private void setPurge()
        {
            // Sets the SetPurge status with the default timeout, then sends the request to the
            // same target as the ink queries.
            setWaitingStatus(WaitingStatus.SetPurge);
            m_socketServer.makeMessage("0", "ISB-M", "0", "set", new List<string>() { "purge=", "purge_time=" });
        }

        /// <summary>
        /// Records the awaited reply and manages the single shared timeout timer. None stops the
        /// current timer with Change(-1, -1). Any other status stops the old timer and replaces it
        /// with a new one-shot timer that calls checkTimeOut after nTimeOut ms. Example:
        /// setWaitingStatus(Spitting, 7000) cancels the earlier timer, and checkTimeOut runs once
        /// about 7 s later unless another call stops it first.
        /// </summary>
        private void setWaitingStatus(WaitingStatus waitingStatus, int nTimeOut = 10000)
        {
            m_waitingResponseStatus = waitingStatus;
            if (waitingStatus == WaitingStatus.None)
            {
                if (m_timeoutTimer != null)
                {
                    m_timeoutTimer.Change(-1, -1);
                }
            }
            else
            {
                if (m_timeoutTimer != null)
                {
                    m_timeoutTimer.Change(-1, -1);
                }
                // A period of 0 fires the callback once. The callback runs on a thread-pool
                // thread, which is why checkTimeOut goes through the Dispatcher for UI work.
                m_timeoutTimer = new System.Threading.Timer(checkTimeOut, null, nTimeOut, 0);
            }
        }

        public int getWaitingStatus()
        {
            // Exposes the status as its enum's integer value for callers outside the window.
            return (int)m_waitingResponseStatus;
        }

        public bool isPrintReady()
        {
            // Printing is ready only when both servos are on, both axes are home-checked and the
            // HomeX sensor flag is set. If any of these is false, the method returns false.
            if (m_isXservoOn == true && m_isYservoOn == true)
            {
                if (m_isXhomeChecked == true && m_isYhomeChecked == true)
                {
                    if (m_sensorStatus.HomeX == true)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion


        private void checkCappingSensor()
        {
        }

        #region Check Timeout
        private void checkTimeOut(object stateInfo)
        {
            // Runs on the timer thread when a wait expires. If a reply was still awaited, it hides
            // the spinner and, for Cleaning only, shows a failure popup. It then resets the status
            // so the gated handlers accept commands again.
            if (m_waitingResponseStatus != WaitingStatus.None)
            {
                // Invoke is synchronous, so the spinner is hidden on the UI thread before the
                // status is cleared below.
                this.Dispatcher.Invoke((Action)(() =>
                {
                    if (this.LoadingSpinner.Visibility == Visibility.Visible)
                    {
                        toggleLoadingSpinner(false, "Loading...");
                    }
                }));
                // This only works for Cleaning for now.
                if (m_waitingResponseStatus == WaitingStatus.Cleaning)
                {
                    messagePopup("Cleaning Failed", "Cleaning did not end normally.");
                }
                // Written directly rather than through setWaitingStatus; the timer that fired is
                // one-shot and will not fire again.
                m_waitingResponseStatus = WaitingStatus.None;
            }
        }
        #endregion

        private void Btn_system_log_error_code_Click(object sender, RoutedEventArgs e)
        {
            m_socketServer.makeMessage("0", "WASABI", "0", "get", new List<string>() { "system" });
        }

        private void Radio_motion_jog_Click(object sender, RoutedEventArgs e)
        {
            // Jog mode is 0 and shows rect_distance_cover; distance mode is 1 and hides it.
            m_nMotionMode = 0;
            rect_distance_cover.Visibility = Visibility.Visible;
        }

        private void Radio_motion_distance_Click(object sender, RoutedEventArgs e)
        {
            m_nMotionMode = 1;
            rect_distance_cover.Visibility = Visibility.Hidden;
        }

        #region ADJUSTMENT TAB EVENT HANDLER
        private void Radio_adjustment_forward_600_Click(object sender, RoutedEventArgs e)
        {
            // The current boxes are saved under the old index first, and the new index's values
            // are then loaded. Reversing the order would store the old resolution's text under the
            // newly chosen one. Clicking the already selected radio saves and reloads the same
            // index.
            setForwardAdjustmentValues(m_nCurrentForwardAdjustmentIndex);

            m_nCurrentForwardAdjustmentIndex = 0;
            getForwardAdjustmentValues(m_nCurrentForwardAdjustmentIndex);
        }

        private void Radio_adjustment_forward_1200_Click(object sender, RoutedEventArgs e)
        {
            setForwardAdjustmentValues(m_nCurrentForwardAdjustmentIndex);

            m_nCurrentForwardAdjustmentIndex = 1;
            getForwardAdjustmentValues(m_nCurrentForwardAdjustmentIndex);
        }

        private void Radio_adjustment_reverse_600_Click(object sender, RoutedEventArgs e)
        {
            // Same save-then-switch order as the forward handlers, using the reverse index and
            // setReverseAdjustmentValues.
            setReverseAdjustmentValues(m_nCurrentReverseAdjustmentIndex);

            m_nCurrentReverseAdjustmentIndex = 0;
            getReverseAdjustmentValues(m_nCurrentReverseAdjustmentIndex);
        }

        private void Radio_adjustment_reverse_1200_Click(object sender, RoutedEventArgs e)
        {
            setReverseAdjustmentValues(m_nCurrentReverseAdjustmentIndex);

            m_nCurrentReverseAdjustmentIndex = 1;
            getReverseAdjustmentValues(m_nCurrentReverseAdjustmentIndex);
        }

        private void Radio_adjustment_bi_offset_600_Click(object sender, RoutedEventArgs e)
        {
            // Same save-then-switch order. A non-numeric box is not saved, but the switch and
            // reload still happen, so that text is lost.
            setBiOffset(m_nCurrentBiOffsetAdjustmentIndex);

            m_nCurrentBiOffsetAdjustmentIndex = 0;
            getBiOffset(m_nCurrentBiOffsetAdjustmentIndex);
        }

        private void Radio_adjustment_bi_offset_1200_Click(object sender, RoutedEventArgs e)
        {
            setBiOffset(m_nCurrentBiOffsetAdjustmentIndex);

            m_nCurrentBiOffsetAdjustmentIndex = 1;
            getBiOffset(m_nCurrentBiOffsetAdjustmentIndex);
        }

        private void Radio_adjustment_feed_600_Click(object sender, RoutedEventArgs e)
        {
            // Same save-then-switch order across the four feeding indexes 0 to 3.
            setFeedingAdjustment(m_nCurrentFeedingAdjustmentIndex);

            m_nCurrentFeedingAdjustmentIndex = 0;
            getFeedingAdjustment(m_nCurrentFeedingAdjustmentIndex);
        }

        private void Radio_adjustment_feed_1200_Click(object sender, RoutedEventArgs e)
        {
            setFeedingAdjustment(m_nCurrentFeedingAdjustmentIndex);

            m_nCurrentFeedingAdjustmentIndex = 1;
            getFeedingAdjustment(m_nCurrentFeedingAdjustmentIndex);
        }

        private void Radio_adjustment_feed_1800_Click(object sender, RoutedEventArgs e)
        {
            setFeedingAdjustment(m_nCurrentFeedingAdjustmentIndex);

            m_nCurrentFeedingAdjustmentIndex = 2;
            getFeedingAdjustment(m_nCurrentFeedingAdjustmentIndex);
        }

        private void Radio_adjustment_feed_2400_Click(object sender, RoutedEventArgs e)
        {
            setFeedingAdjustment(m_nCurrentFeedingAdjustmentIndex);

            m_nCurrentFeedingAdjustmentIndex = 3;
            getFeedingAdjustment(m_nCurrentFeedingAdjustmentIndex);
        }

        private void Radio_measure_mm_Click(object sender, RoutedEventArgs e)
        {
            // The unit index is kept both in m_nCurrentMeasureIndex and in m_setting.Measure (0
            // for the mm radio, 1 for the inch radio) before setMeasure and setMeasureUI apply it.
            m_nCurrentMeasureIndex = 0;
            m_setting.Measure = 0;
            setMeasure(m_nCurrentMeasureIndex);
            setMeasureUI(m_nCurrentMeasureIndex);
        }


        private void Radio_measure_inch_Click(object sender, RoutedEventArgs e)
        {
            m_nCurrentMeasureIndex = 1;
            m_setting.Measure = 1;
            setMeasure(m_nCurrentMeasureIndex);
            setMeasureUI(m_nCurrentMeasureIndex);
        }
        #endregion



        private void comboboxitem_enable(ComboBoxItem item, bool isEnable)
        {
            // The foreground is set explicitly along with IsEnabled. Re-enabling always sets
            // black, not any colour the item had before.
            item.IsEnabled = isEnable;
            if (isEnable)
            {
                item.Foreground = Brushes.Black;
            }
            else
            {
                item.Foreground = Brushes.Gray;
            }
        }

        #region CIS USB On/Off Controls
        private void Btn_maintenance_usb_on_Click(object sender, RoutedEventArgs e)
        {
            // openUSB is called with false. A false return only shows a popup; no other state
            // changes.
            if (m_printJobProcessor.openUSB(false) == false)
            {
                this.messagePopup("USB Error", "Please reboot device and try again.");
            }
        }

        private void Btn_maintenance_usb_off_Click(object sender, RoutedEventArgs e)
        {
            m_printJobProcessor.closeUSB();
        }
        #endregion
        private void Checkbox_degass_pump_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Checkbox_purge_pump_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Checkbox_vacuum_pump_Click(object sender, RoutedEventArgs e)
        {
        }

        #region OPTION TAB
        private void Btn_maintenance_set_default_forward_Click(object sender, RoutedEventArgs e)
        {
            // Zeroes the four head offsets for the currently selected resolution only, then
            // reloads the boxes to show the zeros. Edits still in the boxes are not saved first,
            // so the reload discards them.
            if (m_nCurrentForwardAdjustmentIndex == 0)
            {
                m_maintenance.headOffsetParameters.XoffsetH1_600_forward_dot = 0;
                m_maintenance.headOffsetParameters.XoffsetH2_600_forward_dot = 0;
                m_maintenance.headOffsetParameters.XoffsetH3_600_forward_dot = 0;
                m_maintenance.headOffsetParameters.XoffsetH4_600_forward_dot = 0;
            }
            else if (m_nCurrentForwardAdjustmentIndex == 1)
            {
                m_maintenance.headOffsetParameters.XoffsetH1_1200_forward_dot = 0;
                m_maintenance.headOffsetParameters.XoffsetH2_1200_forward_dot = 0;
                m_maintenance.headOffsetParameters.XoffsetH3_1200_forward_dot = 0;
                m_maintenance.headOffsetParameters.XoffsetH4_1200_forward_dot = 0;
            }

            getForwardAdjustmentValues(m_nCurrentForwardAdjustmentIndex);
        }

        private void Btn_maintenance_set_default_reverse_Click(object sender, RoutedEventArgs e)
        {
            // Same as the forward reset, using the reverse index and the reverse fields.
            if (m_nCurrentReverseAdjustmentIndex == 0)
            {
                m_maintenance.headOffsetParameters.XoffsetH1_600_reverse_dot = 0;
                m_maintenance.headOffsetParameters.XoffsetH2_600_reverse_dot = 0;
                m_maintenance.headOffsetParameters.XoffsetH3_600_reverse_dot = 0;
                m_maintenance.headOffsetParameters.XoffsetH4_600_reverse_dot = 0;
            }
            else if (m_nCurrentReverseAdjustmentIndex == 1)
            {
                m_maintenance.headOffsetParameters.XoffsetH1_1200_reverse_dot = 0;
                m_maintenance.headOffsetParameters.XoffsetH2_1200_reverse_dot = 0;
                m_maintenance.headOffsetParameters.XoffsetH3_1200_reverse_dot = 0;
                m_maintenance.headOffsetParameters.XoffsetH4_1200_reverse_dot = 0;
            }

            getReverseAdjustmentValues(m_nCurrentReverseAdjustmentIndex);

        }

        private void btn_autoscan_Click(object sender, RoutedEventArgs e)
        {
            // Autoscan requests are sent without checking or setting the waiting status.
            m_socketServer.makeMessage("0", "WASABI", "0", "move", new List<string>() { "y=autoscan" });
        }

        private void btn_autoscan_b2_Click(object sender, RoutedEventArgs e)
        {
            m_socketServer.makeMessage("0", "WASABI", "0", "move", new List<string>() { "b2=autoscan" });
        }
        #endregion


        private void checkbox_enable_data_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked == true treats an indeterminate (null) box as unchecked, so it stores
            // false. setTopSensor handles null the opposite way.
            if (checkbox_enable_data.IsChecked == true)
            {
                m_setting.dataEnable = true;
            }
            else
            {
                m_setting.dataEnable = false;
            }
        }

        private void checkbox_enable_motion_Click(object sender, RoutedEventArgs e)
        {
            if (checkbox_enable_motion.IsChecked == true)
            {
                m_setting.motionEnable = true;
            }
            else
            {
                m_setting.motionEnable = false;
            }
        }


        private void checkbox_head_test_Click(object sender, RoutedEventArgs e)
        {
            if (checkbox_head_test.IsChecked == true)
            {
                m_setting.headTest = true;
            }
            else
            {
                m_setting.headTest = false;
            }
        }

        private void checkbox_amp_test_Click(object sender, RoutedEventArgs e)
        {
            // The amp settings are rebuilt from every enable checkbox, not just this one.
            setAmpValue();
        }

        private void btn_maintenance_offset_600_forward_Click(object sender, RoutedEventArgs e)
        {
            // Builds a one-image job from fixed test files and starts the print thread. The four
            // offset buttons differ only in the 600 or 1200 files and in PrintDirection ("Uni F"
            // for forward, "Uni R" for reverse). Every other job setting is the same.
            ImageInfo imageInfo = m_xmlParser.imageInfoParse(@"Test\\Offset_600_4pass\\Offset_600_4pass.xml");

            ImageData imageData = new ImageData();
            imageData.ImageInformation = imageInfo;
            imageData.Image = @"Test\\Offset_600_4pass_Preview.bmp";
            imageData.PrintDirection = "Uni F";
            imageData.PrintMode = "Layer M1";
            imageData.Table = "By Turn";
            imageData.LayerColor = 1;
            imageData.LayerWhite = 1;
            imageData.LeftMargin = 10;
            imageData.TopMargin = 10;
            imageData.Grayscale = "1";
            imageData.Copy = 1;

            List<ImageData> imageList = new List<ImageData>();
            imageList.Add(imageData);
            m_printJobProcessor.setJobList(imageList);
            m_printJobProcessor.startPrintJobThread();
        }

        private void btn_maintenance_offset_1200_forward_Click(object sender, RoutedEventArgs e)
        {
            ImageInfo imageInfo = m_xmlParser.imageInfoParse(@"Test\\Offset_1200_4pass\\Offset_1200_4pass.xml");

            ImageData imageData = new ImageData();
            imageData.ImageInformation = imageInfo;
            imageData.Image = @"Test\\Offset_1200_4pass_Preview.bmp";
            imageData.PrintDirection = "Uni F";
            imageData.PrintMode = "Layer M1";
            imageData.Table = "By Turn";
            imageData.LayerColor = 1;
            imageData.LayerWhite = 1;
            imageData.LeftMargin = 10;
            imageData.TopMargin = 10;
            imageData.Grayscale = "1";
            imageData.Copy = 1;

            List<ImageData> imageList = new List<ImageData>();
            imageList.Add(imageData);
            m_printJobProcessor.setJobList(imageList);
            m_printJobProcessor.startPrintJobThread();
        }

        private void btn_maintenance_offset_600_reverse_Click(object sender, RoutedEventArgs e)
        {
            ImageInfo imageInfo = m_xmlParser.imageInfoParse(@"Test\\Offset_600_4pass\\Offset_600_4pass.xml");

            ImageData imageData = new ImageData();
            imageData.ImageInformation = imageInfo;
            imageData.Image = @"Test\\Offset_600_4pass_Preview.bmp";
            // The reverse tests keep the forward tests' files and settings and change only the
            // direction to "Uni R".
            imageData.PrintDirection = "Uni R";
            imageData.PrintMode = "Layer M1";
            imageData.Table = "By Turn";
            imageData.LayerColor = 1;
            imageData.LayerWhite = 1;
            imageData.LeftMargin = 10;
            imageData.TopMargin = 10;
            imageData.Grayscale = "1";
            imageData.Copy = 1;

            List<ImageData> imageList = new List<ImageData>();
            imageList.Add(imageData);
            m_printJobProcessor.setJobList(imageList);
            m_printJobProcessor.startPrintJobThread();
        }

        private void btn_maintenance_offset_1200_reverse_Click(object sender, RoutedEventArgs e)
        {
            ImageInfo imageInfo = m_xmlParser.imageInfoParse(@"Test\\Offset_1200_4pass\\Offset_1200_4pass.xml");

            ImageData imageData = new ImageData();
            imageData.ImageInformation = imageInfo;
            imageData.Image = @"Test\\Offset_1200_4pass_Preview.bmp";
            imageData.PrintDirection = "Uni R";
            imageData.PrintMode = "Layer M1";
            imageData.Table = "By Turn";
            imageData.LayerColor = 1;
            imageData.LayerWhite = 1;
            imageData.LeftMargin = 10;
            imageData.TopMargin = 10;
            imageData.Grayscale = "1";
            imageData.Copy = 1;

            List<ImageData> imageList = new List<ImageData>();
            imageList.Add(imageData);
            m_printJobProcessor.setJobList(imageList);
            m_printJobProcessor.startPrintJobThread();
        }

      
        private void btn_maintenance_spit_Click(object sender, RoutedEventArgs e)
        {
            // Spitting starts only when no reply is awaited.
            if (m_waitingResponseStatus == WaitingStatus.None)
            {
                // An empty or non-numeric entry spits nothing; the spinner and the wait status are
                // not set, so nothing is left waiting.
                double t;
                if (!double.TryParse(tb_spit_time.Text, out t))
                {
                    return;
                }
                // Rounds to one decimal: 2.34 becomes 23.4, which rounds to 23, giving 2.3.
                // Math.Round defaults to banker's rounding, so 0.25 becomes 2.5, rounds to 2, and
                // gives 0.2.
                t = Math.Round((t * 10)) / 10;

                toggleLoadingSpinner(true, "Spitting...");
                // The timeout is the spit time plus 5 s, truncated to whole seconds before
                // multiplying. Example: t = 2.3 gives (int)7.3 = 7, so 7000 ms.
                setWaitingStatus(WaitingStatus.Spitting, (int)(t + 5) * 1000);
                m_socketServer.makeMessage("0", "WASABI", "0", "set", new List<string>() { "spit_time=" + t.ToString() });
            }
        }

        private void btn_maintenance_spit_off_Click(object sender, RoutedEventArgs e)
        {
            // Spit off is sent without checking the waiting status and leaves any Spitting status
            // and timer in place.
            m_socketServer.makeMessage("0", "WASABI", "0", "set", new List<string>() { "spit=off" });
        }

        private void setAmpValue()
        {
            // Amp is turned off, ten per-head row values are sent, and amp is turned back on, with
            // Delay(10) between the phases. Every head gets "f" unless the amp test box is checked
            // and the head is 0 to 3 with its enable box unchecked, in which case it gets "0".
            m_socketServer.makeMessage("0", "WASABI", "0", "set", new List<string>() { "amp=off" });
            Delay(10);
            for (int i = 0; i < 10; i++)
            {
                string rowVal = "f";
                if (checkbox_amp_test.IsChecked == true)
                {
                    // Only heads 0 to 3 map to the K, C, M and Y boxes; heads 4 to 9 always send
                    // "f". Example: test checked with only C unchecked sends "0" for head 1 and
                    // "f" for all the others.
                    switch (i)
                    {
                        case 0:
                            // IsChecked == false is not met by null, so an indeterminate enable
                            // box keeps "f".
                            if (checkbox_enable_k.IsChecked == false)
                            {
                                rowVal = "0";
                            }
                            break;
                        case 1:
                            if (checkbox_enable_c.IsChecked == false)
                            {
                                rowVal = "0";
                            }
                            break;
                        case 2:
                            if (checkbox_enable_m.IsChecked == false)
                            {
                                rowVal = "0";
                            }
                            break;
                        case 3:
                            if (checkbox_enable_y.IsChecked == false)
                            {
                                rowVal = "0";
                            }
                            break;
                    }
                }
                m_socketServer.makeMessage("0", "WASABI", "0", "set", new List<string>() { "amp_head=" + i.ToString(), "amp_row=" + rowVal });
            }
            Delay(10);
            m_socketServer.makeMessage("0", "WASABI", "0", "set", new List<string>() { "amp=on" });
        }

        private void tb_number_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {

            //숫자 검사
            e.Handled = !IsNumeric(e.Text);
            // Marking the event handled stops non-numeric text from reaching the box; the typed
            // text is also echoed to the console.
            Console.WriteLine("preview - "+ e.Text);
            
        }

        private void textbox_distanceCarriage_TextChanged(object sender, TextChangedEventArgs e)
        {
            Console.WriteLine("preview - " + textbox_distanceCarriage.Text);
            int val;
            // Clamps values above 1904 to 1904. Setting Text raises this event again, but 1904
            // passes the check, so there is no further change. Non-numeric text and values up to
            // 1904 are left as typed.
            if (int.TryParse(textbox_distanceCarriage.Text, out val) && val > 1904)
            {
                textbox_distanceCarriage.Text = 1904.ToString();
            }
        }
    }
}
