/*
 * The .NET numeric format strings with which each kind of numeric column is shown.
 */
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public class NumberFormat
    {
        private Dictionary<NumericColumnCategory, string> formats = new Dictionary<NumericColumnCategory, string>
        {
            { NumericColumnCategory.RT, "F3" },
            { NumericColumnCategory.Mass, "F4" },
        };

        /// <summary>
        /// The format string for the category, for use with double.ToString(format, culture).
        /// </summary>
        public string GetFormat(NumericColumnCategory category)
        {
            return formats[category];
        }
    }
}
