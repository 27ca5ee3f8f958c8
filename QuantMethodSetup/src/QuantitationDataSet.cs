/*
 * The typed data set of a quantitation method or batch: the tables Batch (one row per sample),
 * TargetCompound, TargetQualifier and Calibration, related Batch -> TargetCompound ->
 * TargetQualifier and TargetCompound -> Calibration. BatchID -1 and SampleID -1 address a
 * method's own rows. Each table raises a change event per column unless ColumnEventsDisabled is
 * set. The tables and rows are in the QuantitationDataSet.*.cs files beside this one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public partial class QuantitationDataSet : DataSet
    {
        private const string CompoundRelation = "Batch_TargetCompound";
        private const string QualifierRelation = "TargetCompound_TargetQualifier";
        private const string CalibrationRelation = "TargetCompound_Calibration";

        private BatchDataTable batch = new BatchDataTable();
        private TargetCompoundDataTable targetCompound = new TargetCompoundDataTable();
        private TargetQualifierDataTable targetQualifier = new TargetQualifierDataTable();
        private CalibrationDataTable calibration = new CalibrationDataTable();
        private AppCommandContext commandContext;
        private bool columnEventsDisabled;

        public QuantitationDataSet()
        {
            DataSetName = "QuantitationDataSet";
            Tables.AddRange(new DataTable[] { batch, targetCompound, targetQualifier, calibration });
            Relations.Add(CompoundRelation, batch.PrimaryKey, GetColumns(targetCompound, "BatchID SampleID"));
            Relations.Add(QualifierRelation, targetCompound.PrimaryKey, GetColumns(targetQualifier, "BatchID SampleID CompoundID"));
            Relations.Add(CalibrationRelation, targetCompound.PrimaryKey, GetColumns(calibration, "BatchID SampleID CompoundID"));
        }

        /// <summary>
        /// A data set owned by the context.
        /// </summary>
        protected QuantitationDataSet(AppCommandContext context)
            : this()
        {
            commandContext = context;
        }

        public BatchDataTable Batch
        {
            get { return batch; }
        }

        public TargetCompoundDataTable TargetCompound
        {
            get { return targetCompound; }
        }

        public TargetQualifierDataTable TargetQualifier
        {
            get { return targetQualifier; }
        }

        public CalibrationDataTable Calibration
        {
            get { return calibration; }
        }

        /// <summary>
        /// The context that owns the data set; null for a data set of its own.
        /// </summary>
        public AppCommandContext CommandContext
        {
            get { return commandContext; }
        }

        /// <summary>
        /// While true, the tables raise no per-column change events.
        /// </summary>
        public bool ColumnEventsDisabled
        {
            get { return columnEventsDisabled; }
            set { columnEventsDisabled = value; }
        }

        /// <summary>
        /// The ISTD the compound refers to by ISTDCompoundID, or null.
        /// </summary>
        public TargetCompoundRow FindRelatedISTDCompoundRow(TargetCompoundRow compoundRow)
        {
            if (compoundRow.IsISTDCompoundIDNull())
                return null;
            return targetCompound.FindByBatchIDSampleIDCompoundID(compoundRow.BatchID, compoundRow.SampleID, compoundRow.ISTDCompoundID);
        }

        /// <summary>
        /// The compounds of the batch sample that use the given compound as their ISTD.
        /// </summary>
        public TargetCompoundRow[] GetDependentTargetCompounds(short batchId, short sampleId, short compoundId)
        {
            return (TargetCompoundRow[])targetCompound.Select("BatchID=" + batchId + " AND SampleID=" + sampleId + " AND ISTDCompoundID=" + compoundId);
        }

        public short[] GetDependentTargetCompoundIDs(short batchId, short sampleId, short compoundId)
        {
            return Array.ConvertAll(GetDependentTargetCompounds(batchId, sampleId, compoundId), row => row.CompoundID);
        }

        /// <summary>
        /// Removes every calibration level of the compound.
        /// </summary>
        public void DeleteAllCalibrationRows(TargetCompoundRow compoundRow)
        {
            foreach (CalibrationRow row in compoundRow.GetCalibrationRows())
            {
                Calibration.RemoveCalibrationRow(row);
            }
        }

        /// <summary>
        /// A new row of the table, not yet added, holding the source row's values of the columns
        /// both tables have, then the given column/value pairs. It is filled with column events
        /// off, since a handler would read its key before the pairs set it.
        /// </summary>
        internal static T NewCopy<T>(DataTable table, DataRow source, params object[] columnValues) where T : DataRow
        {
            QuantitationDataSet dataSet = (QuantitationDataSet)table.DataSet;
            bool eventsDisabled = dataSet.ColumnEventsDisabled;
            dataSet.ColumnEventsDisabled = true;
            try
            {
                T row = (T)table.NewRow();
                foreach (DataColumn column in table.Columns)
                {
                    if (source.Table.Columns.Contains(column.ColumnName))
                    {
                        row[column] = source[column.ColumnName];
                    }
                }
                for (int i = 0; i < columnValues.Length; i += 2)
                {
                    row[(string)columnValues[i]] = columnValues[i + 1];
                }
                return row;
            }
            finally
            {
                dataSet.ColumnEventsDisabled = eventsDisabled;
            }
        }

        /// <summary>
        /// Reads a batch or method file into a new data set: the tables, and the root element's
        /// attributes into its ExtendedProperties.
        /// </summary>
        internal static QuantitationDataSet ReadFile(string path)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(path);

            QuantitationDataSet dataSet = new QuantitationDataSet();
            new BatchAttributes(dataSet).ReadXmlAttributes(document.DocumentElement);
            dataSet.ReadXml(new XmlNodeReader(document), XmlReadMode.IgnoreSchema);
            return dataSet;
        }

        private static DataColumn[] GetColumns(DataTable table, string names)
        {
            return Array.ConvertAll(names.Split(' '), name => table.Columns[name]);
        }

        /// <summary>
        /// Base of the typed tables: builds the columns and raises the per-column change events.
        /// </summary>
        public abstract class TypedTable<TRow> : DataTable where TRow : DataRow
        {
            private Dictionary<string, DataColumnChangeEventHandler> columnHandlers = new Dictionary<string, DataColumnChangeEventHandler>();

            protected TypedTable(string tableName)
                : base(tableName)
            {
            }

            /// <summary>
            /// Adds a column of the type for each space-separated name.
            /// </summary>
            protected void AddColumns(Type type, string names)
            {
                foreach (string name in names.Split(' '))
                {
                    Columns.Add(name, type);
                }
            }

            protected void SetPrimaryKey(string names)
            {
                PrimaryKey = GetColumns(this, names);
            }

            protected void AddColumnHandler(string column, DataColumnChangeEventHandler handler)
            {
                DataColumnChangeEventHandler handlers;
                columnHandlers.TryGetValue(column, out handlers);
                columnHandlers[column] = (DataColumnChangeEventHandler)Delegate.Combine(handlers, handler);
            }

            protected void RemoveColumnHandler(string column, DataColumnChangeEventHandler handler)
            {
                DataColumnChangeEventHandler handlers;
                if (columnHandlers.TryGetValue(column, out handlers))
                {
                    columnHandlers[column] = (DataColumnChangeEventHandler)Delegate.Remove(handlers, handler);
                }
            }

            protected override Type GetRowType()
            {
                return typeof(TRow);
            }

            protected override void OnColumnChanged(DataColumnChangeEventArgs e)
            {
                base.OnColumnChanged(e);
                QuantitationDataSet dataSet = DataSet as QuantitationDataSet;
                DataColumnChangeEventHandler handlers;
                if ((dataSet == null || !dataSet.ColumnEventsDisabled) &&
                    columnHandlers.TryGetValue(e.Column.ColumnName, out handlers) && handlers != null)
                {
                    handlers(this, e);
                }
            }
        }

        /// <summary>
        /// Base of the typed rows. A typed getter of a null value throws StrongTypingException.
        /// </summary>
        public abstract class TypedRow : DataRow
        {
            protected TypedRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            protected T Get<T>(string column)
            {
                object value = this[column];
                if (value == DBNull.Value)
                {
                    throw new StrongTypingException("The value for column '" + column + "' in table '" + Table.TableName + "' is DBNull.", null);
                }
                return (T)value;
            }

            /// <summary>
            /// The child rows of the relation, in the order of the key column.
            /// </summary>
            protected T[] GetChildRows<T>(string relation, string keyColumn) where T : DataRow
            {
                T[] rows = (T[])GetChildRows(relation);
                Array.Sort(rows, (a, b) => ((short)a[keyColumn]).CompareTo((short)b[keyColumn]));
                return rows;
            }
        }
    }
}
