/*
 * Writes each result row as one label:value line per column. The label comes from the Label_
 * resource for the column name, or is the column name itself when no resource exists.
 */
using System;
using System.Text;
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles.Properties;
using System.Data;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles {
  public class GenericFormatter : Formatter {
    public GenericFormatter(TextWriter writer, bool closeOnDispose)
      : base(writer, closeOnDispose) {
    }

    /// <summary>
    /// Write a <c>BatchFilesRow</c> to the output stream.
    /// </summary>
    /// <param name="row">The <c>CheckResultsDataSet.BatchFilesRow</c> object.</param>
    public override void WriteFileCheck(CheckResultsDataSet.BatchFilesRow row) {
      if (row == null) {
        throw new ArgumentNullException("row");
      }

      string delimeter = ":";
      foreach (DataColumn column in row.Table.Columns) {
        string label = Properties.Resources.ResourceManager.GetString("Label_" + column.ColumnName);
        if (label == null) {
          label = column.ColumnName;
        }

        Writer.Write(label);
        Writer.Write(delimeter);
        // A null cell leaves just the label and colon. For example, DataVersion with value 3 and
        // no resource label prints DataVersion:3. Records follow each other with no blank line
        // between them.
        if (!row.IsNull(column)) {
          Writer.Write(row[column]);
        }
        Writer.WriteLine();
        Writer.Flush();
      }
    }
  }
}
