/*
 * Names the four edges a binding can sit on; Left is the default value 0.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public enum BindingEdge {
        Left,
        Right,
        Top,
        Bottom,
    }
}
