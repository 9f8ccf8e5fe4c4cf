/*
 * Defines a push-style frame source with three events, each with its own EventArgs type:
 * subscribers receive frames, source state changes, and audio/video stream parameters.
 */
using System;
using Peldatro.CameraStream;

namespace Peldatro.VideoCamRecord
{
    /// <summary>
    /// Источник дополнительных кадров для записи
    /// </summary>
    public interface IOptionalFrameSource
    {
        event EventHandler<BaseFrameEventArgs> FrameReceived;
        event EventHandler<FrameSourceStateEventArgs> FrameSourceStateChanged;
        event EventHandler<AudioVideoStreamParametersEventArgs> AudioVideoStreamParametersReceived;
    }
}
