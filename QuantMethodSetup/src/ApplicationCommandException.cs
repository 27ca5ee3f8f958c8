/*
 * The error a method setup command reports to its caller.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public class ApplicationCommandException : ApplicationException
    {
        public ApplicationCommandException(string message)
            : base(message)
        {
        }

        public ApplicationCommandException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
