/*
 * Sets the [CommandLineSwitch] properties of a target object from the command line. A switch is
 * written /name:value or -name:value ('=' may stand for ':'); names match without regard to case.
 */
using System;
using System.Globalization;
using System.Reflection;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.CommandLineParse
{
    public class CommandLineParser
    {
        public CommandLineParser()
        {
        }

        /// <summary>
        /// Throws CommandLineException for an argument that is not a switch, an unknown switch or
        /// a switch without a value.
        /// </summary>
        public void Parse(string[] args, object target)
        {
            foreach (string arg in args)
            {
                if (arg.Length < 2 || (arg[0] != '/' && arg[0] != '-'))
                {
                    throw new CommandLineException(string.Format(CultureInfo.CurrentCulture, "Unexpected argument '{0}'.", arg));
                }
                int separator = arg.IndexOfAny(new char[] { ':', '=' });
                string name = separator < 0 ? arg.Substring(1) : arg.Substring(1, separator - 1);
                string value = separator < 0 ? null : arg.Substring(separator + 1);

                PropertyInfo property = FindSwitch(target, name);
                if (property == null)
                {
                    throw new CommandLineException(string.Format(CultureInfo.CurrentCulture, "Unknown switch '{0}'.", arg));
                }
                if (string.IsNullOrEmpty(value))
                {
                    throw new CommandLineException(string.Format(CultureInfo.CurrentCulture, "Switch '{0}' needs a value.", arg));
                }
                property.SetValue(target, Convert.ChangeType(value, property.PropertyType, CultureInfo.InvariantCulture), null);
            }
        }

        private static PropertyInfo FindSwitch(object target, string name)
        {
            foreach (PropertyInfo property in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                CommandLineSwitchAttribute attribute = (CommandLineSwitchAttribute)Attribute.GetCustomAttribute(property, typeof(CommandLineSwitchAttribute));
                if (attribute != null && property.CanWrite &&
                    string.Equals(attribute.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return property;
                }
            }
            return null;
        }
    }
}
