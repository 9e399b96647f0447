/*
 * Cover plexity choice: none, front, back, both, or as page plexity.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public enum CoverPlexity {
        None,
        FrontOnly,
        BackOnly,
        Both,
        AsPagePlexity,
    }
}
