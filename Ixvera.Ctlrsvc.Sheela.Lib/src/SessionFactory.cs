/*
 * Creates sheet sessions that all share the one system configuration given here. Each
 * CreateSheetSession call returns a new session with its own placement state.
 */
using Ixvera.Ctlrsvc.Sheela.Lib.IFaces;

namespace Ixvera.Ctlrsvc.Sheela.Lib
{
    public class SessionFactory : ISessionFactory
    {
        public ISystemConfiguration SystemConfiguration { get; }

        public SessionFactory(ISystemConfiguration systemConfiguration)
        {
            SystemConfiguration = systemConfiguration;
        }

        public ISheetSession CreateSheetSession()
        {
            return new SheetSession(SystemConfiguration);
        }
    }
}
