/*
 * The batch files open in a batch data set, by batch-file ID.
 */
using System.Collections;
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public class BatchFileCollection : IEnumerable<BatchFile>
    {
        private SortedDictionary<short, BatchFile> files = new SortedDictionary<short, BatchFile>();

        public int Count
        {
            get { return files.Count; }
        }

        public BatchFile this[short id]
        {
            get { return files[id]; }
        }

        public bool Contains(short id)
        {
            return files.ContainsKey(id);
        }

        internal void Add(BatchFile batchFile)
        {
            files.Add(batchFile.ID, batchFile);
        }

        /// <summary>
        /// The lowest ID, from 0 up, that no open file uses.
        /// </summary>
        internal short GetUnusedID()
        {
            short id = 0;
            while (files.ContainsKey(id))
            {
                id++;
            }
            return id;
        }

        public IEnumerator<BatchFile> GetEnumerator()
        {
            return files.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
