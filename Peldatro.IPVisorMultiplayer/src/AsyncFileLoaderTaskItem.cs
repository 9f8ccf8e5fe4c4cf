/*
 * Groups one batch of search requests with a list of per-camera results and a completion signal.
 */
using System.Collections.Generic;
using System.Threading;

namespace Peldatro.IPVisorMultiplayer
{
    public class AsyncFileLoaderTaskItem
    {
        /// <summary>
        /// Both lists are created once and have no setters, so callers fill them in place rather
        /// than replace them.
        /// </summary>
        private List<SearchRecordRequest> requestList = new List<SearchRecordRequest>();

        public List<SearchRecordRequest> RequestList
        {
            get { return requestList; }
        }

        private List<CameraRecordList> resultList = new List<CameraRecordList>();

        public List<CameraRecordList> ResultList
        {
            get { return resultList; }
        }

        /// <summary>
        /// Created in the reset state, so a WaitOne on it blocks until some code calls Set.
        /// </summary>
        private ManualResetEvent isCompleateAwait = new ManualResetEvent(false);

        public ManualResetEvent IsCompleateAwait
        {
            get { return isCompleateAwait; }
        }

        public bool CompleteRequired { get; set; }
    }
}
