/*
 * The rules a check rests on: how each checker reads what it finds, as DirectoryChecker runs it, and
 * how the program handles errors nothing else catches.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils;
using Xunit;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Tests
{
    public class CheckRulesTests : IDisposable
    {
        private readonly TestData m_data = new TestData();

        public void Dispose()
        {
            m_data.Dispose();
        }

        /// <summary>
        /// Checks the data folder as the results window does and returns the row of one path.
        /// </summary>
        private DataRow Check(string relative)
        {
            // Every call checks the whole data folder again and then filters the rows by FilePath.
            // The path goes into the filter string between single quotes, so it must not contain a
            // quote. The [0] index throws if no row has that path.
            return ((CheckResultsDataSet.BatchFilesRow[])TestData.CheckFolder(m_data.Root).Select("FilePath='" + m_data.PathOf(relative) + "'"))[0];
        }

        /// <summary>
        /// Both contents are unreadable as a batch. The check must record that on the row and must
        /// not throw: Error is set, HashCodeValid has no value, and the reason is stored as that
        /// column's error.
        /// </summary>
        [Theory]
        [InlineData("ab")]
        [InlineData("QBIN\u0001\u0000\u0000\u0000")]
        public void ABatchFileThatIsNeitherBinaryNorXml_IsReportedNotThrown(string content)
        {
            // ASCII writes each of these characters as exactly one byte, so the file holds the
            // text unchanged.
            File.WriteAllText(m_data.PathOf("Broken.batch.xml"), content, Encoding.ASCII);
            DataRow row = Check("Broken.batch.xml");
            Assert.Equal(true, row["Error"]);
            Assert.Equal(DBNull.Value, row["HashCodeValid"]);
            Assert.NotEqual(string.Empty, row.GetColumnError("HashCodeValid"));
        }

        [Fact]
        public void ABinaryHeaderWhoseLengthsDisagree_IsNotTakenForABinaryBatch()
        {
            // A valid binary batch is written first so that only the single byte changed below can
            // be the cause of the result.
            m_data.WriteBinaryBatch("Run.batch.bin", 4, "2025-01-02T03:04:05");
            byte[] bytes = File.ReadAllBytes(m_data.PathOf("Run.batch.bin"));
            // One header byte at offset 8 is raised by one. The file can no longer be read as a
            // binary batch, so DataVersion is never filled and stays DBNull.
            bytes[8]++;
            File.WriteAllBytes(m_data.PathOf("Run.batch.bin"), bytes);
            DataRow row = Check("Run.batch.bin");
            Assert.Equal(true, row["Error"]);
            Assert.Equal(DBNull.Value, row["DataVersion"]);
        }

        /// <summary>
        /// The two cases are a missing attribute and one that is not a number. Messages must carry
        /// the same text as the DataVersion column error. HashCodeValid must still be true, because
        /// the file is written with a matching hash.
        /// </summary>
        [Theory]
        [InlineData(null, "Could not find attribute 'DataVersion'.")]
        [InlineData("three", "Input string was not in a correct format.")]
        public void AMissingOrBadDataVersion_IsAnErrorOfThatColumn(string dataVersion, string message)
        {
            m_data.WriteBatch("Run.batch.xml", dataVersion: dataVersion);
            DataRow row = Check("Run.batch.xml");
            Assert.Equal(new object[] { true, true, message }, new[] { row["Error"], row["HashCodeValid"], row["Messages"] });
            Assert.Equal(message, row.GetColumnError("DataVersion"));
        }

        [Theory]
        [InlineData("HashCode=''", true)]
        [InlineData("", false)]
        public void TheHashCode_MayBeSingleQuotedAndMustBePresent(string attribute, bool valid)
        {
            // The attribute is either an empty single-quoted HashCode or absent. The hash is taken
            // over this text with the value still empty.
            string xml = "<QuantitationDataSet " + attribute + " AnalysisTimeStamp=\"2026-01-01T00:00:00\" DataVersion=\"1\"><Batch/></QuantitationDataSet>";
            string hash = TestData.Sha256(Encoding.UTF8.GetBytes(xml));
            // The Replace only puts the hash into the single-quoted attribute. In the "" case it
            // finds nothing, so the file has no HashCode at all and the expected result is false.
            // File.WriteAllText writes UTF-8 without a byte order mark, which matches the bytes
            // that were hashed.
            File.WriteAllText(m_data.PathOf("Run.batch.xml"), xml.Replace("HashCode=''", "HashCode='" + hash + "'"));
            Assert.Equal(valid, Check("Run.batch.xml")["HashCodeValid"]);
        }

        [Fact]
        public void AFileWithoutTheDataSetRoot_ReportsTheMissingElement()
        {
            // The hash is correct (HashCodeValid is expected true), but the root element is not
            // the data set, so loading stops with that element named in Messages.
            m_data.WriteHashed("Run.batch.xml", "<Other HashCode=\"\"/>", "HashCode");
            DataRow row = Check("Run.batch.xml");
            Assert.Equal(new object[] { true, true, "Failed to load the <QuantitationDataSet> element from the file." },
                         new[] { row["Error"], row["HashCodeValid"], row["Messages"] });
        }

        [Fact]
        public void ADataFolderWithoutSignature_IsInvalidWithTheReason()
        {
            string folder = m_data.WriteDataFolder("Sample.d", null);
            // Deleting the signature file leaves a data folder that cannot be checked, which is
            // reported as invalid with a reason, not as an error.
            File.Delete(Path.Combine(folder, "signature.sha256"));
            DataRow row = Check("Sample.d");
            Assert.Equal(false, row["HashCodeValid"]);
            // Only the start is compared because the message goes on past this text.
            Assert.StartsWith("The folder has no hash signature", (string)row["Messages"]);
        }

        [Fact]
        public void AnXmlFormatterNotToClose_EndsItsDocumentAndLeavesTheWriterOpen()
        {
            m_data.WriteBatch("Run.batch.xml");
            StringWriter writer = new StringWriter();
            // The false argument keeps the StringWriter open. Disposing the formatter must still
            // write the end tags of the document.
            using (XmlFormatter formatter = new XmlFormatter(writer, false))
            {
                // The folder holds only Run.batch.xml, so its row is the first one.
                formatter.WriteFileCheck((CheckResultsDataSet.BatchFilesRow)TestData.CheckFolder(m_data.Root).Rows[0]);
            }
            // A closed StringWriter would throw ObjectDisposedException here, so this write shows
            // the writer is still open.
            writer.Write("<!-- more -->");
            Assert.Contains("<FilePath>" + m_data.PathOf("Run.batch.xml") + "</FilePath>", writer.ToString());
            // The closing tags must come directly before the appended comment, so nothing is
            // written after the document ends.
            Assert.EndsWith("</BatchFile></CheckBatchFiles><!-- more -->", writer.ToString());
        }

        [Fact]
        public void AnUnhandledErrorOnTheUIThread_IsShownWithTheErrorReportWritten()
        {
            string shown = null;
            // The handler is set up before any form is shown. It is undone in the finally block so
            // that it does not carry over into other tests.
            UnhandledExceptionHandler.Setup(true, "CheckRules Test", "reports@example.test", false, true);
            try
            {
                using (Form form = new Form())
                using (Ui.Answer(f =>
                {
                    if (f.GetType().Name != "MessageBoxForm") return false;
                    shown = Ui.TextOf(f);
                    f.Close();
                    return true;
                }))
                {
                    // Only the first paint throws. Any later repaint, for example once the message
                    // box has closed, draws normally.
                    bool thrown = false;
                    form.Paint += (sender, e) =>
                    {
                        if (!thrown)
                        {
                            thrown = true;
                            throw new InvalidOperationException("broken on purpose");
                        }
                    };
                    form.Show();
                    // Invalidate makes Windows Forms raise Paint on the UI thread, so the
                    // exception reaches the handler there and not this test's code.
                    form.Invalidate();
                    // The assertion fails if no message box text has been recorded before the wait
                    // gives up.
                    Assert.True(Ui.PumpUntil(() => shown != null, 10000));
                }
            }
            finally
            {
                UnhandledExceptionHandler.Cleanup();
            }
            Assert.StartsWith("broken on purpose", shown);
            // The report path is taken to be the text between the first and the last single quote
            // in the message. For example, "written to 'r.txt'." gives r.txt.
            string report = shown.Substring(shown.IndexOf('\'') + 1, shown.LastIndexOf('\'') - shown.IndexOf('\'') - 1);
            string text = File.ReadAllText(report);
            // The report is deleted so the test leaves no file behind.
            File.Delete(report);
            Assert.StartsWith("To: reports@example.test", text);
            Assert.Contains("InvalidOperationException: broken on purpose", text);
            Assert.Contains("Please send it to reports@example.test.", shown);
        }
    }
}
