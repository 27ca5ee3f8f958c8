/*
 * STAND-IN for the mass-spectrometry data-analysis core: the parameters of the chromatogram peak
 * finder (ChromPeakFinder), stored as XML in a compound's IntegrationParameters, e.g.
 * <PSetClaireIntegrator PeakThreshold="1" DetectionStart="0" DetectionEnd="0" />
 */
using System.Globalization;
using System.Xml.Linq;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public class PSetClaireIntegrator
    {
        public PSetClaireIntegrator()
        {
            PeakThreshold = 1;
        }

        /// <summary>
        /// Smallest peak kept: its rise above the valleys beside it, in percent of the
        /// chromatogram's abundance range (largest minus smallest point).
        /// </summary>
        public double PeakThreshold { get; set; }

        /// <summary>
        /// When DetectionEnd &gt; DetectionStart, only peaks whose apex lies in
        /// [DetectionStart, DetectionEnd] (minutes) are kept; otherwise the whole chromatogram.
        /// </summary>
        public double DetectionStart { get; set; }

        public double DetectionEnd { get; set; }

        public string WriteXML()
        {
            return new XElement("PSetClaireIntegrator",
                new XAttribute("PeakThreshold", PeakThreshold),
                new XAttribute("DetectionStart", DetectionStart),
                new XAttribute("DetectionEnd", DetectionEnd)).ToString();
        }

        /// <summary>
        /// Reads what WriteXML wrote; absent attributes keep their defaults.
        /// </summary>
        public static PSetClaireIntegrator ReadXML(string xml)
        {
            XElement e = XElement.Parse(xml);
            PSetClaireIntegrator p = new PSetClaireIntegrator();
            p.PeakThreshold = Read(e, "PeakThreshold", p.PeakThreshold);
            p.DetectionStart = Read(e, "DetectionStart", p.DetectionStart);
            p.DetectionEnd = Read(e, "DetectionEnd", p.DetectionEnd);
            return p;
        }

        private static double Read(XElement e, string name, double defaultValue)
        {
            XAttribute a = e.Attribute(name);
            return a == null ? defaultValue : double.Parse(a.Value, CultureInfo.InvariantCulture);
        }
    }
}
