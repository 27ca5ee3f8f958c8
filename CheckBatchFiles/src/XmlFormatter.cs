/*
 * Writes results as an XML document. Its CheckBatchFiles root, opened here and closed in Dispose,
 * holds one BatchFile element per row with a child element named after each column.
 */
using System;
using System.IO;
using System.Xml;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles {
  public class XmlFormatter : Formatter {
    private XmlTextWriter m_xmlWriter;
    private bool m_closeOnDispose;

    public XmlFormatter(TextWriter writer, bool closeOnDispose)
      : base(writer, false) {
      m_closeOnDispose = closeOnDispose;

      m_xmlWriter = new XmlTextWriter(writer);
      m_xmlWriter.WriteStartDocument();
      m_xmlWriter.WriteStartElement("CheckBatchFiles");

    }

    /// <summary>
    /// The document is complete only after this writes the end of the root element, and only when
    /// disposing is true.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        if (disposing) {
          m_xmlWriter.WriteEndElement();
          m_xmlWriter.WriteEndDocument();
          m_xmlWriter.Flush();
          // Closing the XML writer closes the writer under it too, so it is closed only when
          // asked to; else the caller's writer stays open.
          if (m_closeOnDispose) {
            Writer.Flush();
            Writer.Dispose();
            m_xmlWriter.Close();
          }
          m_xmlWriter = null;
        }
      } finally {
        base.Dispose(disposing);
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

      m_xmlWriter.WriteStartElement("BatchFile");
      for (int index = 0; index < row.Table.Columns.Count; index++) {
        string valueString;
        // Booleans and dates go through XmlConvert, with dates in local time plus offset. A null
        // cell holds DBNull, whose ToString gives an empty element.
        if (row[index] is bool) {
          valueString = XmlConvert.ToString((bool)row[index]);
        } else if (row[index] is string) {
          valueString = (string)row[index];
        } else if (row[index] is DateTime) {
          valueString = XmlConvert.ToString((DateTime)row[index], XmlDateTimeSerializationMode.Local);
        } else {
          valueString = row[index].ToString();
        }

        m_xmlWriter.WriteElementString(row.Table.Columns[index].ColumnName, valueString);
      }

      m_xmlWriter.WriteEndElement();
      // Must flush now otherwise we will miss output in respose to Ctrl+C.
      m_xmlWriter.Flush();
    }
  }
}
