using System.Windows;
using System.Windows.Controls;

namespace FENTADOR.Control
{
    /// <summary>
    /// Busy indicator shown over the window while a job loads: a running bar and a line of text.
    /// </summary>
    public class LoadingAnimation : UserControl
    {
        private TextBlock m_textBlock = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center };

        public LoadingAnimation()
        {
            StackPanel panel = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            panel.Children.Add(new ProgressBar { IsIndeterminate = true, Width = 200, Height = 16 });
            panel.Children.Add(m_textBlock);
            Content = panel;
        }

        public void setText(string strText)
        {
            m_textBlock.Text = strText;
        }
    }
}
