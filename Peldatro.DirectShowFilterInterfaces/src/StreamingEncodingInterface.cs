/*
 * Defines a sequential struct of video and audio stream parameters and two IUnknown COM
 * interfaces. One interface feeds stream settings and frames to a frame source and can clear or
 * shut it down. The other returns a self-reference pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Peldatro.DirectShowFilterInterfaces
{
    [Serializable()]
    [StructLayout(LayoutKind.Sequential)]
    public struct AudioVideoStreamParameters
    {
        public int videoCompression;
        public int videoHeight;
        public int videoWidth;
        public int videoBitCount;
        public int videoFrameRate;

        public int audioFormatTag;
        public int audioChannels;
        public int audioSamplesPerSec;
        public int audioBitsPerSample;

        /// <summary>
        /// Sets all nine fields to zero whatever the argument is.
        /// </summary>
        public AudioVideoStreamParameters( bool empty)
        {
            this.videoCompression = 0;
            this.videoHeight = 0;
            this.videoWidth = 0;
            this.videoBitCount = 0;
            this.videoFrameRate = 0;

            this.audioFormatTag = 0;
            this.audioChannels = 0;
            this.audioSamplesPerSec = 0;
            this.audioBitsPerSample = 0;
        }
	}

    [Guid("7C155C4F-C851-4c60-BC82-1FFC82265251")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IFrameSourceSetting
    {
        int SetStreamParams( IntPtr parameters, int frameRate);
        int SendFrame( IntPtr frame, int frameSize, char frameType);
        int ClearBuffer();
        int Shutdown();
    }

    [Guid("2F933CF9-B94F-4199-86CF-711EDDCF3CF3")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IFileSourceProperty
    {
        IntPtr GetSelfRef();
    }
}
