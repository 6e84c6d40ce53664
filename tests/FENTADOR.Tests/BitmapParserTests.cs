using System;
using System.IO;
using FENTADOR;
using Xunit;

namespace FENTADOR.Tests
{
    public class BitmapParserTests : IDisposable
    {
        readonly string m_dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public BitmapParserTests()
        {
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        // A bottom-up BMP with a 40-byte info header; rows[r] is image row r (top first), padding included.
        string WriteBmp(int width, int bpp, uint palette0, byte[][] rows)
        {
            int colours = 1 << bpp;
            int offBits = 54 + 4 * colours;
            int size = offBits + rows.Length * rows[0].Length;
            var bmp = new byte[size];
            bmp[0] = (byte)'B'; bmp[1] = (byte)'M';
            BitConverter.GetBytes(size).CopyTo(bmp, 2);
            BitConverter.GetBytes(offBits).CopyTo(bmp, 10);
            BitConverter.GetBytes(40).CopyTo(bmp, 14);
            BitConverter.GetBytes(width).CopyTo(bmp, 18);
            BitConverter.GetBytes(rows.Length).CopyTo(bmp, 22);
            BitConverter.GetBytes((short)1).CopyTo(bmp, 26);
            BitConverter.GetBytes((short)bpp).CopyTo(bmp, 28);
            BitConverter.GetBytes(palette0).CopyTo(bmp, 54);
            BitConverter.GetBytes(palette0 ^ 0xFFFFFF).CopyTo(bmp, 58);
            for (int r = 0; r < rows.Length; r++)
                rows[r].CopyTo(bmp, size - (r + 1) * rows[r].Length);
            string path = Path.Combine(m_dir, "job_K.bmp");
            File.WriteAllBytes(path, bmp);
            return path;
        }

        static byte[] Row(int length, byte fill)
        {
            var row = new byte[length];
            for (int i = 0; i < length; i++) row[i] = fill;
            return row;
        }

        [Fact]
        public void OneBitPixelsWidenToTwoBitsAndInkStopsAtTheImageWidth()
        {
            // Width 1008: 126 pixel bytes, padded to 128, so the last 16-pixel word lies wholly past the width.
            // Palette entry 0 is black: a 0 bit is ink. Row 0 is all ink; row 1 inks pixel 0 only.
            byte[] row1 = Row(128, 0xFF);
            row1[0] = 0x7F;
            var parser = new BitmapParser();
            parser.parseBmp(WriteBmp(1008, 1, 0x000000, new[] { Row(128, 0x00), row1 }));

            int[] data = parser.getPassData(1, 1, 1, 320, 0, 0, true);

            var expected = new int[64 * 320];
            for (int word = 0; word < 63; word++)
                expected[320 * word] = 0x55555555;
            expected[1] = 0x40000000;
            Assert.Equal(expected, data);
        }

        [Fact]
        public void TwoBitPixelsOfEachPassGoToTheirNozzleLines()
        {
            // Width 32 at 2 bits: 8 bytes a row, two words. With 2 passes of 2 nozzles, pass 2 prints rows 0 and 2.
            var rows = new byte[3][];
            for (int r = 0; r < 3; r++)
            {
                rows[r] = new byte[8];
                for (int i = 0; i < 8; i++) rows[r][i] = (byte)(0x10 * r + i + 1);
            }
            var parser = new BitmapParser();
            parser.parseBmp(WriteBmp(32, 2, 0xFFFFFF, rows));

            int[] data = parser.getPassData(2, 2, 2, 2, 0, 0, true);

            var expected = new int[2 * 320];
            expected[0] = 0x01020304; expected[320] = 0x05060708;
            expected[1] = 0x21222324; expected[321] = 0x25262728;
            Assert.Equal(expected, data);
        }

        [Theory]
        [InlineData(1, 0x40000000)]
        [InlineData(2, int.MinValue)]
        public void PassData2PutsEachOfFourLinesInItsQuarterPlane(int bpp, int value)
        {
            // Width 32 at 1 bit or 16 at 2 bits: 4 bytes a row, 40 words a pixel in all, 10 in each quarter
            // plane. Row r inks the first pixel of its byte r; lines 0-3 land in slot 0 of planes 0-3.
            int width = 32 / bpp;
            var rows = new byte[4][];
            for (int r = 0; r < 4; r++)
            {
                rows[r] = new byte[4];
                rows[r][r] = 0x80;
            }
            var parser = new BitmapParser();
            parser.parseBmp(WriteBmp(width, bpp, 0xFFFFFF, rows));

            int[] data = parser.getPassData2(bpp, 1, 1, 4, 0, 0, true);

            var expected = new int[40 * width];
            for (int r = 0; r < 4; r++)
                expected[10 * width * r + 10 * r * 8 / bpp] = value;
            Assert.Equal(expected, data);
        }
    }
}
