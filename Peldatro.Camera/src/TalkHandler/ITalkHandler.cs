/*
 * Talk session contract: frames come from a provider or a factory, Start and Stop run the session
 * for a given stream, and errors and raw frames arrive as events.
 */
using System;
using Peldatro.CameraStream;

namespace Peldatro.Camera.TalkHandler
{
    public interface ITalkHandler : ICheckDisposable, IDisposable
    {
        event EventHandler<TalkHandlerErrorEventArgs> AsyncError;
        event EventHandler<TalkHandlerFrameEventArgs> RawFrameReceived;

        void SetFrameProvider(IFrameProvider provider);
        void SetFrameProviderFactory(IFrameProviderFactory factory);

        void Start(StreamInfo streamInfo);
        void Stop();

        Boolean Started
        {
            get;
        }
    }
}
