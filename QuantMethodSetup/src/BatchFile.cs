/*
 * A batch file opened into a context's batch data set, under its batch-file ID.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public class BatchFile
    {
        private short id;
        private string dataPath;
        private string fileName;
        private bool readOnly;
        private BatchAttributes batchAttributes;

        internal BatchFile(short id, string dataPath, string fileName, bool readOnly, BatchAttributes batchAttributes)
        {
            this.id = id;
            this.dataPath = dataPath;
            this.fileName = fileName;
            this.readOnly = readOnly;
            this.batchAttributes = batchAttributes;
        }

        /// <summary>
        /// The BatchID of this file's rows in the batch data set.
        /// </summary>
        public short ID
        {
            get { return id; }
        }

        /// <summary>
        /// The folder the batch file was opened from.
        /// </summary>
        public string DataPath
        {
            get { return dataPath; }
        }

        public string FileName
        {
            get { return fileName; }
        }

        public bool ReadOnly
        {
            get { return readOnly; }
        }

        /// <summary>
        /// The attributes read from the file's root element.
        /// </summary>
        public BatchAttributes BatchAttributes
        {
            get { return batchAttributes; }
        }
    }
}
