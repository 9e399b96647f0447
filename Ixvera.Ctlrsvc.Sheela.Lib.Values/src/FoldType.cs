/*
 * Eight fold styles; ZFold is default value 0 and ZFoldLargeSheetsOnly comes last.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public enum FoldType {
        ZFold,
        VFold,
        GateFold,
        SimpleGateFold,
        ParallelFold,
        TriFoldIn,
        TriFoldOut,
        ZFoldLargeSheetsOnly,
    }
}
