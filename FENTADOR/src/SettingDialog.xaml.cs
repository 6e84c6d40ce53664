/*
 * Lets the user choose a unit of measure and a language for the shared Setting object. It copies
 * the current values into two fields and ticks the matching radio buttons; the buttons' Checked
 * handlers update the fields, and OK writes them back and runs the caller's callback before
 * closing. Close and Cancel discard the choices, and nothing here writes Setting.xml.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace FENTADOR
{
    public partial class SettingDialog : Window
    {
        private int m_nLanguage;
        private int m_nMeasure;

        private Setting m_setting;

        private onOK m_callback;

        public SettingDialog(Window owner)
        {
            InitializeComponent();

            // Dragging with the left button anywhere on the window moves it.
            this.MouseLeftButtonDown += new MouseButtonEventHandler(leftButtonDown);

            this.Owner = owner;

            m_setting = Setting.getInstance;

            getSettings();
        }

        private void leftButtonDown(object sender, RoutedEventArgs e)
        {
            this.DragMove();
        }

        public void setCallback(onOK callCompleteMethod)
        {
            m_callback = callCompleteMethod;
        }

        private void setSettings()
        {
            m_setting.Measure = m_nMeasure;
            m_setting.Language = m_nLanguage;
        }

        /// <summary>
        /// A value other than 0 or 1 ticks no button and stays in the field until the user picks
        /// one.
        /// </summary>
        private void getSettings()
        {
            m_nMeasure = m_setting.Measure;
            m_nLanguage = m_setting.Language;

            if (m_nMeasure == 0)
            {
                radio_mm.IsChecked = true;
            }
            else if (m_nMeasure == 1)
            {
                radio_inch.IsChecked = true;
            }

            if (m_nLanguage == 0)
            {
                radio_eng.IsChecked = true;
            }
            else if (m_nLanguage == 1)
            {
                radio_kor.IsChecked = true;
            }
        }

        private void btn_close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The callback is invoked without a null check, so setCallback must have been called
        /// before OK is clicked.
        /// </summary>
        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            setSettings();
            m_callback();
            Close();
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void radio_mm_Checked(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("radio_mm_Checked");

            m_nMeasure = 0;
        }

        private void radio_inch_Checked(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("radio_inch_Checked");


            m_nMeasure = 1;
        }

        private void radio_eng_Checked(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("radio_eng_Checked");

            m_nLanguage = 0;
        }

        private void radio_kor_Checked(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("radio_kor_Checked");

            m_nLanguage = 1;
        }
    }
}
