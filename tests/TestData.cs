/*
 * Writes the project's file formats, as a user would by hand, into a temporary folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Tests
{
    /// <summary>
    /// Each instance owns one temporary root, which its users write into through PathOf and which
    /// Dispose removes.
    /// </summary>
    internal sealed class TestData : IDisposable
    {
        /// <summary>
        /// A fresh GUID per instance keeps tests that run at the same time out of each other's
        /// folders.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "qa-tests-" + Guid.NewGuid().ToString("N"));

        public TestData()
        {
            Directory.CreateDirectory(Root);
        }

        public string PathOf(string relative)
        {
            // Parent folders are created here, so callers can write to the returned path at once.
            string path = Path.Combine(Root, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return path;
        }

        public static string Sha256(byte[] data)
        {
            using (SHA256 sha = SHA256.Create())
            {
                // Returns 64 lowercase hex characters, with BitConverter's dashes removed.
                return BitConverter.ToString(sha.ComputeHash(data)).Replace("-", "").ToLowerInvariant();
            }
        }

        /// <summary>
        /// Writes XML whose root carries attribute="" and fills in the hash of those bytes.
        /// </summary>
        public string WriteHashed(string relative, string xml, string attribute)
        {
            // The hash covers the XML while the attribute is still empty, not the text that ends
            // up in the file.
            string hash = Sha256(Encoding.UTF8.GetBytes(xml));
            File.WriteAllText(PathOf(relative), xml.Replace(attribute + "=\"\"", attribute + "=\"" + hash + "\""));
            return hash;
        }

        public string WriteBatch(string relative, bool auditTrail = false, string dataVersion = "3")
        {
            // A null dataVersion leaves the DataVersion attribute out entirely.
            return WriteHashed(relative,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<QuantitationDataSet HashCode=\"\" AuditTrail=\"" + (auditTrail ? "true" : "false") +
                "\" AnalysisTimeStamp=\"2026-03-04T05:06:07\"" + (dataVersion == null ? "" : " DataVersion=\"" + dataVersion + "\"") +
                ">\n  <Batch><SampleName>" + relative + "</SampleName></Batch>\n</QuantitationDataSet>\n", "HashCode");
        }

        public string WriteAuditTrail(string relative, string batchHash)
        {
            // The audit trail stores the batch's hash next to its own, which ties it to one batch
            // file.
            return WriteHashed(relative, "<QuantAuditTrail hashCode=\"\" batchHashCode=\"" + batchHash + "\"><Entry>Created</Entry></QuantAuditTrail>", "hashCode");
        }

        public void WriteBinaryBatch(string relative, int dataVersion, string analysisTimeStamp)
        {
            using (BinaryWriter writer = new BinaryWriter(File.Create(PathOf(relative))))
            {
                byte[] hash = new byte[32];
                byte[] batch = Encoding.UTF8.GetBytes("batch data");
                // The header is the magic (4 bytes), four ints (16), the hash bytes (32),
                // dataVersion (4), and BinaryWriter's one-byte length prefix plus the timestamp's
                // UTF-8 bytes. A 19-byte timestamp gives 76. The one-byte prefix holds only for
                // strings under 128 bytes.
                int headerLength = 4 + 4 * 4 + hash.Length + 4 + 1 + Encoding.UTF8.GetByteCount(analysisTimeStamp);
                writer.Write(Encoding.ASCII.GetBytes("QBIN"));
                writer.Write(1);
                writer.Write(headerLength);
                writer.Write(batch.Length);
                writer.Write(hash.Length);
                writer.Write(hash);
                writer.Write(dataVersion);
                writer.Write(analysisTimeStamp);
                writer.Write(batch);
            }
        }

        /// <summary>
        /// Writes a data folder with a file in AcqData, and signs it unless told otherwise.
        /// </summary>
        public string WriteDataFolder(string relative, string marker, bool signed = true)
        {
            // A dummy child "x" makes PathOf create the folder, and GetDirectoryName turns it back
            // into the folder path.
            string folder = PathOf(relative + "/x");
            folder = Path.GetDirectoryName(folder);
            File.WriteAllText(PathOf(relative + "/AcqData/scans.txt"), "0.5 MS1 + 0 100:10\n");
            if (marker != null)
            {
                File.WriteAllText(PathOf(relative + "/" + marker), "<info/>");
            }
            StringBuilder listing = new StringBuilder();
            // Listed files are the scans and, when given, the marker. Each line is "hash  name".
            foreach (string name in new[] { "AcqData/scans.txt", marker })
            {
                if (name != null)
                {
                    listing.Append(Sha256(File.ReadAllBytes(Path.Combine(folder, name)))).Append("  ").Append(name).Append('\n');
                }
            }
            // The signature hashes the listing. An unsigned folder gets 64 '0' characters, the
            // same length as a real digest.
            File.WriteAllText(Path.Combine(folder, "signature.sha256"), signed ? Sha256(Encoding.UTF8.GetBytes(listing.ToString())) : new string('0', 64));
            return folder;
        }

        /// <summary>
        /// Checks the folder as the results window does: one row per checked file or folder.
        /// </summary>
        public static CheckResultsDataSet.BatchFilesDataTable CheckFolder(string folder)
        {
            CheckResultsDataSet dataSet = new CheckResultsDataSet();
            DirectoryChecker checker = new DirectoryChecker(folder, true, true, true, new Dictionary<string, bool>(), null);
            // Each finished check adds a row to the table first and then lets the checker fill it.
            checker.FileCheckComplete += (sender, e) =>
            {
                CheckResultsDataSet.BatchFilesRow row = dataSet.BatchFiles.NewBatchFilesRow();
                dataSet.BatchFiles.AddBatchFilesRow(row);
                ((CheckerBase)sender).ApplyResults(row);
            };
            checker.Check();
            return dataSet.BatchFiles;
        }

        public void Dispose()
        {
            try
            {
                // Only an IOException, such as a file still in use, is ignored. Other errors still
                // fail the test.
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
