/*
 * Turns a fold style into fold lines on a sheet. ApplyToSEF places every line at y zero pointing
 * Topwards, at a fraction of the sheet width taken from the size divided by 2, 3 or 4, and marks
 * each line as a mountain or valley fold. ApplyTo either returns those lines directly or, for SEF
 * feeding, computes them on the swapped size and turns each one into a Rightwards line. The
 * FoldLine, ValleyFold and MountainFold helpers only build the line objects.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    using System;
    using System.Linq;

    using Ixvera.Ctlrsvc.Sheela.Server;

    public class FoldCatalog
    {
        /// <summary>
        /// Returns a new V fold printed outside on each read.
        /// </summary>
        public static Folding BookletFold => new Folding(FoldType.VFold, FoldPrintSide.Outside);

        /// <summary>
        /// Each line at x on the swapped sheet becomes a Rightwards line starting at x zero and y =
        /// Height − x, keeping its fold direction; e.g. a V fold at x 148.5 on a sheet of height
        /// 297 lands at y 148.5. Any other feed edge uses ApplyToSEF's lines on the unswapped size.
        /// </summary>
        public static FoldLine[] ApplyTo(Folding folding, Size sheetSize, MediaFeedEdge feedEdge = MediaFeedEdge.SEF)
        {
            if (feedEdge == MediaFeedEdge.SEF)
            {
                return ApplyToSEF(folding, sheetSize.Swapped()).Select(f => new FoldLine(new Point(Length.ZeroPT, sheetSize.Height - f.Point.X), Direction.Rightwards, f.FoldDirection)).ToArray();
            }

            return ApplyToSEF(folding, sheetSize);
        }

        private static FoldLine[] ApplyToSEF(Folding folding, Size sheetSize)
        {
            // One mountain fold at the midpoint, whatever the print side.
            if (folding.Type == FoldType.VFold)
            {
                var midPoint = (sheetSize / 2).AsPoint();
                return new[] { MountainFold(midPoint.X, Length.ZeroPT, Direction.Topwards) };
            }

            // Both folds, at one and two thirds of the width, share one direction: mountain when
            // printed outside, valley otherwise; for width 600 they sit at 200 and 400.
            if (folding.Type == FoldType.TriFoldIn)
            {
                var foldDirection = folding.FoldPrintSide == FoldPrintSide.Outside ? FoldDirection.Mountain : FoldDirection.Valley;
                var thirdPoint = (sheetSize / 3).AsPoint();
                return new[]
                {
                    FoldLine(thirdPoint.X, Length.ZeroPT, Direction.Topwards, foldDirection),
                    FoldLine(thirdPoint.X * 2, Length.ZeroPT, Direction.Topwards, foldDirection),
                };
            }

            // A valley fold at one third and a mountain fold at two thirds, e.g. 200 and 400 for
            // width 600.
            if (folding.Type == FoldType.TriFoldOut)
            {
                var thirdPoint = (sheetSize / 3).AsPoint();
                return new[]
                {
                    ValleyFold(thirdPoint.X, Length.ZeroPT, Direction.Topwards),
                    MountainFold(thirdPoint.X * 2, Length.ZeroPT, Direction.Topwards),
                };
            }

            // Width 600 gives valley folds at 150 and 300 and a mountain fold at 450; GateFold
            // below yields the same three lines.
            if (folding.Type == FoldType.ParallelFold)
            {
                var quarterPoint = (sheetSize / 4).AsPoint();

                return new[]
                {
                    ValleyFold(quarterPoint.X, Length.ZeroPT, Direction.Topwards),
                    ValleyFold(quarterPoint.X * 2, Length.ZeroPT, Direction.Topwards),
                    MountainFold(quarterPoint.X * 3, Length.ZeroPT, Direction.Topwards)
                };
            }

            if (folding.Type == FoldType.GateFold)
            {
                var quarterPoint = (sheetSize / 4).AsPoint();
                return new[]
                {
                    ValleyFold(quarterPoint.X, Length.ZeroPT, Direction.Topwards),
                    ValleyFold(quarterPoint.X * 2, Length.ZeroPT, Direction.Topwards),
                    MountainFold(quarterPoint.X * 3, Length.ZeroPT, Direction.Topwards)
                };
            }

            // Only the outer quarter lines, both valley folds, e.g. 150 and 450 for width 600.
            if (folding.Type == FoldType.SimpleGateFold)
            {
                var quarterPoint = (sheetSize / 4).AsPoint();
                return new[]
                {
                    ValleyFold(quarterPoint.X, Length.ZeroPT, Direction.Topwards),
                    ValleyFold(quarterPoint.X * 3, Length.ZeroPT, Direction.Topwards),
                };
            }

            // A valley fold at half width and a mountain fold at three quarters, e.g. 300 and 450
            // for width 600.
            if (folding.Type == FoldType.ZFoldLargeSheetsOnly)
            {
                var midPoint = (sheetSize / 2).AsPoint();
                var quarterPoint = (sheetSize / 4).AsPoint();
                return new[]
                {
                    ValleyFold(midPoint.X, Length.ZeroPT, Direction.Topwards),
                    MountainFold(midPoint.X + quarterPoint.X, Length.ZeroPT, Direction.Topwards)
                };
            }

            // Any fold type not handled above throws NotSupportedException.
            throw new NotSupportedException($"FoldType ${folding.Type}");
        }

        private static FoldLine FoldLine(Length x, Length y, Direction lineDirection, FoldDirection foldDirection)
        {
            return new FoldLine(new ParLine(new Point(x, y), lineDirection), foldDirection);
        }

        private static FoldLine ValleyFold(Length x, Length y, Direction lineDirection)
        {
            return FoldLine(x, y, lineDirection, FoldDirection.Valley);
        }

        private static FoldLine MountainFold(Length x, Length y, Direction lineDirection)
        {
            return FoldLine(x, y, lineDirection, FoldDirection.Mountain);
        }
    }
}
