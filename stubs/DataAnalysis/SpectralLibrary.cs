/*
 * STAND-IN for the spectral library search of the mass-spectrometry data-analysis core: a
 * spectral library file in the Text format, read whole. The first line is "SpectralLibrary";
 * then, one item a line (blank lines and lines starting with '#' skipped, '.' as decimal point):
 *   Name: NAME            starts an entry
 *   CAS: NUMBER           its CAS number
 *   RT: MINUTES           its retention time (optional)
 *   RI: INDEX             its retention index (optional)
 *   Peaks: MZ:ABUNDANCE ...  spectrum lines (one or more)
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    internal class SpectralLibrary : INistLibrarySearch
    {
        public const string Marker = "SpectralLibrary";

        /// <summary>
        /// Reads the file; FormatException names the line that is wrong.
        /// </summary>
        public SpectralLibrary(string libraryName)
        {
            Entries = new List<LibraryCompoundInfo>();
            string[] lines = File.ReadAllLines(libraryName);
            for (int i = 1; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                int colon = line.IndexOf(':');
                string value = colon < 0 ? "" : line.Substring(colon + 1).Trim();
                try
                {
                    switch (colon < 0 ? line : line.Substring(0, colon))
                    {
                        case "Name":
                            Entries.Add(new LibraryCompoundInfo(value));
                            break;
                        case "CAS":
                            Entries.Last().ReferenceNumber = value;
                            break;
                        case "RT":
                            Entries.Last().RetentionTime = Scan.Number(value);
                            break;
                        case "RI":
                            Entries.Last().RetentionIndex = Scan.Number(value);
                            break;
                        case "Peaks":
                            Entries.Last().Peaks.AddRange(value.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                                .Select(pair => pair.Split(':')).Select(pair => new Peak(Scan.Number(pair[0]), Scan.Number(pair[1]))));
                            break;
                        default:
                            throw new FormatException("unknown item: " + line);
                    }
                }
                catch (Exception e)
                {
                    throw new FormatException(string.Format("{0}, line {1}: {2}", libraryName, i + 1, e.Message), e);
                }
            }
        }

        /// <summary>
        /// The entries in file order; SpectrumId n is Entries[n - 1].
        /// </summary>
        public List<LibraryCompoundInfo> Entries { get; }

        public LibraryCompoundInfo GetCompoundInfo(int spectrumId)
        {
            return Entries[spectrumId - 1];
        }
    }
}
