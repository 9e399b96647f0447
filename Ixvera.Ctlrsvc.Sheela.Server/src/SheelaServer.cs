/*
 * Hosts the server side of the IPC link and hands each client its own session. OnRegister
 * registers with the connector and builds the session factory from system configuration. OnConnect
 * and OnDisconnect open and close the media catalog. Every session shares the one factory, catalog
 * and active object, so OnRegister must run before CreateServerSession.
 */
using Ixvera.Ctlrsvc.Sheela.Lib.IFaces;

using Ixvera.IFace.AO;
using Ixvera.IFace.Systemconfig;
using Ixvera.IFace.Sheelai;
using Ixvera.Proglibs.Dus;
using Ixvera.Ctlrsvc.Sheela.Lib;

namespace Ixvera.Ctlrsvc.Sheela.Server
{
   public class SheelaServer : ISheelaServer
   {
      /// <summary>
      /// Stays null until OnRegister runs, so a session created before that would receive null.
      /// </summary>
      private ISessionFactory SessionFactory { get; set; }
      private MediaCatalog MediaCatalog { get; }
      private IActiveObject ActiveObject { get; }

      public SheelaServer()
      {
         // The catalog and every session created here share this one active object.
         ActiveObject = ActiveObjectFactory.CreateActiveObject();
         MediaCatalog = new MediaCatalog( ActiveObject );
      }

      public void OnRegister()
      {
         Dus.Trace2();
         // Register to use IPC mechanism:
         SheelaServerConnector.RegisterServer( this );
         // Initiate SessionFactory:
         ISystemConfig connection = SystemConfigConnector.Connect();
         // The config connection is held only while values are fetched, and the factory gets the
         // filled SystemConfiguration instance.
         SessionFactory = new SessionFactory( new SystemConfiguration().Fetch( connection ) );
         SystemConfigConnector.Disconnect( connection );

         Dus.Trace2( "IPC SheelaServerConnector registered" );
      }

      public void OnConnect()
      {
         Dus.Trace2();
         MediaCatalog.Connect( null );
      }

      public Ixvera.IFace.Sheelai.IServerSession CreateServerSession( string clientName )
      {
         Dus.Trace2( $"IPC ServerSession for '{clientName}'" );
         // Sessions are not tracked here, and clientName appears only in the trace.
         return new ServerSession( SessionFactory, MediaCatalog, ActiveObject );
      }

      public void OnDisconnect()
      {
         Dus.Trace2();
         MediaCatalog.Disconnect();
      }

      public void OnTerminate()
      {
         Dus.Trace2();
         SheelaServerConnector.UnregisterServer();

         Dus.Trace2( "IPC SheelaServerConnector Unregistered" );
      }
   }
}
