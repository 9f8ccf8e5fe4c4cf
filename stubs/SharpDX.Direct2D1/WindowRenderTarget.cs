// Stand-in for Direct2D's window render target (SharpDX.Direct2D1 on Windows): draws into a back
// buffer the size of the target and copies it into the window through System.Drawing at EndDraw.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using SharpDX.Mathematics.Interop;

namespace SharpDX.Direct2D1
{
    public class WindowRenderTarget : IDisposable
    {
        private static readonly object windowLock = new object();
        private readonly IntPtr hwnd;
        private System.Drawing.Bitmap backBuffer;
        private Graphics graphics;

        public WindowRenderTarget(Factory factory, RenderTargetProperties renderTargetProperties, HwndRenderTargetProperties hwndProperties)
        {
            hwnd = hwndProperties.Hwnd;
            Resize(hwndProperties.PixelSize);
        }

        public void Resize(Size2 pixelSize)
        {
            backBuffer?.Dispose();
            backBuffer = new System.Drawing.Bitmap(Math.Max(1, pixelSize.Width), Math.Max(1, pixelSize.Height), System.Drawing.Imaging.PixelFormat.Format32bppRgb);
        }

        public void BeginDraw()
        {
            graphics = Graphics.FromImage(backBuffer);
        }

        public void Clear(RawColor4 color)
        {
            graphics.Clear(ToColor(color));
        }

        public void FillRectangle(RawRectangleF rect, SolidColorBrush brush)
        {
            using (var gdiBrush = new SolidBrush(ToColor(brush.Color)))
            {
                graphics.FillRectangle(gdiBrush, rect.Left, rect.Top, rect.Right - rect.Left, rect.Bottom - rect.Top);
            }
        }

        /// <summary>
        /// The opacity argument is ignored, so the bitmap is always drawn fully opaque, unlike
        /// Direct2D, which blends it by that opacity.
        /// </summary>
        public void DrawBitmap(Bitmap bitmap, RawRectangleF destinationRectangle, float opacity, BitmapInterpolationMode interpolationMode)
        {
            graphics.InterpolationMode = interpolationMode == BitmapInterpolationMode.Linear ? InterpolationMode.Bilinear : InterpolationMode.NearestNeighbor;
            graphics.PixelOffsetMode = PixelOffsetMode.Half;
            var destination = RectangleF.FromLTRB(destinationRectangle.Left, destinationRectangle.Top, destinationRectangle.Right, destinationRectangle.Bottom);
            using (var attributes = new ImageAttributes())
            {
                attributes.SetWrapMode(WrapMode.TileFlipXY);
                graphics.DrawImage(bitmap.Image, Rectangle.Round(destination), 0, 0, bitmap.Image.Width, bitmap.Image.Height, GraphicsUnit.Pixel, attributes);
            }
        }

        /// <summary>
        /// This never reports a lost device, unlike SharpDX, where EndDraw throws when Direct2D
        /// returns an error such as D2DERR_RECREATE_TARGET.
        /// </summary>
        public void EndDraw()
        {
            graphics.Dispose();
            graphics = null;
            lock (windowLock)
            {
                using (Graphics window = Graphics.FromHwnd(hwnd))
                {
                    window.DrawImageUnscaled(backBuffer, 0, 0);
                }
            }
        }

        public void Dispose()
        {
            graphics?.Dispose();
            backBuffer?.Dispose();
        }

        private static Color ToColor(RawColor4 color)
        {
            return Color.FromArgb((int)(color.A * 255.0f), (int)(color.R * 255.0f), (int)(color.G * 255.0f), (int)(color.B * 255.0f));
        }
    }

    public class SolidColorBrush : IDisposable
    {
        public RawColor4 Color { get; }

        public SolidColorBrush(WindowRenderTarget renderTarget, RawColor4 color)
        {
            Color = color;
        }

        public void Dispose()
        {
        }
    }

    public class Bitmap : IDisposable
    {
        internal readonly System.Drawing.Bitmap Image;

        /// <summary>
        /// The bitmap properties are ignored and pixels are always stored as 32-bit RGB, unlike
        /// Direct2D, which creates the bitmap in the requested pixel format.
        /// </summary>
        public Bitmap(WindowRenderTarget renderTarget, Size2 size, BitmapProperties properties)
        {
            Image = new System.Drawing.Bitmap(size.Width, size.Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
        }

        public unsafe void CopyFromMemory(IntPtr pointer, int pitch)
        {
            BitmapData data = Image.LockBits(new Rectangle(0, 0, Image.Width, Image.Height), ImageLockMode.WriteOnly, Image.PixelFormat);
            try
            {
                for (int y = 0; y < Image.Height; y++)
                {
                    Buffer.MemoryCopy((byte*)pointer + y * pitch, (byte*)data.Scan0 + y * data.Stride, data.Stride, Image.Width * 4);
                }
            }
            finally
            {
                Image.UnlockBits(data);
            }
        }

        public void Dispose()
        {
            Image.Dispose();
        }
    }
}
