// Stand-in for the controller's module host interface (Ixvera.IFace.Pri2): the Module base class
// whose lifecycle steps a host drives, each step ending with its Confirm call.
using System;

namespace Ixvera.IFace.Pri2
{
    /// <summary>
    /// The lifecycle steps of a module; None before Init.
    /// </summary>
    public enum ModuleStep
    {
        None,
        Init,
        Register,
        Connect,
        Disconnect,
        Terminate
    }

    /// <summary>
    /// Base class of a hosted module. The host calls RunInit, RunRegister, RunConnect, then any
    /// number of RunDisconnect/RunConnect pairs, RunDisconnect and RunTerminate; each step must
    /// call its Confirm method before it returns.
    /// </summary>
    public abstract class Module
    {
        private ModuleStep _running = ModuleStep.None;

        /// <summary>
        /// The last step that was confirmed.
        /// </summary>
        public ModuleStep LastConfirmedStep { get; private set; } = ModuleStep.None;

        protected abstract void Init();

        protected abstract void Register();

        protected abstract void Connect();

        protected abstract void Disconnect();

        protected abstract void Terminate();

        public void RunInit()
        {
            Run(ModuleStep.Init, Init, ModuleStep.None);
        }

        public void RunRegister()
        {
            Run(ModuleStep.Register, Register, ModuleStep.Init);
        }

        public void RunConnect()
        {
            Run(ModuleStep.Connect, Connect, ModuleStep.Register, ModuleStep.Disconnect);
        }

        public void RunDisconnect()
        {
            Run(ModuleStep.Disconnect, Disconnect, ModuleStep.Connect);
        }

        public void RunTerminate()
        {
            Run(ModuleStep.Terminate, Terminate, ModuleStep.Disconnect);
        }

        protected void ConfirmInit()
        {
            Confirm(ModuleStep.Init);
        }

        protected void ConfirmRegister()
        {
            Confirm(ModuleStep.Register);
        }

        protected void ConfirmConnect()
        {
            Confirm(ModuleStep.Connect);
        }

        protected void ConfirmDisconnect()
        {
            Confirm(ModuleStep.Disconnect);
        }

        protected void ConfirmTerminate()
        {
            Confirm(ModuleStep.Terminate);
        }

        private void Run(ModuleStep step, Action body, params ModuleStep[] allowedAfter)
        {
            if (_running != ModuleStep.None)
            {
                throw new InvalidOperationException($"{step} started while {_running} is running");
            }
            if (Array.IndexOf(allowedAfter, LastConfirmedStep) < 0)
            {
                throw new InvalidOperationException($"{step} not allowed after {LastConfirmedStep}");
            }
            _running = step;
            try
            {
                body();
            }
            finally
            {
                _running = ModuleStep.None;
            }
            if (LastConfirmedStep != step)
            {
                throw new InvalidOperationException($"{step} returned without Confirm{step}");
            }
        }

        private void Confirm(ModuleStep step)
        {
            if (_running != step)
            {
                throw new InvalidOperationException($"Confirm{step} called outside {step}");
            }
            if (LastConfirmedStep == step)
            {
                throw new InvalidOperationException($"{step} confirmed twice");
            }
            LastConfirmedStep = step;
        }
    }
}
