/*
 * Builds a plain-text error report and writes it to the Windows event log under the "LanviRa"
 * source, and optionally to the trace log as well. Each public overload funnels into
 * GenerateExceptionString, which puts the message, knowledge base name and location, caller file
 * and line, and exception details in that order. The caller's location is filled in automatically
 * through the caller-info attributes unless the caller passes it explicitly.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Common.Tracing;

namespace LanviRa.Utils
{
    public static class ErrorHandler
    {
        public static void ExceptionToAllLogs(
            Exception e,
            KBModel model,
            [CallerFilePath] string sourceFile = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            ExceptionToAllLogs(null, e, model, sourceFile, lineNumber);
        }

        /// <summary>
        /// Writes the event log entry first and then the trace entry; the report text is built
        /// separately for each, so both get the same content.
        /// </summary>
        public static void ExceptionToAllLogs(
            string message,
            Exception e,
            KBModel model,
            [CallerFilePath] string sourceFile = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            ErrorToEventViewer(message, e, model, sourceFile, lineNumber);
            TraceManager.Error(GenerateExceptionString(message, e, model, sourceFile, lineNumber), e);
        }

        public static void ErrorToEventViewer(
            Exception e,
            KBModel model,
            [CallerFilePath] string sourceFile = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            ErrorToEventViewer(null, e, model, sourceFile, lineNumber);
        }
        public static void ErrorToEventViewer(
            string message,
            Exception e,
            KBModel model,
            [CallerFilePath] string sourceFile = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            // The "LanviRa" event source must be usable on the machine, otherwise WriteEntry
            // throws instead of logging.
            EventLog.WriteEntry("LanviRa", GenerateExceptionString(message, e, model, sourceFile, lineNumber), EventLogEntryType.Error);
        }

        private static string GenerateExceptionString(
            string message,
            Exception e,
            KBModel model,
            string sourceFile,
            int lineNumber)
        {
            StringBuilder result = new StringBuilder();
            if (!string.IsNullOrEmpty(message))
            {
                result.AppendLine(message);
            }
            AddKbInfo(result, model);
            // The caller-info default is an empty string, so the location line is skipped only
            // when null is passed explicitly.
            if (sourceFile != null)
            {
                result.AppendLine($"Location: {sourceFile} line {lineNumber}");
            }
            if (e != null)
            {
                result.Append(e.ToString());
                result.Append("-");
                result.AppendLine(e.Message);
                result.Append("StackTrace:");
                result.Append(e.StackTrace);
            }
            // Caps the text at the longest message EventLog.WriteEntry accepts; the trace copy is
            // cut the same way.
            if (result.Length > 31839) result.Length = 31839;
            return result.ToString();
        }

        private static void AddKbInfo(StringBuilder result, KBModel model)
        {
            if (model != null)
            {
                // With a model but no KB, the null-conditional access leaves both the name and the
                // location blank instead of throwing.
                result.AppendLine("Knowledge base: " + model.KB?.Name + " at " + model.KB?.Location);
            }
        }
    }
}
