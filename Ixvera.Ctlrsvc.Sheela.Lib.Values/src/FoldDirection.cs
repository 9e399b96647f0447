/*
 * Fold direction as Valley (default value 0) or Mountain.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public enum FoldDirection {
        Valley,
        Mountain,
    }
}
