/*
 * The global attributes of a batch or method: read from a binary batch header or from the
 * attributes of a batch file's root element.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public class BatchAttributes
    {
        private DateTime analysisTimeStamp;
        private int dataVersion;

        public BatchAttributes()
        {
        }

        /// <summary>
        /// When the batch was last analyzed.
        /// </summary>
        public DateTime AnalysisTimeStamp
        {
            get { return analysisTimeStamp; }
            set { analysisTimeStamp = value; }
        }

        /// <summary>
        /// The version of the data held in the batch.
        /// </summary>
        public int DataVersion
        {
            get { return dataVersion; }
            set { dataVersion = value; }
        }
    }
}
