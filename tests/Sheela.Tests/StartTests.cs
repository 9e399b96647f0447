/*
 * Checks the module host's lifecycle and the console logger. RunInit, RunRegister and RunConnect
 * must run before SheelaServerConnector.Connect succeeds; it throws InvalidOperationException both
 * before registration and after RunTerminate. Library traces are captured by swapping
 * Console.Error around the print. The finally block restores the error stream, unregisters the
 * server and clears the logger, so this global state does not leak into other tests.
 */
using System;
using System.IO;
using Ixvera.Ctlrsvc.Sheela.Lib.Logging;
using Ixvera.Ctlrsvc.Sheela.Server;
using Ixvera.IFace.Sheelai;
using Xunit;

namespace Sheela.Tests
{
    public class StartTests
    {
        [Fact]
        public void ModuleHostStartsTheServiceForClientsAndStopsIt()
        {
            var module = new SheelaModule();
            var error = Console.Error;
            var captured = new StringWriter();
            try
            {
                module.RunInit();
                // Init alone registers no server, so Connect fails here.
                Assert.Throws<InvalidOperationException>(() => SheelaServerConnector.Connect("test"));
                module.RunRegister();
                module.RunConnect();

                Console.SetError(captured);
                var sheets = Jobs.Print(SheelaServerConnector.Connect("test"), new JobSettings(), new DeliversetSettings(), Jobs.Page(Jobs.Content()));
                Console.SetError(error);
                Assert.Equal(new[] { "1|-" }, sheets.ConvertAll(Jobs.Pages));
                // The library's own traces reach Dus through the logger that Init set.
                Assert.Matches(@"\[TRACE2\] SHEELA \S*SheetSession\.cs:\d+ OpenDeliverset: Deliverset opened", captured.ToString());

                module.RunDisconnect();
                module.RunTerminate();
                Assert.Throws<InvalidOperationException>(() => SheelaServerConnector.Connect("test"));
            }
            finally
            {
                Console.SetError(error);
                SheelaServerConnector.UnregisterServer();
                Logger.SetLogger(null);
            }
        }

        [Fact]
        public void DusLoggerTracesOnlyTheFileName()
        {
            var error = Console.Error;
            var captured = new StringWriter();
            Console.SetError(captured);
            try
            {
                // The directory part of the path is dropped, so only "Deliverset.cs:42" appears in
                // the trace.
                new DusLogger().Trace2("hello", "Run", "C:\\src\\Deliverset.cs", 42);
            }
            finally
            {
                Console.SetError(error);
            }

            Assert.Contains("[TRACE2] SHEELA Deliverset.cs:42 Run: hello", captured.ToString());
        }
    }
}
