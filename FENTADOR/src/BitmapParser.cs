/*
 * Loads a whole BMP file into memory, reads its header fields, and cuts out one print pass of rows
 * as packed 32-bit words for a nozzle head. parseBmp must run first: it fills the byte array, file
 * size, pixel offset, width, height and reverse flag that both pass methods read. For each pass,
 * the pass count, current pass and nozzle count decide which image row feeds which nozzle slot,
 * and slots whose rows fall outside the image stay zero. getPassData keeps all slots of a 16-pixel
 * column side by side at 2 bits per pixel, while getPassData2 spreads slots over four planes in
 * 2-bit fields.
 */
using System;
using System.IO;

namespace FENTADOR
{
    class BitmapParser
    {
        /// <summary>
        /// Whole file contents, filled by parseBmp and sliced one row at a time by the pass
        /// methods.
        /// </summary>
        byte[] m_nDataArray;
        /// <summary>
        /// True when the first palette entry is zero; the pass methods then invert every source
        /// byte with XOR 0xFF before packing.
        /// </summary>
        bool m_isReverse;

        int m_nFileSize = 0;
        /// <summary>
        /// Read from bytes 10-13, the pixel data offset in the BMP file header; rows of a
        /// negative-height image are counted forward from here.
        /// </summary>
        int m_nHeaderSize = 0;
        int m_nWidth = 0;
        /// <summary>
        /// Signed: a positive value selects rows counted back from the end of the file, a negative
        /// one rows counted forward from the pixel offset; the pass methods use its absolute value
        /// as the row count.
        /// </summary>
        int m_nHeight = 0;
        int m_nBpp = 0;
        int m_nPallete1 = 0;
        int m_nPallete2 = 0;

