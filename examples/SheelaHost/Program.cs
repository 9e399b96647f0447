/*
 * Runs a job described in a JSON file end to end, acting as both module host and client. Main
 * starts the Sheela module in the order Init, Register, Connect. It then runs the job through the
 * server for sheets, again for spreads, and then as previews. Once connected, it ends with
 * Disconnect and Terminate even if the job fails. RunJob drives the server's deliversets and lets
 * a drain passed in by the caller pull whatever is ready after each page and each close. With an
 * output folder, WriteSvg drives the library's SheetSession, Flattener and SheetToSpreadConvertor
 * itself and writes each sheet and spread as a numbered SVG file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using Ixvera.Ctlrsvc.Sheela.Lib;
using Ixvera.Ctlrsvc.Sheela.Lib.Values;
using Ixvera.Ctlrsvc.Sheela.RenderValues;
using Ixvera.Ctlrsvc.Sheela.Server;
using Ixvera.Ctlrsvc.Sheela.SVGRenderer;
using Ixvera.IFace.Sheelai;
using Ixvera.IFace.Systemconfig;
using IServerSession = Ixvera.IFace.Sheelai.IServerSession;
using LeafFace = Ixvera.IFace.Sheelai.LeafFace;
using LibSheetAvailability = Ixvera.Ctlrsvc.Sheela.Lib.IFaces.SheetAvailability;
using Sheet = Ixvera.IFace.Sheelai.Sheet;
using Spread = Ixvera.IFace.Sheelai.Spread;

namespace Ixvera.Ctlrsvc.Sheela.SheelaHost
{
    /// <summary>
    /// Does the module host's part, starting the Sheela service, and a client's part: it runs the
    /// job of a JSON file for printing, sheet by sheet and spread by spread, then as sheet and
    /// spread previews, and with an output folder writes each sheet and spread as SVG.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Chunk size handed to both preview calculations and shown in their console headers.
        /// </summary>
        private const int ChunkSize = 2;

        public static int Main(string[] args)
        {
            // Exit codes: 2 for missing arguments, 1 when the job fails, 0 on success.
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: SheelaHost <job.json> [output folder]");
                return 2;
            }
            // Property names match case-insensitively, and enums are read from their names.
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, Converters = { new JsonStringEnumConverter() } };
            var jobModel = JsonSerializer.Deserialize<JobModel>(File.ReadAllText(args[0]), options);

            var module = new SheelaModule();
            // These module steps run in order before any session exists; a step that throws prints
            // no confirmation and the exception leaves Main.
            Step("Init", module.RunInit);
            Step("Register", module.RunRegister);
            Step("Connect", module.RunConnect);
            try
            {
                var session = SheelaServerConnector.Connect("SheelaHost");
                PrintJob(session, jobModel);
                // Each pass opens the same job afresh, so the job is processed once per pass.
                PrintSpreads(session, jobModel);
                Preview(session, jobModel);
                if (args.Length > 1)
                {
                    WriteSvg(jobModel, args[1]);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine($"Job {jobModel.JobId} failed: {e.Message}");
                return 1;
            }
            finally
            {
                // Runs after success and after a caught failure, tearing the module down.
                Step("Disconnect", module.RunDisconnect);
                Step("Terminate", module.RunTerminate);
            }
            return 0;
        }

        private static void Step(string name, Action step)
        {
            step();
            Console.WriteLine($"Module {name} confirmed");
        }

        /// <summary>
        /// Feeds the job's deliversets page by page and hands each page and each close the chance
        /// to deliver what is ready.
        /// </summary>
        private static void RunJob(IServerSession session, JobModel jobModel, Action<IDeliverset> drain)
        {
            var job = session.OpenJobForPrinting(jobModel.JobId, jobModel.JobSettings);
            for (var i = 0; i < jobModel.Deliversets.Count; i++)
            {
                var description = jobModel.Deliversets[i];
                var deliverset = job.OpenDeliverset(jobModel.UniqueDeliversetSettings[description.DeliversetSettingsIndex]);
                foreach (var pages in description.PdlPagesList)
                {
                    foreach (var id in pages.PdlPageIds)
                    {
                        deliverset.AddPdlPage(jobModel.UniquePdlPageSettings[pages.PdlPageSettingsIndex], id);
                        // Draining after every page delivers sheets as soon as the server has
                        // them, not only at close.
                        drain(deliverset);
                    }
                }
                // Only the final deliverset is closed as the last of the job, which is when a back
                // cover can be built.
                deliverset.CloseDeliverset(i == jobModel.Deliversets.Count - 1);
                // A second drain picks up what the close released, such as covers and booklet
                // sheets.
                drain(deliverset);
            }
            job.CloseJob();
        }

        private static void PrintJob(IServerSession session, JobModel jobModel)
        {
            Console.WriteLine($"Job {jobModel.JobId} for printing:");
            var count = 0;
            RunJob(session, jobModel, deliverset =>
            {
                // Stops at the first result that is not Ready, whether more pages are needed or
                // none remain; the count runs across all deliversets.
                for (var result = deliverset.GetNextSheet(); result.SheetAvailability == SheetAvailability.Ready; result = deliverset.GetNextSheet())
                {
                    Console.WriteLine($"  sheet {++count}: {Describe(result.Sheet)}");
                }
            });
        }

        private static void PrintSpreads(IServerSession session, JobModel jobModel)
        {
            Console.WriteLine($"Job {jobModel.JobId} as reading spreads:");
            var count = 0;
            RunJob(session, jobModel, deliverset =>
            {
                for (var result = deliverset.GetNextSpread(); result.SpreadAvailability == SpreadAvailability.Ready; result = deliverset.GetNextSpread())
                {
                    Console.WriteLine($"  spread {++count}: {Describe(result.Spread)}");
                }
            });
        }

        private static void Preview(IServerSession session, JobModel jobModel)
        {
            var listener = new PreviewListener();
            var preview = session.OpenPreviewSession(jobModel.JobId);
            Console.WriteLine($"Sheet preview in chunks of {ChunkSize}:");
            preview.CalculateJobImpositionsForPrintPreview(jobModel, listener, ChunkSize);
            // The AutoResetEvent resets itself when a wait succeeds, so the same listener can be
            // waited on again for the spread pass.
            listener.WaitUntilDone();
            Console.WriteLine($"Spread preview in chunks of {ChunkSize}:");
            preview.CalculateJobImpositionsForSpreadPreview(jobModel, listener, ChunkSize);
            listener.WaitUntilDone();
            preview.CloseSession();
        }

        private static string Describe(Sheet sheet)
        {
            // Marks on both faces are grouped by mark id, other instructions by type name, and
            // each group is counted.
            var marks = new[] { sheet.SheetMarksFront, sheet.SheetMarksBack }
                .SelectMany(m => m.RenderInstructions)
                .GroupBy(i => i.Type == Ixvera.IFace.Sheelai.ValueType.Mark ? i.MarkType.MarkId : i.Type.ToString())
                .Select(g => $"{g.Key} x{g.Count()}");
            // The media colour prints as six hex digits; folding appears only when it is set.
            return $"{sheet.MediaDescription.Name} #{sheet.MediaColor:X6} {sheet.MediaSource}" +
                   (sheet.Folding != null ? $" folded {sheet.Folding}" : "") +
                   $" | front {Describe(sheet.Front)} | back {Describe(sheet.Back)} | marks: {string.Join(", ", marks)}";
        }

        private static string Describe(Ixvera.IFace.Sheelai.Imposition face)
        {
            var pages = face.RenderInstructions.Where(i => i.Type == Ixvera.IFace.Sheelai.ValueType.PdlPage).Select(i => i.PdlPageId.ToString()).ToList();
            // A face with no page instruction reads as blank.
            return pages.Any() ? $"[{string.Join(" ", pages)}] index {face.Index}" : "blank";
        }

        private static string Describe(Spread spread)
        {
            return $"{Describe(spread.FirstLeafFace)} | {Describe(spread.SecondLeafFace)} ({spread.Positioning})";
        }

        /// <summary>
        /// A leaf face shows the pages of its sheet face whose centre lies on the leaf.
        /// </summary>
        private static string Describe(LeafFace leafFace)
        {
            if (leafFace == null)
            {
                return "-";
            }
            // Leaf and page sizes are in millimetres and are scaled to points before transforming:
            // 72 / 25.4 is about 2.835, so a width of 210 mm becomes about 595.
            const double pointsPerMillimetre = 72 / 25.4;
            var leaf = leafFace.Leaf;
            // The leaf's opposite corners in sheet space; the leaf may be flipped or rotated,
            // hence the min and max tests below.
            var corner = Apply(leaf.CtmToSheet, leaf.Size.Width * pointsPerMillimetre, leaf.Size.Height * pointsPerMillimetre);
            var origin = Apply(leaf.CtmToSheet, 0, 0);
            var pages = leaf.Sheet.Front.RenderInstructions
                .Where(i => i.Type == Ixvera.IFace.Sheelai.ValueType.PdlPage)
                .Where(i =>
                {
                    // A page belongs to the leaf when its centre lies strictly inside the leaf's
                    // box; a centre exactly on an edge is left out.
                    var centre = Apply(i.Transformation, i.Size.Width * pointsPerMillimetre / 2, i.Size.Height * pointsPerMillimetre / 2);
                    return Math.Min(origin[0], corner[0]) < centre[0] && centre[0] < Math.Max(origin[0], corner[0])
                        && Math.Min(origin[1], corner[1]) < centre[1] && centre[1] < Math.Max(origin[1], corner[1]);
                })
                .Select(i => i.PdlPageId.ToString()).ToList();
            return pages.Any() ? $"[{string.Join(" ", pages)}] index {leafFace.ImpositionIndex}" : "blank";
        }

        private static double[] Apply(Ixvera.IFace.Sheelai.Transformation t, double x, double y)
        {
            // An affine map with A, B, C and D as the linear part and Tx and Ty as the offset.
            // With A = D = 1, B = C = 0 and Tx = 10, the point (0, 0) goes to (10, 0).
            return new[] { t.A * x + t.C * y + t.Tx, t.B * x + t.D * y + t.Ty };
        }

        /// <summary>
        /// One listener serves both preview passes. Each callback prints its chunk, and the one
        /// marked done wakes WaitUntilDone.
        /// </summary>
        private class PreviewListener : ISheetListener, ISpreadListener
        {
            private readonly AutoResetEvent _done = new AutoResetEvent(false);

            public void SheetsCalculated(List<Sheet> sheets, bool done)
            {
                Console.WriteLine($"  {sheets.Count} sheets: {string.Join(", ", sheets.Select(s => $"{Describe(s.Front)} #{s.MediaColor:X6}"))}; done {done}");
                if (done)
                {
                    _done.Set();
                }
            }

            public void SpreadsCalculated(List<Spread> spreads, bool done)
            {
                Console.WriteLine($"  {spreads.Count} spreads: {string.Join(", ", spreads.Select(Describe))}; done {done}");
                if (done)
                {
                    _done.Set();
                }
            }

            public void WaitUntilDone()
            {
                // Waits up to 30 seconds for a done callback; the timeout reaches Main's handler,
                // which reports the job as failed.
                if (!_done.WaitOne(TimeSpan.FromSeconds(30)))
                {
                    throw new TimeoutException("The preview did not finish");
                }
            }
        }

        /// <summary>
        /// Takes the renderings from the library as the server's deliversets do, and renders
        /// them with the SVG renderer. Each page shows as an image named after its id.
        /// </summary>
        private static void WriteSvg(JobModel jobModel, string folder)
        {
            Directory.CreateDirectory(folder);
            var connection = SystemConfigConnector.Connect();
            // The system configuration is fetched once and the connection is closed right after;
            // the sessions and the flattener share the fetched configuration.
            var sessionFactory = new SessionFactory(new SystemConfiguration().Fetch(connection));
            SystemConfigConnector.Disconnect(connection);
            var flattener = Flattener.CreateInstance(sessionFactory.SystemConfiguration);
            var converter = new SheelaTypeConverter();
            var jobSettings = converter.ToSheelaLib(jobModel.JobSettings);
            var sheets = new List<SheetRendering>();
            var spreads = new List<SpreadRendering>();
            for (var i = 0; i < jobModel.Deliversets.Count; i++)
            {
                var description = jobModel.Deliversets[i];
                // A new session and a new spread convertor for each deliverset, because each
                // session numbers its leaves from 0 and the convertor pairs leaves from id 0
                // upward.
                var sheetSession = sessionFactory.CreateSheetSession();
                var spreadConvertor = new SheetToSpreadConvertor();
                spreadConvertor.Start();
                // The first deliverset is opened as the first of the job so it gets the front
                // cover; only the last is closed as the last of the job, so it gets the back
                // cover.
                sheetSession.OpenDeliverset(i == 0, converter.ToSheelaLib(jobModel.UniqueDeliversetSettings[description.DeliversetSettingsIndex]), jobSettings);
                foreach (var pages in description.PdlPagesList)
                {
                    foreach (var id in pages.PdlPageIds)
                    {
                        sheetSession.AddPdlPage(converter.ToSheelaLib(jobModel.UniquePdlPageSettings[pages.PdlPageSettingsIndex], id));
                    }
                }
                sheetSession.CloseDeliverset(i == jobModel.Deliversets.Count - 1);
                // Sheets are pulled only after close, so every held page, cover and booklet sheet
                // is already queued. Each flattened sheet goes to the convertor in queue order.
                for (var result = sheetSession.GetNextSheet(); result.SheetAvailability == LibSheetAvailability.SheetAvailable; result = sheetSession.GetNextSheet())
                {
                    var rendering = flattener.Flatten(result.Sheet);
                    sheets.Add(rendering);
                    spreadConvertor.Add(rendering, result.Sheet);
                }
                // Finish lets the last leaf's second page form a spread of its own before the
                // spreads are drained.
                spreadConvertor.Finish();
                for (var spread = spreadConvertor.Get(); spread != null; spread = spreadConvertor.Get())
                {
                    spreads.Add(spread.Spread);
                }
            }

            // No page images are at hand: pages and bars show as framed placeholders with their
            // names, staples as plain bars.
            var staple = "data:image/svg+xml;base64," + Convert.ToBase64String(Encoding.UTF8.GetBytes(
                "<svg xmlns='http://www.w3.org/2000/svg' viewBox='0 0 12 2' preserveAspectRatio='none'><rect width='12' height='2'/></svg>"));
            // Static switches on the renderer class, so they hold for every render below.
            Renderer.ShowPageMark = true;
            Renderer.ShowBars = true;
            // Both stitch mark references resolve to the same bar image given as a data URL; page
            // numbers use a 12-size sans-serif font.
            var mapping = new ContentMapping
            {
                IdToUrlMap = new Dictionary<string, string> { { "markref:stitch_front", staple }, { "markref:stitch_back", staple } },
                PageNumberFontName = "sans-serif",
                PageNumberFontSize = 12
            };
            // The same 10 mm goes into both spacing arguments for sheets and into the single one
            // for spreads, in both rendering and the size calculation.
            var separation = new Length(10, LengthUnit.MM);
            var renderer = new Renderer(new SVGWriter());
            for (var i = 0; i < sheets.Count; i++)
            {
                // Files are numbered from 1, in the order the sheets were handed out.
                Save(renderer.Render(sheets[i], mapping, separation, separation), Path.Combine(folder, $"sheet-{i + 1}.svg"));
            }
            for (var i = 0; i < spreads.Count; i++)
            {
                Save(renderer.Render(spreads[i], mapping, separation), Path.Combine(folder, $"spread-{i + 1}.svg"));
            }
            // Largest width and height over all renderings, reported in millimetres.
            var sheetMax = renderer.CalculateMaxSvgWidthAndHeight(sheets, separation, separation).Convert(LengthUnit.MM);
            var spreadMax = renderer.CalculateMaxSvgWidthAndHeight(spreads, separation).Convert(LengthUnit.MM);
            Console.WriteLine($"Wrote {sheets.Count} sheets and {spreads.Count} spreads to {folder}");
            Console.WriteLine($"Largest SVG: sheets {sheetMax}, spreads {spreadMax}");
        }

        private static void Save(Stream svg, string path)
        {
            // File.Create overwrites an existing file with the same name.
            using (var file = File.Create(path))
            {
                svg.CopyTo(file);
            }
        }
    }
}
