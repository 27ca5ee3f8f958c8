/*
 * A compound read from a sample's acquisition method. All its ions share one polarity: its own,
 * or when it has none the acquisition method's default.
 */
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    internal class AcquisitionCompound : IAcquisitionCompound
    {
        /// <summary>
        /// The owning method is kept so a missing polarity can be taken from its default each time
        /// it is needed.
        /// </summary>
        private AcquisitionMethod acqMethod;
        private string name;
        private MSScanType scanType;
        /// <summary>
        /// Null means the compound has no polarity of its own.
        /// </summary>
        private IonPolarity? ionPolarity;
        private double precursorIonMz;
        /// <summary>
        /// The list passed in is kept and handed out by ProductIonMZs, so the caller and this
        /// compound share one list.
        /// </summary>
        private List<double> productIonMzs;

        internal AcquisitionCompound(AcquisitionMethod acqMethod, string name, MSScanType scanType,
            IonPolarity? ionPolarity, double precursorIonMz, List<double> productIonMzs)
        {
            this.acqMethod = acqMethod;
            this.name = name;
            this.scanType = scanType;
            this.ionPolarity = ionPolarity;
            this.precursorIonMz = precursorIonMz;
            this.productIonMzs = productIonMzs;
        }

        public string Name
        {
            get { return name; }
        }

        public MSScanType ScanType
        {
            get { return scanType; }
        }

        public double PrecursorIonMZ
        {
            get { return precursorIonMz; }
        }

        public List<double> ProductIonMZs
        {
            get { return productIonMzs; }
        }

        public ScanElement GetScanElement(double productMz)
        {
            // Every call gives an element with the same polarity whatever productMz is: the
            // compound's own, or, when that is null, the method's default at the time of the call,
            // so a later SetDefaultIonPolarity still takes effect.
            return new ScanElement(ionPolarity ?? acqMethod.DefaultIonPolarity);
        }
    }
}
