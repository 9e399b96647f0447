using Ixvera.Ctlrsvc.Sheela.Lib.Objects;

namespace Ixvera.Ctlrsvc.Sheela.Lib.IFaces
{
    public enum SpreadAvailability
    {
        SpreadAvailable,
        MorePdlPages,
        NoMoreSpreadsAvailable
    }

    /// <summary>
    /// Spread is set only when the availability is SpreadAvailable.
    /// </summary>
    public class SpreadResult
    {
        public SpreadAvailability SpreadAvailability { get; set; }

        public Spread Spread { get; set; }
    }
}
