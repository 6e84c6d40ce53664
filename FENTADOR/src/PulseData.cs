/*
 * Holds a mask string and a list of float lists as settable properties, with no logic of its own.
 */
using System.Collections.Generic;

namespace FENTADOR
{
    class PulseData
    {
        public string strGLMask { get; set; }

        public List<List<float>> segDatas { get; set; }
    }
}
