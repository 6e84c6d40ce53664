/*
 * Holds the SendData given at construction and, when run is called, sends the full image data
 * through it between two debug trace lines.
 */
namespace FENTADOR
{
    class SendDataThread
    {
        private SendData m_sendData;

        public SendDataThread(SendData sendData)
        {
            m_sendData = sendData;
        }

        public void run()
        {
            System.Diagnostics.Debug.WriteLine("Enter SendDataThread ");
            m_sendData.sendImageDataFull();
            System.Diagnostics.Debug.WriteLine("Exist SendDataThread ");
        }
    }
}
