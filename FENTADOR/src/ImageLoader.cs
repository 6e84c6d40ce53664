/*
 * Loads the print data for one color channel, one pass at a time, on its own highest-priority
 * thread and hands each pass's bytes to a callback. startImageLoaderThread runs loadImageForPass
 * through ImageLoaderThread. Each pass polls the shared PrintJobProcessor singleton until it is no
 * longer writing data, then calls the callback. It then blocks until another thread calls
 * setPassComplete. setCallback must come before the thread starts, because invoking a null
 * delegate throws.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Drawing;
using System.Diagnostics;
using System.IO;

namespace FENTADOR
{
    /// <summary>
    /// Wraps the loader so that its run method can serve as the ThreadStart target.
    /// </summary>
    class ImageLoaderThread
	{
		ImageLoader m_imageLoader = null;

		public ImageLoaderThread(ImageLoader imageLoader)
		{
			m_imageLoader = imageLoader;
		}

		public void run()
		{
			m_imageLoader.loadImageForPass();
		}
	}

	class ImageLoader
	{
		Thread m_thread;
		public OnDataSet m_callback = null;
		public const int NOZZLES = 32 * 10;
		public string m_strImagePath = null;
		public long m_lLoadImageTime = 0;
		public double m_dUsedNozzle = 0;
		public int m_nPass = 0;
		public int m_nCurrentPass = 0;
		public int m_nPrintPassNum = 0;
		public int m_nImageWidth = 0;
		public int m_nImageHeight = 0;

		/// <summary>
		/// The channel index chooses the file suffix, so channel 1 reads "_C.bmp"; an index outside
		/// 0 to 3 throws in loadImageForPass.
		/// </summary>
		private List<string> m_colorOrder = new List<string> { "K", "C", "M", "Y" };
		private int m_nChannel;
		private System.Drawing.Imaging.BitmapData m_bitmapData = null;
		private Stopwatch m_stopwatch = null;

		private int m_nXpixel;
		private int m_nYpixel;
		private int m_nBpp;
		private int m_nExtendLines;
		private Bitmap m_bitmap = null;
		/// <summary>
		/// setPassComplete sets this from the consumer's thread, and the loader clears it after
		/// each pass so that every pass needs its own signal.
		/// </summary>
		private bool m_isNextAvailable = false;
		private bool m_isOdd = false;
		private bool m_isReset = false;
		private PrintJobProcessor m_printJobProcessor;

		public int m_nXOffset_mm = 0;
		public int m_nHead2Offset = 0;
		public int m_nBiDirectionOffset = 0;

		public ImageLoader(string strImagePath, double dUsedNozzle, int nPass, int nChannel, int nXpixel, int nYpixel, int nBpp, int nExtendLines, int nPassNum, bool isOdd, bool isReset)
		{
			m_strImagePath = strImagePath;
			m_dUsedNozzle = dUsedNozzle;
			m_nPass = nPass;
			m_nChannel = nChannel;
			m_stopwatch = new Stopwatch();
			m_nXpixel = nXpixel;
			m_nYpixel = nYpixel;
			m_nBpp = nBpp;
			m_nExtendLines = nExtendLines;
			m_nPrintPassNum = nPassNum;
			m_isOdd = isOdd;
			m_isReset = isReset;
			// Keeps the processor singleton so that each pass can check whether the processor is
			// still writing data.
			m_printJobProcessor = PrintJobProcessor.getInstance;
		}

		public void setCallback(OnDataSet onDataSetCallback)
		{
			m_callback = onDataSetCallback;
		}

		public void startImageLoaderThread()
		{
			ImageLoaderThread imageLoaderThread = new ImageLoaderThread(this);
			ThreadStart threadStart = new ThreadStart(imageLoaderThread.run);
			m_thread = new Thread(threadStart);
			m_thread.Priority = ThreadPriority.Highest;
			m_thread.Start();
		}

		public void loadImageForPass()
		{
			string strColor = m_colorOrder[m_nChannel];

			// A base path of "job" with channel 2 reads "job_M.bmp".
			string strFilePath = m_strImagePath + "_" + strColor + ".bmp";
			string strDatFilePath;
			BitmapParser bmpParser = new BitmapParser();

			FileInfo fileInfo = new FileInfo(strFilePath);

			bool isExist = false;
			// If the bitmap is missing, every pass is sent as a zero-filled buffer instead of
			// image data.
			if (fileInfo.Exists)
			{
				isExist = true;
				bmpParser.parseBmp(strFilePath);
			}
			Console.WriteLine("#2 - " + m_nXpixel.ToString() + ", " + m_dUsedNozzle.ToString() + ", " + m_nPrintPassNum.ToString());
			// Passes are numbered from 1, so a pass count of 0 or less sends nothing and returns
			// at once.
			for (int i = 1; i <= m_nPrintPassNum; i++)
			{
				m_stopwatch.Reset();
				m_stopwatch.Start();
				// Pass 3 gives "job_3.dat"; this path is only passed on to the callback.
				strDatFilePath = m_strImagePath + "_" + i.ToString() + ".dat";

				Console.WriteLine("#2 - " + m_nXpixel.ToString() + ", " + m_dUsedNozzle.ToString() + ", " + m_nPrintPassNum.ToString());
				int[] passWords = null;
				byte[] passBytes;
				if (isExist)
				{
					// The nozzle count is cast to int, which cuts off any fraction, so 319.7
					// becomes 319.
					passWords = bmpParser.getPassData(m_nBpp, m_nPass, i, (int)m_dUsedNozzle, m_nChannel, m_nExtendLines, m_isOdd);
					Console.WriteLine("image load " + m_nChannel.ToString() + "-" + i.ToString() + " : " + m_stopwatch.ElapsedMilliseconds.ToString());

					passBytes = new byte[passWords.Length * 4];
					// Copies the raw int memory at 4 bytes per int in the machine's native byte
					// order, so an array of 100 ints gives 400 bytes.
					Buffer.BlockCopy(passWords, 0, passBytes, 0, passBytes.Length);
				}
				else
				{
					// Rounds the width up to a multiple of 32 and uses two bits per pixel for 320
					// rows, as a loaded channel does, so 1000 pixels gives 1024 and 320 * 1024 / 4 = 81920 bytes.
					var nBitmapWidth = (int)Math.Ceiling(m_nXpixel / 32.0) * 32;
					int nMemorySize = NOZZLES * nBitmapWidth / 4;
					passBytes = new byte[nMemorySize];
				}
				

				// Polls every 50 ms so that this pass's data is not handed over while the
				// processor is still writing.
				while (m_printJobProcessor.getDataWritingStatus())
				{
					Thread.Sleep(50);
				}
				Console.WriteLine(m_nChannel.ToString()+ " Channel - " + i.ToString() + " Pass");
				m_callback(m_nChannel, i, passBytes, strDatFilePath);
				passBytes = null;
				passWords = null;
				// Drops this pass's buffers and forces a collection, so that large pass arrays are
				// released before the next pass allocates.
				GC.Collect();

				m_stopwatch.Stop();
				Console.WriteLine("image load " + m_nChannel.ToString() + "-" + i.ToString() + " : " + m_stopwatch.ElapsedMilliseconds.ToString());

				// The total covers parsing, the wait for writing status and the callback, but not
				// the wait for pass completion, because the stopwatch stops before that wait.
				m_lLoadImageTime = m_lLoadImageTime + m_stopwatch.ElapsedMilliseconds;

				m_nCurrentPass = i;
				// Blocks this thread until setPassComplete is called, so the loader never runs
				// ahead by more than one pass.
				while (!m_isNextAvailable)
				{
					Thread.Sleep(50);
				}
				Console.WriteLine(strColor + " " + i.ToString() +" Pass done");
				m_isNextAvailable = false;
			}
			Console.WriteLine("image load total : " + m_lLoadImageTime.ToString());
		}

		/// <summary>
		/// Called from outside the loader thread to let loadImageForPass go on to the next pass.
		/// </summary>
		public void setPassComplete()
		{
			m_isNextAvailable = true;
		}

		/// <summary>
		/// Create truncates an existing file and Append adds to its end. Any exception, including a
		/// null array or a bad path, is written to the console and gives false.
		/// </summary>
		public bool ByteArrayToFile(string fileName, byte[] byteArray, bool isAppend = false)
		{
			try
			{
				FileMode fileMode = FileMode.Create;
				if (isAppend)
				{
					fileMode = FileMode.Append;
				}
				using (var fs = new FileStream(fileName, fileMode, FileAccess.Write))
				{
					fs.Write(byteArray, 0, byteArray.Length);
					fs.Close();
					return true;
				}
			}
			catch (Exception exception)
			{
				Console.WriteLine("Exception caught in process: {0}", exception);
				return false;
			}
		}
	}
}
