/*
 * Key of a TargetCompound table row.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Adds a compound number to the batch and sample numbers inherited from RowIdBase, so a
    /// compound row is identified by all three values.
    /// </summary>
    public class TargetCompoundRowId : RowIdBase
    {
        private short compoundId;

        public TargetCompoundRowId(short batchId, short sampleId, short compoundId)
            : base(batchId, sampleId)
        {
            this.compoundId = compoundId;
        }

        public short CompoundID
        {
            get { return compoundId; }
        }
    }
}
