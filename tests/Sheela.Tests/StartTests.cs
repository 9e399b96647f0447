using System;
using System.IO;
using Ixvera.Ctlrsvc.Sheela.Lib.Logging;
using Ixvera.Ctlrsvc.Sheela.Server;
using Ixvera.IFace.Mcat;
using Ixvera.IFace.Pri2;
using Ixvera.IFace.Sheelai;
using Ixvera.IFace.Systemconfig;
using Xunit;

namespace Sheela.Tests
{
    public class StartTests
    {
        [Fact]
        public void ModuleHostStartsTheServiceForClientsAndStopsIt()
        {
            var module = new SheelaModule();
            var reads = SystemConfigConnector.PrinterConfigurationReads;
            var catalogueClients = MediaCatalogConnector.Catalog.RegisteredClientCount;
            var configClients = SystemConfigConnector.RegisteredClientCount;
            try
            {
                module.RunInit();
                Assert.Throws<InvalidOperationException>(() => SheelaServerConnector.Connect("test"));

                module.RunRegister();
                Assert.Equal(reads + 1, SystemConfigConnector.PrinterConfigurationReads);
                Assert.Equal(configClients, SystemConfigConnector.RegisteredClientCount);
                module.RunConnect();
                Assert.Equal(catalogueClients + 1, MediaCatalogConnector.Catalog.RegisteredClientCount);

                var sheets = Jobs.Print(SheelaServerConnector.Connect("test"), new JobSettings(), new DeliversetSettings(), Jobs.Page(Jobs.Content()));
                Assert.Equal(new[] { "1|-" }, sheets.ConvertAll(Jobs.Pages));

                module.RunDisconnect();
                Assert.Equal(catalogueClients, MediaCatalogConnector.Catalog.RegisteredClientCount);
                module.RunTerminate();
                Assert.Equal(ModuleStep.Terminate, module.LastConfirmedStep);
                Assert.Throws<InvalidOperationException>(() => SheelaServerConnector.Connect("test"));
            }
            finally
            {
                SheelaServerConnector.UnregisterServer();
                Logger.SetLogger(null);
            }
        }

        [Theory]
        [InlineData("C:\\src\\Deliverset.cs", "Deliverset.cs")]
        [InlineData("Deliverset.cs", "Deliverset.cs")]
        public void DusLoggerTracesOnlyTheFileName(string sourceFilePath, string expected)
        {
            var error = Console.Error;
            var captured = new StringWriter();
            Console.SetError(captured);
            try
            {
                new DusLogger().Trace2("hello", "Run", sourceFilePath, 42);
            }
            finally
            {
                Console.SetError(error);
            }

            Assert.Contains($"[TRACE2] SHEELA {expected}:42 Run: hello", captured.ToString());
        }
    }
}
