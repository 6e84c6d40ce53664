/*
 * Draws a vertical fill bar whose height is a percentage of the control's own height, in a color
 * the caller picks on each update.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FENTADOR
{
    /// <summary>
    /// AmountBar.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class AmountBar : UserControl
    {
        private int m_nPercentage = 0;

        public AmountBar()
        {
            InitializeComponent();
        }

        public void setValue(int nPercentage, System.Windows.Media.Color color)
        {
            m_nPercentage = nPercentage;

            // Example: a control 200 high at 35 percent gives a bar 70 high; the value is not
            // clamped, so 150 percent makes the bar 300 high.
            double dValue = this.Height / 100.0f * nPercentage;
            percentageBar.Height = dValue;

            percentageBar.Fill = new SolidColorBrush(color);
        }
    }
}
