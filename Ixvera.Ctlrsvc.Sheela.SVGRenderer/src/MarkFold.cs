/*
 * Draws a fold mark as a faint gradient band beside a vertical fold line at x = 0. Valley and
 * mountain folds differ in which side the band lies on, the gradient direction, the line colour
 * and the dash pattern.
 */
using Ixvera.Ctlrsvc.Sheela.Lib.Extractor;
using Ixvera.Ctlrsvc.Sheela.Lib.Values;
using System.Xml;

namespace Ixvera.Ctlrsvc.Sheela.SVGRenderer {
    class MarkFold {
        SVGWriter SVGWriter;
        IdToUrl _idToUrl;
        /// <summary>
        /// Overlap in millimetres: the band reaches this far past the fold line, and the line
        /// extends this far beyond the top and bottom of the mark.
        /// </summary>
        internal const int FoldOverlap = 2;

        public MarkFold(SVGWriter svgWriter, IdToUrl idToUrl) {
            SVGWriter = svgWriter;
            this._idToUrl = idToUrl;
        }

        internal void Draw(XmlElement parent, Ixvera.Ctlrsvc.Sheela.Lib.Values.Size size, MarkType markType, bool backSide) {
            // Mark ids other than "fold_valley" and "fold_mountain" draw nothing.
            if (markType.MarkId == "fold_valley") {
                var linearGradient = SVGWriter.CreateElementLinearGradient(parent.OwnerDocument, "#FFFFFF", "#162741", "fold_grad_valley");
                parent.AppendChild(linearGradient);                
                // The band is a fifth of the width wide and lies mostly left of x = 0. With a 50
                // mm width it is 10 mm wide and spans -8 mm to 2 mm. It is filled by the
                // gradient's id, so the gradient must be appended with that id.
                var rect = SVGWriter.CreateElementRect(parent.OwnerDocument, new Point(new Length(-size.Width.As(LengthUnit.MM) / 5 + FoldOverlap, LengthUnit.MM), Length.ZeroMM), new Ixvera.Ctlrsvc.Sheela.Lib.Values.Size(new Length(size.Width.As(LengthUnit.MM) / 5, LengthUnit.MM), new Length(size.Height.As(LengthUnit.MM), LengthUnit.MM)), "url(#fold_grad_valley)", "");
                SVGWriter.AppendAttribute(rect, "opacity", "0.2");
                parent.AppendChild(rect);
                // The line runs at x = 0 from -2 mm to the height plus 2 mm, and is dashed in a
                // long-short pattern.
                var line = SVGWriter.CreateElementLine(parent.OwnerDocument, new Point(Length.ZeroPT, new Length(-FoldOverlap, LengthUnit.MM)), new Point(Length.ZeroPT, size.Height + new Length(FoldOverlap, LengthUnit.MM)), "#536D89", new Length(1, LengthUnit.MM), "butt");
                SVGWriter.AppendAttribute(line, "stroke-dasharray", "6,2,2,2,2,2");
                SVGWriter.AppendAttribute(line, "opacity", "0.5");
                parent.AppendChild(line);

            }
            else if (markType.MarkId == "fold_mountain") {
                var linearGradient = SVGWriter.CreateElementLinearGradient(parent.OwnerDocument, "#162741", "#FFFFFF", "fold_grad_mountain");
                parent.AppendChild(linearGradient);
                // This band starts 2 mm left of the fold and lies mostly right of it; with a 50 mm
                // width it spans -2 mm to 8 mm. The gradient runs from dark to white.
                var rect = SVGWriter.CreateElementRect(parent.OwnerDocument, new Point(new Length(-FoldOverlap, LengthUnit.MM), Length.ZeroMM), new Ixvera.Ctlrsvc.Sheela.Lib.Values.Size(new Length(size.Width.As(LengthUnit.MM) / 5, LengthUnit.MM), new Length(size.Height.As(LengthUnit.MM), LengthUnit.MM)), "url(#fold_grad_mountain)", "");
                SVGWriter.AppendAttribute(rect, "opacity", "0.2");
                parent.AppendChild(rect);
                // The mountain line is white with an even 6,4 dash, unlike the blue-grey valley
                // line.
                var line = SVGWriter.CreateElementLine(parent.OwnerDocument, new Point(Length.ZeroPT, new Length(-FoldOverlap, LengthUnit.MM)), new Point(Length.ZeroPT, size.Height + new Length(FoldOverlap, LengthUnit.MM)), "#FFFFFF", new Length(1, LengthUnit.MM), "butt");
                SVGWriter.AppendAttribute(line, "stroke-dasharray", "6,4");
                SVGWriter.AppendAttribute(line, "opacity", "0.5");
                parent.AppendChild(line);
            }          
        }
    }
}
