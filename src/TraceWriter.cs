using System;
using System.Threading;
using Realisable.Utils;
using Realisable.Log;
using System.Runtime.CompilerServices;
using System.Diagnostics;

namespace ObviNo.Connectors45.OroCommerce
{
    /// <summary>
    /// Writes trace lines to a log file and, when a debugger is attached, to debug output.
    /// </summary>
    static class TraceWriter
    {
        #region Consts
        private const string FILE_NAME = "OroCommerceLog.txt";
        private const string TRACE_FLAG = "OROTRACE";
        /// <summary>
        /// Not read anywhere in this class.
        /// </summary>
        private const string VERBOSE_FLAG = "MAGE2VERBOSE";

        /// <summary>
        /// Defines the format of the output message
        /// Parameter 0 = Threadid
        /// Parameter 1 = sourceFilePath
        /// Parameter 2 = sourceLineNumber
        /// Parameter 3 = memberName
        /// Parameter 4 = message
        /// </summary>
        private const string MESSAGE_FORMAT = "{0} ({1}) - {2} - {3} - {4}";
        #endregion

        #region static members
        private static bool _trace;
        private static bool _initialized;
        /// <summary>
        /// The config setting is read only once per process and cached; tracing is off unless it
        /// converts to true.
        /// </summary>
        private static bool Trace
        {
            get
            {
                if (!_initialized)
                {
                    if (ConfigurationUtil.HasConfigSetting(TRACE_FLAG))
                        _trace = Converter.ConvertTo<bool>(ConfigurationUtil.ConfigurationSetting(TRACE_FLAG));
                    _initialized = true;
                }
                return _trace;
            }
        }
        #endregion

        public static void WriteException(Exception e)
        {
            Write(e.Message);
        }

        public static void WriteError(string message, params object[] values)
        {
            // Passes the formatted text to the string overload, so the caller info shows this
            // method rather than the original caller.
            WriteError(string.Format(message, values));
        }
        public static void WriteError(string message, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            Write(string.Format("ERROR - {0}", message), memberName, sourceFilePath, sourceLineNumber);
        }
        public static void Write(string message, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            if (Trace)
            {
                // Example line: "12 (C:\src\Client.cs) - 40 - Logon - message".
                string messageToSend = string.Format(MESSAGE_FORMAT, Thread.CurrentThread.ManagedThreadId, sourceFilePath, sourceLineNumber, memberName, message);

                // write to debug when a debugger is attached
                if (Debugger.IsAttached) Debug.WriteLine(messageToSend);

                // Trace output must never break the import, so any failure to write is swallowed.
                try
                {
                    TraceUtility.WriteToTrace(FILE_NAME, messageToSend);
                }
                catch
                {
                    // there is nowhere else to write the error log to.
                }
            }
        }
    }
}
