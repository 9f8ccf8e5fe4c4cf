/*
 * Reads access events from a capture search over one fixed time window, in pages of at most 100.
 * The constructor fixes the window. GetEventsCountAsync asks for the total number of events once
 * and caches it. When ascending order is requested, ReadAsync uses that total to mirror the
 * caller's index before requesting a page, then sorts the page it gets back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.BSeries.TFR.Requests;
using Peldatro.Camera;
using Peldatro.Camera.Settings;
using VideoSource;

namespace Peldatro.BSeries.Components.AccessControl
{
    public class CaptureEventReader : IAccessEventReader
    {
        private const int maxEventsByRequest = 100;
        public int MaxEventsByRequest { get { return maxEventsByRequest; } }

        private ConString conString;
        private INetworkTimeoutAggregator networkTimeouts;

        private DateTime Begin { get; }
        private DateTime End { get; }

        public CaptureEventReader(ConString conString, INetworkTimeoutAggregator networkTimeouts,
            DateTime begin = default, DateTime end = default)
        {
            // A default end stands for the current time. The window must then be non-empty and
            // must not end after the current time.
            if (end == default(DateTime))
            {
                end = DateTime.Now;
            }

            if (end <= begin)
            {
                throw new ArgumentInvalidException("begin");
            }

            if (end > DateTime.Now)
            {
                throw new ArgumentOutOfRangeException("end");
            }
            
            this.conString = conString ?? throw new ArgumentNullException("conString");
            this.networkTimeouts = networkTimeouts ?? throw new ArgumentNullException("networkTimeouts");
            Begin = begin;
            End = end;
        }

        /// <summary>
        /// A value of -1 means the count has not been fetched yet. After the first call the total
        /// is reused for the object's lifetime and is not fetched again.
        /// </summary>
        private int eventsCount = -1;
        public async Task<int> GetEventsCountAsync(CancellationToken token = default(CancellationToken))
        {
            if (eventsCount != -1)
            {
                return eventsCount;
            }

            SearchCaptureNumTFRRequest helper = new SearchCaptureNumTFRRequest(conString, networkTimeouts);
            int largeEventSearchValue = await helper.GetSearchCaptureNumAsync(Begin, End, token).ConfigureAwait(false);

            eventsCount = largeEventSearchValue;

			return eventsCount;
        }

        public async Task<IEnumerable<AccessEvent>> ReadAsync(
            int index = 0, int count = 100, bool dtAscending = true, CancellationToken cancelToken = default(CancellationToken))
        {
            if (index < 0) throw new ArgumentOutOfRangeExceptionWithRange(nameof(index), index, 0, int.MaxValue);
			// The upper limit is the same value that MaxEventsByRequest exposes to callers.
			if (count <= 0 || count > maxEventsByRequest) throw new ArgumentOutOfRangeExceptionWithRange(nameof(count), count, 1, maxEventsByRequest);

			SearchCaptureTFRRequest helper = new SearchCaptureTFRRequest(conString, networkTimeouts);

            if (dtAscending)
            {
                int largeEventSearchValue = await GetEventsCountAsync(cancelToken).ConfigureAwait(false);
                // Example: with a total of 250, index 0 and count 100 gives offset 150. Index 200
                // gives -50, so count shrinks to 50 at offset 0, and index 300 leaves nothing to
                // read.
                index = largeEventSearchValue - index - count;
                if (index < 0)
                {
                    count += index;
                    index = 0;
                    if (count <= 0)
                    {
                        return Enumerable.Empty<AccessEvent>();
                    }
                }
            }

            var e = await helper.GetSearchCaptureAsync(Begin, End, index, count, cancelToken).ConfigureAwait(false);

            if (dtAscending)
            {
                // Only the current page is sorted, by ID and then by timestamp, not the whole
                // result set.
                return e.OrderBy(ev => ev.ID).ThenBy(ev => ev.TimeStamp);
            }

            return e;
        }
    }
}
