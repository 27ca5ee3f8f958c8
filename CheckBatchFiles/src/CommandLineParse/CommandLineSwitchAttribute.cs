/*
 * Marks a public read/write property as a command-line switch of the given name.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.CommandLineParse
{
    /// <summary>
    /// Whether a switch may be left out of the command line.
    /// </summary>
    public enum CommandLineParameterType
    {
        Optional,
    }

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class CommandLineSwitchAttribute : Attribute
    {
        private string m_name;
        private CommandLineParameterType m_parameterType = CommandLineParameterType.Optional;
        private bool m_hidden;

        public CommandLineSwitchAttribute(string name)
        {
            m_name = name;
        }

        public string Name
        {
            get { return m_name; }
        }

        public CommandLineParameterType ParameterType
        {
            get { return m_parameterType; }
            set { m_parameterType = value; }
        }

        /// <summary>
        /// A hidden switch works but is not made known to the user.
        /// </summary>
        public bool Hidden
        {
            get { return m_hidden; }
            set { m_hidden = value; }
        }
    }
}
