/*
 * Key of a TargetQualifier table row.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Extends the compound key with a qualifier number, and because it derives from
    /// TargetCompoundRowId it can be passed wherever a compound key is expected.
    /// </summary>
    public class TargetQualifierRowId : TargetCompoundRowId
    {
        private short qualifierId;

        public TargetQualifierRowId(short batchId, short sampleId, short compoundId, short qualifierId)
            : base(batchId, sampleId, compoundId)
        {
            this.qualifierId = qualifierId;
        }

        public short QualifierID
        {
            get { return qualifierId; }
        }
    }
}
