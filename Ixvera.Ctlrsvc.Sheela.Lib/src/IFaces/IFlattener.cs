using Ixvera.Ctlrsvc.Sheela.Lib.Objects;
using Ixvera.Ctlrsvc.Sheela.RenderValues;

namespace Ixvera.Ctlrsvc.Sheela.Lib.IFaces
{
    /// <summary>
    /// Turns a laid-out sheet into render instructions and marks for both faces.
    /// </summary>
    public interface IFlattener
    {
        SheetRendering Flatten(Sheet sheet);
    }
}
