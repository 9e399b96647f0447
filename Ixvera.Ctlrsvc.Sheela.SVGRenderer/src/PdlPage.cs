/*
 * Draws a PDL page either as a placeholder of guide paths in one group, or as the page image
 * resolved through IdToUrl. When the medium is not white, the image gets a translucent
 * media-colour overlay.
 */
using Ixvera.Ctlrsvc.Sheela.Lib.Values;
using System;
using System.Xml;

namespace Ixvera.Ctlrsvc.Sheela.SVGRenderer {
    class PdlPage {
        SVGWriter SVGWriter;
        IdToUrl _idToUrl;
        public bool ShowAsBlackAndWhite { get; set; }

        public PdlPage(SVGWriter svgWriter, IdToUrl idToUrl) {
            SVGWriter = svgWriter;
            this._idToUrl = idToUrl;
        }

        internal void DrawContentPlaceHolder(XmlElement parent, Ixvera.Ctlrsvc.Sheela.Lib.Values.Size size, int pdlPageId, RgbColor mediaColor, bool ShowPageMark) {
          double width = size.Width.As(LengthUnit.PT);
          double height = size.Height.As(LengthUnit.PT);
            XmlElement groupMark = SVGWriter.CreateElementG(parent.OwnerDocument);
          // The blue outline and the page-id label are added only when ShowPageMark is set; the
          // cross and the position bar are always drawn.
          if (ShowPageMark) {
            groupMark.AppendChild(this.SVGWriter.CreateElementRect(parent.OwnerDocument, Point.Origin(LengthUnit.PT), size, "", "fill: none; stroke: blue"));
          }
          //Safety Range: diagonal lines between opposite corners
          XmlElement pathSafetyRange = SVGWriter.CreateElementPath(parent.OwnerDocument, size, string.Format("M 0 0 L {0:F} {1:F} M {0:F} 0 L 0 {1:F}", size.Width.AsPT, size.Height.AsPT), "fill: none; stroke: black; stroke-width: 0.5mm;");
            groupMark.AppendChild(pathSafetyRange);
          //Position Guide for operator: bar at y=0.1*height from x=0.25*width to x=0.75*width with a centre stem down to y=0.3*height, Stroke-width 4mm
          XmlElement pathOperatorPosBar = SVGWriter.CreateElementPath(parent.OwnerDocument, size, string.Format("M {0:F} {1:F} L {2:F} {1:F} M {3:F} {1:F} L {3:F} {4:F}", width * 0.75, height * 0.1, width * 0.25, width * 0.5, height * 0.30), "fill: none; stroke: black; stroke-width: 4mm;");
          groupMark.AppendChild(pathOperatorPosBar);

          if (ShowPageMark) {
            // The label's font size is 15 percent of the height, for example 45 pt for a 300 pt
            // page.
            XmlElement text = SVGWriter.CreateElementText(parent.OwnerDocument, size, (size * 0.5).AsPoint(), string.Format("{0}", pdlPageId), string.Format("font-family: sans-serif; font-size: {0:F}pt; alignment-baseline: middle; text-anchor: middle;", size.Height.AsPT * 0.15));
            groupMark.AppendChild(text);
          }
          parent.AppendChild(groupMark);
        }

        internal void DrawContent(XmlElement parent, Ixvera.Ctlrsvc.Sheela.Lib.Values.Size size, int pdlPageId, RgbColor mediaColor) {
            XmlElement image = SVGWriter.CreateElementImage(parent.OwnerDocument, size, _idToUrl.ResolveIdToUrl("pageref:pageid-" + pdlPageId), ShowAsBlackAndWhite);
            parent.AppendChild(image);
            // The tint rectangle is appended after the image so it lies on top; 0.3 opacity lets
            // the page show through.
            if (!mediaColor.Equals(RgbColor.White)) {
                var rect = SVGWriter.CreateElementRect(parent.OwnerDocument, Point.Origin(LengthUnit.PT), size, mediaColor.ToString(), "stroke: none; stroke-width: 0.5mm");
                SVGWriter.AppendAttribute(rect, "opacity", "0.3");
                parent.AppendChild(rect);
            }
        }
    }
}
