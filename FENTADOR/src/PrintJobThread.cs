/*
 * Keeps one print job processor and starts its job when run is called, on whichever thread calls
 * run; no thread is created here.
 */
namespace FENTADOR
{
    class PrintJobThread
    {
        private PrintJobProcessor m_printJobProcessor;

        public PrintJobThread(PrintJobProcessor printJobProcessor)
        {
            m_printJobProcessor = printJobProcessor;
        }

        public void run()
        {
            m_printJobProcessor.startPrintJob();
        }
    }
}
