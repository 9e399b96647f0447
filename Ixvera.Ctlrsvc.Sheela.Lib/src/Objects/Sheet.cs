using Ixvera.Ctlrsvc.Sheela.Lib.Values;

namespace Ixvera.Ctlrsvc.Sheela.Lib.Objects
{
    /// <summary>
    /// A sheet laid out by the sheet session: its media, finishing and, per face, the page placed
    /// in each cell (null for an empty cell). The back face is listed as seen when the sheet is
    /// turned over its binding edge.
    /// </summary>
    public class Sheet
    {
        public MediaFeedEdge MediaFeedEdge { get; }
        public MediaDescription MediaDescription { get; }
        public MediaSource MediaSource { get; }
        public Punching Punching { get; }
        public Folding? Folding { get; }
        public DeliversetSettings DeliversetSettings { get; }

        /// <summary>
        /// The sheet as fed: wider than tall when the long edge leads (LEF), taller than wide for
        /// SEF.
        /// </summary>
        public Size Size { get; }

        public string SheetShapePath { get; }

        /// <summary>
        /// The position of the sheet's tab in the media's tab cycle (0 for media with no tab).
        /// </summary>
        public int TabIndex { get; }

        /// <summary>
        /// Orientation and binding of the pages on this sheet, taken from the page that opened it.
        /// </summary>
        public ContentOrientation ContentOrientation { get; }
        public BindingEdge BindingEdge { get; }
        public LeafEdge LeafEdge { get; }

        public Translation FrontImpositionOffset { get; }
        public Translation BackImpositionOffset { get; }
        public bool Rotate180 { get; }

        public PlacedPage[] Front { get; }
        public PlacedPage[] Back { get; }

        /// <summary>
        /// A booklet sheet is folded into two leaves, one per cell; any other sheet is one leaf.
        /// </summary>
        public bool IsBooklet { get; }

        /// <summary>
        /// The reading-order number of each leaf of the sheet within its deliverset.
        /// </summary>
        public int[] LeafIds { get; internal set; }

        /// <summary>
        /// The booklet cell whose leaf has its first page on the back face: the left one, or the
        /// right one when the booklet is bound on the right.
        /// </summary>
        internal int BookletOuterCell => BindingEdge == BindingEdge.Right ? 1 : 0;

        internal Sheet(SheetSettings settings, MediaDescription media, MediaSource source, DeliversetSettings deliversetSettings,
            PdlPageSettings openingPage, int cells, bool isBooklet, int tabIndex)
        {
            MediaFeedEdge = settings.MediaFeedEdge;
            MediaDescription = media;
            MediaSource = source;
            Punching = settings.Punching;
            Folding = settings.Folding ?? (isBooklet ? FoldCatalog.BookletFold : (Folding?)null);
            DeliversetSettings = deliversetSettings;
            var portrait = media.Size.Width < media.Size.Height ? media.Size : media.Size.Swapped();
            Size = MediaFeedEdge == MediaFeedEdge.LEF ? portrait.Swapped() : portrait;
            TabIndex = tabIndex;
            SheetShapePath = media.SheetShapePath(Size, tabIndex);
            ContentOrientation = openingPage?.ContentOrientation ?? ContentOrientation.Portrait;
            BindingEdge = openingPage?.Content?.BindingEdge ?? BindingEdge.Left;
            LeafEdge = openingPage?.Content?.LeafEdge ?? LeafEdge.Right;
            FrontImpositionOffset = settings.FrontImpositionOffset;
            BackImpositionOffset = settings.BackImpositionOffset;
            Rotate180 = settings.Rotate180;
            Front = new PlacedPage[cells];
            Back = new PlacedPage[cells];
            IsBooklet = isBooklet;
        }
    }

    /// <summary>
    /// A page in a cell. Sequence is the page's place in its deliverset, from 0; Turn180 turns a
    /// same-up stack; Creep shifts the page towards a booklet's fold.
    /// </summary>
    public class PlacedPage
    {
        public PdlPageSettings Page { get; }
        public int Sequence { get; }
        public bool Turn180 { get; }
        public Length Creep { get; }

        public PlacedPage(PdlPageSettings page, int sequence, bool turn180, Length creep)
        {
            Page = page;
            Sequence = sequence;
            Turn180 = turn180;
            Creep = creep;
        }
    }
}
