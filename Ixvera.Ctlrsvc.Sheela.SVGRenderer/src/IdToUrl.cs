/*
 * Maps an image id to a URL from IdToUrlMap, which must be set before any lookup.
 */
using System.Collections.Generic;

namespace Ixvera.Ctlrsvc.Sheela.SVGRenderer {
    class IdToUrl {
        internal IDictionary<string, string> IdToUrlMap { private get; set; }
        internal string ResolveIdToUrl(string key) {
            if (IdToUrlMap.ContainsKey(key)){
                return IdToUrlMap[key];
            }
            else {
                // Unknown ids fall back to the "loader" entry, else to the id itself.
                return IdToUrlMap.ContainsKey("loader") ? IdToUrlMap["loader"] : key;
            }                        
        }
    }
}
