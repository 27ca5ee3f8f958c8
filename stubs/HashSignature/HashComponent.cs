/*
 * STAND-IN for the acquisition system's folder hash-signature component (agtpichashsignature.dll),
 * which cannot be had here. CheckBatchFiles loads it by reflection to verify sample (.d), method
 * (.m) and study (.s) folders.
 *
 * The signature is the file "signature.sha256" at the top of the folder. It holds the SHA-256, as
 * 64 lowercase hexadecimal digits, of a listing of every other file in the folder and its
 * subfolders: one line "<sha256 of the file, lowercase hex>  <path relative to the folder, with
 * '/' separators>\n" per file, the lines sorted by path in ordinal order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Agilent.MSAcquisition.HashSignature
{
    public interface IHashComponent
    {
        /// <summary>
        /// True when the folder's files agree with its signature. signatureFile names another
        /// signature file; null takes the one in the folder.
        /// </summary>
        bool VerifyHash(string folder, string signatureFile);
    }

    public class CHashComponent : IHashComponent
    {
        public const string SignatureFileName = "signature.sha256";

        public bool VerifyHash(string folder, string signatureFile)
        {
            if (signatureFile == null)
            {
                signatureFile = Path.Combine(folder, SignatureFileName);
            }
            if (!File.Exists(signatureFile))
            {
                throw new FileNotFoundException("The folder has no hash signature '" + signatureFile + "'.", signatureFile);
            }
            string stored = File.ReadAllText(signatureFile).Trim();
            return string.Equals(stored, ComputeHash(folder, Path.GetFullPath(signatureFile)), StringComparison.OrdinalIgnoreCase);
        }

        private static string ComputeHash(string folder, string signatureFile)
        {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            List<string> paths = new List<string>();
            foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
            {
                if (!string.Equals(Path.GetFullPath(file), signatureFile, StringComparison.Ordinal))
                {
                    paths.Add(file.Substring(root.Length).Replace(Path.DirectorySeparatorChar, '/'));
                }
            }
            paths.Sort(StringComparer.Ordinal);

            StringBuilder listing = new StringBuilder();
            using (SHA256 sha = SHA256.Create())
            {
                foreach (string path in paths)
                {
                    listing.Append(Hex(sha.ComputeHash(File.ReadAllBytes(Path.Combine(root, path))))).Append("  ").Append(path).Append('\n');
                }
                return Hex(sha.ComputeHash(Encoding.UTF8.GetBytes(listing.ToString())));
            }
        }

        private static string Hex(byte[] hash)
        {
            StringBuilder text = new StringBuilder();
            foreach (byte b in hash)
            {
                text.Append(b.ToString("x2"));
            }
            return text.ToString();
        }
    }
}
