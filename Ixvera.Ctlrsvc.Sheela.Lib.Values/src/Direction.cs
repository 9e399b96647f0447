/*
 * Four directions in clockwise order from Topwards, valued 0 to 3.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public enum Direction {
        Topwards,
        Rightwards,
        Bottomwards,
        Leftwards,
    }
}
