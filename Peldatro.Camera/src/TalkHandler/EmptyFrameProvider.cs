/*
 * A frame provider that never raises FrameProvided and holds nothing to release.
 */
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;
using Peldatro.WaveWrapper;
using System;

namespace Peldatro.Camera.TalkHandler
{
    public class EmptyFrameProvider : IFrameProvider
    {
        public void Dispose()
        {

        }

        public event EventHandler<FrameProvidedArgs> FrameProvided;
    }
}
