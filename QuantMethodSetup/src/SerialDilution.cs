/*
 * Parses a serial dilution pattern such as "1:2:5", where each number after the leading 1 is a
 * factor between neighbouring levels, and derives concentration levels from it. The static
 * validator matches the text against a regex built at type load from the current culture's decimal
 * separator. The constructor runs that validator first and throws on any message, then parses the
 * factors and rejects any at or below 1. GetConcentrationLevels divides down from a maximum, and
 * ToString rebuilds the pattern text.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public class SerialDilution
    {
        private static readonly char separator = ':';
        private static readonly char[] separatorArray = { separator };
        private double[] dilutionFactors;
        /// <summary>
        /// Accepts "1" followed by one or more groups of a separator, digits and an optional
        /// decimal part; it still allows factors such as "1" or "0.5", which the constructor
        /// rejects.
        /// </summary>
        private static Regex DilutionSchemaRegex;

        static SerialDilution()
        {
            string decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            // The decimal separator comes from CurrentCulture, which the factors are parsed with.
            DilutionSchemaRegex = new Regex("(^1(" + separator + "\\d+?(\\" + decimalSeparator + "?\\d*))+$)");
        }

        public SerialDilution(string dilutionPattern)
        {
            CheckDilutionPattern(dilutionPattern);

            string[] factors = dilutionPattern.Split(separatorArray);
            // The leading "1" is not a factor, so "1:2:5" gives n = 2 and the factors 2 and 5.
            int n = factors.Length - 1;
            dilutionFactors = new Double[n];

            try
            {
                for (int i = 0; i < n; i++)
                {
                    dilutionFactors[i] = Double.Parse(factors[i + 1], CultureInfo.CurrentCulture);
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationCommandException(string.Format(ExceptionMessages.ErrMsg_FailedToParseDilutionPattern, ex.Message));
            }

            // Needed beyond the regex check, since "1:1" or "1:0.5" passes validation but would
            // not reduce the concentration.
            for (int i = 0; i < n; i++) if (dilutionFactors[i] <= 1) throw new ApplicationException(string.Format(CultureInfo.CurrentUICulture, ExceptionMessages.ErrMsg_DilutionFactorLessThan1, dilutionFactors[i]));
        }

        /// <summary>
        /// Example: maximum 100, 4 levels, factors 2 and 5 give 100, 50, 10, 5, returned as 5, 10,
        /// 50, 100. A level count below 1 throws.
        /// </summary>
        public double[] GetConcentrationLevels(double maximumConcentration, int numberOfLevels)
        {
            if (numberOfLevels < 1) throw new ApplicationException(string.Format(ExceptionMessages.ErrMsg_NegativeLevelCount, numberOfLevels));
            double[] levels = new double[numberOfLevels];

            levels[0] = maximumConcentration;

            int n = 1;
            int m = dilutionFactors.Length;
            int j = 0;
            while (n < numberOfLevels)
            {
                levels[n] = levels[n - 1] / dilutionFactors[j++];
                // Wraps back to the first factor, so the factors repeat when there are more levels
                // than factors.
                if (j >= m) j = 0;
                n++;
            }
            // Sorting puts the levels in ascending order, so the maximum ends up last.
            Array.Sort<double>(levels);

            return levels;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(32);

            sb.Append("1");

            foreach (Double x in dilutionFactors)
            {
                sb.Append(separator);

                // Whole-number factors are written without a decimal part, so 2.0 becomes "2";
                // others use the current culture's formatting.
                int i = (int)x;
                if (i == x)
                {
                    sb.Append(i);
                }
                else
                {
                    sb.Append(x);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns null only when the regex matches; any other result is a message. A null pattern
        /// throws from Regex.IsMatch.
        /// </summary>
        public static string ValidateDilutionPattern(string dilutionPattern)
        {
            string result = null;

            if (!DilutionSchemaRegex.IsMatch(dilutionPattern))
            {
                string[] factors = dilutionPattern.Split(separatorArray);
                if (factors.Length < 2) result = ExceptionMessages.ErrMsg_NeedAtLeastOneDilutionFactor;
                // When the first token is "1", each remaining token is parsed, and the message for
                // the last token that fails to parse is kept.
                if (factors[0] != "1") result = ExceptionMessages.ErrMsg_DilutionPatternMustStartWith1;
                else
                {
                    Double[] dilutions = new Double[factors.Length];

                    for (short i = 1; i < factors.Length; i++)
                    {
                        try
                        {
                            dilutions[i] = Double.Parse(factors[i], CultureInfo.CurrentCulture);
                        }
                        catch (Exception ex)
                        {
                            result = string.Format(CultureInfo.CurrentUICulture, ExceptionMessages.ErrMsg_InvalidDilutionFactor, factors[i], ex.Message);
                        }
                    }
                }

                // If no specific problem was found, the pattern text itself is returned, so any
                // non-null result still means the pattern is invalid.
                if (result == null) result = dilutionPattern;
            }

            return result;
        }

        private static void CheckDilutionPattern(string dilutionPattern)
        {
            string result = ValidateDilutionPattern(dilutionPattern);
            if (result != null) throw new ApplicationException(string.Format(CultureInfo.CurrentUICulture, ExceptionMessages.ErrMsg_InvalidDilutionPattern, result));
        }
    }
}
