/*
 * STAND-IN for the deconvolution engine of the mass-spectrometry data-analysis core: the
 * parameters of ChromData.RunDeconvolution, read from an optional XML file whose root element
 * may hold apexTolerance and mzTolerance; absent values keep their defaults.
 */
using System.Xml.Linq;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public class ComponentPerceptionParams
    {
        public ComponentPerceptionParams(string configFileName)
        {
            XElement root = ConfigFile.Load(configFileName);
            ChromRangeHigh = double.MaxValue;
            ApexTolerance = ConfigFile.Read(root, "apexTolerance", 0.02);
            MzTolerance = ConfigFile.Read(root, "mzTolerance", 0.3);
        }

        /// <summary>
        /// The retention time range deconvoluted (minutes); by default the whole run.
        /// </summary>
        public double ChromRangeLow { get; set; }

        public double ChromRangeHigh { get; set; }

        /// <summary>
        /// Ion peaks whose apexes lie within this many minutes of a component's largest peak
        /// belong to that component.
        /// </summary>
        public double ApexTolerance { get; set; }

        /// <summary>
        /// Half width of the m/z window each ion's trace is extracted in.
        /// </summary>
        public double MzTolerance { get; set; }
    }
}
