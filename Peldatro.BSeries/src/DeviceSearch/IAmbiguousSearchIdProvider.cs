/*
 * Supplies a set of DVS_MACHINE_TYPE values used by device search.
 */
using System.Collections.Generic;
using Peldatro.BSeries.SDK.Definitions;

namespace Peldatro.BSeries.DeviceSearch
{
    public interface IAmbiguousSearchIdProvider
    {
        IEnumerable<DVS_MACHINE_TYPE> GetAmbiguousSearchIds();
    }
}
