// Stand-in for the controller's IPC interface of the Sheela service (Ixvera.IFace.Sheelai): the
// data the service hands back (sheet and spread results, sheets, spreads, leaves, impositions
// and their render instructions). Lengths are in millimetres.
using System.Collections.Generic;

namespace Ixvera.IFace.Sheelai
{
    /// <summary>
    /// Ready (also named Sheet): a sheet comes with the result; NotEnoughData: more pages are
    /// needed; NotAvailable: no more sheets.
    /// </summary>
    public enum SheetAvailability
    {
        Ready,
        NotAvailable,
        NotEnoughData,
        Sheet = Ready
    }

    /// <summary>
    /// Ready (also named Spread): a spread comes with the result; NotEnoughData: more pages are
    /// needed; NotAvailable: no more spreads.
    /// </summary>
    public enum SpreadAvailability
    {
        Ready,
        NotAvailable,
        NotEnoughData,
        Spread = Ready
    }

    public class SheetResult
    {
        public SheetAvailability SheetAvailability { get; set; }
        public Sheet Sheet { get; set; }
        public DeliversetSettings Deliverset { get; set; }
    }

    public class SpreadResult
    {
        public SpreadAvailability SpreadAvailability { get; set; }
        public Spread Spread { get; set; }
    }

    public enum MediaSource
    {
        Pdl,
        Repo,
        Timeout
    }

    /// <summary>
    /// One imposed sheet: its media, finishing and what is printed on each face.
    /// </summary>
    public class Sheet
    {
        public MediaFeedEdge MediaFeedEdge { get; set; }
        public MediaDescription MediaDescription { get; set; }
        public int MediaColor { get; set; }
        public MediaSource MediaSource { get; set; }
        public int? PageSource { get; set; }
        public List<int> UnusedPdlPageIds { get; set; } = new List<int>();
        public Punching Punching { get; set; }
        public FoldType? Folding { get; set; }
        public string SheetShapePath { get; set; }
        public Imposition Front { get; set; }
        public Imposition Back { get; set; }
        public SheetMarks SheetMarksFront { get; set; }
        public SheetMarks SheetMarksBack { get; set; }
    }

    /// <summary>
    /// What is printed on one face: the instructions, clipped to ClipPath, placed by CtmToSheet.
    /// Index numbers the faces with PDL content through the job.
    /// </summary>
    public class Imposition
    {
        public Rectangle ClipPath { get; set; }
        public Transformation CtmToSheet { get; set; }
        public List<RenderInstruction> RenderInstructions { get; set; } = new List<RenderInstruction>();
        public bool HasPdlContent { get; set; }
        public int? Index { get; set; }
    }

    /// <summary>
    /// The marks and bars of one face.
    /// </summary>
    public class SheetMarks
    {
        public Transformation CtmToSheet { get; set; }
        public List<RenderInstruction> RenderInstructions { get; set; } = new List<RenderInstruction>();
    }

    /// <summary>
    /// One thing to draw: a PDL page (PdlPageId), a mark (MarkType), a bar (BarName) or a page
    /// number (PageNumber), of the given size, placed by Transformation and clipped to ClipPath.
    /// </summary>
    public class RenderInstruction
    {
        public ValueType Type { get; set; }
        public int? PdlPageId { get; set; }
        public Size Size { get; set; }
        public Transformation Transformation { get; set; }
        public Rectangle ClipPath { get; set; }
        public MarkType MarkType { get; set; }
        public string BarName { get; set; }
        public int? PageNumber { get; set; }
    }

    public enum ValueType
    {
        InfoBar,
        ColorBar,
        PdlPage,
        Mark,
        PageNumber
    }

    public class MarkType
    {
        public MarkCategory MarkCategory { get; set; }
        public string MarkId { get; set; }
    }

    public enum MarkCategory
    {
        Trim,
        Stitch,
        Cut,
        Fold,
        Punch
    }

    /// <summary>
    /// Two facing leaf faces; either may be null (an empty side).
    /// </summary>
    public class Spread
    {
        public LeafFace FirstLeafFace { get; set; }
        public LeafFace SecondLeafFace { get; set; }
        public SpreadPositioning Positioning { get; set; }
        public bool SpreadsSeparated { get; set; }
    }

    public enum SpreadPositioning
    {
        LeftRight,
        RightLeft,
        TopBottom,
        BottomTop,
        TopBottomCalendar
    }

    public class LeafFace
    {
        public Face Face { get; set; }
        public Leaf Leaf { get; set; }
        public int? ImpositionIndex { get; set; }
    }

    public enum Face
    {
        Front,
        Back
    }

    /// <summary>
    /// A leaf: the sheet, or part of a folded sheet, placed by CtmToSheet.
    /// </summary>
    public class Leaf
    {
        public Transformation CtmToSheet { get; set; }
        public Size Size { get; set; }
        public Sheet Sheet { get; set; }
        public string LeafShapePath { get; set; }
    }
}
