/*
 * Two media feed edges, LEF (default value 0) and SEF.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public enum MediaFeedEdge {
        LEF,
        SEF,
    }
}
