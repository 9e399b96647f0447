/*
 * Content orientation as Portrait (default value 0) or Landscape (1).
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public enum ContentOrientation {
        Portrait,
        Landscape,
    }
}
