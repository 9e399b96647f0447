// Stand-in for the controller's module host interface (Ixvera.IFace.Pri2): the Module base class
// whose lifecycle steps a host drives, each step ending with its Confirm call.
using System;

namespace Ixvera.IFace.Pri2
{
    /// <summary>
    /// Base class of a hosted module. The host calls RunInit, RunRegister, RunConnect, then any
    /// number of RunDisconnect/RunConnect pairs, RunDisconnect and RunTerminate; each step must
    /// call its Confirm method before it returns.
    /// </summary>
    public abstract class Module
    {
        private bool _confirmed;

        protected abstract void Init();

        protected abstract void Register();

        protected abstract void Connect();

        protected abstract void Disconnect();

        protected abstract void Terminate();

        public void RunInit()
        {
            Run("Init", Init);
        }

        public void RunRegister()
        {
            Run("Register", Register);
        }

        public void RunConnect()
        {
            Run("Connect", Connect);
        }

        public void RunDisconnect()
        {
            Run("Disconnect", Disconnect);
        }

        public void RunTerminate()
        {
            Run("Terminate", Terminate);
        }

        protected void ConfirmInit()
        {
            _confirmed = true;
        }

        protected void ConfirmRegister()
        {
            _confirmed = true;
        }

        protected void ConfirmConnect()
        {
            _confirmed = true;
        }

        protected void ConfirmDisconnect()
        {
            _confirmed = true;
        }

        protected void ConfirmTerminate()
        {
            _confirmed = true;
        }

        private void Run(string step, Action body)
        {
            _confirmed = false;
            body();
            if (!_confirmed)
            {
                throw new InvalidOperationException($"{step} returned without Confirm{step}");
            }
        }
    }
}
