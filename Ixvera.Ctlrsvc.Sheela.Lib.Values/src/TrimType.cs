/*
 * Trim type OneWay (default value 0) or ThreeWay.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public enum TrimType {
        OneWay,
        ThreeWay,
    }
}
