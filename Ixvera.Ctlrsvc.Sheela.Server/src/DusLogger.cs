/*
 * Forwards the library's ILogger calls to Dus trace levels 1 to 3, tagging each message with the
 * module name and the caller's file name, line and member, which the compiler fills in through the
 * caller-info attributes.
 */
using Ixvera.Ctlrsvc.Sheela.Lib.IFaces;
using System.Runtime.CompilerServices;
using System;
using DUS = Ixvera.Proglibs.Dus.Dus;

namespace Ixvera.Ctlrsvc.Sheela.Server
{
    public class DusLogger : ILogger
    {
        public void Trace1(string info, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            // Keeps only the text after the last backslash: "C:\src\Job.cs" gives "Job.cs"; with
            // no backslash LastIndexOf returns -1 and Substring(0) keeps the whole path.
            var lastIndex = sourceFilePath.LastIndexOf("\\");
            DUS.Trace1(info, Defines.ModuleName, sourceFilePath.Substring(lastIndex + 1), sourceLineNumber, memberName);
        }

        public void Trace2(string info, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            var lastIndex = sourceFilePath.LastIndexOf("\\");
            DUS.Trace2(info, Defines.ModuleName, sourceFilePath.Substring(lastIndex + 1), sourceLineNumber, memberName);
        }

        public void Trace3(string info, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            var lastIndex = sourceFilePath.LastIndexOf("\\");
            DUS.Trace3(info, Defines.ModuleName, sourceFilePath.Substring(lastIndex + 1), sourceLineNumber, memberName);
        }
    }
}
