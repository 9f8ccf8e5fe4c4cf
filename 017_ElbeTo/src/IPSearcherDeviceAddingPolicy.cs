/*
 * Hands the base adding policy a fixed static list of two model names, the same list for every
 * instance.
 */
using System.Collections.Generic;
using Peldatro.CamSearch;

namespace ElbeTo
{
    public class IPSearcherDeviceAddingPolicy: BaseDeviceAddingPolicy
    {
        private static List<string> ipSearcherProhibitedModels = new List<string> {
            "DC11EP",
            "NK54140R2"
        };

        public IPSearcherDeviceAddingPolicy(): base(ipSearcherProhibitedModels) { }
    }
}
