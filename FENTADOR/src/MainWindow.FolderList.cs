using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Drawing.Drawing2D;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;

namespace FENTADOR
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window
    {
        private void pwbox_advanced_pw_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.btn_advanced_pw_ok_Click(sender, e);
            }
        }

        private void combobox_maintenance_unit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            Console.WriteLine("comboBox.SelectedIndex = " + comboBox.SelectedIndex.ToString());
            if (comboBox.SelectedIndex == 0)
            {
                m_setting.Measure = 0;
            }
            else if (comboBox.SelectedIndex == 1)
            {
                m_setting.Measure = 1;
            }

            setMeasureUI(m_nCurrentMeasureIndex);
        }

        private void arrows_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Console.WriteLine("arrows_MouseLeftButtonDown()");
            // Only a double-click recentres; single clicks pass through.
            if (e.ClickCount == 2)
            {
                // The image is centred by integer division, which truncates. For a 300 table and a
                // 101 image, the margin is 199 / 2 = 99. The margin goes negative if the image is
                // larger than the table.
                int width = m_nTableWidth - m_nImageWidth;
                int height = m_nTableHeight - m_nImageHeight;

                m_nMarginLeft = width / 2;
                m_nMarginTop = height / 2;

                // This scales the table-unit margin to on-screen units. For example, a margin of
                // 100 on a 400 table is a quarter of the UI width.
                double posX = m_nMarginLeft * MainWindow.TABLE_UI_WIDTH / m_nTableWidth;
                double posY = m_nMarginTop * MainWindow.TABLE_UI_HEIGHT / m_nTableHeight;
                setImagePosition(posX, posY);
                setMarginUI(posX, posY);
                setMeasureUI(m_nCurrentMeasureIndex);
            }
        }

        /// <summary>
        /// The arrow buttons over the preview show only while the pointer is on them.
        /// </summary>
        private void arrows_MouseEnter(object sender, MouseEventArgs e)
        {
            arrows.Opacity = 1;
        }

        private void arrows_MouseLeave(object sender, MouseEventArgs e)
        {
            arrows.Opacity = 0;
        }

        /// <summary>
        /// The dialog works in the unit shown and accepts only margins that keep the image on the
        /// table; numberPopupTopMarginCallback stores the value.
        /// </summary>
        private void topMargin_Click(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("topMargin_Click");
            showMarginDialog(m_nMarginTop, m_nTableHeight - m_nImageHeight, numberPopupTopMarginCallback);
        }

        private void leftMargin_Click(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("leftMargin_Click");
            showMarginDialog(m_nMarginLeft, m_nTableWidth - m_nImageWidth, numberPopupLeftMarginCallback);
        }

        private void showMarginDialog(int nMargin, int nMax, onComplete callback)
        {
            bool isInch = m_setting.Measure == 1;
            var inputDialog = new InputNumberDialog(this, isInch ? mmToInch(nMargin) : nMargin, 0, isInch ? mmToInch(nMax) : nMax, true, isInch);
            inputDialog.setCallback(callback);
            inputDialog.ShowDialog();
        }

        /// <summary>
        /// The move cursor shows the preview image can be dragged. It is set on the window, so it
        /// stays during a drag until the release.
        /// </summary>
        private void imgPrintingPreview_MouseEnter(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.SizeAll;
        }

        private void imgPrintingPreview_MouseLeave(object sender, MouseEventArgs e)
        {
            Cursor = null;
        }

        /// <summary>
        /// The mouse is captured so the release is seen even when it happens off the image.
        /// </summary>
        private void imgPrintingPreview_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_pointDragStart = e.GetPosition(this);
            ((UIElement)sender).CaptureMouse();
        }

        /// <summary>
        /// The image moves by the drag distance when released, turned from preview pixels into
        /// whole table mm; moveImage drops a move that would leave the table.
        /// </summary>
        private void imgPrintingPreview_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            UIElement image = (UIElement)sender;
            // A release without a press on the image is no drag.
            if (!image.IsMouseCaptured)
                return;

            image.ReleaseMouseCapture();
            Vector drag = e.GetPosition(this) - m_pointDragStart;
            moveImage((int)(drag.X * m_nTableWidth / TABLE_UI_WIDTH), (int)(drag.Y * m_nTableHeight / TABLE_UI_HEIGHT));
        }

        private void setMeasureUI(int nMeasure)
        {
            if (nMeasure == 0)
            {// mm
                labelLeftMarginMeasure.Content = "mm";
                labelTopMarginMeasure.Content = "mm";
                labelLeftMargin.Content = m_nMarginLeft;
                labelTopMargin.Content = m_nMarginTop;
                labelWidthMeasure.Content = "mm";
                labelHeightMeasure.Content = "mm";
                labelWidth.Content = m_nImageWidth;
                labelHeight.Content = m_nImageHeight;

            }
            else if (nMeasure == 1)
            {// 인치
                labelLeftMarginMeasure.Content = "Inch";
                labelTopMarginMeasure.Content = "Inch";
                // There are 25.4 mm per inch. For example, 50 mm shows as "1.97".
                string inchMarginLeft = string.Format("{0:f2}", m_nMarginLeft / PrintJobProcessor.INCH);
                string inchMarginTop = string.Format("{0:f2}", m_nMarginTop / PrintJobProcessor.INCH);
                labelLeftMargin.Content = inchMarginLeft;
                labelTopMargin.Content = inchMarginTop;
                labelWidthMeasure.Content = "Inch";
                labelHeightMeasure.Content = "Inch";
                labelWidth.Content = string.Format("{0:f2}", m_nImageWidth / PrintJobProcessor.INCH);
                labelHeight.Content = string.Format("{0:f2}", m_nImageHeight / PrintJobProcessor.INCH);
            }

            setTableGrid();
        }

        /// <summary>
        /// The radio buttons change only for 0 and 1, but any index is still stored in the
        /// settings.
        /// </summary>
        private void getMeasure(int nIndex)
        {
            switch (nIndex)
            {
                case 0:
                    radio_measure_mm.IsChecked = true;
                    radio_measure_inch.IsChecked = false;
                    break;

                case 1:
                    radio_measure_mm.IsChecked = false;
                    radio_measure_inch.IsChecked = true;
                    break;
            }
            m_setting.Measure = nIndex;
        }

        private void setMeasure(int nIndex)
        {
            m_setting.Measure = nIndex;
        }

        private void btn_open_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.ShowNewFolderButton = false;
            dialog.SelectedPath = m_strCurrentImageDir;

            System.Windows.Forms.DialogResult result = dialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                m_strCurrentImageDir = dialog.SelectedPath;
                // The folder is saved to settings before the list reloads, so it survives a
                // restart.
                m_setting.LastOpenFolder = m_strCurrentImageDir;
                m_setting.saveSetting();
                setFolderList(0);
            }
        }

        private void btn_refresh_Click(object sender, RoutedEventArgs e)
        {
            setFolderList(0);
        }

        private void btn_clear_Click(object sender, RoutedEventArgs e)
        {
            deleteDataFiles();
        }

        private void btn_chart_Click(object sender, RoutedEventArgs e)
        {
            m_strCurrentImageDir = m_strDefaultChartFolder;
            setFolderList(0);
        }

        private void btn_last_folder_Click(object sender, RoutedEventArgs e)
        {
            // An empty stored path is skipped. The Exists check keeps a removed folder from being
            // listed.
            if(m_setting.LastOpenFolder.Length > 0)
            {
                DirectoryInfo di = new DirectoryInfo(m_setting.LastOpenFolder);
                if(di.Exists == true)
                {
                    m_strCurrentImageDir = m_setting.LastOpenFolder;
                    setFolderList(0);
                }
            }
        }

        /// <summary>
        /// Lists the jobs of the current image folder, laid out like the direct print folder: a
        /// preview "job_Preview.png" beside a folder "job" holding "job.xml" and "job_K.bmp" and so
        /// on. A preview whose XML is missing or unreadable is left out. The list is ordered by
        /// m_nOrder, and row nIndex is selected afterwards.
        /// </summary>
        private void setFolderList(int nIndex)
        {
            List<ImageData> folderList = new List<ImageData>();
            label_path.Content = m_strCurrentImageDir;

            // No folder yet ("") or one that is gone leaves the list empty; Directory.Exists
            // does not throw on an empty path as new DirectoryInfo("") does.
            if (Directory.Exists(m_strCurrentImageDir))
            {
                foreach (FileInfo info in new DirectoryInfo(m_strCurrentImageDir).GetFiles("*_Preview.*"))
                {
                    // "job_Preview.png" gives "job\job", the start of "job\job.xml" and "job\job_K.bmp".
                    string strName = info.Name.Substring(0, info.Name.LastIndexOf("_"));
                    string strFile = info.DirectoryName + "\\" + strName + "\\" + strName;
                    ImageInfo xmlinfo = m_xmlParser.DirectPrintimageInfoParse(strFile + ".xml");
                    if (xmlinfo == null)
                        continue;

                    // Total bytes of the channel bitmaps, shown in KB or MB as for direct print.
                    double dSize = 0;
                    foreach (string ch in xmlinfo.ChannelColors)
                    {
                        FileInfo bmpInfo = new FileInfo(strFile + "_" + ch + ".bmp");
                        if (bmpInfo.Exists)
                            dSize += bmpInfo.Length;
                    }
                    string strSize = dSize.ToString("#,#") + "B";
                    if (dSize > 1024.0 * 1024.0)
                        strSize = (dSize / 1024.0 / 1024.0).ToString("#,#") + "MB";
                    else if (dSize > 1024.0)
                        strSize = (dSize / 1024.0).ToString("#,#") + "KB";

                    // The C dpi pair is used when both are set, otherwise the W pair.
                    bool isColorDpi = xmlinfo.XCDpi != 0 && xmlinfo.YCDpi != 0;
                    int nXDpi = isColorDpi ? xmlinfo.XCDpi : xmlinfo.XWDpi;
                    int nYDpi = isColorDpi ? xmlinfo.YCDpi : xmlinfo.YWDpi;

                    folderList.Add(new ImageData()
                    {
                        Image = info.FullName,
                        Name = info.Name,
                        Size = strSize,
                        SizeByte = dSize,
                        Date = string.Format("{0:yyyy.MM.dd HH:mm:ss}", info.LastWriteTime),
                        // The direct print index: 600 x 600 is 0, 600 x 2400 is 3, 1200 x 600 is 4.
                        Resolution = (nXDpi / 600 - 1) * 4 + nYDpi / 600 - 1,
                        ResolutionText = nXDpi.ToString() + " X " + nYDpi.ToString(),
                        Grayscale = xmlinfo.BitPerPixel.ToString(),
                        ImageInformation = xmlinfo,
                    });
                }
            }

            switch (m_nOrder)
            {
                case ORDER_NAME_ASC: folderList.Sort(new NameAscOrderingClass()); break;
                case ORDER_NAME_DESC: folderList.Sort(new NameDescOrderingClass()); break;
                case ORDER_RESOLUTION_ASC: folderList.Sort(new ResolutionAscOrderingClass()); break;
                case ORDER_RESOLUTION_DESC: folderList.Sort(new ResolutionDescOrderingClass()); break;
                case ORDER_DATE_ASC: folderList.Sort(new DateAscOrderingClass()); break;
                case ORDER_DATE_DESC: folderList.Sort(new DateDescOrderingClass()); break;
            }

            listview_folder.ItemsSource = folderList;
            // An index past the end leaves nothing selected.
            listview_folder.SelectedIndex = nIndex;
        }

        /// <summary>
        /// The chosen image is drawn on the table preview at margin 0, scaled like the margins, and
        /// its size in mm is kept for the margin limits. With no row chosen the preview is empty.
        /// </summary>
        private void listview_folder_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_nCurrentFolderListIndex = listview_folder.SelectedIndex;
            if (m_nCurrentFolderListIndex < 0)
            {
                imgPrintingPreview.Source = null;
                return;
            }

            ImageData data = listview_folder.SelectedItem as ImageData;
            getImageSize(data.ImageInformation, out m_nImageWidth, out m_nImageHeight);
            imgPrintingPreview.Source = loadPreviewImage(data.Image);
            imgPrintingPreview.Width = m_nImageWidth * TABLE_UI_WIDTH / m_nTableWidth;
            imgPrintingPreview.Height = m_nImageHeight * TABLE_UI_HEIGHT / m_nTableHeight;

            m_nMarginLeft = 0;
            m_nMarginTop = 0;
            setImagePosition(0, 0);
            setMarginUI(0, 0);
            setMeasureUI(m_nCurrentMeasureIndex);
        }

        /// <summary>
        /// The list grows or shrinks only when setFolderList fills it again; it then starts at
        /// the top, where the selected first row is.
        /// </summary>
        private void listview_folder_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.ExtentHeightChange != 0)
            {
                ((ScrollViewer)e.OriginalSource).ScrollToTop();
            }
        }

        /// <summary>
        /// Image size in whole mm from its pixels and dpi, e.g. 1200 pixels at 600 dpi give 50 mm.
        /// The C dpi pair is used when both are set, otherwise the W pair.
        /// </summary>
        private void getImageSize(ImageInfo info, out int nWidth, out int nHeight)
        {
            bool isColorDpi = info.XCDpi != 0 && info.YCDpi != 0;
            nWidth = (int)(info.Xpixel * PrintJobProcessor.INCH / (isColorDpi ? info.XCDpi : info.XWDpi));
            nHeight = (int)(info.Ypixel * PrintJobProcessor.INCH / (isColorDpi ? info.YCDpi : info.YWDpi));
        }

        private void btn_add_joblist_Click(object sender, RoutedEventArgs e)
        {
            // Jobs are added only when the processor is idle or has finished loading the image.
            // Any other status ignores the click without a message.
            if (m_printJobProcessor.getStatus() == PrintJobProcessor.PRINT_STATUS.PRINT_STATUS_STOP ||
                m_printJobProcessor.getStatus() == PrintJobProcessor.PRINT_STATUS.PRINT_STATUS_LOAD_IMAGE_COMPLETE)
            {
                // A negative index means no folder is selected, and nothing is done.
                if (m_nCurrentFolderListIndex >= 0)
                {
                    var folderList = listview_folder.ItemsSource as List<ImageData>;
                    Console.WriteLine("btn_add_joblist_Click - " + folderList[m_nCurrentFolderListIndex].Name);

                    foreach (var channel in folderList[m_nCurrentFolderListIndex].ImageInformation.ChannelColors)
                    {
                        string strImagePath = folderList[m_nCurrentFolderListIndex].Image;
                        // The path must hold a dot, at least 8 characters before its extension and
                        // a backslash, or Substring/Remove throw. Example:
                        // "C:\abc\Data\img-Preview.png" gives "C:\abc\Data\img-Preview" here.
                        string strImagePathWithoutExtension = strImagePath.Substring(0, strImagePath.LastIndexOf("."));
                        // This assumes the file name ends in the 8-character "-Preview". The
                        // example becomes "C:\abc\Data\img".
                        strImagePathWithoutExtension = strImagePathWithoutExtension.Remove(strImagePathWithoutExtension.Length - 8, 8); // "-Preview" 제거

                        string strLast; // "-Preview" 제거 후 마지막 패스 ex) imageName
                        // The cut starts at the backslash, so strLast keeps it, e.g. "\img".
                        strLast = strImagePathWithoutExtension.Substring(strImagePathWithoutExtension.LastIndexOf("\\"));

                        string strProcessedImagePath = strImagePathWithoutExtension + strLast; // "-Preview" 제거 후 경로 ex) abc/Data/imageName
                        // Example: "C:\abc\Data\img\img" plus channel "C" gives
                        // "C:\abc\Data\img\img_C.bmp".
                        string strChannelImagePath = strProcessedImagePath + "_" + channel + ".bmp";
                        FileInfo channelImageFile = new FileInfo(strChannelImagePath);
                        // The first missing channel file stops the whole add, so no job is queued
                        // for a partial set.
                        if (channelImageFile.Exists == false)
                        {
                            messagePopup("Alert", "There is an error with the image file. Please check the file.");
                            return;
                        }
                    }

                    // This works on a clone, so the per-job margins and settings do not alter the
                    // entry in the folder list.
                    ImageData data = folderList[m_nCurrentFolderListIndex].Clone();
                    data.LeftMargin = m_nMarginLeft;
                    data.TopMargin = m_nMarginTop;
                    data.PrintDirection = combobox_direction.Text;
                    data.PrintMode = "All";
                    // int.Parse throws if the copy label does not hold a plain integer.
                    data.Copy = int.Parse(label_copy.Content.ToString());
                    data.LayerWhite = 0;
                    data.LayerColor = 0;
                    // These strings come from the labels, so they are in the displayed unit: whole
                    // mm or inches with two decimals.
                    data.LeftMarginString = labelLeftMargin.Content.ToString();
                    data.TopMarginString = labelTopMargin.Content.ToString();
                    data.IsDirectPrint = false;
                    
                    Console.WriteLine("data.SizeByte = " + data.SizeByte.ToString());
                    if (data.ImageInformation.ChannelNum < 10 &&
                        (data.PrintMode.Contains("Layer") == true))
                    {
                        messagePopup("Alert", "You cannot select the layer mode for white media images.");
                    }
                    else
                    {
                        addJobList(data);                       
                    }
                }
                else
                {
                    // 선택된 폴더가 없습니다.
                }
            }
        }
    }
}
