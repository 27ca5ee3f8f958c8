/*
 * How one ion of an acquisition compound is acquired.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public class ScanElement
    {
        private IonPolarity ionPolarity;

        internal ScanElement(IonPolarity ionPolarity)
        {
            this.ionPolarity = ionPolarity;
        }

        public IonPolarity IonPolarity
        {
            get { return ionPolarity; }
        }
    }
}
