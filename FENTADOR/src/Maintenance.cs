/*
 * Holds one shared HeadOffsetParameters object, reached through the lazily created getInstance
 * property, and moves it to and from an XML file. loadMaintenance reads a file whose root element
 * is Maintenance and copies each recognised child element into the matching field. When the file
 * is absent, it calls initialize instead, which replaces the object with fixed starting values.
 * saveMaintenance writes the same set of fields that initialize sets, one child element each, and
 * its element names must match the case labels in loadMaintenance for a save followed by a load to
 * restore the same values. getDefaultValueToShow builds a separate object of computed per-head X
 * offsets and leaves the shared one unchanged.
 */
using System;
using System.Xml;

namespace FENTADOR
{
    /// <summary>
    /// The constructor is private, so getInstance is the only creation point shown here. Every
    /// caller that goes through it works on the same headOffsetParameters, so a load or initialize
    /// done by one caller is seen by all of them.
    /// </summary>
    class Maintenance
    {

        /// <summary>
        /// Stays null until the first read of getInstance. After that it is not reassigned anywhere
        /// in this class.
        /// </summary>
        private static Maintenance instance = null;

        /// <summary>
        /// Public and writable, so callers read and change settings directly on this object between
        /// a load and a save. Nothing here copies or validates values on the way in.
        /// </summary>
        public HeadOffsetParameters headOffsetParameters;

        /// <summary>
        /// Returns the one shared object, creating it on the first read. Constructing it reads no
        /// file, so callers still need loadMaintenance or initialize to get saved or starting
        /// values.
        /// </summary>
        public static Maintenance getInstance
        {
            get
            {
                // Only the first access takes this branch. Later reads find instance already set
                // and return it unchanged.
                if (instance == null)
                {
                    instance = new Maintenance();
                }

                return instance;
            }
        }

        /// <summary>
        /// Private, so instances come only from getInstance. The starting field values are whatever
        /// the HeadOffsetParameters constructor gives, not the values from initialize or a file.
        /// </summary>
        private Maintenance()
        {
            headOffsetParameters = new HeadOffsetParameters();
        }

        /// <summary>
        /// Returns a new HeadOffsetParameters with computed X offsets for heads 1 to 4 at the 600
        /// and 1200 settings, forward and reverse. The shared headOffsetParameters is not modified,
        /// so the caller decides whether to copy these values anywhere. Only the 16 forward and
        /// reverse dot fields are set; every other field keeps what the HeadOffsetParameters
        /// constructor gives it.
        /// </summary>
        public HeadOffsetParameters getDefaultValueToShow()
        {


            // The quotient is rounded to a whole number before dividing by 1000: 12700 / 300 =
            // 42.33, which rounds to 42, so dDotPitch600 = 0.042.
            double dDotPitch600 = (Math.Round(12700.0 / 300)) / 1000;

            // The cast truncates toward zero: 6.0948 / 0.042 is about 145.11, so nOffsetH2_600 is
            // 145.
            int nOffsetH2_600 = (int)((6.0948 / dDotPitch600));
            // 60.0 / 0.042 is about 1428.57, which truncates to 1428.
            int nOffsetH3_600 = (int)((60.0 / dDotPitch600));
            // The H2 distance is added as an unrounded double before the cast. nOffsetH3_600 is
            // already whole and both parts are positive, so this equals nOffsetH3_600 +
            // nOffsetH2_600: 1428 + 145.11 truncates to 1573.
            int nOffsetH4_600 = (int)(nOffsetH3_600 + (6.0948 / dDotPitch600));

            // 12700 / 600 = 21.17, which rounds to 21, so dDotPitch1200 = 0.021. That is half the
            // 600 value, so the 1200 offsets come out about twice as large.
            double dDotPitch1200 = (Math.Round(12700.0 / 600)) / 1000;

            // 6.0948 / 0.021 is about 290.23, which truncates to 290.
            int nOffsetH2_1200 = (int)((6.0948 / dDotPitch1200));
            // 60.0 / 0.021 is about 2857.14, which truncates to 2857.
            int nOffsetH3_1200 = (int)((60.0 / dDotPitch1200));
            // As in the 600 case, 2857 + 290.23 truncates to 3147, which is nOffsetH3_1200 +
            // nOffsetH2_1200.
            int nOffsetH4_1200 = (int)(nOffsetH3_1200 + (6.0948 / dDotPitch1200));

            // A fresh object, so assigning to it below leaves the shared settings untouched.
            HeadOffsetParameters defaultParameters = new HeadOffsetParameters();

            // H1 is set to 0 in all four groups. H2 to H4 take the values computed above: 145,
            // 1428 and 1573 at 600.
            defaultParameters.XoffsetH1_600_forward_dot = 0;
            defaultParameters.XoffsetH2_600_forward_dot = nOffsetH2_600;
            defaultParameters.XoffsetH3_600_forward_dot = nOffsetH3_600;
            defaultParameters.XoffsetH4_600_forward_dot = nOffsetH4_600;


            // The 1200 pitch is half the 600 pitch, so these values are about double: 290, 2857
            // and 3147.
            defaultParameters.XoffsetH1_1200_forward_dot = 0;
            defaultParameters.XoffsetH2_1200_forward_dot = nOffsetH2_1200;
            defaultParameters.XoffsetH3_1200_forward_dot = nOffsetH3_1200;
            defaultParameters.XoffsetH4_1200_forward_dot = nOffsetH4_1200;


            // Reverse values are the same numbers as forward at the same setting; no
            // direction-specific correction is applied here.
            defaultParameters.XoffsetH1_600_reverse_dot = 0;
            defaultParameters.XoffsetH2_600_reverse_dot = nOffsetH2_600;
            defaultParameters.XoffsetH3_600_reverse_dot = nOffsetH3_600;
            defaultParameters.XoffsetH4_600_reverse_dot = nOffsetH4_600;


            // Same 1200 values as the forward group above.
            defaultParameters.XoffsetH1_1200_reverse_dot = 0;
            defaultParameters.XoffsetH2_1200_reverse_dot = nOffsetH2_1200;
            defaultParameters.XoffsetH3_1200_reverse_dot = nOffsetH3_1200;
            defaultParameters.XoffsetH4_1200_reverse_dot = nOffsetH4_1200;

            return defaultParameters;
        }



