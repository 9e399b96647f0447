/*
 * Punch types Fixed, Two, Three and Four; Fixed is the default value 0.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public enum PunchType {
        Fixed,
        Two,
        Three,
        Four,
    }
}
