// Stand-in for the controller's tracing and fatal-error library (Ixvera.Proglibs.Dus): trace lines,
// asserts and fatal reports, all written to the standard error stream.
using System;
using System.Text;

namespace Ixvera.Proglibs.Dus
{
    /// <summary>
    /// Thrown by Fatal and FatalException so that the caller's operation ends after the report.
    /// </summary>
    public class DusFatalException : Exception
    {
        public DusFatalException(string message)
            : base(message)
        {
        }

        public DusFatalException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Trace levels 1 to 3 and fatal reports. Each call writes one line to Console.Error.
    /// </summary>
    public static class Dus
    {
        private const string DefaultModule = "SHEELA";

        public static void Trace1(string info = "", string module = "", string file = "", int line = 0, string member = "")
        {
            Write("TRACE1", info, module, file, line, member);
        }

        public static void Trace2(string info = "", string module = "", string file = "", int line = 0, string member = "")
        {
            Write("TRACE2", info, module, file, line, member);
        }

        public static void Trace3(string info = "", string module = "", string file = "", int line = 0, string member = "")
        {
            Write("TRACE3", info, module, file, line, member);
        }

        /// <summary>
        /// A false condition is a fatal error with the given message.
        /// </summary>
        public static void Assert(bool condition, string message)
        {
            if (!condition)
            {
                Fatal("Assertion failed: " + message);
            }
        }

        /// <summary>
        /// Writes the report and throws a DusFatalException; it never returns normally.
        /// </summary>
        public static void Fatal(string message)
        {
            Write("FATAL", message, "", "", 0, "");
            throw new DusFatalException(message);
        }

        /// <summary>
        /// Writes the exception and throws a DusFatalException carrying it. An exception that is
        /// already a fatal report is not written a second time.
        /// </summary>
        public static void FatalException(Exception e)
        {
            if (e == null)
            {
                Fatal("FatalException called without an exception");
            }
            if (!(e is DusFatalException))
            {
                string report = e.GetType().Name + ": " + e.Message;
                if (e.StackTrace != null)
                {
                    report += Environment.NewLine + e.StackTrace;
                }
                Write("FATAL", report, "", "", 0, "");
            }
            throw new DusFatalException(e.Message, e);
        }

        private static void Write(string level, string info, string module, string file, int line, string member)
        {
            var text = new StringBuilder();
            text.Append('[').Append(level).Append("] ");
            text.Append(string.IsNullOrEmpty(module) ? DefaultModule : module);
            if (!string.IsNullOrEmpty(file))
            {
                text.Append(' ').Append(file).Append(':').Append(line);
            }
            if (!string.IsNullOrEmpty(member))
            {
                text.Append(' ').Append(member);
            }
            if (!string.IsNullOrEmpty(info))
            {
                text.Append(": ").Append(info);
            }
            Console.Error.WriteLine(text.ToString());
        }
    }
}
