/*
 * Entry point: installs the unhandled-exception handler, applies an optional culture from the
 * command line, runs the results window and then saves user settings. Settings are saved only when
 * the window closes without an exception. The handler's Cleanup runs on every exit path.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles
{
    //============================================================
    //
    // Program class.
    //
    //============================================================
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [System.STAThread]
        static void Main(string[] args)
        {
            UIUtils.UnhandledExceptionHandler
                .Setup(
                    Properties.Settings.Default.ErrorReportingEnabled,
                    "Quant Analysis - CheckBatchFiles",
                    Properties.Settings.Default.ErrorReportingEmailAddress,
                    Properties.Settings.Default.DumpLogOnNormalExit,
                    true);

            try
            {
                System.Windows.Forms.Application.EnableVisualStyles();
                System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);

                try
                {
                    CommandLine commandLine = new CommandLine();
                    CommandLineParse.CommandLineParser parser = new CommandLineParse.CommandLineParser();
                    parser.Parse(args, commandLine);
                    // Setting both CurrentCulture and CurrentUICulture makes number formats and
                    // localized resources follow the requested culture. This must happen before
                    // any form is created.
                    if (!string.IsNullOrEmpty(commandLine.Culture))
                    {
                        System.Globalization.CultureInfo cultureInfo = new System.Globalization.CultureInfo(commandLine.Culture);
                        System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;
                        System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;
                    }
                }
                catch (System.ArgumentException exception)
                {
                    // A bad culture name raises an ArgumentException, from which
                    // CultureNotFoundException derives. Either error ends the program before any
                    // window opens and without saving settings.
                    UIUtils.Utilities.ShowExceptionMessage(null, exception);
                    return;
                }
                catch (CommandLineParse.CommandLineException exception)
                {
                    UIUtils.Utilities.ShowExceptionMessage(null, exception);
                    return;
                }

                // Blocks until the results window closes.
                System.Windows.Forms.Application.Run(new ResultsForm());

                //
                //  No exception occurred we can save the settings
                //
                
                Properties.Settings.Default.Save();
            }
            catch (System.Exception ex)
            {
                // Traced and rethrown; settings are not saved on this path.
                System.Diagnostics.Trace.WriteLineIf(TraceSwitches.TraceError, ex);
                throw;
            }
            finally
            {
                UIUtils.UnhandledExceptionHandler.Cleanup();
            }
        }
    }
}
