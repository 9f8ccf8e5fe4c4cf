/*
 * Event data wrapping a read-only RawFrame, with a writable Cancel flag that starts false for
 * handlers to set.
 */
using System;
using Peldatro.RecordFileStreamBase;

namespace Peldatro.FilePlayerEx
{
    public class BeforeNextFramePresentedArgs : EventArgs
    {
        public RawFrame Frame { get; private set; }

        public bool Cancel { get; set; }

        public BeforeNextFramePresentedArgs(RawFrame frame)
        {
            this.Frame = frame;
            this.Cancel = false;
        }
    }
}
