/*
 * Keeps application settings in one shared object and round-trips part of them through
 * Setting.xml, a path relative to the process's current directory. loadSetting reads the file when
 * it exists, assigns each known element to its property, ignores the rest, and then resets the
 * unsaved flags and spit values. When the file is missing it calls initialize, which sets defaults
 * and writes a new file through saveSetting. saveSetting rebuilds the whole document from the
 * current properties and overwrites the file, so any element it does not write is lost.
 */
using System;
using System.IO;
using System.Xml;

namespace FENTADOR
{
    class Setting
    {
        private static Setting instance;

        /// <summary>
        /// Created on first read with every property at its type default (0, false or null) until
        /// initialize or loadSetting runs.
        /// </summary>
        public static Setting getInstance
        {
            get
            {
                if(instance == null)
                {
                    instance = new Setting();
                }

                return instance;
            }
        }

        /// <summary>
        /// The settings dialog stores 0 or 1 in Measure and Language; other numbers in the file
        /// load unchanged.
        /// </summary>
        public int Measure { get; set; }
        public int Language { get; set; }

        public String LastMaintenance { get; set; }

        /// <summary>
        /// Not written by saveSetting, and loadSetting sets it to 0, so every load leaves it at 0.
        /// </summary>
        public UInt32 HeadDisable { get; set; }

        /// <summary>
        /// These flags, the spit count, frequency and interval, TopSensor and SlowMode are not
        /// saved; a load sets the flags and the spit values to the defaults of initialize.
        /// </summary>
        public Boolean dataEnable { get; set; }
        public Boolean motionEnable { get; set; }
        public Boolean headTest { get; set; }

        /// <summary>
        /// The path strings default to empty in initialize and are saved and loaded as plain
        /// element text.
        /// </summary>
        public String LastOpenFolder { get; set; }
        public String LastOpenWaveformK { get; set; }
        public String LastOpenWaveformC { get; set; }
        public String LastOpenWaveformM { get; set; }
        public String LastOpenWaveformY { get; set; }
        public String LastOpenWaveformW { get; set; }
        
        public int SpitCount { get; set; }
        public int SpitFrequency { get; set; }
        public int SpitInterval { get; set; }
        public float SpitTime { get; set; }
        /// <summary>
        /// TopSensor is set by neither initialize nor loadSetting, so it keeps its last assigned
        /// value, false on a new instance.
        /// </summary>
        public Boolean TopSensor { get; set; }
        public String DirectPrintPath { get; set; }
        public Boolean SlowMode { get; set; }
        public Boolean AutoInit { get; set; }
        public Boolean AutoCleaning { get; set; }
        public float PreSpitTime { get; set; }
        public int AutoCleaningInterval { get; set; }
        public bool Hidden { get; set; }

        /// <summary>
        /// Sets defaults and saves at once, so calling it replaces any existing Setting.xml with
        /// these values.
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

            LastOpenWaveformK = "";
            LastOpenWaveformC = "";
            LastOpenWaveformM = "";
            LastOpenWaveformY = "";
            LastOpenWaveformW = "";
            
            SpitCount = 20;
            SpitFrequency = 10000;
            SpitInterval = 12;
            SpitTime = 3;
            DirectPrintPath = "c:\\direct\\";

            SlowMode = false;

            AutoInit = true;
            AutoCleaning = true;
            AutoCleaningInterval = 60;
            Hidden = false;
            PreSpitTime = 2;

            saveSetting();
        }

