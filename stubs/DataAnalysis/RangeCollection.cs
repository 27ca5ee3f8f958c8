/*
 * STAND-IN for the mass-spectrometry data-analysis core: an ordered list of ranges (time segments,
 * noise regions, m/z windows).
 */
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public class RangeCollection : List<IRange>
    {
    }
}
