/*
 * Holds one deliverset's layout and finishing choices, fixed at construction; the Flattener and
 * FaceLayout read them, treating a null part as absent.
 */
using Ixvera.Ctlrsvc.Sheela.Lib.Values;

namespace Ixvera.Ctlrsvc.Sheela.Lib.Objects
{
    /// <summary>
    /// The layout and finishing of one deliverset; a null part is not used.
    /// </summary>
    public class DeliversetSettings
    {
        public BookletLayout? LayoutBooklet { get; }
        /// <summary>
        /// Its LayoutDirection picks column-by-column cell order in FaceLayout; a null MultipleUp
        /// fills row by row.
        /// </summary>
        public MultipleUp? MultipleUp { get; }
        public SameUp? SameUp { get; }
        public Stapling? Stapling { get; }
        public Trimming? Trimming { get; }
        public BarParameters? ColorBar { get; }
        public BarParameters? InfoBar { get; }
        /// <summary>
        /// Makes every leaf of a sheet show separately.
        /// </summary>
        public bool PerfectBound { get; }
        /// <summary>
        /// Used only when the sheet has no folding of its own.
        /// </summary>
        public Folding? MultiFolding { get; }
        /// <summary>
        /// Adds a page-number instruction to each filled cell.
        /// </summary>
        public PageNumberParameters? PageNumber { get; }

        public DeliversetSettings(BookletLayout? layoutBooklet, MultipleUp? multipleUp, SameUp? sameUp, Stapling? stapling,
            Trimming? trimming, BarParameters? colorBar, BarParameters? infoBar, bool perfectBound, Folding? multiFolding,
            PageNumberParameters? pageNumber)
        {
            LayoutBooklet = layoutBooklet;
            MultipleUp = multipleUp;
            SameUp = sameUp;
            Stapling = stapling;
            Trimming = trimming;
            ColorBar = colorBar;
            InfoBar = infoBar;
            PerfectBound = perfectBound;
            MultiFolding = multiFolding;
            PageNumber = pageNumber;
        }
    }
}
