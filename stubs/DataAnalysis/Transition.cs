/*
 * STAND-IN for the mass-spectrometry data-analysis core: one ion transition of the acquired data,
 * identified by scan type, polarity, precursor m/z and product m/z.
 */
using System.Globalization;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public class Transition
    {
        public Transition(MSScanType scanType, IonPolarity polarity, double precursorMz, double productMz)
        {
            ScanType = scanType;
            Polarity = polarity;
            PrecursorMz = precursorMz;
            ProductMz = productMz;
        }

        /// <summary>
        /// A SIM ion: scan type SelectedIon, precursor and product m/z = the ion (its own selected ion).
        /// </summary>
        public Transition(IonPolarity polarity, double mz)
            : this(MSScanType.SelectedIon, polarity, mz, mz)
        {
        }

        public MSScanType ScanType { get; }

        public IonPolarity Polarity { get; }

        public double PrecursorMz { get; }

        public double ProductMz { get; }

        public string Key
        {
            get { return GetKey(ScanType, Polarity, PrecursorMz, ProductMz); }
        }

        /// <summary>
        /// "ScanType/Polarity/precursor/product" with the m/z values to 4 decimals, e.g.
        /// "MultipleReaction/Positive/150.1000/91.0000".
        /// </summary>
        public static string GetKey(MSScanType scanType, IonPolarity polarity, double precursorMz, double productMz)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}/{1}/{2:F4}/{3:F4}",
                scanType, polarity, precursorMz, productMz);
        }
    }
}
