/*
 * Holds an immutable zoom setting: an optional factor plus an automatic flag, where any negative
 * factor also counts as automatic.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public class Zooming
    {
        /// <summary>
        /// The shared automatic setting carries factor 0, not null.
        /// </summary>
        public static readonly Zooming AutoZooming = new Zooming(0, true);
        public static readonly double AutoFactor = -1f;
        public double? ZoomFactor { get; }
        public bool AutomaticZoom { get; }   //redundant but makes the rest nicer

        public Zooming(double? zoomFactor, bool automaticZoom)
        {
            ZoomFactor = zoomFactor;
            // Because && binds tighter than ||, new Zooming(-1, false) is automatic, while new
            // Zooming(null, false) is not.
            AutomaticZoom = automaticZoom || zoomFactor.HasValue && zoomFactor.Value < 0;
        }

        public override string ToString() =>
            $"Zooming<auto? {this.AutomaticZoom}" + (this.ZoomFactor.HasValue ? $", {ZoomFactor}" : "") + ">";
    }
}