        public void parseBmp(string strPath)
        {
            // This stream is used only for its length; getDataArray opens its own stream on the
            // same path.
            using (FileStream fileStream = File.Open(strPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                m_nDataArray = getDataArray(strPath, 0, (int)fileStream.Length);

            // Each field is assembled little-endian from the standard BMP headers: size at byte 2,
            // pixel offset at 10, width at 18, height at 22, two-byte bit count at 28, then the
            // first two 4-byte palette entries at 54 and 58, which sit there when the info header
            // is 40 bytes. A file shorter than 62 bytes throws IndexOutOfRangeException here.
            m_nFileSize = 0;
            m_nFileSize |= (m_nDataArray[5] << 24);
            m_nFileSize |= (m_nDataArray[4] << 16);
            m_nFileSize |= (m_nDataArray[3] << 8);
            m_nFileSize |= (m_nDataArray[2]);
            m_nHeaderSize = 0;
            m_nHeaderSize |= (m_nDataArray[13] << 24);
            m_nHeaderSize |= (m_nDataArray[12] << 16);
            m_nHeaderSize |= (m_nDataArray[11] << 8);
            m_nHeaderSize |= (m_nDataArray[10]);
            m_nWidth = 0;
            m_nWidth |= (m_nDataArray[21] << 24);
            m_nWidth |= (m_nDataArray[20] << 16);
            m_nWidth |= (m_nDataArray[19] << 8);
            m_nWidth |= (m_nDataArray[18]);
            m_nHeight = 0;
            m_nHeight |= (m_nDataArray[25] << 24);
            m_nHeight |= (m_nDataArray[24] << 16);
            m_nHeight |= (m_nDataArray[23] << 8);
            m_nHeight |= (m_nDataArray[22]);
            m_nBpp = 0;
            m_nBpp |= (m_nDataArray[29] << 8);
            m_nBpp |= (m_nDataArray[28]);
            m_nPallete1 = 0;
            m_nPallete1 |= (m_nDataArray[57] << 24);
            m_nPallete1 |= (m_nDataArray[56] << 16);
            m_nPallete1 |= (m_nDataArray[55] << 8);
            m_nPallete1 |= (m_nDataArray[54]);
            m_nPallete2 = 0;
            m_nPallete2 |= (m_nDataArray[61] << 24);
            m_nPallete2 |= (m_nDataArray[60] << 16);
            m_nPallete2 |= (m_nDataArray[59] << 8);
            m_nPallete2 |= (m_nDataArray[58]);

            Console.WriteLine("m_nFileSize = " + m_nFileSize.ToString());
            Console.WriteLine("m_nHeaderSize = " + m_nHeaderSize.ToString());
            Console.WriteLine("m_nWidth = " + m_nWidth.ToString());
            Console.WriteLine("m_nHeight = " + m_nHeight.ToString());
            Console.WriteLine("m_nBpp = " + m_nBpp.ToString());
            Console.WriteLine("m_nPallete1 = " + m_nPallete1.ToString());
            Console.WriteLine("m_nPallete2 = " + m_nPallete2.ToString());

            // The whole 4-byte entry is compared, reserved byte included, so only an entry with
            // every byte zero sets the reverse flag.
            if(m_nPallete1 == 0)      // 팔레트 RGB = 000000 - 팔레트가 반대로
            {
                m_isReverse = true;
            }
            else                      // 팔레트 RGB = FFFFFF - 팔레트 정상
            {
                m_isReverse = false;
            }
        }

        /// <summary>
        /// Opens the file again and fills a new array of nLength bytes starting at array index
        /// nStartOffset, looping because Stream.Read may return fewer bytes than asked. A 0 return
        /// ends the loop early and leaves the rest of the array zero.
        /// </summary>
        private byte[] getDataArray(string strPath, int nStartOffset, int nLength)
        {
            using (FileStream stream = File.Open(strPath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                byte[] data = new byte[nLength];
                int nOffset = nStartOffset;
                int nNumBytesToRead = nLength;

                while (nNumBytesToRead > 0)
                {
                    Console.WriteLine("numBytesToRead = " + nNumBytesToRead.ToString());
                    int n = stream.Read(data, nOffset, nNumBytesToRead);

                    Console.WriteLine(strPath + " - n = " + n.ToString());

                    if (n == 0)
                        break;

                    nOffset += n;
                    nNumBytesToRead -= n;
                }

                nLength = data.Length;

                return data;
            }
        }

        /// <summary>
        /// Builds one pass for nUsedNozzles nozzles, where nozzle slot k takes image row
        /// nStartIndex + k * nPass. Each row is packed 16 pixels per int at 2 bits per pixel, and
        /// the int at 320 * nIdx + slot holds pixels 16 * nIdx to 16 * nIdx + 15 of that slot's
        /// row. Rows above the image or past its last row leave their slots zero.
        /// </summary>
        public int[] getPassData(int nBpp, int nPass, int nCurrentPass, int nUsedNozzles, int plane, int nExtendLines, bool isOdd)
        {
            Console.WriteLine("getPassData() - nExtendLines = " + nExtendLines.ToString());

            // Row bytes before padding. Example: width 100 at 1 bpp gives ceil(12.5) = 13, and the
            // rounding below makes 16, matching BMP rows aligned to 4 bytes.
            double dSrcStride = Math.Ceiling((double)(((m_nWidth) / 8D) * nBpp));

            int nWidthWords = (m_nWidth + 31) >> 5; // to get lexel count, by dividing 8 and ceil to word(4 bytes), we shift 5, 
            int nOutWords = nWidthWords * 2;

            // Each of the nOutWords columns reserves 320 ints, one per line slot, so slot numbers
            // run 0 to 319. Width 100 gives 4 words, 8 columns and 2560 ints.
            int nIsize = nOutWords * 160 * 2;
            Console.WriteLine("isize = " + nIsize.ToString());
            int[] pdata = new int[nIsize];

            if (pdata == null)
            {
                return null;
            }

            int nsrcstrideBytes = (int)dSrcStride;
            if(nsrcstrideBytes % 4 != 0)
            {
                nsrcstrideBytes += 4 - (nsrcstrideBytes % 4);
            }

            // Scratch buffer reused for every row; Array.Copy overwrites it in full each time.
            byte[] srcarr = new byte[nsrcstrideBytes];

            int nInterval = nUsedNozzles;
            // Example: 4 passes of 100 nozzles give nTopIndex -300, so pass 1 starts at row -300
            // and pass 2 at -200; each later pass moves the window down by one nozzle count of
            // rows.
            int nTopIndex = ((nPass - 1) * nInterval) * -1;
            int nStartIndex = nTopIndex + nInterval * (nCurrentPass - 1);            // get current line index 

            // On passes where isOdd is false the window moves up by nExtendLines more rows.
            if (!isOdd)
                nStartIndex -= nExtendLines;

            Console.WriteLine("nUsedNozzles = " + nUsedNozzles.ToString());
            Console.WriteLine("nInterval = " + nInterval.ToString());
            Console.WriteLine("nTopIndex = " + nTopIndex.ToString());
            Console.WriteLine("nStartIndex = " + nStartIndex.ToString());
            Console.WriteLine("srcstrideBytes = " + nsrcstrideBytes.ToString());

            int nLineCount = 0;
            // The loop runs exactly nUsedNozzles times and nLineCount rises even for skipped rows,
            // so a slot stays tied to its nozzle whatever rows are out of range. With start -300
            // and step 4, slots 0 to 74 fall above the image and stay zero, and slot 75 reads row
            // 0.
            for (int nIndex = nStartIndex; nIndex < nStartIndex + (nUsedNozzles * nPass); nIndex+=nPass, nLineCount++)
            {
                if (nIndex < 0 || (nIndex >= Math.Abs(m_nHeight)))       // inch height check
                    continue;

                if (nLineCount >= nUsedNozzles)      // nozzle count check
                {
                    Console.WriteLine("nLineCount >= nUsedNozzles");
                    continue;
                }

                int nSourceLineOffset = 0;

                // With a positive height, row 0 is the last row stored, counted back from the file
                // size, which places it right if nothing follows the pixel data. Example: size
                // 1062 and stride 16 put row 0 at 1046 and row 1 at 1030.
                if(m_nHeight > 0)        // top-bottom - (Bitmap size + 1) - (No.   * width) 
                {
                    nSourceLineOffset = m_nFileSize - (nsrcstrideBytes * (nIndex + 1));
                }
                else if(m_nHeight < 0)   // bottom-top - header size + No. * width
                {
                    nSourceLineOffset = m_nHeaderSize + (nsrcstrideBytes * nIndex);
                }

                // For positive heights the offset shrinks as rows advance, so once it falls before
                // the pixel data no later row can land back inside it.
                if (nSourceLineOffset < (m_nHeaderSize - 1))     // header check
                    break;

                Array.Copy(m_nDataArray, nSourceLineOffset, srcarr, 0, nsrcstrideBytes);

                if(nBpp == 1)
                {
                    int nOutStride = 320;
                    for (int j = 0; j < nsrcstrideBytes; j += 2)
                    {
                        // Each pair of source bytes, 16 pixels, becomes one output int.
                        int nIdx = j >> 1; int data = 0;

                        byte b1 = srcarr[j];
                        byte b2 = srcarr[j + 1];

                        if (m_isReverse)
                        {
                            b1 = (byte)(b1 ^ 0xFF);
                            b2 = (byte)(b2 ^ 0xFF);
                        }

                        byte dt1 = b1;
                        // Spreads a nibble's 4 bits to bits 6, 4, 2 and 0, so each pixel lands in
                        // the low bit of its 2-bit pair. Example: nibble 1011 gives 01 00 01 01,
                        // which is 0x45.
                        dt1 >>= 4; dt1 = (byte)(((dt1 << 3) & 0x40) | ((dt1 << 2) & 0x10) | ((dt1 << 1) & 0x04) | (dt1 & 0x01));

                        byte dt2 = b1;
                        dt2 &= 0x0F; dt2 = (byte)(((dt2 << 3) & 0x40) | ((dt2 << 2) & 0x10) | ((dt2 << 1) & 0x04) | (dt2 & 0x01));

                        byte dt3 = b2;
                        dt3 >>= 4; dt3 = (byte)(((dt3 << 3) & 0x40) | ((dt3 << 2) & 0x10) | ((dt3 << 1) & 0x04) | (dt3 & 0x01));

                        byte dt4 = b2;
                        dt4 &= 0x0F; dt4 = (byte)(((dt4 << 3) & 0x40) | ((dt4 << 2) & 0x10) | ((dt4 << 1) & 0x04) | (dt4 & 0x01));

                        // The leftmost pixel goes to the top bits, so pixel order runs from bit 31
                        // down to bit 0.
                        data |= (dt1 << 24);
                        data |= (dt2 << 16);
                        data |= (dt3 << 8);
                        data |= dt4;

                        // nX is the pixel count up to the end of this byte pair. Pixels past the
                        // image width are cleared, 2 output bits each.
                        int nX = (j + 2) << 3;

                        if (nX > m_nWidth)
                        {
                            int nClearBitCount = (nX - m_nWidth) * 2;

                            // The mask is built as a long so shifts of 32 or more give 0 after the
                            // cast, where an int shift count would wrap. Width 10 at pair j = 0
                            // gives nX 16 and clears the low 12 bits; at j = 2 nX is 32 and the
                            // 44-bit shift clears the whole int.
                            data &= (int)(-1L << nClearBitCount);
                        }
                        // All line slots of one 16-pixel column are adjacent; columns sit 320 ints
                        // apart.
                        pdata[nOutStride * nIdx + nLineCount] = data;
                    }
                }
                else if(nBpp == 2)
                {
                    int nOutStride = 320;
                    for (int j = 0; j < nsrcstrideBytes; j += 4)
                    {
                        int nIdx = j >> 2; int data = 0;

                        byte b1 = srcarr[j];
                        byte b2 = srcarr[j + 1];
                        byte b3 = srcarr[j + 2];
                        byte b4 = srcarr[j + 3];

                        if (m_isReverse)
                        {
                            b1 = (byte)(b1 ^ 0xFF);
                            b2 = (byte)(b2 ^ 0xFF);
                            b3 = (byte)(b3 ^ 0xFF);
                            b4 = (byte)(b4 ^ 0xFF);
                        }

                        // Four source bytes already hold 16 pixels at 2 bits each, so they are
                        // packed big-endian into one int with no bit spreading and no width
                        // masking.
                        data |= (b1 << 24);
                        data |= (b2 << 16);
                        data |= (b3 << 8);
                        data |= (b4);

                        pdata[nOutStride * nIdx + nLineCount] = data;
                    }
                }
            }

            Console.WriteLine("nLineCount = " + nLineCount.ToString());
            return pdata;
        }

        /// <summary>
        /// Variant layout. Lines are split into 4 quarter planes by line number mod 4. Each group
        /// of 4 lines packs into 2-bit slots, with 16 slots per word and 10 words per pixel column in
        /// each plane.
        /// </summary>
        public int[] getPassData2(int nBpp, int nPass, int nCurrentPass, int nUsedNozzles, int plane, int nExtendLines, bool isOdd)
        {
            int nOutOffset = 0;
            double dSrcStride = Math.Ceiling((double)(((m_nWidth) / 8D) * nBpp));

            // A depth of 3 is sized as 4 bits per pixel, but only 1 and 2 bpp rows are packed
            // below, so other depths return an array of zeros.
            int nBitsPerPixel = (nBpp == 3) ? 4 : nBpp;
            int nOutWords = (m_nWidth * nBitsPerPixel + 31) >> 5;
            if (nBpp == 1)
                nOutWords *= 2;

            // 640 ints per output word, a quarter of the array for each of four line planes.
            // Example: width 100 at 1 bpp gives 4 words, doubled to 8, so 5120 ints with planes
            // 1280 apart.
            int nIsize = nOutWords * 640;
            Console.WriteLine("isize = " + nIsize.ToString());
            int[] pdata = new int[nIsize];

            if (pdata == null)
            {
                return null;
            }

            int nsrcstrideBytes = (int)dSrcStride;
            if (nsrcstrideBytes % 4 != 0)
            {
                nsrcstrideBytes += 4 - (nsrcstrideBytes % 4);
            }

            // Sized from the output word count rather than the row stride; for width 100 at 1 bpp
            // it is 4 * 8 * 32 = 1024 bytes, of which the 16-byte padded row fills the start.
            byte[] srcarr = new byte[4 * nOutWords * (32 / nBitsPerPixel)];

            int nInterval = nUsedNozzles;
            int nTopIndex = ((nPass - 1) * nInterval) * -1;
            int nStartIndex = nTopIndex + nInterval * (nCurrentPass - 1);            // get current line index 

            if (!isOdd)
                nStartIndex -= nExtendLines;

            Console.WriteLine("nUsedNozzles = " + nUsedNozzles.ToString());
            Console.WriteLine("nInterval = " + nInterval.ToString());
            Console.WriteLine("nTopIndex = " + nTopIndex.ToString());
            Console.WriteLine("nStartIndex = " + nStartIndex.ToString());
            Console.WriteLine("srcstrideBytes = " + nsrcstrideBytes.ToString());

            int nLineCount = 0;
            for (int nIndex = nStartIndex; nIndex < nStartIndex + (nUsedNozzles * nPass); nIndex += nPass, nLineCount++)
            {
                if (nIndex < 0 || (nIndex >= Math.Abs(m_nHeight)))       // inch height check
                    continue;

                if (nLineCount >= nUsedNozzles)      // nozzle count check
                {
                    Console.WriteLine("nLineCount >= nUsedNozzles");
                    continue;
                }

                int nSourceLineOffset = 0;

                if (m_nHeight > 0)        // top-bottom - (Bitmap size + 1) - (No.   * width) 
                {
                    nSourceLineOffset = m_nFileSize - (nsrcstrideBytes * (nIndex + 1));
                }
                else if (m_nHeight < 0)   // bottom-top - header size + No. * width
                {
                    nSourceLineOffset = m_nHeaderSize + (nsrcstrideBytes * nIndex);
                }

                if (nSourceLineOffset < (m_nHeaderSize - 1))     // header check
                    break;

                Array.Copy(m_nDataArray, nSourceLineOffset, srcarr, 0, nsrcstrideBytes);

                if (nBpp == 1)
                {
                    // A line slot maps to plane = slot mod 4, group = slot / 4, word = group / 16
                    // and 2-bit field = group mod 16. Example: slot 70 gives plane 2, group 17,
                    // word 1, field 1 and so shift 28.
                    int nGroup = nLineCount >> 2;
                    nOutOffset = (nLineCount & 3) * (nIsize >> 2);
                    int nWordIndex = nGroup >> 4;
                    int nSlot = nGroup & 15;
                    // Ten words per pixel column in each plane hold 160 groups, 640 line slots in
                    // all.
                    int nOutStride = 10;

                    for (int j = 0; j < nsrcstrideBytes; j++)
                    {
                        int nX = j << 3;
                        int nShift = (15 - nSlot) * 2;

                        byte b = srcarr[j];
                        if (m_isReverse)
                            b = (byte)(b ^ 0xFF);

                        for (int nBit = 0; nBit < 8; nBit++)
                        {
                            int nValue = (b >> (7 - nBit)) & 0x01;
                            // Index = plane offset + 10 * pixel + word, and |= lets lines in
                            // different fields share one int, relying on the new array starting at
                            // zero. Example: slot 70, pixel 5 at width 100 gives 2560 + 50 + 1 =
                            // 2611.
                            pdata[nOutOffset + nOutStride * (nX + nBit) + nWordIndex] |= nValue << nShift;
                        }
                    }
                }
                else if (nBpp == 2)
                {
                    int nGroup = nLineCount >> 2;
                    nOutOffset = (nLineCount & 3) * (nIsize >> 2);
                    int nWordIndex = nGroup >> 4;
                    int nSlot = nGroup & 15;
                    int nOutStride = 10;

                    for (int j = 0; j < nsrcstrideBytes; j++)
                    {
                        int nX = j << 2;
                        int nShift = (15 - nSlot) * 2;

                        byte b = srcarr[j];
                        if (m_isReverse)
                            b = (byte)(b ^ 0xFF);

                        for (int nPixel = 0; nPixel < 4; nPixel++)
                        {
                            // Pixels are read from the top bit pair down, so the byte's first
                            // pixel is bits 7-6, and its full 2-bit value fills the field.
                            int nValue = (b >> (6 - nPixel * 2)) & 0x03;
                            pdata[nOutOffset + nOutStride * (nX + nPixel) + nWordIndex] |= nValue << nShift;
                        }
                    }
                }
            }

            return pdata;
        }

        /// <summary>
        /// Weights the bytes at offset + 2, + 1 and + 0 by 0.3, 0.59 and 0.11, red, green and blue
        /// in BMP's BGR byte order; the weights sum to 1, so the result stays within 0 to 255.
        /// </summary>
        private byte ArgbToGrey(byte[] image, int offset)
        {
            return (byte)((image[offset + 2] * 0.3) + (image[offset + 1] * 0.59) + (image[offset] * 0.11));
        }
    }
}
