/*
 * Renders sheets and spreads built by the library's own sheet session to SVG, then checks the
 * parsed XML for sizes, image references, lines, circles, gradient stops and transforms. Sheets
 * drives the session as a deliverset would: open, add pages with ids counted from 1, close, then
 * flatten every sheet GetNextSheet returns until its Sheet is null. Flatten keeps only the
 * renderings. SpreadsRenderTheirLeaves feeds the pairs to SheetToSpreadConvertor, whose calls run
 * Start, then Add and Get per sheet, then Finish and a last Get.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Ixvera.Ctlrsvc.Sheela.Lib;
using Ixvera.Ctlrsvc.Sheela.Lib.Values;
using Ixvera.Ctlrsvc.Sheela.RenderValues;
using Ixvera.Ctlrsvc.Sheela.Server;
using Ixvera.Ctlrsvc.Sheela.SVGRenderer;
using Xunit;
using static System.FormattableString;
using Sheelai = Ixvera.IFace.Sheelai;

namespace Sheela.Tests
{
    /// <summary>
    /// The SVG renderer on the library's own sheets and spreads, taken as the server's deliversets
    /// take them.
    /// </summary>
    public class SvgTests
    {
        private static readonly XNamespace Svg = "http://www.w3.org/2000/svg";
        private static readonly XNamespace XLink = "http://www.w3.org/1999/xlink";
        /// <summary>
        /// Gap used for both separation arguments to Render and CalculateMaxSvgWidthAndHeight.
        /// </summary>
        private static readonly Length Separation = new Length(10, LengthUnit.MM);

        [Fact]
        public void BookletSheetRendersItsPagesAndMarks()
        {
            var settings = Jobs.Booklet();
            settings.Trimming = new Sheelai.Trimming { Marks = true, TrimSize = new Sheelai.TrimSize { Width = 200, Height = 287 } };
            var page = Jobs.Page(Jobs.Content(), Jobs.A3(), Sheelai.MediaFeedEdge.Long);
            page.Punching = new Sheelai.Punching { Position = Sheelai.FinishingPosition.Left, Type = Sheelai.PunchType.Round4Hole };
            // Four booklet pages on long-fed A3 fit one sheet.
            var sheet = Flatten(settings, page, page, page, page).Single();

            var svg = XDocument.Load(new Renderer(new SVGWriter()).Render(sheet, Mapping(), Separation, Separation));

            // 850 = two 420-wide faces plus 10.
            Assert.Equal(Jobs.Pt(850), Width(svg), 0.01);
            Assert.Equal(new[] { 1, 2, 3, 4 }.Select(id => "pageref:pageid-" + id), Images(svg).OrderBy(h => h));
            var lines = svg.Descendants(Svg + "line").ToList();
            Assert.Equal(32, lines.Count(l => (string)l.Attribute("stroke") == "black"));
            Assert.Single(lines, l => (string)l.Attribute("stroke-dasharray") == "6,2,2,2,2,2");
            Assert.Single(lines, l => (string)l.Attribute("stroke-dasharray") == "6,4");
            // Eight circles: four round holes on each of the two faces.
            Assert.Equal(8, svg.Descendants(Svg + "circle").Count());
            // The fold gradients fade their white ends out and keep the white stop-color.
            Assert.Equal(2, svg.Descendants(Svg + "stop").Count(s => (string)s.Attribute("style") == "stop-color:#FFFFFF;stop-opacity:0"));
            // The back face sits one face width plus the separation to the right, mirrored.
            var back = (string)svg.Root.Elements(Svg + "g").ElementAt(1).Element(Svg + "g").Attribute("transform");
            // The back face is translated to (430, 10), and matrix(-1,0,0,1,420,0) mirrors it in x
            // within its 420 width.
            Assert.StartsWith(Invariant($"translate({Jobs.Pt(430):F3},{Jobs.Pt(10):F3}) matrix(-1,0,0,1,{Jobs.Pt(420):F3},0)"), back);
        }

        [Fact]
        public void SpreadsRenderTheirLeaves()
        {
            var page = Jobs.Page(Jobs.Content());
            var convertor = new SheetToSpreadConvertor();
            // Start must come before Add; after the last sheet, Finish lets Get return the final,
            // half-filled spread.
            convertor.Start();
            var spreads = new List<SpreadRendering>();
            // Four duplex A4 pages give two sheets, so the loop yields spreads "1" and "2 3", and
            // Finish yields "4".
            foreach (var (rendering, sheet) in Sheets(new Sheelai.DeliversetSettings(), page, page, page, page))
            {
                convertor.Add(rendering, sheet);
                spreads.Add(convertor.Get().Spread);
            }
            convertor.Finish();
            spreads.Add(convertor.Get().Spread);
            var renderer = new Renderer(new SVGWriter());

            var svgs = spreads.Select(s => XDocument.Load(renderer.Render(s, Mapping(), Separation))).ToList();

            Assert.Equal(new[] { "pageref:pageid-1", "pageref:pageid-2 pageref:pageid-3", "pageref:pageid-4" }, svgs.Select(s => string.Join(" ", Images(s))));
            // Two 210-wide leaves side by side give a width of 420.
            Assert.Equal(Jobs.Pt(420), Width(svgs[1]), 0.01);
            // The second leaf is moved right by the first leaf's width.
            Assert.Equal(new[] { "translate(0.000,0.000)", Invariant($"translate({Jobs.Pt(210):F3},0.000)") },
                svgs[1].Root.Elements(Svg + "g").Select(g => (string)g.Attribute("transform")));
            // A spread with neither leaf renders two empty halves.
            var empty = XDocument.Load(renderer.Render(new SpreadRendering(), Mapping(), Separation));
            Assert.Equal(2, empty.Root.Elements(Svg + "g").Count());
            Assert.Empty(Images(empty));
        }

        [Fact]
        public void LargestSvgSizeIsTakenOverAllSheets()
        {
            var wide = Flatten(new Sheelai.DeliversetSettings(), Jobs.Page(Jobs.Content(), Jobs.A3(), Sheelai.MediaFeedEdge.Long)).Single();
            var tall = Flatten(new Sheelai.DeliversetSettings(), Jobs.Page(Jobs.Content(), Jobs.A3())).Single();

            // The size is the largest over all sheets: long feed gives the 2 · 420 + 10 width,
            // short feed the 420 + 10 height.
            var size = new Renderer(new SVGWriter()).CalculateMaxSvgWidthAndHeight(new List<SheetRendering> { wide, tall }, Separation, Separation);

            Assert.Equal(2 * 420 + 10, size.Width.As(LengthUnit.MM), 0.001);
            Assert.Equal(420 + 10, size.Height.As(LengthUnit.MM), 0.001);
        }

        private static ContentMapping Mapping()
        {
            // The empty id map leaves image hrefs in the "pageref:pageid-N" form the assertions
            // expect.
            return new ContentMapping { IdToUrlMap = new Dictionary<string, string>(), PageNumberFontName = "sans-serif", PageNumberFontSize = 12 };
        }

        private static double Width(XDocument svg)
        {
            // The width attribute is parsed with the invariant culture, since SVG numbers use '.'
            // as the decimal separator.
            return double.Parse(svg.Root.Attribute("width").Value, CultureInfo.InvariantCulture);
        }

        private static IEnumerable<string> Images(XDocument svg)
        {
            return svg.Descendants(Svg + "image").Select(i => (string)i.Attribute(XLink + "href"));
        }

        private static List<SheetRendering> Flatten(Sheelai.DeliversetSettings settings, params Sheelai.PdlPageSettings[] pages)
        {
            return Sheets(settings, pages).Select(s => s.Rendering).ToList();
        }

        /// <summary>
        /// The sheets of one deliverset from the library's sheet session, flattened.
        /// </summary>
        private static List<(SheetRendering Rendering, Ixvera.Ctlrsvc.Sheela.Lib.Objects.Sheet Sheet)> Sheets(Sheelai.DeliversetSettings settings, params Sheelai.PdlPageSettings[] pages)
        {
            var factory = Jobs.Factory();
            var converter = new SheelaTypeConverter();
            var session = factory.CreateSheetSession();
            // Deliverset and job settings are converted to library types, and each page is given
            // its 1-based id as it is added.
            session.OpenDeliverset(true, converter.ToSheelaLib(settings), converter.ToSheelaLib(new Sheelai.JobSettings()));
            for (var i = 0; i < pages.Length; i++)
            {
                session.AddPdlPage(converter.ToSheelaLib(pages[i], i + 1));
            }
            session.CloseDeliverset(true);
            var flattener = Flattener.CreateInstance(factory.SystemConfiguration);
            var sheets = new List<(SheetRendering, Ixvera.Ctlrsvc.Sheela.Lib.Objects.Sheet)>();
            // Stops at the first result with a null Sheet; each sheet is flattened and kept with
            // its source sheet for the spread convertor.
            for (var result = session.GetNextSheet(); result.Sheet != null; result = session.GetNextSheet())
            {
                sheets.Add((flattener.Flatten(result.Sheet), result.Sheet));
            }
            return sheets;
        }
    }
}
