/*
 * Maps a TVSystem_NSX value to TVSystem by parsing the part of its enum name before the first
 * underscore.
 */
using System;

namespace Peldatro.BDSeries
{
    public static class TVSystem_NSX_ExtensionMethods
    {
        public static Peldatro.AudioVideoFormats.TVSystem GetSystem(this TVSystem_NSX system_nsx)
        {
            var res = Peldatro.AudioVideoFormats.TVSystem.PAL;
            var s = system_nsx.ToString().Split(new[] { '_' })[0];
            // Parsing is case-sensitive; e.g. a name "A_B" is parsed as "A", and a name with no
            // underscore is used whole.
            Enum.TryParse(s, false, out res);
            return res;
        }
    }
}
