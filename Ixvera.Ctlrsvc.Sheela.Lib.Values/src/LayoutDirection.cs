/*
 * Layout direction by Column (default value 0) or by Row.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public enum LayoutDirection {
        Column,
        Row,
    }
}
