/*
 * Draws a bar image into an SVG parent element and, on request, overlays a debug outline with the
 * bar type's name. The image is looked up through IdToUrl by a prefixed reference.
 */
using Ixvera.Ctlrsvc.Sheela.Lib.Extractor;
using Ixvera.Ctlrsvc.Sheela.Lib.Values;
using System.Xml;

namespace Ixvera.Ctlrsvc.Sheela.SVGRenderer {
    class ColorOrInfoBar {
        SVGWriter SVGWriter;
        IdToUrl _idToUrl;
        public ColorOrInfoBar(SVGWriter svgWriter, IdToUrl idToUrl) {
            SVGWriter = svgWriter;
            this._idToUrl = idToUrl;
        }
        public bool ShowAsBlackAndWhite { get; set; }
        internal void DrawBar(XmlElement parent, Size size, ValueType type, string barReference, bool showBars) {
            // A color bar is looked up as "colorbarref:" plus the reference and honours
            // ShowAsBlackAndWhite. An info bar uses "infobarref:" and always passes false. Any
            // other type draws no image.
            if (type == Ixvera.Ctlrsvc.Sheela.Lib.Extractor.ValueType.ColorBar) {
                parent.AppendChild(SVGWriter.CreateElementImage(parent.OwnerDocument, size, _idToUrl.ResolveIdToUrl("colorbarref:" + barReference), ShowAsBlackAndWhite));
            }
            else if (type == Ixvera.Ctlrsvc.Sheela.Lib.Extractor.ValueType.InfoBar) {
                parent.AppendChild(SVGWriter.CreateElementImage(parent.OwnerDocument, size, _idToUrl.ResolveIdToUrl("infobarref:" + barReference), false));
            }
            // The outline and label are appended after the image, so they sit on top of it; the
            // label is centred at half the size.
            if (showBars) {
                parent.AppendChild(SVGWriter.CreateElementRect(parent.OwnerDocument, Point.Origin(LengthUnit.PT), size, "", "fill: none; stroke: blue; stroke-dasharray:2"));
                parent.AppendChild(SVGWriter.CreateElementText(parent.OwnerDocument, size, (size * 0.5).AsPoint(), string.Format("{0}", type), "font-family: sans-serif; font-size: 12pt; alignment-baseline: middle; text-anchor: middle;"));
            }
        }
    }
}
