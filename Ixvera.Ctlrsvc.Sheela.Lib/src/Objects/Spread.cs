namespace Ixvera.Ctlrsvc.Sheela.Lib.Objects
{
    /// <summary>
    /// A reading spread as the library reports it; the spread itself is rendered by the
    /// SheetToSpreadConvertor.
    /// </summary>
    public class Spread
    {
    }
}
