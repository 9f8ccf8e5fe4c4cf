/*
 * Holds scheduling state for one DeviceSearcher: whether its search is running, a found-device
 * count, and the interval and next start time of repeated search iterations.
 */
using System;

namespace Peldatro.CamSearch
{
	internal class SearcherContext
	{
        public DeviceSearcher Searcher { get; set; }

		public bool IsSearchStarted { get; set; }

		public int FoundDevicesTotal { get; set; }

        public uint SearchIterationsInterval { get; set; }

        public DateTime NextSearchIterationBeginTime { get; set; }

        public SearcherContext(uint searchIterationsInterval)
        {
            this.SearchIterationsInterval = searchIterationsInterval;
            // Starts at construction time, without adding SearchIterationsInterval.
            NextSearchIterationBeginTime = DateTime.Now;
        }
	}
}
