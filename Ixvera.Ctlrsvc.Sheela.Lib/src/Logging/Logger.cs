using System.Runtime.CompilerServices;
using Ixvera.Ctlrsvc.Sheela.Lib.IFaces;

namespace Ixvera.Ctlrsvc.Sheela.Lib.Logging
{
    /// <summary>
    /// The library's traces go through the logger set here; until one is set they are dropped.
    /// </summary>
    public static class Logger
    {
        private static ILogger _logger;

        public static void SetLogger(ILogger logger)
        {
            _logger = logger;
        }

        internal static void Trace2(string info, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            _logger?.Trace2(info, memberName, sourceFilePath, sourceLineNumber);
        }
    }
}
