/*
 * Plain holder of five string properties describing one waveform, unparsed and unchecked.
 */
namespace FENTADOR
{
    class Waveform
    {
        public string wrestVolt { get; set; }
        public string wdropt { get; set; }
        public string wsection { get; set; }
        public string wtime { get; set; }
        public string wvolt { get; set; }
    }
}
