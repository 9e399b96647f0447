/*
 * Plexity choice; Duplex, not Simplex, is the default value 0.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public enum Plexity {
        Duplex,
        Simplex,
    }
}
