/*
 * Builds job settings and drives deliversets the way a client does, for the tests in this
 * assembly. Factory flips the static flag on SystemConfigConnector around one configuration fetch,
 * and Session wraps the result in a ServerSession on the shared ActiveObject. Print feeds pages
 * one at a time and drains Sheets after each page and after the last close. Pages, PdlPage and
 * Centre turn the sheets that come back into strings and coordinates for assertions. Test
 * parallelisation is off for the assembly, so two tests never change the static flag at the same
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Ixvera.Ctlrsvc.Sheela.Lib;
using Ixvera.Ctlrsvc.Sheela.Server;
using Ixvera.IFace.AO;
using Ixvera.IFace.Sheelai;
using Ixvera.IFace.Systemconfig;
using Xunit;
using IServerSession = Ixvera.IFace.Sheelai.IServerSession;
using ValueType = Ixvera.IFace.Sheelai.ValueType;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sheela.Tests
{
    /// <summary>
    /// Builds the interface's job settings as a client sends them, and runs deliversets the way a
    /// client does.
    /// </summary>
    internal static class Jobs
    {
        /// <summary>
        /// Created once and shared by every session Session builds, so all of them queue on the
        /// same thread.
        /// </summary>
        internal static readonly IActiveObject ActiveObject = ActiveObjectFactory.CreateActiveObject();

        /// <summary>
        /// Portrait A4 in millimetres, width before height.
        /// </summary>
        internal static MediaDescription A4(string name = "A4 White", string color = "White")
        {
            return Media(name, color, 210, 297);
        }

        internal static MediaDescription A3(string name = "A3 White", string color = "White")
        {
            return Media(name, color, 297, 420);
        }

        /// <summary>
        /// Every medium built here is "Plain" at weight 80, so tests that need other values change
        /// the returned object.
        /// </summary>
        internal static MediaDescription Media(string name, string color, double width, double height)
        {
            return new MediaDescription
            {
                Name = name,
                Description = "Plain",
                Color = color,
                Size = new Size { Width = width, Height = height },
                Weight = 80
            };
        }

        /// <summary>
        /// MediaBox runs from the origin to (width, height), so it always matches ContentSize;
        /// content is centred on both axes.
        /// </summary>
        internal static ContentParameters Content(Plexity plexity = Plexity.Duplex, RequiredLeafSide side = RequiredLeafSide.Any,
            double width = 210, double height = 297, BindingEdge binding = BindingEdge.Left)
        {
            return new ContentParameters
            {
                MediaBox = new Rectangle { LowerLeft = new Point(), UpperRight = new Point { X = width, Y = height } },
                ContentSize = new Size { Width = width, Height = height },
                Plexity = plexity,
                RequiredLeafSide = side,
                BindingEdge = binding,
                Alignment = new Alignment { Horizontal = AlignmentHorizontal.Center, Vertical = AlignmentVertical.Center }
            };
        }

        internal static PdlPageSettings Page(ContentParameters content, MediaDescription media = null, MediaFeedEdge feed = MediaFeedEdge.Short)
        {
            // A null media falls back to A4 White each call, so callers never share one
            // MediaDescription instance.
            return new PdlPageSettings { ContentParameters = content, MediaDescription = media ?? A4(), MediaFeedEdge = feed };
        }

        internal static DeliversetSettings Booklet()
        {
            return new DeliversetSettings { LayoutBooklet = BookletLayout.UnusedCoverSpotLeftFirstPage };
        }

        /// <summary>
        /// The system configuration as the server reads it at registration, with the given answer
        /// for duplex printing on tab media.
        /// </summary>
        internal static SessionFactory Factory(bool duplexOnTab = false)
        {
            // The old value is restored in the finally block, even if Fetch throws, so the flag
            // only holds while Fetch reads the configuration.
            var previous = SystemConfigConnector.DuplexTabPrintingSupported;
            SystemConfigConnector.DuplexTabPrintingSupported = duplexOnTab;
            var connection = SystemConfigConnector.Connect();
            try
            {
                return new SessionFactory(new SystemConfiguration().Fetch(connection));
            }
            finally
            {
                SystemConfigConnector.Disconnect(connection);
                SystemConfigConnector.DuplexTabPrintingSupported = previous;
            }
        }

        internal static ServerSession Session(bool duplexOnTab = false)
        {
            // Uses the shared static ActiveObject, not a fresh one per session.
            return new ServerSession(Factory(duplexOnTab), new NoMediaLookup(), ActiveObject);
        }

        /// <summary>
        /// The sheets that are ready now; at most 50, so a session that never runs dry fails
        /// instead of hanging.
        /// </summary>
        internal static List<Sheet> Sheets(IDeliverset deliverset)
        {
            var sheets = new List<Sheet>();
            // The condition fetches a result before it checks the count, so at 50 sheets one more
            // GetNextSheet is made and its sheet is dropped. Any result that is not Ready, either
            // NotEnoughData or NotAvailable, also ends the loop.
            for (var result = deliverset.GetNextSheet(); result.SheetAvailability == SheetAvailability.Ready && sheets.Count < 50; result = deliverset.GetNextSheet())
            {
                sheets.Add(result.Sheet);
            }
            return sheets;
        }

        /// <summary>
        /// One deliverset as the whole job: pages numbered from 1, closed as the last set.
        /// </summary>
        internal static List<Sheet> Print(DeliversetSettings settings, params PdlPageSettings[] pages)
        {
            return Print(Session(), new JobSettings(), settings, pages);
        }

        internal static List<Sheet> Print(IServerSession session, JobSettings jobSettings, DeliversetSettings settings, params PdlPageSettings[] pages)
        {
            // Every job opened here gets id 1.
            var deliverset = session.OpenJobForPrinting(1, jobSettings).OpenDeliverset(settings);
            var sheets = new List<Sheet>();
            // Page ids are the array position plus one, and the sheets are drained after each
            // page, so the list keeps the order in which sheets become ready.
            for (var i = 0; i < pages.Length; i++)
            {
                deliverset.AddPdlPage(pages[i], i + 1);
                sheets.AddRange(Sheets(deliverset));
            }
            // Closing as the last set of the job lets the remaining sheets come out, so they are
            // drained once more.
            deliverset.CloseDeliverset(true);
            sheets.AddRange(Sheets(deliverset));
            return sheets;
        }

        /// <summary>
        /// The page ids on a face in cell order, or "-" for a blank face.
        /// </summary>
        internal static string Pages(Imposition face)
        {
            // Ids keep the order of the render instructions; a null PdlPageId turns into an empty
            // string, not "-".
            var ids = face.RenderInstructions.Where(i => i.Type == ValueType.PdlPage).Select(i => i.PdlPageId.ToString()).ToList();
            return ids.Any() ? string.Join(" ", ids) : "-";
        }

        internal static string Pages(Sheet sheet)
        {
            // A simplex sheet carrying page 1 reads "1|-".
            return Pages(sheet.Front) + "|" + Pages(sheet.Back);
        }

        internal static RenderInstruction PdlPage(Imposition face, int id)
        {
            // Single throws when the page is missing from the face or placed more than once.
            return face.RenderInstructions.Single(i => i.Type == ValueType.PdlPage && i.PdlPageId == id);
        }

        /// <summary>
        /// Where the centre of a placed page lands on the sheet, in points.
        /// </summary>
        internal static double[] Centre(RenderInstruction page)
        {
            // The matrix maps (x, y) to (A·x + C·y + Tx, B·x + D·y + Ty). For an unscaled,
            // unrotated A4 page with Tx = Ty = 0, the centre is (297.638, 420.945) pt.
            var t = page.Transformation;
            var x = Pt(page.Size.Width) / 2;
            var y = Pt(page.Size.Height) / 2;
            return new[] { t.A * x + t.C * y + t.Tx, t.B * x + t.D * y + t.Ty };
        }

        internal static double Pt(double millimetres)
        {
            // 25.4 mm make 72 pt, so 210 mm gives 595.276 pt.
            return millimetres * 72 / 25.4;
        }

        internal static void Wait(ManualResetEventSlim signal, string what)
        {
            // A missed signal fails the test after 20 seconds instead of blocking the run.
            Assert.True(signal.Wait(TimeSpan.FromSeconds(20)), "timed out waiting for " + what);
        }

        /// <summary>
        /// Runs the function on the active object's thread and waits for its result.
        /// </summary>
        internal static T OnActiveObject<T>(IActiveObject activeObject, Func<T> function)
        {
            var done = new ManualResetEventSlim();
            T result = default(T);
            Exception error = null;
            // done is set whether or not the function throws, so a failure shows up as its
            // exception and not as a timeout.
            activeObject.Schedule(() =>
            {
                try
                {
                    result = function();
                }
                catch (Exception e)
                {
                    error = e;
                }
                done.Set();
            });
            Wait(done, "the active object");
            // The exception is thrown again on the test thread, wrapped in AggregateException, so
            // a caller testing for a specific type has to unwrap it.
            if (error != null)
            {
                throw new AggregateException(error);
            }
            return result;
        }
    }
}
