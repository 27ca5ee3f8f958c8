/*
 * Verifies the hash signature of one acquisition data folder and writes the outcome into a results
 * row. Check raises OnStarted, runs the hash through the nested RemotePicardHasher, then always
 * raises OnComplete. Any failure is kept in a field rather than thrown. ApplyResults must run
 * after Check, because it reads the stored hash result and exception to fill the row's validity,
 * messages and error flag. The abort handle is polled before hashing and again when results are
 * applied, so a row can show both the abort message and a hash failure.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles
{
    //============================================================
    //
    // PicardFolderChecker class.
    //
    //============================================================
    public class PicardFolderChecker : CheckerBase
    {
        private const string CatEnter = "[ENTER] PicardFolderChecker";
        private const string CatFinish = "[FINISH] PicardFolderChecker";
        private const string CatError = "[ERROR] PicardFolderChecker";

        private string m_folder;
        private FileType m_fileType;
        /// <summary>
        /// Stays false unless the hash call finishes and returns true, so a folder skipped by an
        /// abort reads as invalid.
        /// </summary>
        private bool m_hashOk;
        /// <summary>
        /// May be null, in which case the check can never be aborted.
        /// </summary>
        private System.Threading.WaitHandle m_abort;
        /// <summary>
        /// Set only when Check catches a failure; ApplyResults then ignores m_hashOk and reports
        /// this instead.
        /// </summary>
        private System.Exception m_exception;

        public PicardFolderChecker(string folder, FileType fileType, System.Threading.WaitHandle abort)
        {
            this.m_folder = folder;
            this.m_fileType = fileType;
            this.m_abort = abort;
        }

        public override string PathName
        {
            get
            {
                return this.m_folder;
            }
        }

        private bool Aborted
        {
            get
            {
                // WaitOne with a zero timeout polls without blocking, so this is true only if the
                // handle is already signalled.
                if ((this.m_abort != null) && this.m_abort.WaitOne(0, false))
                {
                    return true;
                }
                return false;
            }
        }

        public void Check()
        {
            System.Diagnostics.Trace
                .WriteLineIf(
                    TraceSwitches.TraceInfo,
                    "Check",
                    PicardFolderChecker.CatEnter);
            // The inner catch takes every exception, so the finally raises OnComplete after both
            // success and failure; callers learn of a failure only through ApplyResults.
            try
            {
                try
                {
                    this.OnStarted(System.EventArgs.Empty);
                    this._Check();
                }
                catch (System.Exception exception)
                {
                    System.Diagnostics.Trace
                        .WriteLineIf(
                            TraceSwitches.TraceError,
                            exception,
                            PicardFolderChecker.CatError);
                    this.m_exception = exception;
                }
            }
            finally
            {
                this.OnComplete(System.EventArgs.Empty);
                System.Diagnostics.Trace
                    .WriteLineIf(
                        TraceSwitches.TraceInfo,
                        "Check",
                        PicardFolderChecker.CatFinish);
            }
        }

        private void _Check()
        {
            System.Diagnostics.Trace
                .WriteLineIf(
                    TraceSwitches.TraceInfo,
                    "_Check",
                    PicardFolderChecker.CatEnter);
            try
            {
                // An abort signalled before this point leaves m_hashOk false and m_exception null.
                if (this.Aborted)
                {
                    return;
                }
                // Exceptions from the hasher propagate to Check, which records them in
                // m_exception.
                RemotePicardHasher hasher = new RemotePicardHasher();
                this.m_hashOk = hasher.Check(this.m_folder);
            }
            finally
            {
                System.Diagnostics.Trace
                    .WriteLineIf(
                        TraceSwitches.TraceInfo,
                        "_Check",
                        PicardFolderChecker.CatFinish);
            }
        }

        public override void ApplyResults(CheckResultsDataSet.BatchFilesRow row)
        {
            if (null == row)
            {
                return;
            }
            row.FilePath = this.m_folder;
            row.FileType = this.m_fileType.ToString();
            // A folder check produces none of these columns; only path, type, hash validity,
            // messages and error flag are filled.
            row.SetAuditTrailValidNull();
            row.SetDataVersionNull();
            row.SetAnalysisTimestampNull();
            row.SetLastWrittenTimeNull();
            bool isAborted = this.Aborted;
            CheckResultsDataSet.BatchFilesDataTable table = row.Table as CheckResultsDataSet.BatchFilesDataTable;
            System.Text.StringBuilder messages = new System.Text.StringBuilder();
            // Messages are joined with semicolons in a fixed order: abort first, then the hash or
            // exception text. For example, an abort before hashing with no exception yields the
            // abort message, a semicolon and the invalid hash message.
            if (isAborted)
            {
                if (0 < messages.Length)
                {
                    messages.Append(";");
                }
                messages.Append(Properties.Resources.Msg_Aborted);
            }
            if (null == this.m_exception)
            {
                row.HashCodeValid = this.m_hashOk;
                if (!this.m_hashOk)
                {
                    // The column error marks the hash cell itself, apart from the joined Messages
                    // text.
                    row.SetColumnError(
                        table.HashCodeValidColumn,
                        Properties.Resources.Msg_InvalidHashCode);
                    if (0 < messages.Length)
                    {
                        messages.Append(";");
                    }
                    messages.Append(Properties.Resources.Msg_InvalidHashCode);
                }
            }
            else
            {
                // An exception always counts as an invalid hash, whatever m_hashOk holds.
                row.HashCodeValid = false;
                if (0 < messages.Length)
                {
                    messages.Append(";");
                }
                messages.Append(PicardFolderChecker.GetExceptionMessage(this.m_exception));
                row.SetColumnError(
                    table.HashCodeValidColumn,
                    PicardFolderChecker.GetExceptionMessage(this.m_exception));
            }
            // Error is true exactly when at least one message was collected, so an abort flags the
            // row even if the hash passed.
            if (0 < messages.Length)
            {
                row.Messages = messages.ToString();
                row.Error = true;
            }
            else
            {
                row.SetMessagesNull();
                row.Error = false;
            }
        }

        /// <summary>
        /// Walks the InnerException chain and returns the innermost message. A failure inside
        /// VerifyHash reaches here wrapped by MethodInfo.Invoke in a TargetInvocationException, so
        /// this yields the hashing library's own text. With A wrapping B wrapping C, the loop ends
        /// with C's message. Only called with a non-null exception.
        /// </summary>
        private static string GetExceptionMessage(System.Exception ex)
        {
            string message = ex.Message;
            while (null != ex)
            {
                ex = ex.InnerException;
                if (null != ex)
                {
                    message = ex.Message;
                }
            }
            return message;
        }

        //============================================================
        //
        // RemotePicardHasher class.
        //
        //============================================================
        internal class RemotePicardHasher : System.MarshalByRefObject
        {
            private const string CatEnter = "[ENTER] RemotePicardHasher";
            private const string CatFinish = "[FINISH] RemotePicardHasher";
            private const string CatError = "[ERROR] RemotePicardHasher";
            /// <summary>
            /// Static, so the hash assembly is loaded from disk only on the first Check and shared
            /// by later instances.
            /// </summary>
            private static System.Reflection.Assembly m_assembly;

            //----------------------------------------
            //
            // Verify the aggregated hash code over a
            // directory full of Picard files.
            //
            //----------------------------------------
            public bool Check(string folder)
            {
                System.Diagnostics.Trace
                    .WriteLineIf(
                        TraceSwitches.TraceInfo,
                        "Check",
                        RemotePicardHasher.CatEnter);
                try
                {
                    // If our instance of the Picard assembly is null,
                    // look for agtpichashsignature.dll in the directory
                    // where this executable is running.
                    if (null == RemotePicardHasher.m_assembly)
                    {
                        // The hash assembly is looked for beside the assembly that contains this
                        // class, not in the working directory.
                        string directory = System.IO.Path.GetDirectoryName(this.GetType().Assembly.Location);
                        directory = System.IO.Path.Combine(directory, "agtpichashsignature.dll");
                        RemotePicardHasher.m_assembly = System.Reflection.Assembly.LoadFrom(directory);
                    }

                    // Instantiate a hash object and use reflection to call
                    // the "VerifyHash" function and return the result.
                    System.Type hashObjClass = RemotePicardHasher.m_assembly
                        .GetType("Agilent.MSAcquisition.HashSignature.CHashComponent", true);
                    // Passing true makes GetType throw instead of returning null when a type is
                    // missing, so the failure surfaces as an exception the caller records.
                    System.Type hashIface = RemotePicardHasher.m_assembly
                        .GetType("Agilent.MSAcquisition.HashSignature.IHashComponent", true);
                    // The method is looked up on the interface type and invoked on the class
                    // instance, which works only if the class implements that interface.
                    System.Reflection.MethodInfo hashMethod = hashIface.GetMethod("VerifyHash");
                    object hashObj = System.Activator.CreateInstance(hashObjClass);
                    // The boxed return is cast to bool, so a result that is not a bool throws
                    // InvalidCastException.
                    object resultObj = hashMethod.Invoke(hashObj, new object[] { folder, null });
                    return (bool)resultObj;
                }
                catch (System.Exception exception)
                {
                    System.Diagnostics.Trace
                        .WriteLineIf(
                            TraceSwitches.TraceError,
                            exception,
                            RemotePicardHasher.CatError);
                    // Rethrown after tracing so PicardFolderChecker.Check stores it and
                    // ApplyResults reports it.
                    throw;
                }
                finally
                {
                    System.Diagnostics.Trace
                        .WriteLineIf(
                            TraceSwitches.TraceInfo,
                            "Check",
                            RemotePicardHasher.CatFinish);
                }
            }
        }
    }
}
