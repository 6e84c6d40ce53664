/*
 * Declares a struct that groups waveform values and several callback delegate types; nothing here
 * holds logic.
 */
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using Color = System.Windows.Media.Color;
using static System.Net.Mime.MediaTypeNames;
using Image = System.Windows.Controls.Image;
using System.Windows.Controls.Primitives;
using System.Runtime.ExceptionServices;
using System.Windows.Threading;

namespace FENTADOR
{
    /// <summary>
    /// Copying this struct copies only the list references, so copies share the same lists; in a
    /// default instance all four lists are null until assigned.
    /// </summary>
    public struct WaveformData
    {
        public float fWrestVolt;
        public List<float> fWdropt;
        public List<float> fWsection;
        public List<float> fWtime;
        public List<float> fWvolt;
    }

    public delegate void onPrintJob(string strKey, string strMessage, int nValue1, int nValue2);
    public delegate void onComplete(double number);
    public delegate void onSelect(int selected);
    public delegate void onOK();
    public delegate void onSendData(int nCode);
}
