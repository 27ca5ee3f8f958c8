/*
 * Identifies a row of the quantitation tables by its key; validation messages carry one.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public abstract class RowIdBase
    {
        private short batchId;
        private short sampleId;

        protected RowIdBase(short batchId, short sampleId)
        {
            this.batchId = batchId;
            this.sampleId = sampleId;
        }

        public short BatchID
        {
            get { return batchId; }
        }

        public short SampleID
        {
            get { return sampleId; }
        }
    }
}
