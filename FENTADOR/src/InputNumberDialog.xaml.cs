/*
 * Builds a number as text in label_number from on-screen buttons or the keyboard. On OK it parses
 * that text, truncates it to two decimals and passes it to the callback set by setCallback, but
 * only when it lies between the minimum and maximum given to the constructor. The starting value
 * is drawn in yellow; the first digit or key press clears it, switches the text to near-white and
 * sets m_isChanged, so later input appends instead. In margin mode Home, Center and End send the
 * minimum, the truncated midpoint or the maximum straight to the callback and close. setCallback
 * must run before any of these buttons is used, since the callback is invoked directly.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace FENTADOR
{
    /// <summary>
    /// InputNumberDialog.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class InputNumberDialog
    {
        /// <summary>
        /// Holds the starting value, then the last parsed or chosen value; the X button sets it to
        /// -1.
        /// </summary>
        private double m_dNumber;
        /// <summary>
        /// False while the label still shows an untouched starting or cleared value, so the next
        /// input replaces the text instead of appending to it.
        /// </summary>
        private bool m_isChanged = false;
        /// <summary>
        /// Character cap for the typed text, counting a decimal point, so "123.45" (6 characters)
        /// still accepts one more digit.
        /// </summary>
        private int m_nMaxLength = 7;
        private onComplete m_callback;
        private double m_dMinNumber;
        private double m_dMaxNumber;
        /// <summary>
        /// Fills the label and title before choosing buttons: margin mode shows Home, Center and
        /// End, and in inch units it swaps in the second Clear and the decimal button so fractions
        /// can be typed; Hidden keeps their grid cells reserved.
        /// </summary>
        public InputNumberDialog(System.Windows.Window owner, double dCurrentNumber, double dMinNumber, double dMaxNumber, bool isMargin, bool isInch)
        {
            InitializeComponent();
            this.MouseLeftButtonDown += leftButtonDown;
            this.Owner = owner;
            m_dNumber = dCurrentNumber;
            m_dMinNumber = dMinNumber;
            m_dMaxNumber = dMaxNumber;

            setNumber(m_dNumber);
            setTitle(m_dMinNumber, m_dMaxNumber);

            if(isMargin)
            {
                btn_home.Visibility = System.Windows.Visibility.Visible;
                btn_center.Visibility = System.Windows.Visibility.Visible;
                btn_end.Visibility = System.Windows.Visibility.Visible;
                if (isInch)
                {
                    btn_clear.Visibility = System.Windows.Visibility.Hidden;
                    btn_clear2.Visibility = System.Windows.Visibility.Visible;
                    btn_decimal.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    btn_clear.Visibility = System.Windows.Visibility.Visible;
                    btn_clear2.Visibility = System.Windows.Visibility.Hidden;
                    btn_decimal.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            else
            {
                btn_home.Visibility = System.Windows.Visibility.Hidden;
                btn_center.Visibility = System.Windows.Visibility.Hidden;
                btn_end.Visibility = System.Windows.Visibility.Hidden;
            }

            // The key handler is attached only once the window has loaded, so key presses before
            // that are not handled.
            this.Loaded+=(e,f) =>
            {
                this.KeyDown += keypad_press;
            };
        }
        /// <summary>
        /// Mirrors the button handlers for keyboard input; Return runs onOk, and keys outside the
        /// switch leave the text unchanged.
        /// </summary>
        private void keypad_press(object sender, KeyEventArgs e)
        {
            System.Console.WriteLine("e.Key = " + e.Key.ToString());
            if(m_isChanged == false)
            {
                if(e.Key != Key.Return)
                {
                    m_dNumber = 0;
                    label_number.Content = "";
                    m_isChanged = true;
                    System.Windows.Media.Color color = new System.Windows.Media.Color();
                    color.A = 255;
                    color.R = 244;
                    color.G = 244;
                    color.B = 244;
                    label_number.Foreground = new SolidColorBrush(color);
                }
            }
            string dataStr = label_number.Content.ToString();
            // A lone "0" counts as empty, so typing 0 then 5 gives "5" rather than "05".
            if (dataStr.CompareTo("0") == 0)
            {
                dataStr = "";
            }
            if (dataStr.Length < m_nMaxLength || e.Key == Key.Return)
            {
                switch (e.Key)
                {
                    case Key.D0:
                    case Key.NumPad0:
                        System.Console.WriteLine("NumPad0");
                        dataStr+="0";
                        break;
                    case Key.D1:
                    case Key.NumPad1:
                        System.Console.WriteLine("NumPad1");
                        dataStr += "1";
                        break;
                    case Key.D2:
                    case Key.NumPad2:
                        System.Console.WriteLine("NumPad2");
                        dataStr += "2";
                        break;
                    case Key.D3:
                    case Key.NumPad3:
                        System.Console.WriteLine("NumPad3");
                        dataStr += "3";
                        break;
                    case Key.D4:
                    case Key.NumPad4:
                        System.Console.WriteLine("NumPad4");
                        dataStr += "4";
                        break;
                    case Key.D5:
                    case Key.NumPad5:
                        System.Console.WriteLine("NumPad5");
                        dataStr += "5";
                        break;
                    case Key.D6:
                    case Key.NumPad6:
                        System.Console.WriteLine("NumPad6");
                        dataStr += "6";
                        break;
                    case Key.D7:
                    case Key.NumPad7:
                        System.Console.WriteLine("NumPad7");
                        dataStr += "7";
                        break;
                    case Key.D8:
                    case Key.NumPad8:
                        System.Console.WriteLine("NumPad8");
                        dataStr += "8";
                        break;
                    case Key.D9:
                    case Key.NumPad9:
                        System.Console.WriteLine("NumPad9");
                        dataStr += "9";
                        break;
                    case Key.Decimal:
                    case Key.OemPeriod:
                        System.Console.WriteLine("Decimal");
                        // Adds a point at most once, putting "0" in front when nothing has been
                        // typed yet, so "" becomes "0.".
                        if (dataStr.IndexOf(".") < 0)
                        {
                            if (dataStr.CompareTo("") == 0)
                            {
                                dataStr = "0";
                            }
                            dataStr += ".";
                        }
                        break;
                    case Key.Return:
                        onOk();
                        break;
                }
                label_number.Content = dataStr;
            }
        }
        /// <summary>
        /// Lets the borderless window be dragged by a left press on its background.
        /// </summary>
        private void leftButtonDown(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Closes without calling the callback, so the owner receives no value.
        /// </summary>
        private void btn_close_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            m_dNumber = -1;
            this.Close();
        }

        /// <summary>
        /// The digit comes from the button's caption, so a caption of "7" appends 7, until the text
        /// reaches m_nMaxLength.
        /// </summary>
        private void btn_number_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Controls.Button btn = sender as System.Windows.Controls.Button;
            if(m_isChanged == false)
            {
                m_dNumber = 0;
                label_number.Content = "";
                m_isChanged = true;
                System.Windows.Media.Color color = new System.Windows.Media.Color();
                color.A = 255;
                color.R = 244;
                color.G = 244;
                color.B = 244;
                label_number.Foreground = new SolidColorBrush(color);
            }
            string dataStr = label_number.Content.ToString();
            if (dataStr.Length < m_nMaxLength)
            {
                int nDigit = int.Parse(btn.Content.ToString());
                dataStr += nDigit.ToString();
                label_number.Content = dataStr;
            }
        }

        /// <summary>
        /// Adds at most one point. It does not reset m_isChanged, so if pressed before any digit it
        /// appends to the shown starting value, turning 12 into "12.".
        /// </summary>
        private void btn_decimal_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            string dataStr = label_number.Content.ToString();
            if (dataStr.IndexOf(".") < 0)
            {
                if (dataStr.CompareTo("") == 0)
                {
                    dataStr = "0";
                }
                dataStr += ".";
                label_number.Content = dataStr;
            }
        }

        private void setNumberText(double dNumber)
        {
            if (m_isChanged == false)
            {
                m_isChanged = true;
                System.Windows.Media.Color color = new System.Windows.Media.Color();
                color.A = 255;
                color.R = 244;
                color.G = 244;
                color.B = 244;
                label_number.Foreground = new SolidColorBrush(color);
            }
            m_dNumber = dNumber;
            label_number.Content = m_dNumber;
        }

        private void btn_ok_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            onOk();
        }

        /// <summary>
        /// If the text does not parse, the range message is shown and the dialog stays open.
        /// </summary>
        private void onOk()
        {
            System.Console.WriteLine("onOk - " + label_number.Content.ToString());
            double dParsed;
            if (!double.TryParse(label_number.Content.ToString(), out dParsed))
            {
                System.Windows.MessageBox.Show("Please enter a number between " + m_dMinNumber + " and " + m_dMaxNumber);
                return;
            }
            m_dNumber = dParsed;
            // Truncates to two decimals toward zero: 12.345 becomes 1234.5, then 1234, then 12.34,
            // and -1.239 becomes -1.23. The range check runs afterwards, so 10.009 with a maximum
            // of 10 is accepted as 10.
            m_dNumber = Math.Truncate(m_dNumber * (100)) / (100);
            // An out-of-range value only shows the message; the dialog stays open for another try.
            if (m_dNumber < m_dMinNumber || m_dNumber > m_dMaxNumber)
            {
                System.Windows.MessageBox.Show("Please enter a number between " + m_dMinNumber + " and " + m_dMaxNumber);
            }
            else
            {
                m_callback(m_dNumber);
                this.Close();
            }
        }

        /// <summary>
        /// Resets the value to 0 and marks it untouched, so the next digit replaces the 0; the text
        /// colour is left as it is.
        /// </summary>
        private void btn_clear_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            m_dNumber = 0;
            label_number.Content = m_dNumber;
            m_isChanged = false;
        }

        /// <summary>
        /// The yellow colour marks a value that has not been edited yet; the first edit switches
        /// the text to near-white.
        /// </summary>
        private void setNumber(double number)
        {
            m_dNumber = number;
            label_number.Content = m_dNumber;
            System.Windows.Media.Color color = new System.Windows.Media.Color();
            color.A = 255;
            color.R = 250;
            color.G = 250;
            color.B = 50;
            label_number.Foreground = new SolidColorBrush(color);
        }

        private void setTitle(double dMinNumber, double dMaxNumber)
        {
            // With a range of 0 to 300 the title reads "Input Number(0 ~ 300)".
            title.Content = "Input Number(" + dMinNumber + " ~ " + dMaxNumber + ")";
        }

        public void setCallback(onComplete callCompleteMethod)
        {
            this.m_callback = callCompleteMethod;
        }

        /// <summary>
        /// Sends the minimum without the range check or truncation used by onOk.
        /// </summary>
        private void btn_home_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            m_callback(m_dMinNumber);
            this.Close();
        }

        private void btn_center_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The midpoint is truncated toward zero, so a range of 0 to 25 gives 12.5, then 12,
            // while 10 to 20 gives 15.
            double dData = Math.Truncate((m_dMaxNumber - m_dMinNumber)/2+m_dMinNumber);
            m_callback(dData);
            this.Close();
        }

        private void btn_end_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            m_callback(m_dMaxNumber);
            this.Close();
        }
    }
}
