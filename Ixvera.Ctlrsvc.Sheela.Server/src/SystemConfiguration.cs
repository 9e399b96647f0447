/*
 * Reads printer settings through a short-lived system-config client session and keeps them as
 * properties that the server passes to its session factory.
 */
using Ixvera.Ctlrsvc.Sheela;
using Ixvera.IFace.Systemconfig;

namespace Ixvera.Ctlrsvc.Sheela.Server
{
   public class SystemConfiguration : ISystemConfiguration
   {
      public bool CanPrintDuplexOnTabMedia { get; private set; }

      /// <summary>
      /// Interrogate the System Config for the values we use.
      /// </summary>
      public ISystemConfiguration Fetch( ISystemConfig connection )
      {
         IServerSession systemconfigSession = connection.RegisterClient( "sheela" );
         // The finally block unregisters the client even when the printer query throws.
         try
         {
            CanPrintDuplexOnTabMedia = systemconfigSession.GetPrinterConfiguration().IsDuplexTabPrintingSupported();
         }
         finally
         {
            systemconfigSession.UnregisterClient();
         }

         // Returning this lets the caller construct and fetch in one expression.
         return this;
      }
   }
}
