/*
 * Fetches one still image from a camera and hands it out through ImageHandler, reporting problems
 * through ErrorHandler as a status name or a generic message. After SetDevice assigns the camera,
 * GetImage checks its status and starts a background task that asks the device for a snapshot. If
 * no snapshot comes back and the camera is connected, the task subscribes to the frame stream,
 * opening the stream if needed, and decodes the first VideoI frame. One lock guards every flag and
 * is shared by the public calls, the background task and the device callbacks. Stop and Dispose
 * set _isStop, so results that arrive later are dropped.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Peldatro.Camera;
using Peldatro.AudioVideoFormats;
using System.Threading.Tasks;
using VideoSource;
using System.Threading;
using Peldatro.FFmpegWrapper;
using Peldatro.CameraStream;

namespace RenveBex.Forms.MasterGrids.Core.Worker
{
    public partial class DeviceImage : IDisposable
    {
        #region Fields
        /// <summary>
        /// Taken by the public calls, the fetch task and both device event handlers. CloseStream
        /// can take it again inside Dispose because Monitor locks are re-entrant.
        /// </summary>
        private readonly object _sync = new object();

        // Direct access to device
        private IAMCamera _device;

        // Mark if DeviceImage is disposed
        private bool _isDispose;

        // true - image retrieving is stopped, false - image retrieving is running
        private bool _isStop;

        // Indicates that getting of image from camera has started
        private bool _isLoadImage;

        // Need to close stream or no
        private bool _isNeedCloseStream;
        #endregion
        #region Methods
        public DeviceImage()
        {
            _isDispose = false;
            _isStop = true;
            _isLoadImage = false;
            _isNeedCloseStream = false;
        }

        /// <summary>
        /// Get image from camera and assign event ImageHandler
        /// </summary>
        public void GetImage()
        {
            lock (_sync)
            {
                if (_isDispose)
                    return;

                // SetDevice must run first; without a device the caller only gets the generic
                // error.
                if (_device == null)
                {
                    InternalErrorHandler(MainAppMessages.Error);
                    return;
                }

                // Connecting, Disconnected and Rebooting are accepted, since the fetch task or a
                // later status change can still produce an image. Any other status is reported by
                // name.
                if (CheckStatus() == string.Empty)
                {
                    _isStop = false;
                    // Detaching before attaching keeps a single subscription when GetImage is
                    // called again for the same device.
                    _device.CamStatusChanged -= CamStatusChanged;
                    _device.CamStatusChanged += CamStatusChanged;
                    Task.Run(() => GetImageFromDeviceAsync());
                }
                else
                    InternalErrorHandler(_device.status.GetName());
            }
        }

        private async Task GetImageFromDeviceAsync()
        {
            bool entered = false;
            try
            {
                byte[] imageArray = null;
                try
                {
                    // Any exception from the snapshot request is swallowed and treated like an
                    // empty result, which leads to the frame-stream fallback below.
                    imageArray = await _device.GetImageAsync();
                }
                catch
                {
                }

                // The lock is taken only after the device has answered; entered tells finally
                // whether there is a lock to release.
                Monitor.Enter(_sync, ref entered);

                // Stop or Dispose may have run while the task waited on the device; in that case
                // the result is dropped.
                if (_isDispose || _isStop)
                    return;

                if (imageArray != null)
                {
                    using (MemoryStream stream = new MemoryStream(imageArray))
                    {
                        _isLoadImage = true;
                        InternalImageHandler(Image.FromStream(stream));
                        _isLoadImage = false;
                    }
                }
                else
                {
                    // There is no snapshot, so a connected camera falls back to decoding a frame
                    // from its video stream.
                    if (_device.status == ConStatus.Connected)
                    {
                        StartFrameRecived();
                    }
                    else if (_device.status == ConStatus.Rebooting)
                    {
                        // The flag is set before the reconnect so that Dispose closes the stream
                        // the reconnect opens. A later change to Connected reaches
                        // CamStatusChanged, which starts frame capture.
                        _isNeedCloseStream = true;
                        _device.ConnectWithAdditionalFunction(ConnectAdditionalFunction.VideoStream, TimeSpan.FromSeconds(60));
                    }
                    else
                        InternalErrorHandler(_device.status.GetName());
                }
            }
            finally
            {
                if (entered)
                    Monitor.Exit(_sync);
            }
        }

        private void StartFrameRecived()
        {
            // This guard keeps CameraFrameRecived from being attached twice when the fetch task
            // and a status change both get here.
            if (_isLoadImage == false)
            {
                _isLoadImage = true;
                _device.FrameRecived += CameraFrameRecived;

                // Only a stream opened here is flagged for closing, so Dispose leaves an already
                // running stream alone.
                if (_device.VideoStreamState != StreamState.Started)
                {
                    _isNeedCloseStream = true;
                    _device.GetVideoStream();
                }
            }
        }

        /// <summary>
        /// Cancel getting image from camera
        /// </summary>
        public void Stop()
        {
            lock (_sync)
            {
                // The frame handler stays attached; CameraFrameRecived detaches itself on its next
                // call once it sees _isStop.
                _isStop = true;
                _isLoadImage = false;
                _device.CamStatusChanged -= CamStatusChanged;
            }
        }

        /// <summary>
        /// Dispose DeviceImage
        /// </summary>
        public void Dispose()
        {
            lock (_sync)
            {
                // Repeated calls return here, so events are detached and the stream is closed only
                // once.
                if (_isDispose)
                    return;

                _isDispose = true;

                _isStop = true;
                _isLoadImage = false;

                if (_device != null)
                {
                    _device.CamStatusChanged -= CamStatusChanged;
                    _device.FrameRecived -= CameraFrameRecived;
                }

                CloseStream();
            }
        }

        private void CloseStream()
        {
            lock (_sync)
            {
                // The stream is closed only when this instance opened or reconnected it, and only
                // if it is still running.
                if (_isNeedCloseStream == true)
                {
                    _isNeedCloseStream = false;

                    if (_device.VideoStreamState == StreamState.Started)
                    {
                        _device.CloseVideoStream();
                    }
                }
            }
        }

        /// <summary>
        /// Empty while the device is connected or on its way to a connection, otherwise the name of its status
        /// </summary>
        private string CheckStatus()
        {
            switch (_device.status)
            {
                case ConStatus.Connected:
                case ConStatus.Connecting:
                case ConStatus.Disconnected:
                case ConStatus.Rebooting:
                    return string.Empty;
                default:
                    return _device.status.GetName();
            }
        }

        private void InternalImageHandler(Image image)
        {
            if (ImageHandler != null)
                ImageHandler(image);
        }

        private void InternalErrorHandler(string error)
        {
            if (ErrorHandler != null)
                ErrorHandler(error);
        }

        /// <summary>
        /// Set device for use
        /// </summary>
        public IAMCamera SetDevice 
        {
            set
            {
                lock (_sync)
                {
                    // Detaches from the previous device so its events stop reaching this instance,
                    // and clears the load flag so frames from the new device can be subscribed to.
                    if (_device != null)
                    {
                        _device.CamStatusChanged -= CamStatusChanged;
                        _device.FrameRecived -= CameraFrameRecived;
                        _isLoadImage = false;
                    }
                    _device = value;
                    _device.CamStatusChanged -= CamStatusChanged;
                    _device.CamStatusChanged += CamStatusChanged;
                }
            }
        }

        private void CamStatusChanged(object sender, object status)
        {
            lock (_sync)
            {
                if (_isDispose || _isStop)
                {
                    return;
                }

                // Connected starts frame capture, Disconnected and Connecting are waited out, and
                // every other status is reported by name.
                if (_device.status == ConStatus.Connected)
                {
                    StartFrameRecived();
                }
                else if (_device.status == ConStatus.Disconnected) // nothing to do
                {

                }
                else if (_device.status == ConStatus.Connecting) // nothing to do
                {

                }
                else
                {
                    InternalErrorHandler(_device.status.GetName());
                }
            }
        }

        private void CameraFrameRecived(object sender, object frameData)
        {
            lock (_sync)
            {
                if (_isDispose || _isStop)
                {
                    _device.FrameRecived -= CameraFrameRecived;
                    return;
                }
                try
                {
                    // Frames of other types are skipped and the handler stays attached, so capture
                    // waits for the first VideoI frame.
                    if (((BaseFrame)frameData).Type == FrameType.VideoI)
                    {
                        // Detaching before decoding means one request yields one image.
                        _device.FrameRecived -= CameraFrameRecived;
                        StreamFrame streamFrame = (StreamFrame)frameData;
                        // A decoder is built from the sending camera's stream info for this frame
                        // only and disposed after it; an unsupported format throws into the catch
                        // below.
                        using (BaseVideoDecoder videoDecoder = CreateVideoDecoder(((IAMCamera)sender).StreamInfo))
                        {
                            Bitmap bitmap = null;
                            bitmap = videoDecoder.DecodeFrame(streamFrame.Content, streamFrame.ContentLength, true);
                            if (bitmap == null)
                            {
                                // The decode is retried once with the same data if the first
                                // attempt returns null.
                                bitmap = videoDecoder.DecodeFrame(streamFrame.Content, streamFrame.ContentLength, true);
                            }

                            // CovertBitmapToImage returns null for a null bitmap, so subscribers
                            // receive null if both decodes fail. The returned image is built from
                            // bytes, so the bitmap can be disposed right after.
                            InternalImageHandler(ImageWorker.CovertBitmapToImage(bitmap));
                            if (bitmap != null)
                            {
                                bitmap.Dispose();
                            }

                            _isLoadImage = false;
                        }
                    }
                }
                catch
                {
                    // Any failure in casting, decoding or the handler detaches capture, clears the
                    // load flag and reports the generic error.
                    _device.FrameRecived -= CameraFrameRecived;
                    _isLoadImage = false;
                    InternalErrorHandler(MainAppMessages.Error);
                }
            }
        }

        private BaseVideoDecoder CreateVideoDecoder(StreamInfo streamInfo)
        {
            BaseVideoDecoder videoDecoder = null;

            VideoResolution resolution = streamInfo.Resolution;
            CommonPixelFormat pixelFormat = CommonPixelFormat.BGR24;

            // HI264 gets HiVideoDecoder with BGR24 output, NONE throws, and every other format
            // goes to VideoDecoder57 at the stream's resolution.
            if (streamInfo.VideoFormat == StreamFormat.HI264)
            {
                videoDecoder = new HiVideoDecoder(streamInfo.VideoFormat, resolution.Width, resolution.Height, pixelFormat);
            }
            else if (streamInfo.VideoFormat == StreamFormat.NONE)
            {
                throw new MediaFormatNotSupportedException(streamInfo.VideoFormat.ToString());
            }
            else
            {
                videoDecoder = new VideoDecoder57(streamInfo.VideoFormat, resolution.Width, resolution.Height, true);
            }

            return videoDecoder;
        }
        #endregion
        #region Events
        /// <summary>
        /// Event return image from camera
        /// </summary>
        public event Action<Image> ImageHandler;

        /// <summary>
        /// Event return error
        /// </summary>
        public event Action<string> ErrorHandler; 
        #endregion
    }
}
