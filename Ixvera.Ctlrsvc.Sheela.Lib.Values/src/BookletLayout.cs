/*
 * Chooses booklet layout alone, or with creep inside-out or outside-in.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public enum BookletLayout {
        LayoutOnly,
        LayoutCreepInsideOut,
        LayoutCreepOutsideIn,
    }
}
