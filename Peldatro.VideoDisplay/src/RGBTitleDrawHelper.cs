using Peldatro.AudioVideoFormats;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;

namespace Peldatro.VideoDisplay {

    public class RGBTitleDrawHelper : IDisposable {

        public Font TitleFont {
            get {
                return font;
            }
            set {
                font = value;
            }
        }
        public RGBTitleDrawParameters LastDrawParams {
            get {
                return lastDrawParams;
            }
        }
        public Color TitleColor {
            get {
                return titleColor;
            }
            set {
                titleColor = value;
            }
        }

        /// <summary>
        /// Each string is measured with the font that is current at its first draw and keeps that
        /// size afterwards.
        /// </summary>
        private Font font = new Font("Arial", 9);
        private Color titleColor = Color.White;

        private Pen borderPen = new Pen(Color.Black);
        private Pen fillPen = new Pen(Color.White);

        private Bitmap overlayBitmap1, overlayBitmap2;

        /// <summary>
        /// Starts signalled so the first call can proceed; every call waits on it and sets it again
        /// in finally.
        /// </summary>
        private AutoResetEvent bitmapLock = new AutoResetEvent(true);

        private RGBTitleDrawParameters lastDrawParams;
        private Brush brush;
        private Brush shadowBrush;


        public RGBTitleDrawHelper() {

        }

