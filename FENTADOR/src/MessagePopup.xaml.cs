/*
 * One-button notice dialog: setText fills the title label and the message text.
 */
using System.Windows;

namespace FENTADOR
{
    /// <summary>
    /// MessagePopup.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MessagePopup : Window
    {
        public MessagePopup()
        {
            InitializeComponent();
        }

        public void setText(string strTitle, string strMessage)
        {
            label_title.Content = strTitle;
            textblock_message.Text = strMessage;
        }

        /// <summary>
        /// This handler is wired to the OK button's Click in the XAML. It returns no result to the
        /// caller and only dismisses the window.
        /// </summary>
        private void Btn_ok_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
