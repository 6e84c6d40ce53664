/*
 * Appends an error-log block to a comma-separated text file, creating its folder first when it is
 * missing. Each call writes a title line with the entry count, then a column header, then one
 * comma-joined line per ErrorLogData in list order, so repeated calls stack blocks in the same
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Forms;

namespace FENTADOR
{
    public class Log
    {
        public static void saveErrorLog(List<ErrorLogData> errorLogList, string strPath)
        {
            var fileDirectory = System.IO.Path.GetDirectoryName(strPath);
            DirectoryInfo directoryInfo = new DirectoryInfo(fileDirectory);
            if (directoryInfo.Exists == false)
            {
                directoryInfo.Create();
                // Exists on a DirectoryInfo keeps the state read earlier, so a fresh object is
                // made to confirm that the folder now exists before writing.
                directoryInfo = new DirectoryInfo(fileDirectory);
            }

            if (directoryInfo.Exists == true)
            {
                try
                {
                    using (StreamWriter writer = File.AppendText(strPath))
                    {
                        string strData = "Error Log" + " [Total : " + errorLogList.Count.ToString() + "]";
                        writer.WriteLine(strData);
                        strData = "No," + "Date," + "Time," + "Event," + "Printer Status," + "Contents," + "Detail";
                        writer.WriteLine(strData);
                        foreach (ErrorLogData data in errorLogList)
                        {
                            strData = data.No + "," + data.Date + "," + data.Time + "," + data.Event + "," + data.Status + "," + data.Contents + "," + data.Detail;
                            writer.WriteLine(strData);
                        }

                        writer.Close();
                    }
                }
                catch (IOException e)
                {
                    Console.WriteLine(e.Message);
                    System.Windows.MessageBox.Show(e.Message);
                }
            }
        }
    }
}
