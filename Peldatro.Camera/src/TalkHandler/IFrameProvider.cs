/*
 * Disposable source that pushes frames to subscribers through the FrameProvided event.
 */
using System;

namespace Peldatro.Camera.TalkHandler
{
    public interface IFrameProvider : IDisposable
    {
        event EventHandler<FrameProvidedArgs> FrameProvided;
    }
}
