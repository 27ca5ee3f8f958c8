/*
 * The batches open in a context. Each batch file is read into the data set under its own
 * batch-file ID, which becomes the BatchID of its rows; the attributes of the file last opened
 * are kept in the ExtendedProperties.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public class BatchDataSet : QuantitationDataSet
    {
        private BatchFileCollection batchFiles = new BatchFileCollection();

        internal BatchDataSet(AppCommandContext context)
            : base(context)
        {
        }

        public BatchFileCollection BatchFiles
        {
            get { return batchFiles; }
        }

        /// <summary>
        /// True when the batch records an audit trail.
        /// </summary>
        public bool AuditTrail
        {
            get { return new BatchAttributes(this).AuditTrail; }
        }

        /// <summary>
        /// Reads the batch file (batchFileName, with the XML batch extension added when it lacks
        /// it) from the folder; returns its batch-file ID.
        /// </summary>
        public short OpenBatchTable(string batchDataPath, string batchFileName, bool readOnly)
        {
            string fileName = batchFileName;
            if (!fileName.EndsWith("." + FileUtilities.XmlBatchFileExtension, StringComparison.OrdinalIgnoreCase))
            {
                fileName += "." + FileUtilities.XmlBatchFileExtension;
            }
            QuantitationDataSet file = ReadFile(Path.Combine(batchDataPath, fileName));

            short id = batchFiles.GetUnusedID();
            foreach (DataTable fileTable in file.Tables)
            {
                DataTable table = Tables[fileTable.TableName];
                foreach (DataRow row in fileTable.Rows)
                {
                    table.Rows.Add(NewCopy<DataRow>(table, row, "BatchID", id));
                }
            }
            AcceptChanges();

            new BatchAttributes(this).LoadFromExtendedProperties(file);
            BatchAttributes attributes = new BatchAttributes();
            attributes.LoadFromExtendedProperties(file);
            batchFiles.Add(new BatchFile(id, batchDataPath, batchFileName, readOnly, attributes));
            return id;
        }

        /// <summary>
        /// The sample whose compounds make up the batch's method: the first sample, by SampleID,
        /// that has compounds; null when none has.
        /// </summary>
        public BatchRow GetMethodSample(short batchId)
        {
            foreach (BatchRow row in Batch.Select("BatchID=" + batchId, "SampleID"))
            {
                if (row.GetTargetCompoundRows().Length > 0)
                {
                    return row;
                }
            }
            return null;
        }

        /// <summary>
        /// The highest abundance of the compound's chromatogram, extracted as the compound row
        /// says, over the samples that have a data file; 0 when there is none.
        /// </summary>
        public double GetFixedYScaleForChromatogram(TargetCompoundRow compoundRow)
        {
            double yScale = 0;
            foreach (BatchRow row in Batch.Select("DataFileName IS NOT NULL"))
            {
                IMSDataAccess data = MSDataAccess.OpenSampleData(this, row.BatchID, row.SampleID, DataItemNavigator.GetFullSampleDataPath(this, row));
                try
                {
                    yScale = data.GetCompoundChromatogram(compoundRow, false).YValues.Concat(new[] { yScale }).Max();
                }
                finally
                {
                    data.CloseSampleData();
                }
            }
            return yScale;
        }

        /// <summary>
        /// Moves the calibration levels of fromRow's compounds onto the compounds of toRow with
        /// the same CompoundID, replacing their levels.
        /// </summary>
        public void MoveCalibrationData(BatchRow fromRow, BatchRow toRow)
        {
            foreach (TargetCompoundRow fromCompound in fromRow.GetTargetCompoundRows())
            {
                TargetCompoundRow toCompound = TargetCompound.FindByBatchIDSampleIDCompoundID(toRow.BatchID, toRow.SampleID, fromCompound.CompoundID);
                if (toCompound == null)
                    continue;
                DeleteAllCalibrationRows(toCompound);
                foreach (CalibrationRow row in fromCompound.GetCalibrationRows())
                {
                    row.BeginEdit();
                    row.BatchID = toRow.BatchID;
                    row.SampleID = toRow.SampleID;
                    row.EndEdit();
                }
            }
        }
    }
}
