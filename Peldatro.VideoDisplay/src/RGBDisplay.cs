/*
 * Connecting to a parent window creates a DisplayedRegion through VideoDisplayFactory, and later
 * resizing, fill colour changes, hiding, disconnection and disposal are passed on to that region.
 * ShowFrame wraps raw frame memory and hands it to the region with the rectangles last given to
 * SetDstRect, so SetDstRect should be called before frames arrive. Each frame call is gated by the
 * isNotDisposed handle. Repeated errors of one type are reported at most once a minute.
 */
using Peldatro.AudioVideoFormats;
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.VideoDisplay {
    public class RGBDisplay : BaseDisplay {

        protected DisplayedRegion displayedRegion;
        /// <summary>
        /// When true, srcRect is scaled to fill the whole dstRect; when false, srcRect is drawn at
        /// its own size at the top-left corner of dstRect.
        /// </summary>
        protected readonly bool allowFrameResizing;
        protected Rectangle srcRect, dstRect;
        protected Exception lastException;
        protected DateTime lastExceptionTime = DateTime.MinValue;

        /// <summary>
        /// Hiding also clears the region, so the last frame does not stay on screen.
        /// </summary>
        public override bool Visible {
            set {
                base.Visible = value;

                if (!value) {
                    Clear();
                }
            }
            get {
                return base.Visible;
            }
        }
        /// <summary>
        /// Returns FillColor while no region exists, for example before the first connection.
        /// </summary>
        public Color BackgroundColor {
            get {
                return displayedRegion?.BackgroundColor ?? FillColor;
            }
        }

        public RGBDisplay(bool allowFrameResizing = false) {
            this.allowFrameResizing = allowFrameResizing;
        }

        public static CommonPixelFormat GetDisplayPixelFormat(int adapter) {
            return VideoDisplayFactory.PixelFormat;
        }

        protected override void ConnectedToParentControl(Control parent) {
            if (object.ReferenceEquals(parent, displayControl))
                //already connected to this parent
                return;

            base.ConnectedToParentControl(parent);

            if (displayControl != null) {
                displayedRegion = VideoDisplayFactory.CreateDisplayedRegion(displayControl.Handle, displayControl.ClientSize);
                displayedRegion.BackgroundColor = FillColor;
            }

            SetDisplayArea();
        }

        protected override void DisconnectedFromParentControl(Control parent) {
            base.DisconnectedFromParentControl(parent);
            displayedRegion?.Dispose();
            displayedRegion = null;
        }

        public void ShowFrame(IntPtr framePtr, int frameSize, int stride) {
            // Waits at most 10 ms for isNotDisposed; if it stays unsignalled the frame is dropped
            // without error, and the finally block signals it again for the next caller.
            if (isNotDisposed.WaitOne(10, false))
            try {
                if (allowFrameResizing) {
                    displayedRegion?.DisplayVideoFrame(new SafePackedImage(framePtr, stride, frameSize), srcRect, dstRect);
                } else {
                    displayedRegion?.DisplayVideoFrame(new SafePackedImage(framePtr, stride, frameSize), srcRect, dstRect.Location);
                }
            } catch (ThreadAbortException) {
                throw;
            } catch (Exception e) {
                // A failure is rethrown as ShowFrameException only if its type differs from the
                // last reported one or more than a minute has passed. For example, the same type
                // at 0 s, 30 s and 70 s reports the first and third and drops the second, because
                // the time is updated only when a failure is reported.
                if (lastException == null
                    || lastException.GetType() != e.GetType()
                    || (DateTime.Now - lastExceptionTime).TotalMinutes > 1) {

                    lastExceptionTime = DateTime.Now;
                    lastException = e;

                    throw new ShowFrameException(e);
                }
            } finally {
                isNotDisposed.Set();
            }
        }

        protected override void OnFillColorChanged(Color newColor) {
            if (displayedRegion != null) {
                displayedRegion.BackgroundColor = FillColor;
            }
        }

        public override void Clear() {
            displayedRegion?.Clear();
        }

        public override void SetDstRect(Rectangle dstRect, Rectangle srcRect) {
            this.dstRect = dstRect;
            this.srcRect = srcRect;
        }

        protected override void parent_Resize(object sender, EventArgs e) {
            try {
                var size = (sender as Control).ClientSize;
                // Zero sizes, which a minimized window reports, are skipped; errors are published
                // rather than thrown because this runs as an event handler.
                if (size.Width > 0 && size.Height > 0) {
                    displayedRegion?.UpdateWindowClientSize(size);
                }
            } catch (Exception ex) {
                ExceptionManager.Publish(ex);
            }
        }

        public override void Dispose() {
            base.Dispose();
            displayedRegion?.Dispose();
        }
    }
}
