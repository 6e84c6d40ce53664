/*
 * Polls a configured drop folder once a second and turns each complete direct-print job it finds
 * into an ImageData record handed to a registered callback. A tick goes ahead only when the print
 * job processor and main window report that they can take a job. It then looks for an image whose
 * name ends in an underscore part containing "Preview", finds the job's XML and one bitmap per
 * channel in a folder named after the job, and sums up size, resolution, margins and print
 * settings. The instance from getInstance starts the timer when it is built, and setCallback
 * supplies the window and callback that each tick relies on once the print-status check passes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Threading;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Timers;


namespace FENTADOR
{
    internal class DirectPrintProcessor
    {
        /// <summary>
        /// Called with the summary of one job; it runs on the timer's thread-pool thread, not on
        /// the thread that registered it.
        /// </summary>
        public delegate void onDirectJob(ImageData data);

        /// <summary>
        /// Created on the first read of getInstance; because the constructor starts a timer, that
        /// first read also starts polling.
        /// </summary>
        private static DirectPrintProcessor instance = null;

        private System.Threading.Timer m_timer = null;
        /// <summary>
        /// Used both to parse job XML and as the Monitor lock object, so parsing and the whole
        /// folder pass sit inside the same lock.
        /// </summary>
        private XmlParser m_xmlParser = null;

        /// <summary>
        /// Set by setCallback and invoked once for each reported job.
        /// </summary>
        public onDirectJob m_callback = null;
        PrintJobProcessor m_printJobProcessor = null;
        Setting m_setting = null;

        MainWindow m_mainWindow;
        public static DirectPrintProcessor getInstance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DirectPrintProcessor();
                }
                return instance;
            }
        }

        /// <summary>
        /// Public although getInstance exists; each object built here starts its own timer, with a
        /// first tick after 1000 ms and then one every 1000 ms.
        /// </summary>
        public DirectPrintProcessor()
        {
            m_printJobProcessor = PrintJobProcessor.getInstance;
            m_xmlParser = new XmlParser();
            if (m_timer != null)
            {
                m_timer.Change(Timeout.Infinite, Timeout.Infinite);
            }

            // The timer fires every second on a thread-pool thread; a tick that comes while a
            // slow pass still runs is skipped, so one job is never reported twice.
            m_timer = new System.Threading.Timer(stateInfo =>
            {
                // TryEnter returns false at once instead of blocking, which is what turns an
                // overlapping tick into a no-op rather than a queued one.
                if (Monitor.TryEnter(m_xmlParser))
                {
                    try
                    {
                        checkFolder(stateInfo);
                    }
                    finally
                    {
                        // Released in finally so that an exception thrown by checkFolder does not
                        // leave the lock held and silence every later tick.
                        Monitor.Exit(m_xmlParser);
                    }
                }
            }, null, 1000, 1000);

            m_setting = Setting.getInstance;
        }

        /// <summary>
        /// Stores the callback and the window that checkFolder queries for waiting status and print
        /// readiness; calling it again replaces both.
        /// </summary>
        public void setCallback(onDirectJob callbackMethod, MainWindow mainWindow)
        {
            m_callback = callbackMethod;
            m_mainWindow = mainWindow;
        }

        /// <summary>
        /// Runs only while the print job processor is idle or has finished loading an image, the
        /// main window is waiting on nothing and reports print-ready; otherwise the tick does
        /// nothing.
        /// </summary>
        private void checkFolder(Object stateInfo)
        {
            if (m_printJobProcessor.getStatus() == PrintJobProcessor.PRINT_STATUS.PRINT_STATUS_STOP ||
                m_printJobProcessor.getStatus() == PrintJobProcessor.PRINT_STATUS.PRINT_STATUS_LOAD_IMAGE_COMPLETE)
            {

                if (m_mainWindow.getWaitingStatus() == (int)MainWindow.WaitingStatus.None)
                {
                    if (m_mainWindow.isPrintReady())
                    {
                        // The path is read from the settings on every tick, so a change applies
                        // from the next pass without restarting the timer.
                        String path = m_setting.DirectPrintPath;
                        String name;

                        DirectoryInfo directoryInfo = new DirectoryInfo(path);

                        if (directoryInfo.Exists)
                        {
                            int index = 0;

                            // Files are visited in the order GetFiles returns them, and since a
                            // pass stops at its first complete job, that order decides which job
                            // is reported first.
                            FileInfo[] infos = directoryInfo.GetFiles();
                            foreach (FileInfo info in infos)
                            {
                                String extension = info.Extension;

                                // The string switch is case-sensitive, so an upper-case extension
                                // such as ".PNG" matches no case and the file is ignored.
                                switch (extension)
                                {
                                    case ".bmp":
                                    case ".jpg":
                                    case ".jpeg":
                                    case ".png":
                                        // A name without an underscore is no preview and is
                                        // skipped. Example: "C:\drop\job1_Preview.png" gives folder
                                        // "C:\drop\job1".
                                        if (info.Name.LastIndexOf("_") < 0)
                                        {
                                            break;
                                        }
                                        string imageFolder = info.FullName.Substring(0, info.FullName.LastIndexOf("_"));

                                        string imageFile = info.Name;
                                        // Drops the extension, so "job1_Preview.png" becomes
                                        // "job1_Preview".
                                        imageFile = imageFile.Substring(0, imageFile.LastIndexOf("."));
                                        int idx = imageFile.LastIndexOf("_");
                                        // An underscore at position 0 is not treated as a suffix
                                        // separator, so a name like "_Preview.png" is skipped.
                                        if (idx > 0)
                                        {
                                            // The test is Contains, so any suffix holding
                                            // "Preview" qualifies, such as "_MyPreview2"; images
                                            // with other underscore suffixes are left alone.
                                            if (imageFile.Substring(idx).Contains("Preview"))
                                            {
                                                imageFile = imageFile.Substring(0, imageFile.LastIndexOf("_"));
                                                // Job files sit inside a folder named after the job:
                                                // continuing the example, jobBasePath is
                                                // "C:\drop\job1\job1".
                                                string jobBasePath = imageFolder + "\\" + imageFile;


                                                // Continuing the example, this gives
                                                // "C:\drop\job1\job1.xml".
                                                String xmlPath = jobBasePath + ".xml";

                                                FileInfo xmlInfo = new FileInfo(xmlPath);

                                                if (xmlInfo.Exists)
                                                {
                                                    // A null result means the XML could not be turned
                                                    // into job information; that case removes the job
                                                    // folder below.
                                                    ImageInfo jobInfo = m_xmlParser.DirectPrintimageInfoParse(xmlPath);

                                                    if (jobInfo != null)
                                                    {
                                                        // Every channel listed in the XML must have its
                                                        // bitmap, named jobBasePath + "_" + channel +
                                                        // ".bmp", before anything is reported.
                                                        foreach (string ch in jobInfo.ChannelColors)
                                                        {

                                                            String channelFile = jobBasePath + "_" + ch + ".bmp";

                                                            FileInfo bmpInfo = new FileInfo(channelFile);

                                                            if (!bmpInfo.Exists)
                                                            {
                                                                // Returns from the whole pass, not just from this
                                                                // file, so files after this one wait for a later
                                                                // tick; the preview and XML stay, and the job is
                                                                // tried again each second until its bitmaps appear.
                                                                return;
                                                            }
                                                        }


                                                        // Total bytes of all channel bitmaps; the raw total
                                                        // goes to SizeByte, while tmpSize is scaled for
                                                        // display.
                                                        double bmpSize = 0;
                                                        String sizeUnit = "B";

                                                        foreach (string ch in jobInfo.ChannelColors)
                                                        {

                                                            String channelFile = jobBasePath + "_" + ch + ".bmp";

                                                            FileInfo bmpInfo = new FileInfo(channelFile);

                                                            // Checked again because a file can vanish between
                                                            // the two loops; a missing one simply adds nothing.
                                                            if (bmpInfo.Exists)
                                                            {
                                                                bmpSize += bmpInfo.Length;
                                                            }
                                                        }
                                                        double tmpSize = bmpSize;

                                                        // Scales by 1024 at most twice: 3,145,728 bytes
                                                        // gives 3072 KB and then 3 MB, and anything larger
                                                        // still stays in MB. The "#,#" format below rounds
                                                        // to a whole number with group separators, so 2.6 MB
                                                        // shows as "3MB".
                                                        if (tmpSize > 1024.0)
                                                        {
                                                            tmpSize = tmpSize / 1024.0;
                                                            sizeUnit = "KB";
                                                            if (tmpSize > 1024.0)
                                                            {
                                                                tmpSize = tmpSize / 1024.0;
                                                                sizeUnit = "MB";
                                                            }
                                                        }


                                                        // Long names are cut for display: over 30 characters
                                                        // become the first 27 plus "...", 30 in total; the
                                                        // callback still gets the full path in Image.
                                                        if (info.Name.Length > 30)
                                                        {
                                                            name = info.Name.Substring(0, 27) + "...";
                                                        }
                                                        else
                                                        {
                                                            name = info.Name;
                                                        }

                                                        int xResolution = 0;
                                                        int yResolution = 0;
                                                        // The XCDpi/YCDpi pair wins when both are nonzero,
                                                        // otherwise the XWDpi/YWDpi pair is used; if neither
                                                        // pair is complete, the text reads "0 X 0".
                                                        if (jobInfo.XCDpi != 0 && jobInfo.YCDpi != 0)
                                                        {
                                                            xResolution = jobInfo.XCDpi;
                                                            yResolution = jobInfo.YCDpi;
                                                        }
                                                        else if (jobInfo.XWDpi != 0 && jobInfo.YWDpi != 0)
                                                        {
                                                            xResolution = jobInfo.XWDpi;
                                                            yResolution = jobInfo.YWDpi;
                                                        }

                                                        string resolutionText = xResolution.ToString() + " X " + yResolution.ToString();
                                                        // Maps the DPI pair to an index: x 600 with y 600,
                                                        // 1200, 1800 or 2400 gives 0 to 3, and x 1200 with
                                                        // the same y values gives 4 to 7, so 1200 X 1800
                                                        // gives 6. Any other pair stays 0, which the index
                                                        // alone cannot tell apart from 600 X 600;
                                                        // ResolutionText keeps the real values.
                                                        int resolution = 0;
                                                        if (xResolution == 600)
                                                        {
                                                            switch (yResolution)
                                                            {
                                                                case 600:
                                                                    resolution = 0;
                                                                    break;
                                                                case 1200:
                                                                    resolution = 1;
                                                                    break;
                                                                case 1800:
                                                                    resolution = 2;
                                                                    break;
                                                                case 2400:
                                                                    resolution = 3;
                                                                    break;
                                                            }
                                                        }
                                                        else if (xResolution == 1200)
                                                        {
                                                            switch (yResolution)
                                                            {
                                                                case 600:
                                                                    resolution = 4;
                                                                    break;
                                                                case 1200:
                                                                    resolution = 5;
                                                                    break;
                                                                case 1800:
                                                                    resolution = 6;
                                                                    break;
                                                                case 2400:
                                                                    resolution = 7;
                                                                    break;
                                                            }
                                                        }


                                                        // The date shown is the preview image's last write
                                                        // time, not that of the XML or the bitmaps.
                                                        string writeTime = string.Format("{0:yyyy.MM.dd HH:mm:ss}", info.LastWriteTime);


                                                        int leftMargin = 0;
                                                        int topMargin = 0;


                                                        // Margins end up as whole numbers: "mm" values are
                                                        // truncated, "inch" values are scaled by
                                                        // PrintJobProcessor.INCH and then truncated, and any
                                                        // other unit leaves both margins at 0. The
                                                        // comparison is case-sensitive.
                                                        if (jobInfo.Measure.CompareTo("mm") == 0)
                                                        {
                                                            leftMargin = (int)jobInfo.LeftMargin;
                                                            topMargin = (int)jobInfo.TopMargin;
                                                        }
                                                        else if (jobInfo.Measure.CompareTo("inch") == 0)
                                                        {
                                                            leftMargin = (int)(jobInfo.LeftMargin * PrintJobProcessor.INCH);
                                                            topMargin = (int)(jobInfo.TopMargin * PrintJobProcessor.INCH);
                                                        }

                                                        // The callback runs on the timer thread with the
                                                        // parser lock still held, so ticks that come while
                                                        // it runs are skipped. The margin strings always
                                                        // carry "mm" because the values were converted
                                                        // above, and Order 0, background "W" and the fixed
                                                        // OrderFrom value are set for every direct job.
                                                        m_callback(new ImageData()
                                                        {
                                                            Image = info.FullName,
                                                            Name = name,
                                                            Size = (tmpSize).ToString("#,#") + sizeUnit,
                                                            SizeByte = bmpSize,
                                                            Date = writeTime,
                                                            Resolution = resolution,
                                                            ResolutionText = resolutionText,
                                                            Grayscale = jobInfo.BitPerPixel.ToString(),
                                                            Order = 0,
                                                            Index = index,
                                                            BackGround = "W",
                                                            OrderFrom = "ALLEVAN",
                                                            ImageInformation = jobInfo,
                                                            LeftMargin = leftMargin,
                                                            TopMargin = topMargin,
                                                            PrintDirection = jobInfo.Direction,
                                                            PrintMode = jobInfo.Mode,
                                                            Table = jobInfo.Table,
                                                            Copy = jobInfo.Copy,
                                                            LayerWhite = jobInfo.LayerW,
                                                            LayerColor = jobInfo.LayerC,
                                                            LeftMarginString = leftMargin.ToString() + "mm",
                                                            TopMarginString = topMargin.ToString() + "mm",
                                                            IsDirectPrint = true,
                                                        });

                                                        index++;
                                                        //delete xml
                                                        xmlInfo.Delete();
                                                        // One job a tick: the next tick finds the processor
                                                        // loading it and waits; the rest follow one by one.
                                                        return;
                                                    }
                                                    else
                                                    {
                                                        // The XML exists but could not be parsed, so the
                                                        // folder named after the job prefix is removed
                                                        // recursively; if it is in use, it is left for a
                                                        // later tick.
                                                        try
                                                        {
                                                            DirectoryInfo imageInfoPath = new DirectoryInfo(imageFolder);
                                                            if (imageInfoPath.Exists)
                                                            {
                                                                imageInfoPath.Delete(true);
                                                            }
                                                        }
                                                        catch (Exception e)
                                                        {
                                                            // Failures are only written to the console; the
                                                            // files stay, the loop moves on to the next file,
                                                            // and the same job is tried again on a later tick.
                                                            Console.WriteLine(e.Message);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // With no XML yet, the preview is deleted only when
                                                    // its job folder is missing, which leaves nothing to
                                                    // print; while the folder exists, the preview stays
                                                    // and waits for the XML to arrive.
                                                    try
                                                    {
                                                        DirectoryInfo imageInfoPath = new DirectoryInfo(imageFolder);
                                                        if (!imageInfoPath.Exists)
                                                        {
                                                            info.Delete();
                                                        }
                                                    }
                                                    catch (Exception e)
                                                    {
                                                        // try 문 안에 문제가 발생 했을때 처리문
                                                        Console.WriteLine(e.Message);
                                                    }
                                                }
                                            }
                                        
                                        }
                                        
                                        // Also reached by files that fail the checks above;
                                        // extensions other than the four listed fall through the
                                        // switch untouched.
                                        break;

                                }

                            }

                        }
                    }
                }
            }
        }
    }
}
