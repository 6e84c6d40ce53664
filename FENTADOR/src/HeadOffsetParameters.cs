/*
 * Holds the calibration and maintenance settings for the print heads as a plain property bag with
 * no logic of its own. It keeps home offsets, per-resolution float and int values, spitting
 * settings, and a grid of per-head X offsets. That grid covers heads H1 to H4 at 600 and 1200,
 * split into reverse and forward "_dot" values and bi and uni "_clk" values. Whatever fills these
 * properties owns their meaning, since nothing here validates or converts them.
 */
using System.ComponentModel.Design;

namespace FENTADOR
{
    /// <summary>
    /// Every property is an auto-property, so a new instance starts with all numbers at 0 and
    /// AutoSpit false until a caller assigns them.
    /// </summary>
    class HeadOffsetParameters
    {
        public float XHomeOffset { get; set; }
        public float YHomeOffset { get; set; }
        public float BHomeOffset { get; set; }
        public float WiperHomeOffset { get; set; }
        /// <summary>
        /// The FAum and BDdot groups have one value for each of 600, 1200, 1800 and 2400, while
        /// BiOffset has only 600 and 1200.
        /// </summary>
        public float FAum600 { get; set; }
        public float FAum1200 { get; set; }
        public float FAum1800 { get; set; }
        public float FAum2400 { get; set; }
        public float BiOffset600 { get; set; }
        public float BiOffset1200 { get; set; }
        public int HDum { get; set; }
        public int BDdot600 { get; set; }
        public int BDdot1200 { get; set; }
        public int BDdot1800 { get; set; }
        public int BDdot2400 { get; set; }
        public int BDclk { get; set; }
        /// <summary>
        /// These are the only double-precision members; the rest are float or int.
        /// </summary>
        public double MechanicalOffsetX1 { get; set; }
        public double MechanicalOffsetY1 { get; set; }
        /// <summary>
        /// The spit values are stored as given, with no range check, so zero or negative counts,
        /// frequencies and intervals pass through unchanged.
        /// </summary>
        public int SpitZoneA { get; set; }
        public int SpitZoneB { get; set; }
        public int SpitCount { get; set; }
        public int SpitFrequency { get; set; }
        public int SpitInterval { get; set; }
        public bool AutoSpit { get; set; }
        /// <summary>
        /// The per-head offsets below form four blocks of eight, one block for each suffix, each
        /// holding H1 to H4 at 600 and then at 1200.
        /// </summary>
        public int XoffsetH1_600_reverse_dot { get; set; }
        public int XoffsetH2_600_reverse_dot { get; set; }
        public int XoffsetH3_600_reverse_dot { get; set; }
        public int XoffsetH4_600_reverse_dot { get; set; }
        public int XoffsetH1_1200_reverse_dot { get; set; }
        public int XoffsetH2_1200_reverse_dot { get; set; }
        public int XoffsetH3_1200_reverse_dot { get; set; }
        public int XoffsetH4_1200_reverse_dot { get; set; }

        public int XoffsetH1_600_forward_dot { get; set; }
        public int XoffsetH2_600_forward_dot { get; set; }
        public int XoffsetH3_600_forward_dot { get; set; }
        public int XoffsetH4_600_forward_dot { get; set; }
        public int XoffsetH1_1200_forward_dot { get; set; }
        public int XoffsetH2_1200_forward_dot { get; set; }
        public int XoffsetH3_1200_forward_dot { get; set; }
        public int XoffsetH4_1200_forward_dot { get; set; }

        public int XoffsetH1_600_bi_clk { get; set; }
        public int XoffsetH2_600_bi_clk { get; set; }
        public int XoffsetH3_600_bi_clk { get; set; }
        public int XoffsetH4_600_bi_clk { get; set; }
        public int XoffsetH1_1200_bi_clk { get; set; }
        public int XoffsetH2_1200_bi_clk { get; set; }
        public int XoffsetH3_1200_bi_clk { get; set; }
        public int XoffsetH4_1200_bi_clk { get; set; }

        public int XoffsetH1_600_uni_clk { get; set; }
        public int XoffsetH2_600_uni_clk { get; set; }
        public int XoffsetH3_600_uni_clk { get; set; }
        public int XoffsetH4_600_uni_clk { get; set; }
        public int XoffsetH1_1200_uni_clk { get; set; }
        public int XoffsetH2_1200_uni_clk { get; set; }
        public int XoffsetH3_1200_uni_clk { get; set; }
        public int XoffsetH4_1200_uni_clk { get; set; }

    }
}
