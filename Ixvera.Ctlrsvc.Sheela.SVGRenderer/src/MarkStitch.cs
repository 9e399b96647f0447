/*
 * Draws a stitch mark as one image sized to the mark. The image comes from the "stitch_back" or
 * "stitch_front" reference, chosen by side, whatever the mark id.
 */
using Ixvera.Ctlrsvc.Sheela.Lib.Extractor;
using System.Xml;

namespace Ixvera.Ctlrsvc.Sheela.SVGRenderer {
    class MarkStitch {
        SVGWriter SVGWriter;
        IdToUrl _idToUrl;

        public MarkStitch(SVGWriter svgWriter, IdToUrl idToUrl) {
            SVGWriter = svgWriter;
            _idToUrl = idToUrl;
        }

        internal void Draw(XmlElement parent, Ixvera.Ctlrsvc.Sheela.Lib.Values.Size size, MarkType markType, bool backSide) {
            var image = SVGWriter.CreateElementImage(parent.OwnerDocument, size, _idToUrl.ResolveIdToUrl("markref:" + (backSide ? "stitch_back" : "stitch_front")), false);
            parent.AppendChild(image);            
        }
    }
}
