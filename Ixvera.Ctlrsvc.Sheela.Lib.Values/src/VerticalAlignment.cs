/*
 * Vertical alignment of Top, Center or Bottom; Top is the default.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public enum VerticalAlignment {
        Top,
        Center,
        Bottom,
    }
}
