/*
 * Carries one frame for display: its pointer, byte size, row stride and resolution. A zero pointer
 * marks a fill request whose color comes from frameSize.
 */
using System;
using System.Drawing;
using VideoSource;

namespace Peldatro.DirectDraw
{
    /// <summary>
    /// Контейнер, хранящий указатель на кадр для отображения.
    /// </summary>
    public class FrameContainer
    {
        public IntPtr framePtr = IntPtr.Zero;
        public Color colorFill = Color.Black;

        public int frameSize;
        public int stride;
        public VideoResolution resolution;

        public FrameContainer(IntPtr framePtr, int frameSize, int stride, VideoResolution resolution)
        {
            this.framePtr = framePtr;

            if (framePtr == IntPtr.Zero)
            {
                // Color.FromArgb(int) reads the whole integer as alpha, red, green and blue bytes.
                this.colorFill = Color.FromArgb(frameSize);
            }

            this.frameSize = frameSize;
            this.stride = stride;
            this.resolution = resolution;
        }
    }
}
