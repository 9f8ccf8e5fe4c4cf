/*
 * Reads access events recorded on the device within a time window fixed at construction, in pages
 * of at most 100. The total number of events in the window is fetched once with
 * SearchControlNumTFRRequest and cached, and ascending reads use it to work out which part of the
 * list to request. ReadAsync then fetches that slice with SearchControlTFRRequest, asking for live
 * and registration pictures only if the constructor enabled them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Peldatro.BSeries.Support;
using Peldatro.BSeries.TFR.Requests;
using Peldatro.Camera;
using Peldatro.Camera.Settings;

using VideoSource;

namespace Peldatro.BSeries
{
    public class AccessEventReader : IAccessEventReader
    {
        private const int maxEventsByRequest = 100;

        private ConString conString;
        private INetworkTimeoutAggregator networkTimeouts;
        private bool getActualPicture;
        private bool getRegistrationPicture;
        private PersonSettingsRequirements psRequirements;

        public int MaxEventsByRequest  => maxEventsByRequest;

        private DateTime Begin { get; }

        private DateTime End { get; }

        /// <summary>
        /// -1 means the count has not been fetched yet. After the first successful call the value
        /// is kept for the lifetime of this reader.
        /// </summary>
        private int eventsCount = -1;

        public AccessEventReader(ConString conString, INetworkTimeoutAggregator networkTimeouts, PersonSettingsRequirements psRequirements,
            DateTime begin = default, DateTime end = default, bool getActualPicture = false, bool getRegistrationPicture = false)
        {
            // A default end becomes the current time, and a default begin remains
            // DateTime.MinValue. The window must be non-empty and must not reach into the future.
            if(end == default)
            {
                end = DateTime.Now;
            }
            if(end <= begin)
            {
                throw new ArgumentInvalidException(nameof(begin));
            }
            if (end > DateTime.Now)
            {
                throw new ArgumentOutOfRangeException(nameof(end));
            }

            this.conString = conString ?? throw new ArgumentNullException(nameof(conString));
            this.networkTimeouts = networkTimeouts ?? throw new ArgumentNullException(nameof(networkTimeouts));
            this.psRequirements = psRequirements ?? throw new ArgumentNullException(nameof(psRequirements));
            Begin = begin;
            End = end;
            this.getActualPicture = getActualPicture;
            this.getRegistrationPicture = getRegistrationPicture;
        }

        public async Task<int> GetEventsCountAsync(CancellationToken token = default)
        {
            if (eventsCount != -1)
            {
                return eventsCount;
            }
            var request = new SearchControlNumTFRRequest(conString, networkTimeouts);
            int counts = await request.GetSearchControlNumAsync(Begin, End, token).ConfigureAwait(false);

            eventsCount = counts;
            return eventsCount;
        }

        public async Task<IEnumerable<AccessEvent>> ReadAsync(int index = 0, int count = maxEventsByRequest, bool dtAscending = true, CancellationToken cancelToken = default)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeExceptionWithRange(nameof(index), index, 0, int.MaxValue);
            }
            if (count <= 0 || count > maxEventsByRequest)
            {
                throw new ArgumentOutOfRangeExceptionWithRange(nameof(count), count, 1, maxEventsByRequest);
            }

            var helper = new SearchControlTFRRequest(conString, networkTimeouts, psRequirements);

            // In ascending mode the index is counted from the end of the device's list. Example
            // with 250 events: index 0, count 100 reads device index 150; index 200, count 100
            // gives 250 - 300 = -50, so count becomes 50 from index 0; index 250 leaves count 0
            // and returns empty.
            if (dtAscending)
            {
                int lastIndex = await GetEventsCountAsync(cancelToken).ConfigureAwait(false);
                index = lastIndex - index - count;
                if (index < 0)
                {
                    count += index;
                    index = 0;
                }
                if (count <= 0)
                {
                    return Enumerable.Empty<AccessEvent>();
                }
            }
            var result = await helper.GetSearchControlAsync(Begin, End, index, count,
                getActualPicture, getRegistrationPicture, cancelToken).ConfigureAwait(false);

            if (dtAscending)
            {
                // Ascending results are reordered by ID and then by timestamp. Descending results
                // are returned in the order the device sent them.
                return result.OrderBy(ev => ev.ID).ThenBy(ev => ev.TimeStamp);
            }
            return result;
        }
    }
}
