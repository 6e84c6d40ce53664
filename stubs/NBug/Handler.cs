// Replacement for the crash reporter, written from App.g.cs's two handlers: appends each unhandled exception to Exception.log.
using System;
using System.IO;
using System.Windows.Threading;

namespace NBug
{
    public static class Handler
    {
        private const string ReportFile = "Exception.log";
        private static readonly object gate = new object();

        public static void UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Write(e.ExceptionObject);
        }

        public static void DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Write(e.Exception);
        }

        private static void Write(object exception)
        {
            try
            {
                string text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " "
                    + (exception?.ToString() ?? "(no exception object)") + Environment.NewLine + Environment.NewLine;
                lock (gate)
                    File.AppendAllText(Path.Combine(Environment.CurrentDirectory, ReportFile), text);
            }
            catch (Exception)
            {
                // A failing report must not raise a second exception inside the handler.
            }
        }
    }
}
