/*
 * Turns a sheet (front and back face) or a spread (two leaves) into an SVG document and returns it
 * as a stream positioned at its start. Each public Render call first copies per-call settings from
 * the ContentMapping into the shared helper objects and switches the thread to an invariant
 * culture. It then sizes the canvas, adds a defs block of filters and one group per face or leaf,
 * and restores the culture in a finally block. Inside a face, the media path comes first, then the
 * clipped imposition content, then the sheet marks. Each render instruction sits in its own
 * transformed group and is passed to the helper for its type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Ixvera.Ctlrsvc.Sheela.Lib;
using Ixvera.Ctlrsvc.Sheela.Lib.Extractor;
using Ixvera.Ctlrsvc.Sheela.Lib.Values;
using Ixvera.Ctlrsvc.Sheela.RenderValues;
using ValueType = Ixvera.Ctlrsvc.Sheela.Lib.Extractor.ValueType;

namespace Ixvera.Ctlrsvc.Sheela.SVGRenderer
{
    public class Renderer : IRenderer<SheetRendering, SpreadRendering, Size, Length>
    {
        /// <summary>
        /// Static, so setting any of these flags affects every Renderer instance and every later
        /// Render call.
        /// </summary>
        public static bool ShowPageMark { get; set; }
        public static bool ShowComments { get; set; }
        /// <summary>
        /// When set, each instruction's transform is written as the chain of its step matrices
        /// instead of one combined matrix.
        /// </summary>
        public static bool ShowTransformationSteps { get; set; }
        public static bool ShowBars { get; set; }
        /// <summary>
        /// One map holder shared by the mark, page and bar helpers; each Render call replaces its
        /// IdToUrlMap with the one from the mapping.
        /// </summary>
        internal IdToUrl _idToUrl;
        internal MarkTrim MarkTrim;
        internal MarkStitch MarkStitch;
        internal MarkFold MarkFold;
        internal MarkPunch MarkPunch;
        internal PdlPage PdlPage;
        internal ColorOrInfoBar ColorOrInfoBar;
        internal PageNumber PageNumber;

        /// <summary>
        /// Every XML element and attribute in the output is created through this writer, which all
        /// helpers share.
        /// </summary>
        private SVGWriter SVGWriter;

        /// <summary>
        /// Sets the identifier generator on the writer passed in, so that writer is changed for any
        /// other user too; with no generator given, a new IdentifierGenerator is used.
        /// </summary>
        public Renderer(SVGWriter svgWriter, IdentifierGenerator idGenerator = null)
        {
            SVGWriter = svgWriter;
            SVGWriter.IdentifierGenerator = idGenerator ?? new IdentifierGenerator();
            _idToUrl = new IdToUrl();
            MarkTrim = new MarkTrim(SVGWriter, _idToUrl);
            MarkStitch = new MarkStitch(SVGWriter, _idToUrl);
            MarkFold = new MarkFold(SVGWriter, _idToUrl);
            MarkPunch = new MarkPunch(SVGWriter, _idToUrl);
            PdlPage = new PdlPage(SVGWriter, _idToUrl);
            ColorOrInfoBar = new ColorOrInfoBar(SVGWriter, _idToUrl);
            // PageNumber gets no IdToUrl; it receives the whole ContentMapping on each Render call
            // instead.
            PageNumber = new PageNumber(SVGWriter);
        }

        /// <summary>
        /// The front and back faces sit side by side, so the width is twice the front width plus
        /// the horizontal separation, and the back face's own size is not read. Example: a 210×297
        /// mm front with separations 5 mm and 0 mm gives 425×297 mm.
        /// </summary>
        private Size CalculateSvgWidthAndHeight(SheetRendering sheet, Length separationOverX, Length separationOverY)
        {
            return new Size((sheet.Front.Size.Width * 2) + separationOverX, sheet.Front.Size.Height + separationOverY);
        }

        /// <summary>
        /// Gives the SVG canvas size for a spread. With one leaf missing, the present leaf is
        /// doubled along the join. For example, a single 210×297 mm leaf with a 5 mm separation on
        /// a LeftRight positioning gives 425×297 mm.
        /// </summary>
        private Size CalculateSvgWidthAndHeight(SpreadRendering spread, Length separation)
        {
            Length height = Length.ZeroMM;
            Length width = Length.ZeroMM;
            // LeftRight and RightLeft place the leaves side by side. All other positionings stack
            // them top to bottom.
            bool sideBySide = spread.Positioning == SpreadPositioning.LeftRight || spread.Positioning == SpreadPositioning.RightLeft;
            // At least one of the two leaves must be non-null, because the last branch reads the
            // sizes of both.
            if (spread.First == null && spread.Second != null)
            {
                height = spread.Second.Size.Height;
                width = spread.Second.Size.Width;

                if (!sideBySide)
                {
                    return new Size(width, (height * 2) + separation);
                }
                else
                {
                    return new Size((width * 2) + separation, height);
                }
            }
            else if (spread.First != null && spread.Second == null)
            {
                height = spread.First.Size.Height;
                width = spread.First.Size.Width;

                if (!sideBySide)
                {
                    return new Size(width, height * 2 + separation);
                }
                else
                {
                    return new Size(width * 2 + separation, height);
                }
            }
            else
            {
                if (sideBySide)
                {
                    // Side by side, the taller leaf sets the height, and the next two lines add
                    // both widths, or twice the nonzero width when one is zero. Example: widths
                    // 210 and 0 give 0 + 210 + 210 = 420, plus the separation.
                    height = (spread.Second.Size.Height > spread.First.Size.Height) ? spread.Second.Size.Height : spread.First.Size.Height;
                    width = (spread.Second.Size.Width == Length.ZeroMM) ? width + spread.First.Size.Width : width + spread.Second.Size.Width;
                    width = (spread.First.Size.Width == Length.ZeroMM) ? width + spread.Second.Size.Width : width + spread.First.Size.Width;
                    return new Size(width + separation, height);
                }
                else
                {
                    // Stacked, the wider leaf sets the width and the heights add the same way: 297
                    // and 297 give 594, and 297 and 0 also give 594, plus the separation.
                    width = (spread.Second.Size.Width > spread.First.Size.Width) ? spread.Second.Size.Width : spread.First.Size.Width;
                    height = (spread.Second.Size.Height == Length.ZeroMM) ? height + spread.First.Size.Height : height + spread.Second.Size.Height;
                    height = (spread.First.Size.Height == Length.ZeroMM) ? height + spread.Second.Size.Height : height + spread.First.Size.Height;
                    return new Size(width, height + separation);
                }
            }
        }

        /// <summary>
        /// Width and height are maximised separately, so the result can combine values from two
        /// different sheets; an empty list gives 0×0 pt.
        /// </summary>
        public Size CalculateMaxSvgWidthAndHeight(List<SheetRendering> sheets, Length separationOverX, Length separationOverY)
        {
            Size maxSizes = new Size(Length.ZeroPT, Length.ZeroPT);
            foreach (var sheet in sheets)
            {
                Size tempsize = CalculateSvgWidthAndHeight(sheet, separationOverX, separationOverY);
                if (tempsize.Width > maxSizes.Width)
                {
                    maxSizes = new Size(tempsize.Width, maxSizes.Height);
                }

                if (tempsize.Height > maxSizes.Height)
                {
                    maxSizes = new Size(maxSizes.Width, tempsize.Height);
                }
            }
            return maxSizes;
        }

        /// <summary>
        /// The same per-component maximum for spreads; spreads passed here still hold any null
        /// leaves, since only Render(SpreadRendering) replaces them.
        /// </summary>
        public Size CalculateMaxSvgWidthAndHeight(List<SpreadRendering> spreads, Length separation)
        {
            Size maxSizes = new Size(Length.ZeroPT, Length.ZeroPT);
            foreach (var spread in spreads)
            {
                Size tempsize = CalculateSvgWidthAndHeight(spread, separation);
                if (tempsize.Width > maxSizes.Width)
                {
                    maxSizes = new Size(tempsize.Width, maxSizes.Height);
                }

                if (tempsize.Height > maxSizes.Height)
                {
                    maxSizes = new Size(maxSizes.Width, tempsize.Height);
                }
            }
            return maxSizes;
        }

        /// <summary>
        /// Per-call settings are written into helpers shared by the whole instance, so two Render
        /// calls on one Renderer must not overlap.
        /// </summary>
        public Stream Render(SheetRendering sheet, ContentMapping mapping, Length separationOverX, Length separationOverY)
        {
            _idToUrl.IdToUrlMap = mapping.IdToUrlMap;
            PageNumber.Mapping = mapping;
            PdlPage.ShowAsBlackAndWhite = mapping.ShowAsBlackAndWhite;
            ColorOrInfoBar.ShowAsBlackAndWhite = mapping.ShowAsBlackAndWhite;

            // Numbers are formatted while the XML is built, so the invariant culture must be
            // active for the whole build; the finally block restores the caller's culture even
            // when drawing throws.
            CultureInfo backupCulture = BackupAndSetCulture();
            try
            {
                var svg = new XmlDocument();
                var sizeHeightAndWidth = CalculateSvgWidthAndHeight(sheet, separationOverX, separationOverY);
                var svgElement = SVGWriter.CreateElementSvg(svg, sizeHeightAndWidth);
                // The defs block is appended ahead of the face groups that refer to its drop
                // shadow filter by id.
                svgElement.AppendChild(AddFilterDefinitions(svg, mapping));

                // Front goes first, then back, each as a direct child of the root svg element.
                RenderFaceOfSheet(Face.Front, sheet.Front, svg, svgElement, separationOverX, separationOverY);
                RenderFaceOfSheet(Face.Back, sheet.Back, svg, svgElement, separationOverX, separationOverY);

                return WriteXmlToStream(svg);
            }
            finally
            {
                RestoreCulture(backupCulture);
            }
        }

        /// <summary>
        /// An outer group carries the drop shadow filter and an inner group's transform places the
        /// face. The inner group then gets the media path, the imposition and the marks in that
        /// order, so each later one paints over the earlier ones.
        /// </summary>
        private void RenderFaceOfSheet(Face whichFace, SheetFace sheetFace, XmlDocument doc, XmlElement svg, Length separationOverX, Length separationOverY)
        {
            var aux0 = SVGWriter.CreateElementG(doc);
            SVGWriter.AppendAttribute(aux0, "filter", "url(#drop-shadow-filter)");
            svg.AppendChild(aux0);

            var aux = SVGWriter.CreateElementG(doc);
            var myTranslation = SVGWriter.CreateAttributeTransform(doc);
            // Only the back face moves: right past the front width plus the horizontal separation
            // and down by the vertical separation, then it gets the 180 flip. Example: width 210
            // mm and separation 5 mm put it at x = 215 mm.
            if (whichFace == Face.Back)
            {
                myTranslation = SVGWriter.AddAttributeTranslate(myTranslation, new Translation(sheetFace.Size.Width + separationOverX, separationOverY));
                myTranslation = SVGWriter.AddAttributeTransformMatrixFlip180(myTranslation, sheetFace.Size);
            }

            // Both faces end with the Flip0 matrix, the same one AddGoToSvgCoordinates applies to
            // spread leaves.
            myTranslation = SVGWriter.AddAttributeTransformMatrixFlip0(myTranslation, sheetFace.Size);
            aux.Attributes.Append(myTranslation);
            aux0.AppendChild(aux);

            // DrawSheet also clips the inner group to the media shape, which then limits the image
            // and marks appended after it.
            DrawSheet(sheetFace.Color, sheetFace.SheetShape, aux, out XmlElement sheetMedia);
            var image = RenderImposition(sheetFace, doc);
            if (image != null)
            {
                aux.AppendChild(image);
            }

            DrawSheetMarks(sheetFace.SheetMarks, sheetFace.Color, aux);
        }

        /// <summary>
        /// Changes the spread it is given: a null or zero-size leaf is replaced by an empty
        /// LeafFace with identity transformation and no sheet face, and the caller sees that
        /// replacement afterwards.
        /// </summary>
        public Stream Render(SpreadRendering spread, ContentMapping mapping, Length spreadSeparation)
        {
            Size firstLeafShift, secondLeafShift;
            if (spread.First == null || (spread.First.Size == new Size(Length.ZeroMM, Length.ZeroMM)))
            {
                spread.First = new LeafFace();
                spread.First.Transformation = Transformation.Identity;
                spread.First.Size = new Size(Length.ZeroMM, Length.ZeroMM);
                spread.First.SheetFace = null;
                // secondLeafShift is the size of the first leaf, or the size of the second when the
                // first is empty. It is used as the shift that places the second leaf beyond the
                // first one. A missing second leaf gives a zero shift, as its empty stand-in would.
                secondLeafShift = spread.Second?.Size ?? new Size(Length.ZeroMM, Length.ZeroMM);
            }
            else
            {
                secondLeafShift = spread.First.Size;
            }

            // The first leaf is non-null by now; when both leaves were missing, firstLeafShift
            // comes out as 0×0.
            if (spread.Second == null || (spread.Second.Size == new Size(Length.ZeroMM, Length.ZeroMM)))
            {
                spread.Second = new LeafFace();
                spread.Second.Transformation = Transformation.Identity;
                spread.Second.Size = new Size(Length.ZeroMM, Length.ZeroMM);
                spread.Second.SheetFace = null;
                // firstLeafShift is the size of the second leaf, or the size of the first when the
                // second is empty. It is used to place the first leaf beyond the second one.
                firstLeafShift = spread.First.Size;
            }
            else
            {
                firstLeafShift = spread.Second.Size;
            }

            _idToUrl.IdToUrlMap = mapping.IdToUrlMap;
            PageNumber.Mapping = mapping;
            PdlPage.ShowAsBlackAndWhite = mapping.ShowAsBlackAndWhite;
            ColorOrInfoBar.ShowAsBlackAndWhite = mapping.ShowAsBlackAndWhite;

            var culture = BackupAndSetCulture();
            try
            {
                var svg = new XmlDocument();
                // The separation applies only when the spread is shown apart; otherwise the leaves
                // touch and the canvas has no gap.
                Length separation = spread.ShowSeparate ? spreadSeparation : Length.ZeroMM;
                var size = CalculateSvgWidthAndHeight(spread, separation);
                var svgElement = SVGWriter.CreateElementSvg(svg, size);
                svgElement.AppendChild(AddFilterDefinitions(svg, mapping));

                // The first leaf is placed by the Lo helpers with the second leaf's size as shift,
                // and the second leaf by the Hi helpers with the first leaf's size.
                var firstInSpread = RenderSpreadPart(spread.First, TranslationForLo(firstLeafShift, spread.First.Size, spread.Positioning, separation), TransformationForLo(spread.First.Size, spread.Positioning, svg), svg);
                var secondInSpread = RenderSpreadPart(spread.Second, TranslationForHi(secondLeafShift, spread.Second.Size, spread.Positioning, separation), TransformationForHi(spread.Second.Size, svg), svg);

                // SVG paints later children over earlier ones, so for BottomTop and RightLeft the
                // first leaf is drawn on top of the second; otherwise the second is on top.
                if (spread.Positioning == SpreadPositioning.BottomTop || spread.Positioning == SpreadPositioning.RightLeft)
                {
                    svgElement.AppendChild(secondInSpread);
                    svgElement.AppendChild(firstInSpread);
                }
                else
                {
                    svgElement.AppendChild(firstInSpread);
                    svgElement.AppendChild(secondInSpread);
                }

                return WriteXmlToStream(svg);
            }
            finally
            {
                RestoreCulture(culture);
            }
        }

        /// <summary>
        /// Builds three nested groups. The outer one moves the leaf onto the canvas and casts the
        /// drop shadow, the middle one applies the leaf transform, and the wrapper undoes the
        /// leaf's Transformation and clips to its outline. The wrapper is appended after the media
        /// path, so the content inside it paints over the media.
        /// </summary>
        private XmlElement RenderSpreadPart(LeafFace leafFace, Translation translation, XmlAttribute svgTransformation, XmlDocument doc)
        {
            // main tag for placing the spread on the sheet
            var aux = SVGWriter.CreateElementG(doc);
            var transform = SVGWriter.CreateAttributeTransformWithTranslate(doc, translation);
            aux.Attributes.Append(transform);
            SVGWriter.AppendAttribute(aux, "filter", "url(#drop-shadow-filter)");

            // tag for placing content on the leaf
            var svg = SVGWriter.CreateElementG(doc);
            svg.Attributes.Append(svgTransformation);
            aux.AppendChild(svg);

            var spreadWrapper = CreateSpreadWrapper(leafFace.Transformation, leafFace.Size, doc);

            // RenderSheetFace returns the middle group it was given, so image is that same group,
            // already a child of aux.
            var image = RenderSheetFace(leafFace.SheetFace, leafFace.LeafShape, svg, spreadWrapper);

            image.AppendChild(SVGWriter.CreateElementComment(doc, "[begin] SpreadWrapper"));
            image.AppendChild(spreadWrapper);
            image.AppendChild(SVGWriter.CreateElementComment(doc, "[end] SpreadWrapper"));

            aux.AppendChild(image);
            return aux;
        }

        /// <summary>
        /// With a null sheet face nothing is drawn and face is returned untouched, so an empty leaf
        /// ends up with only an empty wrapper.
        /// </summary>
        private XmlElement RenderSheetFace(SheetFace sheetFace, string shape, XmlElement face, XmlElement parent)
        {
            if (sheetFace != null)
            {
                var image = RenderImposition(sheetFace, parent.OwnerDocument);
                if (image != null)
                {
                    parent.AppendChild(SVGWriter.CreateElementComment(parent.OwnerDocument, "[begin] Image"));
                    parent.AppendChild(image);
                    parent.AppendChild(SVGWriter.CreateElementComment(parent.OwnerDocument, "[end] Image"));
                }
                // The media path goes into face, while the image and marks go into parent, the
                // wrapper, so they follow its inverse matrix and clip.
                DrawSheet(sheetFace.Color, shape, face, out XmlElement sheetMedia);
                DrawSheetMarks(sheetFace.SheetMarks, sheetFace.Color, parent);
            }
            return face;
        }

        /// <summary>
        /// Returns null, so nothing is drawn, when the imposition has no instructions or its first
        /// instruction is an insert page; only the first instruction is checked. Otherwise the
        /// content group carries the imposition clip and CtmToSheet matrix, and an outer group
        /// clips it again to the sheet face rectangle.
        /// </summary>
        private XmlElement RenderImposition(SheetFace sheetFace, XmlDocument doc)
        {
            if (!sheetFace.Imposition.RenderInstructions.Any() || IsInsertPage(sheetFace.Imposition.RenderInstructions.First()))
            {
                return null;
            }

            var svgContent = SVGWriter.CreateElementG(doc);
            AddClipPath(svgContent, sheetFace.Imposition.ClipPath);
            DrawImposition(sheetFace.Imposition, sheetFace.Color, svgContent);

            var aux = SVGWriter.CreateElementG(doc);
            AddClipPath(aux, sheetFace.Size.AsRectangle());
            aux.AppendChild(SVGWriter.CreateElementComment(doc, "[begin] Imposition"));
            aux.AppendChild(svgContent);
            aux.AppendChild(SVGWriter.CreateElementComment(doc, "[end] Imposition"));

            return aux;
        }

        /// <summary>
        /// An insert page is a PdlPage instruction whose size is not valid.
        /// </summary>
        private static bool IsInsertPage(RenderInstruction renderInstruction)
        {
            return renderInstruction.Type == ValueType.PdlPage && !renderInstruction.Size.IsValid;
        }

        /// <summary>
        /// shift is the other leaf's size, or this leaf's own size when the other is empty.
        /// topShift lowers a shorter leaf so that side-by-side leaves are bottom-aligned: a 297 mm
        /// leaf beside a 310 mm one gets 13 mm, and a taller leaf gets 0.
        /// </summary>
        private Translation TranslationForLo(Size shift, Size faceSize, SpreadPositioning spreadPositioning, Length separation)
        {
            var topShift = shift.Height - faceSize.Height > Length.ZeroPT ? shift.Height - faceSize.Height : Length.ZeroPT;
            switch (spreadPositioning)
            {
                case SpreadPositioning.LeftRight:
                    return new Translation(Length.ZeroMM, topShift);
                // RightLeft puts the first leaf after the second leaf's width plus the separation;
                // BottomTop puts it below the second leaf's height plus the separation.
                case SpreadPositioning.RightLeft:
                    return new Translation(shift.Width + separation, topShift);
                case SpreadPositioning.TopBottom:
                    return new Translation(Length.ZeroMM, Length.ZeroMM);
                case SpreadPositioning.BottomTop:
                    return new Translation(Length.ZeroMM, shift.Height + separation);
                case SpreadPositioning.TopBottomCalendar:
                    return new Translation(Length.ZeroMM, Length.ZeroMM);
                // Any other positioning throws NotImplementedException; the Hi translation and the
                // Lo transformation do the same.
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// The first leaf is turned over, left to right for LeftRight and RightLeft and top to bottom for the
        /// other positionings. The second leaf only gets the conversion to SVG coordinates.
        /// </summary>
        private XmlAttribute TransformationForLo(Size faceSize, SpreadPositioning spreadPositioning, XmlDocument doc)
        {
            var attr = SVGWriter.CreateAttributeTransform(doc);
            attr = AddGoToSvgCoordinates(attr, faceSize);
            switch (spreadPositioning)
            {
                case SpreadPositioning.LeftRight:
                    return AddTurnLeafOverLeftOrRight(attr, faceSize);
                case SpreadPositioning.RightLeft:
                    return AddTurnLeafOverLeftOrRight(attr, faceSize);
                case SpreadPositioning.TopBottom:
                    return AddTurnLeafOverTopOrBottom(attr, faceSize);
                case SpreadPositioning.BottomTop:
                    return AddTurnLeafOverTopOrBottom(attr, faceSize);
                case SpreadPositioning.TopBottomCalendar:
                    return AddTurnLeafOverTopOrBottom(attr, faceSize);
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Mirrors TranslationForLo, with shift being the first leaf's size. Example: with the
        /// first leaf missing, a 210 mm second leaf on LeftRight with 5 mm separation lands at x =
        /// 215 mm, matching the 425 mm doubled canvas.
        /// </summary>
        private Translation TranslationForHi(Size shift, Size faceSize, SpreadPositioning spreadPositioning, Length separation)
        {
            var topShift = shift.Height - faceSize.Height > Length.ZeroPT ? shift.Height - faceSize.Height : Length.ZeroPT;
            switch (spreadPositioning)
            {
                case SpreadPositioning.LeftRight:
                    return new Translation(shift.Width + separation, topShift);
                case SpreadPositioning.RightLeft:
                    return new Translation(Length.ZeroMM, topShift);
                case SpreadPositioning.TopBottom:
                    return new Translation(Length.ZeroMM, shift.Height + separation);
                case SpreadPositioning.BottomTop:
                    return new Translation(Length.ZeroMM, Length.ZeroMM);
                case SpreadPositioning.TopBottomCalendar:
                    return new Translation(Length.ZeroMM, shift.Height + separation);
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// The second leaf gets the same transform for every positioning, so no positioning is
        /// passed.
        /// </summary>
        private XmlAttribute TransformationForHi(Size faceSize, XmlDocument doc)
        {
            var attr = SVGWriter.CreateAttributeTransform(doc);
            attr = AddGoToSvgCoordinates(attr, faceSize);
            return attr;
        }

        private XmlAttribute AddGoToSvgCoordinates(XmlAttribute attr, Size size)
        {
            return SVGWriter.AddAttributeTransformMatrixFlip0(attr, size);
        }

        private XmlAttribute AddTurnLeafOverLeftOrRight(XmlAttribute attr, Size size)
        {
            return SVGWriter.AddAttributeTransformMatrixFlip180(attr, size);
        }

        /// <summary>
        /// Adds a 180 rotation after the 180 flip; TopBottom, BottomTop and TopBottomCalendar use
        /// this turn.
        /// </summary>
        private XmlAttribute AddTurnLeafOverTopOrBottom(XmlAttribute attr, Size size)
        {
            SVGWriter.AddAttributeTransformMatrixFlip180(attr, size);
            SVGWriter.AddAttributeTransformMatrixRotate180(attr, size);
            return attr;
        }

        /// <summary>
        /// The group carries the inverse of the leaf transformation as its matrix. Its clip is the
        /// leaf outline from the origin to the leaf's width and height in points, mapped through
        /// the forward transformation.
        /// </summary>
        private XmlElement CreateSpreadWrapper(Transformation transformation, Size size, XmlDocument doc)
        {
            var aux = SVGWriter.CreateElementG(doc);
            var inverseTransformation = transformation.Inverse();
            var rec = transformation.Transform(new Rectangle(Point.Origin(LengthUnit.PT), new Point(new Length(size.Width.AsPT, LengthUnit.PT), new Length(size.Height.AsPT, LengthUnit.PT))));
            aux.Attributes.Append(SVGWriter.CreateAttributeTransformWithMatrix(doc, inverseTransformation.A, inverseTransformation.B, inverseTransformation.C, inverseTransformation.D, inverseTransformation.Tx, inverseTransformation.Ty));
            AddClipPath(aux, rec);
            return aux;
        }

        /// <summary>
        /// The sheet-marks group is added only when there are mark instructions, so an empty list
        /// leaves no element behind.
        /// </summary>
        private void DrawSheetMarks(Imposition sheetMarks, RgbColor mediaColor, XmlElement parent)
        {
            if (sheetMarks.RenderInstructions.Any())
            {
                var node = SVGWriter.CreateElementG(parent.OwnerDocument);
                SVGWriter.AppendAttribute(node, "class", "sheet-marks");
                DrawImposition(sheetMarks, mediaColor, node);
                parent.AppendChild(node);
            }
        }

        /// <summary>
        /// The fill is the media colour's string form inside a CSS style, and ShowPageMark adds a
        /// 0.5 mm black outline. The clip is set on parent itself, so it also limits children added
        /// later.
        /// </summary>
        private void DrawSheet(RgbColor mediaColor, string mediaShape, XmlElement parent, out XmlElement sheetMedia)
        {
            var styleAttrib = $"fill: {mediaColor};";
            if (ShowPageMark)
            {
                styleAttrib += "stroke: black; stroke-width: 0.5mm;";
            }
            var doc = parent.OwnerDocument;
            sheetMedia = SVGWriter.CreateElementPath(doc, mediaShape, styleAttrib);
            parent.AppendChild(sheetMedia);
            AddClipPath(parent, mediaShape);
        }

        /// <summary>
        /// The CtmToSheet matrix is set on parent, so every instruction group inside is drawn in
        /// the imposition's coordinate space.
        /// </summary>
        private void DrawImposition(Imposition imposition, RgbColor mediaColor, XmlElement parent)
        {
            parent.Attributes.Append(SVGWriter.CreateAttributeTransformWithMatrix(parent.OwnerDocument, imposition.CtmToSheet.A, imposition.CtmToSheet.B, imposition.CtmToSheet.C, imposition.CtmToSheet.D, imposition.CtmToSheet.Tx, imposition.CtmToSheet.Ty));
            DrawRenderInstructions(imposition.RenderInstructions, mediaColor, parent);
        }

        private void DrawRenderInstructions(IEnumerable<RenderInstruction> renderInstructions, RgbColor mediaColor, XmlElement parent)
        {
            foreach (var renderInstruction in renderInstructions)
            {
                DrawRenderInstruction(renderInstruction, mediaColor, parent);
            }
        }

        /// <summary>
        /// Each instruction gets its own group with its matrix, filled by the helper for its type.
        /// A type missing from the switch leaves a group holding only its transform, and that group
        /// is still appended.
        /// </summary>
        internal void DrawRenderInstruction(RenderInstruction instruction, RgbColor mediaColor, XmlElement parent)
        {
            XmlDocument doc = parent.OwnerDocument;
            var innerContent = SVGWriter.CreateElementG(doc);

            Transformation transformation;
            bool isFlipped;
            // The step matrices are written one after another in one transform attribute, and
            // their product, built in the same order, is used only for the flip test below.
            if (ShowTransformationSteps)
            {
                transformation = Transformation.Identity;
                string matrixAsString = "", comment = "";
                foreach (Tuple<string, Transformation> item in instruction.TransformationInSteps)
                {
                    matrixAsString += SVGWriter.MatrixAsString(item.Item2.A, item.Item2.B, item.Item2.C, item.Item2.D, item.Item2.Tx, item.Item2.Ty);
                    comment += "\n" + item.Item2.ToString() + " (" + item.Item1 + ")";
                    transformation *= item.Item2;
                }

                var transformMatrixAttr = SVGWriter.CreateAttributeTransformWithMatrix(doc, matrixAsString);
                innerContent.Attributes.Append(transformMatrixAttr);
                // The prepended comment lists each step's matrix and name on its own line.
                if (ShowComments)
                {
                    innerContent.PrependChild(SVGWriter.CreateElementComment(doc, comment));
                }
            }
            else
            {
                transformation = instruction.Transformation;
                // The first character of the MatrixAsString result is dropped here; in the step
                // mode above, the results are joined as returned.
                var transformMatrixAttr = SVGWriter.CreateAttributeTransformWithMatrix(doc, SVGWriter.MatrixAsString(transformation.A, transformation.B, transformation.C, transformation.D, transformation.Tx, transformation.Ty).Substring(1));
                innerContent.Attributes.Append(transformMatrixAttr);
            }
            // isFlipped reaches the mark helpers as backSide, so a mark whose transformation
            // mirrors it is drawn as for the back side.
            isFlipped = transformation.IsFlipped;

            switch (instruction.Type)
            {
                // Instructions of type PdlPage, Mark and PageNumber are read through .Value, so
                // each must carry its matching value.
                case ValueType.PdlPage:
                    AddClipPath(innerContent, instruction.ClipPath);
                    // The placeholder is drawn before the content, so the content paints over it.
                    PdlPage.DrawContentPlaceHolder(innerContent, instruction.Size, instruction.PdlPageId.Value, mediaColor, ShowPageMark);
                    PdlPage.DrawContent(innerContent, instruction.Size, instruction.PdlPageId.Value, mediaColor);
                    break;
                case ValueType.ColorBar:
                    AddClipPath(innerContent, instruction.ClipPath);
                    ColorOrInfoBar.DrawBar(innerContent, instruction.Size, instruction.Type, instruction.ColorBarName, ShowBars);
                    break;
                case ValueType.InfoBar:
                    AddClipPath(innerContent, instruction.ClipPath);
                    ColorOrInfoBar.DrawBar(innerContent, instruction.Size, instruction.Type, instruction.InfoBarName, ShowBars);
                    break;
                case ValueType.Mark:
                    // Marks and page numbers get no clip path in this method, unlike pages and
                    // bars.
                    DrawMark(innerContent, instruction.Size, instruction.ClipPath, instruction.MarkType.Value, isFlipped);
                    break;
                case ValueType.PageNumber:
                    PageNumber.Draw(innerContent, instruction.Size, instruction.PageNumber.Value.Alignment, instruction.PageNumber.Value.PageNumber.Value);
                    break;
            }

            // The begin and end comments bracket the instruction group with its type and the
            // instruction's own comment text.
            if (ShowComments)
            {
                parent.AppendChild(SVGWriter.CreateElementComment(doc, "[begin] " + instruction.Type + " " + instruction.Comment));
            }

            parent.AppendChild(innerContent);

            if (ShowComments)
            {
                parent.AppendChild(SVGWriter.CreateElementComment(doc, "[end] " + instruction.Type + " " + instruction.Comment));
            }
        }

        private void AddClipPath(XmlElement g, Rectangle clipPath)
        {
            SVGWriter.AddClipPath(g, clipPath);
        }

        private void AddClipPath(XmlElement g, string clipPath)
        {
            SVGWriter.AddClipPath(g, clipPath);
        }

        /// <summary>
        /// Chooses the helper by mark category; an unknown category throws NotImplementedException.
        /// </summary>
        private void DrawMark(XmlElement parent, Size size, Rectangle clipPath, MarkType markType, bool backSide)
        {
            switch (markType.MarkCategory)
            {
                case MarkCategory.Stitch:
                    MarkStitch.Draw(parent, size, markType, backSide);
                    break;
                case MarkCategory.Trim:
                    MarkTrim.Draw(parent, size, markType, backSide);
                    break;
                case MarkCategory.Punch:
                    MarkPunch.Draw(parent, size, markType, backSide);
                    break;
                case MarkCategory.Fold:
                    MarkFold.Draw(parent, size, markType, backSide);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// The drop shadow and page number background filters are always defined; the greyscale
        /// filter only when the mapping asks for black and white.
        /// </summary>
        private XmlElement AddFilterDefinitions(XmlDocument doc, ContentMapping mapping)
        {
            var node = SVGWriter.CreateElementDefs(doc);
            node.AppendChild(SVGWriter.CreateElementDropShadowFilter(doc));
            node.AppendChild(SVGWriter.CreatePageNumberTextWhiteBackgroundFilter(doc));
            if (mapping.ShowAsBlackAndWhite)
            {
                node.AppendChild(SVGWriter.CreateGreyscaleFilter(doc));
            }
            return node;
        }

        /// <summary>
        /// Disposing the XmlWriter flushes it into the MemoryStream, which stays open because the
        /// default settings do not close the output. The stream is rewound so the caller reads from
        /// the start and owns it.
        /// </summary>
        private Stream WriteXmlToStream(XmlDocument doc)
        {
            var output = new MemoryStream();
            var settings = new XmlWriterSettings();
            settings.Indent = true;
            using (var x = XmlWriter.Create(output, settings))
            {
                doc.WriteTo(x);
            }
            output.Seek(0, SeekOrigin.Begin);
            return output;
        }

        /// <summary>
        /// InvariantCulture itself is read-only, so a writable clone is set to allow
        /// NumberDecimalDigits = 3. The invariant culture gives a dot as the decimal separator in
        /// numbers written to the SVG, and only the current thread's culture changes.
        /// </summary>
        private CultureInfo BackupAndSetCulture()
        {
            CultureInfo backupCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture.Clone() as CultureInfo;
            Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalDigits = 3;

            return backupCulture;
        }

        /// <summary>
        /// Must follow every BackupAndSetCulture; both Render methods ensure this through finally.
        /// </summary>
        private void RestoreCulture(CultureInfo currentCultureBackup)
        {
            Thread.CurrentThread.CurrentCulture = currentCultureBackup;
        }
    }
}
