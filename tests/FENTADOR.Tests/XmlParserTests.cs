/*
 * Writes one job XML into a temp folder and reads it with XmlParser's two readers.
 * DirectPrintimageInfoParse fills an ImageInfo from the device, image, channel, print mode and
 * job_info sections, uses job defaults when job_info is absent, and gives null for a channel name
 * it does not know. imageInfoParse is checked only for the image, print mode and channel fields.
 * WriteJob builds the same document each time; only the channel list and job_info vary.
 */
using System;
using System.IO;
using Xunit;

namespace FENTADOR.Tests
{
    // A job folder's XML as the RIP writes it, read by the direct-print reader (DirectPrintProcessor)
    // and by the reader used for the maintenance charts.
    public class XmlParserTests : IDisposable
    {
        readonly string m_dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public XmlParserTests() => Directory.CreateDirectory(m_dir);

        public void Dispose() => Directory.Delete(m_dir, true);

        // Channels are listed out of slot order on purpose: the readers put them in O G K C M Y W1..W4 order.
        string WriteJob(string channels, string jobInfo)
        {
            // Every call writes the same path, so the file holds only the current test's document.
            string path = Path.Combine(m_dir, "job.xml");
            File.WriteAllText(path,
                "<root><info>" +
                "<device_info><rip_version>2.1</rip_version><printer_id>P7</printer_id></device_info>" +
                "<image_info><file_name>job</file_name><file_date>2024-05-01</file_date>" +
                "<x_pixel>640</x_pixel><y_pixel>480</y_pixel><bit_per_pixel>2</bit_per_pixel></image_info>" +
                "<channel_info><channel_num>3</channel_num>" + channels + "</channel_info>" +
                "<print_mode><multi_layer>1</multi_layer><x_c_dpi>600</x_c_dpi><y_c_dpi>1200</y_c_dpi></print_mode>" +
                jobInfo +
                "</info></root>");
            return path;
        }

        /// <summary>
        /// The file order is W1, C, K; the readers must return K, C, W1.
        /// </summary>
        const string KnownChannels = "<channel>W1</channel><channel>C</channel><channel>K</channel>";

        [Fact]
        public void DirectPrintReader_ReadsJobFile()
        {
            // The margins are written by float concatenation in the current culture's format. 1.5
            // and 2.25 are exact in binary, so the checks below compare them for exact equality.
            string jobInfo = "<job_info><direction>Bi F</direction><table>Table2</table><mode>Color</mode>" +
                "<left_margin>" + 1.5f + "</left_margin><top_margin>" + 2.25f + "</top_margin><measure>inch</measure>" +
                "<layer_c>2</layer_c><layer_w>3</layer_w><copy>4</copy></job_info>";

            ImageInfo info = new XmlParser().DirectPrintimageInfoParse(WriteJob(KnownChannels, jobInfo));

            Assert.Equal("2.1", info.RipVersion);
            Assert.Equal("P7", info.PrinterID);
            Assert.Equal("job", info.FileName);
            Assert.Equal(new[] { 640, 480, 2, 3, 1, 600, 1200 },
                new[] { info.Xpixel, info.Ypixel, info.BitPerPixel, info.ChannelNum, info.MultiLayer, info.XCDpi, info.YCDpi });
            Assert.Equal(new[] { "K", "C", "W1" }, info.ChannelColors);
            // The file holds "Bi F" and the reader returns "Bi", while the default without
            // job_info keeps "Uni F".
            Assert.Equal("Bi", info.Direction);
            Assert.Equal(new[] { "Table2", "Color", "inch" }, new[] { info.Table, info.Mode, info.Measure });
            Assert.Equal(1.5f, info.LeftMargin);
            Assert.Equal(2.25f, info.TopMargin);
            Assert.Equal(new[] { 2, 3, 4 }, new[] { info.LayerC, info.LayerW, info.Copy });
        }

        [Fact]
        public void DirectPrintReader_WithoutJobInfo_UsesJobDefaults()
        {
            ImageInfo info = new XmlParser().DirectPrintimageInfoParse(WriteJob(KnownChannels, ""));

            // These defaults apply when the whole job_info element is missing.
            Assert.Equal(new[] { "Uni F", "Table1", "All", "mm" }, new[] { info.Direction, info.Table, info.Mode, info.Measure });
            Assert.Equal(new[] { 0f, 0f }, new[] { info.LeftMargin, info.TopMargin });
            Assert.Equal(new[] { 1, 1, 1 }, new[] { info.LayerC, info.LayerW, info.Copy });
        }

        [Fact]
        public void DirectPrintReader_UnknownChannel_GivesNull()
        {
            // W is not one of the W1..W4 names, so the whole parse gives null rather than a partly
            // filled ImageInfo.
            Assert.Null(new XmlParser().DirectPrintimageInfoParse(WriteJob("<channel>K</channel><channel>W</channel>", "")));
        }

        [Fact]
        public void ChartReader_ReadsImageAndPrintMode()
        {
            // Passing an empty job_info shows that this reader does not need that section.
            ImageInfo info = new XmlParser().imageInfoParse(WriteJob(KnownChannels, ""));

            Assert.Equal(new[] { 640, 480, 2, 3, 1, 600, 1200 },
                new[] { info.Xpixel, info.Ypixel, info.BitPerPixel, info.ChannelNum, info.MultiLayer, info.XCDpi, info.YCDpi });
            // This reader orders the channels in the same way as the direct-print reader.
            Assert.Equal(new[] { "K", "C", "W1" }, info.ChannelColors);
        }
    }
}
