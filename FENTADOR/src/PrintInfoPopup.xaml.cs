/*
 * Window with no code of its own; the constructor only loads the content declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace FENTADOR
{
    /// <summary>
    /// PrintInfoPopup.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class PrintInfoPopup : System.Windows.Window
    {
        public PrintInfoPopup()
        {
            InitializeComponent();
        }
    }
}
