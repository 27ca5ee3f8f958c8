/*
 * Catches the exceptions that nothing else handles, on the UI thread and on other threads, and
 * shows them. Trace output is kept while the program runs. Where error reporting is enabled, an
 * error report addressed to the configured address, with the exception and the trace output, is
 * written to a file in the temporary folder and the user is told where it is; nothing is mailed.
 * Where dumpLogOnNormalExit is set, Cleanup writes the trace output to a log file there too.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils
{
    public static class UnhandledExceptionHandler
    {
        private static bool s_errorReportingEnabled;
        private static string s_applicationName;
        private static string s_emailAddress;
        private static bool s_dumpLogOnNormalExit;
        private static StringWriter s_log;
        private static TextWriterTraceListener s_listener;

        /// <summary>
        /// Installs the handlers. With catchUIThreadExceptions, an exception on the UI thread is
        /// shown and the program goes on; otherwise it ends the program like one on another thread.
        /// </summary>
        public static void Setup(bool errorReportingEnabled, string applicationName, string errorReportingEmailAddress, bool dumpLogOnNormalExit, bool catchUIThreadExceptions)
        {
            s_errorReportingEnabled = errorReportingEnabled;
            s_applicationName = applicationName;
            s_emailAddress = errorReportingEmailAddress;
            s_dumpLogOnNormalExit = dumpLogOnNormalExit;

            s_log = new StringWriter(CultureInfo.InvariantCulture);
            s_listener = new TextWriterTraceListener(s_log);
            Trace.Listeners.Add(s_listener);

            if (catchUIThreadExceptions)
            {
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                Application.ThreadException += OnThreadException;
            }
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
        }

        /// <summary>
        /// Removes the handlers and, where asked, writes the trace output to a log file.
        /// </summary>
        public static void Cleanup()
        {
            Application.ThreadException -= OnThreadException;
            AppDomain.CurrentDomain.UnhandledException -= OnUnhandledException;
            if (s_listener == null)
            {
                return;
            }
            Trace.Listeners.Remove(s_listener);
            s_listener.Flush();
            if (s_dumpLogOnNormalExit)
            {
                File.WriteAllText(NewFileName("log"), s_log.ToString());
            }
            s_listener.Dispose();
            s_listener = null;
        }

        private static void OnThreadException(object sender, ThreadExceptionEventArgs e)
        {
            Show(e.Exception);
        }

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception exception = e.ExceptionObject as Exception;
            Show(exception ?? new Exception(Convert.ToString(e.ExceptionObject, CultureInfo.InvariantCulture)));
        }

        private static void Show(Exception exception)
        {
            Trace.WriteLine(exception, "[ERROR] UnhandledException");
            StringBuilder text = new StringBuilder(exception.Message);
            if (s_errorReportingEnabled)
            {
                try
                {
                    string file = WriteErrorReport(exception);
                    text.AppendLine().AppendLine().AppendFormat(CultureInfo.CurrentCulture,
                        "An error report was written to '{0}'. Please send it to {1}.", file, s_emailAddress);
                }
                catch (IOException ex)
                {
                    text.AppendLine().AppendLine().Append(ex.Message);
                }
                catch (UnauthorizedAccessException ex)
                {
                    text.AppendLine().AppendLine().Append(ex.Message);
                }
            }
            MessageBox.Show(text.ToString(), s_applicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private static string WriteErrorReport(Exception exception)
        {
            string file = NewFileName("txt");
            StringBuilder report = new StringBuilder();
            report.AppendLine("To: " + s_emailAddress);
            report.AppendLine("Subject: " + s_applicationName + " error report");
            report.AppendLine("Date: " + DateTime.Now.ToString("o", CultureInfo.InvariantCulture));
            report.AppendLine("Version: " + Application.ProductVersion);
            report.AppendLine("OS: " + Environment.OSVersion);
            report.AppendLine();
            report.AppendLine(exception.ToString());
            if (s_listener != null)
            {
                s_listener.Flush();
                report.AppendLine();
                report.AppendLine("Trace:");
                report.Append(s_log.ToString());
            }
            File.WriteAllText(file, report.ToString());
            return file;
        }

        private static string NewFileName(string extension)
        {
            string name = string.Format(CultureInfo.InvariantCulture, "{0} {1:yyyyMMdd-HHmmss} {2}.{3}",
                s_applicationName, DateTime.Now, Process.GetCurrentProcess().Id, extension);
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            return Path.Combine(Path.GetTempPath(), name);
        }
    }
}
