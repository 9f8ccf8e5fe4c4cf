/*
 * Wraps a GDI+ Bitmap as a video frame: Fill stores the bitmap with its stream metadata, locks its
 * pixels read-only and publishes the locked buffer's first-row pointer and byte size as the frame
 * content. The lock lasts until DisposeBmp unlocks and disposes the bitmap, on the next Fill, when
 * a copy overwrites the frame, or on Dispose. Frame_Ptr and Stride lock lazily when a bitmap is
 * held unlocked, as after CopyTo hands a destination its cloned bitmap.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;
using Peldatro.RecordFileStreamBase;

namespace Peldatro.RecordFileStream
{
    public class BmpFrame : RawFrame
    {
        #region Fields

        /// <summary>
        /// The frame owns this bitmap and disposes it in DisposeBmp, so a bitmap passed to Fill
        /// must not be disposed or reused by the caller.
        /// </summary>
        private Bitmap bmp;

        /// <summary>
        /// Non-null exactly while the bitmap is locked; its Scan0 and Stride feed Frame_Ptr, Stride
        /// and the content pointer.
        /// </summary>
        private System.Drawing.Imaging.BitmapData bmpData;

        #endregion

        #region Properties

        public System.Drawing.Imaging.PixelFormat NetPixelFormat
        {
            get => netPixelFormat;
        }

        public override FrameType Type { get => FrameType.Bmp; }

        public override bool IsVideo { get => true; }

        public override IntPtr Frame_Ptr
        {
            get
            {
                lock (isDisposed)
                {
                    if ((bool)isDisposed)
                        return IntPtr.Zero;

                    if (bmp == null)
                        return IntPtr.Zero;

                    // The lock taken here is kept, so later reads return the same pointer until
                    // DisposeBmp unlocks it.
                    if (bmpData == null)
                        bmpData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, bmp.PixelFormat);

                    return bmpData != null ? bmpData.Scan0 : IntPtr.Zero;
                }
            }
        }

        public override int Frame_Length
        {
            get
            {
                lock (isDisposed)
                {
                    if ((bool)isDisposed)
                        return 0;

                    // GDI+ pads each row to a multiple of four bytes: a 638-pixel-wide 24-bit
                    // bitmap has stride 1916, not 1914, so 480 rows give 919680 bytes.
                    return Stride * resolution.Height;
                }
            }
        }

        public override int Stride
        {
            get
            {
                if (bmp == null)
                    return 0;

                if (bmpData == null)
                    bmpData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, bmp.PixelFormat);

                return bmpData != null ? bmpData.Stride : 0;
            }
            // The row size always comes from the locked bitmap, so assigned values, including the
            // one CopyTo writes, are discarded.
            set { }
        }

        #endregion

        #region Methods

        public void Fill(Bitmap bmp, DateTime frameTime, FrameStream frameStream)
        {
            lock (isDisposed)
            {
                if ((bool)isDisposed)
                    return;

                StreamPosition = frameStream.StreamPosition;
                resolution = new VideoResolution(bmp.Width, bmp.Height);
                videoFormat = StreamFormat.Common;
                netPixelFormat = bmp.PixelFormat;
                this.frameTime = frameTime;
                // pixelFormat is set to BGR24 on every fill, while the bitmap's real format is
                // kept in netPixelFormat.
                pixelFormat = CommonPixelFormat.BGR24;

                fileFullName = frameStream.FileFullName;
                ip = frameStream.IP;
                channel = frameStream.Channel;
                deviceName = frameStream.DeviceName;

                // DisposeBmp nulls bmpData, so the check below locks the new bitmap instead of
                // keeping the old lock.
                DisposeBmp();

                this.bmp = bmp;

                if (bmp != null)
                {
                    if (bmpData == null)
                        bmpData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, bmp.PixelFormat);

                    contentPtr = bmpData != null ? bmpData.Scan0 : IntPtr.Zero;
                    contentPtrLength = length = Stride * resolution.Height;
                }
            }
        }

        public override void CopyTo(RawFrame destFrame)
        {
            // A destination that holds a bitmap of its own unlocks and disposes it first, so its
            // pixel pointer is not taken for a buffer of the base copy. The base copy runs next,
            // then the bitmap is deep-cloned so that each frame owns and disposes its own bitmap.
            // The clone is not locked here; its Frame_Ptr locks it on first use.
            if (destFrame is BmpFrame)
                ((BmpFrame)destFrame).DisposeBmp();

            base.CopyTo(destFrame);

            destFrame.Stride = Stride;

            if (destFrame is BmpFrame)
                ((BmpFrame)destFrame).bmp = (System.Drawing.Bitmap)bmp.Clone();
        }

        /// <summary>
        /// A disposed frame clones to null; otherwise the new frame gets its own bitmap copy
        /// through CopyTo.
        /// </summary>
        public override object Clone()
        {
            lock (isDisposed)
            {
                if ((bool)isDisposed)
                    return null;

                BmpFrame f = new BmpFrame();
                CopyTo(f);

                return f;
            }
        }

        /// <summary>
        /// Unlocking must precede disposal; errors are swallowed and the finally blocks null both
        /// fields, so a second call only resets the content fields.
        /// </summary>
        private void DisposeBmp()
        {
            if (bmpData != null)
            {
                try
                {
                    if (bmp != null)
                        bmp.UnlockBits(bmpData);
                }
                catch { }
                finally
                {
                    bmpData = null;
                }
            }

            if (bmp != null)
            {
                try
                {
                    bmp.Dispose();
                }
                catch { }
                finally { bmp = null; }
            }

            // Clears the content so nothing keeps pointing into the freed pixel buffer.
            contentPtr = IntPtr.Zero;
            contentPtrLength = 0;
            length = 0;
        }

        protected override void Dispose(bool disposing)
        {
            DisposeBmp();
            base.Dispose(disposing);
        }

        #endregion
    }
}
