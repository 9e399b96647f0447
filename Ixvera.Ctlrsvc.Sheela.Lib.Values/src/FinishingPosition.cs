/*
 * Nine finishing positions (four corners, four edges and Middle), with TopLeft as default value 0.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public enum FinishingPosition {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        LeftEdge,
        RightEdge,
        TopEdge,
        BottomEdge,
        Middle,
    }
}
