/*
 * STAND-IN for the mass-spectrometry data-analysis core: the chromatogram integrator. It finds the
 * peaks of a chromatogram and integrates a peak manually between two points.
 *
 * Finding: every local maximum whose prominence (its rise above the higher of the two lowest
 * points between it and the nearest higher point on either side) reaches the threshold of the
 * PSetClaireIntegrator is a peak. Between two neighbouring peaks the lowest point is their border.
 * From the apex the peak extends on each side to the first point no more than the threshold above
 * the lowest point before that border (or the chromatogram's end). The baseline is the straight
 * line between the start and end points; height is the apex above it, area the trapezoidal area
 * between the points and the baseline (abundance x minutes).
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public class ChromPeakFinder
    {
        private PSetClaireIntegrator parameters;

        public ChromPeakFinder(PSetClaireIntegrator parameters)
        {
            this.parameters = parameters;
        }

        /// <summary>
        /// The peaks of the chromatogram, by retention time.
        /// </summary>
        public IChromPeakList FindPeaks(IChromatogram chromatogram)
        {
            double[] x = chromatogram.XValues;
            double[] y = chromatogram.YValues;
            ChromPeakList peaks = new ChromPeakList();
            if (y.Length < 3)
            {
                return peaks;
            }
            double threshold = (y.Max() - y.Min()) * parameters.PeakThreshold / 100;
            bool limited = parameters.DetectionEnd > parameters.DetectionStart;

            List<int> apexes = new List<int>();
            for (int i = 1; i < y.Length - 1; i++)
            {
                int last = i;
                while (last < y.Length - 1 && y[last + 1] == y[i])
                {
                    last++;
                }
                if (y[i] > y[i - 1] && last < y.Length - 1 && y[last + 1] < y[i] &&
                    y[i] - Math.Max(Base(y, i, -1), Base(y, last, 1)) >= Math.Max(threshold, double.Epsilon) &&
                    (!limited || (parameters.DetectionStart <= x[i] && x[i] <= parameters.DetectionEnd)))
                {
                    apexes.Add(i);
                }
            }

            for (int k = 0; k < apexes.Count; k++)
            {
                int apex = apexes[k];
                int start = Foot(y, apex, k == 0 ? 0 : apexes[k - 1], threshold);
                int end = Foot(y, apex, k == apexes.Count - 1 ? y.Length - 1 : apexes[k + 1], threshold);
                peaks.Add(Integrate(x, y, start, end, x[start], y[start], x[end], y[end]));
            }
            return peaks;
        }

        /// <summary>
        /// Integrates above the baseline from (xStart, yStart) to (xEnd, yEnd). The out list is the
        /// found peaks that do not overlap [xStart, xEnd] plus the manual peak, by retention time.
        /// Null (and the found peaks) when no point lies strictly between xStart and xEnd.
        /// </summary>
        public IChromPeak ManualIntegrate(IChromatogram chromatogram, double xStart, double yStart,
            double xEnd, double yEnd, out IChromPeakList peakList)
        {
            ChromPeakList peaks = new ChromPeakList();
            peaks.AddRange(FindPeaks(chromatogram).Cast<IChromPeak>().Where(p => p.EndX <= xStart || p.StartX >= xEnd));
            peakList = peaks;

            double[] x = chromatogram.XValues;
            double[] y = chromatogram.YValues;
            List<double> px = new List<double>();
            List<double> py = new List<double>();
            for (int i = 0; i < x.Length; i++)
            {
                if (xStart < x[i] && x[i] < xEnd)
                {
                    px.Add(x[i]);
                    py.Add(y[i]);
                }
            }
            if (px.Count == 0)
            {
                return null;
            }
            px.Insert(0, xStart);
            py.Insert(0, ValueAt(x, y, xStart));
            px.Add(xEnd);
            py.Add(ValueAt(x, y, xEnd));

            ChromPeak manual = Integrate(px.ToArray(), py.ToArray(), 0, px.Count - 1, xStart, yStart, xEnd, yEnd);
            peaks.Add(manual);
            peaks.Sort((a, b) => a.CenterX.CompareTo(b.CenterX));
            return manual;
        }

        // The lowest value met walking from the apex in the direction step until a higher point.
        private static double Base(double[] y, int apex, int step)
        {
            double low = y[apex];
            for (int i = apex + step; i >= 0 && i < y.Length && y[i] <= y[apex]; i += step)
            {
                low = Math.Min(low, y[i]);
            }
            return low;
        }

        // The peak's edge toward border: the first point from the apex within threshold of the
        // lowest point between the apex and border.
        private static int Foot(double[] y, int apex, int border, double threshold)
        {
            int step = border < apex ? -1 : 1;
            int lowest = apex;
            for (int i = apex; i != border + step; i += step)
            {
                if (y[i] < y[lowest])
                {
                    lowest = i;
                }
            }
            int foot = apex;
            do
            {
                foot += step;
            }
            while (foot != lowest && y[foot] > y[lowest] + threshold);
            return foot;
        }

        // Integrates points first..last above the line from (x0, y0) to (x1, y1); the apex is the
        // point farthest above it.
        private static ChromPeak Integrate(double[] x, double[] y, int first, int last,
            double x0, double y0, double x1, double y1)
        {
            double slope = (y1 - y0) / (x1 - x0);
            double area = 0;
            int apex = first;
            for (int i = first; i <= last; i++)
            {
                if (i > first)
                {
                    area += (x[i] - x[i - 1]) * (Above(x, y, i - 1, x0, y0, slope) + Above(x, y, i, x0, y0, slope)) / 2;
                }
                if (Above(x, y, i, x0, y0, slope) > Above(x, y, apex, x0, y0, slope))
                {
                    apex = i;
                }
            }
            return new ChromPeak(x0, x[apex], x1, Above(x, y, apex, x0, y0, slope), area);
        }

        private static double Above(double[] x, double[] y, int i, double x0, double y0, double slope)
        {
            return y[i] - (y0 + slope * (x[i] - x0));
        }

        // Linear interpolation of the points at position at (the end value outside them).
        private static double ValueAt(double[] x, double[] y, double at)
        {
            int i = Array.BinarySearch(x, at);
            if (i >= 0)
            {
                return y[i];
            }
            i = ~i;
            if (i == 0 || i == x.Length)
            {
                return y[Math.Min(i, x.Length - 1)];
            }
            return y[i - 1] + (y[i] - y[i - 1]) * (at - x[i - 1]) / (x[i] - x[i - 1]);
        }
    }
}
