/*
 * Draws punch holes as black circles of 6 pt radius on a vertical axis at x = 0. The mark id
 * chooses the hole count and spacing.
 */
using Ixvera.Ctlrsvc.Sheela.Lib.Extractor;
using Ixvera.Ctlrsvc.Sheela.Lib.Values;
using System;
using System.Xml;

namespace Ixvera.Ctlrsvc.Sheela.SVGRenderer {
    class MarkPunch {
        SVGWriter SVGWriter;
        IdToUrl _idToUrl;
        /// <summary>
        /// Radius in points, so each hole is 12 pt across.
        /// </summary>
        const double _punchHoleRadius = 6;

        public MarkPunch(SVGWriter svgWriter, IdToUrl idToUrl) {
            SVGWriter = svgWriter;
            _idToUrl = idToUrl;
        }
     
        internal void Draw(XmlElement parent, Ixvera.Ctlrsvc.Sheela.Lib.Values.Size size, MarkType markType, bool backSide) {
          XmlDocument document = parent.OwnerDocument;
          var holeRadius = new Length(_punchHoleRadius, LengthUnit.PT);
          // Positions are fixed offsets from the origin and do not scale with the size argument.
          // Two holes sit at -100 and 100 pt, which puts them 200 pt apart.
          switch (markType.MarkId) {
            case "punch_two":
              parent.AppendChild(SVGWriter.CreateElementCircle(document, new Point(Length.ZeroPT, new Length(-100, LengthUnit.PT)), holeRadius, "black"));
              parent.AppendChild(SVGWriter.CreateElementCircle(document, new Point(Length.ZeroPT, new Length(100, LengthUnit.PT)), holeRadius, "black"));
              break;
            // Three holes add one at the origin, giving a 100 pt pitch.
            case "punch_three":
              parent.AppendChild(SVGWriter.CreateElementCircle(document, new Point(Length.ZeroPT, new Length(-100, LengthUnit.PT)), holeRadius, "black"));
              parent.AppendChild(SVGWriter.CreateElementCircle(document, Point.Origin(LengthUnit.PT), holeRadius, "black"));
              parent.AppendChild(SVGWriter.CreateElementCircle(document, new Point(Length.ZeroPT, new Length(100, LengthUnit.PT)), holeRadius, "black"));
              break;
            // Four holes at -150, -50, 50 and 150 pt give an even 100 pt pitch that is symmetric
            // about the origin.
            case "punch_four":
              parent.AppendChild(SVGWriter.CreateElementCircle(document, new Point(Length.ZeroPT, new Length(-150.0, LengthUnit.PT)), holeRadius, "black"));
              parent.AppendChild(SVGWriter.CreateElementCircle(document, new Point(Length.ZeroPT, new Length(-50.0, LengthUnit.PT)), holeRadius, "black"));
              parent.AppendChild(SVGWriter.CreateElementCircle(document, new Point(Length.ZeroPT, new Length(50.0, LengthUnit.PT)), holeRadius, "black"));
              parent.AppendChild(SVGWriter.CreateElementCircle(document, new Point(Length.ZeroPT, new Length(150d, LengthUnit.PT)), holeRadius, "black"));
              break;
            // "punch_fixed" draws the same four positions as "punch_four".
            case "punch_fixed":
              parent.AppendChild(SVGWriter.CreateElementCircle(document, new Point(Length.ZeroPT, new Length(-150.0, LengthUnit.PT)), holeRadius, "black"));
              parent.AppendChild(SVGWriter.CreateElementCircle(document, new Point(Length.ZeroPT, new Length(-50.0, LengthUnit.PT)), holeRadius, "black"));
              parent.AppendChild(SVGWriter.CreateElementCircle(document, new Point(Length.ZeroPT, new Length(50.0, LengthUnit.PT)), holeRadius, "black"));
              parent.AppendChild(SVGWriter.CreateElementCircle(document, new Point(Length.ZeroPT, new Length(150d, LengthUnit.PT)), holeRadius, "black"));
              break;
            // Any other mark id throws, so callers may pass only the four punch ids above.
            default:
              throw new NotSupportedException("Unsupported punch mark: " + markType.MarkId);
          }
        }
    }
}
