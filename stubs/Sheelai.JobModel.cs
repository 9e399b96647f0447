// Stand-in for the controller's IPC interface of the Sheela service (Ixvera.IFace.Sheelai): the
// data a client sends in (job model, job, deliverset and page settings, media) and the geometry
// types. Lengths are in millimetres. Each Has... flag tells whether its field is present.
using System;
using System.Collections.Generic;

namespace Ixvera.IFace.Sheelai
{
    /// <summary>
    /// A whole job for a preview: the deliversets refer to the unique settings by index.
    /// </summary>
    public class JobModel
    {
        public int JobId { get; set; }
        public JobSettings JobSettings { get; set; }
        public List<DeliversetDescription> Deliversets { get; set; } = new List<DeliversetDescription>();
        public List<DeliversetSettings> UniqueDeliversetSettings { get; set; } = new List<DeliversetSettings>();
        public List<PdlPageSettings> UniquePdlPageSettings { get; set; } = new List<PdlPageSettings>();
    }

    /// <summary>
    /// One deliverset of a job model: its settings and its pages, in order.
    /// </summary>
    public class DeliversetDescription
    {
        public int DeliversetSettingsIndex { get; set; }
        public List<PdlPages> PdlPagesList { get; set; } = new List<PdlPages>();
    }

    /// <summary>
    /// A run of pages that share one page settings entry.
    /// </summary>
    public class PdlPages
    {
        public int PdlPageSettingsIndex { get; set; }
        public List<int> PdlPageIds { get; set; } = new List<int>();
    }

    public class JobSettings
    {
        public Cover FrontCover { get; set; }
        public Cover BackCover { get; set; }
        public bool HasFrontCover => FrontCover != null;
        public bool HasBackCover => BackCover != null;
    }

    public class Cover
    {
        public CoverPlexity CoverPlexity { get; set; }
        public MediaDescription CoverMedia { get; set; }
    }

    public enum CoverPlexity
    {
        Simplex,
        DuplexLeft,
        DuplexRight,
        Duplex2Up
    }

    public class DeliversetSettings
    {
        public MultipleUp LayoutMultipleUp { get; set; }
        public BookletLayout? LayoutBooklet { get; set; }
        public SameUp LayoutSameUp { get; set; }
        public Stapling Stapling { get; set; }
        public Trimming Trimming { get; set; }
        public BarParameters ColorBar { get; set; }
        public BarParameters InfoBar { get; set; }
        public Folding MultiFolding { get; set; }
        public bool PerfectBound { get; set; }
        public PageNumberParameters PageNumbers { get; set; }
        public bool HasInfoBar => InfoBar != null;
        public bool HasColorBar => ColorBar != null;
        public bool HasPageNumbers => PageNumbers != null;
    }

    public class PdlPageSettings
    {
        public ContentParameters ContentParameters { get; set; }
        public ContentOrientation ContentOrientation { get; set; }
        public bool FirstPageOfLeaf { get; set; }
        public bool LastPageOfLeaf { get; set; }
        public MediaDescription MediaDescription { get; set; }
        public MediaFeedEdge MediaFeedEdge { get; set; }
        public bool Rotate180 { get; set; }
        public Point FrontPageOffset { get; set; }
        public Point BackPageOffset { get; set; }
        public Point FrontImpositionOffset { get; set; }
        public Point BackImpositionOffset { get; set; }
        public Punching Punching { get; set; }
        public Folding Folding { get; set; }
        public bool HasContentParameters => ContentParameters != null;
        public bool HasFrontPageOffset => FrontPageOffset != null;
        public bool HasBackPageOffset => BackPageOffset != null;
        public bool HasFrontImpositionOffset => FrontImpositionOffset != null;
        public bool HasBackImpositionOffset => BackImpositionOffset != null;
    }

    public class ContentParameters
    {
        public Rectangle MediaBox { get; set; }
        public Rectangle TrimBox { get; set; }
        public Rectangle BleedBox { get; set; }
        public Size ContentSize { get; set; }
        public LeafEdge LeafEdge { get; set; }
        public BindingEdge BindingEdge { get; set; }
        public Plexity Plexity { get; set; }
        public RequiredLeafSide RequiredLeafSide { get; set; }
        public Alignment Alignment { get; set; }
        public Zooming ZoomFactor { get; set; }
        public Margins MarginErase { get; set; }
        public bool HasTrimBox => TrimBox != null;
        public bool HasBleedBox => BleedBox != null;
        public bool HasZoomFactor => ZoomFactor != null;
        public bool HasMarginErase => MarginErase != null;
    }

    /// <summary>
    /// Margins to erase from each edge of the content.
    /// </summary>
    public class Margins
    {
        public double Left { get; set; }
        public double Bottom { get; set; }
        public double Right { get; set; }
        public double Top { get; set; }
    }

    /// <summary>
    /// ZoomFactor is in thousandths (1000 = 100 %); AutomaticZoom fits the content and ignores it.
    /// </summary>
    public class Zooming
    {
        public bool AutomaticZoom { get; set; }
        public int ZoomFactor { get; set; }
    }

    public enum ContentOrientation
    {
        Portrait,
        Landscape
    }

    public enum LeafEdge
    {
        Left,
        Right,
        Top,
        Bottom
    }

    public enum BindingEdge
    {
        Left,
        Right,
        Top,
        Bottom
    }

