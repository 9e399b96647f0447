/*
 * Draws trim marks. Imposition marks are short cut lines outside the top and bottom edges. A
 * preview mark is a dashed line through the full height with a scissors image. Other mark ids draw
 * nothing.
 */
using Ixvera.Ctlrsvc.Sheela.Lib.Extractor;
using Ixvera.Ctlrsvc.Sheela.Lib.Values;
using System.Xml;

namespace Ixvera.Ctlrsvc.Sheela.SVGRenderer {
    class MarkTrim  {
        SVGWriter SVGWriter;
        IdToUrl _idToUrl;
        public MarkTrim(SVGWriter svgWriter, IdToUrl idToUrl) {
            SVGWriter = svgWriter;
            this._idToUrl = idToUrl;
        }

        public void Draw(XmlElement parent, Ixvera.Ctlrsvc.Sheela.Lib.Values.Size size, MarkType markType, bool backSide) {
            switch (markType.MarkId) {
                case "trim":
                    // Each cut line is drawn twice: first a wider white line, then a thin black
                    // line over it. This gives the black line a light border; reversing the order
                    // would cover the black line.
                    DrawImpositionTrimMark(parent, "white", new Length(1.5, LengthUnit.MM), "square");
                    DrawImpositionTrimMark(parent, "black", new Length(0.5, LengthUnit.MM), "butt");

                    //now for the other side
                    var gElem = SVGWriter.CreateElementG(parent.OwnerDocument);
                    // The group maps y to height − y, mirroring the top mark below the bottom
                    // edge. With a 100 pt height, the span from -3 mm to -8 mm lands at 100 pt
                    // plus 3 mm to 8 mm.
                    SVGWriter.AppendAttribute(gElem, "transform", string.Format("translate(0,{0:F}) scale(1,-1)", size.Height.As(LengthUnit.PT)));
                    DrawImpositionTrimMark(gElem, "white", new Length(1.5, LengthUnit.MM), "square");
                    DrawImpositionTrimMark(gElem, "black", new Length(0.5, LengthUnit.MM), "butt");
                 
                    parent.AppendChild(gElem);
                    break;
                case "trim_preview":
                    DrawPreviewTrimMark(parent, size);
                    break;
            }
        }
    
        void DrawImpositionTrimMark(XmlElement parent, string stroke, Length strokeWidth, string strokeLinecap) {
            // The line sits at x = 0 from 3 mm to 8 mm above the origin, leaving a 3 mm gap to the
            // edge.
            var line = SVGWriter.CreateElementLine(parent.OwnerDocument, new Point(Length.ZeroPT, new Length(-3, LengthUnit.MM)), new Point(Length.ZeroPT, new Length(-8, LengthUnit.MM)), stroke, strokeWidth, strokeLinecap);
            parent.AppendChild(line);
        }

        void DrawPreviewTrimMark(XmlElement parent, Ixvera.Ctlrsvc.Sheela.Lib.Values.Size size) {
            // The dashed guide extends 3 mm past both the top and the bottom.
            var line = SVGWriter.CreateElementLine(parent.OwnerDocument, new Point(Length.ZeroPT, new Length(-3, LengthUnit.MM)), new Point(Length.ZeroPT, size.Height + new Length(3, LengthUnit.MM)), "#536D89", new Length(0.5, LengthUnit.MM), "butt");
            SVGWriter.AppendAttribute(line, "stroke-dasharray", "3,3");
            parent.AppendChild(line);

            var image = SVGWriter.CreateElementImage(parent.OwnerDocument, new Ixvera.Ctlrsvc.Sheela.Lib.Values.Size(new Length(10, LengthUnit.MM), new Length(20, LengthUnit.MM)), _idToUrl.ResolveIdToUrl("markref:trim_scissors"), false);
            SVGWriter.AppendAttribute(image, "x", new Length(0.1, LengthUnit.MM));
            // The 20 mm tall image starts 10 mm before half the height, so its span is centred on
            // the middle of the mark. The matrix below then maps y to height − y.
            SVGWriter.AppendAttribute(image, "y", new Length(size.Height.As(LengthUnit.MM) / 2 - 10, LengthUnit.MM));
            SVGWriter.AppendAttribute(image, "transform", string.Format("matrix(1,0,0,-1,{0:F},{1:F})", 0, size.Height.As(LengthUnit.PT)));
            SVGWriter.AppendAttribute(image, "preserveAspectRatio", "xMaxYMax meet");
            parent.AppendChild(image);
        }
   
    }
}
