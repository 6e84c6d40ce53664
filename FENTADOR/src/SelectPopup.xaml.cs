/*
 * Two-choice dialog: setText fills the title, the message and both button labels, and setCallback
 * stores a handler. Clicking the first button passes 0 to that handler and the second passes 1,
 * then the window closes.
 */
using System.Windows;

namespace FENTADOR
{
    /// <summary>
    /// SelectPopup.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SelectPopup : Window
    {
        onSelect m_callback;
        public SelectPopup() 
        {
            InitializeComponent();
        }

        public void setText(string strTitle, string strMessage, string strBtn1, string strBtn2)
        {
            label_title.Content = strTitle;
            textblock_message.Text = strMessage;
            btn_1.Content = strBtn1;
            btn_2.Content = strBtn2;
        }

        public void setCallback(onSelect callCompleteMethod)
        {
            m_callback = callCompleteMethod;
        }

        private void Btn_1_Click(object sender, RoutedEventArgs e)
        {
            // The callback runs before Close, so the window is still open while the caller reacts.
            // setCallback must have been called first, because m_callback is invoked directly.
            m_callback(0);
            Close();
        }

        private void Btn_2_Click(object sender, RoutedEventArgs e)
        {
            m_callback(1);
            Close();
        }
    }
}
