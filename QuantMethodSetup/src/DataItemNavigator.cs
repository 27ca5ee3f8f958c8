/*
 * Locates the data of a batch's items.
 */
using System.IO;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public static class DataItemNavigator
    {
        /// <summary>
        /// The absolute path of the sample's data folder: its DataFileName in its DataPathName,
        /// or when that is empty in the folder of its batch file.
        /// </summary>
        public static string GetFullSampleDataPath(BatchDataSet batchDataSet, QuantitationDataSet.BatchRow sampleRow)
        {
            string folder = sampleRow.IsDataPathNameNull() ? batchDataSet.BatchFiles[sampleRow.BatchID].DataPath : sampleRow.DataPathName;
            return Path.GetFullPath(Path.Combine(folder, sampleRow.DataFileName));
        }
    }
}
