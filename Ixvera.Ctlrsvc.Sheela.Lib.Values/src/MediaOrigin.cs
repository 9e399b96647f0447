/*
 * Media origin as front cover, back cover or a PDL page.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public enum MediaOrigin {
        FrontCover,
        BackCover,
        PdlPage,
    }
}
