using System;
using System.IO;
using System.Linq;
using Xunit;

namespace FENTADOR.Tests
{
    // A head maker's waveform file turned into the .hwf keys MainWindow sends to the PMB
    // (MainWindow.readWaveformFile reads the returned stream line by line).
    public class ConvertMeteorWaveformTests : IDisposable
    {
        readonly string m_dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public ConvertMeteorWaveformTests() => Directory.CreateDirectory(m_dir);

        public void Dispose() => Directory.Delete(m_dir, true);

        string[] Convert(params string[] lines)
        {
            string path = Path.Combine(m_dir, "head.txt");
            File.WriteAllLines(path, lines);
            StreamReader reader = new ConvertMeteorWaveform().readMeteorWaveformFile(path);
            if (reader == null)
                return null;
            using (reader)
                return reader.ReadToEnd().Split(new[] { "\r\n" }, StringSplitOptions.None).Where(l => !l.StartsWith(";")).ToArray();
        }

        // Rows are V1,T,V2,D,pulse,...: a flat row adds one point, a ramp adds two, a flagged row closes a pulse;
        // the MN row gives the drop mask of drops 1 and 3.
        [Fact]
        public void RicohFile_IsConverted()
        {
            string[] hwf = Convert(
                "Ricoh Gen5 v4.0",
                "MN1, Drop, 1, 3",
                "",
                "5, 0, 5, 1, 0, 0",
                "5, 10, 15, 3, 1, 0");

            Assert.Equal(new[] { "wrestvolt=5", "wdropt=10", "wsection=4", "wtime=0,1,2,4", "wvolt=5,5,15,15" }, hwf);
        }

        // A ramp row with a ramp time of 0 is a step: its top point lies at the start time.
        [Fact]
        public void RicohRampOfZeroTime_IsAStep()
        {
            string[] hwf = Convert(
                "Ricoh Gen5 v4.0",
                "MN1, Drop, 1",
                "0, 0, 20, 2, 1, 0");

            Assert.Equal(new[] { "wrestvolt=0", "wdropt=2", "wsection=2", "wtime=0,0,2", "wvolt=0,20,20" }, hwf);
        }

        // The file is let go on return and when a row does not parse, so it can be opened alone again.
        [Fact]
        public void WaveformFile_IsReleased()
        {
            string path = Path.Combine(m_dir, "head.txt");
            Convert("Ricoh Gen5 v4.0", "MN1, Drop, 1", "5, 0, 5, 1, 1, 0");
            File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();

            Assert.Throws<FormatException>(() => Convert("Ricoh Gen5 v4.0", "MN1, Drop, 1", "5, x, 5, 1, 1, 0"));
            File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        }

        // Header first, then per pulse a GLMask in hex (comment cut) and V1,T,V2,D segments; T=0 is a step.
        [Fact]
        public void A147File_IsConverted()
        {
            string[] hwf = Convert(
                "A147 waveform",
                "HeadType = \"KM1024\"",
                "Version = 1.0",
                "[Pulse1]",
                "GLMask = 1F ; drops 1-5",
                "Seg1 = 0, 10, 20, 2",
                "Seg2 = 20, 5, 0, 1",
                "[Pulse2]",
                "GLMask = 3",
                "Seg1 = 0, 0, 0, 4");

            Assert.Equal(new[] { "wrestvolt=0", "wdropt=31,3", "wsection=9,13", "wtime=0,2,4,8,9,9,13", "wvolt=0,20,20,0,0,0,0" }, hwf);
        }

        [Theory]
        [InlineData("Unknown maker waveform")]
        [InlineData("Ricoh Gen5 v3.0")]
        public void UnknownFirstLine_GivesNull(string firstLine)
        {
            Assert.Null(Convert(firstLine, "MN1, Drop, 1", "5, 0, 5, 1, 1, 0"));
        }
    }
}
