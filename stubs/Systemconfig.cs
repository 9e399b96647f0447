// Stand-in for the controller's system configuration server (Ixvera.IFace.Systemconfig): clients
// connect, register and read the printer configuration. The one setting Sheela reads,
// duplex printing on tab media, is a property of this stand-in, initialised from the environment
// variable SYSTEMCONFIG_DUPLEX_TAB_PRINTING ("true" or "1" for true).
using System;
using System.Threading;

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
        private static readonly object Lock = new object();
        private static readonly SystemConfigServer Server = new SystemConfigServer();
        private static int _connectionCount;
        private static int _registeredClientCount;
        private static int _printerConfigurationReads;
        private static volatile bool _duplexTabPrintingSupported = ReadSetting("SYSTEMCONFIG_DUPLEX_TAB_PRINTING");

        /// <summary>
        /// The printer's answer to IsDuplexTabPrintingSupported for configurations read from now on.
        /// </summary>
        public static bool DuplexTabPrintingSupported
        {
            get { return _duplexTabPrintingSupported; }
            set { _duplexTabPrintingSupported = value; }
        }

        /// <summary>
        /// Number of GetPrinterConfiguration calls so far.
        /// </summary>
        public static int PrinterConfigurationReads => Volatile.Read(ref _printerConfigurationReads);

        /// <summary>
        /// Clients registered and not yet unregistered.
        /// </summary>
        public static int RegisteredClientCount => Volatile.Read(ref _registeredClientCount);

        /// <summary>
        /// Connections made and not yet disconnected.
        /// </summary>
        public static int ConnectionCount => Volatile.Read(ref _connectionCount);

        public static ISystemConfig Connect()
        {
            lock (Lock)
            {
                _connectionCount++;
            }
            return Server;
        }

        public static void Disconnect(ISystemConfig connection)
        {
            if (connection != Server)
            {
                throw new ArgumentException("Not a connection of this system configuration server", nameof(connection));
            }
            lock (Lock)
            {
                if (_connectionCount == 0)
                {
                    throw new InvalidOperationException("Disconnect without a connection");
                }
                _connectionCount--;
            }
        }

        internal static void ClientRegistered()
        {
            Interlocked.Increment(ref _registeredClientCount);
        }

        internal static void ClientUnregistered()
        {
            Interlocked.Decrement(ref _registeredClientCount);
        }

        internal static void PrinterConfigurationRead()
        {
            Interlocked.Increment(ref _printerConfigurationReads);
        }

        private static bool ReadSetting(string variable)
        {
            string value = Environment.GetEnvironmentVariable(variable);
            return value != null
                && (value.Trim() == "1" || value.Trim().Equals("true", StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// The system configuration server that SystemConfigConnector connects to.
    /// </summary>
    public class SystemConfigServer : ISystemConfig
    {
        internal SystemConfigServer()
        {
        }

        public IServerSession RegisterClient(string clientName)
        {
            if (string.IsNullOrEmpty(clientName))
            {
                throw new ArgumentException("A client needs a name", nameof(clientName));
            }
            SystemConfigConnector.ClientRegistered();
            return new SystemConfigSession(clientName);
        }
    }

    public class SystemConfigSession : IServerSession
    {
        private bool _registered = true;

        internal SystemConfigSession(string clientName)
        {
            ClientName = clientName;
        }

        public string ClientName { get; }

        public IPrinterConfiguration GetPrinterConfiguration()
        {
            CheckRegistered();
            SystemConfigConnector.PrinterConfigurationRead();
            return new PrinterConfiguration(SystemConfigConnector.DuplexTabPrintingSupported);
        }

        public void UnregisterClient()
        {
            CheckRegistered();
            _registered = false;
            SystemConfigConnector.ClientUnregistered();
        }

        private void CheckRegistered()
        {
            if (!_registered)
            {
                throw new InvalidOperationException($"Client '{ClientName}' is not registered");
            }
        }
    }

    /// <summary>
    /// The printer configuration as read at one moment.
    /// </summary>
    public class PrinterConfiguration : IPrinterConfiguration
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
