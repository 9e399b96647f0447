namespace Ixvera.Ctlrsvc.Sheela
{
    /// <summary>
    /// The printer configuration values the library depends on.
    /// </summary>
    public interface ISystemConfiguration
    {
        bool CanPrintDuplexOnTabMedia { get; }
    }
}
