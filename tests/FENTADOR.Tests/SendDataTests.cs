using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using Xunit;

namespace FENTADOR.Tests
{
    // SendData reading a pass file into words before it goes to the printer. Its constructor takes
    // the PrintJobProcessor, which does not load here, so the sender is made without it and only
    // the file reading, which does not use the processor, is run.
    public class SendDataTests : IDisposable
    {
        readonly string m_dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public SendDataTests()
        {
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        uint[] LoadPassData(string strImage, int nPass)
        {
            var sendData = (SendData)FormatterServices.GetUninitializedObject(typeof(SendData));
            typeof(SendData).GetField("m_currentImageData", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(sendData, new ImageData { Image = strImage });
            try
            {
                return (uint[])typeof(SendData).GetMethod("loadPassData", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(sendData, new object[] { nPass });
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        [Fact]
        public void PassFileOfOddLength_IsReadWhole()
        {
            // "<dir>\job12345678.bmp" has its pass files at "<dir>\job\job_<pass>.dat"; the folder
            // lies inside m_dir wherever '\' is no separator.
            string strFolder = Path.Combine(m_dir, "d");
            string strImage = strFolder + "\\job12345678.bmp";
            string strPassFile = strFolder + "\\job\\job_1.dat";
            Directory.CreateDirectory(Path.GetDirectoryName(strPassFile));
            File.WriteAllBytes(strPassFile, new byte[] { 1, 0, 0, 0, 2, 0 });

            Assert.Equal(new uint[] { 1, 2 }, LoadPassData(strImage, 1));
        }
    }
}
