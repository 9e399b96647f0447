/*
 * Pairs a cover's plexity with its media description; With returns a new Cover with another
 * plexity and the same media reference.
 */
namespace Ixvera.Ctlrsvc.Sheela.Lib.Values
{
    public class Cover
    {
        public CoverPlexity CoverPlexity { get; }

        public MediaDescription CoverMedia { get; }
        
        public Cover(CoverPlexity coverPlexity, MediaDescription coverMedia)
        {
            CoverPlexity = coverPlexity;
            CoverMedia = coverMedia;
        }

        public Cover With(CoverPlexity coverPlexity)
        {
            return new Cover(coverPlexity, CoverMedia);
        }
    }
}
