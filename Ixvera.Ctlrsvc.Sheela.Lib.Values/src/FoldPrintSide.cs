/*
 * Fold print side as Inside (default value 0) or Outside.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public enum FoldPrintSide {
        Inside,
        Outside,
    }
}
