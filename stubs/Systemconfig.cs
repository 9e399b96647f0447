// Stand-in for the controller's system configuration server (Ixvera.IFace.Systemconfig): clients
// connect, register and read the printer configuration. The one setting Sheela reads,
// duplex printing on tab media, is a property of this stand-in, initialised from the environment
// variable SYSTEMCONFIG_DUPLEX_TAB_PRINTING ("true" or "1" for true).
using System;

namespace Ixvera.IFace.Systemconfig
{
    /// <summary>
    /// A connection to the system configuration server.
    /// </summary>
    public interface ISystemConfig
    {
        IServerSession RegisterClient(string clientName);
    }

    /// <summary>
    /// One registered client of the system configuration server.
    /// </summary>
    public interface IServerSession
    {
        /// <summary>
        /// The printer configuration as it is at the time of the call.
        /// </summary>
        IPrinterConfiguration GetPrinterConfiguration();

        void UnregisterClient();
    }

    public interface IPrinterConfiguration
    {
        bool IsDuplexTabPrintingSupported();
    }

    public static class SystemConfigConnector
    {
        private static readonly SystemConfigServer Server = new SystemConfigServer();

        /// <summary>
        /// The printer's answer to IsDuplexTabPrintingSupported for configurations read from now on.
        /// </summary>
        public static bool DuplexTabPrintingSupported { get; set; } =
            Environment.GetEnvironmentVariable("SYSTEMCONFIG_DUPLEX_TAB_PRINTING")?.Trim().ToLowerInvariant() is "1" or "true";

        public static ISystemConfig Connect()
        {
            return Server;
        }

        public static void Disconnect(ISystemConfig connection)
        {
        }

        private class SystemConfigServer : ISystemConfig
        {
            public IServerSession RegisterClient(string clientName)
            {
                return new SystemConfigSession();
            }
        }

        private class SystemConfigSession : IServerSession
        {
            public IPrinterConfiguration GetPrinterConfiguration()
            {
                return new PrinterConfiguration(DuplexTabPrintingSupported);
            }

            public void UnregisterClient()
            {
            }
        }

        /// <summary>
        /// The printer configuration as read at one moment.
        /// </summary>
        private class PrinterConfiguration : IPrinterConfiguration
        {
            private readonly bool _duplexTabPrintingSupported;

            internal PrinterConfiguration(bool duplexTabPrintingSupported)
            {
                _duplexTabPrintingSupported = duplexTabPrintingSupported;
            }

            public bool IsDuplexTabPrintingSupported()
            {
                return _duplexTabPrintingSupported;
            }
        }
    }
}
