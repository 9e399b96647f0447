/*
 * Builds pieces of an SVG document with System.Xml: the root svg element, defs, filters, groups,
 * clip paths, shapes, images, text and transform attributes. Each element is created in the SVG
 * namespace on the caller's XmlDocument. Most are returned unattached for the caller to place;
 * CreateElementSvg appends the root to the document and AddClipPath appends to the given group.
 * Lengths pass through AppendAttribute(Length), which writes points with two decimals and no unit.
 * The filters are looked up by fixed ids through url(#...), so the caller must add them to the
 * document for those references to resolve. The only state is the lazily created
 * IdentifierGenerator that names clip paths.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using Ixvera.Ctlrsvc.Sheela.Lib.Values;
using System.Linq;

namespace Ixvera.Ctlrsvc.Sheela.SVGRenderer
{
	public class SVGWriter
	{
		/// <summary>
		/// Backing field, null until the property is first read or set; both AddClipPath overloads
		/// read the property, so they create a default generator here.
		/// </summary>
		private IdentifierGenerator _idGenerator;
		/// <summary>
		/// Can be assigned only while the field is still null. Any earlier read, including one made
		/// inside AddClipPath, creates a default generator, and a later assignment then throws
		/// NotSupportedException.
		/// </summary>
		public IdentifierGenerator IdentifierGenerator
		{
			get => _idGenerator ?? (_idGenerator = new IdentifierGenerator());
			set
			{
				if (_idGenerator != null)
				{
					throw new NotSupportedException("cannot override IdentifierGenerator once it is set");
				}
				_idGenerator = value;
			}
		}
		/// <summary>
		/// Appends the new root to doc. XmlDocument accepts only one document element, so this
		/// throws if doc already has a root.
		/// </summary>
		public virtual XmlElement CreateElementSvg(XmlDocument doc, Size svgSize)
		{
			const string svgRef = "http://www.w3.org/2000/svg";
			XmlElement svg = doc.CreateElement("svg", svgRef);

			// lets give it some extra space around the calculated borders, so that we don't show up highlights
			XmlAttribute viewBox = doc.CreateAttribute("viewBox");
			// Widens the view box by a 20pt margin on every side, so it starts at -20 and grows by
			// 40. For example, a 100pt by 50pt size gives "-20 -20 140.00 90.00", while width and
			// height stay at 100.00 and 50.00.
			viewBox.InnerXml = string.Format("-20 -20 {0:F} {1:F}", svgSize.Width.AsPT + 40, svgSize.Height.AsPT + 40);
			svg.Attributes.Append(viewBox);

			AppendAttribute(svg, "width", svgSize.Width);
			AppendAttribute(svg, "height", svgSize.Height);

			doc.AppendChild(svg);
			return svg;
		}

		public virtual XmlElement CreateElementDefs(XmlDocument doc)
		{
			const string svgRef = "http://www.w3.org/2000/svg";
			return doc.CreateElement("defs", svgRef);
		}

		public virtual XmlComment CreateElementComment(XmlDocument doc, string comment)
		{
			return doc.CreateComment(comment);
		}

		/// <summary>
		/// Chains four primitives through their named results: the source alpha is shifted to
		/// offOut, blurred to blurOut and faded to colorMatrixOut. The original graphic is then
		/// blended over that shadow.
		/// </summary>
		public virtual XmlElement CreateElementDropShadowFilter(XmlDocument doc)
		{
			const string svgRef = "http://www.w3.org/2000/svg";
			XmlElement filterArea = doc.CreateElement("filter", svgRef);
			AppendAttribute(filterArea, "id", "drop-shadow-filter");

			XmlElement offset = doc.CreateElement("feOffset", svgRef);
			AppendAttribute(offset, "result", "offOut");
			AppendAttribute(offset, "in", "SourceAlpha");
			// Shifts the shadow 8pt right and 8pt down; the Length overload writes each value as
			// "8.00".
			AppendAttribute(offset, "dx", new Length(8, LengthUnit.PT));
			AppendAttribute(offset, "dy", new Length(8, LengthUnit.PT));
			filterArea.AppendChild(offset);

			XmlElement blur = doc.CreateElement("feGaussianBlur", svgRef);
			AppendAttribute(blur, "result", "blurOut");
			AppendAttribute(blur, "in", "offOut");
			AppendAttribute(blur, "stdDeviation", "3");
			filterArea.AppendChild(blur);

			XmlElement lighten = doc.CreateElement("feColorMatrix", svgRef);
			AppendAttribute(lighten, "type", "matrix");
			// Keeps the colour channels and multiplies alpha by 0.5, which leaves the blurred
			// shadow half transparent.
			AppendAttribute(lighten, "values", "1 0 0 0 0  0 1 0 0 0  0 0 1 0 0  0 0 0 0.5 0");
			AppendAttribute(lighten, "result", "colorMatrixOut");
			AppendAttribute(lighten, "in", "blurOut");
			filterArea.AppendChild(lighten);

			XmlElement blend = doc.CreateElement("feBlend", svgRef);
			AppendAttribute(blend, "in", "SourceGraphic");
			AppendAttribute(blend, "in2", "colorMatrixOut");
			AppendAttribute(blend, "mode", "normal");
			filterArea.AppendChild(blend);

			return filterArea;
		}

		public virtual XmlElement CreateGreyscaleFilter(XmlDocument doc)
		{
			const string svgRef = "http://www.w3.org/2000/svg";
			XmlElement filter = doc.CreateElement("filter", svgRef);
			AppendAttribute(filter, "id", "greyscale-filter");

			XmlElement feColorMatrix = doc.CreateElement("feColorMatrix", svgRef);
			AppendAttribute(feColorMatrix, "type", "matrix");
			// Sets each of red, green and blue to the mean of the three input channels and keeps
			// alpha, so an image drawn with url(#greyscale-filter) shows in grey.
			AppendAttribute(feColorMatrix, "values", "0.3333 0.3333 0.3333 0 0 0.3333 0.3333 0.3333 0 0 0.3333 0.3333 0.3333 0 0 0 0 0 1 0");
			filter.AppendChild(feColorMatrix);
			return filter;
		}

		public virtual XmlElement CreatePageNumberTextWhiteBackgroundFilter(XmlDocument doc)
		{
			const string svgRef = "http://www.w3.org/2000/svg";
			XmlElement filter = doc.CreateElement("filter", svgRef);
			AppendAttribute(filter, "id", "page-number-text-white-background");
			// With the default objectBoundingBox units, this region matches the text's bounding
			// box exactly, so the white fill covers only the area behind the glyphs.
			AppendAttribute(filter, "x", "0");
			AppendAttribute(filter, "y", "0");
			AppendAttribute(filter, "width", "1");
			AppendAttribute(filter, "height", "1");

			XmlElement feFlood = doc.CreateElement("feFlood", svgRef);
			AppendAttribute(feFlood, "flood-color", "white");
			filter.AppendChild(feFlood);

			// With no operator and no in2, the composite draws SourceGraphic over the previous
			// result, the white flood, so the text sits on a white box.
			XmlElement feComposite = doc.CreateElement("feComposite", svgRef);
			AppendAttribute(feComposite, "in", "SourceGraphic");
			filter.AppendChild(feComposite);
			return filter;
		}

		public virtual XmlElement CreateElementG(XmlDocument doc)
		{
			const string svgRef = "http://www.w3.org/2000/svg";
			return doc.CreateElement("g", svgRef);
		}

		/// <summary>
		/// Appends both the clip-path reference and the clipPath child to g, so the clip rectangle
		/// uses g's coordinate system. If g already has a clip-path attribute, AppendAttribute
		/// replaces it.
		/// </summary>
		public virtual XmlElement AddClipPath(XmlElement g, Rectangle rectangle)
		{
			const string svgRef = "http://www.w3.org/2000/svg";
			XmlDocument doc = g.OwnerDocument;
			XmlElement clipPath = doc.CreateElement("clipPath", svgRef);

			XmlElement clipRect = CreateElementRect(doc, rectangle.LowerLeft, rectangle.AsSize());
			clipPath.AppendChild(clipRect);

			// The id is "clip-" plus the generator's number for this rectangle, written in
			// hexadecimal. For example, 255 gives "clip-ff".
			string xlinkId = "clip-" + Convert.ToString(IdentifierGenerator.Generate(rectangle), 16);
			AppendAttribute(clipPath, "id", xlinkId);
			AppendAttribute(g, "clip-path", "url(#" + xlinkId + ")");
			g.AppendChild(clipPath);

			return clipPath;
		}

		/// <summary>
		/// Works like the rectangle overload, except the clip shape is a path built from pathSpec
		/// and the id comes from the generator for that path element.
		/// </summary>
		public virtual XmlElement AddClipPath(XmlElement g, string pathSpec)
		{
			const string svgRef = "http://www.w3.org/2000/svg";
			XmlDocument doc = g.OwnerDocument;
			XmlElement clipPath = doc.CreateElement("clipPath", svgRef);

			XmlElement path = doc.CreateElement("path", svgRef);
			AppendAttribute(path, "d", pathSpec);
			clipPath.AppendChild(path);

			string xlinkId = "clip-" + Convert.ToString(IdentifierGenerator.Generate(path), 16);
			AppendAttribute(clipPath, "id", xlinkId);
			AppendAttribute(g, "clip-path", "url(#" + xlinkId + ")");
			g.AppendChild(clipPath);

			return clipPath;
		}

		/// <summary>
		/// Does not add the greyscale filter itself, so the black-and-white option only works if
		/// CreateGreyscaleFilter's output is in the document.
		/// </summary>
		public virtual XmlElement CreateElementImage(XmlDocument doc, Size size, string url, bool showAsBlackAndWhite = false)
		{
			const string svgRef = "http://www.w3.org/2000/svg";
			XmlElement res = doc.CreateElement("image", svgRef);
			if (showAsBlackAndWhite)
			{
				AppendAttribute(res, "filter", "url(#greyscale-filter)");
			}
			AppendAttribute(res, "width", size.Width);
			AppendAttribute(res, "height", size.Height);
			AppendAttribute(res, "style", "fill: none; stroke: black");
			// Mirrors the image vertically within its own height: y maps to height minus y. For a
			// 50pt image, y=0 goes to 50 and y=50 goes to 0.
			AppendAttribute(res, "transform",
				$"matrix({Flip0},0,{size.Height.AsPT:F})"
				);
			AppendAttribute(res, "preserveAspectRatio", "none");
			res.Attributes.Append(CreateAttributeXLink(doc, url));

			return res;
		}

		public virtual XmlAttribute CreateAttributeXLink(XmlDocument doc, string url)
		{
			const string xlinkRef = "http://www.w3.org/1999/xlink";
			XmlAttribute attrXLink = doc.CreateAttribute("xlink", "href", xlinkRef);
			attrXLink.InnerXml = $"{url}";
			return attrXLink;
		}

		/// <summary>
		/// Sets the id attribute to id, which is the name that fill or stroke references use to
		/// pick up this gradient.
		/// </summary>
		public virtual XmlElement CreateElementLinearGradient(XmlDocument doc, string stopColorStart, string stopColorEnd,
			string id)
		{
			const string svgRef = "http://www.w3.org/2000/svg";
			XmlElement gradient = doc.CreateElement("linearGradient", svgRef);
			AppendAttribute(gradient, "id", id);

			XmlElement stop = doc.CreateElement("stop", svgRef);
			AppendAttribute(stop, "offset", "0%");
			AppendAttribute(stop, "style", "stop-color:" + stopColorStart);
			// Only the exact uppercase string "#FFFFFF" counts as white here and gets opacity 0,
			// so a white end fades to transparent. "#ffffff" or "white" stay opaque.
			if (stopColorStart == "#FFFFFF")
			{
				stop.Attributes["style"].Value += ";stop-opacity:0";
			}

			gradient.AppendChild(stop);

			XmlElement stop2 = doc.CreateElement("stop", svgRef);
			AppendAttribute(stop2, "offset", "100%");
			AppendAttribute(stop2, "style", "stop-color:" + stopColorEnd);
			if (stopColorEnd == "#FFFFFF")
			{
				stop2.Attributes["style"].Value += ";stop-opacity:0";
			}
			gradient.AppendChild(stop2);

			return gradient;
		}

		public virtual XmlAttribute CreateAttributeTransform(XmlDocument doc)
		{
			return doc.CreateAttribute("transform");
		}

		/// <summary>
		/// Each value is written with two decimals, for example 1 gives "1.00".
		/// </summary>
		public virtual XmlAttribute CreateAttributeTransformWithMatrix(XmlDocument doc, double A, double B, double C, double D, double Tx, double Ty)
		{
			XmlAttribute attr = doc.CreateAttribute("transform");
			attr.InnerXml = $"matrix({A:F},{B:F},{C:F},{D:F},{Tx:F},{Ty:F})";
			return attr;
		}
		public virtual XmlAttribute CreateAttributeTransformWithMatrix(XmlDocument doc, string transforms)
		{
			XmlAttribute attr = doc.CreateAttribute("transform");
			attr.InnerXml = transforms;
			return attr;
		}

		/// <summary>
		/// Returns the text with a leading space, so callers can append it straight to an existing
		/// transform list.
		/// </summary>
		public virtual string MatrixAsString(double A, double B, double C, double D, double Tx, double Ty)
		{
			return $@" matrix({A:F},{B:F},{C:F},{D:F},{Tx:F},{Ty:F})";
		}

		public virtual XmlAttribute CreateAttributeTransformWithTranslate(XmlDocument doc, Translation translation)
		{
			XmlAttribute attr = doc.CreateAttribute("transform");
			attr.InnerXml = $"translate({translation.X.AsPT:F},{translation.Y.AsPT:F})";
			return attr;
		}

		public virtual XmlAttribute CreateAttributeTransform(XmlDocument doc, Transformation transformation)
		{
			XmlAttribute attr = doc.CreateAttribute("transform");
			return AddAttributeTransform(attr, transformation);
		}

		/// <summary>
		/// The Add* methods append to any existing transform with a space between entries. SVG
		/// applies the entries right to left, so the order of these calls changes the result.
		/// </summary>
		public virtual XmlAttribute AddAttributeTranslate(XmlAttribute attr, Translation translation)
		{
			attr.InnerXml += (attr.InnerXml != "" ? " " : "") + $"translate({translation.X.AsPT:F},{translation.Y.AsPT:F})";
			return attr;
		}

		/// <summary>
		/// Writes the orientation's integer entries joined by commas, then the translation in
		/// points, all as one matrix.
		/// </summary>
		public virtual XmlAttribute AddAttributeTransform(XmlAttribute attr, Transformation transformation)
		{
			Translation translation = transformation.Trans;
			int[] m = transformation.Orient.AsMatrix();

			attr.InnerXml += (attr.InnerXml != "" ? " " : "") + $"matrix(" + string.Join(",", m) + $",{translation.X.AsPT:F},{translation.Y.AsPT:F})";

			return attr;
		}

		/// <summary>
		/// Adds the same vertical flip that images, flipped paths and text use: y becomes height
		/// minus y.
		/// </summary>
		public virtual XmlAttribute AddAttributeTransformMatrixFlip0(XmlAttribute attr, Size size)
		{
			attr.InnerXml +=
				(attr.InnerXml != "" ? " " : "")
				+ $"matrix({Flip0},0,{size.Height.AsPT:F})";
			return attr;
		}

		/// <summary>
		/// Mirrors horizontally: x becomes width minus x. For a width of 80pt, x=0 goes to 80.
		/// </summary>
		public virtual XmlAttribute AddAttributeTransformMatrixFlip180(XmlAttribute attr, Size size)
		{
			attr.InnerXml +=
				(attr.InnerXml != "" ? " " : "")
				+ $"matrix({Flip180},{size.Width.AsPT:F},0)";
			return attr;
		}

		/// <summary>
		/// Mirrors both axes, which is a half turn within the size's box. For 80 by 50, the point
		/// (0,0) goes to (80,50).
		/// </summary>
		public virtual XmlAttribute AddAttributeTransformMatrixRotate180(XmlAttribute attr, Size size)
		{
			attr.InnerXml +=
				(attr.InnerXml != "" ? " " : "")
				+ $"matrix({Rotate180},{size.Width.AsPT:F},{size.Height.AsPT:F})";
			return attr;
		}

		/// <summary>
		/// Each string holds the first four matrix entries (a, b, c, d); callers append the
		/// translation.
		/// </summary>
		private const string Flip0 = @"1,0,0,-1";
		private const string Flip180 = @"-1,0,0,1";
		private const string Rotate0 = @"1,0,0,1";
		private const string Rotate180 = @"-1, 0, 0, -1";


		/// <summary>
		/// An empty fill or style leaves that attribute out, so the renderer's defaults apply.
		/// </summary>
		public virtual XmlElement CreateElementRect(XmlDocument doc, Point lowerLeft, Size size, string fill = "",
			string style = "")
		{
			const string svgRef = "http://www.w3.org/2000/svg";
			XmlElement rect = doc.CreateElement("rect", svgRef);
			AppendAttribute(rect, "x", lowerLeft.X);
			AppendAttribute(rect, "y", lowerLeft.Y);
			AppendAttribute(rect, "width", size.Width);
			AppendAttribute(rect, "height", size.Height);

			if (fill != "")
			{
				AppendAttribute(rect, "fill", fill);
			}

			if (style != "")
			{
				AppendAttribute(rect, "style", style);
			}

			return rect;
		}

		public virtual XmlElement CreateElementCircle(XmlDocument doc, Point center, Length radius, string stroke)
		{
			const string svgRef = "http://www.w3.org/2000/svg";
			XmlElement circle = doc.CreateElement("circle", svgRef);
			AppendAttribute(circle, "cx", center.X);
			AppendAttribute(circle, "cy", center.Y);
			AppendAttribute(circle, "r", radius);
			// The stroke colour comes from the caller, but the 1.0mm stroke width and black fill
			// are fixed.
			AppendAttribute(circle, "style", "stroke:" + stroke + "; " + "stroke-width:1.0mm; " + "fill:black");
			return circle;
		}

		public virtual XmlElement CreateElementPath(XmlDocument doc, string pathSpec, string style = "")
		{
			const string svgRef = "http://www.w3.org/2000/svg";
			XmlElement path = doc.CreateElement("path", svgRef);
			AppendAttribute(path, "d", pathSpec);

			if (style != "")
			{
				AppendAttribute(path, "style", style);
			}

			return path;
		}

		/// <summary>
		/// Same as the overload above, plus the vertical flip over size.Height.
		/// </summary>
		public virtual XmlElement CreateElementPath(XmlDocument doc, Size size, string pathSpec, string style = "")
		{
			const string svgRef = "http://www.w3.org/2000/svg";
			XmlElement path = doc.CreateElement("path", svgRef);
			AppendAttribute(path, "d", pathSpec);

			if (style != "")
			{
				AppendAttribute(path, "style", style);
			}
			AppendAttribute(path, "transform",
				$"matrix({Flip0},0,{size.Height.AsPT:F})"
				);
			return path;
		}

		public virtual XmlElement CreateElementText(XmlDocument doc, Size size, Point p, string text, string style)
		{
			const string svgRef = "http://www.w3.org/2000/svg";
			XmlElement textElement = doc.CreateElement("text", svgRef);
			// InnerText stores the text as a text node, so characters such as "<" or "&" are
			// escaped rather than parsed as markup.
			textElement.InnerText = $"{text}";
			AppendAttribute(textElement, "style", style);
			AppendAttribute(textElement, "x", p.X);
			AppendAttribute(textElement, "y", p.Y);
			AppendAttribute(textElement, "transform",
				$"matrix({Flip0},0,{size.Height.AsPT:F})"
				);
			return textElement;
		}

		/// <summary>
		/// Returns a group with a clip that is inset by a 0.2mm border on every side. Inside it, a
		/// translated group holds the flipped text, which sits on a white background filter.
		/// Alignments other than Left, Center or Right, and Top, Center or Bottom, throw.
		/// </summary>
		public virtual XmlElement CreateElementPageNumberText(
			XmlDocument doc,
			Size size,
			Alignment alignment,
			string text,
			string fontName,
			int fontSize)
		{
			// The 0.2mm inset is used for the clip rectangle and for nudging the text inward from
			// the edges it is aligned to.
			Length border = new Length(0.2, LengthUnit.MM);
			Translation translation = new Translation(Length.ZeroPT, Length.ZeroPT);
			Length x;
			string textAnchor;
			// Picks the anchor point along the width: 0, half or full. Left and right alignment
			// also shift the text inward by the border; centred text is not shifted.
			switch (alignment.Horizontal)
			{
				case HorizontalAlignment.Left:
				{
					x = size.Width * 0.0;
					translation = translation.Dx(border);
					textAnchor = "start";
					break;
				}
				case HorizontalAlignment.Center:
					x = size.Width * 0.5;
					textAnchor = "middle";
					break;
				case HorizontalAlignment.Right:
				{
					x = size.Width * 1.0;
					translation = translation.Dx(-border);
					textAnchor = "end";
					break;
				}
				default:
					throw new NotSupportedException(string.Format("horizontal alignment {0}", alignment.Horizontal));
			}


			// dy moves the baseline relative to y, scaled by the font size. For a 12pt font, Top
			// gives 9 and Center or Bottom give -3.
			double dy = 0.0;
			Length y;
			switch (alignment.Vertical)
			{
				case VerticalAlignment.Top:
				{
					y = size.Height * 0.0;
					// Top shifts the group by minus the border on y; Center and Bottom shift by
					// plus the border.
					dy = fontSize * 0.75;
					translation = translation.Dy(-border);
					break;
				}

				case VerticalAlignment.Center:
					y = size.Height * 0.5;
					dy = -fontSize * 0.25;
					translation = translation.Dy(border);

					break;
				case VerticalAlignment.Bottom:
				{
					y = size.Height * 1.0;
					dy = -fontSize * 0.25;
					translation = translation.Dy(border);

					break;
				}
				default:
					throw new NotSupportedException(string.Format("vertical alignment {0}", alignment.Vertical));
			}

			XmlElement g = CreateElementG(doc);
			// Clips the page number to the size's area with the 0.2mm border; AddClipPath attaches
			// the clip to g.
			Rectangle rectangle = new Rectangle(new Point(border, border), size.AsPoint() - new Point(border, border));
			AddClipPath(g, rectangle);

			XmlElement gTranslated = CreateElementG(doc);
			g.AppendChild(gTranslated);
			// The translation carries the horizontal and vertical border nudges chosen above, and
			// applies to the text as its outer transform.
			gTranslated.Attributes.Append(CreateAttributeTransformWithTranslate(doc, translation));

			const string svgRef = "http://www.w3.org/2000/svg";
			XmlElement textElement = doc.CreateElement("text", svgRef);

			gTranslated.AppendChild(textElement);
			string matrixString = $"matrix({Flip0},0,{size.Height.AsPT:F})";
			// This relies on CreatePageNumberTextWhiteBackgroundFilter's output being in the
			// document; otherwise the white box is not drawn.
			AppendAttribute(textElement, "filter", "url(#page-number-text-white-background)");
			// x, y and dy use default number formatting rather than the two-decimal form that
			// AppendAttribute(Length) writes.
			AppendAttribute(textElement, "x", $"{x.AsPT}");
			AppendAttribute(textElement, "y", $"{y.AsPT}");
			AppendAttribute(textElement, "dx", "0");
			AppendAttribute(textElement, "dy", $"{dy}");
			AppendAttribute(textElement, "font-family", fontName);
			AppendAttribute(textElement, "font-size", $"{fontSize}");
			AppendAttribute(textElement, "text-anchor", textAnchor);
			// The text is flipped within size.Height like other flipped text, so the y chosen
			// above is measured in the flipped system.
			AppendAttribute(textElement, "transform", matrixString);
			textElement.InnerText = $"{text}";

			return g;
		}

		/// <summary>
		/// The Length overload writes the stroke width in points without a unit.
		/// </summary>
		public virtual XmlElement CreateElementLine(
			XmlDocument doc,
			Point p1, Point p2, string stroke, Length strokeWidth, string strokeLinecap)
		{
			const string svgRef = "http://www.w3.org/2000/svg";
			XmlElement line = doc.CreateElement("line", svgRef);
			AppendAttribute(line, "x1", p1.X);
			AppendAttribute(line, "y1", p1.Y);
			AppendAttribute(line, "x2", p2.X);
			AppendAttribute(line, "y2", p2.Y);
			AppendAttribute(line, "stroke", stroke);
			AppendAttribute(line, "stroke-width", strokeWidth);
			AppendAttribute(line, "stroke-linecap", strokeLinecap);
			return line;
		}

		/// <summary>
		/// Creates an attribute with no namespace and sets its value through InnerXml, so the value
		/// is parsed as XML content.
		/// </summary>
		public virtual void AppendAttribute(XmlElement element, string localName, string value)
		{
			XmlAttribute attr = element.OwnerDocument.CreateAttribute(localName);
			attr.InnerXml = value;
			// XmlAttributeCollection.Append replaces an existing attribute of the same name, so
			// calling this again overwrites rather than duplicates.
			element.Attributes.Append(attr);
		}

		/// <summary>
		/// Writes the length in points with two decimals and no unit, for example 8pt becomes
		/// "8.00", which SVG reads as user units.
		/// </summary>
		public virtual void AppendAttribute(XmlElement element, string localName, Length value)
		{
			AppendAttribute(element, localName, value.AsPT.ToString("F"));
		}
	}
}
