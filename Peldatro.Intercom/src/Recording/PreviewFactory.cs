/*
 * Turns recorded frames into System.Drawing bitmaps. Frames that are already BmpFrame pixels are
 * wrapped directly, and other frames are decoded by a cached decoder. The decoders live in a
 * static dictionary keyed by resolution and codec; each is created on first need and then reused
 * for later frames of the same kind. Initialize must run before any compressed frame is converted,
 * because it creates the dictionary, and DeInitialize disposes all cached decoders. One lock
 * object guards the cache and every use of a decoder.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using Peldatro.FFmpegWrapper;
using SysBitmap = System.Drawing.Bitmap;

namespace Peldatro.Intercom.Recording
{
    public static class PreviewFactory
    {
        /// <summary>
        /// Инициализировать фабрику BmpFrame+.
        /// </summary>
        public static void Initialize()
        {
            lock (decodersLock)
            {
                // Repeated calls keep the existing cache, so decoders already built survive a
                // second Initialize.
                if (decoders != null)
                    return;
                decoders = new Dictionary<string, Peldatro.FFmpegWrapper.BaseVideoDecoder>();
            }
        }
        /// <summary>
        /// Уничтожить фабрику BmpFrame+.
        /// </summary>
        public static void DeInitialize()
        {
            lock (decodersLock)
            {
                // With an empty cache the dictionary stays non-null, so a later Initialize keeps
                // it; after disposal it becomes null and Initialize builds a new one. Before
                // Initialize, or once disposed, it is null and there is nothing to release.
                if (decoders?.Count > 0)
                {
                    foreach (Peldatro.FFmpegWrapper.BaseVideoDecoder dec in decoders.Values)
                        dec.Dispose();
                    decoders.Clear();
                    decoders = null;
                }
            }
        }
        /// <summary>
        /// Stays null until Initialize runs, so a compressed frame converted before Initialize
        /// fails in GetVideoDecoder and is rethrown by CreateBitmapFromFrame.
        /// </summary>
        static Dictionary<string, Peldatro.FFmpegWrapper.BaseVideoDecoder> decoders = null;
        static object decodersLock = new object();

        /// <summary>
        /// Сделать System.Drawing.Bitmap из кадра Frame+.
        /// </summary>
        /// <param name="frame">Frame+.</param>
        /// <returns>System.Drawing.Bitmap.</returns>
        public static SysBitmap CreateBitmapFromFrame(RecordFileStreamBase.RawFrame frame)
        {
            try
            {
                Peldatro.FFmpegWrapper.BaseVideoDecoder decoder = null;

                // A BmpFrame needs no decoder and takes no lock, so it is converted even when the
                // factory is not initialized.
                if (frame is RecordFileStream.BmpFrame)
                    return BmpFrameToBitmap(frame as RecordFileStream.BmpFrame);
                
                // The shared decoder is taken and used under decodersLock, so two threads never
                // decode with it at once and DeInitialize does not dispose it mid-frame.
                lock (decodersLock)
                {
                    // An MP6Frame gets the BSeries decoder keyed by its integer AudioEncodeType.
                    // Any other frame gets the generic decoder keyed by its VideoFormat mapped to
                    // a codec id.
                    if (frame is BSeries.MP6Frame)
                        decoder = GetVideoDecoder(frame.AudioEncodeType, frame.Resolution);
                    else
                        decoder = GetVideoDecoder(frame.VideoFormat.ToFFmpeg52CodecID(), frame.Resolution);
                    
                    // The unmanaged ContentPtr is preferred when it is set, and the managed
                    // Content array is used otherwise. The last argument is true only for VideoI
                    // frames.
                    if (frame.ContentPtr != IntPtr.Zero)
                        return decoder.DecodeFrame(frame.ContentPtr, frame.Length, frame.Type == AudioVideoFormats.FrameType.VideoI);
                    else
                        return decoder.DecodeFrame(frame.Content, frame.Length, frame.Type == AudioVideoFormats.FrameType.VideoI);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one from the BmpFrame path, reaches the caller as a plain
                // Exception carrying this message, with the original exception as InnerException.
                throw new Exception(ErrorMessages.PFCreateBitmapFromFrameError, ex);
            }
        }

        private static Peldatro.FFmpegWrapper.BaseVideoDecoder GetVideoDecoder(int encodeType, Peldatro.AudioVideoFormats.VideoResolution resolution)
        {
            lock (decodersLock)
            {
                var key = GetVideoDecoderKey(encodeType, resolution);
                // Locking again here is allowed because Monitor locks are reentrant for the thread
                // that already holds decodersLock.
                if (decoders.ContainsKey(key))
                    return decoders[key];

                // The BSeries decoder is created with 32bpp RGB output.
                var result = new b900Decoder.BSeriesVideoDecoder(encodeType, resolution, PixelFormat.Format32bppRgb);
                decoders.Add(key, result);

                return result;
            }
        }

        private static Peldatro.FFmpegWrapper.BaseVideoDecoder GetVideoDecoder(Peldatro.FFmpegWrapper.FFmpeg52.CodecID encodeType, Peldatro.AudioVideoFormats.VideoResolution resolution)
        {
            lock (decodersLock)
            {
                var key = GetVideoDecoderKey(encodeType, resolution);

                if (decoders.ContainsKey(key))
                    return decoders[key];

                var result = new Peldatro.FFmpegWrapper.VideoDecoder(encodeType,
                                                                      resolution.Width,
                                                                      resolution.Height,
                                                                      true);
                decoders.Add(key, result);

                return result;
            }
        }

        private static string GetVideoDecoderKey(int encodeType, Peldatro.AudioVideoFormats.VideoResolution resolution)
        {
            // For example, a 704x576 frame with encode type 3 gives "704x576_3". The CodecID
            // overload writes the enum's name in that last part.
            return resolution.Width.ToString() + "x" + resolution.Height.ToString() + "_" + encodeType.ToString();
        }

        private static string GetVideoDecoderKey(Peldatro.FFmpegWrapper.FFmpeg52.CodecID encodeType, Peldatro.AudioVideoFormats.VideoResolution resolution)
        {
            return resolution.Width.ToString() + "x" + resolution.Height.ToString() + "_" + encodeType.ToString();
        }

        private static SysBitmap BmpFrameToBitmap(RecordFileStream.BmpFrame bmpFrame)
        {
            // This Bitmap constructor uses the memory at Frame_Ptr instead of copying it, so that
            // memory must stay valid while the bitmap is in use.
            return new SysBitmap(bmpFrame.Resolution.Width, bmpFrame.Resolution.Height, bmpFrame.Stride, bmpFrame.NetPixelFormat, bmpFrame.Frame_Ptr);
        }
    }
}
