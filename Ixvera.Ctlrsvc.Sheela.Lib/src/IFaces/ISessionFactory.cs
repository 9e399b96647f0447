namespace Ixvera.Ctlrsvc.Sheela.Lib.IFaces
{
    /// <summary>
    /// Creates one sheet session per deliverset, all sharing the same system configuration.
    /// </summary>
    public interface ISessionFactory
    {
        ISystemConfiguration SystemConfiguration { get; }

        ISheetSession CreateSheetSession();
    }
}
