/*
 * Keeps one shared set of printer and UI settings in memory and saves a subset of them as child
 * elements of a Setting root in Setting.xml. loadSetting reads that file back by element name.
 * When the file is absent, initialize fills in defaults and writes them out through saveSetting.
 * The socket server reloads this object on each image-name command to pick up DirectPrintPath, so
 * edits to the file take effect on the next job.
 */
using System;
using System.IO;
using System.Xml;

namespace DirectPrintReceiver
{
    class Setting
    {
        static Setting instance;

        /// <summary>
        /// Lazily creates the one instance on first read, and every later read returns that same
        /// object. Its properties stay at their type defaults until initialize or loadSetting runs:
        /// for example, SpitCount is 0 and DirectPrintPath is null.
        /// </summary>
        public static Setting getInstance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Setting();
                }
                return instance;
            }
        }

        public int Measure { get; set; }
        public int Language { get; set; }
        public string LastMaintenance { get; set; }
        /// <summary>
        /// Not written by saveSetting; loadSetting forces it to 0 after reading the file.
        /// </summary>
        public uint HeadDisable { get; set; }

        /// <summary>
        /// dataEnable, motionEnable and headTest get defaults in initialize but are not among the
        /// elements saveSetting writes, so loading a file leaves them at whatever value they
        /// already held.
        /// </summary>
        public bool dataEnable { get; set; }
        public bool motionEnable { get; set; }
        public bool headTest { get; set; }

        public string LastOpenFolder { get; set; }
        public string LastOpenWaveformO { get; set; }
        public string LastOpenWaveformG { get; set; }
        public string LastOpenWaveformK { get; set; }
        public string LastOpenWaveformC { get; set; }
        public string LastOpenWaveformM { get; set; }
        public string LastOpenWaveformY { get; set; }
        public string LastOpenWaveformW { get; set; }

        public int SpitCount { get; set; }
        public int SpitFrequency { get; set; }
        public int SpitInterval { get; set; }

        public bool AutoInit { get; set; }

        public bool Halogen { get; set; }
        public int HalogenLimit { get; set; }
        public bool HalogenEnable { get; set; }

        public int X600Velocity { get; set; }
        public int X1200Velocity { get; set; }

        public string DirectPrintPath { get; set; }

        /// <summary>
        /// Resets the saved settings to defaults and immediately overwrites Setting.xml with them,
        /// so calling it discards any values saved earlier.
        /// </summary>
        public void initialize()
        {
            Measure = 0;
            Language = 0;
            LastMaintenance = "";
            HeadDisable = 0;

            dataEnable = true;
            motionEnable = true;
            headTest = false;

            LastOpenFolder = "";
            LastOpenWaveformO = "";
            LastOpenWaveformG = "";
            LastOpenWaveformK = "";
            LastOpenWaveformC = "";
            LastOpenWaveformM = "";
            LastOpenWaveformY = "";
            LastOpenWaveformW = "";

            SpitCount = 1000;
            SpitFrequency = 4000;
            SpitInterval = 3;

            AutoInit = true;

            Halogen = false;
            HalogenLimit = 250;
            HalogenEnable = false;

            // The default folder already ends in a backslash, the same form loadSetting enforces
            // for a value read from the file.
            DirectPrintPath = @"c:\direct\";
            saveSetting();
        }

        /// <summary>
        /// Builds the document from scratch on each call, with one child element per saved
        /// property, and replaces Setting.xml as a whole. Numbers and bools are written with
        /// ToString and read back by loadSetting with int.Parse and bool.Parse.
        /// </summary>
        public void saveSetting()
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlNode rootNode = xmlDoc.CreateElement("Setting");
            xmlDoc.AppendChild(rootNode);

            XmlNode node = xmlDoc.CreateElement("measure");
            node.InnerText = Measure.ToString();
            rootNode.AppendChild(node);

            node = xmlDoc.CreateElement("language");
            node.InnerText = Language.ToString();
            rootNode.AppendChild(node);

            node = xmlDoc.CreateElement("last_maintenance");
            node.InnerText = LastMaintenance;
            rootNode.AppendChild(node);

            node = xmlDoc.CreateElement("last_open_folder");
            node.InnerText = LastOpenFolder;
            rootNode.AppendChild(node);

            node = xmlDoc.CreateElement("last_open_waveform_o");
            node.InnerText = LastOpenWaveformO;
            rootNode.AppendChild(node);

            node = xmlDoc.CreateElement("last_open_waveform_g");
            node.InnerText = LastOpenWaveformG;
            rootNode.AppendChild(node);

            node = xmlDoc.CreateElement("last_open_waveform_k");
            node.InnerText = LastOpenWaveformK;
            rootNode.AppendChild(node);

            node = xmlDoc.CreateElement("last_open_waveform_c");
            node.InnerText = LastOpenWaveformC;
            rootNode.AppendChild(node);

            node = xmlDoc.CreateElement("last_open_waveform_m");
            node.InnerText = LastOpenWaveformM;
            rootNode.AppendChild(node);

            node = xmlDoc.CreateElement("last_open_waveform_y");
            node.InnerText = LastOpenWaveformY;
            rootNode.AppendChild(node);

            node = xmlDoc.CreateElement("last_open_waveform_w");
            node.InnerText = LastOpenWaveformW;
            rootNode.AppendChild(node);

            node = xmlDoc.CreateElement("spit_count");
            node.InnerText = SpitCount.ToString();
            rootNode.AppendChild(node);

            node = xmlDoc.CreateElement("spit_frequency");
            node.InnerText = SpitFrequency.ToString();
            rootNode.AppendChild(node);

            node = xmlDoc.CreateElement("spit_interval");
            node.InnerText = SpitInterval.ToString();
            rootNode.AppendChild(node);

            node = xmlDoc.CreateElement("auto_init");
            // bool.ToString writes True or False, which bool.Parse accepts when the file is
            // loaded.
            node.InnerText = AutoInit.ToString();
            rootNode.AppendChild(node);

            node = xmlDoc.CreateElement("halogen");
            node.InnerText = Halogen.ToString();
            rootNode.AppendChild(node);

            node = xmlDoc.CreateElement("halogen_limit");
            node.InnerText = HalogenLimit.ToString();
            rootNode.AppendChild(node);

            node = xmlDoc.CreateElement("direct_print_path");
            node.InnerText = DirectPrintPath;
            rootNode.AppendChild(node);

            node = xmlDoc.CreateElement("bi_offset");
            node.InnerText = Measure.ToString();
            rootNode.AppendChild(node);

            // A relative name, so the file is resolved against the process's current working
            // directory, not necessarily the executable's folder.
            xmlDoc.Save("Setting.xml");

        }

        /// <summary>
        /// Reads Setting.xml if it exists and assigns each recognised element to its property. A
        /// property whose element is missing keeps its current value, so a partial file mixes file
        /// values with whatever the object already held.
        /// </summary>
        public void loadSetting()
        {
            XmlDocument xmlDoc = new XmlDocument();
            string strFilePath = "Setting.xml";

            Console.WriteLine("strFilePath = " + strFilePath);

            FileInfo fileModel = new FileInfo(strFilePath);
            // A missing file is the only case that falls back to defaults. A file that is present
            // but malformed makes Load or one of the Parse calls throw out of this method.
            if (fileModel.Exists)
            {
                xmlDoc.Load(strFilePath);
                XmlNode xnRoot = xmlDoc.SelectSingleNode("Setting");

                // Walks only the direct children of the root, so their order in the file does not
                // matter. If an element is repeated, its last value wins.
                foreach (XmlNode xn in xnRoot)
                {
                    Console.WriteLine(xn.Name);
                    Console.WriteLine(xn.InnerText);

                    string strInnerText = xn.InnerText.ToString();
                    string strName = xn.Name;

                    switch (strName)
                    {
                        // int.Parse throws FormatException on empty or non-numeric text, for
                        // example an empty measure element.
                        case "measure": Measure = int.Parse(strInnerText); break;
                        case "language": Language = int.Parse(strInnerText); break;
                        case "last_maintenance": LastMaintenance = strInnerText; break;
                        case "last_open_folder": LastOpenFolder = strInnerText; break;
                        case "last_open_waveform_o": LastOpenWaveformO = strInnerText; break;
                        case "last_open_waveform_g": LastOpenWaveformG = strInnerText; break;
                        case "last_open_waveform_k": LastOpenWaveformK = strInnerText; break;
                        case "last_open_waveform_c": LastOpenWaveformC = strInnerText; break;
                        case "last_open_waveform_m": LastOpenWaveformM = strInnerText; break;
                        case "last_open_waveform_y": LastOpenWaveformY = strInnerText; break;
                        case "last_open_waveform_w": LastOpenWaveformW = strInnerText; break;
                        case "spit_count": SpitCount = int.Parse(strInnerText); break;
                        case "spit_frequency": SpitFrequency = int.Parse(strInnerText); break;
                        case "spit_interval": SpitInterval = int.Parse(strInnerText); break;
                        case "auto_init": AutoInit = bool.Parse(strInnerText); break;
                        case "halogen": Halogen = bool.Parse(strInnerText); break;
                        case "halogen_limit": HalogenLimit = int.Parse(strInnerText); break;
                        case "direct_print_path":
                            {
                                DirectPrintPath = strInnerText;
                                // Ensures a trailing backslash so callers can append a folder name
                                // directly: d:\jobs becomes d:\jobs\, while d:\jobs\ is kept as it
                                // is.
                                if (DirectPrintPath[DirectPrintPath.Length - 1].CompareTo('\\') != 0)
                                {
                                    DirectPrintPath = DirectPrintPath + "\\";
                                }
                                break;
                            }
                        // Element names not listed above are skipped without error.
                        default: break;
                    }
                }

                // HeadDisable is not stored in the file, so every successful load clears it to 0.
                HeadDisable = 0;
            }
            else
            {
                // initialize both fills in defaults and writes them, so the first run creates
                // Setting.xml.
                initialize();
            }
        }
    }
}
