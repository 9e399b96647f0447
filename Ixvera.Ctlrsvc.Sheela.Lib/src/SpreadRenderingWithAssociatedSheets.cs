using Ixvera.Ctlrsvc.Sheela.Lib.Objects;
using Ixvera.Ctlrsvc.Sheela.RenderValues;

namespace Ixvera.Ctlrsvc.Sheela.Lib
{
    /// <summary>
    /// A spread with the sheets its two leaf faces come from; a sheet is null where its side of
    /// the spread is empty.
    /// </summary>
    public class SpreadRenderingWithAssociatedSheets
    {
        public Sheet FirstSheet { get; }
        public Sheet SecondSheet { get; }
        public SpreadRendering Spread { get; }

        public SpreadRenderingWithAssociatedSheets(Sheet firstSheet, Sheet secondSheet, SpreadRendering spread)
        {
            FirstSheet = firstSheet;
            SecondSheet = secondSheet;
            Spread = spread;
        }
    }
}
