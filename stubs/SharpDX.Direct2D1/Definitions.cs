// Stand-in for the plain types of SharpDX.Direct2D1 (Direct2D on Windows) that Peldatro.VideoDisplay names.
using System;
using SharpDX.DXGI;

namespace SharpDX.Direct2D1
{
    public enum FactoryType
    {
        SingleThreaded = 0,
        MultiThreaded = 1
    }

    public enum AlphaMode
    {
        Unknown = 0,
        Premultiplied = 1,
        Straight = 2,
        Ignore = 3
    }

    [Flags]
    public enum PresentOptions
    {
        None = 0,
        RetainContents = 1,
        Immediately = 2
    }

    public enum BitmapInterpolationMode
    {
        NearestNeighbor = 0,
        Linear = 1
    }

    public struct PixelFormat
    {
        public Format Format;
        public AlphaMode AlphaMode;

        public PixelFormat(Format format, AlphaMode alphaMode)
        {
            Format = format;
            AlphaMode = alphaMode;
        }
    }

    public struct RenderTargetProperties
    {
        public PixelFormat PixelFormat;

        public RenderTargetProperties(PixelFormat pixelFormat)
        {
            PixelFormat = pixelFormat;
        }
    }

    public struct BitmapProperties
    {
        public PixelFormat PixelFormat;

        public BitmapProperties(PixelFormat pixelFormat)
        {
            PixelFormat = pixelFormat;
        }
    }

    public struct HwndRenderTargetProperties
    {
        public IntPtr Hwnd;
        public Size2 PixelSize;
        public PresentOptions PresentOptions;
    }

    public static class ResultCode
    {
        public static readonly ResultDescriptor RecreateTarget = new ResultDescriptor(unchecked((int)0x8899000C), "SharpDX.Direct2D1", "D2DERR_RECREATE_TARGET", "RecreateTarget");
    }

    public class Factory : IDisposable
    {
        /// <summary>
        /// The factory type is ignored and nothing is created or released here, unlike SharpDX,
        /// whose Factory wraps a Direct2D factory object.
        /// </summary>
        public Factory(FactoryType factoryType)
        {
        }

        public void Dispose()
        {
        }
    }
}
