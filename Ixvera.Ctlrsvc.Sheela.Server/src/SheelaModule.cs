/*
 * Ties the Sheela server into the module lifecycle: each override forwards the phase to the server
 * and then confirms it. Init installs DusLogger as the library logger before the server is
 * created, and Terminate drops the server after OnTerminate.
 */
using Ixvera.Proglibs.Dus;
using Ixvera.Ctlrsvc.Sheela.Lib.IFaces;
using Ixvera.IFace.Pri2;
using Ixvera.Ctlrsvc.Sheela.Lib.Logging;

namespace Ixvera.Ctlrsvc.Sheela.Server
{
    public class SheelaModule : Module
    {
        private SheelaServer mSheelaServer;

        protected override void Init()
        {
            // Set first so anything the library logs while the server is being built already goes
            // through Dus.
            Logger.SetLogger(new DusLogger());
            mSheelaServer = new SheelaServer();
            ConfirmInit();
        }

        protected override void Register()
        {
            mSheelaServer.OnRegister();
            ConfirmRegister();
        }

        protected override void Connect()
        {
            mSheelaServer.OnConnect();
            ConfirmConnect();
        }

        protected override void Disconnect()
        {
            mSheelaServer.OnDisconnect();
            ConfirmDisconnect();
        }

        protected override void Terminate()
        {
            mSheelaServer.OnTerminate();
            mSheelaServer = null;
            Dus.Trace2("Sheela Server set to null");
            ConfirmTerminate();
        }
    }
}
