/*
 * The header of a binary batch file. All numbers are little-endian:
 *   4 bytes   magic "QBIN"
 *   int32     file format version (1 or more)
 *   int32     header length in bytes, counted from the start of the file
 *   int32     batch length: bytes of batch data that follow the header
 *   int32     hash code length (0 to 64), then that many bytes of hash code
 *   int32     data version
 *   string    analysis timestamp, XML dateTime text, prefixed by its length as BinaryWriter writes it
 */
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public class BinaryBatch
    {
        private static readonly byte[] Magic = Encoding.ASCII.GetBytes("QBIN");
        private const int MaxHashCodeLength = 64;

        /// <summary>
        /// Reads the header at the reader's position and fills attributes. Returns false, and
        /// never throws, when the stream does not hold a binary batch header.
        /// </summary>
        public static bool ReadFileHeader(out int fileFormatVersion, out int headerLength, out int batchLength, out int hashCodeLength, out byte[] hashCodeValue, BinaryReader reader, BatchAttributes attributes)
        {
            fileFormatVersion = 0;
            headerLength = 0;
            batchLength = 0;
            hashCodeLength = 0;
            hashCodeValue = null;
            try
            {
                long start = reader.BaseStream.Position;
                byte[] magic = reader.ReadBytes(Magic.Length);
                if (magic.Length != Magic.Length || Encoding.ASCII.GetString(magic) != "QBIN")
                {
                    return false;
                }
                fileFormatVersion = reader.ReadInt32();
                headerLength = reader.ReadInt32();
                batchLength = reader.ReadInt32();
                hashCodeLength = reader.ReadInt32();
                if (fileFormatVersion < 1 || batchLength < 0 || hashCodeLength < 0 || hashCodeLength > MaxHashCodeLength)
                {
                    return false;
                }
                hashCodeValue = reader.ReadBytes(hashCodeLength);
                if (hashCodeValue.Length != hashCodeLength)
                {
                    return false;
                }
                int dataVersion = reader.ReadInt32();
                DateTime analysisTimeStamp = XmlConvert.ToDateTime(reader.ReadString(), XmlDateTimeSerializationMode.Local);
                if (reader.BaseStream.Position - start != headerLength || reader.BaseStream.Length - start < (long)headerLength + batchLength)
                {
                    return false;
                }
                attributes.DataVersion = dataVersion;
                attributes.AnalysisTimeStamp = analysisTimeStamp;
                return true;
            }
            catch (EndOfStreamException)
            {
                return false;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }
}