        /// <summary>
        /// Discards the current settings by creating a new HeadOffsetParameters, then sets each
        /// field that saveMaintenance writes to a fixed starting value. Most values are 0. The
        /// exceptions are HDum at 1000, SpitZoneA and SpitZoneB at 1, and AutoSpit true.
        /// loadMaintenance calls this when the file is missing; the values reach disk only when
        /// saveMaintenance is called afterwards.
        /// </summary>
        public void initialize()
        {
            // A new object rather than reusing the old one, so any field not assigned below gets
            // the constructor's value instead of the previous setting.
            headOffsetParameters = new HeadOffsetParameters();
            headOffsetParameters.XHomeOffset = 0;
            headOffsetParameters.YHomeOffset = 0;
            headOffsetParameters.BHomeOffset = 0;
            headOffsetParameters.WiperHomeOffset = 0;
            headOffsetParameters.FAum600 = 0;
            headOffsetParameters.FAum1200 = 0;
            headOffsetParameters.FAum1800 = 0;
            headOffsetParameters.FAum2400 = 0;
            headOffsetParameters.BiOffset600 = 0;
            headOffsetParameters.BiOffset1200 = 0;

            //spit parameters

            headOffsetParameters.HDum = 1000;
            // The bi_direction values and BDclk start at 0 and are written and read as whole
            // numbers.
            headOffsetParameters.BDdot600 = 0;
            headOffsetParameters.BDdot1200 = 0;
            headOffsetParameters.BDdot1800 = 0;
            headOffsetParameters.BDdot2400 = 0;
            headOffsetParameters.BDclk = 0;
            // Written as doubles; loadMaintenance reads these two back with double.Parse, while
            // the home, feed and bi offset values above are read with float.Parse.
            headOffsetParameters.MechanicalOffsetX1 = 0.0;
            headOffsetParameters.MechanicalOffsetY1 = 0.0;
            // The spit zones start at 1, not 0, unlike the other counts here.
            headOffsetParameters.SpitZoneA = 1;
            headOffsetParameters.SpitZoneB = 1;
            headOffsetParameters.SpitCount = 0;
            headOffsetParameters.SpitFrequency = 0;
            headOffsetParameters.SpitInterval = 0;
            // AutoSpit starts enabled; saveMaintenance stores it as the text True or False.
            headOffsetParameters.AutoSpit = true;


            // The 32 per-head X offsets: four heads at 600 and 1200, in forward dot, reverse dot,
            // bi clk and uni clk groups. All start at 0 here, whereas getDefaultValueToShow
            // computes nonzero forward and reverse dot values for heads 2 to 4.
            headOffsetParameters.XoffsetH1_600_forward_dot = 0;
            headOffsetParameters.XoffsetH2_600_forward_dot = 0;
            headOffsetParameters.XoffsetH3_600_forward_dot = 0;
            headOffsetParameters.XoffsetH4_600_forward_dot = 0;

            headOffsetParameters.XoffsetH1_1200_forward_dot = 0;
            headOffsetParameters.XoffsetH2_1200_forward_dot = 0;
            headOffsetParameters.XoffsetH3_1200_forward_dot = 0;
            headOffsetParameters.XoffsetH4_1200_forward_dot = 0;

            headOffsetParameters.XoffsetH1_600_reverse_dot = 0;
            headOffsetParameters.XoffsetH2_600_reverse_dot = 0;
            headOffsetParameters.XoffsetH3_600_reverse_dot = 0;
            headOffsetParameters.XoffsetH4_600_reverse_dot = 0;

            headOffsetParameters.XoffsetH1_1200_reverse_dot = 0;
            headOffsetParameters.XoffsetH2_1200_reverse_dot = 0;
            headOffsetParameters.XoffsetH3_1200_reverse_dot = 0;
            headOffsetParameters.XoffsetH4_1200_reverse_dot = 0;

            // The bi and uni clk groups have no computed defaults anywhere in this class, so 0 is
            // their only starting value.
            headOffsetParameters.XoffsetH1_600_bi_clk = 0;
            headOffsetParameters.XoffsetH2_600_bi_clk = 0;
            headOffsetParameters.XoffsetH3_600_bi_clk = 0;
            headOffsetParameters.XoffsetH4_600_bi_clk = 0;

            headOffsetParameters.XoffsetH1_1200_bi_clk = 0;
            headOffsetParameters.XoffsetH2_1200_bi_clk = 0;
            headOffsetParameters.XoffsetH3_1200_bi_clk = 0;
            headOffsetParameters.XoffsetH4_1200_bi_clk = 0;

            headOffsetParameters.XoffsetH1_600_uni_clk = 0;
            headOffsetParameters.XoffsetH2_600_uni_clk = 0;
            headOffsetParameters.XoffsetH3_600_uni_clk = 0;
            headOffsetParameters.XoffsetH4_600_uni_clk = 0;

            headOffsetParameters.XoffsetH1_1200_uni_clk = 0;
            headOffsetParameters.XoffsetH2_1200_uni_clk = 0;
            headOffsetParameters.XoffsetH3_1200_uni_clk = 0;
            headOffsetParameters.XoffsetH4_1200_uni_clk = 0;





        }


