/*
 * Checks how the deliverset pairs leaf faces into spreads, polled through GetNextSpread in the
 * same way sheets are polled. Spreads are gathered by Spreads and written as "first|second": each
 * side lists the pages on that leaf face with its imposition index, or '-' when the side is empty.
 * PagesOn finds a leaf face's pages by mapping the leaf's box onto the sheet through CtmToSheet,
 * then keeping the PDL pages whose centres fall inside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixvera.IFace.Sheelai;
using Xunit;
using ValueType = Ixvera.IFace.Sheelai.ValueType;

namespace Sheela.Tests
{
    public class SpreadTests
    {
        [Fact]
        public void FourDuplexPagesBoundLeftGiveReadingSpreads()
        {
            var tab = Jobs.A4("A4 Tab");
            tab.Tab = MediaTab.OnTab;
            tab.CycleLength = 5;
            // The session is opened with duplex on tab allowed, so the four tab pages fill two
            // duplex sheets.
            var deliverset = Jobs.Session(true).OpenJobForPrinting(1, new JobSettings()).OpenDeliverset(new DeliversetSettings());
            var page = Jobs.Page(Jobs.Content(), tab);
            var spreads = new List<Spread>();

            deliverset.AddPdlPage(page, 1);
            // One page is not enough for a spread.
            Assert.Equal(SpreadAvailability.NotEnoughData, deliverset.GetNextSpread().SpreadAvailability);
            for (var id = 2; id <= 4; id++)
            {
                deliverset.AddPdlPage(page, id);
                spreads.AddRange(Spreads(deliverset));
            }
            // With left binding, page 1 stands alone on the right ("-|1"), so pages 2 and 3 can
            // form a spread before close.
            Assert.Equal(2, spreads.Count);
            deliverset.CloseDeliverset(true);
            spreads.AddRange(Spreads(deliverset));

            Assert.Equal(SpreadAvailability.NotAvailable, deliverset.GetNextSpread().SpreadAvailability);
            // Page 4 is released only at close. The imposition indices run 0..3 across the leaf
            // faces.
            Assert.Equal(new[] { "-|1@0", "2@1|3@2", "4@3|-" }, spreads.Select(Describe));
            Assert.All(spreads, s => Assert.Equal(SpreadPositioning.LeftRight, s.Positioning));
            // Each leaf keeps its own sheet's tab position.
            Assert.All(spreads.SelectMany(s => new[] { s.FirstLeafFace, s.SecondLeafFace }).Where(f => f != null),
                f => Assert.Equal(f.Leaf.Sheet.SheetShapePath, f.Leaf.LeafShapePath));
        }

        [Fact]
        public void BookletSpreadsComeFromTheFoldedLeavesAfterClose()
        {
            var deliverset = Jobs.Session().OpenJobForPrinting(1, new JobSettings()).OpenDeliverset(Jobs.Booklet());
            var page = Jobs.Page(Jobs.Content(), Jobs.A3(), MediaFeedEdge.Long);
            // Booklet sheets are held until close, so no spread is ready before it.
            for (var id = 1; id <= 8; id++)
            {
                deliverset.AddPdlPage(page, id);
                Assert.Equal(SpreadAvailability.NotEnoughData, deliverset.GetNextSpread().SpreadAvailability);
            }
            deliverset.CloseDeliverset(true);

            var spreads = Spreads(deliverset);

            // The folded leaves pair up in reading order, with page 1 and page 8 each alone.
            Assert.Equal(new[] { "-|1", "2|3", "4|5", "6|7", "8|-" }, spreads.Select(s => $"{PagesOn(s.FirstLeafFace)}|{PagesOn(s.SecondLeafFace)}"));
        }

        [Theory]
        [InlineData(BindingEdge.Right, false, SpreadPositioning.RightLeft)]
        [InlineData(BindingEdge.Top, false, SpreadPositioning.TopBottom)]
        [InlineData(BindingEdge.Bottom, true, SpreadPositioning.BottomTop)]
        public void BindingEdgePositionsTheSpreads(BindingEdge binding, bool perfectBound, SpreadPositioning positioning)
        {
            // PerfectBound is expected to come back as SpreadsSeparated, and the binding edge
            // decides the positioning.
            var deliverset = Jobs.Session().OpenJobForPrinting(1, new JobSettings()).OpenDeliverset(new DeliversetSettings { PerfectBound = perfectBound });
            var page = Jobs.Page(Jobs.Content(binding: binding));
            deliverset.AddPdlPage(page, 1);
            deliverset.AddPdlPage(page, 2);
            deliverset.CloseDeliverset(true);

            var spreads = Spreads(deliverset);

            Assert.Equal(new[] { "-|1@0", "2@1|-" }, spreads.Select(Describe));
            Assert.All(spreads, s => Assert.Equal(positioning, s.Positioning));
            Assert.All(spreads, s => Assert.Equal(perfectBound, s.SpreadsSeparated));
        }

        /// <summary>
        /// Collects spreads while they are Ready. The cap of 50 ends the loop even if the
        /// deliverset keeps reporting Ready.
        /// </summary>
        private static List<Spread> Spreads(IDeliverset deliverset)
        {
            var spreads = new List<Spread>();
            for (var result = deliverset.GetNextSpread(); result.SpreadAvailability == SpreadAvailability.Ready && spreads.Count < 50; result = deliverset.GetNextSpread())
            {
                spreads.Add(result.Spread);
            }
            return spreads;
        }

        private static string Describe(Spread spread)
        {
            return Describe(spread.FirstLeafFace) + "|" + Describe(spread.SecondLeafFace);
        }

        private static string Describe(LeafFace leafFace)
        {
            return leafFace == null ? "-" : $"{PagesOn(leafFace)}@{leafFace.ImpositionIndex}";
        }

        /// <summary>
        /// The pages of the leaf's sheet face whose centre lies on the leaf.
        /// </summary>
        private static string PagesOn(LeafFace leafFace)
        {
            // The leaf's corners (0,0) and (Width,Height) are mapped through CtmToSheet. A page
            // counts when its centre lies strictly between the mapped corners on both axes, and
            // min/max allow for mirrored or turned leaves. No match gives "blank".
            if (leafFace == null)
            {
                return "-";
            }
            var leaf = leafFace.Leaf;
            var origin = Apply(leaf.CtmToSheet, 0, 0);
            var corner = Apply(leaf.CtmToSheet, Jobs.Pt(leaf.Size.Width), Jobs.Pt(leaf.Size.Height));
            var pages = leaf.Sheet.Front.RenderInstructions.Where(i => i.Type == ValueType.PdlPage).Where(i =>
            {
                var centre = Apply(i.Transformation, Jobs.Pt(i.Size.Width) / 2, Jobs.Pt(i.Size.Height) / 2);
                return Enumerable.Range(0, 2).All(axis => Math.Min(origin[axis], corner[axis]) < centre[axis] && centre[axis] < Math.Max(origin[axis], corner[axis]));
            }).Select(i => i.PdlPageId.ToString()).ToList();
            return pages.Any() ? string.Join(" ", pages) : "blank";
        }

        /// <summary>
        /// Applies the affine matrix to (x, y): x' = A·x + C·y + Tx and y' = B·x + D·y + Ty.
        /// </summary>
        private static double[] Apply(Transformation t, double x, double y)
        {
            return new[] { t.A * x + t.C * y + t.Tx, t.B * x + t.D * y + t.Ty };
        }
    }
}
