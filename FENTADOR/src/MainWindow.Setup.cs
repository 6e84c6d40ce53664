/*
 * Handles the setup screen of the main window: it checks and rounds values typed into text boxes,
 * switches the folder-list sort order, sends setting and motion commands to the WASABI and PMB
 * boards through m_socketServer.makeMessage, and drives the status lights, auto-cleaning timer,
 * serial popup and elapsed-time label. Settings are kept in m_setting and written with saveSetting
 * after most changes. Waveforms take three steps: the open dialog stores a path in
 * m_strWaveformFile, the popup's OK assigns it to the checked K, C, M and Y slots, and Apply reads
 * those files and sends them. Board events bump counters through setStatus, and setStatusIndicator
 * turns those counts into blinking lights and resets them. Timer callbacks reach the controls
 * through Dispatcher.Invoke.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace FENTADOR
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Caps the typed feed distance at 350. Setting Text raises TextChanged again, and that
        /// second pass parses 350 and stops. Text that is not an integer, such as an empty box or
        /// "12.5", is left as it is, and negative numbers pass unchanged.
        /// </summary>
        private void textbox_distanceFeed_TextChanged(object sender, TextChangedEventArgs e)
        {
            Console.WriteLine("preview - " + (textbox_distanceFeed.Text));
            int nDistance;
            if (!Int32.TryParse(textbox_distanceFeed.Text, out nDistance))
            {
                return;
            }
            if(nDistance>350)
            {
                textbox_distanceFeed.Text = 350.ToString();
            }
        }
        /// <summary>
        /// Returns true when the string holds only digits, '.' and '-', because the regex looks for
        /// any other character. An empty string has no such character, so it returns true, and so
        /// does "1-.-".
        /// </summary>
        public bool IsNumeric(string source)
        {
            var regex = new Regex("[^0-9.-]+");
            return !regex.IsMatch(source);
        }
        /// <summary>
        /// Checks the spit time while it is typed. The rounded value is used only for the range
        /// check; the box keeps the typed text unless it is out of range. Rewriting Text raises
        /// this event again, and the second pass then finds the value in range.
        /// </summary>
        private void tb_spit_time_TextChanged(object sender, TextChangedEventArgs e)
        {
            double dSpitTime;
            if (!double.TryParse(tb_spit_time.Text, out dSpitTime))
            {
                return;
            }
            // Rounds to one decimal. Math.Round defaults to round-half-to-even, so 2.34 gives
            // 23.4, then 23, then 2.3, and 0.25 gives 2.5, then 2, then 0.2.
            dSpitTime = Math.Round(dSpitTime * 10) / 10;
            Console.WriteLine("change - " + dSpitTime.ToString());
            // A value that rounds below 0.1, such as 0.04 (0.4 rounds to 0), is raised to 0.1.
            if (dSpitTime < 0.1)
            {
                tb_spit_time.Text = "0.1";
            }
            else if (dSpitTime > 60)
            {
                tb_spit_time.Text = "15";
            }
        }

        /// <summary>
        /// Commits the spit time when focus leaves; empty or non-numeric text, which TextChanged
        /// lets through, commits nothing.
        /// </summary>
        private void tb_spit_time_LostFocus(object sender, RoutedEventArgs e)
        {
            double dSpitTime;
            if (!double.TryParse(tb_spit_time.Text, out dSpitTime))
            {
                return;
            }
            dSpitTime = Math.Round(dSpitTime * 10) / 10;
            // Writing the rounded value back makes the box show exactly what is stored, for
            // example "2.3" for "2.34".
            tb_spit_time.Text = dSpitTime.ToString();
            // The value is narrowed to float for the setting and saved at once.
            m_setting.SpitTime = (float)dSpitTime;
            m_setting.saveSetting();
        }
        /// <summary>
        /// Clicking the name column sorts ascending, unless it is already ascending by name, in
        /// which case it flips to descending. A click on any other column's button always starts
        /// that column ascending, and the button labels and folder list are refreshed after each
        /// change.
        /// </summary>
        private void btn_order_name_Click(object sender, RoutedEventArgs e)
        {
            if(m_nOrder == ORDER_NAME_ASC)
            {
                m_nOrder = ORDER_NAME_DESC;
            }
            else
            {
                m_nOrder = ORDER_NAME_ASC;
            }
            setOrderText(m_nOrder);
            setFolderList(0);
        }

        /// <summary>
        /// Same toggle as the name column, applied to resolution.
        /// </summary>
        private void btn_order_resolution_Click(object sender, RoutedEventArgs e)
        {
            if (m_nOrder == ORDER_RESOLUTION_ASC)
            {
                m_nOrder = ORDER_RESOLUTION_DESC;
            }
            else
            {
                m_nOrder = ORDER_RESOLUTION_ASC;
            }
            setOrderText(m_nOrder);
            setFolderList(0);
        }

        /// <summary>
        /// Same toggle as the name column, applied to date.
        /// </summary>
        private void btn_order_date_Click(object sender, RoutedEventArgs e)
        {
            if (m_nOrder == ORDER_DATE_ASC)
            {
                m_nOrder = ORDER_DATE_DESC;
            }
            else
            {
                m_nOrder = ORDER_DATE_ASC;
            }
            setOrderText(m_nOrder);
            setFolderList(0);
        }

        /// <summary>
        /// Puts the arrow (▲ ascending, ▼ descending) on the active column only and resets the
        /// other two labels. A value that matches no case leaves all three labels unchanged.
        /// </summary>
        private void setOrderText(int nOrder)
        {
            switch (nOrder)
            {
                case ORDER_NAME_ASC:
                    btn_order_name.Content = "File Name ▲";
                    btn_order_resolution.Content = "Resolution";
                    btn_order_date.Content = "Date";
                    break;
                case ORDER_NAME_DESC:
                    btn_order_name.Content = "File Name ▼";
                    btn_order_resolution.Content = "Resolution";
                    btn_order_date.Content = "Date";
                    break;
                case ORDER_RESOLUTION_ASC:
                    btn_order_name.Content = "File Name";
                    btn_order_resolution.Content = "Resolution ▲";
                    btn_order_date.Content = "Date";
                    break;
                case ORDER_RESOLUTION_DESC:
                    btn_order_name.Content = "File Name";
                    btn_order_resolution.Content = "Resolution ▼";
                    btn_order_date.Content = "Date";
                    break;
                case ORDER_DATE_ASC:
                    btn_order_name.Content = "File Name";
                    btn_order_resolution.Content = "Resolution";
                    btn_order_date.Content = "Date ▲";
                    break;
                case ORDER_DATE_DESC:
                    btn_order_name.Content = "File Name";
                    btn_order_resolution.Content = "Resolution";
                    btn_order_date.Content = "Date ▼";
                    break;
            }
        }

        /// <summary>
        /// Hides the message popup and clears m_isError, so the next error can set it again.
        /// </summary>
        private void btn_message_popup_ok_Click(object sender, RoutedEventArgs e)
        {
            message_popup.Visibility = Visibility.Hidden;
            if(m_isError)
            {
                m_isError = false;
            }
        }

        /// <summary>
        /// Runs synchronously on the UI thread through Dispatcher.Invoke, so it may be called from
        /// the socket side. Only the board name "WASABI" is handled. "send" and "receive" just
        /// count messages, and the lights change later in setStatusIndicator. "connect" and
        /// "disconnect" recolour the connection light at once. Any other name or type does nothing.
        /// </summary>
        public void setStatus(string strBoardName, string strType)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            delegate ()
            {
                switch (strBoardName)
                {
                    case "WASABI":
                        switch(strType)
                        {
                            case "send":
                                m_nWasabiTxCounter = m_nWasabiTxCounter + 1;
                                break;
                            case "receive":
                                m_nWasabiRxCounter = m_nWasabiRxCounter + 1;
                                break;
                            case "connect":
                                ellipse_wasabi_connect.Fill = new SolidColorBrush(Colors.YellowGreen);
                                break;
                            case "disconnect":
                                ellipse_wasabi_connect.Fill = new SolidColorBrush(Colors.Gray);
                                break;
                        }
                        break;
                }
            }));
        }

        /// <summary>
        /// Its signature matches TimerCallback. On each call the TX light is cyan if any send was
        /// counted since the previous call, and gray otherwise. The RX light is orange-red or gray
        /// in the same way. Both counters are reset to zero, so repeated calls make the lights
        /// blink while traffic continues.
        /// </summary>
        private void setStatusIndicator(object stateInfo)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    // Resetting here means each count covers only the time since the last call, so
                    // a steady stream keeps the light lit and one message lights it for a single
                    // period.
                    if(m_nWasabiTxCounter>0)
                    {
                        m_nWasabiTxCounter = 0;
                        ellipse_wasabi_tx.Fill = new SolidColorBrush(Colors.Cyan);
                    }
                    else
                    {
                        ellipse_wasabi_tx.Fill = new SolidColorBrush(Colors.Gray);
                    }


                    if (m_nWasabiRxCounter > 0)
                    {
                        m_nWasabiRxCounter = 0;
                        ellipse_wasabi_rx.Fill = new SolidColorBrush(Colors.OrangeRed);
                    }
                    else
                    {
                        ellipse_wasabi_rx.Fill = new SolidColorBrush(Colors.Gray);
                    }
                }));
        }
        /// <summary>
        /// Motion commands are ignored while m_waitingResponseStatus is anything other than None.
        /// This one sends a WASABI "move" with "wiper=home".
        /// </summary>
        private void btn_wiper_in_Click(object sender, RoutedEventArgs e)
        {
            if (m_waitingResponseStatus == WaitingStatus.None)
            {
                List<string> strArray = new List<string>();
                strArray.Add("wiper=home");
                m_socketServer.makeMessage("0", "WASABI", "0", "move", strArray);
            }
        }

        /// <summary>
        /// Sends a WASABI "move" with "wiper=end", but only when no response is awaited.
        /// </summary>
        private void btn_wiper_out_Click(object sender, RoutedEventArgs e)
        {
            if (m_waitingResponseStatus == WaitingStatus.None)
            {
                if (m_waitingResponseStatus == WaitingStatus.None)
                {
                    List<string> strArray = new List<string>();
                    strArray.Add("wiper=end");
                    m_socketServer.makeMessage("0", "WASABI", "0", "move", strArray);
                }
            }
        }

        /// <summary>
        /// Table motion goes through m_printJobProcessor rather than a socket message, under the
        /// same waiting-status gate as the wiper.
        /// </summary>
        private void btn_table_in_Click(object sender, RoutedEventArgs e)
        {
            if (m_waitingResponseStatus == WaitingStatus.None)
            {
                m_printJobProcessor.tableIn();
            }
        }

        private void btn_table_out_Click(object sender, RoutedEventArgs e)
        {
            if (m_waitingResponseStatus == WaitingStatus.None)
            {
                m_printJobProcessor.tableOut();
            }
        }

        private void btn_usb_reset_Click(object sender, RoutedEventArgs e)
        {
            resetUsb(true);
        }

        /// <summary>
        /// Does not reset anything: it sends a WASABI "get" request for "pmb_encoder".
        /// </summary>
        private void btn_usb_reset2_Click(object sender, RoutedEventArgs e)
        {
            List<string> strArray = new List<string>();
            strArray.Add("pmb_encoder");
            m_socketServer.makeMessage("0", "WASABI", "0", "get", strArray);
        }

        /// <summary>
        /// Clears m_isUsbResetComplete before sending the "usb30=reset" set command. When isOpen is
        /// true it then waits 5000 ms and reopens the USB link through
        /// m_printJobProcessor.openUSB(true), and shows a reboot message if that returns false.
        /// </summary>
        private void resetUsb(bool isOpen)
        {
            m_isUsbResetComplete = false;
            List<string> strArray = new List<string>();
            strArray.Add("usb30=reset");
            m_socketServer.makeMessage("0", "WASABI", "0", "set", strArray);

            if(isOpen)
            {
                // Delay keeps processing window messages, so the UI stays responsive during the
                // five seconds and other handlers can run before the reopen.
                Delay(5000);
                if (m_printJobProcessor.openUSB(true) == false)
                {
                    messagePopup("USB Error", "Please reboot device and try again.");
                }
            }
        }
        /// <summary>
        /// Like resetUsb(false) but sends "usb30=trans_err". It clears m_isUsbResetComplete and
        /// does not wait or reopen the link.
        /// </summary>
        private void errorResetUsb()
        {
            m_isUsbResetComplete = false;
            List<string> strArray = new List<string>();
            strArray.Add("usb30=trans_err");
            m_socketServer.makeMessage("0", "WASABI", "0", "set", strArray);
        }
        private void btn_init_ok_Click(object sender, RoutedEventArgs e)
        {
            init_popup.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Waits MS milliseconds on the calling thread by polling the clock and calling WinForms
        /// Application.DoEvents on each pass. Queued window messages are handled during the wait,
        /// so click handlers can re-enter. The loop runs while the end time is at or after now, so
        /// even MS = 0 makes at least one DoEvents pass. It returns the time at which the wait
        /// ended.
        /// </summary>
        static DateTime Delay(int MS)
        {
            DateTime ThisMoment = DateTime.Now;
            TimeSpan duration = new TimeSpan(0, 0, 0, 0, MS);
            DateTime AfterWards = ThisMoment.Add(duration);
            while (AfterWards >= ThisMoment)
            {
                System.Windows.Forms.Application.DoEvents();
                ThisMoment = DateTime.Now;
            }
            return DateTime.Now;
        }

        /// <summary>
        /// Starts WaveformEditor.exe only if that file exists. The name is relative, so both the
        /// check and the start resolve it against the current working directory. If it is missing,
        /// nothing happens and no message is shown.
        /// </summary>
        private void runWaveformEditor()
        {
            string strEditorPath = "WaveformEditor.exe";
            FileInfo fi = new FileInfo(strEditorPath);
            if (fi.Exists)
            {
                System.Diagnostics.Process.Start("WaveformEditor.exe");
            }
        }
        /// <summary>
        /// The filter list offers all files first, then .txt, .mrw and .hwf. Cancelling changes
        /// nothing.
        /// </summary>
        private void btn_setup_waveform_open_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();

            dlg.Filter = "All Files|*.*|Waveform Files|*.txt|Meteor Waveform Files|*.mrw|Syrilix Waveform Files|*.hwf";
            dlg.Title = "Select a Waveform File";

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Button _btn = sender as Button;
                // The chosen path is only held here. The waveform popup then decides which of K,
                // C, M and Y receive it.
                m_strWaveformFile = dlg.FileName;
                showWaveformPopup();
            }

        }
        private void btn_setup_waveform_edit_Click(object sender, RoutedEventArgs e)
        {
            runWaveformEditor();
        }


        /// <summary>
        /// Maps sendWaveform's return code to a "No file" popup naming the colour. Code 0 shows
        /// nothing, whether or not anything was sent.
        /// </summary>
        private void btn_setup_waveform_apply_Click(object sender, RoutedEventArgs e)
        {
            int nRe = sendWaveform();
            switch (nRe)
            {
                case 0:
                    break;
                case 1:
                    messagePopup("No file", "Please check O waveform file.");
                    break;
                case 2:
                    messagePopup("No file", "Please check G waveform file.");
                    break;
                case 3:
                    messagePopup("No file", "Please check K waveform file.");
                    break;
                case 4:
                    messagePopup("No file", "Please check C waveform file.");
                    break;
                case 5:
                    messagePopup("No file", "Please check M waveform file.");
                    break;
                case 6:
                    messagePopup("No file", "Please check Y waveform file.");
                    break;
                case 7:
                    messagePopup("No file", "Please check W1 waveform file.");
                    break;
                case 8:
                    messagePopup("No file", "Please check W2 waveform file.");
                    break;
                case 9:
                    messagePopup("No file", "Please check W3 waveform file.");
                    break;
                case 10:
                    messagePopup("No file", "Please check W4 waveform file.");
                    break;
            }
        }
        /// <summary>
        /// Checks the K, C, M and Y waveform files, then sends each one to the PMB board as a
        /// separate "wset" message per parameter. It ends with "wcal" to WASABI. Returns 3 to 6 for
        /// a missing K, C, M or Y file, in that order, and 0 once sending has been done or, with
        /// nothing sent, when a head voltage box is empty or not a number.
        /// </summary>
        private int sendWaveform()
        {
            Waveform cWaveform = new Waveform();
            // Cleared before any check, so an early return for a missing file also leaves it
            // false.
            m_isWaveformComplete = false;
            bool bDropOnly = false;
            bool bHeadCopy = false;
            // Every message uses head 0. The row number is the loop index, 0 to 3 for K, C, M and
            // Y.
            int nHead = 0;
            int nCopyHead = 0;
            int nCopyRow = 0;
            int nDelay = 0;

            // An empty path and a path to a missing file both return the same code. Checks run K,
            // C, M, Y in order, so with K present and C missing the result is 4 and nothing is
            // sent.
            if (m_setting.LastOpenWaveformK.CompareTo("") != 0)
            {
                FileInfo fi = new FileInfo(m_setting.LastOpenWaveformK);
                if (fi.Exists == false)
                {
                    return 3;
                }
            }
            else
            {
                return 3;
            }

            if (m_setting.LastOpenWaveformC.CompareTo("") != 0)
            {
                FileInfo fi = new FileInfo(m_setting.LastOpenWaveformC);
                if (fi.Exists == false)
                {
                    return 4;
                }
            }
            else
            {
                return 4;
            }

            if (m_setting.LastOpenWaveformM.CompareTo("") != 0)
            {
                FileInfo fi = new FileInfo(m_setting.LastOpenWaveformM);
                if (fi.Exists == false)
                {
                    return 5;
                }
            }
            else
            {
                return 5;
            }

            if (m_setting.LastOpenWaveformY.CompareTo("") != 0)
            {
                FileInfo fi = new FileInfo(m_setting.LastOpenWaveformY);
                if (fi.Exists == false)
                {
                    return 6;
                }
            }
            else
            {
                return 6;
            }

            // An empty or non-numeric head voltage sends nothing.
            float fVolt;
            // All four boxes are parsed here so that float.Parse in the loop below gets text
            // already known to parse. fVolt is only a scratch target.
            if (!float.TryParse(tb_head_voltage_k.Text, out fVolt) || !float.TryParse(tb_head_voltage_c.Text, out fVolt) ||
                !float.TryParse(tb_head_voltage_m.Text, out fVolt) || !float.TryParse(tb_head_voltage_y.Text, out fVolt))
            {
                return 0;
            }

            // Each pass reads one colour's file and sends its settings. When all four files read,
            // PMB gets 6 "wset" messages per row, 24 in total, followed by one WASABI "wcal".
            for (int i = 0; i < 4; i++)
            {
                String strPath = "";
                float fCalVolt = 0;
                switch (i)
                {
                    case 0:
                        strPath = m_setting.LastOpenWaveformK;
                        cWaveform = readWaveformFile(strPath);
                        fCalVolt = float.Parse(tb_head_voltage_k.Text);
                        bDropOnly = false;
                        break;
                    case 1:
                        strPath = m_setting.LastOpenWaveformC;
                        cWaveform = readWaveformFile(strPath);
                        fCalVolt = float.Parse(tb_head_voltage_c.Text);
                        bDropOnly = false;
                        break;
                    case 2:
                        strPath = m_setting.LastOpenWaveformM;
                        cWaveform = readWaveformFile(strPath);
                        fCalVolt = float.Parse(tb_head_voltage_m.Text);
                        bDropOnly = false;
                        break;
                    case 3:
                        strPath = m_setting.LastOpenWaveformY;
                        cWaveform = readWaveformFile(strPath);
                        fCalVolt = float.Parse(tb_head_voltage_y.Text);
                        bDropOnly = false;
                        break;
                }

                // A null result means readWaveformFile could not read the file. That ends the
                // loop, so later rows are skipped, but "wcal" is still sent and 0 returned.
                if (cWaveform != null)
                {
                    // The calibration voltage from the head voltage box goes first, before the
                    // waveform parameters.
                    List<string> strArray = new List<string>();
                    strArray.Add("whead=" + nHead.ToString());
                    strArray.Add("wrow=" + i.ToString());
                    strArray.Add("wcalvolt=" + fCalVolt.ToString());
                    m_socketServer.makeMessage("0", "PMB", "0", "wset", strArray);

                    if (bHeadCopy)
                    {
                        List<string> strArray2 = new List<string>();
                        strArray2.Add("whead=" + nHead.ToString());
                        strArray2.Add("wrow=" + i.ToString());
                        strArray2.Add("wcopy_head=" + nCopyHead.ToString());
                        m_socketServer.makeMessage("0", "PMB", "0", "wset", strArray2);
                        Delay(nDelay);
                        break;
                    }
                    else if (bDropOnly)
                    {
                        List<string> strArray2 = new List<string>();
                        strArray2.Add("whead=" + nHead.ToString());
                        strArray2.Add("wrow=" + i.ToString());
                        strArray2.Add("wcopy_row=" + nCopyRow.ToString());
                        m_socketServer.makeMessage("0", "PMB", "0", "wset", strArray2);
                        Delay(nDelay);
                    }
                    else
                    {
                        // The five parameters are sent as the strings read from the file, in this
                        // order: rest voltage, drop time, section, time, voltage. Each message
                        // names the head and row again.
                        List<string> strArray2 = new List<string>();
                        strArray2.Add("whead=" + nHead.ToString());
                        strArray2.Add("wrow=" + i.ToString());
                        strArray2.Add("wrestvolt=" + cWaveform.wrestVolt);
                        m_socketServer.makeMessage("0", "PMB", "0", "wset", strArray2);
                        Delay(nDelay);

                        List<string> strArray3 = new List<string>();
                        strArray3.Add("whead=" + nHead.ToString());
                        strArray3.Add("wrow=" + i.ToString());
                        strArray3.Add("wdropt=" + cWaveform.wdropt);
                        m_socketServer.makeMessage("0", "PMB", "0", "wset", strArray3);
                        Delay(nDelay);

                        List<string> strArray4 = new List<string>();
                        strArray4.Add("whead=" + nHead.ToString());
                        strArray4.Add("wrow=" + i.ToString());
                        strArray4.Add("wsection=" + cWaveform.wsection);
                        m_socketServer.makeMessage("0", "PMB", "0", "wset", strArray4);
                        Delay(nDelay);

                        List<string> strArray5 = new List<string>();
                        strArray5.Add("whead=" + nHead.ToString());
                        strArray5.Add("wrow=" + i.ToString());
                        strArray5.Add("wtime=" + cWaveform.wtime);
                        m_socketServer.makeMessage("0", "PMB", "0", "wset", strArray5);
                        Delay(nDelay);

                        List<string> strArray6 = new List<string>();
                        strArray6.Add("whead=" + nHead.ToString());
                        strArray6.Add("wrow=" + i.ToString());
                        strArray6.Add("wvolt=" + cWaveform.wvolt);
                        m_socketServer.makeMessage("0", "PMB", "0", "wset", strArray6);
                        Delay(nDelay);
                    }
                }
                else
                {
                    break;
                }
            }
            // Sent to WASABI, not PMB, after the loop, whether it ended normally or early.
            List<string> strArray7 = new List<string>();
            strArray7.Add("wcal");
            m_socketServer.makeMessage("0", "WASABI", "0", "wset", strArray7);
            return 0;
        }


        /// <summary>
        /// Reads one waveform into strings. .hwf files are read directly; any other extension goes
        /// through the Meteor converter first. Returns null if the file does not exist or the
        /// converter knows no format in it.
        /// </summary>
        private Waveform readWaveformFile(string strFileName)
        {
            // The fields of this Waveform are set only for keys found in the file. A key that is
            // missing keeps whatever value Waveform starts with.
            Waveform cWaveform = new Waveform();

            FileInfo fi = new FileInfo(strFileName);
            Console.WriteLine("fi.Exists = " + fi.Exists);
            if (fi.Exists)
            {
                StreamReader file;
                // A name without an extension goes to the converter. The check is Contains, so
                // any extension containing "hwf" counts as .hwf.
                if(Path.GetExtension(strFileName).Contains("hwf"))
                {
                    file = new StreamReader(strFileName);
                }
                else
                {
                    ConvertMeteorWaveform convert = new ConvertMeteorWaveform();
                    file = convert.readMeteorWaveformFile(strFileName);
                    // An empty file or one of no known format gives no reader.
                    if (file == null)
                    {
                        return null;
                    }
                }

                // counter counts lines read but decides nothing.
                int counter = 0;
                string line;
                // The reader is closed once its lines are read.
                using (file)
                while ((line = file.ReadLine()) != null)
                {
                    // All spaces are removed first, so "wdropt = 1, 2" becomes "wdropt=1,2" and
                    // the value kept is "1,2".
                    line = line.Replace(" ", "");
                    Console.WriteLine(line);
                    counter++;
                    // A key counts if it appears anywhere in the line, value included. When a line
                    // holds several keys, only the first matching branch applies, in the order
                    // tested here. A later line with the same key overwrites the earlier value.
                    if (line.IndexOf("wrestvolt") > -1)
                    {
                        // Without an '=' IndexOf gives -1, so Substring(0) keeps the whole line as
                        // the value.
                        int nIndex = line.IndexOf("=");
                        string strLine = line.Substring(nIndex + 1);
                        cWaveform.wrestVolt = strLine;
                        Console.WriteLine("wrestVolt = " + strLine);
                    }
                    else if (line.IndexOf("wdropt") > -1)
                    {
                        int nIndex = line.IndexOf("=");
                        string strLine = line.Substring(nIndex + 1);
                        cWaveform.wdropt = strLine;
                        Console.WriteLine("wdropt = " + strLine);
                    }
                    else if (line.IndexOf("wsection") > -1)
                    {
                        int nIndex = line.IndexOf("=");
                        string strLine = line.Substring(nIndex + 1);
                        cWaveform.wsection = strLine;
                        Console.WriteLine("wsection = " + strLine);
                    }
                    else if (line.IndexOf("wtime") > -1)
                    {
                        int nIndex = line.IndexOf("=");
                        string strLine = line.Substring(nIndex + 1);
                        cWaveform.wtime = strLine;
                        Console.WriteLine("wtime = " + strLine);
                    }
                    else if (line.IndexOf("wvolt") > -1)
                    {
                        int nIndex = line.IndexOf("=");
                        string strLine = line.Substring(nIndex + 1);
                        cWaveform.wvolt = strLine;
                        Console.WriteLine("wvolt = " + strLine);
                    }
                }
            }
            else
            {
                return null;
            }
            return cWaveform;
        }

        /// <summary>
        /// Parses the same keys as readWaveformFile but into numbers. The rest voltage becomes a
        /// single float, and the other four become lists of comma-separated values. A missing file
        /// returns a WaveformData with four empty lists instead of null. Only plain text is read;
        /// no converter is used.
        /// </summary>
        private WaveformData readWaveformDataFile(string strFileName)
        {
            WaveformData cWaveform = new WaveformData();
            cWaveform.fWdropt = new List<float>();
            cWaveform.fWsection = new List<float>();
            cWaveform.fWtime = new List<float>();
            cWaveform.fWvolt = new List<float>();

            FileInfo fi = new FileInfo(strFileName);
            Console.WriteLine("fi.Exists = " + fi.Exists);
            if (fi.Exists)
            {
                int counter = 0;
                string line;
                // Spaces are stripped per line as in readWaveformFile. "wtime=1.5, 2" therefore
                // yields the items "1.5" and "2".
                using (StreamReader file = new StreamReader(strFileName))
                while ((line = file.ReadLine()) != null)
                {
                    line = line.Replace(" ", "");
                    Console.WriteLine(line);
                    counter++;
                    if (line.IndexOf("wrestvolt") > -1)
                    {
                        int nIndex = line.IndexOf("=");
                        string strLine = line.Substring(nIndex + 1);
                        // A later wrestvolt line replaces the earlier value. float.Parse throws on
                        // an empty or non-numeric value.
                        cWaveform.fWrestVolt = float.Parse(strLine);
                        Console.WriteLine("strRestVolt = " + strLine);
                    }
                    else if (line.IndexOf("wdropt") > -1)
                    {
                        int nIndex = line.IndexOf("=");
                        string strLine = line.Substring(nIndex + 1);
                        // An empty value such as "wdropt=" splits into one empty item, and
                        // float.Parse throws on it.
                        string[] strValues = strLine.Split(',');

                        foreach (var x in strValues)
                        {
                            // Items are appended, so two wdropt lines give one list holding both
                            // sets in file order.
                            cWaveform.fWdropt.Add(float.Parse(x));
                            Console.WriteLine("wdropt data = " + x);
                        }
                    }
                    else if (line.IndexOf("wsection") > -1)
                    {
                        int nIndex = line.IndexOf("=");
                        string strLine = line.Substring(nIndex + 1);
                        string[] strValues = strLine.Split(',');

                        foreach (var x in strValues)
                        {
                            cWaveform.fWsection.Add(float.Parse(x));
                            Console.WriteLine("wsection data = " + x);
                        }
                    }
                    else if (line.IndexOf("wtime") > -1)
                    {
                        int nIndex = line.IndexOf("=");
                        string strLine = line.Substring(nIndex + 1);
                        string[] strValues = strLine.Split(',');

                        foreach (var x in strValues)
                        {
                            cWaveform.fWtime.Add(float.Parse(x));
                            Console.WriteLine("wtime data = " + x);
                        }
                    }
                    else if (line.IndexOf("wvolt") > -1)
                    {
                        int nIndex = line.IndexOf("=");
                        string strLine = line.Substring(nIndex + 1);
                        string[] strValues = strLine.Split(',');

                        foreach (var x in strValues)
                        {
                            cWaveform.fWvolt.Add(float.Parse(x));
                            Console.WriteLine("wvolt data = " + x);
                        }
                    }
                }
            }
            else
            {
            }
            return cWaveform;
        }

        private void btn_init_close_Click(object sender, RoutedEventArgs e)
        {
            m_bPassInit = true;
        }

        /// <summary>
        /// Clears the four colour boxes each time so no earlier choice carries over, then shows the
        /// popup.
        /// </summary>
        private void showWaveformPopup()
        {
            cb_waveform_k.IsChecked = false;
            cb_waveform_c.IsChecked = false;
            cb_waveform_m.IsChecked = false;
            cb_waveform_y.IsChecked = false;
            waveform_popup.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Clears the boxes again on close, so both OK and Cancel leave them unchecked.
        /// </summary>
        private void closeWaveformPopup()
        {
            cb_waveform_k.IsChecked = false;
            cb_waveform_c.IsChecked = false;
            cb_waveform_m.IsChecked = false;
            cb_waveform_y.IsChecked = false;
            waveform_popup.Visibility = Visibility.Hidden;
        }


        /// <summary>
        /// Assigns the one selected file to every checked colour, so a single file can serve K, C,
        /// M and Y at once. Unchecked colours keep their previous files.
        /// </summary>
        private void btn_waveform_popup_ok_Click(object sender, RoutedEventArgs e)
        {
            if (cb_waveform_k.IsChecked==true)
            {
                m_setting.LastOpenWaveformK = m_strWaveformFile;
                tb_setup_waveform_k.Text = m_strWaveformFile;
            }

            if (cb_waveform_c.IsChecked == true)
            {
                m_setting.LastOpenWaveformC = m_strWaveformFile;
                tb_setup_waveform_c.Text = m_strWaveformFile;
            }

            if (cb_waveform_m.IsChecked == true)
            {
                m_setting.LastOpenWaveformM = m_strWaveformFile;
                tb_setup_waveform_m.Text = m_strWaveformFile;
            }

            if (cb_waveform_y.IsChecked == true)
            {
                m_setting.LastOpenWaveformY = m_strWaveformFile;
                tb_setup_waveform_y.Text = m_strWaveformFile;
            }

            // Saved even when no box was checked, in which case the stored values are unchanged.
            m_setting.saveSetting();

            closeWaveformPopup();
        }

        private void btn_waveform_popup_cancel_Click(object sender, RoutedEventArgs e)
        {
            closeWaveformPopup();
        }

        /// <summary>
        /// The dialog opens at the current direct-print path, and the new path is saved only on OK.
        /// </summary>
        private void btn_direct_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();

            dialog.ShowNewFolderButton = true;
            dialog.SelectedPath = m_setting.DirectPrintPath;
            System.Windows.Forms.DialogResult result = dialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // A trailing backslash is added, for example "D:\print" becomes "D:\print\".
                m_setting.DirectPrintPath = dialog.SelectedPath + "\\";
                tb_direct.Text = m_setting.DirectPrintPath;
                m_setting.saveSetting();
            }
        }

        private void radio_spit_1000_Click(object sender, RoutedEventArgs e)
        {
        }

        private void radio_spit_3000_Click(object sender, RoutedEventArgs e)
        {
        }

        private void radio_spit_5000_Click(object sender, RoutedEventArgs e)
        {
        }

        private void radio_spit_7000_Click(object sender, RoutedEventArgs e)
        {
        }

        private void radio_spit_10000_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The offsets are stored locally and also sent to the board in one message. Y goes to
        /// "top" and X to "left". Empty or non-numeric text in either box applies nothing.
        /// </summary>
        private void saveMechanicalOffsetSetting(object sender, RoutedEventArgs e)
        {
            // Both offsets are parsed before either is applied, so one bad box leaves both the
            // local values and the board untouched.
            float fOffsetY1;
            float fOffsetX1;
            if (!float.TryParse(textbox_mechanic_offset_y1.Text, out fOffsetY1) || !float.TryParse(textbox_mechanic_offset_x1.Text, out fOffsetX1))
            {
                return;
            }


            // Y is the top offset and X the left offset, both locally and in the message.
            m_machineInfo.setTopOffset(fOffsetY1);
            m_machineInfo.setLeftOffset(fOffsetX1);

            List<string> strArray = new List<string>();
            // Both values go in one WASABI "set", for example "top=1.5" and "left=-2".
            strArray.Add("top="+fOffsetY1.ToString());
            strArray.Add("left=" + fOffsetX1.ToString());
            m_socketServer.makeMessage("0", "WASABI", "0", "set", strArray);
        }

        /// <summary>
        /// The cast requires IsChecked to be non-null, which holds for a two-state checkbox.
        /// </summary>
        private void cb_slow_mode_Click(object sender, RoutedEventArgs e)
        {
            CheckBox _check = sender as CheckBox;
            m_setting.SlowMode = (bool) _check.IsChecked;
        }

        /// <summary>
        /// Sends "home_spit=on" or "home_spit=off" to WASABI according to the new check state.
        /// Nothing is stored locally.
        /// </summary>
        private void cb_home_spit_Click(object sender, RoutedEventArgs e)
        {
            CheckBox _check = sender as CheckBox;
            if(_check.IsChecked==true)
            {
                List<string> strArray = new List<string>();
                strArray.Add("home_spit=on");
                m_socketServer.makeMessage("0", "WASABI", "0", "set", strArray);
            }
            else
            {
                List<string> strArray = new List<string>();
                strArray.Add("home_spit=off");
                m_socketServer.makeMessage("0", "WASABI", "0", "set", strArray);
            }
            
        }

        /// <summary>
        /// The count survives between double-clicks and is never reset on a timer. The popup opens
        /// on the 11th double-click, because the test is greater than 10, and the count restarts at
        /// 0.
        /// </summary>
        private void Label_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Console.WriteLine("Label_MouseDoubleClick");
            m_nTitleClickCount++;
            if(m_nTitleClickCount>10)
            {
                m_nTitleClickCount = 0;
                tb_serial.Text = "";
                serial_popup.Visibility = Visibility.Visible;
            }
        }

        private void btn_serial_ok_Click(object sender, RoutedEventArgs e)
        {
            // Only the length is checked: exactly 11 characters are passed to setSerial. Any other
            // length shows the alert and keeps the popup open.
            if(tb_serial.Text.Length==11)
            {
                string str_serial = tb_serial.Text;
                setSerial(str_serial);
                tb_serial.Text = "";
                label_serial_alert.Visibility = Visibility.Hidden;
                serial_popup.Visibility = Visibility.Hidden;
            }
            else
            {
                label_serial_alert.Visibility = Visibility.Visible;
            }

        }

        private void btn_serial_cancel_Click(object sender, RoutedEventArgs e)
        {
            tb_serial.Text = "";
            label_serial_alert.Visibility = Visibility.Hidden;
            serial_popup.Visibility = Visibility.Hidden;
        }

        private void tb_pre_spit_time_LostFocus(object sender, RoutedEventArgs e)
        {
            setPreSpitTime();
        }

        /// <summary>
        /// Rounds to one decimal (see the spit-time rounding), writes the result back to the box
        /// and saves it. It then sends it to WASABI. Unparsable text changes nothing and sends
        /// nothing.
        /// </summary>
        private void setPreSpitTime()
        {
            double dPreSpitTime;
            if (!double.TryParse(tb_pre_spit_time.Text, out dPreSpitTime))
            {
                return;
            }
            dPreSpitTime = Math.Round(dPreSpitTime * 10) / 10;
            tb_pre_spit_time.Text = dPreSpitTime.ToString();
            m_setting.PreSpitTime = (float)dPreSpitTime;
            m_setting.saveSetting();

            List<string> strArray = new List<string>();
            // The message carries the stored float, for example "pre_spit_time=1.5".
            strArray.Add("pre_spit_time=" + m_setting.PreSpitTime.ToString());
            m_socketServer.makeMessage("0", "WASABI", "0", "set", strArray);
        }

        /// <summary>
        /// The interval setting is in minutes and converted to milliseconds, for example 5 giving
        /// 300000. The first run comes after one full interval and then repeats. Any earlier timer
        /// is stopped first so only one keeps firing. Turning it off only stops the timer.
        /// </summary>
        private void setAutoCleaning(bool isOn)
        {
            if (isOn)
            {
                if (m_cleaningTimer != null)
                {
                    // Change(-1, -1) sets both due time and period to Timeout.Infinite, so the old
                    // timer stops firing.
                    m_cleaningTimer.Change(-1, -1);
                }
                // The product must fit in an int, which holds up to 35791 minutes. An interval of
                // 0 gives due time and period 0, so the callback runs once right away and does not
                // repeat.
                m_cleaningTimer = new System.Threading.Timer(new TimerCallback(autoCleaning), null, m_setting.AutoCleaningInterval*60*1000, m_setting.AutoCleaningInterval * 60 * 1000);
            }
            else
            {
                if (m_cleaningTimer != null)
                {
                    m_cleaningTimer.Change(-1, -1);
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread and moves to the UI thread to read the controls. Cleaning
        /// starts only when the print job processor reports PRINT_STATUS_STOP. Otherwise that tick
        /// is skipped and the next one tries again.
        /// </summary>
        private void autoCleaning(object stateInfo)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    if(m_printJobProcessor.getStatus()==PrintJobProcessor.PRINT_STATUS.PRINT_STATUS_STOP)
                    {
                        // int.Parse throws if the purge time text is not a whole number.
                        int nPurgeTime = int.Parse(cb_purge_time.Text);
                        cleaning(nPurgeTime);
                    }
                }));
        }
        /// <summary>
        /// Unparsable text is ignored. An unchanged value does nothing, so leaving the box without
        /// editing keeps the running countdown.
        /// </summary>
        private void tb_auto_cleaning_interval_LostFocus(object sender, RoutedEventArgs e)
        {
            int intervalTime;
            if (!int.TryParse(tb_auto_cleaning_interval.Text, out intervalTime))
            {
                return;
            }
            if (intervalTime!=m_setting.AutoCleaningInterval)
            {
                m_setting.AutoCleaningInterval = intervalTime;
                m_setting.saveSetting();
                // Reapplies the current on/off state. When it is on, a new timer is created and
                // the countdown starts again from the full new interval.
                setAutoCleaning(m_setting.AutoCleaning);
            }
        }

        
        /// <summary>
        /// Toggles from the stored setting rather than from the checkbox state. setBtnAutoCleaning
        /// then sets IsChecked explicitly, keeping the two the same.
        /// </summary>
        private void cb_auto_cleaning_Click(object sender, RoutedEventArgs e)
        {
            if (m_setting.AutoCleaning == false)
            {
                setBtnAutoCleaning(true);
            }
            else
            {
                setBtnAutoCleaning(false);
            }
        }

        /// <summary>
        /// Saves the setting first and then sets the checkbox and the timer to match, so an
        /// exception in the timer setup still leaves the choice saved.
        /// </summary>
        private void setBtnAutoCleaning(bool isOn)
        {
            m_setting.AutoCleaning = isOn;
            m_setting.saveSetting();

            if (isOn)
            {
                cb_auto_cleaning.IsChecked = true;
                setAutoCleaning(true);
            }
            else
            {
                cb_auto_cleaning.IsChecked = false;
                setAutoCleaning(false);
            }
        }

        /// <summary>
        /// Deletes the .dat files found in the direct subfolders of the current image folder. Files
        /// in that folder itself and in deeper subfolders are not touched. A null, empty or missing
        /// folder does nothing.
        /// </summary>
        private void deleteDataFiles()
        {
            if (m_strCurrentImageDir != null && m_strCurrentImageDir.Length > 0)
            {
                DirectoryInfo di = new DirectoryInfo(m_strCurrentImageDir);
                if (di.Exists)
                {
                    string[] subDirs = Directory.GetDirectories(m_strCurrentImageDir);

                    foreach (var x in subDirs)
                    {
                        Console.WriteLine("dir = " + x);
                        // GetFiles without a search option looks only in the top level of x.
                        string[] datFiles = Directory.GetFiles(x, "*.dat");
                        foreach (var c in datFiles)
                        {
                            Console.WriteLine("dat = " + c);
                            File.Delete(c);
                        }
                    }  
                }
            }
        }

        /// <summary>
        /// Updates the elapsed-time label from m_stopwatch on the UI thread, showing tenths of a
        /// second with minutes split off from 60 seconds up. When the stopwatch is not running the
        /// label keeps its last text.
        /// </summary>
        private void elapsedTime(object stateInfo)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    if (m_stopwatch.IsRunning)
                    {
                        // Truncates to tenths of a second. For example, 75432 ms gives 754.32,
                        // then 754, then 75.4 s.
                        double time = Math.Truncate(m_stopwatch.ElapsedMilliseconds / 100f)/10;
                        int min = 0;
                        // For 75.4 s this gives min 1 and 15.4 s, shown as "1 min. 15.4  sec.".
                        // The format string ends with a space, so two spaces come before "sec.".
                        if (time >= 60)
                        {
                            min = (int)(time / 60);
                            time = time % 60;
                            string roundTime = string.Format("{0:0.0} ", time);

                            label_elapsed_time.Content = min.ToString() + " min. " + roundTime + " sec.";
                        }
                        else
                        {
                            string roundTime = string.Format("{0:0.0} ", time);
                            label_elapsed_time.Content = roundTime + " sec.";
                        }
                    }
                    else
                    {
                        
                    }
                }));
        }
    }
}
