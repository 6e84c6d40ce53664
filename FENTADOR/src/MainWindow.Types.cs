#define USE_PUMP

using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO.Compression;
using System.Media;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using static System.Net.Mime.MediaTypeNames;
using Button = System.Windows.Controls.Button;
using Color = System.Windows.Media.Color;
using Control = System.Windows.Controls.Control;
using ListBoxItem = System.Windows.Controls.ListBoxItem;
using MessageBox = System.Windows.MessageBox;

using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows.Markup;

namespace FENTADOR
{
    public delegate void EventHandler_USB_Com(Byte[] data, int nLen);
    public delegate void EventHandler_USB_Log(string format, params object[] values);

    public delegate void OnDataSet(int nChannel, int nPass, byte[] channelPassData, string strFileName);
    public partial class MainWindow : Window, IStyleConnector
    {
        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 77:
                    ((System.Windows.Controls.Button)target).Click += new System.Windows.RoutedEventHandler(this.Btn_joblist_delete_Click);
                    break;
            }
        }

        internal enum WaitingStatus
        {
            None = 0,
            SetX = 1,
            SetY = 2,
            SetB = 3,
            MoveX = 4,
            MoveY = 5,
            MoveB = 6,
            MoveZ1 = 7,
            MoveZ2 = 8,
            CappingDown = 9,
            CappingUp = 10,
            MoveWiperHome = 11,
            MoveWiperEnd = 12,
            HomeXY = 13,
            HomingX = 14,
            HomingY = 15,
            HomingB = 16,
            HomingAll = 17,
            ServoX = 18,
            ServoY = 19,
            ServoB = 20,
            ServoAll = 21,
            GetServoX = 22,
            GetServoY = 23,
            GetServoB = 24,
            GetServoAll = 25,
            GetHomeCheckedX = 26,
            GetHomeCheckedY = 27,
            GetHomeCheckedB = 28,
            GetHomeCheckedAll = 29,
            GetIsbIO = 30,
            GetMcbAcIO = 31,
            GetSubInkLevel = 32,
            GetMainInkLevel = 33,
            SetPurge = 34,
            Cleaning = 35,
            Spitting = 36,
        }
    }
}
