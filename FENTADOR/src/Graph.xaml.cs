/*
 * Renders a simple line chart on a Canvas from labelled integer values. setParam stores the scale,
 * slot count, colour and values in the fields and draws at once. drawGraph puts three scale labels
 * in the left margin. Then, for each value, it adds a dot, a key label below the dot and a line to
 * the next value, each element added through one small helper.
 */
namespace FENTADOR
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;

    /// <summary>
    /// Graph.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class Graph : UserControl
    {
        /// <summary>
        /// The left margin fits the 25-wide scale labels, and the bottom margin fits the 20-high
        /// key labels.
        /// </summary>
        private const double m_dLeftMargin = 25;
        private const double m_dTopMargin = 10;
        private const double m_dBottomMargin = 20;

        private int m_nMax;
        private int m_nMin;
        private int m_nMaxCount;
        private Color m_color;
        private List<KeyValuePair<string, int>> m_values;

        public Graph()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Canvas children are added on every call and never removed here, so a second call draws
        /// on top of the first.
        /// </summary>
        public void setParam(int nMin, int nMax, int nMaxCount, Color color, List<KeyValuePair<string, int>> values)
        {
            m_nMin = nMin;
            m_nMax = nMax;
            m_nMaxCount = nMaxCount;
            m_color = color;
            m_values = values;

            drawGraph();
        }

        private void drawGraph()
        {
            // The explicit Width and Height are NaN in WPF unless they are set, so the control
            // needs a fixed size before setParam is called.
            double dw = Width - m_dLeftMargin;
            double dh = Height - m_dBottomMargin - m_dTopMargin;

            // The plot width is split into m_nMaxCount equal slots, with each point at a slot
            // centre. For example, Width 325 and m_nMaxCount 10 give dw 300 and dSlotWidth 30, so
            // point 0 sits at x 15+25 = 40.
            double dSlotWidth = dw / m_nMaxCount;
            Console.WriteLine(dw.ToString() + " " + dh.ToString());

            addLabel(0, 0, 25, 20, m_nMax.ToString());
            int nHalf = m_nMin + (m_nMax - m_nMin) / 2;
            // The top margin is added and then subtracted, so it cancels. With dh 100, the three
            // scale labels sit at y 0, 50 and 100.
            addLabel(0, (int)(m_dTopMargin + dh / 2 - m_dTopMargin), 25, 20, nHalf.ToString());
            addLabel(0, (int)(dh + m_dTopMargin - m_dTopMargin), 25, 20, m_nMin.ToString());

            for (int i = 0; i < m_values.Count; i++)
            {
                int nValueX = (int)(dSlotWidth * i + dSlotWidth / 2 + m_dLeftMargin);
                // The value is scaled by dh over the range and measured up from the bottom of the
                // plot, and the trailing 10 equals the top margin. With dh 100 and a range of
                // 0–100, value 50 gives y 60.
                int nValueY = (int)(dh - dh / (m_nMax - m_nMin) * (m_values[i].Value - m_nMin)) + 10;
                Console.WriteLine(nValueX.ToString() + " " + nValueY.ToString());

                drawEllipse(nValueX, nValueY);
                // Centring on nValueX minus half a slot makes the key label span the point's slot,
                // just below the plot area.
                addLabel(nValueX - (int)(dSlotWidth / 2), (int)(dh + m_dTopMargin), (int)dSlotWidth, 20, m_values[i].Key);
                if (i < m_values.Count - 1)
                {
                    // The next point is recomputed with the same formula so the line ends at the
                    // centre of the next dot. The last value gets no line.
                    int nValueX2 = (int)(dSlotWidth * (i + 1) + dSlotWidth / 2 + m_dLeftMargin);
                    int nValueY2 = (int)(dh - dh / (m_nMax - m_nMin) * (m_values[i + 1].Value - m_nMin)) + 10;
                    Console.WriteLine(nValueX2.ToString() + " " + nValueY2.ToString());

                    drawLine(nValueX, nValueX2, nValueY, nValueY2);
                }
            }
        }

        private void drawLine(int nX1, int nX2, int nY1, int nY2)
        {
            Line line = new Line();
            line.X1 = nX1;
            line.X2 = nX2;
            line.Y1 = nY1;
            line.Y2 = nY2;
            line.Stroke = new SolidColorBrush(m_color);

            line.StrokeThickness = 2;
            this.canvasGraph.Children.Add(line);
        }

        private void drawEllipse(int nX, int nY)
        {
            Ellipse ellipse = new Ellipse();
            ellipse.Width = 6;
            ellipse.Height = 6;
            ellipse.Fill = new SolidColorBrush(m_color);

            // On a Canvas the margin works as the offset, and subtracting 3 centres the 6-pixel
            // dot on the point.
            ellipse.Margin = new Thickness(nX - 3, nY - 3, 0, 0);
            this.canvasGraph.Children.Add(ellipse);
        }

        private void addLabel(int nX, int nY, int nWidth, int nHeight, string strText)
        {
            Label label = new Label();
            label.Margin = new Thickness(nX, nY, 0, 0);
            label.Width = nWidth;
            label.HorizontalContentAlignment = HorizontalAlignment.Center;
            label.VerticalContentAlignment = VerticalAlignment.Center;
            label.Content = strText;
            label.Foreground = new SolidColorBrush(Colors.White);
            label.FontSize = 8;
            this.canvasGraph.Children.Add(label);
        }
    }
}
