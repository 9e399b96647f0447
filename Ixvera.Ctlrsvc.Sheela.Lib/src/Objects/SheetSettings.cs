/*
 * Holds, read-only, what a page asks of its sheet: feed edge, media, source, punching, optional
 * folding, an imposition offset for each face and a half-turn flag. The constructor sets every one
 * of these values.
 */
using Ixvera.Ctlrsvc.Sheela.Lib.Values;

namespace Ixvera.Ctlrsvc.Sheela.Lib.Objects
{
    /// <summary>
    /// What a page asks of the sheet it is printed on.
    /// </summary>
    public class SheetSettings
    {
        public MediaFeedEdge MediaFeedEdge { get; }
        public MediaDescription MediaDescription { get; }
        public MediaSource MediaSource { get; }
        public Punching Punching { get; }
        public Folding? Folding { get; }
        /// <summary>
        /// The front and back faces get separate offsets, so each side of a duplex sheet can be
        /// shifted on its own.
        /// </summary>
        public Translation FrontImpositionOffset { get; }
        public Translation BackImpositionOffset { get; }
        public bool Rotate180 { get; }

        public SheetSettings(MediaFeedEdge mediaFeedEdge, MediaDescription mediaDescription, MediaSource mediaSource,
            ContentOrientation contentOrientation, Punching punching, Folding? folding, Translation frontImpositionOffset,
            Translation backImpositionOffset, bool rotate180)
        {
            MediaFeedEdge = mediaFeedEdge;
            MediaDescription = mediaDescription;
            MediaSource = mediaSource;
            Punching = punching;
            Folding = folding;
            FrontImpositionOffset = frontImpositionOffset;
            BackImpositionOffset = backImpositionOffset;
            Rotate180 = rotate180;
        }
    }
}
