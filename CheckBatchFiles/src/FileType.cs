/*
 * Defines five named file kinds, from Batch through Study.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles
{
    public enum FileType
    {
        Batch,
        ReportResult,
        Sample,
        AcqMethod,
        Study,
    }
}
