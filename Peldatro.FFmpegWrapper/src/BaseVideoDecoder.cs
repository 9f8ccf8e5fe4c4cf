/*
 * Provides the shared decoding front end for video decoders. The public DecodeFrame methods and
 * the list-based DecodeFrameToPtr each take the dispose lock, check IsDisposed and call the
 * overridable per-frame DecodeFrameToPtr hooks; the Bitmap forms then wrap the returned pixel
 * pointer as a 32-bit RGB Bitmap sized by DstWidth, DstHeight and Dst_Stride. In this class those
 * hooks, InitSwsScale and the pixel format properties are placeholders that return zero, null or
 * UNKNOWN, so real output depends on a derived class supplying them and filling the captured-frame
 * fields. The list entry points call Reset first, feed the frames in order and keep only the last
 * decoded result, while betweenResetDecodedFrames counts decode attempts since the last Reset.
 * CalculateOverlayResolution caches a display size derived from the sample aspect ratio.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using Peldatro.AudioVideoFormats;
using static Peldatro.FFmpegWrapper.FFmpeg57;
using VideoSource;

namespace Peldatro.FFmpegWrapper
{
    public class BaseVideoDecoder : CheckDisposable, IVideoDecoder
    {
        #region public static members

        public static long createdVideoDecoderCounter = 0;

        public static long disposedVideoDecoderCounter = 0;

        #endregion

        protected IntPtr[] capturedFrame = null;
        protected int[] capturedFrameLinesize = null;
        /// <summary>
        /// Counts decode attempts since the last Reset. It is incremented in a finally block, so
        /// frames whose decoding threw are counted too.
        /// </summary>
        protected long betweenResetDecodedFrames = 0;

        /// <summary>
        /// Соотношение сторон, при котором свойство OverlayResolution было подсчитано
        /// </summary>
        private float overlayDar;

        /// <summary>
        /// Cached result of CalculateOverlayResolution. It stays null until that method first runs,
        /// and a null value forces the computation.
        /// </summary>
        protected VideoResolution overlayResolution;

        protected bool isCodecExtraDataForceSet = false;
        protected bool isIntermediatePixelFormatChecked = false;

        public virtual byte[] CodecExtraData { get; set; }
        public bool IsActualResolutionVariable { get; set; }
        public StreamFormat SrcStreamFormat { get; protected set; }
        public virtual int SrcWidth { get; protected set; }
        public virtual int SrcHeight { get; protected set; }
        /// <summary>
        /// Row stride of the first captured plane, or 0 when no captured strides exist. Every
        /// Bitmap built in this class uses it as its row step.
        /// </summary>
        public virtual int Dst_Stride => this.Captured_Stride?[0] ?? 0;

        public int DstWidth { get; protected set; }
        public int DstHeight { get; protected set; }
        public virtual CommonPixelFormat DstPixelFormat => CommonPixelFormat.UNKNOWN;

        #region IVideoDecoder Members

        public virtual IntPtr[] DecodedFrame => null;

        public virtual int[] DecodedStrides => null;

        public IntPtr[] CapturedFrame => this.capturedFrame;

        public int[] Captured_Stride => this.capturedFrameLinesize;

        public virtual CommonPixelFormat CapturedPixelFormat => CommonPixelFormat.UNKNOWN;

        public Size DisplayedAreaSize { get; protected set; }

        public Point DisplayedAreaLocation { get; protected set; } = new Point(0, 0);

        public virtual VideoResolution OverlayResolution => this.overlayResolution;

        public event EventHandler<VideoResolutionChangeEventArgs> SrcSizeChanged;

        protected virtual void OnSrcSizeChanged(int width, int height)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call can't leave a null to invoke.
            var srcSizeChanged = SrcSizeChanged;
            if (srcSizeChanged != null)
            {
                srcSizeChanged(this, new VideoResolutionChangeEventArgs(new VideoResolution(width, height)));
            }
        }

        public virtual void InitSwsScale(int width, int height) { }

        public virtual void InitSwsScale(Point displayedAreaLocation, Size displayedAreaSize, int dstWidth, int dstHeight, CommonPixelFormat dstPixFormat) { }

        public Bitmap DecodeFrame(List<byte[]> encodedFrames)
        {
            // An empty list returns null before the lock is taken, and Reset is not called in that
            // case.
            if (encodedFrames.Count == 0) return null;

            lock (this.InternalDisposeLockObject)
            {
                if (this.IsDisposed)
                {
                    return null;
                }

                // Reset takes the same lock again, which is allowed because Monitor locks are
                // re-entrant. The counter therefore restarts at 0 for this batch.
                this.Reset();

                IntPtr decodedFrame = IntPtr.Zero;
                int decodedFrameLength = 0;
                for (int i = 0; i < encodedFrames.Count; i++)
                {
                    try
                    {
                        decodedFrameLength = 0;
                        // Each pass overwrites decodedFrame, so only the last frame's output
                        // survives and the results of earlier frames are discarded.
                        decodedFrame = this.DecodeFrameToPtr(encodedFrames[i], encodedFrames[i].Length, false, out decodedFrameLength);
                    }
                    catch (ThreadAbortException)
                    {
                        throw;
                    }
                    catch (VideoFrameDecodingException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        // Other exceptions are wrapped with this frame's encoded size and its
                        // decoded length, which is reset to 0 before each call.
                        throw new VideoFrameDecodingException(encodedFrames[i].Length, decodedFrameLength, ex);
                    }
                    finally
                    {
                        betweenResetDecodedFrames++;
                    }
                }

                // A zero pointer or a zero length from the last frame yields null. For example, a
                // final frame that produced no picture discards any picture produced by earlier
                // frames.
                if (decodedFrame == IntPtr.Zero || decodedFrameLength == 0) return null;

                // The Bitmap constructor that takes a scan0 pointer uses that memory as its pixel
                // data, so the decoder's buffer must stay valid while the Bitmap is in use.
                return new Bitmap(this.DstWidth, this.DstHeight, this.Dst_Stride, PixelFormat.Format32bppRgb, decodedFrame);
            }
        }

        /// <summary>
        /// Follows the same batch flow as DecodeFrame(List&lt;byte[]&gt;), but takes frames given
        /// as a pointer and a length and returns the raw pointer. decodedFrameLength holds the last
        /// frame's value, and it is 0 for an empty list or a disposed decoder.
        /// </summary>
        public virtual IntPtr DecodeFrameToPtr(List<FrameData> encodedFrames, out int decodedFrameLength)
        {
            decodedFrameLength = 0;
            if(encodedFrames.Count == 0) return IntPtr.Zero;

            IntPtr decodedFrame = IntPtr.Zero;
            lock (this.InternalDisposeLockObject)
            {
                if (this.IsDisposed)
                {
                    return IntPtr.Zero;
                }

                this.Reset();

                for (int i = 0; i < encodedFrames.Count; i++)
                {
                    try
                    {
                        decodedFrame = DecodeFrameToPtr(encodedFrames[i].content_ptr, encodedFrames[i].content_length, false, out decodedFrameLength);
                    }
                    catch (ThreadAbortException)
                    {
                        continue;
                    }
                    catch (VideoFrameDecodingException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        throw new VideoFrameDecodingException(encodedFrames[i].content_length, decodedFrameLength, ex);
                    }
                    finally
                    {
                        betweenResetDecodedFrames++;
                    }
                }
            }
            return decodedFrame;
        }

        /// <summary>
        /// This placeholder returns IntPtr.Zero with a length of 0, so the DecodeFrame wrappers
        /// that call it return null.
        /// </summary>
        public virtual IntPtr DecodeFrameToPtr(IntPtr encodedFramePtr, int encodedFrameLength, bool isKey, out int decodedFrameLength)
        {
            decodedFrameLength = 0;
            return IntPtr.Zero;
        }

        /// <summary>
        /// This placeholder returns IntPtr.Zero with a length of 0, so DecodeFrame(byte[], ...)
        /// returns null.
        /// </summary>
        public virtual IntPtr DecodeFrameToPtr(byte[] encodedFrame, int encodedFrameLength, bool isKey, out int decodedFrameLength)
        {
            decodedFrameLength = 0;
            return IntPtr.Zero;
        }

		public virtual Bitmap DecodeFrame(IntPtr encodedFramePtr, int encodedFrameLength, bool isKey)
		{
			// The unlocked check lets a disposed decoder return quickly. It is repeated inside the
			// lock because disposal can happen between the two checks.
			if (this.IsDisposed)
			{
				return null;
			}

			lock (this.InternalDisposeLockObject)
			{
				if (this.IsDisposed)
				{
					return null;
				}

				try
				{
                    int decodedFrameLength = 0;
                    var decodedFrame = this.DecodeFrameToPtr(encodedFramePtr, encodedFrameLength, isKey, out decodedFrameLength);
					// Only the pointer is tested here, while the batch overload also requires a
					// non-zero decoded length.
					if (decodedFrame != IntPtr.Zero)
					{
						return new Bitmap(DstWidth, DstHeight, Dst_Stride, PixelFormat.Format32bppRgb, decodedFrame);
					}
				}
				catch (ThreadAbortException)
				{
					throw;
				}
				catch (VideoFrameDecodingException)
				{
					throw;
				}
				catch (Exception ex)
				{
					// The wrapper exception always reports the decoded length as 0.
					throw new VideoFrameDecodingException(encodedFrameLength, 0, ex);
				}
			}

			return null;
		}

        public virtual Bitmap DecodeFrame(byte[] encodedFrame, int encodedFrameLength, bool isKey)
        {
            if(this.IsDisposed)
            {
                return null;
            }

            lock (this.InternalDisposeLockObject)
            {
                if (this.IsDisposed)
                {
                    return null;
                }

                try
                {
                    int decodedFrameLength = 0;
                    // Same flow as the pointer overload, but it passes the managed array and the
                    // caller-given length.
                    var decodedFrame = this.DecodeFrameToPtr(encodedFrame, encodedFrameLength, isKey, out decodedFrameLength);
                    if (decodedFrame != IntPtr.Zero)
                    {
                        return new Bitmap(this.DstWidth, this.DstHeight, this.Dst_Stride, PixelFormat.Format32bppRgb, decodedFrame);
                    }
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (VideoFrameDecodingException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new VideoFrameDecodingException(encodedFrameLength, 0, ex);
                }
            }
            return null;
        }

        public virtual void Reset()
        {
            if (this.IsDisposed)
            {
                return;
            }
            lock (this.InternalDisposeLockObject)
            {
                if (this.IsDisposed)
                {
                    return;
                }
                // In this class Reset only clears the counter of decodes since the last reset.
                betweenResetDecodedFrames = 0L;
            }
        }

        #endregion

        protected virtual void CheckIntermediatePixelFormat() { }

        protected void CalculateOverlayResolution(float sar)
        {
            // Display aspect ratio is the sample aspect ratio times the source width over the
            // source height. This is float division, so a zero SrcHeight gives infinity or NaN
            // instead of throwing.
            float dar = (sar * SrcWidth) / SrcHeight;
            // The size is recomputed only when the ratio differs exactly from the cached float or
            // when nothing is cached yet.
            if (dar != overlayDar || overlayResolution == null)
            {
                overlayDar = dar;
                overlayResolution = new VideoResolution();
                overlayResolution.Height = SrcHeight;
                // Height is kept and the width is widened by the ratio; if that exceeds SrcWidth,
                // the width is clamped and the height reduced. For example, 720x576 with sar 16/15
                // gives dar 1.333 and width 768, which is over 720, so the result is 720x540. With
                // sar 1, dar is 1.25 and the result is 720x576.
                overlayResolution.Width = (int)(Math.Ceiling(overlayResolution.Height * dar));
                if (overlayResolution.Width > SrcWidth)
                {
                    overlayResolution.Width = SrcWidth;
                    overlayResolution.Height = (int)(Math.Ceiling(overlayResolution.Width / dar));
                }

                // The doubling is applied after the fit, so for a resolution named "hd1" the
                // height can exceed SrcHeight.
                if (VideoResolution.GetNameByResolution(overlayResolution) == "hd1")
                    overlayResolution.Height *= 2;
            }
        }

        protected override void Dispose(bool disposing) { }
    }
}
