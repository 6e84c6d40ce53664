using System;
using System.Collections.Generic;
using FTD3XX_NET;
using Xunit;

namespace FENTADOR.Tests
{
    // The USB FIFO device as PrintJobProcessor drives it: openUSB, sendData (pass packets),
    // getMemory (an 8-byte read of the buffers' state), closeUSB. Runs on the device stand-in,
    // which takes every write and answers reads with "all buffers free" (0x55 in the first 4 bytes).
    public class FTMyUsbTests : IDisposable
    {
        readonly FT_myUSB m_usb = FT_myUSB.GetInstance();
        readonly List<string> m_log = new List<string>();
        readonly EventHandler_USB_Log m_handler;

        public FTMyUsbTests()
        {
            m_handler = (format, values) => m_log.Add(format);
            m_usb.hEventUSB_Log += m_handler;
        }

        public void Dispose()
        {
            m_usb.Close();
            m_usb.hEventUSB_Log -= m_handler;
        }

        [Fact]
        public void OpenedDevice_TakesDataAndReportsMemoryState()
        {
            Assert.True(m_usb.Open());
            Assert.Contains("Success ", m_log);                // serial, vendor and product matched
            Assert.Equal(3.1f, m_usb.GetUSBVersion());          // bcdUSB 0x0310

            byte[] packet = new byte[15 * 4];
            Assert.Equal(FTDI.FT_STATUS.FT_OK, m_usb.SendData(packet, (uint)packet.Length));

            byte[] memory = new byte[8];
            Assert.True(m_usb.GetData(ref memory, (uint)memory.Length));
            Assert.Equal(new byte[] { 0x55, 0x55, 0x55, 0x55, 0, 0, 0, 0 }, memory);

            Assert.True(m_usb.Close());
            Assert.Equal(0f, m_usb.GetUSBVersion());
        }

        [Fact]
        public void ClosedDevice_ReadsNothing()
        {
            m_usb.Open();
            m_usb.Close();

            byte[] memory = new byte[8];
            Assert.False(m_usb.GetData(ref memory, (uint)memory.Length));
            Assert.Equal("No usb device", m_log[m_log.Count - 1]);
        }
    }
}
