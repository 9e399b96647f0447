/*
 * Two-up stack layout: identical stacks, or the first or second stack rotated.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public enum Same2UpLayout {
        IdenticalStacks,
        RotateFirstStack,
        RotateSecondStack,
    }
}
