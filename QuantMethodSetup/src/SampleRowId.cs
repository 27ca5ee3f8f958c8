/*
 * Key of a Batch table row: one sample of a batch.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public class SampleRowId : RowIdBase
    {
        public SampleRowId(short batchId, short sampleId)
            : base(batchId, sampleId)
        {
        }
    }
}
