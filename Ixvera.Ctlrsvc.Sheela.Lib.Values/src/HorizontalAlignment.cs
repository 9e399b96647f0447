/*
 * Horizontal alignment of Left, Center or Right; Left is the default.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public enum HorizontalAlignment {
        Left,
        Center,
        Right,
    }
}
