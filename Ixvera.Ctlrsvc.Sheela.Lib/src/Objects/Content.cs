/*
 * Holds a page's content boxes, edges, plexity, leaf side, alignment and zooming, fixed at
 * construction and read-only after.
 */
using Ixvera.Ctlrsvc.Sheela.Lib.Values;

namespace Ixvera.Ctlrsvc.Sheela.Lib.Objects
{
    /// <summary>
    /// The printable content of a page and how it is to be placed. A null plexity is duplex.
    /// </summary>
    public class Content
    {
        /// <summary>
        /// In the content's own coordinates: the Flattener carries TrimBox through the page's
        /// placement for trim marks and intersects MarginErase with the cell to clip the page.
        /// </summary>
        public Rectangle TrimBox { get; }
        public Rectangle MarginErase { get; }
        public Size ContentSize { get; }
        public BindingEdge BindingEdge { get; }
        public LeafEdge LeafEdge { get; }
        public Plexity? Plexity { get; }
        public RequiredLeafSide RequiredLeafSide { get; }
        public Alignment Alignment { get; }
        public Zooming Zooming { get; }

        public Content(Rectangle trimBox, Rectangle mediaBox, Rectangle bleedBox, Rectangle marginErase, Size contentSize,
            BindingEdge bindingEdge, LeafEdge leafEdge, Plexity? plexity, RequiredLeafSide requiredLeafSide, Alignment alignment,
            Zooming zooming)
        {
            TrimBox = trimBox;
            MarginErase = marginErase;
            ContentSize = contentSize;
            BindingEdge = bindingEdge;
            LeafEdge = leafEdge;
            Plexity = plexity;
            RequiredLeafSide = requiredLeafSide;
            Alignment = alignment;
            Zooming = zooming;
        }
    }
}
