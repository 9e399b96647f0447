/*
 * Drives a printing job through the public deliverset interface and checks the sheets it produces:
 * which pages land on which faces and in what order, their placement matrices, media, colours and
 * marks. The usual call order is OpenJobForPrinting, then OpenDeliverset, then AddPdlPage once per
 * page, then CloseDeliverset, with GetNextSheet polled in between. Most tests build their page
 * settings and print through the Jobs helpers. A few make these calls directly so they can check
 * sheet availability after each step. Expected layouts are strings of sheets joined by ';'. Each
 * sheet is written as 'front|back', page ids on one face are separated by spaces, and '-' marks an
 * empty face.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixvera.IFace.Sheelai;
using Ixvera.Proglibs.Dus;
using Xunit;
using ValueType = Ixvera.IFace.Sheelai.ValueType;

namespace Sheela.Tests
{
    public class PrintJobTests
    {
        /// <summary>
        /// Two deliversets in one job: the first holds pages 1 and 2, the second holds page 3. Face
        /// indices keep counting across the deliverset boundary.
        /// </summary>
        [Fact]
        public void ThreeDuplexPagesGiveTwoSheetsIndexedAcrossTheJob()
        {
            var job = Jobs.Session().OpenJobForPrinting(1, new JobSettings());
            var page = Jobs.Page(Jobs.Content());

            var first = job.OpenDeliverset(new DeliversetSettings());
            first.AddPdlPage(page, 1);
            // After one duplex page the sheet's back can still take the next page, so no sheet is
            // ready yet.
            Assert.Equal(SheetAvailability.NotEnoughData, first.GetNextSheet().SheetAvailability);
            first.AddPdlPage(page, 2);
            // Pages 1 and 2 fill both faces, so the first sheet is ready and is collected here,
            // before the deliverset closes.
            var sheets = Jobs.Sheets(first);
            // False is passed here and true on the job's last deliverset, as the cover test does.
            // After closing, nothing is left pending, so the next poll reports NotAvailable.
            first.CloseDeliverset(false);
            Assert.Equal(SheetAvailability.NotAvailable, first.GetNextSheet().SheetAvailability);

            var second = job.OpenDeliverset(new DeliversetSettings());
            second.AddPdlPage(page, 3);
            Assert.Equal(SheetAvailability.NotEnoughData, second.GetNextSheet().SheetAvailability);
            // Closing the last deliverset releases the half-filled sheet, and page 3 goes out with
            // an empty back.
            second.CloseDeliverset(true);
            var last = second.GetNextSheet();
            // A ready result carries the deliverset it came from.
            Assert.NotNull(last.Deliverset);
            sheets.Add(last.Sheet);
            Assert.Equal(SheetAvailability.NotAvailable, second.GetNextSheet().SheetAvailability);
            job.CloseJob();

            Assert.Equal(new[] { "1|2", "3|-" }, sheets.Select(Jobs.Pages));
            // Faces are indexed 0, 1, 2 across both deliversets. The empty back of page 3's sheet
            // has no index, hence null as the fourth entry.
            Assert.Equal(new int?[] { 0, 1, 2, null }, sheets.SelectMany(s => new[] { s.Front.Index, s.Back.Index }));
            // The default A4 White media gives every sheet MediaSource Pdl and colour 0xFFFFFF.
            Assert.All(sheets, s => Assert.Equal(MediaSource.Pdl, s.MediaSource));
            Assert.All(sheets, s => Assert.Equal(0xFFFFFF, s.MediaColor));
        }

        /// <summary>
        /// A media description outside the catalogue, passed with a null colour name, still yields
        /// 0xFFFFFF.
        /// </summary>
        [Fact]
        public void MediaOutsideTheCatalogueWithNoColourNameIsWhite()
        {
            var deliverset = Jobs.Session().OpenJobForPrinting(1, new JobSettings()).OpenDeliverset(new DeliversetSettings());
            deliverset.AddPdlPage(Jobs.Page(Jobs.Content(), Jobs.A4("A4 Unlisted", null)), 1);
            deliverset.CloseDeliverset(true);

            Assert.Equal(0xFFFFFF, deliverset.GetNextSheet().Sheet.MediaColor);
        }

        /// <summary>
        /// Pages are padded with blanks to a multiple of four, bound on the right the first page
        /// is left of the fold, and the fold runs between the two pages of a face whichever way
        /// the sheet is fed.
        /// </summary>
        [Theory]
        [InlineData(8, MediaFeedEdge.Long, BindingEdge.Left, "8 1|2 7;6 3|4 5")]
        [InlineData(8, MediaFeedEdge.Long, BindingEdge.Right, "1 8|7 2;3 6|5 4")]
        [InlineData(6, MediaFeedEdge.Short, BindingEdge.Left, "1|2;6 3|4 5")]
        public void BookletIsHeldUntilCloseThenLaidOutInSaddleOrderAndFolded(int pages, MediaFeedEdge feed, BindingEdge binding, string expected)
        {
            // Booklet settings hold every sheet until close, so NotEnoughData is reported after
            // each page.
            var deliverset = Jobs.Session().OpenJobForPrinting(1, new JobSettings()).OpenDeliverset(Jobs.Booklet());
            var page = Jobs.Page(Jobs.Content(binding: binding), Jobs.A3(), feed);
            for (var id = 1; id <= pages; id++)
            {
                deliverset.AddPdlPage(page, id);
                Assert.Equal(SheetAvailability.NotEnoughData, deliverset.GetNextSheet().SheetAvailability);
            }
            deliverset.CloseDeliverset(true);
            var sheets = Jobs.Sheets(deliverset);

            // With 6 pages, two blanks pad the count to 8 and take the places of 7 and 8. The
            // outer sheet therefore shows only 1 on its front and 2 on its back, and blanks are
            // never listed. With left binding page 1 sits right of the fold; with right binding it
            // sits left.
            Assert.Equal(expected, string.Join(";", sheets.Select(Jobs.Pages)));
            // Every sheet carries one mountain and one valley fold mark, counted across front and
            // back together.
            Assert.All(sheets, s => Assert.Equal(FoldType.Folding1AsI, s.Folding));
            Assert.All(sheets, s => Assert.Equal(
                new[] { "fold_mountain", "fold_valley" },
                s.SheetMarksFront.RenderInstructions.Concat(s.SheetMarksBack.RenderInstructions)
                    .Where(i => i.MarkType?.MarkCategory == MarkCategory.Fold).Select(i => i.MarkType.MarkId).OrderBy(m => m)));
            // The midpoint between the inner sheet's two page centres, taken relative to the fold
            // mark's origin, gives a vector. A zero cross product with the fold's (C, D) direction
            // puts that midpoint on the fold line.
            var inner = sheets.Last();
            var left = Jobs.Centre(inner.Front.RenderInstructions[0]);
            var right = Jobs.Centre(inner.Front.RenderInstructions[1]);
            var fold = inner.SheetMarksFront.RenderInstructions.Single(i => i.MarkType?.MarkCategory == MarkCategory.Fold).Transformation;
            var across = new[] { (left[0] + right[0]) / 2 - fold.Tx, (left[1] + right[1]) / 2 - fold.Ty };
            Assert.Equal(0, across[0] * fold.D - across[1] * fold.C, 0.01);
            // The left-to-right order of the face's first two instructions is only checked for
            // long-edge feed.
            if (feed == MediaFeedEdge.Long)
            {
                Assert.True(left[0] < right[0]);
            }
        }

        /// <summary>
        /// Pages fill a face's grid along the layout direction: the second page beside the first
        /// for rows, below it for columns.
        /// </summary>
        [Theory]
        [InlineData(2, LayoutDirection.Horizontal, MediaFeedEdge.Long, "1 2|3 4", true)]
        [InlineData(4, LayoutDirection.Vertical, MediaFeedEdge.Short, "1 2 3 4|5 6 7 8", false)]
        public void MultipleUpPutsSeveralPagesOnEachFace(int up, LayoutDirection direction, MediaFeedEdge feed, string expected, bool secondBeside)
        {
            var settings = new DeliversetSettings { LayoutMultipleUp = new MultipleUp { NumberOfPages = up, LayoutDirection = direction } };
            // A5-sized content (148 × 210) on A3, so each face holds up to the requested number of
            // cells.
            var page = Jobs.Page(Jobs.Content(width: 148, height: 210), Jobs.A3(), feed);

            // Twice the up count fills exactly one duplex sheet: 2 up takes 4 pages and gives "1
            // 2|3 4".
            var sheets = Jobs.Print(settings, Enumerable.Repeat(page, 2 * up).ToArray());

            Assert.Equal(new[] { expected }, sheets.Select(Jobs.Pages));
            var one = Jobs.PdlPage(sheets[0].Front, 1).Transformation;
            var two = Jobs.PdlPage(sheets[0].Front, 2).Transformation;
            // Horizontal layout keeps page 2 on page 1's row and moves it right. Vertical layout
            // keeps the column and moves it down, which means a smaller Ty.
            if (secondBeside)
            {
                Assert.Equal(one.Ty, two.Ty, 0.01);
                Assert.True(two.Tx > one.Tx);
            }
            else
            {
                Assert.Equal(one.Tx, two.Tx, 0.01);
                Assert.True(two.Ty < one.Ty);
            }
        }

        /// <summary>
        /// Each letter is a page: d duplex, s simplex, f front only, b back only, 3 duplex on A3,
        /// i an insert, n first page of a leaf, t duplex on tab media. Sheets are "front|back".
        /// </summary>
        [Theory]
        [InlineData("ds", false, "1|-;2|-")]
        [InlineData("bd", false, "-|1;2|-")]
        [InlineData("dfd", false, "1|-;2|3")]
        [InlineData("d3d", false, "1|-;2|-;3|-")]
        [InlineData("did", false, "1|-;-|-;3|-")]
        [InlineData("dnd", false, "1|-;2|3")]
        [InlineData("tt", false, "1|-;2|-")]
        [InlineData("tt", true, "1|2")]
        public void PagesGoToTheFacesTheirSettingsAskFor(string pages, bool duplexOnTab, string expected)
        {
            // Tab media used by the 't' code. Two tab pages share one sheet only when the session
            // allows duplex on tab.
            var tab = Jobs.A4("A4 Tab");
            tab.Tab = MediaTab.OnTab;
            tab.CycleLength = 5;
            var settings = pages.Select(code =>
            {
                switch (code)
                {
                    case 's': return Jobs.Page(Jobs.Content(Plexity.Simplex));
                    case 'f': return Jobs.Page(Jobs.Content(side: RequiredLeafSide.FrontOnly));
                    case 'b': return Jobs.Page(Jobs.Content(side: RequiredLeafSide.BackOnly));
                    case '3': return Jobs.Page(Jobs.Content(), Jobs.A3());
                    // An insert: a page with no content.
                    case 'i': return Jobs.Page(null);
                    case 't': return Jobs.Page(Jobs.Content(), tab);
                    case 'n':
                        var first = Jobs.Page(Jobs.Content());
                        // FirstPageOfLeaf makes 'n' start a fresh sheet even though the previous
                        // sheet's back is free, as in "dnd" giving "1|-;2|3".
                        first.FirstPageOfLeaf = true;
                        return first;
                    default: return Jobs.Page(Jobs.Content());
                }
            }).ToArray();

            // Traces: "bd" leaves the first front empty for the back-only page. "dfd" puts
            // front-only page 2 on a new sheet, whose back takes page 3. "d3d" changes media
            // twice, so each page gets its own sheet. "did" yields a blank sheet for the insert.
            var sheets = Jobs.Print(Jobs.Session(duplexOnTab), new JobSettings(), new DeliversetSettings(), settings);

            Assert.Equal(expected, string.Join(";", sheets.Select(Jobs.Pages)));
            // The sheets' distinct media names must follow the pages' media in order of first use.
            Assert.Equal(pages.Select(c => c == '3' ? "A3 White" : c == 't' ? "A4 Tab" : "A4 White").Distinct(),
                sheets.Select(s => s.MediaDescription.Name).Distinct());
        }

        [Fact]
        public void CoversTakeTheFirstAndLastPagesOfTheJobOnTheCoverMedia()
        {
            // Yellow cover media; its colour is checked as 0xFFFF66 on the first sheet.
            var cover = Jobs.A4("Cover", "Yellow");
            var jobSettings = new JobSettings
            {
                FrontCover = new Cover { CoverPlexity = CoverPlexity.Simplex, CoverMedia = cover },
                BackCover = new Cover { CoverPlexity = CoverPlexity.Duplex2Up, CoverMedia = cover }
            };
            var job = Jobs.Session().OpenJobForPrinting(1, jobSettings);
            var page = Jobs.Page(Jobs.Content());
            var sheets = new List<Sheet>();
            // Two deliversets of three pages each. Ready sheets are collected after every page and
            // again after each close.
            for (var set = 0; set < 2; set++)
            {
                var deliverset = job.OpenDeliverset(new DeliversetSettings());
                for (var id = 3 * set + 1; id <= 3 * set + 3; id++)
                {
                    deliverset.AddPdlPage(page, id);
                    sheets.AddRange(Jobs.Sheets(deliverset));
                }
                deliverset.CloseDeliverset(set == 1);
                sheets.AddRange(Jobs.Sheets(deliverset));
            }

            // Page 1 goes alone on the simplex front cover, and pages 5 and 6 share the Duplex2Up
            // back cover. The first body sheet closes with its deliverset after "2|3", so page 4
            // starts a new sheet alone. Cover sheets report Repo with an empty PageSource; body
            // sheets report Pdl with the id of their first page.
            Assert.Equal(
                new[] { "1|- Cover Repo ", "2|3 A4 White Pdl 2", "4|- A4 White Pdl 4", "5|6 Cover Repo " },
                sheets.Select(s => $"{Jobs.Pages(s)} {s.MediaDescription.Name} {s.MediaSource} {s.PageSource}"));
            Assert.Equal(0xFFFF66, sheets[0].MediaColor);
        }

        [Theory]
        [InlineData(null, 1, 1)]
        [InlineData(Same2UpLayout.Multi2, 1, 1)]
        [InlineData(Same2UpLayout.TopBottom, -1, 1)]
        [InlineData(Same2UpLayout.LeftRight, 1, -1)]
        public void SameUpFillsEachFaceWithCopiesOfOnePage(Same2UpLayout? layout, int firstSign, int secondSign)
        {
            // SameUp with two pages per face; a null Same2UpLayout is tested alongside the named
            // layouts.
            var settings = new DeliversetSettings { LayoutSameUp = new SameUp { NumberOfPages = 2, Same2UpLayout = layout } };
            var page = Jobs.Page(Jobs.Content(), Jobs.A3(), MediaFeedEdge.Long);

            // Two pages give one sheet whose front repeats page 1 and whose back repeats page 2.
            var sheets = Jobs.Print(settings, page, page);

            Assert.Equal(new[] { "1 1|2 2" }, sheets.Select(Jobs.Pages));
            var front = sheets[0].Front.RenderInstructions;
            // The sign of A shows which copy is flipped in x: TopBottom flips the first, LeftRight
            // the second, and null or Multi2 flips neither.
            Assert.Equal(new[] { firstSign, secondSign }, front.Select(i => Math.Sign(i.Transformation.A)));
            // Both copies are centred in the halves of the long-fed A3 sheet, at 105 and 315 of
            // its 420 width.
            Assert.Equal(Jobs.Pt(105), Jobs.Centre(front[0])[0], 0.01);
            Assert.Equal(Jobs.Pt(315), Jobs.Centre(front[1])[0], 0.01);
        }

        /// <summary>
        /// Trim marks stand at the page's trim box, or at the trim size centred in the cell when
        /// trimming to target.
        /// </summary>
        [Theory]
        [InlineData(false, 0, 0, 210, 297)]
        [InlineData(true, 5, 5, 205, 292)]
        public void FinishingBarsAndPageNumbersAreInTheSheetMarks(bool trimToTarget, double left, double bottom, double right, double top)
        {
            // One settings object that asks for every kind of sheet mark: stapling, trim marks,
            // both bars, a front-printed fold and page numbers.
            var settings = new DeliversetSettings
            {
                Stapling = new Stapling { Position = FinishingPosition.Left, StapleAmount = 2 },
                Trimming = new Trimming { Marks = true, TrimSize = new TrimSize { TrimToTarget = trimToTarget, Width = 200, Height = 287 } },
                ColorBar = new BarParameters { Name = "cmyk", Size = new Size { Width = 100, Height = 5 }, Edge = SheetEdge.SheetEdgeBottom, Alignment = AlignmentHorizontal.Center },
                InfoBar = new BarParameters { Name = "info", Size = new Size { Width = 80, Height = 5 }, Edge = SheetEdge.SheetEdgeTop, Alignment = AlignmentHorizontal.Left },
                MultiFolding = new Folding { Type = FoldType.Folding3AsR, FoldPrintSide = FoldPrintSide.Front },
                PageNumbers = new PageNumberParameters
                {
                    StartingPageNumber = 5,
                    Alignment = new Alignment { Horizontal = AlignmentHorizontal.Center, Vertical = AlignmentVertical.Bottom }
                }
            };
            var page = Jobs.Page(Jobs.Content());
            // Punching is a page setting, not a deliverset setting, and still produces marks on
            // both faces.
            page.Punching = new Punching { Position = FinishingPosition.Left, Type = PunchType.Round4Hole };

            // Two pages fill one duplex sheet.
            var sheets = Jobs.Print(settings, page, page);

            Assert.Single(sheets);
            // Both bars appear only on the front, which takes the valley folds; the back takes the
            // mountain folds. Page numbering starts at 5 on the front, so the back gets 6. There
            // are two stitch marks for StapleAmount 2 and four trim marks.
            Assert.Equal("ColorBar cmyk, InfoBar info, Mark Fold fold_valley x2, Mark Punch punch_four, Mark Stitch stitch x2, Mark Trim trim x4, PageNumber 5",
                Marks(sheets[0].SheetMarksFront));
            Assert.Equal("Mark Fold fold_mountain x2, Mark Punch punch_four, Mark Stitch stitch x2, Mark Trim trim x4, PageNumber 6",
                Marks(sheets[0].SheetMarksBack));
            // The distinct x and y positions of the trim marks are the trim box edges. Without
            // TrimToTarget they are the page's 0..210 and 0..297. With it, the 200 × 287 size is
            // centred: (210 - 200) / 2 gives 5..205, and (297 - 287) / 2 gives 5..292.
            var trims = sheets[0].SheetMarksFront.RenderInstructions.Where(i => i.MarkType?.MarkCategory == MarkCategory.Trim).Select(i => i.Transformation).ToList();
            Assert.Equal(new[] { Jobs.Pt(left), Jobs.Pt(right) }.Select(v => Math.Round(v, 2)), trims.Select(t => Math.Round(t.Tx, 2)).Distinct().OrderBy(v => v));
            Assert.Equal(new[] { Jobs.Pt(bottom), Jobs.Pt(top) }.Select(v => Math.Round(v, 2)), trims.Select(t => Math.Round(t.Ty, 2)).Distinct().OrderBy(v => v));
        }

        /// <summary>
        /// The page's matrix in points on an A4 sheet: scaled by the zoom (0: none, -1: automatic),
        /// aligned in the cell, turned about its own corner by Rotate180, moved by the offsets.
        /// </summary>
        [Theory]
        [InlineData(148, 210, "CC", 0, "", 1, 31, 43.5)]
        [InlineData(148, 210, "LB", 0, "", 1, 0, 0)]
        [InlineData(148, 210, "RT", 0, "", 1, 62, 87)]
        [InlineData(297, 420, "CC", -1, "", 210.0 / 297, 0, 0.01515)]
        [InlineData(210, 297, "CC", 500, "", 0.5, 52.5, 74.25)]
        [InlineData(210, 297, "CC", 0, "rotate180", -1, 210, 297)]
        [InlineData(210, 297, "CC", 0, "page offset", 1, 3, 4)]
        [InlineData(210, 297, "CC", 0, "imposition offset", 1, 5, 6)]
        public void ContentIsPlacedInItsCell(double width, double height, string alignment, int zoom, string extra, double scale, double x, double y)
        {
            // Traces: 148 × 210 centred in the 210 × 297 cell gives (31, 43.5); right-top gives
            // (62, 87). Automatic zoom on 297 × 420 scales by 210/297, and the scaled height
            // 296.97 leaves about 0.015 to centre. A factor of 500 scales by 0.5 and centres at
            // (52.5, 74.25). Rotate180 gives A = D = -1, shifted by the full page size. Each
            // offset adds its X and Y.
            var content = Jobs.Content(width: width, height: height);
            content.Alignment = new Alignment
            {
                Horizontal = alignment[0] == 'L' ? AlignmentHorizontal.Left : alignment[0] == 'R' ? AlignmentHorizontal.Right : AlignmentHorizontal.Center,
                Vertical = alignment[1] == 'B' ? AlignmentVertical.Bottom : alignment[1] == 'T' ? AlignmentVertical.Top : AlignmentVertical.Center
            };
            // Zoom 0 leaves ZoomFactor null (no zoom); a negative value turns on AutomaticZoom.
            content.ZoomFactor = zoom == 0 ? null : new Zooming { AutomaticZoom = zoom < 0, ZoomFactor = zoom };
            var page = Jobs.Page(content);
            page.Rotate180 = extra == "rotate180";
            page.FrontPageOffset = extra == "page offset" ? new Point { X = 3, Y = 4 } : null;
            page.FrontImpositionOffset = extra == "imposition offset" ? new Point { X = 5, Y = 6 } : null;

            var placed = Jobs.PdlPage(Jobs.Print(new DeliversetSettings(), page)[0].Front, 1).Transformation;

            Assert.Equal(scale, placed.A, 1e-6);
            Assert.Equal(scale, placed.D, 1e-6);
            Assert.Equal(0, placed.B, 1e-6);
            Assert.Equal(0, placed.C, 1e-6);
            Assert.Equal(Jobs.Pt(x), placed.Tx, 0.01);
            Assert.Equal(Jobs.Pt(y), placed.Ty, 0.01);
        }

        /// <summary>
        /// The sheet is as fed (A4 short edge first: 210 × 297), and a page whose orientation
        /// differs from its cell's is turned by 90°, centred on the sheet either way.
        /// </summary>
        [Theory]
        [InlineData(MediaFeedEdge.Short, ContentOrientation.Portrait, 210, 297, false)]
        [InlineData(MediaFeedEdge.Long, ContentOrientation.Portrait, 297, 210, true)]
        [InlineData(MediaFeedEdge.Long, ContentOrientation.Landscape, 297, 210, false)]
        public void PageIsTurnedWhenItsOrientationDiffersFromTheSheets(MediaFeedEdge feed, ContentOrientation orientation, double width, double height, bool turned)
        {
            var portrait = orientation == ContentOrientation.Portrait;
            // Content is sized to match the orientation it declares.
            var page = Jobs.Page(Jobs.Content(width: portrait ? 210 : 297, height: portrait ? 297 : 210), Jobs.A4(), feed);
            page.ContentOrientation = orientation;

            var sheet = Jobs.Print(new DeliversetSettings(), page).Single();

            // The face's clip path gives the sheet size as fed: 210 × 297 short edge first, 297 ×
            // 210 long edge first.
            Assert.Equal(new[] { width, height }, new[] { sheet.Front.ClipPath.UpperRight.X, sheet.Front.ClipPath.UpperRight.Y });
            var placed = Jobs.PdlPage(sheet.Front, 1);
            // A zero |A| means a 90° turn; an unturned page keeps a scale of 1.
            Assert.Equal(turned ? 0 : 1, Math.Abs(placed.Transformation.A), 1e-6);
            Assert.Equal(Jobs.Pt(width / 2), Jobs.Centre(placed)[0], 0.01);
            Assert.Equal(Jobs.Pt(height / 2), Jobs.Centre(placed)[1], 0.01);
        }

        /// <summary>
        /// The clip path, in the page's own coordinates, is the cell cut to the margin-erase
        /// rectangle.
        /// </summary>
        [Theory]
        [InlineData(2000, 60, 100, 60, 74.25, 157.5, 197)]
        public void ContentIsClippedToTheCellAndTheMarginErase(int zoom, double leftMargin, double topMargin, double left, double bottom, double right, double top)
        {
            // Trace: zoom 2000 doubles the 210 × 297 page to 420 × 594, centred on the cell. In
            // page coordinates the cell is then 52.5..157.5 by 74.25..222.75. The left margin of
            // 60 raises the left edge to 60, and the top margin of 100 lowers the top to 297 - 100
            // = 197.
            var content = Jobs.Content();
            content.ZoomFactor = zoom == 0 ? null : new Zooming { ZoomFactor = zoom };
            content.MarginErase = new Margins { Left = leftMargin, Top = topMargin };

            var clip = Jobs.PdlPage(Jobs.Print(new DeliversetSettings(), Jobs.Page(content))[0].Front, 1).ClipPath;

            Assert.Equal(new[] { left, bottom, right, top }, new[] { clip.LowerLeft.X, clip.LowerLeft.Y, clip.UpperRight.X, clip.UpperRight.Y }.Select(v => Math.Round(v, 3)));
        }

        [Fact]
        public void PageThatEndsALeafWithContentIsRefused()
        {
            // An insert marked LastPageOfLeaf is accepted. A page with content marked
            // LastPageOfLeaf right after it throws DusFatalException wrapping
            // InvalidOperationException.
            var deliverset = Jobs.Session().OpenJobForPrinting(1, new JobSettings()).OpenDeliverset(new DeliversetSettings());
            var insert = Jobs.Page(null);
            insert.LastPageOfLeaf = true;
            var page = Jobs.Page(Jobs.Content());
            page.LastPageOfLeaf = true;

            deliverset.AddPdlPage(insert, 1);
            var error = Assert.Throws<DusFatalException>(() => deliverset.AddPdlPage(page, 2));
            // After the refused page the deliverset still closes and delivers only the insert's
            // blank sheet.
            deliverset.CloseDeliverset(true);

            Assert.IsType<InvalidOperationException>(error.InnerException);
            Assert.Equal(new[] { "-|-" }, Jobs.Sheets(deliverset).Select(Jobs.Pages));
        }

        [Fact]
        public void TrimmingWithoutATrimSizeIsRefusedWhenTheDeliversetOpens()
        {
            var job = Jobs.Session().OpenJobForPrinting(1, new JobSettings());

            // Trim marks without a TrimSize fail at OpenDeliverset, before any page is added.
            var error = Assert.Throws<DusFatalException>(() => job.OpenDeliverset(new DeliversetSettings { Trimming = new Trimming { Marks = true } }));

            Assert.IsType<InvalidOperationException>(error.InnerException);
        }

        /// <summary>
        /// Summarises a face's marks as sorted, grouped text: marks as "Mark category id", page
        /// numbers as "PageNumber n", bars as their type and name. Repeats collapse into " xN". The
        /// ordinal sort fixes the order ColorBar, InfoBar, Mark, PageNumber.
        /// </summary>
        private static string Marks(SheetMarks marks)
        {
            return string.Join(", ", marks.RenderInstructions
                .Select(i => i.Type == ValueType.Mark ? $"Mark {i.MarkType.MarkCategory} {i.MarkType.MarkId}"
                    : i.Type == ValueType.PageNumber ? $"PageNumber {i.PageNumber}" : $"{i.Type} {i.BarName}")
                .GroupBy(m => m).OrderBy(g => g.Key, StringComparer.Ordinal)
                .Select(g => g.Count() > 1 ? $"{g.Key} x{g.Count()}" : g.Key));
        }
    }
}
