/*
 * Key of a Calibration table row: one calibration level of a compound.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public class CalibrationRowId : TargetCompoundRowId
    {
        private short levelId;

        public CalibrationRowId(short batchId, short sampleId, short compoundId, short levelId)
            : base(batchId, sampleId, compoundId)
        {
            this.levelId = levelId;
        }

        public short LevelID
        {
            get { return levelId; }
        }
    }
}