        /// <summary>
        /// Writes elements in a fixed order under a Setting root; numbers go through ToString in
        /// the current culture and booleans as True or False. Save throws if the file cannot be
        /// written.
        /// </summary>
        public void saveSetting() {
            XmlDocument xDoc = new XmlDocument();
            XmlNode xroot = xDoc.CreateElement("Setting");
            xDoc.AppendChild(xroot);

            XmlNode xnodeMeasure = xDoc.CreateElement("measure");
            xnodeMeasure.InnerText = Measure.ToString();
            xroot.AppendChild(xnodeMeasure);

            XmlNode xnodeLanguage = xDoc.CreateElement("language");
            xnodeLanguage.InnerText = Language.ToString();
            xroot.AppendChild(xnodeLanguage);

            XmlNode xnodeMaintenance = xDoc.CreateElement("last_maintenance");
            xnodeMaintenance.InnerText = LastMaintenance;
            xroot.AppendChild(xnodeMaintenance);

            XmlNode xnodeLastFolder = xDoc.CreateElement("last_open_folder");
            xnodeLastFolder.InnerText = LastOpenFolder;
            xroot.AppendChild(xnodeLastFolder);

            XmlNode xnodeOpenWaveformK = xDoc.CreateElement("last_open_waveform_k");
            xnodeOpenWaveformK.InnerText = LastOpenWaveformK;
            xroot.AppendChild(xnodeOpenWaveformK);

            XmlNode xnodeOpenWaveformC = xDoc.CreateElement("last_open_waveform_c");
            xnodeOpenWaveformC.InnerText = LastOpenWaveformC;
            xroot.AppendChild(xnodeOpenWaveformC);

            XmlNode xnodeOpenWaveformM = xDoc.CreateElement("last_open_waveform_m");
            xnodeOpenWaveformM.InnerText = LastOpenWaveformM;
            xroot.AppendChild(xnodeOpenWaveformM);

            XmlNode xnodeOpenWaveformY = xDoc.CreateElement("last_open_waveform_y");
            xnodeOpenWaveformY.InnerText = LastOpenWaveformY;
            xroot.AppendChild(xnodeOpenWaveformY);

            XmlNode xnodeOpenWaveformW = xDoc.CreateElement("last_open_waveform_w");
            xnodeOpenWaveformW.InnerText = LastOpenWaveformW;
            xroot.AppendChild(xnodeOpenWaveformW);

            XmlNode xnodeDirectPrintPath = xDoc.CreateElement("direct_print_path");
            xnodeDirectPrintPath.InnerText = DirectPrintPath;
            xroot.AppendChild(xnodeDirectPrintPath);

            XmlNode xnodeAutoInit = xDoc.CreateElement("auto_init");
            xnodeAutoInit.InnerText = AutoInit.ToString();
            xroot.AppendChild(xnodeAutoInit);

            XmlNode xnodeAutoCleaning = xDoc.CreateElement("auto_cleaning");
            xnodeAutoCleaning.InnerText = AutoCleaning.ToString();
            xroot.AppendChild(xnodeAutoCleaning);

            XmlNode xnodeAutoCleaningInterval = xDoc.CreateElement("auto_cleaning_interval");
            xnodeAutoCleaningInterval.InnerText = AutoCleaningInterval.ToString();
            xroot.AppendChild(xnodeAutoCleaningInterval);

            XmlNode xnodePreSpitTime = xDoc.CreateElement("pre_spit_time");
            xnodePreSpitTime.InnerText = PreSpitTime.ToString();
            xroot.AppendChild(xnodePreSpitTime);

            XmlNode xnodeSpitTime = xDoc.CreateElement("spit_time");
            xnodeSpitTime.InnerText = SpitTime.ToString();
            xroot.AppendChild(xnodeSpitTime);

            XmlNode xnodeHidden = xDoc.CreateElement("hidden");
            xnodeHidden.InnerText = Hidden.ToString();
            xroot.AppendChild(xnodeHidden);

            XmlNode xnodeBiOffset = xDoc.CreateElement("bi_offset");
            xnodeBiOffset.InnerText = Measure.ToString();
            xroot.AppendChild(xnodeBiOffset);

            xDoc.Save("Setting.xml");
        }

        public void loadSetting()
        {
            XmlDocument xDoc = new XmlDocument();
            // A null resolver keeps Load from fetching any external DTD or entity that the file
            // refers to.
            xDoc.XmlResolver = null;

            String path = "Setting.xml";

            Console.WriteLine("strFilePath = " + path);

            FileInfo fileInfo = new FileInfo(path);

            if (fileInfo.Exists)
            {
                // Load throws XmlException on malformed XML, before any property has changed.
                xDoc.Load(path);
                // The root element must be named Setting; otherwise SelectSingleNode returns null
                // and the foreach throws.
                XmlNode xnodeSetting = xDoc.SelectSingleNode("Setting");

                // Only the element names matched below change a property, and an element missing
                // from the file leaves its property as it was; for example, a file without hidden
                // keeps the current Hidden value. A value that fails to parse throws
                // FormatException and stops the load midway, with earlier elements already
                // applied.
                foreach (XmlNode node in xnodeSetting)
                {
                    Console.WriteLine(node.Name);
                    Console.WriteLine(node.InnerText);

                    String value = node.InnerText;

                    switch (node.Name)
                    {
                        case "measure":
                            Measure = Int32.Parse(value);
                            break;
                        case "language":
                            Language = Int32.Parse(value);
                            break;
                        case "last_maintenance":
                            LastMaintenance = value;
                            break;
                        case "last_open_folder":
                            LastOpenFolder = value;
                            break;
                        case "last_open_waveform_k":
                            LastOpenWaveformK = value;
                            break;
                        case "last_open_waveform_c":
                            LastOpenWaveformC = value;
                            break;
                        case "last_open_waveform_m":
                            LastOpenWaveformM = value;
                            break;
                        case "last_open_waveform_y":
                            LastOpenWaveformY = value;
                            break;
                        case "last_open_waveform_w":
                            LastOpenWaveformW = value;
                            break;
                        case "direct_print_path":
                            DirectPrintPath = value;
                            break;
                        case "auto_init":
                            AutoInit = Boolean.Parse(value);
                            break;
                        case "auto_cleaning":
                            AutoCleaning = Boolean.Parse(value);
                            break;
                        case "auto_cleaning_interval":
                            AutoCleaningInterval = Int32.Parse(value);
                            break;
                        case "pre_spit_time":
                            // float.Parse uses the current culture, as the ToString in saveSetting
                            // does, so a value written as 2,5 under a comma-decimal culture reads
                            // back only under a culture with the same separator.
                            PreSpitTime = float.Parse(value);
                            break;
                        case "spit_time":
                            SpitTime = float.Parse(value);
                            break;
                        case "hidden":
                            Hidden = Boolean.Parse(value);
                            break;
                    }
                }

                // Runs after the element loop, so nothing in the file can override these values.
                HeadDisable = 0;
                dataEnable = true;
                motionEnable = true;
                SpitCount = 20;
                SpitFrequency = 10000;
                SpitInterval = 12;
            }
            else
            {
                initialize();
            }
        }
    }
}
