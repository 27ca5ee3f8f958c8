/*
 * Writes and checks quantitation batch files. A batch file is XML whose root element
 * QuantitationDataSet carries the file's hash in its HashCode attribute, by the scheme of
 * XmlHashWriter.
 */
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils.Security;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public class BatchWriter
    {
        /// <summary>
        /// The root attribute that holds a batch file's hash.
        /// </summary>
        public const string HashCodeAttribute = "HashCode";

        /// <summary>
        /// True when the stream's stored hash agrees with its content. The stream is left open.
        /// </summary>
        public static bool CheckHashCode(Stream stream)
        {
            return XmlHashWriter.CheckHashCode(stream, HashCodeAttribute);
        }
    }
}
