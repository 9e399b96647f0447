/*
 * Media tab choice, No (default value 0) or Inclusive.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public enum MediaTab {
        No,
        Inclusive,
    }
}
