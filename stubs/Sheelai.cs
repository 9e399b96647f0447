// Stand-in for the controller's IPC interface of the Sheela service (Ixvera.IFace.Sheelai): the
// service and session interfaces, and SheelaServerConnector, where the service registers and a
// client in the same process connects. The data types are in Sheelai.JobModel.cs and
// Sheelai.Results.cs.
using System;
using System.Collections.Generic;

namespace Ixvera.IFace.Sheelai
{
    /// <summary>
    /// The Sheela service as registered with SheelaServerConnector.
    /// </summary>
    public interface ISheelaServer
    {
        IServerSession CreateServerSession(string clientName);
    }

    /// <summary>
    /// One client's session with the Sheela service.
    /// </summary>
    public interface IServerSession
    {
        IJob OpenJobForPrinting(int jobId, JobSettings jobSettings);

        IPreviewSession OpenPreviewSession(int jobId);
    }

    /// <summary>
    /// A job being imposed for printing, one deliverset after another.
    /// </summary>
    public interface IJob
    {
        void CloseJob();

        IDeliverset OpenDeliverset(DeliversetSettings settings);
    }

    /// <summary>
    /// A deliverset being imposed: pages go in one at a time, sheets or spreads come out.
    /// </summary>
    public interface IDeliverset
    {
        void AddPdlPage(PdlPageSettings settings, int id);

        SheetResult GetNextSheet();

        SpreadResult GetNextSpread();

        void CloseDeliverset(bool lastSetOfJob);
    }

    /// <summary>
    /// Imposes a whole job for a preview; results go to the listener in chunks.
    /// </summary>
    public interface IPreviewSession
    {
        void CalculateJobImpositionsForPrintPreview(JobModel jobModel, ISheetListener listener, int sheetChunkSize);

        void CalculateJobImpositionsForSpreadPreview(JobModel jobModel, ISpreadListener listener, int spreadChunkSize);

        void CloseSession();
    }

    public interface ISheetListener
    {
        /// <summary>
        /// One chunk of sheets; done is true with the last chunk.
        /// </summary>
        void SheetsCalculated(List<Sheet> sheets, bool done);
    }

    public interface ISpreadListener
    {
        /// <summary>
        /// One chunk of spreads; done is true with the last chunk.
        /// </summary>
        void SpreadsCalculated(List<Spread> spreads, bool done);
    }

    /// <summary>
    /// Where the Sheela service registers, and where a client in the same process gets a session.
    /// </summary>
    public static class SheelaServerConnector
    {
        private static volatile ISheelaServer _server;

        public static void RegisterServer(ISheelaServer server)
        {
            _server = server;
        }

        public static void UnregisterServer()
        {
            _server = null;
        }

        /// <summary>
        /// A new session of the registered server for the named client.
        /// </summary>
        public static IServerSession Connect(string clientName)
        {
            var server = _server ?? throw new InvalidOperationException("No Sheela server is registered");
            return server.CreateServerSession(clientName);
        }
    }
}
