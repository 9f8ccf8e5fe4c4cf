/*
 * Draws packed 32-bit video frames into a window through a Direct2D window render target, and
 * paints the margins around the image with a background colour. The render target is created on
 * the first draw or clear, and a bitmap sized to the source rectangle is created on the first draw
 * and again whenever that size changes. Both are released together because the bitmap is created
 * from the target. Every public member except the constructor takes the inherited dispose lock, so
 * drawing, clearing, resizing and changing the colour are serialized, and drawing, clearing and
 * resizing after disposal return silently. When Direct2D asks for the target to be recreated, it
 * is dropped and the next call builds a new one.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Peldatro.AudioVideoFormats;
using Peldatro.Core;
using Peldatro.DifferentPublishExceptions;
using Peldatro.Log4net.Extensions;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.Mathematics.Interop;
using Bitmap = SharpDX.Direct2D1.Bitmap;


namespace Peldatro.VideoDisplay
  {
  public class DisplayedRegion : CheckDisposable
    {
    /// <summary>
    /// Stored as RawColor4 components in the 0..1 range; the getter scales back to 0..255 and
    /// truncates with the int cast instead of rounding.
    /// </summary>
    public Color BackgroundColor
      {
      get
        {
        lock (InternalDisposeLockObject)
          {
          return Color.FromArgb((int)(backgroundColor.A * 255.0f), (int)(backgroundColor.R * 255.0f), (int)(backgroundColor.G * 255.0f), (int)(backgroundColor.B * 255.0f));
          }
        }
      set
        {
        lock (InternalDisposeLockObject)
          {
          // RawColor4 takes red, green, blue, then alpha, while Color.FromArgb in the getter takes
          // alpha first.
          backgroundColor = new RawColor4(value.R / 255.0f, value.G / 255.0f, value.B / 255.0f, value.A / 255.0f);
          }
        }
      }


    /// <summary>
    /// Only validates and stores the handle and size; no Direct2D object exists until the first
    /// DisplayVideoFrame or Clear.
    /// </summary>
    internal DisplayedRegion(IntPtr windowHandle, Size windowClientSize)
      {
      if (windowHandle == IntPtr.Zero) { throw new ArgumentNullException(nameof(windowHandle)); }
      if (windowClientSize.Width <= 0 || windowClientSize.Height <= 0) { throw new ArgumentInvalidException(nameof(windowClientSize), windowClientSize); }

      this.windowHandle = windowHandle;
      this.renderTargetSize = windowClientSize;

      if (log.IsDebugEnabled)
        {
        log.DebugFormat(GetLogPrefix() + CommonLogMessages.ObjectCreated, typeof(DisplayedRegion).Name);
        }
      }


    /// <summary>
    /// The destination has the source's size, so the frame is drawn at 1:1 scale with its top-left
    /// corner at dstPosition.
    /// </summary>
    public void DisplayVideoFrame(SafePackedImage frame, Rectangle srcRectangle, Point dstPosition)
      {
      DisplayVideoFrame(frame, srcRectangle, new Rectangle(dstPosition, srcRectangle.Size));
      }


    public void DisplayVideoFrame(SafePackedImage frame, Rectangle srcRectangle, Rectangle dstRectangle)
      {
      lock (InternalDisposeLockObject)
        {
        // A disposed region ignores frames instead of throwing.
        if (IsDisposed) { return; }
        if (!frame.IsInitialized()) { throw new ArgumentInvalidException(nameof(frame), frame); }
        if (srcRectangle.Width <= 0 || srcRectangle.Height <= 0) { throw new ArgumentInvalidException(nameof(srcRectangle), srcRectangle); }
        if (dstRectangle.Width <= 0 || dstRectangle.Height <= 0) { throw new ArgumentInvalidException(nameof(dstRectangle), dstRectangle); }

        // Width comes from the stride at 4 bytes per pixel and height from total bytes over
        // stride, e.g. stride 7680 and size 8294400 give 1920x1080; any row padding counts as
        // width.
        Rectangle frameRectangle = new Rectangle(0, 0, frame.Stride / 4, frame.Size / frame.Stride);
        // A source area outside the frame skips the frame with only a debug message, not an
        // exception.
        if (!frameRectangle.Contains(srcRectangle))
          {
          if (log.IsDebugEnabled)
            {
            log.DebugFormat(GetLogPrefix() + Messages.DisplayedAreaExtendsBeyondVideoFrame, srcRectangle, frameRectangle);
            }
          return;
          }

        // These size checks run only with debug logging on and only log mismatches; nothing is
        // corrected here.
        if (log.IsDebugEnabled)
          {
          if (GetClientRect(windowHandle, out RawRectangle actualWindowClientRectangle))
            {
            // GetClientRect reports left and top as zero, so right and bottom are the client width
            // and height.
            Size actualWindowClientSize = new Size(actualWindowClientRectangle.Right, actualWindowClientRectangle.Bottom);
            if (renderTargetSize != actualWindowClientSize)
              {
              log.DebugFormat(Messages.RenderTargetSizeMismatchesWindowClientSize, renderTargetSize, actualWindowClientSize);
              }
            }

          Rectangle renderTargetRectangle = new Rectangle(Point.Empty, renderTargetSize);
          if (!renderTargetRectangle.Contains(dstRectangle))
            {
            log.DebugFormat(GetLogPrefix() + Messages.DisplayedAreaExtendsBeyondRenderTarget, dstRectangle, renderTargetRectangle);
            }

          if (log.IsTraceEnabled)
            {
            log.TraceFormat(GetLogPrefix() + "{0}: {1}={2}, {3}={4}, {5}={6}, {7}={8}, {9}={10}", nameof(DisplayVideoFrame), nameof(frame), frame, nameof(srcRectangle), srcRectangle, nameof(frameRectangle), frameRectangle, nameof(dstRectangle), dstRectangle, nameof(renderTargetRectangle), renderTargetRectangle);
            }
          }

        // Odd source sizes are trimmed by one pixel; the destination is trimmed too only when it
        // matches the source, keeping 1:1 drawing. E.g. 641x481 to 641x481 becomes 640x480 to
        // 640x480, while 641x481 to 1280x960 only trims the source.
        if (srcRectangle.Width % 2 != 0)
          {
          if (dstRectangle.Width == srcRectangle.Width)
            {
            dstRectangle.Width += -1;
            }
          srcRectangle.Width += -1;
          }
        if (srcRectangle.Height % 2 != 0)
          {
          if (dstRectangle.Height == srcRectangle.Height)
            {
            dstRectangle.Height += -1;
            }
          srcRectangle.Height += -1;
          }

        // Builds the target on first use and after it was discarded for recreation or a failed
        // resize.
        if (renderTarget == null)
          {
          CreateRenderTarget(renderTargetSize);
          }
        // The bitmap must match the trimmed source size exactly because CopyFromMemory fills the
        // whole bitmap.
        if (bitmap == null || srcRectangle.Size != bitmapSize)
          {
          CreateBitmap(srcRectangle.Size);
          }

        try
          {
          // Starts at the source's top-left pixel, Top*Stride + Left*4 bytes in, e.g. (10,20) with
          // stride 7680 is 153640; passing the frame stride as pitch makes each bitmap row skip
          // the rest of the frame row.
          bitmap.CopyFromMemory(frame.Ptr + srcRectangle.Top * frame.Stride + srcRectangle.Left * 4, frame.Stride);

          // EndDraw sits in finally so a failing draw call still closes the frame; Direct2D
          // reports a lost target when drawing ends, which surfaces in the catches below.
          renderTarget.BeginDraw();

          try
            {
            using (SolidColorBrush brush = new SolidColorBrush(renderTarget, backgroundColor))
              {
              // Top and bottom bars span the full width, left and right bars only the
              // destination's rows, so the margins do not overlap. E.g. target 800x600 with
              // destination (80,60) 640x480 fills rows 0..60 and 540..600, then columns 0..80 and
              // 720..800 over rows 60..540.
              if (dstRectangle.Y > 0)
                {
                renderTarget.FillRectangle(new RawRectangleF(0, 0, renderTargetSize.Width, dstRectangle.Y), brush);
                }

              if (renderTargetSize.Height - dstRectangle.Bottom > 0)
                {
                renderTarget.FillRectangle(new RawRectangleF(0, dstRectangle.Bottom, renderTargetSize.Width, renderTargetSize.Height), brush);
                }

              if (dstRectangle.X > 0)
                {
                renderTarget.FillRectangle(new RawRectangleF(0, dstRectangle.Y, dstRectangle.X, dstRectangle.Bottom), brush);
                }

              if (renderTargetSize.Width - dstRectangle.Right > 0)
                {
                renderTarget.FillRectangle(new RawRectangleF(dstRectangle.Right, dstRectangle.Y, renderTargetSize.Width, dstRectangle.Bottom), brush);
                }
              }

            // Linear interpolation applies only when the destination size differs from the source;
            // opacity is full.
            renderTarget.DrawBitmap(bitmap, new RawRectangleF(dstRectangle.X, dstRectangle.Y, dstRectangle.Right, dstRectangle.Bottom), 1.0f, BitmapInterpolationMode.Linear);
            }
          finally
            {
            renderTarget.EndDraw();
            }

          return;
          }
        catch (ThreadAbortException)
          {
          throw;
          }
        catch (SharpDXException exception) when (exception.ResultCode == ResultCode.RecreateTarget)
          {
          if (log.IsDebugEnabled)
            {
            log.DebugFormat(GetLogPrefix() + Messages.RenderTargetRecreationRequired);
            }

          // The frame is dropped without an exception; the released target and bitmap are rebuilt
          // on the next call.
          DisposeRenderTargetAndDependencies();
          }
        catch (Exception exception)
          {
          // Any other failure, including bitmap or target creation errors raised inside the try,
          // is wrapped for the caller.
          throw new VideoDisplayException(Messages.DisplayVideoFrameError, exception);
          }
        }
      }


    /// <summary>
    /// Fills the whole client area with the background colour, with the same lazy creation and
    /// recreation handling as DisplayVideoFrame.
    /// </summary>
    public void Clear()
      {
      lock (InternalDisposeLockObject)
        {
        if (IsDisposed)
          {
          return;
          }

        if (log.IsDebugEnabled)
          {
          log.DebugFormat(GetLogPrefix() + Messages.ClearingWindowClientArea);
          }

        if (renderTarget == null)
          {
          CreateRenderTarget(renderTargetSize);
          }

        try
          {
          renderTarget.BeginDraw();

          try
            {
            renderTarget.Clear(backgroundColor);
            }
          finally
            {
            renderTarget.EndDraw();
            }

          return;
          }
        catch (ThreadAbortException)
          {
          throw;
          }
        catch (SharpDXException exception) when (exception.ResultCode == ResultCode.RecreateTarget)
          {
          if (log.IsDebugEnabled)
            {
            log.DebugFormat(GetLogPrefix() + Messages.RenderTargetRecreationRequired);
            }

          DisposeRenderTargetAndDependencies();
          }
        catch (Exception exception)
          {
          throw new VideoDisplayException(Messages.DisplayVideoFrameError, exception);
          }
        }
      }


    /// <summary>
    /// Records the new client size and, if a target exists, resizes it in place; without a target
    /// the size is used when one is first created.
    /// </summary>
    public void UpdateWindowClientSize(Size windowClientSize)
      {
      lock (InternalDisposeLockObject)
        {
        if (IsDisposed)
          {
          return;
          }

        if (windowClientSize.Width <= 0 || windowClientSize.Height <= 0) { throw new ArgumentInvalidException(nameof(windowClientSize), windowClientSize); }

        if (log.IsDebugEnabled)
          {
          log.DebugFormat(GetLogPrefix() + "{0}({1}={2})", nameof(UpdateWindowClientSize), nameof(windowClientSize), windowClientSize);
          }

        renderTargetSize = windowClientSize;

        if (renderTarget != null)
          {
          try
            {
            renderTarget.Resize(new Size2(renderTargetSize.Width, renderTargetSize.Height));
            return;
            }
          catch (ThreadAbortException)
            {
            throw;
            }
          catch (Exception exception)
            {
            // A target that failed to resize is released with its bitmap so the next draw starts
            // from a fresh one at the stored size, then the error is reported.
            DisposeRenderTargetAndDependencies();
            throw new VideoDisplayException(string.Format(Messages.RenderTargetResizeError, renderTargetSize), exception);
            }
          }
        }
      }


    /// <summary>
    /// Replaces any existing target; on failure the field stays null and the error is wrapped in
    /// ObjectCreatingException.
    /// </summary>
    private void CreateRenderTarget(Size size)
      {
      DisposeRenderTargetAndDependencies();

      try
        {
        // BGRA 8-bit with alpha ignored, the same layout the bitmap uses, so frame bytes are
        // copied without conversion.
        RenderTargetProperties targetProperties = new RenderTargetProperties(new PixelFormat(SharpDX.DXGI.Format.B8G8R8A8_UNorm, AlphaMode.Ignore));

        HwndRenderTargetProperties windowProperties = new HwndRenderTargetProperties
          {
          Hwnd = windowHandle,
          PixelSize = new Size2(size.Width, size.Height),
          PresentOptions = PresentOptions.Immediately
          };

        // Built from the Direct2D factory held by VideoDisplayFactory.
        renderTarget = new WindowRenderTarget(VideoDisplayFactory.d2dFactory, targetProperties, windowProperties);
        renderTargetSize = size;

        if (log.IsDebugEnabled)
          {
          log.DebugFormat(GetLogPrefix() + CommonLogMessages.ObjectCreated, $"{typeof(WindowRenderTarget).FullName}({nameof(size)}={size})");
          }
        }
      catch (ThreadAbortException)
        {
        throw;
        }
      catch (Exception exception)
        {
        throw new ObjectCreatingException($"{typeof(WindowRenderTarget).FullName}({nameof(size)}={size})", exception);
        }
      }


    /// <summary>
    /// Does nothing without a target, so it is safe to call before creation; the bitmap goes first
    /// because it was created from this target.
    /// </summary>
    private void DisposeRenderTargetAndDependencies()
      {
      if (renderTarget == null)
        {
        return;
        }

      DisposeBitmap();

      try
        {
        renderTarget.Dispose();
        if (log.IsDebugEnabled)
          {
          log.DebugFormat(GetLogPrefix() + CommonLogMessages.ObjectDisposed, typeof(WindowRenderTarget).FullName);
          }
        }
      catch (ThreadAbortException)
        {
        throw;
        }
      catch (Exception exception)
        {
        // Disposal errors are published instead of thrown so teardown continues; the finally still
        // nulls the field so the next call recreates the target.
        ExceptionManager.Publish(new DisposeException(typeof(WindowRenderTarget).FullName, exception));
        }
      finally
        {
        renderTarget = null;
        }
      }


    /// <summary>
    /// Requires renderTarget to be non-null, which DisplayVideoFrame ensures before calling;
    /// replaces any existing bitmap.
    /// </summary>
    private void CreateBitmap(Size size)
      {
      DisposeBitmap();

      try
        {
        BitmapProperties properties = new BitmapProperties(new PixelFormat(SharpDX.DXGI.Format.B8G8R8A8_UNorm, AlphaMode.Ignore));

        bitmap = new Bitmap(renderTarget, new Size2(size.Width, size.Height), properties);
        bitmapSize = size;
        if (log.IsDebugEnabled)
          {
          log.DebugFormat(GetLogPrefix() + CommonLogMessages.ObjectCreated, $"{typeof(Bitmap).FullName}({nameof(size)}={size})");
          }
        }
      catch (ThreadAbortException)
        {
        throw;
        }
      catch (Exception exception)
        {
        throw new ObjectCreatingException($"{typeof(Bitmap).FullName}({nameof(size)}={size})", exception);
        }
      }


    /// <summary>
    /// Same pattern as target disposal: publish errors and always clear the field.
    /// </summary>
    private void DisposeBitmap()
      {
      if (bitmap == null)
        {
        return;
        }

      try
        {
        bitmap.Dispose();
        if (log.IsDebugEnabled)
          {
          log.DebugFormat(GetLogPrefix() + CommonLogMessages.ObjectDisposed, typeof(Bitmap).FullName);
          }
        }
      catch (ThreadAbortException)
        {
        throw;
        }
      catch (Exception exception)
        {
        ExceptionManager.Publish(new DisposeException(typeof(Bitmap).FullName, exception));
        }
      finally
        {
        bitmap = null;
        }
      }


    /// <summary>
    /// Releases the Direct2D objects whatever the disposing flag, then unregisters this region from
    /// the factory.
    /// </summary>
    protected override void Dispose(Boolean disposing)
      {
      DisposeRenderTargetAndDependencies();

      if (log.IsDebugEnabled)
        {
        log.DebugFormat(GetLogPrefix() + CommonLogMessages.ObjectDisposed, typeof(DisplayedRegion).Name);
        }

      VideoDisplayFactory.RemoveDisplayedRegion(this);
      }


    private string GetLogPrefix()
      {
      // Window handle as eight lowercase hex digits, to tell regions apart in a shared log.
      return $"[{windowHandle.ToString("x8")}] ";
      }


    /// <summary>
    /// RawRectangle has the same four-int left, top, right, bottom layout as the Win32 RECT; used
    /// only by the debug size check.
    /// </summary>
    [DllImport("user32.dll")]
    private static extern Boolean GetClientRect(IntPtr hWnd, out RawRectangle lpRect);


    private readonly IntPtr windowHandle;
    private WindowRenderTarget renderTarget;
    /// <summary>
    /// Last requested client size, used to create or resize the target and to size margin fills.
    /// </summary>
    private Size renderTargetSize;
    private Bitmap bitmap;
    /// <summary>
    /// Size the current bitmap was created for, compared with each trimmed source size.
    /// </summary>
    private Size bitmapSize;
    /// <summary>
    /// Defaults to opaque black.
    /// </summary>
    private RawColor4 backgroundColor = new RawColor4(0.0f, 0.0f, 0.0f, 1.0f);
    private static readonly IDebugLog log = DebugLogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
    }
  }