        /// <summary>
        /// Writes the shared settings to strFilePath as an XML document with a Maintenance root and
        /// one child element per field. Element order does not matter to loadMaintenance, which
        /// matches by name. Each name here must equal a case label there, or that value is saved
        /// but not restored on load. Numbers are written with ToString and read back with Parse,
        /// both under the current culture, so a file reads back as written when both run with the
        /// same culture settings.
        /// </summary>
        public void saveMaintenance(string strFilePath)
        {
            // The document is built in memory and reaches the disk only at doc.Save at the end.
            XmlDocument doc = new XmlDocument();
            // The root name must match the Maintenance path that loadMaintenance passes to
            // SelectSingleNode, or nothing in the file is found.
            XmlNode root = doc.CreateElement("Maintenance");
            doc.AppendChild(root);

            // The home offset elements use snake_case names, and loadMaintenance matches these
            // exact strings.
            XmlNode x_home_offsetNode = doc.CreateElement("x_home_offset");
            x_home_offsetNode.InnerText = this.headOffsetParameters.XHomeOffset.ToString();
            root.AppendChild(x_home_offsetNode);

            XmlNode y_home_offsetNode = doc.CreateElement("y_home_offset");
            y_home_offsetNode.InnerText = this.headOffsetParameters.YHomeOffset.ToString();
            root.AppendChild(y_home_offsetNode);


            XmlNode b_home_offsetNode = doc.CreateElement("b_home_offset");
            b_home_offsetNode.InnerText = this.headOffsetParameters.BHomeOffset.ToString();
            root.AppendChild(b_home_offsetNode);

            XmlNode wiper_home_offsetNode = doc.CreateElement("wiper_home_offset");
            wiper_home_offsetNode.InnerText = this.headOffsetParameters.WiperHomeOffset.ToString();
            root.AppendChild(wiper_home_offsetNode);

            // FAum values are stored under feed_adjustment_ names. Renaming one here without
            // renaming its case in loadMaintenance means the value is written but skipped on load.
            XmlNode FAum600Node = doc.CreateElement("feed_adjustment_600");
            FAum600Node.InnerText = this.headOffsetParameters.FAum600.ToString();
            root.AppendChild(FAum600Node);

            XmlNode FAum1200Node = doc.CreateElement("feed_adjustment_1200");
            FAum1200Node.InnerText = this.headOffsetParameters.FAum1200.ToString();
            root.AppendChild(FAum1200Node);

            XmlNode FAum1800Node = doc.CreateElement("feed_adjustment_1800");
            FAum1800Node.InnerText = this.headOffsetParameters.FAum1800.ToString();
            root.AppendChild(FAum1800Node);

            XmlNode FAum2400Node = doc.CreateElement("feed_adjustment_2400");
            FAum2400Node.InnerText = this.headOffsetParameters.FAum2400.ToString();
            root.AppendChild(FAum2400Node);

            // BiOffset values are stored as bi_offset_600 and bi_offset_1200; they are distinct
            // from the bi_direction elements written further down.
            XmlNode BiOffset600Node = doc.CreateElement("bi_offset_600");
            BiOffset600Node.InnerText = this.headOffsetParameters.BiOffset600.ToString();
            root.AppendChild(BiOffset600Node);

            XmlNode BiOffset1200Node = doc.CreateElement("bi_offset_1200");
            BiOffset1200Node.InnerText = this.headOffsetParameters.BiOffset1200.ToString();
            root.AppendChild(BiOffset1200Node);


            //spit
            XmlNode MechanicalOffsetX1Node = doc.CreateElement("mechanic_offset_x1");
            // Stored under mechanic_offset_x1, not the field name; loadMaintenance uses the same
            // spelling.
            MechanicalOffsetX1Node.InnerText = this.headOffsetParameters.MechanicalOffsetX1.ToString();
            root.AppendChild(MechanicalOffsetX1Node);

            XmlNode MechanicalOffsetY1Node = doc.CreateElement("mechanic_offset_y1");
            MechanicalOffsetY1Node.InnerText = this.headOffsetParameters.MechanicalOffsetY1.ToString();
            root.AppendChild(MechanicalOffsetY1Node);


            // The spit settings are written as whole numbers and read back with int.Parse.
            XmlNode SpitZoneANode = doc.CreateElement("spit_zone_a");
            SpitZoneANode.InnerText = this.headOffsetParameters.SpitZoneA.ToString();
            root.AppendChild(SpitZoneANode);

            XmlNode SpitZoneBNode = doc.CreateElement("spit_zone_b");
            SpitZoneBNode.InnerText = this.headOffsetParameters.SpitZoneB.ToString();
            root.AppendChild(SpitZoneBNode);

            XmlNode SpitCountNode = doc.CreateElement("spit_count");
            SpitCountNode.InnerText = this.headOffsetParameters.SpitCount.ToString();
            root.AppendChild(SpitCountNode);


            XmlNode SpitFrequencyNode = doc.CreateElement("spit_frequency");
            SpitFrequencyNode.InnerText = this.headOffsetParameters.SpitFrequency.ToString();
            root.AppendChild(SpitFrequencyNode);

            XmlNode SpitIntervalNode = doc.CreateElement("spit_interval");
            SpitIntervalNode.InnerText = this.headOffsetParameters.SpitInterval.ToString();
            root.AppendChild(SpitIntervalNode);


            // bool.ToString writes True or False, which bool.Parse in loadMaintenance accepts.
            XmlNode AutoSpitNode = doc.CreateElement("auto_spit");
            AutoSpitNode.InnerText = this.headOffsetParameters.AutoSpit.ToString();
            root.AppendChild(AutoSpitNode);




            // HDum is stored under head_distance, a name that does not follow the field name.
            XmlNode HDumNode = doc.CreateElement("head_distance");
            HDumNode.InnerText = this.headOffsetParameters.HDum.ToString();
            root.AppendChild(HDumNode);


            // BDdot values are stored under bi_direction_ plus the setting number.
            XmlNode BDdot600Node = doc.CreateElement("bi_direction_600");
            BDdot600Node.InnerText = this.headOffsetParameters.BDdot600.ToString();
            root.AppendChild(BDdot600Node);


            XmlNode BDdot1200Node = doc.CreateElement("bi_direction_1200");
            BDdot1200Node.InnerText = this.headOffsetParameters.BDdot1200.ToString();
            root.AppendChild(BDdot1200Node);


            XmlNode BDdot1800Node = doc.CreateElement("bi_direction_1800");
            BDdot1800Node.InnerText = this.headOffsetParameters.BDdot1800.ToString();
            root.AppendChild(BDdot1800Node);


            XmlNode BDdot2400Node = doc.CreateElement("bi_direction_2400");
            BDdot2400Node.InnerText = this.headOffsetParameters.BDdot2400.ToString();
            root.AppendChild(BDdot2400Node);


            // BDclk is stored as bi_direction_f, the only bi_direction element without a number in
            // its name.
            XmlNode BDclkNode = doc.CreateElement("bi_direction_f");
            BDclkNode.InnerText = this.headOffsetParameters.BDclk.ToString();
            root.AppendChild(BDclkNode);




            // From here on, each element name equals its field name exactly, so the load cases for
            // these offsets use the field names too.
            XmlNode XoffsetH1_600_forward_dotNode = doc.CreateElement("XoffsetH1_600_forward_dot");
            XoffsetH1_600_forward_dotNode.InnerText = this.headOffsetParameters.XoffsetH1_600_forward_dot.ToString();
            root.AppendChild(XoffsetH1_600_forward_dotNode);


            XmlNode XoffsetH2_600_forward_dotNode = doc.CreateElement("XoffsetH2_600_forward_dot");
            XoffsetH2_600_forward_dotNode.InnerText = this.headOffsetParameters.XoffsetH2_600_forward_dot.ToString();
            root.AppendChild(XoffsetH2_600_forward_dotNode);

            XmlNode XoffsetH3_600_forward_dotNode = doc.CreateElement("XoffsetH3_600_forward_dot");
            XoffsetH3_600_forward_dotNode.InnerText = this.headOffsetParameters.XoffsetH3_600_forward_dot.ToString();
            root.AppendChild(XoffsetH3_600_forward_dotNode);

            XmlNode XoffsetH4_600_forward_dotNode = doc.CreateElement("XoffsetH4_600_forward_dot");
            XoffsetH4_600_forward_dotNode.InnerText = this.headOffsetParameters.XoffsetH4_600_forward_dot.ToString();
            root.AppendChild(XoffsetH4_600_forward_dotNode);

            XmlNode XoffsetH1_1200_forward_dotNode = doc.CreateElement("XoffsetH1_1200_forward_dot");
            XoffsetH1_1200_forward_dotNode.InnerText = this.headOffsetParameters.XoffsetH1_1200_forward_dot.ToString();
            root.AppendChild(XoffsetH1_1200_forward_dotNode);


            XmlNode XoffsetH2_1200_forward_dotNode = doc.CreateElement("XoffsetH2_1200_forward_dot");
            XoffsetH2_1200_forward_dotNode.InnerText = this.headOffsetParameters.XoffsetH2_1200_forward_dot.ToString();
            root.AppendChild(XoffsetH2_1200_forward_dotNode);

            XmlNode XoffsetH3_1200_forward_dotNode = doc.CreateElement("XoffsetH3_1200_forward_dot");
            XoffsetH3_1200_forward_dotNode.InnerText = this.headOffsetParameters.XoffsetH3_1200_forward_dot.ToString();
            root.AppendChild(XoffsetH3_1200_forward_dotNode);

            XmlNode XoffsetH4_1200_forward_dotNode = doc.CreateElement("XoffsetH4_1200_forward_dot");
            XoffsetH4_1200_forward_dotNode.InnerText = this.headOffsetParameters.XoffsetH4_1200_forward_dot.ToString();
            root.AppendChild(XoffsetH4_1200_forward_dotNode);


            // The reverse offsets come after the forward ones here; loadMaintenance lists reverse
            // first, which has no effect because it matches by name.
            XmlNode XoffsetH1_600_reverse_dotNode = doc.CreateElement("XoffsetH1_600_reverse_dot");
            XoffsetH1_600_reverse_dotNode.InnerText = this.headOffsetParameters.XoffsetH1_600_reverse_dot.ToString();
            root.AppendChild(XoffsetH1_600_reverse_dotNode);


            XmlNode XoffsetH2_600_reverse_dotNode = doc.CreateElement("XoffsetH2_600_reverse_dot");
            XoffsetH2_600_reverse_dotNode.InnerText = this.headOffsetParameters.XoffsetH2_600_reverse_dot.ToString();
            root.AppendChild(XoffsetH2_600_reverse_dotNode);

            XmlNode XoffsetH3_600_reverse_dotNode = doc.CreateElement("XoffsetH3_600_reverse_dot");
            XoffsetH3_600_reverse_dotNode.InnerText = this.headOffsetParameters.XoffsetH3_600_reverse_dot.ToString();
            root.AppendChild(XoffsetH3_600_reverse_dotNode);

            XmlNode XoffsetH4_600_reverse_dotNode = doc.CreateElement("XoffsetH4_600_reverse_dot");
            XoffsetH4_600_reverse_dotNode.InnerText = this.headOffsetParameters.XoffsetH4_600_reverse_dot.ToString();
            root.AppendChild(XoffsetH4_600_reverse_dotNode);

            XmlNode XoffsetH1_1200_reverse_dotNode = doc.CreateElement("XoffsetH1_1200_reverse_dot");
            XoffsetH1_1200_reverse_dotNode.InnerText = this.headOffsetParameters.XoffsetH1_1200_reverse_dot.ToString();
            root.AppendChild(XoffsetH1_1200_reverse_dotNode);


            XmlNode XoffsetH2_1200_reverse_dotNode = doc.CreateElement("XoffsetH2_1200_reverse_dot");
            XoffsetH2_1200_reverse_dotNode.InnerText = this.headOffsetParameters.XoffsetH2_1200_reverse_dot.ToString();
            root.AppendChild(XoffsetH2_1200_reverse_dotNode);

            XmlNode XoffsetH3_1200_reverse_dotNode = doc.CreateElement("XoffsetH3_1200_reverse_dot");
            XoffsetH3_1200_reverse_dotNode.InnerText = this.headOffsetParameters.XoffsetH3_1200_reverse_dot.ToString();
            root.AppendChild(XoffsetH3_1200_reverse_dotNode);

            XmlNode XoffsetH4_1200_reverse_dotNode = doc.CreateElement("XoffsetH4_1200_reverse_dot");
            XoffsetH4_1200_reverse_dotNode.InnerText = this.headOffsetParameters.XoffsetH4_1200_reverse_dot.ToString();
            root.AppendChild(XoffsetH4_1200_reverse_dotNode);



            // The bi clk and uni clk offsets are saved with whatever callers assigned, since
            // neither initialize nor getDefaultValueToShow gives them nonzero values.
            XmlNode XoffsetH1_600_bi_clkNode = doc.CreateElement("XoffsetH1_600_bi_clk");
            XoffsetH1_600_bi_clkNode.InnerText = this.headOffsetParameters.XoffsetH1_600_bi_clk.ToString();
            root.AppendChild(XoffsetH1_600_bi_clkNode);


            XmlNode XoffsetH2_600_bi_clkNode = doc.CreateElement("XoffsetH2_600_bi_clk");
            XoffsetH2_600_bi_clkNode.InnerText = this.headOffsetParameters.XoffsetH2_600_bi_clk.ToString();
            root.AppendChild(XoffsetH2_600_bi_clkNode);

            XmlNode XoffsetH3_600_bi_clkNode = doc.CreateElement("XoffsetH3_600_bi_clk");
            XoffsetH3_600_bi_clkNode.InnerText = this.headOffsetParameters.XoffsetH3_600_bi_clk.ToString();
            root.AppendChild(XoffsetH3_600_bi_clkNode);

            XmlNode XoffsetH4_600_bi_clkNode = doc.CreateElement("XoffsetH4_600_bi_clk");
            XoffsetH4_600_bi_clkNode.InnerText = this.headOffsetParameters.XoffsetH4_600_bi_clk.ToString();
            root.AppendChild(XoffsetH4_600_bi_clkNode);

            XmlNode XoffsetH1_1200_bi_clkNode = doc.CreateElement("XoffsetH1_1200_bi_clk");
            XoffsetH1_1200_bi_clkNode.InnerText = this.headOffsetParameters.XoffsetH1_1200_bi_clk.ToString();
            root.AppendChild(XoffsetH1_1200_bi_clkNode);


            XmlNode XoffsetH2_1200_bi_clkNode = doc.CreateElement("XoffsetH2_1200_bi_clk");
            XoffsetH2_1200_bi_clkNode.InnerText = this.headOffsetParameters.XoffsetH2_1200_bi_clk.ToString();
            root.AppendChild(XoffsetH2_1200_bi_clkNode);

            XmlNode XoffsetH3_1200_bi_clkNode = doc.CreateElement("XoffsetH3_1200_bi_clk");
            XoffsetH3_1200_bi_clkNode.InnerText = this.headOffsetParameters.XoffsetH3_1200_bi_clk.ToString();
            root.AppendChild(XoffsetH3_1200_bi_clkNode);

            XmlNode XoffsetH4_1200_bi_clkNode = doc.CreateElement("XoffsetH4_1200_bi_clk");
            XoffsetH4_1200_bi_clkNode.InnerText = this.headOffsetParameters.XoffsetH4_1200_bi_clk.ToString();
            root.AppendChild(XoffsetH4_1200_bi_clkNode);

            XmlNode XoffsetH1_600_uni_clkNode = doc.CreateElement("XoffsetH1_600_uni_clk");
            XoffsetH1_600_uni_clkNode.InnerText = this.headOffsetParameters.XoffsetH1_600_uni_clk.ToString();
            root.AppendChild(XoffsetH1_600_uni_clkNode);


            XmlNode XoffsetH2_600_uni_clkNode = doc.CreateElement("XoffsetH2_600_uni_clk");
            XoffsetH2_600_uni_clkNode.InnerText = this.headOffsetParameters.XoffsetH2_600_uni_clk.ToString();
            root.AppendChild(XoffsetH2_600_uni_clkNode);

            XmlNode XoffsetH3_600_uni_clkNode = doc.CreateElement("XoffsetH3_600_uni_clk");
            XoffsetH3_600_uni_clkNode.InnerText = this.headOffsetParameters.XoffsetH3_600_uni_clk.ToString();
            root.AppendChild(XoffsetH3_600_uni_clkNode);

            XmlNode XoffsetH4_600_uni_clkNode = doc.CreateElement("XoffsetH4_600_uni_clk");
            XoffsetH4_600_uni_clkNode.InnerText = this.headOffsetParameters.XoffsetH4_600_uni_clk.ToString();
            root.AppendChild(XoffsetH4_600_uni_clkNode);

            XmlNode XoffsetH1_1200_uni_clkNode = doc.CreateElement("XoffsetH1_1200_uni_clk");
            XoffsetH1_1200_uni_clkNode.InnerText = this.headOffsetParameters.XoffsetH1_1200_uni_clk.ToString();
            root.AppendChild(XoffsetH1_1200_uni_clkNode);


            XmlNode XoffsetH2_1200_uni_clkNode = doc.CreateElement("XoffsetH2_1200_uni_clk");
            XoffsetH2_1200_uni_clkNode.InnerText = this.headOffsetParameters.XoffsetH2_1200_uni_clk.ToString();
            root.AppendChild(XoffsetH2_1200_uni_clkNode);

            XmlNode XoffsetH3_1200_uni_clkNode = doc.CreateElement("XoffsetH3_1200_uni_clk");
            XoffsetH3_1200_uni_clkNode.InnerText = this.headOffsetParameters.XoffsetH3_1200_uni_clk.ToString();
            root.AppendChild(XoffsetH3_1200_uni_clkNode);

            XmlNode XoffsetH4_1200_uni_clkNode = doc.CreateElement("XoffsetH4_1200_uni_clk");
            XoffsetH4_1200_uni_clkNode.InnerText = this.headOffsetParameters.XoffsetH4_1200_uni_clk.ToString();
            root.AppendChild(XoffsetH4_1200_uni_clkNode);


            // XmlDocument.Save creates or overwrites the file. An invalid path or a missing
            // directory throws here.
            doc.Save(strFilePath);
        }




