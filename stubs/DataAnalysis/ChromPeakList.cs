/*
 * STAND-IN for the mass-spectrometry data-analysis core: the peaks of a chromatogram, by
 * retention time.
 */
using System.Collections.Generic;
using System.Linq;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public class ChromPeakList : List<IChromPeak>, IChromPeakList
    {
        public double MaxHeight
        {
            get { return Count == 0 ? 0 : this.Max(p => p.Height); }
        }

        public double MaxArea
        {
            get { return Count == 0 ? 0 : this.Max(p => p.Area); }
        }
    }
}
