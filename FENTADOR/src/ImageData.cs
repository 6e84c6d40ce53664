/*
 * Describes one queued print image for display and printing, as text fields for showing it and
 * numeric fields for using it. ImageData carries the queue entry: names, margins, resolution, copy
 * count, order, layers and print status. It links to an ImageInfo that holds the parsed image
 * header, pixel layout, DPI and print settings. Clone makes a field-by-field copy so an entry can
 * be duplicated without re-reading the source.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace FENTADOR
{
    public class ImageData
    {
        
        public string Image { get; set; }
        public string Name { get; set; }
        public string Size { get; set; }
        public double SizeByte { get; set; }
        public string Date { get; set; }
        /// <summary>
        /// The margins exist twice, as ints here and as strings in LeftMarginString and
        /// TopMarginString, and nothing here keeps the two in step.
        /// </summary>
        public int LeftMargin { get; set; }
        public int TopMargin { get; set; }
        public string ResolutionText { get; set; }
        public int Resolution { get; set; }
        public string Grayscale { get; set; }
        public int Copy { get; set; }

        public int Order { get; set; }
        public string OrderString { get; set; }
        public int Index { get; set; }
        public string BackGround { get; set; }
        public string Table { get; set; }
        public string PrintDirection { get; set; }
        public string PrintMode { get; set; }
        public int LayerWhite { get; set; }
        public int LayerColor { get; set; }
        public string OrderFrom { get; set; }

        /// <summary>
        /// This is a reference to a shared ImageInfo object, so changes made through one ImageData
        /// show through every clone that shares it.
        /// </summary>
        public ImageInfo ImageInformation { get; set; }

        public int PrintStatus { get; set; }

        public string LeftMarginString { get; set; }
        public string TopMarginString { get; set; }

        public bool IsDirectPrint { get; set; }

        /// <summary>
        /// Makes a shallow copy, because strings are immutable and value fields copy by value. The
        /// clone still points at the same ImageInformation object, including its ChannelColors
        /// list.
        /// </summary>
        public ImageData Clone()
        {
            ImageData clone = new ImageData();
            clone.Image = this.Image;
            clone.Name = this.Name;
            clone.Size = this.Size;
            clone.SizeByte = this.SizeByte;
            clone.Date = this.Date ;
            clone.LeftMargin = this.LeftMargin;
            clone.TopMargin = this.TopMargin;
            clone.Resolution = this.Resolution;
            clone.ResolutionText = this.ResolutionText;
            clone.Grayscale = this.Grayscale;
            clone.Copy = this.Copy;
            clone.Order = this.Order;
            clone.OrderString = this.OrderString;
            clone.Index = this.Index;
            clone.BackGround = this.BackGround;
            clone.Table = this.Table;
            clone.PrintDirection = this.PrintDirection;
            clone.PrintMode = this.PrintMode;
            clone.LayerWhite = this.LayerWhite;
            clone.LayerColor = this.LayerColor;
            clone.OrderFrom = this.OrderFrom;
            clone.ImageInformation = this.ImageInformation;
            clone.PrintStatus = this.PrintStatus;
            clone.LeftMarginString = this.LeftMarginString;
            clone.TopMarginString = this.TopMarginString;
            clone.IsDirectPrint = this.IsDirectPrint;
            return clone;
        }

    }

    /// <summary>
    /// A plain holder for the image metadata that ImageData.ImageInformation points to, with no
    /// parsing or checks of its own.
    /// </summary>
    public class ImageInfo
    {
        //헤더
        public string RipVersion { get; set; }
        public string PrinterID { get; set; }
        public string FileName { get; set; }
        public string FileDate { get; set; }

        //데이터 정보
        public int Xpixel { get; set; }
        public int Ypixel { get; set; }
        public int BitPerPixel { get; set; }
        public int ChannelNum { get; set; }
        /// <summary>
        /// This is null until assigned, so callers must set it before reading it or counting
        /// colors.
        /// </summary>
        public List<string> ChannelColors { get; set; }
        public int MultiLayer { get; set; } 

        //프린트 정보
        public int XCDpi { get; set; }
        public int YCDpi { get; set; }
        public int XWDpi { get; set; }
        public int YWDpi { get; set; }

        public string Direction { get; set; }
        public string Table { get; set; }
        public string Mode { get; set; }

        /// <summary>
        /// These are floats, unlike the int margins on ImageData, so any move between the two drops
        /// the fraction.
        /// </summary>
        public float LeftMargin { get; set; }
        public float TopMargin { get; set; }

        //기타
        public string Measure { get; set; }
        public int LayerC { get; set; }
        public int LayerW { get; set; }
        public int Copy { get; set; }
               
    }
}
