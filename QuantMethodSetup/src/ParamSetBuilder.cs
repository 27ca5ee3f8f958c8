/*
 * Builds the ranges that extraction parameters are made of.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public static class ParamSetBuilder
    {
        /// <summary>
        /// From mz - left to mz + right; the widths are in parts per million of mz when units is
        /// "ppm", otherwise in m/z units (AMU).
        /// </summary>
        public static IRange CreateMZRange(double mz, double left, double right, string units)
        {
            double scale = string.Equals(units, "ppm", StringComparison.OrdinalIgnoreCase) ? mz / 1e6 : 1;
            return new MinMaxRange(mz - left * scale, mz + right * scale);
        }
    }
}
