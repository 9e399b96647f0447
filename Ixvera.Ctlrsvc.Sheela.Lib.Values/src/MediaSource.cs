/*
 * Records where a medium comes from, with an optional page id; PdlPage builds a PdlPage origin
 * with that page, while the constructor leaves PageId null unless one is given.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public struct MediaSource
    {
        public MediaOrigin MediaOrigin { get; private set; }

        public int? PageId { get; private set; }

        public MediaSource(MediaOrigin mediaOrigin, int? pageId = null)
            : this()
        {
            MediaOrigin = mediaOrigin;
            PageId = pageId;
        }
        
        public static MediaSource PdlPage(int pageId)
        {
            return new MediaSource(MediaOrigin.PdlPage, pageId);
        }

        public override string ToString()
        {
            return $"MediaSource({MediaOrigin}, {PageId})";
        }
    }
}
