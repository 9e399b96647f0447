/*
 * Names the two bar kinds, ColorBar and InfoBar, valued 0 and 1.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public enum BarType {
        ColorBar,
        InfoBar,
    }
}
