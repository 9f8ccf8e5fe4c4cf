/*
 * Event arguments that carry the exception a talk handler reports through its AsyncError event.
 */
using System;

namespace Peldatro.Camera.TalkHandler
{
    public class TalkHandlerErrorEventArgs : EventArgs
    {
        public Exception Error { get; private set; }

        public TalkHandlerErrorEventArgs(Exception error)
        {
            Error = error;
        }
    }
}
