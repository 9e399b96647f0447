/*
 * Declares a generic renderer contract: a sheet or a spread renders to a Stream under
 * ContentMapping settings, and two size methods give the largest width and height over a list of
 * sheets or spreads.
 */
using System.Collections.Generic;
using System.IO;

namespace Ixvera.Ctlrsvc.Sheela.RenderValues
{
    /// <summary>
    /// Because this is a struct, its copies share the same IdToUrlMap dictionary reference.
    /// </summary>
    public struct ContentMapping
    {
        public IDictionary<string, string> IdToUrlMap { get; set; }
        public string PageNumberPrefix { get; set; }
        public string PageNumberSuffix { get; set; }
        public string PageNumberFontName { get; set; }
        public int PageNumberFontSize { get; set; }
        public bool ShowAsBlackAndWhite { get; set; }
    }

    public interface IRenderer<TSheet, TSpread, TSize, TLength>
    {
        Stream Render(TSheet sheet, ContentMapping mapping, TLength separationOverX, TLength separationOverY);
        Stream Render(TSpread spread, ContentMapping mapping, TLength spreadSeparation);
        TSize CalculateMaxSvgWidthAndHeight(List<TSheet> sheets, TLength separationOverX, TLength separationOverY);
        TSize CalculateMaxSvgWidthAndHeight(List<TSpread> spreads, TLength separation);
    }
}
