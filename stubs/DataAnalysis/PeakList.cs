/*
 * STAND-IN for the mass-spectrometry data-analysis core: the peaks of a spectrum, by m/z.
 */
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public class PeakList : List<IPeak>, IPeakList
    {
    }
}
