/*
 * Per-request state for FullHttpDeviceRequest: it buffers response lines until the inner request
 * completes, and holds a flag marking a Completing notice that is held back until that buffer is
 * sent on.
 */
using System.Collections.Generic;

#pragma warning disable 1591

namespace Peldatro.Net.DeviceRequests
{
    public class FullHttpDeviceRequestState : DeviceRequestState
    {
        private List<string> lines = new List<string>();
        public List<string> Lines { get { return lines; } }


        /// <summary>
        /// Была ли задержана посылка уведомления о начале завершения внешнего запроса.
        /// </summary>
        public bool CompletingStatusEventWasDelayed { get; set; }


        public FullHttpDeviceRequestState(int requestID) : base(requestID) { }


        protected override void Dispose(bool disposing)
        {
            // After disposal, Lines returns null, so the state must not be read again.
            if (!disposing) return;

            lines.Clear();
            lines = null;
        }
    }
}
