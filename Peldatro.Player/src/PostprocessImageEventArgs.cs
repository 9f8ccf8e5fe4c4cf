/*
 * Wraps a frame buffer for drawing. It lazily builds a Bitmap over the image memory and a Graphics
 * on that Bitmap, and it maps coordinates from the original frame to the visible output. Dispose
 * frees the Graphics and then the Bitmap, and clears the image.
 */
using Peldatro.AudioVideoFormats;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;


namespace Peldatro.Player
{
  public class PostprocessImageEventArgs : EventArgs, IDisposable
  {
    #region public

    public PackedImage Image { get; private set; }
    public Size Size { get; }
    public PixelFormat PixelFormat { get; }
    public Size OriginalSize { get; }
    public Rectangle DisplayedArea { get; }
    /// <summary>
    /// The Bitmap is built over the image's own pointer and stride, so drawing writes straight into
    /// the frame buffer.
    /// </summary>
    public Bitmap Bitmap => bitmap ?? (bitmap = new Bitmap(Size.Width, Size.Height, Image.Stride, PixelFormat, Image.Ptr));
    public Graphics Graphics => graphics ?? (graphics = Graphics.FromImage(Bitmap));
    public Dictionary<OnScreenTitleType, OnScreenTitle> Titles { get; } = new Dictionary<OnScreenTitleType, OnScreenTitle>();

    public PostprocessImageEventArgs(PackedImage image, Size size, PixelFormat pixelFormat, Size originalSize, Rectangle displayedArea)
    {
      Image = image;
      Size = size;
      PixelFormat = pixelFormat;
      OriginalSize = originalSize;
      DisplayedArea = displayedArea;
    }

    /// <summary>
    /// Moves a point from original-frame coordinates to output coordinates. For example, with
    /// DisplayedArea X 100, width 200 and Size width 400, the scale is 2, so X 150 maps to (150 -
    /// 100) * 2 = 100.
    /// </summary>
    public Point TransformPointFromOriginalToVisible(Point point)
    {
      return new Point((int)Math.Round((point.X - DisplayedArea.X) * ScaleX), (int)Math.Round((point.Y - DisplayedArea.Y) * ScaleY));
    }

    public Size TransformSizeFromOriginalToVisible(Size size)
    {
      return new Size((int)Math.Round((size.Width) * ScaleX), (int)Math.Round((size.Height) * ScaleY));
    }

    public void Dispose()
    {
      // The Graphics is freed before the Bitmap it draws on.
      if (graphics != null)
      {
        graphics.Dispose();
        graphics = null;
      }

      if (bitmap != null)
      {
        bitmap.Dispose();
        bitmap = null;
      }

      Image = new PackedImage(IntPtr.Zero, 0);
    }
    #endregion

    #region private
    private Bitmap bitmap;
    private Graphics graphics;
    private double? scaleX;
    private double? scaleY;
    /// <summary>
    /// The scale is computed once and cached. A zero or negative displayed width falls back to a
    /// scale of 1.
    /// </summary>
    private double ScaleX => scaleX ?? (scaleX = DisplayedArea.Width <= 0 ? 1f : (double)Size.Width / DisplayedArea.Width).Value;
    private double ScaleY => scaleY ?? (scaleY = DisplayedArea.Height <= 0 ? 1f : (double)Size.Height / DisplayedArea.Height).Value;

    #endregion
  }
}
