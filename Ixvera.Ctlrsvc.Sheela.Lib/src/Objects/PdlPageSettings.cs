using Ixvera.Ctlrsvc.Sheela.Lib.Values;

namespace Ixvera.Ctlrsvc.Sheela.Lib.Objects
{
    /// <summary>
    /// One PDL page. A null Content is a page with nothing to print, an insert; a null page offset
    /// is no offset.
    /// </summary>
    public class PdlPageSettings
    {
        public int PdlPageId { get; }
        public Content Content { get; }
        public SheetSettings SheetSettings { get; }
        public ContentOrientation ContentOrientation { get; }
        public Point FrontPageOffset { get; }
        public Point BackPageOffset { get; }
        public bool FirstPageOfLeaf { get; }

        public PdlPageSettings(int pdlPageId, Content content, SheetSettings sheetSettings, ContentOrientation contentOrientation,
            Point frontPageOffset, Point backPageOffset, bool firstPageOfLeaf)
        {
            PdlPageId = pdlPageId;
            Content = content;
            SheetSettings = sheetSettings;
            ContentOrientation = contentOrientation;
            FrontPageOffset = frontPageOffset;
            BackPageOffset = backPageOffset;
            FirstPageOfLeaf = firstPageOfLeaf;
        }
    }
}
