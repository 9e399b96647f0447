/*
 * Tests the preview path of ServerSession against a connected MediaCatalog on a real active
 * object. Model builds a one-deliverset JobModel; the session is asked for a print or spread
 * preview with a chunk size; Listener records each chunk's size and done flag. A Listener with
 * Release set blocks inside its first call and holds the active object's thread, so a test can
 * close or replace the request while a chunk is being delivered. Catalogue lookups run on the
 * active object's thread through Jobs.OnActiveObject. xUnit builds a new instance for each test,
 * so every test gets its own active object, catalogue and session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Ixvera.Ctlrsvc.Sheela.Server;
using Ixvera.IFace.AO;
using Ixvera.IFace.Mcat;
using Ixvera.IFace.Sheelai;
using Ixvera.Proglibs.Dus;
using Xunit;

namespace Sheela.Tests
{
    /// <summary>
    /// A client of the running service: the media catalogue connected as SheelaServer connects it,
    /// on a real active object.
    /// </summary>
    public class PreviewTests : IDisposable
    {
        /// <summary>
        /// A separate thread from Jobs.ActiveObject; the session, the catalogue and the listeners
        /// all use this one.
        /// </summary>
        private readonly IActiveObject _activeObject = ActiveObjectFactory.CreateActiveObject();
        private readonly MediaCatalog _catalog;
        private readonly ServerSession _session;

        public PreviewTests()
        {
            _catalog = new MediaCatalog(_activeObject);
            // The catalogue is connected before the session can query it, and disconnected again
            // in Dispose after each test.
            _catalog.Connect();
            _session = new ServerSession(Jobs.Factory(), _catalog, _activeObject);
        }

        public void Dispose()
        {
            _catalog.Disconnect();
        }

        [Fact]
        public void SheetPreviewComesInChunksDoneOnlyOnTheLast()
        {
            var listener = new Listener(_activeObject);

            // Five simplex pages at a chunk size of two come back as chunks of 2, 2 and 1, one
            // page per sheet with a blank back.
            _session.OpenPreviewSession(7).CalculateJobImpositionsForPrintPreview(Model(5, Jobs.Page(Jobs.Content(Plexity.Simplex))), listener, 2);

            Jobs.Wait(listener.Done, "the last sheet chunk");
            Assert.Equal(new[] { "2 False", "2 False", "1 True" }, listener.Calls);
            Assert.Equal(new[] { "1|-", "2|-", "3|-", "4|-", "5|-" }, listener.Sheets.Select(Jobs.Pages));
            Assert.True(listener.AllOnActiveObject);
        }

        [Fact]
        public void SpreadPreviewComesInChunksDoneOnlyOnTheLast()
        {
            var listener = new Listener(_activeObject);

            // The same five pages as spreads give six spreads in three chunks of two; the first
            // opens with an empty side and the last ends with one.
            _session.OpenPreviewSession(7).CalculateJobImpositionsForSpreadPreview(Model(5, Jobs.Page(Jobs.Content(Plexity.Simplex))), listener, 2);

            Jobs.Wait(listener.Done, "the last spread chunk");
            Assert.Equal(new[] { "2 False", "2 False", "2 True" }, listener.Calls);
            Assert.Null(listener.Spreads.First().FirstLeafFace);
            Assert.Null(listener.Spreads.Last().SecondLeafFace);
            Assert.True(listener.AllOnActiveObject);
        }

        [Fact]
        public void PreviewSheetsTakeTheirColourFromTheCatalogue()
        {
            var listener = new Listener(_activeObject);
            // Two media, the second referenced through settings index 1 with page id 2, give two
            // sheets. Their colours are the catalogue's RGB values for these names, not the Color
            // strings.
            var blue = Jobs.Page(Jobs.Content(), Jobs.A4("A4 Blue", "Blue"));
            var green = Jobs.Page(Jobs.Content(), Jobs.A4("A4 Green", "Green"));
            var model = Model(1, blue);
            model.UniquePdlPageSettings.Add(green);
            model.Deliversets[0].PdlPagesList.Add(new PdlPages { PdlPageSettingsIndex = 1, PdlPageIds = { 2 } });

            _session.OpenPreviewSession(7).CalculateJobImpositionsForPrintPreview(model, listener, 10);

            Jobs.Wait(listener.Done, "the sheet chunk");
            Assert.Equal(new[] { 0x3366CC, 0xC5FA04 }, listener.Sheets.Select(s => s.MediaColor));
        }

        /// <summary>
        /// The first chunk's listener holds the active object while the session is closed; two
        /// round trips afterwards let any chunk still queued run.
        /// </summary>
        [Fact]
        public void ClosingTheSessionStopsTheChunks()
        {
            // With Release set, the first chunk call blocks and keeps the active object busy until
            // the test sets it.
            var listener = new Listener(_activeObject) { Release = new ManualResetEventSlim() };
            var preview = _session.OpenPreviewSession(7);

            preview.CalculateJobImpositionsForPrintPreview(Model(5, Jobs.Page(Jobs.Content(Plexity.Simplex))), listener, 1);
            Jobs.Wait(listener.FirstCall, "the first chunk");
            preview.CloseSession();
            listener.Release.Set();
            Jobs.OnActiveObject(_activeObject, () => 0);
            Jobs.OnActiveObject(_activeObject, () => 0);

            // Of the five one-sheet chunks, only the one already in progress at close time reaches
            // the listener.
            Assert.Equal(new[] { "1 False" }, listener.Calls);
        }

        [Fact]
        public void NewRequestReplacesTheRunningOne()
        {
            var first = new Listener(_activeObject) { Release = new ManualResetEventSlim() };
            var second = new Listener(_activeObject);
            var preview = _session.OpenPreviewSession(7);
            var model = Model(5, Jobs.Page(Jobs.Content(Plexity.Simplex)));

            // The first request is held inside its first chunk while the second, a spread preview,
            // is started.
            preview.CalculateJobImpositionsForPrintPreview(model, first, 1);
            Jobs.Wait(first.FirstCall, "the first chunk");
            preview.CalculateJobImpositionsForSpreadPreview(model, second, 2);
            first.Release.Set();

            Jobs.Wait(second.Done, "the last spread chunk");
            // The first listener gets no chunk after the one it was holding, while the second gets
            // its full 2, 2, 2.
            Assert.Equal(new[] { "1 False" }, first.Calls);
            Assert.Equal(new[] { "2 False", "2 False", "2 True" }, second.Calls);
        }

        /// <summary>
        /// The catalogue's thickness (100 µm for A3 White) shifts the pages of deeper sheets
        /// towards the fold.
        /// </summary>
        [Theory]
        [InlineData(BookletLayout.UnusedCoverSpotLeftFirstPage, 0, 0)]
        [InlineData(BookletLayout.NoUnusedCoverSpotFirstPage, 0, 0.1)]
        public void BookletCreepComesFromTheCataloguesThickness(BookletLayout layout, double outerShift, double innerShift)
        {
            var listener = new Listener(_activeObject);
            // Eight duplex pages on A3 fed long edge fold into two sheets: outer 8 1|2 7, inner 6
            // 3|4 5.
            var model = Model(8, Jobs.Page(Jobs.Content(), Jobs.A3(), MediaFeedEdge.Long));
            model.UniqueDeliversetSettings[0].LayoutBooklet = layout;

            _session.OpenPreviewSession(7).CalculateJobImpositionsForPrintPreview(model, listener, 10);

            Jobs.Wait(listener.Done, "the sheet chunk");
            Assert.Equal(new[] { "8 1|2 7", "6 3|4 5" }, listener.Sheets.Select(Jobs.Pages));
            // Front Tx values in order: page 8, page 1, page 6, page 3. With innerShift 0.1, page
            // 6 starts at 0.283 pt and page 3 at 594.992 pt, each moved 0.1 mm towards the fold at
            // 210 mm.
            Assert.Equal(
                new[] { outerShift, 210 - outerShift, innerShift, 210 - innerShift }.Select(Jobs.Pt).Select(v => Math.Round(v, 3)),
                listener.Sheets.SelectMany(s => s.Front.RenderInstructions).Select(i => Math.Round(i.Transformation.Tx, 3)));
        }

        /// <summary>
        /// A width 0.5 µm off still finds A4 Blue; 2 µm off finds nothing. The tab row matches only
        /// with the tab, description, cycle length and weight set below.
        /// </summary>
        [Theory]
        [InlineData("A4 Blue", "Blue", 210.0005, 297, false, 0x3366CC, 100)]
        [InlineData("A4 Tab", "White", 210, 297, true, 0xFFFFFF, 190)]
        [InlineData("A4 Blue", "Blue", 210.002, 297, false, -1, null)]
        public void CatalogueIsQueriedByNameTabAndSizeInMicrons(string name, string colour, double width, double height, bool tab, int rgb, int? thickness)
        {
            var media = Jobs.Media(name, colour, width, height);
            media.Tab = tab ? MediaTab.OnTab : MediaTab.Normal;
            if (name == "A4 Tab")
            {
                media.Description = "Tab";
                media.CycleLength = 5;
                media.Weight = 160;
            }

            var found = Jobs.OnActiveObject(_activeObject, () => _catalog.FindMediaProperties(media));

            // -1 and null stand for "no entry found" in these comparisons.
            Assert.Equal(rgb, found?.RgbColor?.Value ?? -1);
            Assert.Equal(thickness, found?.Thickness);
        }

        [Fact]
        public void MissIsCachedUntilTheCatalogueChanges()
        {
            // A fresh name keeps the added entry from matching anything already in the shared
            // catalogue. Width and Length are in microns, 210000 × 297000, so they match the 210 ×
            // 297 mm asked for.
            var name = "Test Pink " + Guid.NewGuid().ToString("N");
            var pink = Jobs.Media(name, "Pink", 210, 297);
            var media = new Media { Name = name, Type = "Plain", ColorName = "Pink", RgbValue = 0xFF00FF, Weight = 80, Width = 210000, Length = 297000 };

            // Both lookups run inside one scheduled function. The second still misses after
            // AddMedia, so the cached miss lasts until the change is handled after this function
            // returns.
            var lookups = Jobs.OnActiveObject(_activeObject, () =>
            {
                var miss = _catalog.FindMediaProperties(pink);
                MediaCatalogConnector.Catalog.AddMedia(media);
                return new[] { miss, _catalog.FindMediaProperties(pink) };
            });
            // A later scheduled call sees the added entry.
            var afterChange = Jobs.OnActiveObject(_activeObject, () => _catalog.FindMediaProperties(pink));

            Assert.Equal(new MediaProperties?[] { null, null }, lookups);
            Assert.Equal(0xFF00FF, afterChange?.RgbColor?.Value);
            // Called from the test thread, not the active object's, the lookup throws.
            Assert.Throws<DusFatalException>(() => _catalog.FindMediaProperties(pink));
        }

        /// <summary>
        /// One deliverset of the given number of pages, all on the same settings.
        /// </summary>
        private static JobModel Model(int pages, PdlPageSettings page)
        {
            // JobId 7 matches the id each test passes to OpenPreviewSession; page ids run from 1
            // to pages.
            return new JobModel
            {
                JobId = 7,
                JobSettings = new JobSettings(),
                UniqueDeliversetSettings = { new DeliversetSettings() },
                UniquePdlPageSettings = { page },
                Deliversets =
                {
                    new DeliversetDescription
                    {
                        PdlPagesList = { new PdlPages { PdlPageIds = Enumerable.Range(1, pages).ToList() } }
                    }
                }
            };
        }

        private class Listener : ISheetListener, ISpreadListener
        {
            private readonly IActiveObject _activeObject;

            public Listener(IActiveObject activeObject)
            {
                _activeObject = activeObject;
            }

            public List<string> Calls { get; } = new List<string>();
            public List<Sheet> Sheets { get; } = new List<Sheet>();
            public List<Spread> Spreads { get; } = new List<Spread>();
            public ManualResetEventSlim Done { get; } = new ManualResetEventSlim();
            public ManualResetEventSlim FirstCall { get; } = new ManualResetEventSlim();
            public ManualResetEventSlim Release { get; set; }
            public bool AllOnActiveObject { get; private set; } = true;

            public void SheetsCalculated(List<Sheet> sheets, bool done)
            {
                Sheets.AddRange(sheets);
                Record(sheets.Count, done);
            }

            public void SpreadsCalculated(List<Spread> spreads, bool done)
            {
                Spreads.AddRange(spreads);
                Record(spreads.Count, done);
            }

            private void Record(int count, bool done)
            {
                // Once any call runs off the active object's thread, the flag stays false.
                AllOnActiveObject &= _activeObject.IsScheduled;
                Calls.Add($"{count} {done}");
                // FirstCall is set before the block so the test knows the thread is held; the wait
                // is capped at 20 seconds.
                FirstCall.Set();
                Release?.Wait(TimeSpan.FromSeconds(20));
                if (done)
                {
                    // Done is set after the record and after any Release wait, so a test woken by
                    // it sees every call recorded.
                    Done.Set();
                }
            }
        }
    }
}
