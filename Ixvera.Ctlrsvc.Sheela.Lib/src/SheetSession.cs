/*
 * Turns a stream of PDL pages into finished sheets. AddPdlPage routes each page past the front
 * cover and through a held-back window for the back cover, then puts it either straight onto the
 * open sheet or into the booklet list. CloseDeliverset flushes the cover, held and booklet pages
 * in a fixed order, and GetNextSheet hands out the finished queue first in, first out. The open
 * sheet, its face and its next cell are fields that Open resets and FinishOpenSheet clears; leaf
 * ids and tab indexes count up across the whole session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixvera.Ctlrsvc.Sheela.Lib.IFaces;
using Ixvera.Ctlrsvc.Sheela.Lib.Logging;
using Ixvera.Ctlrsvc.Sheela.Lib.Objects;
using Ixvera.Ctlrsvc.Sheela.Lib.Values;

namespace Ixvera.Ctlrsvc.Sheela.Lib
{
    /// <summary>
    /// Fills sheets face by face and cell by cell as pages arrive. A sheet is handed out once it
    /// is full or a page needs a new one; booklet pages and the pages of a back cover are held
    /// back until the deliverset is closed.
    /// </summary>
    internal class SheetSession : ISheetSession
    {
        private readonly ISystemConfiguration _systemConfiguration;
        /// <summary>
        /// Sheets ready to hand out, in the order they were finished; covers, inserts and booklet
        /// sheets all join this same queue.
        /// </summary>
        private readonly Queue<Sheet> _finished = new Queue<Sheet>();
        /// <summary>
        /// Pages are kept until CloseDeliverset, because booklet order depends on the final page
        /// count.
        /// </summary>
        private readonly List<PlacedPage> _bookletPages = new List<PlacedPage>();
        /// <summary>
        /// A sliding window of the most recent pages, as many as the back cover takes; the oldest
        /// page spills out to be laid only when a newer one arrives.
        /// </summary>
        private readonly Queue<PlacedPage> _backCoverPages = new Queue<PlacedPage>();
        /// <summary>
        /// Pages collected for the front cover; the cover is built once this list holds as many
        /// pages as the cover takes, or at close.
        /// </summary>
        private readonly List<PlacedPage> _frontCoverPages = new List<PlacedPage>();
        private DeliversetSettings _deliversetSettings;
        private JobSettings _jobSettings;
        /// <summary>
        /// Non-null only while the job's front cover is still to be built; AddFrontCover clears it,
        /// so the cover is made once.
        /// </summary>
        private Cover _frontCover;
        /// <summary>
        /// Settings of the most recent page; they are the fallback for a cover sheet that receives
        /// no page of its own.
        /// </summary>
        private SheetSettings _lastSheetSettings;

        /// <summary>
        /// The sheet being filled, or null. Each path that opens a sheet finishes this one first,
        /// so the queue keeps arrival order.
        /// </summary>
        private Sheet _open;
        private Face _face;
        private int _cell;
        /// <summary>
        /// Set once any simplex page lands on the open sheet; it stops the sheet from turning to
        /// its back face.
        /// </summary>
        private bool _simplexSheet;

        /// <summary>
        /// Arrival number given to each page and kept on every cell it fills, same-up copies
        /// included.
        /// </summary>
        private int _sequence;
        /// <summary>
        /// Next leaf id to assign. A single sheet takes one id and a booklet sheet takes two.
        /// </summary>
        private int _nextLeafId;
        /// <summary>
        /// Counts only tab-media sheets, so successive tab sheets get 0, 1, 2 and so on, while all
        /// other sheets get 0.
        /// </summary>
        private int _tabIndex;
        /// <summary>
        /// Set by CloseDeliverset and never reset here; afterwards an empty queue means no more
        /// sheets rather than more pages needed.
        /// </summary>
        private bool _closed;

        internal SheetSession(ISystemConfiguration systemConfiguration)
        {
            _systemConfiguration = systemConfiguration;
        }

        public void OpenDeliverset(bool firstSetOfJob, DeliversetSettings deliversetSettings, JobSettings jobSettings)
        {
            _deliversetSettings = deliversetSettings;
            _jobSettings = jobSettings;
            // Only the first deliverset of the job builds the front cover; a null jobSettings
            // means there is no cover.
            _frontCover = firstSetOfJob ? jobSettings?.FrontCover : null;
            Logger.Trace2($"Deliverset opened, first of job: {firstSetOfJob}");
        }

        public void AddPdlPage(PdlPageSettings pdlPageSettings)
        {
            // The sequence number is taken before any routing, so cover pages and held pages keep
            // their arrival numbers.
            var page = new PlacedPage(pdlPageSettings, _sequence++, false, Length.ZeroPT);
            // Recorded before any return, so a blank cover built during this call still has
            // settings to use.
            _lastSheetSettings = pdlPageSettings.SheetSettings;
            if (_frontCover != null)
            {
                // Example: a duplex cover takes 2 pages, so the first two pages go to it and the
                // cover is built when the second arrives.
                if (_frontCoverPages.Count < CoverPages(_frontCover))
                {
                    _frontCoverPages.Add(page);
                    if (_frontCoverPages.Count == CoverPages(_frontCover))
                    {
                        AddFrontCover();
                    }
                    return;
                }
                // Reached only when the cover takes no pages, since any other cover is built as
                // its count is reached. The blank cover sheet goes out ahead of this page.
                AddFrontCover();
            }

            // The last pages of every deliverset are held back: they belong on the back cover if
            // this turns out to be the last deliverset of the job.
            if (CoverPages(_jobSettings?.BackCover) > 0)
            {
                _backCoverPages.Enqueue(page);
                // Example: the back cover takes 2 and pages 1 to 5 arrive. Pages 1 and 2 are held,
                // 3 releases 1, 4 releases 2 and 5 releases 3, so 4 and 5 are still held at close.
                if (_backCoverPages.Count <= CoverPages(_jobSettings.BackCover))
                {
                    return;
                }
                page = _backCoverPages.Dequeue();
            }
            Lay(page);
        }

        public void CloseDeliverset(bool lastSetOfJob)
        {
            if (_frontCover != null)
            {
                // Too few pages arrived for the front cover, so it is built with whatever it
                // collected.
                AddFrontCover();
            }
            var backCover = lastSetOfJob ? _jobSettings?.BackCover : null;
            // When this is not the last deliverset, or there is no back cover, the held pages are
            // ordinary pages. They are laid in arrival order before the booklet is laid out, so
            // they join it.
            if (backCover == null)
            {
                while (_backCoverPages.Count > 0)
                {
                    Lay(_backCoverPages.Dequeue());
                }
            }
            if (_deliversetSettings?.LayoutBooklet != null)
            {
                LayOutBooklet();
            }
            // Flushes a part-filled sheet so that the back cover, added next, comes last in the
            // queue.
            FinishOpenSheet();
            if (backCover != null)
            {
                // ToList makes a new list because the queue is cleared right after.
                AddCover(backCover, MediaOrigin.BackCover, _backCoverPages.ToList());
                _backCoverPages.Clear();
            }
            _closed = true;
            Logger.Trace2($"Deliverset closed, last of job: {lastSetOfJob}, {_finished.Count} sheets to hand out");
        }

        public SheetResult GetNextSheet()
        {
            if (_finished.Count > 0)
            {
                return new SheetResult { SheetAvailability = SheetAvailability.SheetAvailable, Sheet = _finished.Dequeue() };
            }
            return new SheetResult
            {
                SheetAvailability = _closed ? SheetAvailability.NoMoreSheetsAvailable : SheetAvailability.MorePdlPagesNeeded
            };
        }

        /// <summary>
        /// How many pages a cover takes: none for a blank cover, two when both faces print.
        /// </summary>
        private static int CoverPages(Cover cover)
        {
            if (cover == null || cover.CoverPlexity == CoverPlexity.None)
            {
                return 0;
            }
            // AsPlexity yields a plexity and a leaf side; only a duplex cover takes a second page.
            return cover.CoverPlexity.AsPlexity().Item1 == Plexity.Duplex ? 2 : 1;
        }

        private void AddFrontCover()
        {
            var cover = _frontCover;
            // Cleared before AddCover, so later calls do not build the cover again.
            _frontCover = null;
            AddCover(cover, MediaOrigin.FrontCover, _frontCoverPages);
        }

        /// <summary>
        /// A cover is a sheet of its own on the cover's media, its faces chosen by the cover's
        /// plexity. Without any page there are no sheet settings to build it from.
        /// </summary>
        private void AddCover(Cover cover, MediaOrigin origin, List<PlacedPage> pages)
        {
            // The first cover page's settings are used; a cover with no pages falls back to those
            // of the last page seen.
            var settings = pages.FirstOrDefault()?.Page.SheetSettings ?? _lastSheetSettings;
            if (settings == null)
            {
                Logger.Trace2($"No page to take the settings of the {origin} sheet from");
                return;
            }
            FinishOpenSheet();
            // One cell per face. The media source carries the cover origin, which keeps Place from
            // closing this sheet over a media mismatch.
            Open(settings, cover.CoverMedia, new MediaSource(origin), pages.FirstOrDefault()?.Page, 1);
            foreach (var page in pages)
            {
                var plexity = cover.CoverPlexity.AsPlexity();
                Place(page, plexity.Item1, plexity.Item2);
            }
            // Finishes the cover sheet even if a face is left unfilled.
            FinishOpenSheet();
        }

        private void Lay(PlacedPage page)
        {
            if (_deliversetSettings?.LayoutBooklet != null)
            {
                _bookletPages.Add(page);
            }
            else
            {
                Place(page, null, null);
            }
        }

        /// <summary>
        /// The same-up count wins over the multiple-up count; a missing or zero count gives one
        /// cell.
        /// </summary>
        private int CellsPerFace =>
            Math.Max(1, _deliversetSettings?.SameUp?.NumberOfPages ?? _deliversetSettings?.MultipleUp?.NumberOfPages ?? 1);

        /// <summary>
        /// Puts the page in the next free cell, or in every cell of a face for same-up. The cover
        /// overrides take the place of the page's own plexity and leaf side.
        /// </summary>
        private void Place(PlacedPage page, Plexity? plexityOverride, RequiredLeafSide? sideOverride)
        {
            var pdlPage = page.Page;
            var settings = pdlPage.SheetSettings;
            var content = pdlPage.Content;
            if (content == null)
            {
                // An insert: a sheet of its own with nothing printed.
                FinishOpenSheet();
                Open(settings, settings.MediaDescription, settings.MediaSource, pdlPage, 1);
                FinishOpenSheet();
                return;
            }
            // Only sheets opened for ordinary pages are closed on a media or feed-edge change, or
            // when the page starts a new leaf.
            if (_open != null && _open.MediaSource.MediaOrigin == MediaOrigin.PdlPage &&
                (!_open.MediaDescription.Equals(settings.MediaDescription) || _open.MediaFeedEdge != settings.MediaFeedEdge || pdlPage.FirstPageOfLeaf))
            {
                FinishOpenSheet();
            }
            // Order of choice: the cover override, then the page's own plexity, then duplex.
            var plexity = plexityOverride ?? content.Plexity ?? Plexity.Duplex;
            // Tab media prints on one side only when the system cannot duplex on it.
            if (settings.MediaDescription.HasTab() && !_systemConfiguration.CanPrintDuplexOnTabMedia)
            {
                plexity = Plexity.Simplex;
            }
            var side = sideOverride ?? content.RequiredLeafSide;

            // A back face cannot take a simplex page or a page forced to the front, so a new sheet
            // starts.
            if (_open == null || (_face == Face.Back && (plexity == Plexity.Simplex || side == RequiredLeafSide.ForceToFront)))
            {
                FinishOpenSheet();
                Open(settings, settings.MediaDescription, settings.MediaSource, pdlPage, CellsPerFace);
            }
            // Forcing a page to the back skips any free front cells. A sheet already marked
            // simplex has no usable back, so a fresh sheet is opened first.
            if (side == RequiredLeafSide.ForceToBack && _face == Face.Front)
            {
                if (_simplexSheet)
                {
                    FinishOpenSheet();
                    Open(settings, settings.MediaDescription, settings.MediaSource, pdlPage, CellsPerFace);
                }
                _face = Face.Back;
                _cell = 0;
            }
            // Sticky: one simplex page makes the whole sheet simplex.
            _simplexSheet |= plexity == Plexity.Simplex;

            var cells = _face == Face.Front ? _open.Front : _open.Back;
            var sameUp = _deliversetSettings?.SameUp;
            // Same-up fills every cell of the face with one page; with a single cell, placement is
            // ordinary.
            if (sameUp != null && cells.Length > 1)
            {
                var layout = sameUp.Value.Same2UpLayout ?? Same2UpLayout.IdenticalStacks;
                for (var i = 0; i < cells.Length; i++)
                {
                    // RotateFirstStack turns cell 0 and RotateSecondStack turns cell 1; identical
                    // stacks turn neither.
                    var turn = (layout == Same2UpLayout.RotateFirstStack && i == 0) || (layout == Same2UpLayout.RotateSecondStack && i == 1);
                    cells[i] = new PlacedPage(pdlPage, page.Sequence, turn, Length.ZeroPT);
                }
                // Marks the face as full, so the checks below turn the sheet or finish it.
                _cell = cells.Length;
            }
            else
            {
                cells[_cell++] = new PlacedPage(pdlPage, page.Sequence, false, Length.ZeroPT);
            }

            // Example, 2-up duplex: pages fill front cells 0 and 1, the face turns to the back for
            // the next two pages, then the sheet is finished.
            if (_cell == cells.Length)
            {
                if (_face == Face.Front && !_simplexSheet)
                {
                    _face = Face.Back;
                    _cell = 0;
                }
                else
                {
                    FinishOpenSheet();
                }
            }
        }

        private void Open(SheetSettings settings, MediaDescription media, MediaSource source, PdlPageSettings openingPage, int cells)
        {
            _open = new Sheet(settings, media, source, _deliversetSettings, openingPage, cells, false, media.HasTab() ? _tabIndex++ : 0);
            _face = Face.Front;
            _cell = 0;
            _simplexSheet = false;
        }

        private void FinishOpenSheet()
        {
            if (_open == null)
            {
                return;
            }
            // Each finished single sheet takes one leaf id, so ids follow the order in which
            // sheets enter the queue.
            _open.LeafIds = new[] { _nextLeafId++ };
            _finished.Enqueue(_open);
            Logger.Trace2($"Sheet finished on {_open.MediaDescription.Name}");
            _open = null;
        }

        /// <summary>
        /// Saddle order: the pages, padded with blanks to a multiple of four, go two to a face, so
        /// that the folded sheets nest. For 8 pages: front 8|1, back 2|7, then front 6|3, back 4|5.
        /// A creep layout shifts the pages of each sheet towards the fold by the media's thickness
        /// for every sheet between it and the reference sheet.
        /// </summary>
        private void LayOutBooklet()
        {
            // The first page with content supplies the settings; if every page is an insert, the
            // first page does.
            var openingPage = _bookletPages.Select(p => p.Page).FirstOrDefault(p => p.Content != null) ?? _bookletPages.FirstOrDefault()?.Page;
            if (openingPage == null)
            {
                return;
            }
            // Queues any part-filled sheet ahead of the booklet.
            FinishOpenSheet();
            var settings = openingPage.SheetSettings;
            // Rounds up to a multiple of four: 6 pages give 8, which makes 2 sheets.
            var pageCount = (_bookletPages.Count + 3) / 4 * 4;
            var sheetCount = pageCount / 4;
            // Thickness is read as thousandths of a millimetre; a missing value means no creep.
            var thickness = new Length((settings.MediaDescription.Thickness ?? 0) / 1000.0, LengthUnit.MM);
            for (var s = 0; s < sheetCount; s++)
            {
                var layout = _deliversetSettings.LayoutBooklet.Value;
                // Example: 3 sheets with thickness 100 (0.1 mm). Creep outside-in shifts sheets 0,
                // 1 and 2 by 0, 0.1 and 0.2 mm, and inside-out reverses this. Other layouts shift
                // nothing.
                var depth = layout == BookletLayout.LayoutCreepOutsideIn ? s : layout == BookletLayout.LayoutCreepInsideOut ? sheetCount - 1 - s : 0;
                var creep = thickness * depth;
                var sheet = new Sheet(settings, settings.MediaDescription, settings.MediaSource, _deliversetSettings, openingPage, 2, true,
                    settings.MediaDescription.HasTab() ? _tabIndex++ : 0);
                var outer = sheet.BookletOuterCell;
                var inner = 1 - outer;
                // For 8 pages and s = 0, the front takes indices 7 (outer) and 0 (inner) and the
                // back takes 1 (outer) and 6 (inner), which is 8|1 and 2|7 counted from one.
                sheet.Front[outer] = BookletPage(pageCount - 1 - 2 * s, creep);
                sheet.Front[inner] = BookletPage(2 * s, creep);
                sheet.Back[outer] = BookletPage(2 * s + 1, creep);
                sheet.Back[inner] = BookletPage(pageCount - 2 - 2 * s, creep);
                // Two leaves per booklet sheet. With base id 0 and 8 pages, sheet 0 holds leaves 0
                // (inner) and 3 (outer) and sheet 1 holds leaves 1 and 2, so ids follow reading
                // order.
                sheet.LeafIds = new int[2];
                sheet.LeafIds[outer] = _nextLeafId + pageCount / 2 - 1 - s;
                sheet.LeafIds[inner] = _nextLeafId + s;
                _finished.Enqueue(sheet);
            }
            // The whole booklet used pageCount / 2 ids.
            _nextLeafId += pageCount / 2;
            _bookletPages.Clear();
        }

        private PlacedPage BookletPage(int index, Length creep)
        {
            // Padding indices past the real pages, and insert pages, give empty cells.
            if (index >= _bookletPages.Count || _bookletPages[index].Page.Content == null)
            {
                return null;
            }
            return new PlacedPage(_bookletPages[index].Page, _bookletPages[index].Sequence, false, creep);
        }
    }
}
