/*
 * Builds one FaceLayout per sheet and shares it between both faces and the leaf list, so cells,
 * frame and transformations agree everywhere. For each face, every filled cell becomes a PDL page
 * instruction, with its trim marks and page number beside it; staples, punch holes and fold lines
 * follow, and the colour and info bars are added on the front only. Pages, trim marks and page
 * numbers go through the face's transformation with its imposition offset. Staples, punches and
 * bars use only the frame-to-sheet transformation, and fold lines arrive already in sheet
 * coordinates. All instructions end up in sheet points, so both impositions carry an identity CTM.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixvera.Ctlrsvc.Sheela.Lib.Extractor;
using Ixvera.Ctlrsvc.Sheela.Lib.IFaces;
using Ixvera.Ctlrsvc.Sheela.Lib.Objects;
using Ixvera.Ctlrsvc.Sheela.Lib.Values;
using Ixvera.Ctlrsvc.Sheela.RenderValues;
using ValueType = Ixvera.Ctlrsvc.Sheela.Lib.Extractor.ValueType;

namespace Ixvera.Ctlrsvc.Sheela.Lib
{
    /// <summary>
    /// Turns a sheet into render instructions in sheet coordinates, in points: the placed pages of
    /// each face, its marks and bars, and the sheet's leaves.
    /// </summary>
    public class Flattener : IFlattener
    {
        /// <summary>
        /// Finishing dimensions in millimetres: staples sit 8 mm and punch marks 12 mm in from the
        /// frame's edges, corner staples are 15 mm apart, and a staple mark is 12 mm wide by 2 mm
        /// high.
        /// </summary>
        private static readonly Length StapleInset = new Length(8, LengthUnit.MM);
        private static readonly Length PunchInset = new Length(12, LengthUnit.MM);
        private static readonly Length CornerStapleSpacing = new Length(15, LengthUnit.MM);
        private static readonly Size StapleSize = new Size(new Length(12, LengthUnit.MM), new Length(2, LengthUnit.MM));

        /// <summary>
        /// Private, so instances come only from CreateInstance.
        /// </summary>
        private Flattener()
        {
        }

        /// <summary>
        /// The sheets carry all the flattener needs, so the configuration is not used.
        /// </summary>
        public static IFlattener CreateInstance(ISystemConfiguration systemConfiguration)
        {
            // The class has only static readonly fields, so every instance behaves the same.
            return new Flattener();
        }

        public SheetRendering Flatten(Sheet sheet)
        {
            // The same layout serves both faces and the leaves; it is derived from the sheet's
            // cell count, size, content orientation and binding edge.
            var layout = new FaceLayout(sheet);
            return new SheetRendering
            {
                Front = FlattenFace(sheet, layout, Face.Front),
                Back = FlattenFace(sheet, layout, Face.Back),
                LeafList = Leaves(sheet, layout)
            };
        }

        private SheetFace FlattenFace(Sheet sheet, FaceLayout layout, Face face)
        {
            var settings = sheet.DeliversetSettings;
            var faceToSheet = layout.FaceToSheet(face);
            // Both arrays have the sheet's cell count, so index i names the same cell in the
            // layout on either face.
            var cells = face == Face.Front ? sheet.Front : sheet.Back;
            var content = new List<RenderInstruction>();
            var marks = new List<RenderInstruction>();
            for (var i = 0; i < cells.Length; i++)
            {
                var placed = cells[i];
                // Empty cells and inserts (a page with null Content) produce no instructions at
                // all, not even trim marks or a page number.
                if (placed?.Page.Content == null)
                {
                    continue;
                }
                var page = placed.Page.Content;
                var placement = layout.Placement(placed, i, face);
                var cell = layout.Cell(i);
                // The clip is the cell mapped back into the page's own coordinates by inverting
                // the placement, intersected with the page's margin-erase rectangle, so content
                // zoomed or shifted past its cell is cut at the cell's edge.
                content.Add(new RenderInstruction
                {
                    Type = ValueType.PdlPage,
                    PdlPageId = placed.Page.PdlPageId,
                    Size = page.ContentSize,
                    Transformation = faceToSheet * placement,
                    ClipPath = Rectangle.Intersect(page.MarginErase, placement.Inverse().Transform(cell)),
                    Comment = $"page {placed.Sequence + 1} in cell {i}"
                });
                // Comparing with true treats a null Trimming or a null Marks as no trim marks.
                if (settings?.Trimming?.Marks == true)
                {
                    var trimSize = settings.Trimming.Value.TrimSize;
                    // With TrimToTarget the box is the target size centred in the cell, square
                    // when no height is given: a 100×200 cell at the origin with a target width of
                    // 80 gives 80×80 from (10, 60). Otherwise it is the page's own trim box
                    // carried through the same transformation as its content.
                    var trimBox = trimSize.TrimToTarget
                        ? faceToSheet.Transform(Centred(new Size(trimSize.Width, trimSize.Height ?? trimSize.Width), cell))
                        : (faceToSheet * placement).Transform(page.TrimBox);
                    marks.AddRange(TrimMarks(trimBox));
                }
                if (settings?.PageNumber != null)
                {
                    // Printed numbers count from StartingPageNumber, or 1, plus the zero-based
                    // Sequence: start 5 and sequence 2 print 7. The instruction covers the whole
                    // cell; placement inside it is left to the Alignment.
                    var pageNumber = settings.PageNumber.Value;
                    marks.Add(new RenderInstruction
                    {
                        Type = ValueType.PageNumber,
                        Size = cell.Size,
                        Transformation = faceToSheet * Transformation.Identity.Translate((Translation)cell.LowerLeft),
                        PageNumber = new PageNumberInstruction
                        {
                            PageNumber = (pageNumber.StartingPageNumber ?? 1) + placed.Sequence,
                            Alignment = pageNumber.Alignment
                        }
                    });
                }
            }

            // Finishing is where the sheet is, so both faces show it at the same place; on the
            // back it is drawn mirrored.
            var backSide = face == Face.Back
                ? new Transformation(Translation.Origin(), Orientation.Flip180)
                : Transformation.Identity;
            // Staples go through ToSheet alone, with no imposition offset and no back-face turn,
            // so a staple keeps one place on the sheet for both faces.
            if (settings?.Stapling != null)
            {
                foreach (var staple in Staples(settings.Stapling.Value, layout.Frame, face == Face.Front))
                {
                    // The angle is given in degrees; the matrix rotates the staple about its point
                    // by that angle.
                    var angle = staple.Angle * Math.PI / 180;
                    var transformation = layout.ToSheet * Transformation.Identity.Translate((Translation)staple.Point)
                        * new Transformation(Math.Cos(angle), Math.Sin(angle), -Math.Sin(angle), Math.Cos(angle), 0, 0) * backSide;
                    // The final shift by half the staple size centres the mark on its point
                    // instead of starting it there.
                    marks.Add(Mark(MarkCategory.Stitch, "stitch", staple.Size,
                        transformation.Translate(new Translation(-staple.Size.Width / 2, -staple.Size.Height / 2))));
                }
            }
            if (sheet.Punching != null)
            {
                marks.Add(PunchMark(sheet.Punching, layout, backSide));
            }
            // A fold set on the sheet itself wins; the deliverset's multi-fold is used only when
            // the sheet has none.
            var folding = sheet.Folding ?? settings?.MultiFolding;
            if (folding != null)
            {
                marks.AddRange(FoldMarks(folding.Value, sheet, face, backSide));
            }
            if (face == Face.Front)
            {
                // Bars appear on the front face only, colour bar before info bar; a null bar is
                // skipped.
                marks.AddRange(new[] { settings?.ColorBar, settings?.InfoBar }.Where(b => b != null).Select(b => Bar(b.Value, layout)));
            }

            // Instructions are already in sheet points, so both impositions use an identity CTM
            // and clip to the whole sheet; HasPdlContent is false when every cell was empty or an
            // insert.
            return new SheetFace
            {
                Size = sheet.Size,
                Color = sheet.MediaDescription.RgbColor,
                SheetShape = sheet.SheetShapePath,
                Imposition = new Imposition
                {
                    ClipPath = sheet.Size.AsRectangle(),
                    CtmToSheet = Transformation.Identity,
                    RenderInstructions = content,
                    HasPdlContent = content.Any()
                },
                SheetMarks = new Imposition
                {
                    ClipPath = sheet.Size.AsRectangle(),
                    CtmToSheet = Transformation.Identity,
                    RenderInstructions = marks
                }
            };
        }

        /// <summary>
        /// One leaf for a plain sheet, in the upright frame; two for a booklet sheet, one per half.
        /// A leaf whose first page is on the back face has a mirrored transformation.
        /// </summary>
        private static List<LeafInfo> Leaves(Sheet sheet, FaceLayout layout)
        {
            // Perfect binding marks every leaf of the sheet to be shown separately; a null setting
            // counts as false.
            var showSeparate = sheet.DeliversetSettings?.PerfectBound == true;
            if (!sheet.IsBooklet)
            {
                return new List<LeafInfo>
                {
                    new LeafInfo
                    {
                        // A plain sheet is one leaf covering the whole upright frame, identified
                        // by the first leaf id.
                        Id = sheet.LeafIds[0], Transformation = layout.ToSheet, Size = layout.Frame,
                        LeafEdge = sheet.LeafEdge, BindingEdge = sheet.BindingEdge, ShowSeparate = showSeparate
                    }
                };
            }
            // LeafIds needs two entries here. The outer cell's leaf starts on the back face, so it
            // uses BackToSheet anchored at the lower left of the other cell, 1 − cell: bound on
            // the right, leaf 1 is placed at Cell(0). The other leaf uses ToSheet at its own cell.
            return Enumerable.Range(0, 2).Select(cell => new LeafInfo
            {
                Id = sheet.LeafIds[cell],
                Transformation = cell == sheet.BookletOuterCell
                    ? layout.BackToSheet.Translate((Translation)layout.Cell(1 - cell).LowerLeft)
                    : layout.ToSheet.Translate((Translation)layout.Cell(cell).LowerLeft),
                Size = layout.CellSize,
                LeafEdge = sheet.LeafEdge,
                BindingEdge = sheet.BindingEdge,
                ShowSeparate = showSeparate
            }).ToList();
        }

        private static Rectangle Centred(Size size, Rectangle cell)
        {
            // Half the size difference goes on each side; a box larger than the cell gets negative
            // margins and overhangs it evenly.
            var lowerLeft = cell.LowerLeft + ((cell.Size - size) * 0.5).AsPoint();
            return new Rectangle(lowerLeft, lowerLeft + size.AsPoint());
        }

        private static RenderInstruction Mark(MarkCategory category, string id, Size size, Transformation transformation)
        {
            // Every mark built here has the Print purpose; size and transformation place the
            // mark's own frame on the sheet.
            return new RenderInstruction
            {
                Type = ValueType.Mark,
                MarkType = new MarkType { MarkCategory = category, MarkId = id, MarkPurpose = MarkPurpose.Print },
                Size = size,
                Transformation = transformation
            };
        }

        /// <summary>
        /// A trim mark runs along each edge of the trim box and is drawn beyond both its ends.
        /// </summary>
        private static IEnumerable<RenderInstruction> TrimMarks(Rectangle trimBox)
        {
            var lowerLeft = trimBox.LowerLeft;
            var upperRight = trimBox.UpperRight;
            // Trim marks are lines: zero width, with the trim box's height or width as their
            // length.
            var height = new Size(Length.ZeroPT, trimBox.Size.Height);
            var width = new Size(Length.ZeroPT, trimBox.Size.Width);
            var alongX = new Transformation(Translation.Origin(), Orientation.Rotate270);
            // The two vertical marks start at the bottom corners on the left and right edges; the
            // two horizontal ones are turned by alongX and start at the left edge, at the bottom
            // and at the top. The trim box is already in sheet coordinates, so no further
            // transformation is applied.
            yield return Mark(MarkCategory.Trim, "trim", height, Transformation.Identity.Translate(new Translation(lowerLeft.X, lowerLeft.Y)));
            yield return Mark(MarkCategory.Trim, "trim", height, Transformation.Identity.Translate(new Translation(upperRight.X, lowerLeft.Y)));
            yield return Mark(MarkCategory.Trim, "trim", width, Transformation.Identity.Translate(new Translation(lowerLeft.X, lowerLeft.Y)) * alongX);
            yield return Mark(MarkCategory.Trim, "trim", width, Transformation.Identity.Translate(new Translation(lowerLeft.X, upperRight.Y)) * alongX);
        }

        /// <summary>
        /// Staples on an edge or along the middle are spread evenly over it; at a corner they run
        /// diagonally, one after another along the horizontal edge.
        /// </summary>
        private static IEnumerable<StapleSpec> Staples(Stapling stapling, Size frame, bool upwards)
        {
            // At least one staple is placed even when StapleAmount is zero or negative.
            var count = Math.Max(1, stapling.StapleAmount);
            for (var i = 0; i < count; i++)
            {
                // Edge and middle staples split the length into count + 1 equal parts: two staples
                // sit at 1/3 and 2/3 of it.
                var along = (i + 1.0) / (count + 1);
                // Each further corner staple moves 15 mm away from the corner: two at the top left
                // sit at x = 8 mm and 23 mm, 8 mm below the top.
                var corner = CornerStapleSpacing * i;
                // A position not listed below yields no staples.
                switch (stapling.StaplePosition)
                {
                    case FinishingPosition.TopLeft:
                        yield return new StapleSpec(new Point(StapleInset + corner, frame.Height - StapleInset), upwards, StapleSize, 45);
                        break;
                    case FinishingPosition.TopRight:
                        yield return new StapleSpec(new Point(frame.Width - StapleInset - corner, frame.Height - StapleInset), upwards, StapleSize, -45);
                        break;
                    case FinishingPosition.BottomLeft:
                        yield return new StapleSpec(new Point(StapleInset + corner, StapleInset), upwards, StapleSize, -45);
                        break;
                    case FinishingPosition.BottomRight:
                        yield return new StapleSpec(new Point(frame.Width - StapleInset - corner, StapleInset), upwards, StapleSize, 45);
                        break;
                    case FinishingPosition.LeftEdge:
                        yield return new StapleSpec(new Point(StapleInset, frame.Height * along), upwards, StapleSize, 90);
                        break;
                    case FinishingPosition.RightEdge:
                        yield return new StapleSpec(new Point(frame.Width - StapleInset, frame.Height * along), upwards, StapleSize, 90);
                        break;
                    case FinishingPosition.TopEdge:
                        yield return new StapleSpec(new Point(frame.Width * along, frame.Height - StapleInset), upwards, StapleSize, 0);
                        break;
                    case FinishingPosition.BottomEdge:
                        yield return new StapleSpec(new Point(frame.Width * along, StapleInset), upwards, StapleSize, 0);
                        break;
                    case FinishingPosition.Middle:
                        // Middle staples lie on the vertical centre line and are spread over the
                        // height like staples on a side edge.
                        yield return new StapleSpec(new Point(frame.Width / 2, frame.Height * along), upwards, StapleSize, 90);
                        break;
                }
            }
        }

        /// <summary>
        /// The holes lie along the punched edge, centred on it; a corner position punches the
        /// side edge it lies on.
        /// </summary>
        private static RenderInstruction PunchMark(Punching punching, FaceLayout layout, Transformation backSide)
        {
            var frame = layout.Frame;
            Point centre;
            var alongX = false;
            // Corner positions fall back to the centre of their side edge; top and bottom marks
            // run along x; any other position is centred on the frame.
            switch (punching.PunchPosition)
            {
                case FinishingPosition.LeftEdge:
                case FinishingPosition.TopLeft:
                case FinishingPosition.BottomLeft:
                    centre = new Point(PunchInset, frame.Height / 2);
                    break;
                case FinishingPosition.RightEdge:
                case FinishingPosition.TopRight:
                case FinishingPosition.BottomRight:
                    centre = new Point(frame.Width - PunchInset, frame.Height / 2);
                    break;
                case FinishingPosition.TopEdge:
                    centre = new Point(frame.Width / 2, frame.Height - PunchInset);
                    alongX = true;
                    break;
                case FinishingPosition.BottomEdge:
                    centre = new Point(frame.Width / 2, PunchInset);
                    alongX = true;
                    break;
                default:
                    centre = new Point(frame.Width / 2, frame.Height / 2);
                    break;
            }
            // Like staples, punching uses ToSheet without the imposition offset, and backSide,
            // applied last, mirrors the mark on the back.
            var transformation = layout.ToSheet * Transformation.Identity.Translate((Translation)centre);
            if (alongX)
            {
                transformation = transformation * Orientation.Rotate270;
            }
            // The id is "punch_" plus the punch type's enum name in lower case; the mark is a line
            // as long as the punched side.
            return Mark(MarkCategory.Punch, "punch_" + punching.PunchType.ToString().ToLowerInvariant(),
                new Size(Length.ZeroPT, alongX ? frame.Width : frame.Height), transformation * backSide);
        }

        /// <summary>
        /// Fold lines come from the fold catalogue in the sheet's own coordinates. Seen from the
        /// back, a valley fold is a mountain fold and the other way round.
        /// </summary>
        private static IEnumerable<RenderInstruction> FoldMarks(Folding folding, Sheet sheet, Face face, Transformation backSide)
        {
            // The catalogue returns lines in sheet coordinates, so neither ToSheet nor an
            // imposition offset is applied.
            foreach (var line in FoldCatalog.ApplyTo(folding, sheet.Size, sheet.MediaFeedEdge))
            {
                var upwards = line.LineDirection == Direction.Topwards;
                // A topwards line spans the sheet's height; any other direction is turned by
                // Rotate270 and spans the width.
                var length = upwards ? sheet.Size.Height : sheet.Size.Width;
                var across = upwards ? sheet.Size.Width : sheet.Size.Height;
                var transformation = Transformation.Identity.Translate((Translation)line.Point);
                if (!upwards)
                {
                    transformation = transformation * Orientation.Rotate270;
                }
                // True for a valley seen from the front or a mountain seen from the back: valley
                // on the back gives fold_mountain, mountain on the back gives fold_valley.
                var valley = (line.FoldDirection == FoldDirection.Valley) == (face == Face.Front);
                yield return Mark(MarkCategory.Fold, valley ? "fold_valley" : "fold_mountain", new Size(across / 2, length), transformation * backSide);
            }
        }

        /// <summary>
        /// A bar lies along its edge of the upright frame, at its alignment along that edge; on
        /// the left and right edges it is turned to run upwards.
        /// </summary>
        private static RenderInstruction Bar(BarParameters bar, FaceLayout layout)
        {
            var frame = layout.Frame;
            // Only the horizontal factor of the alignment is used; it scales the free length along
            // the edge, so 0.5 puts a 200 pt bar on an 800 pt edge at 300.
            var along = new Alignment(bar.Alignment, VerticalAlignment.Top).ToFactors()[0];
            var upwards = new Transformation(Translation.Origin(), Orientation.Rotate90);
            Transformation placement;
            switch (bar.Edge)
            {
                // On the side edges Rotate90 turns the bar so its width runs up the edge; the x
                // shift is the bar's height on the left and the frame width on the right.
                case SheetEdge.Left:
                    placement = Transformation.Identity.Translate(new Translation(bar.Size.Height, (frame.Height - bar.Size.Width) * along)) * upwards;
                    break;
                case SheetEdge.Right:
                    placement = Transformation.Identity.Translate(new Translation(frame.Width, (frame.Height - bar.Size.Width) * along)) * upwards;
                    break;
                case SheetEdge.Top:
                    placement = Transformation.Identity.Translate(new Translation((frame.Width - bar.Size.Width) * along, frame.Height - bar.Size.Height));
                    break;
                // The bottom edge, and any edge not listed, puts the bar at y = 0.
                default:
                    placement = Transformation.Identity.Translate(new Translation((frame.Width - bar.Size.Width) * along, Length.ZeroPT));
                    break;
            }
            // The bar is placed in the upright frame and taken to the sheet with ToSheet only,
            // without imposition offset.
            var spec = new BarSpec(bar.Name, bar.Size, layout.ToSheet * placement, bar.Type);
            // Only the name matching the bar type is set; any type other than ColorBar is written
            // as an info bar, clipped to the bar's own rectangle.
            return new RenderInstruction
            {
                Type = spec.Type == BarType.ColorBar ? ValueType.ColorBar : ValueType.InfoBar,
                ColorBarName = spec.Type == BarType.ColorBar ? spec.Name : null,
                InfoBarName = spec.Type == BarType.InfoBar ? spec.Name : null,
                Size = spec.Size,
                Transformation = spec.Transformation,
                ClipPath = spec.Size.AsRectangle()
            };
        }
    }
}
