/*
 * Handles the main window's motion, print, margin, log, close and password-tab events. Each motion
 * or machine request is a list of "key=value" strings passed to m_socketServer.makeMessage with a
 * command word such as move, stop, set, print or get, always with the same fixed addressing
 * arguments. The print image is placed with integer margins in table units (m_nMarginLeft,
 * m_nMarginTop), kept between zero and table size minus image size, then scaled to UI units for
 * the preview and its guide bars. Printing goes through m_printJobProcessor: startPrint checks the
 * state, applies the adjustments and hands over a cloned job list, and stop, pause and cancel go
 * to the same processor. Two-choice popups are opened with selectPopupOpen, and handlers are then
 * attached to btn_select_popup_1 and btn_select_popup_2.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.IO;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Drawing;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using Color = System.Windows.Media.Color;
using System.Threading;
using System.Threading.Tasks;
using System.Net.NetworkInformation;
using System.Windows.Media.Media3D;
using System.Linq;

namespace FENTADOR
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    

    public partial class MainWindow : Window
    {

        #region Motion tabcontrol Event

        /// <summary>
        /// In jog mode (m_nMotionMode 0), releasing the up arrow sends a stop with "y=jogstop". In
        /// distance mode (1), the release itself sends the step. A minus is put in front of the
        /// Feed text, so "5" becomes "y_r=-5", the opposite sign to the down arrow.
        /// </summary>
        private void btn_motion_jog_arrowUp1_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            Console.WriteLine("btn_motion_jog_arrowUp_PreviewMouseUp");

            if( m_nMotionMode == 0)
            {// jog


                string[] strData =
                {
                    "y=jogstop"
                };
                m_socketServer.makeMessage("0", "WASABI", "0", "stop", strData.ToList());
            }
            else if( m_nMotionMode == 1)
            {
                Console.WriteLine("btn_motion_distance_arrowUp_Click");

                // Only an empty box is refused. Any other text is joined into the message exactly
                // as typed, with no numeric parsing.
                if (textbox_distanceFeed.Text.Length > 0)
                {
                    string[] strData = {
                        "y_r=-" + textbox_distanceFeed.Text,
                    };

                    m_socketServer.makeMessage("0", "WASABI", "0", "move", strData.ToList());
                }
                else
                {
                    MessageBox.Show("Input Feed value");
                }
            }
        }

        /// <summary>
        /// In jog mode, pressing the down arrow sends a "move" carrying "y=jogend", and the
        /// matching release handler sends the stop. In distance mode the press does nothing,
        /// because the relative step is sent on release.
        /// </summary>
        private void btn_motion_jog_arrowDown1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Console.WriteLine("btn_motion_jog_arrowDown_PreviewMouseDown");

            if( m_nMotionMode == 0)
            {
                // jog


                string[] strData =
                {
                    "y=jogend"
                };
                m_socketServer.makeMessage("0", "WASABI", "0", "move", strData.ToList());
            }
            else if( m_nMotionMode == 1)
            {

            }
            

        }

        /// <summary>
        /// On release, jog mode stops Y. Distance mode sends the Feed text without a sign, so "5"
        /// becomes "y_r=5", mirroring the up arrow's negative step.
        /// </summary>
        private void btn_motion_jog_arrowDown1_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            Console.WriteLine("btn_motion_jog_arrowDown_PreviewMouseUp");

            if (m_nMotionMode == 0)
            {
                // jog

                string[] strData =
                {
                    "y=jogstop"
                };
                m_socketServer.makeMessage("0", "WASABI", "0", "stop", strData.ToList());
            }
            else if (m_nMotionMode == 1)
            {
                Console.WriteLine("btn_motion_distance_arrowDown_Click");

                // The same emptiness check as the up arrow; a non-empty value is sent unchanged.
                if (textbox_distanceFeed.Text.Length > 0)
                {
                    string[] strData = {
                        "y_r=" + textbox_distanceFeed.Text,
                    };

                    m_socketServer.makeMessage("0", "WASABI", "0", "move", strData.ToList());
                }
                else
                {
                    MessageBox.Show("Input Feed value");
                }
            }
        }

        /// <summary>
        /// In jog mode, pressing the left arrow sends a "move" carrying "x=jogend". In distance
        /// mode the press does nothing, and the release handler sends the step.
        /// </summary>
        private void btn_motion_jog_arrowLeft_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Console.WriteLine("btn_motion_jog_arrowLeft_PreviewMouseDown");


            if (m_nMotionMode == 0)
            {
                // jog


                string[] strData =
                {
                    "x=jogend"
                };
                m_socketServer.makeMessage("0", "WASABI", "0", "move", strData.ToList());
            }
            else if (m_nMotionMode == 1)
            {

            }
        }

        /// <summary>
        /// On release, jog mode sends "x=jogstop". Distance mode sends the Carriage text unsigned,
        /// so "10" becomes "x_r=10", while the right arrow negates it.
        /// </summary>
        private void btn_motion_jog_arrowLeft_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            Console.WriteLine("btn_motion_jog_arrowLeft_PreviewMouseUp");


            if (m_nMotionMode == 0)
            {
                // jog


                string[] strData =
                {
                    "x=jogstop"
                };
                m_socketServer.makeMessage("0", "WASABI", "0", "stop", strData.ToList());
            }
            else if (m_nMotionMode == 1)
            {
                Console.WriteLine("btn_motion_distance_arrowLeft_Click");

                if (textbox_distanceCarriage.Text.Length > 0)
                {
                    string[] strData = {
                        "x_r=" + textbox_distanceCarriage.Text,
                    };

                    m_socketServer.makeMessage("0", "WASABI", "0", "move", strData.ToList());
                }
                else
                {
                    MessageBox.Show("Input Carriage value");
                }
            }
        }

        /// <summary>
        /// In jog mode, pressing the right arrow sends a "move" carrying "x=joghome". Distance mode
        /// leaves the step to the release handler.
        /// </summary>
        private void btn_motion_jog_arrowRight_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Console.WriteLine("btn_motion_jog_arrowRight_PreviewMouseDown");

            if (m_nMotionMode == 0)
            {
                // jog


                string[] strData =
                {
                    "x=joghome"
                };
                m_socketServer.makeMessage("0", "WASABI", "0", "move", strData.ToList());
            }
            else if (m_nMotionMode == 1)
            {

            }
        }

        /// <summary>
        /// On release, jog mode stops X. Distance mode puts a minus in front of the Carriage text,
        /// so "10" becomes "x_r=-10", the opposite of the left arrow.
        /// </summary>
        private void btn_motion_jog_arrowRight_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            Console.WriteLine("btn_motion_jog_arrowRight_PreviewMouseUp");

            if (m_nMotionMode == 0)
            {
                // jog


                string[] strData =
                {
                    "x=jogstop"
                };
                m_socketServer.makeMessage("0", "WASABI", "0", "stop", strData.ToList());
            }
            else if (m_nMotionMode == 1)
            {
                Console.WriteLine("btn_motion_distance_arrowRight_Click");

                if (textbox_distanceCarriage.Text.Length > 0)
                {
                    string[] strData = {
                        "x_r=-" + textbox_distanceCarriage.Text,
                    };

                    m_socketServer.makeMessage("0", "WASABI", "0", "move", strData.ToList());
                }
                else
                {
                    MessageBox.Show("Input Carriage value");
                }
            }
        }

        /// <summary>
        /// Sends three separate stop messages, one each for X, Y and B, in that order. Each goes
        /// out through its own makeMessage call rather than one combined list.
        /// </summary>
        private void btn_motion_jog_home_Click(object sender, RoutedEventArgs e)
        {
            // jog
            string[] strData1 =
            {
                        "x=jogstop"
            };
            m_socketServer.makeMessage("0", "WASABI", "0", "stop", strData1.ToList());

            // Thread.Sleep runs on the UI thread, so the window blocks for each short pause that
            // spaces the three messages apart.
            System.Threading.Thread.Sleep(10);

            string[] strData2 =
            {
                        "y=jogstop"
            };
            m_socketServer.makeMessage("0", "WASABI", "0", "stop", strData2.ToList());

            System.Threading.Thread.Sleep(10);

            string[] strData3 =
            {
                        "b=jogstop"
            };
            m_socketServer.makeMessage("0", "WASABI", "0", "stop", strData3.ToList());
        }

        // X axis
        private void btn_motion_axisx_arrowLeft_Click(object sender, RoutedEventArgs e)
        {
            // Either X arrow cancels repeat mode and records a destination in m_nAxisXDest: 1 for
            // left, 0 for right. This handler only sends the acc, dec and vel parameters as a
            // "set" message; it issues no move command itself.
            m_isAxisXRepeat = false;
            m_nAxisXDest = 1;

            // The SetX wait state is registered before the set message goes out, with 10000 passed
            // as its second argument.
            setWaitingStatus(WaitingStatus.SetX, 10000);

            // Acceleration and deceleration both come from the single AccDec box, so they are
            // always sent with equal values. None of the three texts is checked before sending.
            string[] strData =
            {
                "x_acc=" + textbox_axisxAccDec.Text,
                "x_dec=" + textbox_axisxAccDec.Text,
                "x_vel=" + textbox_axisxVelocity.Text
            };
            m_socketServer.makeMessage("0", "WASABI", "0", "set", strData.ToList());
        }

        private void btn_motion_axisx_arrowRight_Click(object sender, RoutedEventArgs e)
        {
            // Same as the left arrow except that destination 0 is recorded.
            m_isAxisXRepeat = false;
            m_nAxisXDest = 0;

            setWaitingStatus(WaitingStatus.SetX, 10000);

            string[] strData =
            {
                "x_acc=" + textbox_axisxAccDec.Text,
                "x_dec=" + textbox_axisxAccDec.Text,
                "x_vel=" + textbox_axisxVelocity.Text
            };
            m_socketServer.makeMessage("0", "WASABI", "0", "set", strData.ToList());
        }

        /// <summary>
        /// A toggle. When repeat is on, the press clears the flag and restores the repeat icon
        /// without sending anything. When repeat is off, it shows the stop icon, sets the flag,
        /// starts from destination 0 and sends the same parameter set as the arrows.
        /// </summary>
        private void btn_motion_axisx_repeat_Click(object sender, RoutedEventArgs e)
        {
            if (m_isAxisXRepeat)
            {
                m_isAxisXRepeat = false;

                Uri uri = new Uri("Resources/repeat.png", UriKind.Relative);
                BitmapImage bitmap = new BitmapImage(uri);
                image_motion_axisx_repeat.Source = bitmap;
            }
            else
            {
                Uri uri = new Uri("Resources/stop.png", UriKind.Relative);
                BitmapImage bitmap = new BitmapImage(uri);
                image_motion_axisx_repeat.Source = bitmap;

                m_isAxisXRepeat = true;
                m_nAxisXDest = 0;

                setWaitingStatus(WaitingStatus.SetX, 10000);

                string[] strData =
                {
                    "x_acc=" + textbox_axisxAccDec.Text,
                    "x_dec=" + textbox_axisxAccDec.Text,
                    "x_vel=" + textbox_axisxVelocity.Text
                };
                m_socketServer.makeMessage("0", "WASABI", "0", "set", strData.ToList());
            }
        }

        // B axis
        private void btn_motion_axisb_arrowUp_Click(object sender, RoutedEventArgs e)
        {
            // The B axis follows the X pattern: up records destination 1, down records 0, repeat
            // is cleared, and SetB is awaited while acc, dec and vel are sent.
            m_isAxisBRepeat = false;
            m_nAxisBDest = 1;

            setWaitingStatus(WaitingStatus.SetB, 10000);

            string[] strData =
            {
                "b_acc=" + textbox_axisbAccDec.Text,
                "b_dec=" + textbox_axisbAccDec.Text,
                "b_vel=" + textbox_axisbVelocity.Text
            };
            m_socketServer.makeMessage("0", "WASABI", "0", "set", strData.ToList());
        }

        private void btn_motion_axisb_arrowDown_Click(object sender, RoutedEventArgs e)
        {
            m_isAxisBRepeat = false;
            // Destination 0 for down. The rest matches the up arrow.
            m_nAxisBDest = 0;

            setWaitingStatus(WaitingStatus.SetB, 10000);

            string[] strData =
            {
                "b_acc=" + textbox_axisbAccDec.Text,
                "b_dec=" + textbox_axisbAccDec.Text,
                "b_vel=" + textbox_axisbVelocity.Text
            };
            m_socketServer.makeMessage("0", "WASABI", "0", "set", strData.ToList());
        }

        private void btn_motion_axisb_repeat_Click(object sender, RoutedEventArgs e)
        {
            // Same toggle as X, using the B icon, the B flag, the SetB wait and the B text boxes.
            if (m_isAxisBRepeat)
            {
                m_isAxisBRepeat = false;

                Uri uri = new Uri("Resources/repeat.png", UriKind.Relative);
                BitmapImage bitmap = new BitmapImage(uri);
                image_motion_axisb_repeat.Source = bitmap;
            }
            else
            {
                Uri uri = new Uri("Resources/stop.png", UriKind.Relative);
                BitmapImage bitmap = new BitmapImage(uri);
                image_motion_axisb_repeat.Source = bitmap;

                m_isAxisBRepeat = true;
                m_nAxisBDest = 0;

                setWaitingStatus(WaitingStatus.SetB, 10000);

                string[] strData =
                {
                    "b_acc=" + textbox_axisbAccDec.Text,
                    "b_dec=" + textbox_axisbAccDec.Text,
                    "b_vel=" + textbox_axisbVelocity.Text
                };
                m_socketServer.makeMessage("0", "WASABI", "0", "set", strData.ToList());
            }
        }

        // Y axis

        private void btn_motion_axisy_arrowUp_Click(object sender, RoutedEventArgs e)
        {
            // The Y axis follows the same pattern: up records destination 1, and the SetY wait is
            // registered before the Y parameters are sent.
            m_isAxisYRepeat = false;
            m_nAxisYDest = 1;

            setWaitingStatus(WaitingStatus.SetY, 10000);

            string[] strData =
            {
                "y_acc=" + textbox_axisyAccDec.Text,
                "y_dec=" + textbox_axisyAccDec.Text,
                "y_vel=" + textbox_axisyVelocity.Text
            };
            m_socketServer.makeMessage("0", "WASABI", "0", "set", strData.ToList());
        }

        private void btn_motion_axisy_arrowDown_Click(object sender, RoutedEventArgs e)
        {
            m_isAxisYRepeat = false;
            // Destination 0 for down. The rest matches the up arrow.
            m_nAxisYDest = 0;

            setWaitingStatus(WaitingStatus.SetY, 10000);

            string[] strData =
            {
                "y_acc=" + textbox_axisyAccDec.Text,
                "y_dec=" + textbox_axisyAccDec.Text,
                "y_vel=" + textbox_axisyVelocity.Text
            };
            m_socketServer.makeMessage("0", "WASABI", "0", "set", strData.ToList());
        }

        private void btn_motion_axisy_repeat_Click(object sender, RoutedEventArgs e)
        {
            // Same toggle as X, using the Y icon, the Y flag, the SetY wait and the Y text boxes.
            if (m_isAxisYRepeat)
            {
                m_isAxisYRepeat = false;

                Uri uri = new Uri("Resources/repeat.png", UriKind.Relative);
                BitmapImage bitmap = new BitmapImage(uri);
                image_motion_axisy_repeat.Source = bitmap;
            }
            else
            {
                Uri uri = new Uri("Resources/stop.png", UriKind.Relative);
                BitmapImage bitmap = new BitmapImage(uri);
                image_motion_axisy_repeat.Source = bitmap;

                m_isAxisYRepeat = true;
                m_nAxisYDest = 0;

                setWaitingStatus(WaitingStatus.SetY, 10000);

                string[] strData =
                {
                    "y_acc=" + textbox_axisyAccDec.Text,
                    "y_dec=" + textbox_axisyAccDec.Text,
                    "y_vel=" + textbox_axisyVelocity.Text
                };
                m_socketServer.makeMessage("0", "WASABI", "0", "set", strData.ToList());
            }
        }

        private void btn_printtest_start_Click(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("btn_printtest_start_Click");
        }

        #region Setup tabcontrol
        // Setup Page

        private void btn_arrowUp_Click(object sender, RoutedEventArgs e)
        {
            // The setup arrow buttons share moveImage with the keyboard arrows, so each press
            // shifts the print image by one table unit.
            moveUp();
        }

        private void btn_arrowDown_Click(object sender, RoutedEventArgs e)
        {
            moveDown();
        }

        private void btn_arrowLeft_Click(object sender, RoutedEventArgs e)
        {
            moveLeft();
        }

        private void btn_arrowRight_Click(object sender, RoutedEventArgs e)
        {
            moveRight();
        }

        // Minicap Up / Down

        private void btn_cappingUp_Click(object sender, RoutedEventArgs e)
        {
            cappingUp();
        }

        private void cappingUp()
        {
            // The CappingUp wait state is set before the "cap=up" move message is sent.
            setWaitingStatus(WaitingStatus.CappingUp, 10000);

            string[] strData = { "cap=up" };
            m_socketServer.makeMessage("0", "WASABI", "0", "move", strData.ToList());
        }

        private void btn_cappingDown_Click(object sender, RoutedEventArgs e)
        {
            cappingDown();
        }

        private void cappingDown()
        {
            // Mirror of cappingUp, using the CappingDown wait state and "cap=down".
            setWaitingStatus(WaitingStatus.CappingDown, 10000);

            string[] strData = { "cap=down" };
            m_socketServer.makeMessage("0", "WASABI", "0", "move", strData.ToList());
        }
        #endregion

        #region Print Test tabcontrol

        // Print test tabcontrol

        private void btn_printtest_stop_Click(object sender, RoutedEventArgs e)
        {
            // Stopping goes through stopPrint, which stops the job thread and sets the status
            // label back to Ready.
            stopPrint();
        }

        private void btn_printtest_pos_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btn_printtest_spit_Click(object sender, RoutedEventArgs e)
        {
            // Spit
        }

        private void btn_printtest_suction_Click(object sender, RoutedEventArgs e)
        {
            // Suction
        }

        #endregion

        #region Print Job tabcontrol

        private void btn_joblist_order_Click(object sender, RoutedEventArgs e)
        {
        }

        private void numberPopupCopyCallback(double number)
        {
            // The chosen number is shown with default double formatting, so 3 appears as "3" and
            // 2.5 as "2.5".
            label_copy.Content = number.ToString();
        }

        #endregion

        #region Print tabcontrol

        // Arrow button
        private void moveUp()
        {
            Console.WriteLine("moveUp");

            // The top margin is measured from the table's top edge, so -1 moves the image up and
            // +1 moves it down.
            moveImage(0, -1);
        }

        private void moveDown()
        {
            moveImage(0, +1);
        }

        private void moveLeft()
        {
            moveImage(-1, 0);
        }

        private void moveRight()
        {
            moveImage(+1, 0);
        }

        private void moveImage(int nLeft, int nTop)
        {
            // The largest allowed margins are the table size minus the image size. For example, a
            // table 300 units wide with an image 100 wide allows left margins 0 to 200, so
            // pressing +1 at 200 is refused and nothing changes.
            int nMaxWidth = m_nTableWidth - m_nImageWidth;
            int nMaxHeight = m_nTableHeight - m_nImageHeight;

            if (m_nMarginLeft + nLeft < 0 || m_nMarginLeft + nLeft > nMaxWidth)
                return;

            if (m_nMarginTop + nTop < 0 || m_nMarginTop + nTop > nMaxHeight)
                return;

            // Both margins are changed only after both bound checks pass, so a refused step leaves
            // the margins exactly as they were.
            m_nMarginLeft += nLeft;
            m_nMarginTop += nTop;

            // Converts table units to UI units by TABLE_UI_WIDTH / m_nTableWidth, multiplying
            // before dividing. For example, margin 50 with a UI width of 600 and a table width of
            // 300 gives 100.
            double dLeftMargin = m_nMarginLeft * TABLE_UI_WIDTH / m_nTableWidth;
            double dTopMargin = m_nMarginTop * TABLE_UI_HEIGHT / m_nTableHeight;

            Console.WriteLine("m_nMarginLeft = " + m_nMarginLeft + ", m_nMarginTop = " + m_nMarginTop);
            Console.WriteLine("dLeftMargin = " + dLeftMargin + ", dTopMargin = " + dTopMargin);

            // setMarginUI refreshes both margin labels and guide bars, then setImagePosition
            // checks the UI bounds and moves the preview.
            setMarginUI(dLeftMargin, dTopMargin);
            setImagePosition(dLeftMargin, dTopMargin);
        }

        private async void test()
        {
            // await Task.Delay resumes on the UI synchronization context, so the second label
            // assignment two seconds later also runs on the UI thread.
            label_status.Content = "QWE";

            await Task.Delay(2000);
            label_status.Content = "ASD";

        }

        private void btn_message_Click(object sender, RoutedEventArgs e)
        {
            Button clickedButton = (Button)sender;
            // One handler serves several buttons by switching on the clicked button's x:Name. A
            // name not listed in the cases falls through without effect.
            switch (clickedButton.Name)
            {
                case "btn_play":
                    startPrint();
                    break;

                case "btn_push":
                    Console.WriteLine("btn_push");
                    break;

                case "btn_pause":
                    pausePrint();
                    break;

                case "btn_cancel":
                    // Cancel mode is set to -1 and printing stopped before the question is shown.
                    // The user's answer then arrives through selectCancelAll (mode 0) or
                    // selectSkip (mode 1).
                    m_printJobProcessor.setCancelMode(-1);
                    stopPrint();
                    selectPopupOpen("Cancel", "Cancel all job or skip just this?", "Cancel All", "Skip");
                    // The two popup buttons are attached to this popup's choices right after it
                    // opens.
                    btn_select_popup_1.Click += selectCancelAll;
                    btn_select_popup_2.Click += selectSkip;
                    break;

                case "btn_emergency":
                    break;
            }
        }

        private void selectCancelAll(object sender, RoutedEventArgs e)
        {
            // The popup closes first, then cancel mode 0 is passed, which the cancel button's
            // popup offers as "Cancel All".
            selectPopupClose();
            m_printJobProcessor.setCancelMode(0);
        }

        private void selectSkip(object sender, RoutedEventArgs e)
        {
            // The popup closes first, then cancel mode 1 is passed, which the cancel button's
            // popup offers as "Skip".
            selectPopupClose();
            m_printJobProcessor.setCancelMode(1);
        }

        private void cancelPopupCallback(int nSelected)
        {
            // The popup's selected index is passed through unchanged as the cancel mode.
            m_printJobProcessor.setCancelMode(nSelected);
        }

        /// <summary>
        /// Printing can start only from the STOP (idle) or LOAD_IMAGE_COMPLETE states. A second press
        /// while printing or paused does nothing here.
        /// </summary>
        private void startPrint()
        {
            if (m_printJobProcessor.getStatus() != PrintJobProcessor.PRINT_STATUS.PRINT_STATUS_STOP
                && m_printJobProcessor.getStatus() != PrintJobProcessor.PRINT_STATUS.PRINT_STATUS_LOAD_IMAGE_COMPLETE)
                return;

            // The servo, home-check and job-list checks, and the control locking, run only when
            // motion is enabled. With the box unchecked, the method skips straight to the
            // adjustments and the job start.
            if (checkbox_enable_motion.IsChecked == true)
            {
                if (m_isXservoOn == false || m_isYservoOn == false)
                {
                    messagePopup("Alert", "Please turn on the servo first.");

                    return;
                }

                if (m_isXhomeChecked == false || m_isYhomeChecked == false)
                {
                    messagePopup("Alert", "Please perform homecheck first.");

                    return;
                }

                if (lvDataBinding.Items.Count <= 0)
                {
                    messagePopup("Alert", "There is no jobs in the joblist.");
                    return;
                }

                // The play button and the hardware controls are disabled while pause and cancel
                // stay enabled; nothing in this method enables them again.
                label_status.Content = "Printing...";

                btn_play.IsEnabled = false;
                btn_pause.IsEnabled = true;
                btn_cancel.IsEnabled = true;

                motion_jog.IsEnabled = false;
                btn_cleaning.IsEnabled = false;
                btn_autoscan.IsEnabled = false;
                btn_table_in.IsEnabled = false;
                btn_table_out.IsEnabled = false;
                btn_wiper_in.IsEnabled = false;
                btn_wiper_out.IsEnabled = false;
            }

            // The current forward, reverse, feeding and bidirectional offset indices are applied.
            // The top sensor, home adjustment and mechanical offset follow, all before the job
            // list is built and the thread started.
            setForwardAdjustmentValues(m_nCurrentForwardAdjustmentIndex);
            setReverseAdjustmentValues(m_nCurrentReverseAdjustmentIndex);
            setFeedingAdjustment(m_nCurrentFeedingAdjustmentIndex);
            setBiOffset(m_nCurrentBiOffsetAdjustmentIndex);

            setTopSensor();

            setHomeAdjustment();
            setMechanicalOffset();

            // The job counter is reset so the run starts from the first entry.
            m_nCurrentJob = 0;

            List<ImageData> listImage = new List<ImageData>();

            // Each list view item is cast to ImageData and its Clone() result is added, so the
            // processor gets clones rather than the items bound to the list.
            foreach (object data in lvDataBinding.Items)
            {
                ImageData image = data as ImageData;
                listImage.Add(image.Clone());
            }
            
            // This guard keeps the thread from starting with an empty list, which matters when the
            // motion box is unchecked and the earlier empty-list check was skipped.
            if (listImage.Count > 0)
            {
                m_printJobProcessor.setJobList(listImage);
                m_printJobProcessor.startPrintJobThread();
            }
        }

        private void stopPrint()
        {
            // The thread is told to stop whatever state it is in, with no status check first.
            m_printJobProcessor.stopPrintJobThread();

            label_status.Content = "Ready";
        }

        private void pausePrint()
        {
            // Pausing only signals the job thread and changes the status label; the buttons keep
            // their current enabled state.
            m_printJobProcessor.pausePrintJobThread();
            label_status.Content = "Pause...";
        }

        #endregion

        #region Log tabcontrol
        private void btn_system_log_delete_Click(object sender, RoutedEventArgs e)
        {
            // Only the on-screen text is cleared; no file is affected.
            textbox_systemLog.Clear();
        }

        private void btn_system_log_save_Click(object sender, RoutedEventArgs e)
        {
            DateTime now = DateTime.Now;
            // The name is "system_log_" followed by the date as yyyyMMdd, an underscore, and the
            // 24-hour time as HHmmss.
            string strFilename = "system_log_" + now.ToString("yyyyMMdd_") + now.ToString("HHmmss");
            saveLogFile( strFilename, textbox_systemLog.Text);
        }

        private void btn_job_log_delete_Click(object sender, RoutedEventArgs e)
        {
            textbox_jobLog.Clear();
        }

        private void btn_job_log_save_Click(object sender, RoutedEventArgs e)
        {
            DateTime now = DateTime.Now;
            // Same naming scheme as the system log, with a "job_log_" prefix.
            string strFilename = "job_log_" + now.ToString("yyyyMMdd_") + now.ToString("HHmmss");
            saveLogFile(strFilename, textbox_jobLog.Text);
        }

        private void saveLogFile( string strFileName, string strText)
        {
            // The WPF save dialog opens with the generated name filled in. A .log filter is listed
            // first, and an all-files entry is also offered.
            SaveFileDialog sfd = new SaveFileDialog()
            {
                FileName = strFileName,
                Filter = "Log Files(*.log)|*.log|All(*.*)|*"
            };

            // Text is written only when ShowDialog returns true, so cancelling writes nothing.
            // File.WriteAllText replaces any existing file with the same name.
            if (sfd.ShowDialog() == true)
            {
                File.WriteAllText(sfd.FileName, strText);
            }
        }

        #endregion

        #endregion

        #region Callback

        private void numberPopupLeftMarginCallback(double number)
        {
            // Measure 0 takes the number as millimetres and 1 converts it from inches. Any other
            // Measure leaves m_nMarginLeft unchanged. The int cast truncates, so 12.7 becomes 12.
            if (m_setting.Measure == 0) //mm
            {
                m_nMarginLeft = (int)number;
            }
            else if (m_setting.Measure == 1)    // inch
            {
                m_nMarginLeft = (int)inchToMm(number);
            }

            // Only the left position is recomputed; the top is reused from the preview's current
            // Margin.Top, which is already in UI units.
            double dLeftMargin = m_nMarginLeft * TABLE_UI_WIDTH / m_nTableWidth;

            // The typed number goes to setMarginLeftUI so the left label shows it as entered.
            // setMarginTopUI gets no number, so it rebuilds the top label from m_nMarginTop.
            setMarginLeftUI(dLeftMargin, imgPrintingPreview.Margin.Top, number);
            setMarginTopUI(dLeftMargin, imgPrintingPreview.Margin.Top);
            setImagePosition(dLeftMargin, imgPrintingPreview.Margin.Top);
        }

        private void numberPopupTopMarginCallback(double number)
        {


            // Same unit rules as the left margin. A Measure other than 0 or 1 keeps the previous
            // m_nMarginTop.
            if (m_setting.Measure == 0) //mm
            {
                m_nMarginTop = (int)number;
            }
            else if (m_setting.Measure == 1)    // inch
            {
                m_nMarginTop = (int)inchToMm(number);
            }

            // Only the top position is recomputed; the left comes from the preview's current
            // Margin.Left in UI units.
            double dTopMargin = m_nMarginTop * TABLE_UI_HEIGHT / m_nTableHeight;

            // Here the typed number goes to setMarginTopUI, and the left label is rebuilt from
            // m_nMarginLeft.
            setMarginLeftUI(imgPrintingPreview.Margin.Left, dTopMargin);
            setMarginTopUI(imgPrintingPreview.Margin.Left, dTopMargin, number);
            setImagePosition(imgPrintingPreview.Margin.Left, dTopMargin);
        }

        #endregion

        #region UI

        private double inchToMm(double dInch)
        {
            // Multiplies by PrintJobProcessor.INCH and truncates toward zero, so any fractional
            // millimetre is dropped.
            double dMm = Math.Truncate(dInch * PrintJobProcessor.INCH);

            return dMm;
        }

        private double mmToInch(double dMm)
        {
            // Keeps two decimals by truncating rather than rounding: the quotient is multiplied by
            // 100, truncated and divided by 100, so 1.239 becomes 1.23.
            double dInch = Math.Truncate(dMm / PrintJobProcessor.INCH * 100)/100;

            return dInch;
        }

        private void setImagePosition(double dLeftMargin, double dTopMargin)
        {
            Thickness margin = imgPrintingPreview.Margin;

            // The bounds are checked in UI units against tableBorder's size. If the image would
            // stick out on any side, an alert is shown and the preview stays where it was.
            if (dLeftMargin < 0 || dTopMargin < 0 || dLeftMargin + imgPrintingPreview.Width > tableBorder.Width || dTopMargin + imgPrintingPreview.Height > tableBorder.Height)
            {
                messagePopup("Alert", "The image size and margin values \u200B\u200Bdo not match the output specifications.");
                return;
            }

            // Thickness is a struct, so changing the local copy has no effect until it is assigned
            // back to the control.
            margin.Left = dLeftMargin;
            margin.Top = dTopMargin;

            imgPrintingPreview.Margin = margin;

            // The outline border is given the image's size and the same margin, so it frames the
            // preview exactly.
            printImageBorder.Width = imgPrintingPreview.Width;
            printImageBorder.Height = imgPrintingPreview.Height;
            printImageBorder.Margin = margin;
        }

        private void setMarginUI(double dLeftMargin, double dTopMargin)
        {
            // No number is passed, so both labels are recomputed from the integer margins.
            setMarginTopUI(dLeftMargin, dTopMargin);
            setMarginLeftUI(dLeftMargin, dTopMargin);
        }

        private void setMarginTopUI(double dLeftMargin, double dTopMargin, double dNumber = -1)
        {
            // A dNumber of zero or more is shown exactly as given. The default -1 means the label
            // is built from m_nMarginTop: the raw value in mm mode, otherwise divided by INCH and
            // formatted to two decimals.
            if (dNumber < 0)
            {
                if (m_setting.Measure == 0)
                {
                    labelTopMargin.Content = m_nMarginTop;
                }
                else
                {
                    string strValue = String.Format("{0:f2}", m_nMarginTop / PrintJobProcessor.INCH);
                    labelTopMargin.Content = strValue;
                }
            }
            else
            {
                labelTopMargin.Content = dNumber;
            }



            // This guide bar starts at the top margin's height and is as wide as the left margin,
            // marking the left-margin distance beside the image.
            printImageLeftMargin.Margin = new Thickness(0, dTopMargin, 0, 0);
            // A negative width is clamped to zero, because WPF rejects a negative Width.
            if (dLeftMargin < 0)
                dLeftMargin = 0;

            printImageLeftMargin.Width = dLeftMargin;
        }

        private void setMarginLeftUI(double dLeftMargin, double dTopMargin, double dNumber = -1)
        {
            // Same label rules as setMarginTopUI, but based on m_nMarginLeft.
            if (dNumber < 0)
            {
                if (m_setting.Measure == 0)
                {
                    labelLeftMargin.Content = m_nMarginLeft;
                }
                else
                {
                    string strValue = String.Format("{0:f2}", m_nMarginLeft / PrintJobProcessor.INCH);
                    labelLeftMargin.Content = strValue;
                }
            }
            else
            {
                labelLeftMargin.Content = dNumber;
            }

            // This guide bar is shifted right by the left margin, and its height is the top
            // margin, marking the distance above the image.
            printImageTopMargin.Margin = new Thickness(dLeftMargin, 0, 0, 0);

            // A negative height is clamped to zero for the same reason as the width.
            if (dTopMargin < 0)
                dTopMargin = 0;

            printImageTopMargin.Height = dTopMargin;
        }

        #endregion

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            System.Console.WriteLine("OnKeyDown");
            // Alt+F4 arrives as Key.System, with F4 in SystemKey. The event is marked handled, and
            // the quit confirmation opens instead.
            if (e.Key == Key.System && e.SystemKey == Key.F4)
            {
                e.Handled = true;
                closePopup();
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // The arrow keys move the print image by one table unit, exactly like the setup arrow
            // buttons. Other keys are ignored.
            switch (e.Key)
            {
                case Key.Left:
                    System.Console.WriteLine("Left");
                    moveImage(-1, 0);
                    break;
                case Key.Right:
                    System.Console.WriteLine("Right");
                    moveImage(+1, 0);
                    break;
                case Key.Up:
                    System.Console.WriteLine("Up");
                    moveImage(0, -1);
                    break;
                case Key.Down:
                    System.Console.WriteLine("Down");
                    moveImage(0, +1);
                    break;
            }
        }

        private void closePopup()
        {
            // Opens the quit confirmation and attaches its OK and Cancel buttons to the close
            // handlers below.
            selectPopupOpen("Quit", "Are you sure you want to quit?", "OK", "Cancel");
                btn_select_popup_1.Click += closePopupOK;
                btn_select_popup_2.Click += closePopupCancel;
        }

        private void closePopupOK(object sender, RoutedEventArgs e)
        {
            // m_realClose is set before Close() is called. The servo-off message is sent only when
            // m_isError is false, followed by a 10 ms pause before the job-stop message.
            m_realClose = true;
            if (!m_isError)
            {
                m_socketServer.makeMessage("0", "WASABI", "0", "set", new List<string>(new string[] { "all_servo=off" }));
                System.Threading.Thread.Sleep(10);
            }

            m_socketServer.makeMessage("0", "WASABI", "0", "print", new List<string>(new string[] { "job=stop" }));
            addSystemLog("SW Close");
            // The closing entry goes to the system log before Close() is called.
            Close();

        }

        private void closePopupCancel(object sender, RoutedEventArgs e)
        {
            // Cancelling only closes the popup and leaves the window open.
            selectPopupClose();

        }

        private void closePopupCallback(int nSelected)
        {
            // Index 0 runs the same sequence as closePopupOK: set the flag, turn the servos off
            // unless there is an error, send job stop, log, then close.
            if (nSelected == 0)
            {
                m_realClose = true;
                if (!m_isError)
                {
                    m_socketServer.makeMessage("0", "WASABI", "0", "set", new List<string>(new string[] { "all_servo=off" }));
                    System.Threading.Thread.Sleep(10);
                }

                m_socketServer.makeMessage("0", "WASABI", "0", "print", new List<string>(new string[] { "job=stop" }));
                addSystemLog("SW Close");
                Close();
            }
            else if (nSelected == 1)
            {

            }
        }

        // My button event handler >> customButton.xaml
        private void btn_close_Click(object sender, RoutedEventArgs e)
        {
            // The custom close button goes through the confirmation popup rather than closing the
            // window directly.
            closePopup();
        }

        private void btn_hide_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void getInfo()
        {
            m_socketServer.makeMessage("0", "WASABI", "0", "get", new List<string>(new string[] { "info" }));
        }

        private void setSerial(string strSerial)
        {
            // The serial text is joined into "serial=" as given, without validation.
            m_socketServer.makeMessage("0", "WASABI", "0", "set", new List<string>(new string[] { "serial=" + strSerial }));
        }

        #region Advanced Page

        private void btn_advanced_export_Click(object sender, RoutedEventArgs e)
        {
            saveFileDialog("Save Error Log File", 0);
        }

        private void saveFileDialog( string strTitle, int nMode)
        {
            // This path uses the WinForms save dialog, with csv as both the default extension and
            // the only filter.
            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.Title = strTitle;
            sfd.DefaultExt = "csv";
            sfd.Filter = "Log Files(*.csv)|*.csv";

            System.Windows.Forms.DialogResult dr = sfd.ShowDialog();

            if (dr == System.Windows.Forms.DialogResult.OK)
            {
                // Mode 0 exports the error log; the other listed modes perform no action here.
                switch (nMode)
                {
                    case 0:
                        // The "as" cast yields null unless the list view's ItemsSource is a
                        // List<ErrorLogData>.
                        List<ErrorLogData> listError = listview_error_log.ItemsSource as List<ErrorLogData>;
                        Log.saveErrorLog( listError, sfd.FileName.ToString());
                        break;

                    case 1:
                        break;

                    case 2:
                        break;
                }
            }
        }

        #endregion

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tc = sender as TabControl;

            // SelectionChanged bubbles up from nested selectors, so OriginalSource is used to tell
            // the main tab control apart from the motion tab control and other controls inside the
            // tabs.
            if( e.OriginalSource == main_tabcontrol)
            {
                // Every time Setup or Advanced is selected, the password box is cleared and
                // focused and its overlay shown, so the password must be entered again on each
                // visit.
                if (tabitem_setup.IsSelected)
                {
                    pwbox_setup_pw.Clear();
                    pwbox_setup_pw.Focus();
                    grid_setup_pw.Visibility = System.Windows.Visibility.Visible;
                }
                else if (tabitem_advanced.IsSelected)
                {
                    pwbox_advanced_pw.Clear();
                    pwbox_advanced_pw.Focus();
                    grid_advanced_pw.Visibility = System.Windows.Visibility.Visible;
                }
            }
            else if(e.OriginalSource == tabcontrol_motion)
            {
                Console.WriteLine("TabControl_Motion_SelectionChanged");
            }
            
        }



        private void btn_setup_pw_ok_Click(object sender, RoutedEventArgs e)
        {
            // The entry is compared with a fixed literal. A match hides the overlay; a mismatch
            // clears the box, refocuses it and shows a WinForms message box, leaving the overlay
            // in place.
            if( pwbox_setup_pw.Password == "1111")
            {
                grid_setup_pw.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                pwbox_setup_pw.Clear();
                pwbox_setup_pw.Focus();

                System.Windows.Forms.MessageBox.Show("Wrong Password!", "Input Password");
            }
        }

        private void btn_advanced_pw_ok_Click(object sender, RoutedEventArgs e)
        {
            // The same check for the Advanced tab, against a different fixed literal.
            if (pwbox_advanced_pw.Password == "2222")
            {
                grid_advanced_pw.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                pwbox_advanced_pw.Clear();
                pwbox_advanced_pw.Focus();

                System.Windows.Forms.MessageBox.Show("Wrong Password!", "Input Password");
            }
        }

        private void pwbox_setup_pw_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter calls the OK handler directly, passing the KeyEventArgs as its RoutedEventArgs
            // parameter, which compiles because KeyEventArgs derives from it.
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                btn_setup_pw_ok_Click(sender, e);
            }
        }
    }
}
