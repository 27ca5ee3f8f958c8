/*
 * The hash scheme of the project's XML files (batch, method and audit-trail files). The root element
 * carries the hash in an attribute; the hash is the SHA-256 of the file's bytes with that
 * attribute's value left empty, written as 64 lowercase hexadecimal digits.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils.Security
{
    public class XmlHashWriter
    {
        /// <summary>
        /// Computes the hash of a file's bytes whose hash attribute value is empty.
        /// </summary>
        public static string ComputeHashCode(byte[] data)
        {
            using (SHA256 sha = SHA256.Create())
            {
                StringBuilder hash = new StringBuilder();
                foreach (byte b in sha.ComputeHash(data))
                {
                    hash.Append(b.ToString("x2"));
                }
                return hash.ToString();
            }
        }

        /// <summary>
        /// Reads the stream from its start and checks the hash stored in the root element's
        /// attribute. The stream is left open. False when the attribute is missing or does not
        /// agree; XmlException when the stream holds no XML root element.
        /// </summary>
        public static bool CheckHashCode(Stream stream, string hashAttributeName)
        {
            stream.Seek(0, SeekOrigin.Begin);
            byte[] data = new byte[stream.Length];
            int read = 0;
            while (read < data.Length)
            {
                int count = stream.Read(data, read, data.Length - read);
                if (count == 0)
                {
                    throw new EndOfStreamException();
                }
                read += count;
            }

            string stored;
            using (XmlReader reader = XmlReader.Create(new MemoryStream(data), new XmlReaderSettings { XmlResolver = null, DtdProcessing = DtdProcessing.Ignore }))
            {
                reader.MoveToContent();
                if (reader.NodeType != XmlNodeType.Element)
                {
                    throw new XmlException("Root element not found.");
                }
                stored = reader.GetAttribute(hashAttributeName);
            }
            if (string.IsNullOrEmpty(stored))
            {
                return false;
            }

            // The attribute as written, in double or single quotes, with its value taken out.
            int valueLength = Encoding.UTF8.GetByteCount(stored);
            foreach (char quote in new char[] { '"', '\'' })
            {
                byte[] attribute = Encoding.UTF8.GetBytes(hashAttributeName + "=" + quote + stored + quote);
                int index = IndexOf(data, attribute);
                if (index >= 0)
                {
                    int valueStart = index + attribute.Length - 1 - valueLength;
                    byte[] empty = new byte[data.Length - valueLength];
                    Buffer.BlockCopy(data, 0, empty, 0, valueStart);
                    Buffer.BlockCopy(data, valueStart + valueLength, empty, valueStart, data.Length - valueStart - valueLength);
                    return string.Equals(ComputeHashCode(empty), stored, StringComparison.OrdinalIgnoreCase);
                }
            }
            return false;
        }
        private static int IndexOf(byte[] data, byte[] pattern)
        {
            for (int i = 0; i + pattern.Length <= data.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                {
                    j++;
                }
                if (j == pattern.Length)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
