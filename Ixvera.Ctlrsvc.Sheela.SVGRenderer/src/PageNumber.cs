/*
 * Renders a page number as text built from the mapping's prefix, number and suffix, in the
 * mapping's font, placed by the given alignment.
 */
using Ixvera.Ctlrsvc.Sheela.Lib.Values;
using Ixvera.Ctlrsvc.Sheela.RenderValues;
using System.Xml;

namespace Ixvera.Ctlrsvc.Sheela.SVGRenderer {
    class PageNumber {
        SVGWriter SVGWriter;
        public ContentMapping Mapping { get; set; }

        public PageNumber(SVGWriter svgWriter) {
            SVGWriter = svgWriter;
        }
        internal void Draw(XmlElement parent, Ixvera.Ctlrsvc.Sheela.Lib.Values.Size size, Alignment alignment, int pageNumber) {
            // Mapping must be set before Draw; prefix "p. " with number 5 and an empty suffix
            // gives "p. 5".
            parent.AppendChild(SVGWriter.CreateElementPageNumberText(parent.OwnerDocument, size, alignment, Mapping.PageNumberPrefix+ pageNumber+ Mapping.PageNumberSuffix, Mapping.PageNumberFontName, Mapping.PageNumberFontSize));
        }
    }
}
