/*
 * Acts as a pass-through frame source with no state of its own. Frames pushed in through SendFrame
 * are raised again as FrameReceived, and the start and stop calls raise the parameter and state
 * events. Every event is raised synchronously on the caller's thread, and raising one with no
 * subscribers does nothing.
 */
using System;
using Peldatro.CameraStream;
using VideoSource;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord
{
    public class OptionalFrameSource : IOptionalFrameSource, IOptionalFrameSourceControl
    {
        public event EventHandler<BaseFrameEventArgs> FrameReceived;
        public event EventHandler<FrameSourceStateEventArgs> FrameSourceStateChanged;
        public event EventHandler<AudioVideoStreamParametersEventArgs> AudioVideoStreamParametersReceived;

        private void OnFrameReceived(BaseFrame frame)
        {
            // Copies the delegate to a local so that an unsubscribe between the null check and the
            // call cannot lead to invoking null.
            EventHandler<BaseFrameEventArgs> ev = FrameReceived;
            if (ev != null)
            {
                // Every frame is tagged as the second audio stream, whatever it contains.
                ev(this, new BaseFrameEventArgs(frame, FrameAssignment.SecondAudioStream));
            }
        }

        private void OnAudioVideoStreamParametersReceived(AudioVideoStreamParametersEventArgs parameters)
        {
            EventHandler<AudioVideoStreamParametersEventArgs> ev = AudioVideoStreamParametersReceived;
            if (ev != null)
            {
                ev(this, parameters);
            }
        }

        #region IOptionalFrameSourceControl

        public void SendFrame(BaseFrame frame)
        {
            OnFrameReceived(frame);
        }

        #endregion

        #region IOptionalFrameSource

        private void OnFrameSourceStateChanged(StreamState state)
        {
            EventHandler<FrameSourceStateEventArgs> ev = FrameSourceStateChanged;
            if (ev != null)
            {
                ev(this, new FrameSourceStateEventArgs(state));
            }
        }

        public void StartFrameSourse(AudioVideoStreamParameters parameters)
        {
            // The stream parameters are raised before the Started state, so subscribers already
            // hold them when they see the stream start.
            OnAudioVideoStreamParametersReceived(new AudioVideoStreamParametersEventArgs(parameters));
            OnFrameSourceStateChanged(StreamState.Started);
        }

        public void StopFrameSourse()
        {
            OnFrameSourceStateChanged(StreamState.Stopped);
        }

        #endregion
    }
}