        /// <summary>
        /// Fills the shared settings from the XML file at strFilePath, or calls initialize when no
        /// file exists there. Existing values are not cleared first: a field whose element is
        /// absent keeps its current value, and elements with unknown names are skipped because the
        /// switch has no default. A value that fails to parse throws partway through, leaving the
        /// fields handled earlier already updated.
        /// </summary>
        public void loadMaintenance(string strFilePath)
        {
            // Console trace only; it does not affect what is loaded.
            System.Console.WriteLine("strFilePath = " + strFilePath);
            XmlDocument doc = new XmlDocument();
            // FileInfo.Exists is false for a missing file and also for a path that names a
            // directory, so both cases lead to initialize.
            System.IO.FileInfo fi = new System.IO.FileInfo(strFilePath);
            //try if the files exists, if it doesn't go to else statement
            if (fi.Exists)
            {
                // If the file exists but is not well-formed XML, Load throws, and initialize is
                // not called.
                doc.Load(strFilePath);
                // Finds the document element only when it is named exactly Maintenance. Otherwise
                // root is null and the foreach below throws.
                XmlNode root = doc.SelectSingleNode("Maintenance");


                // Visits direct children only; nested elements are not examined. A child comment
                // node has the name #comment and matches no case.
                foreach (XmlNode childNode in root)
                {
                    // Prints each child's name and text before parsing, so the last pair printed
                    // shows which element was being read if a Parse call throws.
                    System.Console.WriteLine(childNode.Name);
                    System.Console.WriteLine(childNode.InnerText);
                    // An empty element gives an empty string, which every Parse call below
                    // rejects.
                    string strValue = childNode.InnerText;

                    // The string switch compares ordinally and is case-sensitive, so an element
                    // named X_HOME_OFFSET would be skipped.
                    switch (childNode.Name)
                    {
                        case "x_home_offset":
                            {
                                // Home, feed and bi offset values parse as float, so a file value
                                // with more digits than a float holds is rounded on load.
                                this.headOffsetParameters.XHomeOffset = float.Parse(strValue);
                            }

                            break;
                        case "y_home_offset":
                            {
                                this.headOffsetParameters.YHomeOffset = float.Parse(strValue);
                            }
                            break;
                        case "b_home_offset":
                            {
                                this.headOffsetParameters.BHomeOffset = float.Parse(strValue);
                            }
                            break;
                        case "wiper_home_offset":
                            {
                                this.headOffsetParameters.WiperHomeOffset = float.Parse(strValue);
                            }
                            break;
                        case "feed_adjustment_600":
                            {
                                this.headOffsetParameters.FAum600 = float.Parse(strValue);
                            }
                            break;
                        case "feed_adjustment_1200":
                            {
                                this.headOffsetParameters.FAum1200 = float.Parse(strValue);
                            }
                            break;
                        case "feed_adjustment_1800":
                            {
                                this.headOffsetParameters.FAum1800 = float.Parse(strValue);
                            }
                            break;

                        case "feed_adjustment_2400":
                            {
                                this.headOffsetParameters.FAum2400 = float.Parse(strValue);
                            }
                            break;

                        case "bi_offset_600":
                            {
                                this.headOffsetParameters.BiOffset600 = float.Parse(strValue);
                            }

                            break;

                        case "bi_offset_1200":
                            {
                                this.headOffsetParameters.BiOffset1200 = float.Parse(strValue);
                            }

                            break;
                        //spit
                        case "mechanic_offset_x1":
                            {
                                // The mechanical offsets parse as double, matching the 0.0 values
                                // set in initialize.
                                this.headOffsetParameters.MechanicalOffsetX1 = double.Parse(strValue);
                            }
                            break;

                        case "mechanic_offset_y1":
                            {
                                this.headOffsetParameters.MechanicalOffsetY1 = double.Parse(strValue);
                            }
                            break;
                        case "spit_zone_a":
                            {
                                // int.Parse rejects a decimal point, so a value such as 1.5 throws
                                // here instead of being truncated.
                                this.headOffsetParameters.SpitZoneA = int.Parse(strValue);
                            }
                            break;
                        case "spit_zone_b":
                            {
                                this.headOffsetParameters.SpitZoneB = int.Parse(strValue);
                            }
                            break;
                        case "spit_count":
                            {
                                this.headOffsetParameters.SpitCount = int.Parse(strValue);
                            }
                            break;

                        case "spit_frequency":
                            {
                                this.headOffsetParameters.SpitFrequency = int.Parse(strValue);
                            }
                            break;
                        case "spit_interval":
                            {
                                this.headOffsetParameters.SpitInterval = int.Parse(strValue);
                            }
                            break;

                        case "auto_spit":
                            {
                                // bool.Parse accepts True or False in any letter case, with
                                // surrounding white space, and throws for 1 or 0.
                                this.headOffsetParameters.AutoSpit = bool.Parse(strValue);
                            }
                            break;

                        case "head_distance":
                            {
                                // head_distance loads into HDum, the reverse of the mapping in
                                // saveMaintenance.
                                this.headOffsetParameters.HDum = int.Parse(strValue);
                            }

                            break;

                        case "bi_direction_600":
                            {
                                this.headOffsetParameters.BDdot600 = int.Parse(strValue);
                            }

                            break;
                        case "bi_direction_1200":
                            {
                                this.headOffsetParameters.BDdot1200 = int.Parse(strValue);
                            }

                            break;
                        case "bi_direction_1800":
                            {
                                this.headOffsetParameters.BDdot1800 = int.Parse(strValue);
                            }

                            break;
                        case "bi_direction_2400":
                            {
                                this.headOffsetParameters.BDdot2400 = int.Parse(strValue);
                            }

                            break;
                        case "bi_direction_f":
                            {
                                // bi_direction_f loads into BDclk.
                                this.headOffsetParameters.BDclk = int.Parse(strValue);
                            }

                            break;

                        // From here on, each case label equals the field it sets. Reverse cases
                        // come before forward ones, but the order of cases has no effect.
                        case "XoffsetH1_600_reverse_dot":
                            {
                                this.headOffsetParameters.XoffsetH1_600_reverse_dot = int.Parse(strValue);
                            }
                            break;
                        case "XoffsetH2_600_reverse_dot":
                            {
                                this.headOffsetParameters.XoffsetH2_600_reverse_dot = int.Parse(strValue);
                            }
                            break;
                        case "XoffsetH3_600_reverse_dot":
                            {
                                this.headOffsetParameters.XoffsetH3_600_reverse_dot = int.Parse(strValue);
                            }
                            break;
                        case "XoffsetH4_600_reverse_dot":
                            {
                                this.headOffsetParameters.XoffsetH4_600_reverse_dot = int.Parse(strValue);
                            }
                            break;
                        case "XoffsetH1_1200_reverse_dot":
                            {
                                this.headOffsetParameters.XoffsetH1_1200_reverse_dot = int.Parse(strValue);
                            }
                            break;
                        case "XoffsetH2_1200_reverse_dot":
                            {
                                this.headOffsetParameters.XoffsetH2_1200_reverse_dot = int.Parse(strValue);
                            }
                            break;
                        case "XoffsetH3_1200_reverse_dot":
                            {
                                this.headOffsetParameters.XoffsetH3_1200_reverse_dot = int.Parse(strValue);
                            }
                            break;
                        case "XoffsetH4_1200_reverse_dot":
                            {
                                this.headOffsetParameters.XoffsetH4_1200_reverse_dot = int.Parse(strValue);
                            }
                            break;
                        // Forward offsets loaded here replace any values taken from
                        // getDefaultValueToShow only if the caller had copied those into the
                        // shared object.
                        case "XoffsetH1_600_forward_dot":
                            {
                                this.headOffsetParameters.XoffsetH1_600_forward_dot = int.Parse(strValue);
                            }

                            break;

                        case "XoffsetH2_600_forward_dot":
                            {
                                this.headOffsetParameters.XoffsetH2_600_forward_dot = int.Parse(strValue);
                            }
                            break;
                        case "XoffsetH3_600_forward_dot":
                            {
                                this.headOffsetParameters.XoffsetH3_600_forward_dot = int.Parse(strValue);
                            }
                            break;
                        case "XoffsetH4_600_forward_dot":
                            {
                                this.headOffsetParameters.XoffsetH4_600_forward_dot = int.Parse(strValue);
                            }
                            break;

                        case "XoffsetH1_1200_forward_dot":
                            {
                                this.headOffsetParameters.XoffsetH1_1200_forward_dot = int.Parse(strValue);
                            }

                            break;

                        case "XoffsetH2_1200_forward_dot":
                            {
                                this.headOffsetParameters.XoffsetH2_1200_forward_dot = int.Parse(strValue);
                            }
                            break;
                        case "XoffsetH3_1200_forward_dot":
                            {
                                this.headOffsetParameters.XoffsetH3_1200_forward_dot = int.Parse(strValue);
                            }
                            break;
                        case "XoffsetH4_1200_forward_dot":
                            {
                                this.headOffsetParameters.XoffsetH4_1200_forward_dot = int.Parse(strValue);
                            }
                            break;

                        // The bi clk offsets parse as whole numbers, like the dot offsets above.
                        case "XoffsetH1_600_bi_clk":
                            {
                                this.headOffsetParameters.XoffsetH1_600_bi_clk = int.Parse(strValue);
                            }

                            break;

                        case "XoffsetH2_600_bi_clk":
                            {
                                this.headOffsetParameters.XoffsetH2_600_bi_clk = int.Parse(strValue);
                            }
                            break;
                        case "XoffsetH3_600_bi_clk":
                            {
                                this.headOffsetParameters.XoffsetH3_600_bi_clk = int.Parse(strValue);
                            }
                            break;

                        case "XoffsetH4_600_bi_clk":
                            {
                                this.headOffsetParameters.XoffsetH4_600_bi_clk = int.Parse(strValue);
                            }
                            break;

                        case "XoffsetH1_1200_bi_clk":
                            {
                                this.headOffsetParameters.XoffsetH1_1200_bi_clk = int.Parse(strValue);
                            }

                            break;

                        case "XoffsetH2_1200_bi_clk":
                            {
                                this.headOffsetParameters.XoffsetH2_1200_bi_clk = int.Parse(strValue);
                            }
                            break;
                        case "XoffsetH3_1200_bi_clk":
                            {
                                this.headOffsetParameters.XoffsetH3_1200_bi_clk = int.Parse(strValue);
                            }
                            break;

                        case "XoffsetH4_1200_bi_clk":
                            {
                                this.headOffsetParameters.XoffsetH4_1200_bi_clk = int.Parse(strValue);
                            }
                            break;

                        // The uni clk offsets are the last group; an element after them with any
                        // other name is ignored.
                        case "XoffsetH1_600_uni_clk":
                            {
                                this.headOffsetParameters.XoffsetH1_600_uni_clk = int.Parse(strValue);
                            }

                            break;

                        case "XoffsetH2_600_uni_clk":
                            {
                                this.headOffsetParameters.XoffsetH2_600_uni_clk = int.Parse(strValue);
                            }
                            break;
                        case "XoffsetH3_600_uni_clk":
                            {
                                this.headOffsetParameters.XoffsetH3_600_uni_clk = int.Parse(strValue);
                            }
                            break;
                        case "XoffsetH4_600_uni_clk":
                            {
                                this.headOffsetParameters.XoffsetH4_600_uni_clk = int.Parse(strValue);
                            }
                            break;
                        case "XoffsetH1_1200_uni_clk":
                            {
                                this.headOffsetParameters.XoffsetH1_1200_uni_clk = int.Parse(strValue);
                            }

                            break;

                        case "XoffsetH2_1200_uni_clk":
                            {
                                this.headOffsetParameters.XoffsetH2_1200_uni_clk = int.Parse(strValue);
                            }
                            break;
                        case "XoffsetH3_1200_uni_clk":
                            {
                                this.headOffsetParameters.XoffsetH3_1200_uni_clk = int.Parse(strValue);
                            }
                            break;
                        case "XoffsetH4_1200_uni_clk":
                            {
                                this.headOffsetParameters.XoffsetH4_1200_uni_clk = int.Parse(strValue);
                            }
                            break;



                    }

                }
            }
            else
            {
                // Only a missing file, or a path naming a directory, reaches this branch. No file
                // is created here, so it stays missing until saveMaintenance runs.
                initialize();
            }
        }
    }
}
