/*
 * Checks a compound's curve fit settings.
 */
using System;
using System.Globalization;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public static class CurveFit
    {
        /// <summary>
        /// True when each of the three is a defined value; a parsed number that names no value
        /// is not a fit.
        /// </summary>
        public static bool IsValidFit(CurveFitType type, CurveFitWeighting weighting, CurveFitOrigin origin)
        {
            return ValidateFit(type, weighting, origin, false) == null;
        }

        /// <summary>
        /// Null for a valid fit; otherwise the message, or with throwOnError an ArgumentException
        /// carrying it.
        /// </summary>
        public static string ValidateFit(CurveFitType type, CurveFitWeighting weighting, CurveFitOrigin origin, bool throwOnError)
        {
            if (Enum.IsDefined(typeof(CurveFitType), type) && Enum.IsDefined(typeof(CurveFitWeighting), weighting) &&
                Enum.IsDefined(typeof(CurveFitOrigin), origin))
            {
                return null;
            }
            string message = string.Format(CultureInfo.CurrentCulture,
                "Curve fit {0} with weighting {1} and origin {2} is not supported", type, weighting, origin);
            if (throwOnError)
            {
                throw new ArgumentException(message);
            }
            return message;
        }
    }
}
