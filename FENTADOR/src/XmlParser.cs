/*
 * Loads an XML file from a path and copies its device, image, channel, print mode and, in one
 * variant, job settings into an ImageInfo. Each parse method opens its own XmlDocument, so calls
 * share no state except the fixed color order list, which both full parsers use to sort channel
 * names into a set sequence. imageInfoParse and DirectPrintimageInfoParse walk every info element
 * and overwrite the same ImageInfo, so with several info elements the last one's values remain.
 * imageInfoParse lets load and parse exceptions escape, while DirectPrintimageInfoParse returns
 * null on any exception and fills in job defaults when job_info is absent.
 */
namespace FENTADOR
{
	using System;
	using System.Linq;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Windows;
	using System.Xml;

	public class XmlParser
	{
		/// <summary>
		/// Only writes to the console the non-empty inner text of every info, device_info, x_c_dpi
		/// and x_h_dpi element, in document order; the ImageInfo it returns is the freshly
		/// constructed one, with none of its properties set here.
		/// </summary>
		public ImageInfo imageInfoParse2(string strXml)
		{
			ImageInfo imageInfo = new ImageInfo();
			XmlDocument doc = new XmlDocument();
			doc.Load(strXml);
			XmlNodeList deviceList, imageInfoList;

			XmlNodeList list = doc.GetElementsByTagName("info");
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].InnerText.Length > 0)
				{
					Console.WriteLine("list " + list[i].InnerText);
				}
			}

			deviceList = doc.GetElementsByTagName("device_info");
			for (int i = 0; i < deviceList.Count; i++)
			{
				if (deviceList[i].InnerText.Length > 0)
				{
					Console.WriteLine("list2 " + deviceList[i].InnerText);
				}
			}

			imageInfoList = doc.GetElementsByTagName("x_c_dpi");
			for (int i = 0; i < imageInfoList.Count; i++)
			{
				if (imageInfoList[i].InnerText.Length > 0)
				{
					Console.WriteLine("list3 " + imageInfoList[i].InnerText);
				}
			}

			imageInfoList = doc.GetElementsByTagName("x_h_dpi");
			for (int i = 0; i < imageInfoList.Count; i++)
			{
				if (imageInfoList[i].InnerText.Length > 0)
				{
					Console.WriteLine("list4 " + imageInfoList[i].InnerText);
				}
			}

			return imageInfo;
		}

		/// <summary>
		/// Fixed slot order for channel names: a name's index here is its position in the ten-slot
		/// array built by both full parsers, so only these ten names can be placed.
		/// </summary>
		private List<string> m_colorOrder = new List<string> { "O", "G", "K", "C", "M", "Y", "W1", "W2", "W3", "W4" };

		public ImageInfo imageInfoParse(string strXml)
		{
			ImageInfo imageInfo = new ImageInfo();
			XmlDocument doc = new XmlDocument();
			// 파일 불러오기.
			doc.Load(strXml);
			// tag 엘리멘트의 각 값들을 불러옴.
			XmlNodeList list = doc.GetElementsByTagName("info");

			// Child lookup by indexer gives null when an element is missing, so a missing required
			// element such as image_info or x_pixel ends in an exception from InnerText or
			// int.Parse, which this method does not catch.
			foreach (XmlNode node in list)
			{
				// Device info.
				imageInfo.RipVersion = node["device_info"]["rip_version"].InnerText;
				imageInfo.PrinterID = node["device_info"]["printer_id"].InnerText;

				Console.WriteLine("imageInfo.RipVersion = " + imageInfo.RipVersion);
				Console.WriteLine("imageInfo.PrinterID = " + imageInfo.PrinterID);

				// Image info.
				imageInfo.FileName = node["image_info"]["file_name"].InnerText;
				imageInfo.FileDate = node["image_info"]["file_date"].InnerText;
				imageInfo.Xpixel = int.Parse(node["image_info"]["x_pixel"].InnerText);
				imageInfo.Ypixel = int.Parse(node["image_info"]["y_pixel"].InnerText);
				imageInfo.BitPerPixel = int.Parse(node["image_info"]["bit_per_pixel"].InnerText);

				Console.WriteLine("imageInfo.FileName = " + imageInfo.FileName);
				Console.WriteLine("imageInfo.FileDate = " + imageInfo.FileDate);
				Console.WriteLine("imageInfo.Xpixel = " + imageInfo.Xpixel.ToString());
				Console.WriteLine("imageInfo.Ypixel = " + imageInfo.Ypixel.ToString());
				Console.WriteLine("imageInfo.BitPerPixel = " + imageInfo.BitPerPixel.ToString());

				// Channel info.
				// https://ittutorial.org/how-to-parse-xml-files-using-c/
				imageInfo.ChannelNum = int.Parse(node["channel_info"]["channel_num"].InnerText);
				Console.WriteLine("imageInfo.ChannelNum = " + imageInfo.ChannelNum.ToString());
				string[] channelSlots = new string[10];
				// GetElementsByTagName runs on the whole document, not on this info node, so every
				// channel element in the file is collected on each pass.
				XmlNodeList nodeChannelList = doc.GetElementsByTagName("channel");
				foreach (XmlNode channelNode in nodeChannelList)
				{
					Console.WriteLine("Channel = " + channelNode.InnerText);
					// Each name goes to its color-order slot, so the list comes out in that order
					// whatever the file order: for channels Y, K, O the slots are 5, 2 and 0,
					// giving O, K, Y. A name given twice fills one slot, and a name not in the
					// list gives index -1, so the array access throws.
					int idx = m_colorOrder.IndexOf(channelNode.InnerText);
					channelSlots[idx] = channelNode.InnerText;
				}
				// OfType<string> skips the null slots that no channel filled, so the list holds
				// only the names found, already in slot order.
				imageInfo.ChannelColors = channelSlots.OfType<string>().ToList();

				// Print mode.
				imageInfo.MultiLayer = int.Parse(node["print_mode"]["multi_layer"].InnerText);

				// The four dpi elements are optional: when one is absent its property keeps the
				// value ImageInfo starts with, and the console lines below print that value.
				if (node["print_mode"]["x_c_dpi"] != null)
				{
					imageInfo.XCDpi = int.Parse(node["print_mode"]["x_c_dpi"].InnerText);
				}

				if (node["print_mode"]["y_c_dpi"] != null)
				{
					imageInfo.YCDpi = int.Parse(node["print_mode"]["y_c_dpi"].InnerText);
				}

				if (node["print_mode"]["x_w_dpi"] != null)
				{
					imageInfo.XWDpi = int.Parse(node["print_mode"]["x_w_dpi"].InnerText);
				}

				if (node["print_mode"]["y_w_dpi"] != null)
				{
					imageInfo.YWDpi = int.Parse(node["print_mode"]["y_w_dpi"].InnerText);
				}

				Console.WriteLine("imageInfo.MultiLayer = " + imageInfo.MultiLayer.ToString());
				Console.WriteLine("imageInfo.XCDpi = " + imageInfo.XCDpi.ToString());
				Console.WriteLine("imageInfo.YCDpi = " + imageInfo.YCDpi.ToString());
				Console.WriteLine("imageInfo.XWDpi = " + imageInfo.XWDpi.ToString());
				Console.WriteLine("imageInfo.YWDpi = " + imageInfo.YWDpi.ToString());
			}

			return imageInfo;
		}

		/// <summary>
		/// RIP(go-3500)용
		/// </summary>
		/// <param name="strXml"></param>
		/// <returns></returns>
		public ImageInfo DirectPrintimageInfoParse(string strXml)
		{
			// Any exception from loading, a missing element or a failed parse reaches the catch
			// below, which returns null instead of a partly filled ImageInfo.
			try
			{
				ImageInfo imageInfo = new ImageInfo();
				XmlDocument doc = new XmlDocument();
				// 파일 불러오기.
				doc.Load(strXml);
				// tag 엘리멘트의 각 값들을 불러옴.
				XmlNodeList list = doc.GetElementsByTagName("info");

				foreach (XmlNode node in list)
				{
					// Device info.
					imageInfo.RipVersion = node["device_info"]["rip_version"].InnerText;
					imageInfo.PrinterID = node["device_info"]["printer_id"].InnerText;

					Console.WriteLine("imageInfo.RipVersion = " + imageInfo.RipVersion);
					Console.WriteLine("imageInfo.PrinterID = " + imageInfo.PrinterID);

					// Image info.
					imageInfo.FileName = node["image_info"]["file_name"].InnerText;
					imageInfo.FileDate = node["image_info"]["file_date"].InnerText;
					imageInfo.Xpixel = int.Parse(node["image_info"]["x_pixel"].InnerText);
					imageInfo.Ypixel = int.Parse(node["image_info"]["y_pixel"].InnerText);
					imageInfo.BitPerPixel = int.Parse(node["image_info"]["bit_per_pixel"].InnerText);

					// Channel info.
					// https://ittutorial.org/how-to-parse-xml-files-using-c/
					imageInfo.ChannelNum = int.Parse(node["channel_info"]["channel_num"].InnerText);
					string[] channelSlots = new string[10];
					XmlNodeList nodeChannelList = doc.GetElementsByTagName("channel");
					foreach (XmlNode channelNode in nodeChannelList)
					{
						int idx = m_colorOrder.IndexOf(channelNode.InnerText);
						channelSlots[idx] = channelNode.InnerText;
					}
					imageInfo.ChannelColors = channelSlots.OfType<string>().ToList();

					// Print mode.
					imageInfo.MultiLayer = int.Parse(node["print_mode"]["multi_layer"].InnerText);

					if (node["print_mode"]["x_c_dpi"] != null)
					{
						imageInfo.XCDpi = int.Parse(node["print_mode"]["x_c_dpi"].InnerText);
					}

					if (node["print_mode"]["y_c_dpi"] != null)
					{
						imageInfo.YCDpi = int.Parse(node["print_mode"]["y_c_dpi"].InnerText);
					}

					if (node["print_mode"]["x_w_dpi"] != null)
					{
						imageInfo.XWDpi = int.Parse(node["print_mode"]["x_w_dpi"].InnerText);
					}

					if (node["print_mode"]["y_w_dpi"] != null)
					{
						imageInfo.YWDpi = int.Parse(node["print_mode"]["y_w_dpi"].InnerText);
					}

					// Without a job_info element the else branch sets fixed job defaults; with
					// one, every child read below must be present.
					if (node["job_info"] != null)
					{
						imageInfo.Direction = node["job_info"]["direction"].InnerText;
						// Any direction text containing Bi, for example Bi Fast, is reduced to
						// exactly Bi, while other values are kept as written.
						if (imageInfo.Direction.Contains("Bi"))
							imageInfo.Direction = "Bi";

						imageInfo.Table = node["job_info"]["table"].InnerText;
						imageInfo.Mode = node["job_info"]["mode"].InnerText;

						// The margins are read with a dot decimal separator, whatever the culture.
						imageInfo.LeftMargin = float.Parse(node["job_info"]["left_margin"].InnerText, CultureInfo.InvariantCulture);
						imageInfo.TopMargin = float.Parse(node["job_info"]["top_margin"].InnerText, CultureInfo.InvariantCulture);
						imageInfo.Measure = node["job_info"]["measure"].InnerText;

						// Layer counts and copy count use int.Parse with the current culture,
						// unlike the margins.
						imageInfo.LayerC = int.Parse(node["job_info"]["layer_c"].InnerText);
						imageInfo.LayerW = int.Parse(node["job_info"]["layer_w"].InnerText);
						imageInfo.Copy = int.Parse(node["job_info"]["copy"].InnerText);
					}
					else
					{
						imageInfo.Direction = "Uni F";
						imageInfo.Table = "Table1";
						imageInfo.Mode = "All";
						imageInfo.LeftMargin = 0;
						imageInfo.TopMargin = 0;
						imageInfo.Measure = "mm";
						imageInfo.LayerC = 1;
						imageInfo.LayerW = 1;
						imageInfo.Copy = 1;
					}
				}

				return imageInfo;
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