    public enum Plexity
    {
        Duplex,
        Simplex
    }

    public enum RequiredLeafSide
    {
        Any,
        FrontOnly,
        BackOnly
    }

    public class Punching
    {
        public FinishingPosition Position { get; set; }
        public PunchType Type { get; set; }
    }

    public enum PunchType
    {
        Round2Hole,
        Round4Hole,
        Round14Hole,
        Round16Hole
    }

    public class Stapling
    {
        public FinishingPosition Position { get; set; }
        public int StapleAmount { get; set; }
    }

    public enum FinishingPosition
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        Left,
        Right,
        CenterH,
        Top,
        Bottom
    }

    public class PageNumberParameters
    {
        public int? StartingPageNumber { get; set; }
        public Alignment Alignment { get; set; }
        public bool HasStartingPageNumber => StartingPageNumber.HasValue;
    }

    public class Alignment
    {
        public AlignmentHorizontal Horizontal { get; set; }
        public AlignmentVertical Vertical { get; set; }
    }

    public enum AlignmentHorizontal
    {
        Left,
        Center,
        Right
    }

    public enum AlignmentVertical
    {
        Bottom,
        Center,
        Top
    }

    public class Folding
    {
        public FoldPrintSide FoldPrintSide { get; set; }
        public FoldType Type { get; set; }
    }

    public enum FoldPrintSide
    {
        Front,
        Back
    }

    public enum FoldType
    {
        ZFolding,
        Folding1AsI,
        Folding1AsC,
        Folding1AsL,
        Folding2AsF,
        Folding3AsR,
        Folding3AsDI,
        Folding3AsPlusNoCrease
    }

    public class SameUp
    {
        public int NumberOfPages { get; set; }
        public Same2UpLayout? Same2UpLayout { get; set; }
    }

    public enum Same2UpLayout
    {
        Multi2,
        TopBottom,
        LeftRight
    }

    public enum BookletLayout
    {
        UnusedCoverSpotLeftFirstPage,
        UnusedCoverSpotRightFirstPage,
        NoUnusedCoverSpotFirstPage
    }

    public class MultipleUp
    {
        public int NumberOfPages { get; set; }
        public LayoutDirection LayoutDirection { get; set; }
    }

    public enum LayoutDirection
    {
        Horizontal,
        Vertical
    }

    public class BarParameters
    {
        public string Name { get; set; }
        public Size Size { get; set; }
        public SheetEdge Edge { get; set; }
        public AlignmentHorizontal Alignment { get; set; }
    }

    public enum SheetEdge
    {
        SheetEdgeTop,
        SheetEdgeLeft,
        SheetEdgeRight,
        SheetEdgeBottom
    }

    public class Trimming
    {
        public bool Marks { get; set; }
        public TrimSize TrimSize { get; set; }
        public bool HasTrimSize => TrimSize != null;
    }

    /// <summary>
    /// Height null: only the width is trimmed.
    /// </summary>
    public class TrimSize
    {
        public bool TrimToTarget { get; set; }
        public double Width { get; set; }
        public double? Height { get; set; }
    }

    /// <summary>
    /// A medium as a client names it. Two descriptions are equal when all their fields are.
    /// </summary>
    public class MediaDescription
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Color { get; set; }
        public Size Size { get; set; }
        public int Weight { get; set; }
        public MediaTab Tab { get; set; }
        public bool Insert { get; set; }
        public int CycleLength { get; set; }
        public int PunchCount { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as MediaDescription;
            return other != null
                && Name == other.Name
                && Description == other.Description
                && Color == other.Color
                && SameSize(Size, other.Size)
                && Weight == other.Weight
                && Tab == other.Tab
                && Insert == other.Insert
                && CycleLength == other.CycleLength
                && PunchCount == other.PunchCount;
        }

        public override int GetHashCode()
        {
            var hash = new HashCode();
            hash.Add(Name);
            hash.Add(Description);
            hash.Add(Color);
            hash.Add(Size?.Width);
            hash.Add(Size?.Height);
            hash.Add(Weight);
            hash.Add(Tab);
            hash.Add(Insert);
            hash.Add(CycleLength);
            hash.Add(PunchCount);
            return hash.ToHashCode();
        }

        public override string ToString()
        {
            string size = Size == null ? "no size" : $"{Size.Width}x{Size.Height}mm";
            return $"MediaDescription<{Name}, {Description}, {Color}, {size}, {Weight}g, {Tab}, "
                + $"Insert={Insert}, CycleLength={CycleLength}, PunchCount={PunchCount}>";
        }

        private static bool SameSize(Size a, Size b)
        {
            if (a == null || b == null)
            {
                return a == null && b == null;
            }
            return a.Width == b.Width && a.Height == b.Height;
        }
    }

    public enum MediaTab
    {
        Normal,
        Inverted,
        OnTab = Inverted
    }

    public enum MediaFeedEdge
    {
        Long,
        Short
    }

    public class Size
    {
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public class Point
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class Rectangle
    {
        public Point LowerLeft { get; set; }
        public Point UpperRight { get; set; }
    }

    /// <summary>
    /// An affine matrix [A B; C D] with translation Tx, Ty.
    /// </summary>
    public class Transformation
    {
        public double A { get; set; }
        public double B { get; set; }
        public double C { get; set; }
        public double D { get; set; }
        public double Tx { get; set; }
        public double Ty { get; set; }
    }
}
