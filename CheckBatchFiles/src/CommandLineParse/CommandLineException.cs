/*
 * Thrown by CommandLineParser for a command line it cannot take.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.CommandLineParse
{
    public class CommandLineException : Exception
    {
        public CommandLineException(string message)
            : base(message)
        {
        }
    }
}
