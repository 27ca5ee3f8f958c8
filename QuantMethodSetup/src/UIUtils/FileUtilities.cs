/*
 * Names of the quantitation files and folders.
 */
using System.IO;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils
{
    public static class FileUtilities
    {
        /// <summary>
        /// Extension of an XML batch file, without the leading dot.
        /// </summary>
        public const string XmlBatchFileExtension = "batch.xml";

        /// <summary>
        /// Extension of a binary batch file, without the leading dot.
        /// </summary>
        public const string BinBatchFileExtension = "batch.bin";

        /// <summary>
        /// The report result file that a batch folder may hold.
        /// </summary>
        public const string ReportResultFileName = "QuantReportResults.xml";

        /// <summary>
        /// The audit trail of the report result file, beside it.
        /// </summary>
        public const string ReportAuditTrailFileName = "QuantReportAuditTrail.xml";

        private const string ResultsFolderName = "QuantResults";

        /// <summary>
        /// The folder, inside a batch folder, that holds the batch's results; it may not exist.
        /// </summary>
        public static string GetResultsFolder(string batchFolder)
        {
            return Path.Combine(batchFolder, ResultsFolderName);
        }
    }
}
