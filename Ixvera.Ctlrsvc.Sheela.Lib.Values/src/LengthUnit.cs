/*
 * Four length units; TMM is the default value 0.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public enum LengthUnit {
        TMM,
        MM,
        IN,
        PT,
    }
}
