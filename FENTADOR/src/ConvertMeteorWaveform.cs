/*
 * Reads a head waveform description in one of two text layouts and rewrites it as key=value
 * waveform text returned through an in-memory StreamReader. The first line picks the layout: a
 * Ricoh v4.0 table of segment rows and MN drop lines, or an A147 file of HeadType, Version, then
 * Pulse blocks of GLMask and Seg lines. Both paths gather a rest voltage, drop masks per pulse,
 * pulse boundary times and paired time and voltage point lists, then hand them to
 * convertWaveformDataToStream, the A147 path by way of convertMeteorWaveform. Any other first
 * line, or a Ricoh line without v4.0, yields null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace FENTADOR
{
    class ConvertMeteorWaveform
    {
        /// <summary>
        /// Spaces are stripped from every line before matching, so keys and numbers are compared
        /// without them. Returns null for an empty file or an unknown header; disposing the
        /// returned reader also closes its memory stream.
        /// </summary>
        public StreamReader readMeteorWaveformFile(string strFileName)
        {
            int nLineIndex = 0;

            int nPulseCount = 0;

            string strHeadType = "";
            string strVersion = "";
            List<PulseData> pulseDatas = new List<PulseData>();

            StreamReader resultReader = null;
            
            string strLine;

            using (StreamReader reader = new StreamReader(strFileName))
            {
                if ((strLine = reader.ReadLine()) != null)       // Ricoh 또는 A147이냐를 구분해서 처리한다.
                {
                    strLine = strLine.Replace(" ", "");
                    Console.WriteLine(strLine);

                    if (strLine.IndexOf("Ricoh") > -1)
                    {
                        if (strLine.IndexOf("v4.0") > -1)
                        {
                            float fStartTime = 0;
                            float fStartVoltage = 0;
                            float fEndVoltage = 0;
                            List<int> dropArray = new List<int>();
                            // Drop masks paired one to one with pulse rows, filled after the read
                            // loop.
                            List<int> pulseDropArray = new List<int>();
                            // End time of each row flagged as a pulse, one entry per pulse.
                            List<float> sectionArray = new List<float>();
                            List<float> voltArray = new List<float>();
                            List<float> timeArray = new List<float>();

                            // The time list starts with a 0 entry, and the final voltage appended
                            // after the loop balances it, so both lists end the same length.
                            timeArray.Add(0f);

                            while ((strLine = reader.ReadLine()) != null)
                            {
                                strLine = strLine.Replace(" ", "");
                                Console.WriteLine(strLine);
                                nLineIndex++;

                                if (strLine.Length <= 0)
                                    continue;

                                // Any line containing MN is a drop mask: fields from the third
                                // onward name drops 1 to 8, each setting that bit, and other
                                // values are ignored. Example: MN1,0,2,5 leaves 1,0,2,5 after
                                // Substring(2), and fields 2 and 5 give 4 + 32 = 36.
                                if (strLine.IndexOf("MN") > -1)
                                {
                                    string strIndex = strLine.Substring(2);
                                    string[] parts = strIndex.Split(',');

                                    if (parts.Length < 3)
                                        continue;

                                    int nDrop = 0;
                                    for (int i = 2; i < parts.Length; i++)
                                    {
                                        string strN = parts[i];
                                        switch (strN)
                                        {
                                            case "1": nDrop |= (1 << 1); break;
                                            case "2": nDrop |= (1 << 2); break;
                                            case "3": nDrop |= (1 << 3); break;
                                            case "4": nDrop |= (1 << 4); break;
                                            case "5": nDrop |= (1 << 5); break;
                                            case "6": nDrop |= (1 << 6); break;
                                            case "7": nDrop |= (1 << 7); break;
                                            case "8": nDrop |= (1 << 8); break;
                                        }
                                    }
                                    dropArray.Add(nDrop);
                                    Console.WriteLine("data = " + nDrop.ToString());
                                    continue;
                                }

                                string[] strArray = strLine.Split(',');

                                // A row needs at least six fields: start volt, ramp time, end
                                // volt, duration and pulse flag are the first five, and
                                // float.Parse throws FormatException on a field that is not a
                                // number.
                                if (strArray.Length <= 5)
                                    continue;

                                float fV1 = float.Parse(strArray[0]);
                                float fT = float.Parse(strArray[1]);
                                float fV2 = float.Parse(strArray[2]);
                                float fD = float.Parse(strArray[3]);

                                bool isPulse = strArray[4].CompareTo("0") == 0 ? false : true;

                                // Divides the voltage change by the ramp time; a ramp time of 0 gives
                                // 0, a step. Volts 0 to 20 with a ramp time of 4 gives 5.
                                float fDelta = (fT != 0) ? Math.Abs((fV1 - fV2) / fT) : 0;
                                fDelta = (float)Math.Round(fDelta, 2);
                            
                                // A flat row adds one point at the end of its duration; a ramp
                                // adds a start and an end point, the first at fStartTime + fDelta.
                                // Both move the clock on by the full duration fD.
                                if (fV1 == fV2)         // 유지보다 - 직선으로 그려준다
                                {
                                    voltArray.Add(fV2);
                                    timeArray.Add(fStartTime + fD);
                                }
                                else
                                {
                                    voltArray.Add(fV1);
                                    voltArray.Add(fV2);

                                    timeArray.Add(fStartTime + fDelta);
                                    timeArray.Add(fStartTime + fD);
                                }
                                fStartTime += fD;

                                // Only the first row with a non-zero start voltage sets the rest
                                // voltage; if every start is 0 it stays 0.
                                if (fStartVoltage == 0)
                                {
                                    fStartVoltage = fV1;
                                }
                            
                                fEndVoltage = fV2;
                            
                                if(isPulse)
                                {
                                    // Recorded after this row's duration is added, so each
                                    // boundary is the end time of a pulse row.
                                    sectionArray.Add(fStartTime);

                                    nPulseCount++;
                                }
                            }

                            // copy
                            for (int i = 0; i < sectionArray.Count; i++)
                            {
                                // Takes the first sectionArray.Count masks in file order; fewer MN
                                // lines than pulse rows makes the indexer throw
                                // ArgumentOutOfRangeException, and extra MN lines are dropped.
                                pulseDropArray.Add(dropArray[i]);
                            }

                            voltArray.Add(fEndVoltage);
                            resultReader = convertWaveformDataToStream(fStartVoltage, pulseDropArray, sectionArray, timeArray, voltArray);
                        }
                    }
                    else if(strLine.IndexOf("A147") > -1)
                    {
                        while ((strLine = reader.ReadLine()) != null)
                        {
                            strLine = strLine.Replace(" ", "");
                            Console.WriteLine(strLine);
                            nLineIndex++;

                            // HeadType and then Version are taken in that order; each check
                            // swallows every line until its key appears, so nothing else is parsed
                            // before both are found.
                            if (strHeadType.CompareTo("") == 0)
                            {
                                if (strLine.IndexOf("HeadType") > -1)
                                {
                                    int nStartIndex = strLine.IndexOf('"');
                                    int nEndIndex = strLine.IndexOf('"', nStartIndex + 1);

                                    strHeadType = strLine.Substring(nStartIndex, nEndIndex - nStartIndex);
                                    Console.WriteLine("strHeadType = " + strHeadType);
                                }
                                continue;
                            }

                            if (strVersion.CompareTo("") == 0)
                            {
                                if (strLine.IndexOf("Version") > -1)
                                {
                                    int nStartIndex = strLine.IndexOf('=');
                                    strVersion = strLine.Substring(nStartIndex + 1);
                                    Console.WriteLine("strVersion = " + strVersion);
                                }
                                continue;
                            }

                            // Any line containing Pulse opens a new pulse, and GLMask and Seg
                            // lines apply to the latest one, so either appearing before any Pulse
                            // line indexes -1 and throws.
                            if (strLine.IndexOf("Pulse") > -1)
                            {
                                nPulseCount++;
                                PulseData pulseData = new PulseData();
                                pulseData.segDatas = new List<List<float>>();

                                pulseDatas.Add(pulseData);
                                continue;
                            }

                            if(strLine.IndexOf("GLMask") > -1)
                            {
                                int nStartIndex = strLine.IndexOf('=');

                                var pulseData = pulseDatas[nPulseCount - 1];
                                // Keeps the text after '=', cut at the first ';' when that is past
                                // index 0. Example: GLMask=1F;x gives 1F.
                                pulseData.strGLMask = strLine.Substring(nStartIndex + 1);

                                int idx = pulseData.strGLMask.IndexOf(";");

                                if (idx > 0)
                                    pulseData.strGLMask = pulseData.strGLMask.Substring(0, idx);

                                // The element is written back after the mask is set, so the update
                                // holds even if PulseData is a value type; the Seg branch needs no
                                // write-back because segDatas is a shared list object.
                                pulseDatas[nPulseCount - 1] = pulseData;
                                Console.WriteLine("strGLMask = " + pulseDatas[nPulseCount - 1].strGLMask);
                                continue;
                            }

                            if(strLine.IndexOf("Seg") > -1)
                            {
                                int nStartIndex = strLine.IndexOf('=');

                                var pulseData = pulseDatas[nPulseCount - 1];

                                var segValues = new List<float>();
                                // Each comma field after '=' must parse as a float;
                                // convertMeteorWaveform reads the first four as start volt, ramp
                                // time, end volt and duration.
                                string strData = strLine.Substring(nStartIndex + 1);
                                string[] dataArray = strData.Split(',');

                                foreach (string str in dataArray)
                                {
                                    segValues.Add(float.Parse(str));
                                    Console.WriteLine("data = " + str);
                                }

                                pulseData.segDatas.Add(segValues);
                            }
                        }

                        resultReader = convertMeteorWaveform(pulseDatas);
                    }
                }
            }

            return resultReader;
        }

        /// <summary>
        /// Flattens the pulse blocks into point lists: each segment adds its start volt at the
        /// current time and its end volt fDelta later, then the clock moves on by the hold time fD.
        /// Needs at least one pulse with a first segment, and every segment must have four values.
        /// Example: segment 0,4,20,10 from time 0 gives points (0, 0) and (5, 20), and the clock
        /// ends at 15.
        /// </summary>
        public StreamReader convertMeteorWaveform(List<PulseData> pulseDatas)
        {
            float fStartTime = 0;
            float fStartVoltage = pulseDatas[0].segDatas[0][0];
            float fEndVoltage = 0;

            List<int> dropArray = new List<int>();
            List<float> sectionArray = new List<float>();
            List<float> voltArray = new List<float>();
            List<float> timeArray = new List<float>();
                
            for(int nPulseCount = 0; nPulseCount < pulseDatas.Count; nPulseCount++)     // 펄스별 루프
            {
                Console.WriteLine("nPulseCount = " + nPulseCount.ToString());
                PulseData pulseData = pulseDatas[nPulseCount];
                // GLMask is parsed as hexadecimal, so 1F becomes 31.
                int nDrop = Convert.ToInt32(pulseData.strGLMask, 16);
                Console.WriteLine("nDropt = " + nDrop.ToString());

                dropArray.Add(nDrop);

                // Boundaries are the start time of every pulse after the first, plus the final
                // time added after the loop, giving one section per pulse.
                if (nPulseCount > 0)
                {
                    sectionArray.Add(fStartTime);
                    Console.WriteLine("section = " + fStartTime.ToString());
                }

                for(int nSegCount = 0; nSegCount < pulseData.segDatas.Count; nSegCount++)       // 펄스별 세그먼트 갯수 루프
                {
                    Console.WriteLine("nSegCount = " + nSegCount.ToString());
                    var segData = pulseData.segDatas[nSegCount];
                    
                    float fV1 = segData[0];
                    float fT = segData[1];
                    float fV2 = segData[2];
                    float fD = segData[3];
                    float fDelta = 0;

                    if (fT != 0)
                    {
                        fDelta = Math.Abs((fV1 - fV2) / fT);
                        fDelta = (float)Math.Round(fDelta, 2);
                    }

                    voltArray.Add(fV1);
                    voltArray.Add(fV2);
                    fEndVoltage = fV2;

                    Console.WriteLine("fStartVoltage = " + fV1.ToString());
                    Console.WriteLine("fEndVoltage = " + fV2.ToString());

                    timeArray.Add(fStartTime);
                    Console.WriteLine("time1 = " + fStartTime.ToString());
                    fStartTime += fDelta;
                    timeArray.Add(fStartTime);
                    Console.WriteLine("time2 = " + fStartTime.ToString());
                    fStartTime += fD;
                }
            }

            // The closing point repeats the last end volt at the final time so the last hold is
            // drawn; both lists end with two entries per segment plus one.
            voltArray.Add(fEndVoltage);
            timeArray.Add(fStartTime);
            sectionArray.Add(fStartTime);

            return convertWaveformDataToStream(fStartVoltage, dropArray, sectionArray, timeArray, voltArray);
        }

        /// <summary>
        /// Writes a header of ; lines, then wrestvolt, wdropt, wsection, wtime and wvolt, each a
        /// comma-separated list on its own CRLF line with no trailing newline. Numbers come from
        /// ToString in the current culture. The text is ASCII-encoded into a MemoryStream, and the
        /// StreamReader wrapping it starts at position 0.
        /// </summary>
        private StreamReader convertWaveformDataToStream(float fFirstVoltage,
            List<int> droptList, List<float> sectionList, List<float> timeList, List<float> voltList)
        {
            string strData = ";==============================";
            strData += "\r\n;        Waveform file";
            strData += "\r\n;==============================";
            strData += "\r\nwrestvolt=" + fFirstVoltage.ToString();
            strData += "\r\nwdropt=";
            for (int i = 0; i < droptList.Count; i++)
            {
                if (i > 0)
                    strData += ",";
                strData += droptList[i].ToString();
            }
            strData += "\r\nwsection=";
            for (int i = 0; i < sectionList.Count; i++)
            {
                if (i > 0)
                    strData += ",";
                strData += sectionList[i].ToString();
            }
            strData += "\r\nwtime=";
            for (int i = 0; i < timeList.Count; i++)
            {
                if (i > 0)
                    strData += ",";
                strData += timeList[i].ToString();
            }
            strData += "\r\nwvolt=";
            for (int i = 0; i < voltList.Count; i++)
            {
                if (i > 0)
                    strData += ",";
                strData += voltList[i].ToString();
            }

            byte[] byteArray = Encoding.ASCII.GetBytes(strData);
            MemoryStream stream = new MemoryStream(byteArray);
            StreamReader resultStreamReader = new StreamReader(stream);

            return resultStreamReader;
        }
    }
}