        public void DrawStrings(RGBTitleDrawParameters drawParameters) {

            // On a 20 ms timeout nothing is drawn and LastDrawParams keeps its previous value.
            if (bitmapLock.WaitOne(20, false))
            try {
                // A zero width or height skips drawing, but the parameters are still recorded
                // below.
                if (drawParameters.frameResolution.Width > 0 && drawParameters.frameResolution.Height > 0) {

                    // frameData must hold premultiplied ARGB rows of stride bytes each; for
                    // example, a 640×480 frame needs a stride of 2560 when rows are packed.
                    using (Bitmap overlayBitmap = new Bitmap(drawParameters.frameResolution.Width, drawParameters.frameResolution.Height, drawParameters.stride, PixelFormat.Format32bppPArgb, drawParameters.frameData)) {
                        using (var g = Graphics.FromImage(overlayBitmap)) {
                            // The caption brush is rebuilt whenever titleColor no longer matches
                            // its colour.
                            if (brush != null && ((SolidBrush)brush).Color != titleColor) {
                                brush.Dispose();
                                brush = null;
                            }
                            if (brush == null) {
                                brush = new SolidBrush(titleColor);
                            }
                            if (shadowBrush == null) {
                                shadowBrush = new SolidBrush(Color.Black);
                            }
                            RGBTitleString titleString = null;
                            float x = 0, y = 0;

                            var w = drawParameters.frameResolution.Width;
                            var h = drawParameters.frameResolution.Height;

                            // Left alignment keeps one x for all top lines; right alignment
                            // recomputes x for each line from the frame width and that line's
                            // measured width.
                            if (drawParameters.TitleAlign == TitleAlign.Left) {
                                x = 5 + drawParameters.left;
                            }
                            y = 5 + drawParameters.top;

                            // titleStrings needs at least four entries; index 4 is drawn only when
                            // it exists.
                            if (drawParameters.titleStrings[0].Text.Length > 0) {
                                titleString = drawParameters.titleStrings[0];
                                // A zero width marks a string that has not been measured, so each
                                // string is measured once and the size is reused on later draws.
                                if (titleString.Size.Width == 0) {
                                    titleString.MeasureText(g, font);
                                }
                                if (drawParameters.TitleAlign == TitleAlign.Right) {
                                    x = w - titleString.Size.Width - 5;
                                }
                                // The shadow is drawn first and the text on top of it, one pixel
                                // up and to the left of the shadow.
                                g.DrawString(titleString.Text, font, shadowBrush, x + 1, y + 1);
                                g.DrawString(titleString.Text, font, brush, x, y);
                                y += titleString.Size.Height + 5;
                            }

                            if (drawParameters.titleStrings[1].Text.Length > 0) {
                                titleString = drawParameters.titleStrings[1];
                                if (titleString.Size.Width == 0) {
                                    titleString.MeasureText(g, font);
                                }
                                if (drawParameters.TitleAlign == TitleAlign.Right) {
                                    x = w - titleString.Size.Width - 5;
                                }
                                g.DrawString(titleString.Text, font, shadowBrush, x + 1, y + 1);
                                g.DrawString(titleString.Text, font, brush, x, y);

                                y += titleString.Size.Height + 5;
                            }

                            if (drawParameters.titleStrings.Length > 4 && drawParameters.titleStrings[4].Text.Length > 0) {
                                titleString = drawParameters.titleStrings[4];
                                if (titleString.Size.Width == 0) {
                                    titleString.MeasureText(g, font);
                                }
                                if (drawParameters.TitleAlign == TitleAlign.Right) {
                                    x = w - titleString.Size.Width - 5;
                                }
                                g.DrawString(titleString.Text, font, shadowBrush, x + 1, y + 1);
                                g.DrawString(titleString.Text, font, brush, x, y);
                            }

                            y = h - drawParameters.bottom - 5;

                            if (drawParameters.titleStrings[3].Text.Length > 0) {
                                titleString = drawParameters.titleStrings[3];
                                if (titleString.Size.Width == 0) {
                                    titleString.MeasureText(g, font);
                                }
                                // Bottom lines are always right-aligned against the right margin,
                                // whatever TitleAlign says.
                                x = w - titleString.Size.Width - drawParameters.right - 5;
                                y -= titleString.Size.Height;
                                g.DrawString(titleString.Text, font, shadowBrush, x + 1, y + 1);
                                g.DrawString(titleString.Text, font, brush, x, y);
                            }

                            if (drawParameters.titleStrings[2].Text.Length > 0) {
                                titleString = drawParameters.titleStrings[2];
                                if (titleString.Size.Width == 0) {
                                    titleString.MeasureText(g, font);
                                }
                                x = w - titleString.Size.Width - drawParameters.right - 5;
                                y -= titleString.Size.Height;
                                g.DrawString(titleString.Text, font, shadowBrush, x + 1, y + 1);
                                g.DrawString(titleString.Text, font, brush, x, y);
                                y -= titleString.Size.Height + 5;
                            }
                        }
                    }
                }
                lastDrawParams = drawParameters;
            } catch (ThreadAbortException) {
                // The runtime raises ThreadAbortException again after this block, so returning
                // here only skips the wrapping below.
                return;
            } catch (Exception e) {
                // Any other failure surfaces as DrawTitleException once the finally block has
                // released the lock.
                throw new DrawTitleException(e);
            } finally {
                bitmapLock.Set();
            }
        }

        public void Dispose() {
            // Waits up to 50 ms so brushes are not released in the middle of a draw; on timeout
            // nothing is released.
            if (bitmapLock.WaitOne(50, false))
            try {
                if (overlayBitmap1 != null) {
                    try {
                        overlayBitmap1.Dispose();
                    } catch {

                    } finally {
                        overlayBitmap1 = null;
                    }
                }
                if (overlayBitmap2 != null) {
                    try {
                        overlayBitmap2.Dispose();
                    } catch {

                    } finally {
                        overlayBitmap2 = null;
                    }
                }

                // Setting the brushes to null lets a later draw rebuild them with the current
                // titleColor.
                if (brush != null) {
                    brush.Dispose();
                    brush = null;
                }
                if (shadowBrush != null) {
                    shadowBrush.Dispose();
                    shadowBrush = null;
                }
                borderPen.Dispose();
                fillPen.Dispose();
            } finally {
                bitmapLock.Set();
            }
        }
    }
}
