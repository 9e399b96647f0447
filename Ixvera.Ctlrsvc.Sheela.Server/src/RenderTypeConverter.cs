/*
 * Maps the library's imposition, sheet-mark, spread-positioning and render-instruction values onto
 * the interface types, passing each nested value to one shared SheelaTypeConverter. Impositions
 * and sheet marks both come from the library's Imposition type, and each of their render
 * instructions goes through the private mapping below.
 */
using System.Linq;
using Ixvera.Ctlrsvc.Sheela.Server;
using Sheelai = Ixvera.IFace.Sheelai;
using RenderValues = Ixvera.Ctlrsvc.Sheela.RenderValues;

namespace Ixvera.Ctlrsvc.SheelaI
{
    /// <summary>
    /// Converts the library's render values to the interface's, element by element through the
    /// type converter.
    /// </summary>
    public class RenderTypeConverter
    {
        /// <summary>
        /// Shared by every conversion this instance makes.
        /// </summary>
        private readonly SheelaTypeConverter _converter = new SheelaTypeConverter();

        public Sheelai.Imposition ToSheelaI(RenderValues.Imposition imposition)
        {
            return new Sheelai.Imposition
            {
                ClipPath = _converter.ToSheelaI(imposition.ClipPath),
                CtmToSheet = _converter.ToSheelaI(imposition.CtmToSheet),
                RenderInstructions = imposition.RenderInstructions.Select(ToSheelaI).ToList(),
                HasPdlContent = imposition.HasPdlContent,
                Index = imposition.Index
            };
        }

        /// <summary>
        /// Sheet marks keep only the transformation and the instructions; the clip path, index and
        /// content flag of the source imposition are not carried over.
        /// </summary>
        public Sheelai.SheetMarks ToSheelaISheetMarks(RenderValues.Imposition sheetMarks)
        {
            return new Sheelai.SheetMarks
            {
                CtmToSheet = _converter.ToSheelaI(sheetMarks.CtmToSheet),
                RenderInstructions = sheetMarks.RenderInstructions.Select(ToSheelaI).ToList()
            };
        }

        /// <summary>
        /// The four named positionings map one to one; any other value becomes TopBottomCalendar.
        /// </summary>
        public Sheelai.SpreadPositioning ToSheelaISpreadPositioning(RenderValues.SpreadPositioning positioning)
        {
            switch (positioning)
            {
                case RenderValues.SpreadPositioning.LeftRight:
                    return Sheelai.SpreadPositioning.LeftRight;
                case RenderValues.SpreadPositioning.RightLeft:
                    return Sheelai.SpreadPositioning.RightLeft;
                case RenderValues.SpreadPositioning.TopBottom:
                    return Sheelai.SpreadPositioning.TopBottom;
                case RenderValues.SpreadPositioning.BottomTop:
                    return Sheelai.SpreadPositioning.BottomTop;
                default:
                    return Sheelai.SpreadPositioning.TopBottomCalendar;
            }
        }

        /// <summary>
        /// BarName takes the colour bar's name, or else the info bar's. A missing mark type stays
        /// null instead of being converted, and only the number of a page number is passed on.
        /// </summary>
        private Sheelai.RenderInstruction ToSheelaI(RenderValues.RenderInstruction instruction)
        {
            return new Sheelai.RenderInstruction
            {
                Type = _converter.ToSheelaI(instruction.Type),
                PdlPageId = instruction.PdlPageId,
                Size = _converter.ToSheelaI(instruction.Size),
                Transformation = _converter.ToSheelaI(instruction.Transformation),
                ClipPath = _converter.ToSheelaI(instruction.ClipPath),
                MarkType = instruction.MarkType.HasValue ? _converter.ToSheelaI(instruction.MarkType.Value) : null,
                BarName = instruction.ColorBarName ?? instruction.InfoBarName,
                PageNumber = instruction.PageNumber?.PageNumber
            };
        }
    }
}
