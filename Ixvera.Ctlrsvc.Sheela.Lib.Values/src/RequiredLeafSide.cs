/*
 * Leaf side choice; the default value 0 is ForceToFront, not Automatic.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public enum RequiredLeafSide {
        ForceToFront,
        ForceToBack,
        Automatic,
    }
}
