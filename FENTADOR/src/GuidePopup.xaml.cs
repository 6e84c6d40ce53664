/*
 * Shows a column of six status dots, one for each motion-controller setup step, which the owner
 * recolours as each step moves on. Every public setter takes the same 0–3 status code and changes
 * only its own ellipse's Fill. This means the steps can be updated independently and in any order.
 * The window holds no state of its own apart from those colours.
 */
namespace FENTADOR
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// GuidePopup.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class GuidePopup : Window
    {
        public GuidePopup()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The ellipses have no Fill in the XAML, so a dot shows nothing until its setter runs.
        /// Codes outside 0–3 match no case and leave the current colour in place.
        /// </summary>
        public void setMcbStatus(int nStatus)
        {
            switch (nStatus)
            {
                case 0:     //idle
                    ellipse_mcb_connection.Fill = Brushes.LightGray;
                    break;
                case 1:     //prepare
                    ellipse_mcb_connection.Fill = Brushes.Yellow;
                    break;
                case 2:     //pass
                    ellipse_mcb_connection.Fill = Brushes.Green;
                    break;
                case 3:     //fail
                    ellipse_mcb_connection.Fill = Brushes.Red;
                    break;
            }
        }

        /// <summary>
        /// This uses the same code-to-colour mapping as setMcbStatus, applied only to
        /// ellipse_alarm.
        /// </summary>
        public void setAlarmOff(int nStatus)
        {
            switch (nStatus)
            {
                case 0:     //idle
                    ellipse_alarm.Fill = Brushes.LightGray;
                    break;
                case 1:     //prepare
                    ellipse_alarm.Fill = Brushes.Yellow;
                    break;
                case 2:     //pass
                    ellipse_alarm.Fill = Brushes.Green;
                    break;
                case 3:     //fail
                    ellipse_alarm.Fill = Brushes.Red;
                    break;
            }
        }

        /// <summary>
        /// The setters write to WPF elements directly, so they must run on the window's UI thread.
        /// Callers on other threads have to go through the Dispatcher.
        /// </summary>
        public void setLimitOff(int nStatus)
        {
            switch (nStatus)
            {
                case 0:     //idle
                    ellipse_limit.Fill = Brushes.LightGray;
                    break;
                case 1:     //prepare
                    ellipse_limit.Fill = Brushes.Yellow;
                    break;
                case 2:     //pass
                    ellipse_limit.Fill = Brushes.Green;
                    break;
                case 3:     //fail
                    ellipse_limit.Fill = Brushes.Red;
                    break;
            }
        }

        /// <summary>
        /// This drives ellipse_home, which is separate from ellipse_home_check set by setHomeCheck.
        /// Each of the two steps keeps its own colour.
        /// </summary>
        public void setHomeOn(int nStatus)
        {
            switch (nStatus)
            {
                case 0:     //idle
                    ellipse_home.Fill = Brushes.LightGray;
                    break;
                case 1:     //prepare
                    ellipse_home.Fill = Brushes.Yellow;
                    break;
                case 2:     //pass
                    ellipse_home.Fill = Brushes.Green;
                    break;
                case 3:     //fail
                    ellipse_home.Fill = Brushes.Red;
                    break;
            }
        }

        /// <summary>
        /// The same mapping applies to ellipse_servo. A status of 2 or 3 stays shown until another
        /// valid code is passed in.
        /// </summary>
        public void setServoOn(int nStatus)
        {
            switch (nStatus)
            {
                case 0:     //idle
                    ellipse_servo.Fill = Brushes.LightGray;
                    break;
                case 1:     //prepare
                    ellipse_servo.Fill = Brushes.Yellow;
                    break;
                case 2:     //pass
                    ellipse_servo.Fill = Brushes.Green;
                    break;
                case 3:     //fail
                    ellipse_servo.Fill = Brushes.Red;
                    break;
            }
        }

        /// <summary>
        /// This drives the final dot in the column, and, like the other setters, it ignores unknown
        /// codes.
        /// </summary>
        public void setHomeCheck(int nStatus)
        {
            switch (nStatus)
            {
                case 0:     //idle
                    ellipse_home_check.Fill = Brushes.LightGray;
                    break;
                case 1:     //prepare
                    ellipse_home_check.Fill = Brushes.Yellow;
                    break;
                case 2:     //pass
                    ellipse_home_check.Fill = Brushes.Green;
                    break;
                case 3:     //fail
                    ellipse_home_check.Fill = Brushes.Red;
                    break;
            }
        }

        private void btn_next_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
