using System.Runtime.CompilerServices;

namespace Ixvera.Ctlrsvc.Sheela.Lib.IFaces
{
    /// <summary>
    /// Trace sink of the library; the host decides where the traces go.
    /// </summary>
    public interface ILogger
    {
        void Trace1(string info, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0);

        void Trace2(string info, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0);

        void Trace3(string info, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0);
    }
}
