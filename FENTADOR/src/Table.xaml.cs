/*
 * Draws a scaled grid with axis labels on canvasTable for a table whose size in data units comes
 * from setValue. drawGrid clears the canvas and picks the grid step from Setting's Measure. It
 * scales that step to pixels with separate X and Y ratios of the control's actual size to the data
 * size. It then walks right and down, adding thin lines and labelling every fifth step. It reads
 * ActualWidth and ActualHeight, so the grid fills the control only after layout.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace FENTADOR
{
    /// <summary>
    /// Table.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class Table : UserControl
    {
        double m_dWidth = 400;
        double m_dHeight = 500;
        /// <summary>
        /// This step stays 20 only when Measure is neither 0 nor 1.
        /// </summary>
        double m_dGridSize = 20;
        Setting m_setting;
        public Table()
        {
            InitializeComponent();
            m_setting = Setting.getInstance;
        }

        public void setValue(double dWidth, double dHeight)
        {
            m_dWidth = dWidth;
            m_dHeight = dHeight;
            drawGrid();
        }

        public void drawGrid()
        {
            canvasTable.Children.Clear();

            // With Measure 1, labels count steps; with Measure 0, labels show data units.
            if(m_setting.Measure == 1)
            {
                m_dGridSize = 25.4;
            }
            else if(m_setting.Measure == 0)
            {
                m_dGridSize = 10;
            }

            int nGridWidthCount = (int)(m_dWidth / m_dGridSize);
            int nGridHeightCount = (int)(m_dHeight / m_dGridSize);
            double canvasWidth = this.ActualWidth;
            double canvasHeight = this.ActualHeight;
            // Example: width 400 on an 800-pixel control gives ratioX 2, so a step of 10 is drawn
            // every 20 pixels.
            double ratioX = canvasWidth / m_dWidth;
            double ratioY = canvasHeight / m_dHeight;
            double dWidth = m_dGridSize * ratioX;
            double dHeight = m_dGridSize * ratioY;
            Console.WriteLine("nGridWidthCount = " + nGridWidthCount.ToString() + ", nGridHeightCount = " + nGridHeightCount.ToString());
            Console.WriteLine("ratioX = " + ratioX.ToString() + ", ratioY = " + ratioY.ToString());
            Console.WriteLine("dWidth = " + dWidth.ToString() + ", dHeight = " + dHeight.ToString());
            addLabel(canvasTable, -25, -20, 30, 10, "0");
            double dX = 0;
            int nCount = 0;
            // In the example, lines fall at 20 to 780 pixels, and the 5th step at 100 is labelled
            // 50 with Measure 0. The line test is strict, so no line is drawn on the edge. The
            // label test allows equality, so the 40th step at 800 still gets label 400.
            while (dX < canvasWidth)
            {
                nCount++;
                dX += dWidth;
                double pos = dX;
                double dX1 = dX;
                double dY1 = 0;
                double dY2 = canvasHeight;
                if (dX < canvasWidth)
                {
                    // drawLine takes X1, X2, Y1, Y2, so passing dX twice gives a vertical line.
                    drawLine(canvasTable, pos, dX1, dY1, dY2, Colors.Black, 0.5);
                }
                if(dX <= canvasWidth)
                {
                    if (nCount%5==0)
                    {
                        if (m_setting.Measure == 1)
                        {
                            addLabel(canvasTable, pos - 15, -20, 30, 10, nCount.ToString());
                        }
                        else if (m_setting.Measure == 0)
                        {
                            addLabel(canvasTable, pos - 15, -20, 30, 10, (m_dGridSize * nCount).ToString());
                        }
                    }
                }
            }
            // Walks down the Y axis the same way, using ratioY, with labels placed left of the
            // grid.
            double dY = 0;
            int nCount2 = 0;
            while (dY < canvasHeight)
            {
                nCount2++;
                dY += dHeight;
                double pos = dY;
                double dX1 = 0;
                double dX2 = canvasWidth;
                double dY1 = dY;
                double dY2 = dY;
                if (dY < canvasHeight)
                {
                    drawLine(canvasTable, dX1, dX2, dY1, dY2, Colors.Black, 0.5);
                }
                if (dY <= canvasHeight)
                {
                    if (nCount2 % 5 == 0)
                    {
                        if (m_setting.Measure == 1)
                        {
                            addLabel(canvasTable, -23, pos - 13, 30, 10, nCount2.ToString());
                        } else if(m_setting.Measure == 0)
                        {
                            addLabel(canvasTable, -23, pos - 13, 30, 10, (m_dGridSize * nCount2).ToString());
                        }
                    }
                }
            }
        }

        Line drawLine(Canvas canvas, double dX1, double dX2, double dY1, double dY2, Color color, double dThickness)
        {
            Line myLine = new Line();
            myLine.X1 = dX1;
            myLine.X2 = dX2;
            myLine.Y1 = dY1;
            myLine.Y2 = dY2;
            myLine.Stroke = new SolidColorBrush(color);
            myLine.StrokeThickness = dThickness;
            canvas.Children.Add(myLine);
            return myLine;
        }

        /// <summary>
        /// Placed by Margin, with the text centred in a 30-wide box, so pos - 15 centres the label
        /// on a line.
        /// </summary>
        void addLabel(Canvas canvas, double dX, double dY, double dWidth, double dHeight, string strText)
        {
            Label label = new Label();
            label.Margin = new System.Windows.Thickness(dX, dY, 0, 0);
            label.Width = dWidth;
            label.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            label.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            label.Content = strText;
            label.Foreground = new SolidColorBrush(Colors.Black);
            label.FontSize = 9;
            canvas.Children.Add(label);
        }
    }
}
