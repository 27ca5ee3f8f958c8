/*
 * Writes results as delimited text. The constructor writes one header row of column labels, and
 * each WriteFileCheck call writes one row with its values in the same column order.
 */
using System;
using System.Text;
using System.IO;
using System.Data;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles.Properties;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles {
  public class TextFormatter : Formatter {
    private string m_delimiter;

    public TextFormatter(TextWriter writer, bool closeOnDispose, string delimiter)
      : base(writer, closeOnDispose) {
      m_delimiter = delimiter;

      // A fresh data set supplies the column list, so the header follows the BatchFiles schema
      // before any row exists. Labels use the same resource lookup and fallback as
      // GenericFormatter.
      using (CheckResultsDataSet dataSet = new CheckResultsDataSet()) {
        for (int index = 0; index < dataSet.BatchFiles.Columns.Count; index++) {
          DataColumn column = dataSet.BatchFiles.Columns[index];

          string label = Properties.Resources.ResourceManager.GetString("Label_" + column.ColumnName);
          if (label == null) {
            label = column.ColumnName;
          }

          if (0 < index) {
            Writer.Write(m_delimiter);
          }
          Writer.Write(label);
        }

        Writer.WriteLine();
        Writer.Flush();
      }
    }

    /// <summary>
    /// Write a <c>BatchFilesRow</c> to the output stream.
    /// </summary>
    /// <param name="row">The <c>CheckResultsDataSet.BatchFilesRow</c> object.</param>
    public override void WriteFileCheck(CheckResultsDataSet.BatchFilesRow row) {
      if (row == null) {
        throw new ArgumentNullException("row");
      }

      for (int index = 0; index < row.Table.Columns.Count; index++) {
        DataColumn column = row.Table.Columns[index];
        // The delimiter goes only between fields, and a null cell stays empty. With a comma and
        // three columns whose middle one is null, the line reads a,,c.
        if (0 < index) {
          Writer.Write(m_delimiter);
        }
        if (!row.IsNull(column)) {
          Writer.Write(row[column]);
        }
      }
      Writer.WriteLine();
      Writer.Flush();
    }
  }
}
