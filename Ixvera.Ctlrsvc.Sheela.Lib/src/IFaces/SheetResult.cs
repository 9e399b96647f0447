using Ixvera.Ctlrsvc.Sheela.Lib.Objects;

namespace Ixvera.Ctlrsvc.Sheela.Lib.IFaces
{
    public enum SheetAvailability
    {
        SheetAvailable,
        MorePdlPagesNeeded,
        NoMoreSheetsAvailable
    }

    /// <summary>
    /// Sheet is set only when the availability is SheetAvailable.
    /// </summary>
    public class SheetResult
    {
        public SheetAvailability SheetAvailability { get; set; }

        public Sheet Sheet { get; set; }
    }
}
