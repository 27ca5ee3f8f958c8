/*
 * A compound of an acquisition method: the ions acquired for it. For SIM the acquired ion is the
 * precursor m/z and there are no product ions.
 */
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public interface IAcquisitionCompound
    {
        string Name { get; }

        MSScanType ScanType { get; }

        double PrecursorIonMZ { get; }

        List<double> ProductIonMZs { get; }

        /// <summary>
        /// How the ion of the product m/z is acquired.
        /// </summary>
        ScanElement GetScanElement(double productMz);
    }
}
