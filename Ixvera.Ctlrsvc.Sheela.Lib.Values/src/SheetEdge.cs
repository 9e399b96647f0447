/*
 * Four sheet edges ordered Left, Right, Top, Bottom, valued 0 to 3.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public enum SheetEdge {
        Left,
        Right,
        Top,
        Bottom,
    }
}
