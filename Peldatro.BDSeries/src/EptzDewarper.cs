/*
 * Turns fisheye video into a flat pan/tilt/zoom view for one camera. Setup runs Init (geometry),
 * then InitializeObject (camera resolution and a native fisheye handle); setting EPTZOn to true
 * calls StartTransformation, which sets native parameters, obtains a decoder shared through the
 * camera's joint-use parameters, and starts a dewarp thread. Frames enter through
 * AddFrameToDecodeQueue; the decoder's newFrameDecoded signal sets an AutoResetEvent, and the
 * thread takes a ready frame, calls the native dewarp into a reused buffer frame and raises
 * FrameReady. Pan, Tilt and Zoom are changed by the control methods and read by that thread. All
 * native calls on the handle go through eptzDllSync, and ClearEPTZFields tears everything down.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using Peldatro.Player;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.CameraStream;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.AVIWrapper;
using VideoSource;
using System.Text;
using Peldatro.Log4net.Extensions;

namespace Peldatro.BDSeries
{
    public class EptzDewarper
    {
        #region Константы

        /// <summary>
        /// Минимальное значение зума
        /// </summary>
        private const float minZoomVal = 0.5f;

        /// <summary>
        /// Максимальное значение зума
        /// </summary>
        private const float maxZoomVal = 3.0f;

        #endregion

        /// <summary>
        /// Single output frame reused for every dewarped picture; each FrameReady call hands out
        /// this same object, whose content the next dewarp overwrites. It survives thread restarts
        /// until ClearEPTZFields disposes it.
        /// </summary>
        private CoreFrame bufferFrame;

        private Thread dewarpThread;

        #region Делегаты

        public delegate void FrameReadyHandler(BaseFrame streamFrame);

        #endregion

        #region События

        private FrameReadyHandler frameReady;

        #region

        /// <summary>
        /// Synchronized accessors lock on this instance. Removing before adding means subscribing
        /// the same delegate twice still leaves one subscription.
        /// </summary>
        public event FrameReadyHandler FrameReady
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                frameReady -= value;
                frameReady += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                frameReady -= value;
            }
        }

        #endregion

        #endregion

        #region Свойства

        private Camera cam;
        private EPTZCamLocation location;
        private FishEyeProjection projection;
        private int diameter;
        private float focalLength;

        /// <summary>
        /// Set true by either Init overload and false only by ClearEPTZFields.
        /// </summary>
        public bool IsInitialized { get; private set; }
        /// <summary>
        /// Output size of the dewarp: empty until InitializeObject sets it to the camera
        /// resolution, then changed by UpdateMaximumSizeControl to the largest size among the
        /// registered players.
        /// </summary>
        public Size MaxControlSize { get; private set; }

        public EptzDecoder Decoder { get; private set; }

        /// <summary>
        /// Video frames reach the decoder only while this is true; audio frames ignore it.
        /// </summary>
        public bool FrameSender { get; set; }

        #endregion

        public EptzDewarper(Camera cam)
        {
            this.cam = cam;
        }

        /// <summary>
        /// Requires cam.jointUseElement to be non-null. When its Parameters exist, the values are
        /// also stored as EPTZInitParams, so they can be read back from the camera later, for
        /// example and passed to the other Init overload, which does not store them.
        /// </summary>
        public void Init(
            EPTZCamLocation location,
            FishEyeProjection projection,
            int diameter,
            float focalLength)
        {
            this.location = location;
            this.projection = projection;
            this.diameter = diameter;
            this.focalLength = focalLength;

            IsInitialized = true;

            // Если проинициализировали с камеры - то сохраняем параметры в объекте камеры
            if (cam.jointUseElement.Parameters != null)
            {
#pragma warning disable IDE0009 // Добавить указание "this."
                cam.jointUseElement.Parameters.EPTZInitParams = new InitialEPTZParams(location, projection, diameter, focalLength);
#pragma warning restore IDE0009 // Добавить указание "this."
            }
        }

        public void Init(InitialEPTZParams param)
        {
            this.location = param.Location;
            this.projection = param.Projection;
            this.diameter = param.Diameter;
            this.focalLength = param.FocalLength;

            IsInitialized = true;
        }

        /// <summary>
        /// Returns a new snapshot object, so changing it does not affect this dewarper.
        /// </summary>
        public InitialEPTZParams GetParams()
        {
            return new InitialEPTZParams(this.location, this.projection, this.diameter, this.focalLength);
        }

        #region

        /// <summary>
        /// Guards every call that uses dll_ptz_handle: SetParameters, both dewarp calls and
        /// Fisheye_Free, so the handle cannot be freed in the middle of a dewarp.
        /// </summary>
        private object eptzDllSync = new object();

        /// <summary>
        /// Copy of the current profile resolution taken in InitializeObject; used both for the
        /// native input size and for the input bitmap header.
        /// </summary>
        private VideoResolution CamResolution = new VideoResolution();

        private ConString conString;
        private StreamInfo streamInfo;

        /// <summary>
        /// Starts at the lowest value the Zoom setter allows.
        /// </summary>
        private float zoom = 0.5f;

        //после коррекции параметров зума, максимально возможные углы изменяются, поэтому необходимо ввести ограничения, для избежания ошибок при dewarp`е 
        private int rotationLimit = 60;

        #endregion

        #region Поля

        private bool ePtzOn;

        #endregion

        //Xаш-таблица. При изменении размера какого-либо плеера в ней происходит поиск контрола с 
        //максимальным достигнутым размером и этот размер устанавливается в качестве размера выходного изображения
        public Dictionary<IAMPlayer, Size> playerSizeList = new Dictionary<IAMPlayer, Size>();

        /// <summary>
        /// AutoResetEvent: each Set releases one WaitOne. If two frames are decoded before the
        /// thread waits again, it wakes once and takes one frame; the other waits for the next
        /// signal.
        /// </summary>
        AutoResetEvent re = new AutoResetEvent(false);

        /// <summary>
        /// -1 means no native object. InitializeObject creates one only while the value is -1, and
        /// ClearEPTZFields frees it and resets it to -1.
        /// </summary>
        int dll_ptz_handle = -1;
        Avi.BITMAPINFOHEADER bihInImage, bihOutImage;

        /// <summary>
        /// Only fills MaxControlSize when it is empty, so a size already set from players survives
        /// repeated calls. If Fisheye_NewObj throws, the failure is published and the handle stays
        /// -1.
        /// </summary>
        public void InitializeObject(ConString conString, StreamInfo streamInfo)
        {
            this.CamResolution.CopyValues(cam.Profiles.Current.Resolution);

            this.conString = conString;
            this.streamInfo = streamInfo;

            //так как дллка имеет ограничения в обмене информации только в виде кода, 
            //дллка не использует размеры контрола, для этого ей передается аргумент - 
            //максимальный размер среди всех плееров, задействованных в данный момент
            if (MaxControlSize.IsEmpty)
            {
                MaxControlSize = (Size) CamResolution;
            }
            try
            {
                if (dll_ptz_handle == -1)
                {
                    dll_ptz_handle = FishEyeNativeMethods.Fisheye_NewObj();
                }
            }
            catch (Exception e)
            {
                ExceptionManager.Publish(new FisheyeInitializationException(conString, e));
            }
        }

        /// <summary>
        /// Runs in this order: native parameters, decoder, then bitmap headers, then the thread. A
        /// new thread is started only when none is alive; if ePTZ is switched off and back on while
        /// the old thread still runs, that thread simply keeps looping.
        /// </summary>
        private void StartTransformation()
        {
            SetParameters();
            CreateDecoder();
            InitializationImageOptions();

            if (dewarpThread == null || !dewarpThread.IsAlive)
            {
                dewarpThread = new Thread(Dewarp_FishEyeImage);
                // Thread name carries the camera host and channel, so it can be told apart per
                // device.
                dewarpThread.Name = string.Format("Поток деварпирования видеофреймов устройства {0} канал {1}", this.conString.HttpHost, conString.channel);
                dewarpThread.Start();
            }
        }

        /// <summary>
        /// Double-checked locking on the joint element's SyncRoot, so one decoder is created per
        /// joint element and later callers reuse it. Creation throws CameraParamsReceptionException
        /// when streamInfo is null or its width or height is 0; a reused decoder skips that check.
        /// The handler is subscribed and Start(this) is called on every path.
        /// </summary>
        private void CreateDecoder()
        {
            if (cam.jointUseElement.Parameters.eptzDecoder == null)
            {
                lock (cam.jointUseElement.SyncRoot)
                {
                    if (cam.jointUseElement.Parameters.eptzDecoder == null)
                    {
                        if (streamInfo == null || streamInfo.Resolution.Width == 0 || streamInfo.Resolution.Height == 0)
                        {
                            throw new CameraParamsReceptionException(conString, "video resolution", "");
                        }
                        Decoder = new EptzDecoder(streamInfo, conString);
                        cam.jointUseElement.Parameters.eptzDecoder = Decoder;

                    }
                    else
                    {
                        Decoder = cam.jointUseElement.Parameters.eptzDecoder;
                    }
                }
            }
            else
            {
                Decoder = cam.jointUseElement.Parameters.eptzDecoder;
            }
            Decoder.newFrameDecoded += NewFrameDecoded;
            Decoder.Start(this);
        }
        public void SetParameters()
        {
            try
            {
                lock (eptzDllSync)
                {
                    // The optical centre is passed as half the resolution in each axis; for
                    // example, 1920x1080 gives 960 and 540. Exceptions are published rather than
                    // rethrown.
                    FishEyeNativeMethods.Fisheye_SetParameters(this.dll_ptz_handle, CamResolution.Width, CamResolution.Height, CamResolution.Width / 2, CamResolution.Height / 2, this.diameter, this.focalLength, (int) this.projection, 0, ref this.bihInImage);
                }
            }
            catch (Exception e)
            {
                ExceptionManager.Publish(new SetFishEyeParametrsException(conString, e));
            }
        }
        /// <summary>
        /// 32 bits per pixel means 4 bytes per pixel, matching the width * height * 4 buffer size
        /// used in the dewarp loop. The output header starts blank; after each dewarp the loop
        /// reads its biSizeImage, biWidth and biHeight.
        /// </summary>
        private void InitializationImageOptions()
        {
            bihInImage = new Avi.BITMAPINFOHEADER();
            bihInImage.biSize = Marshal.SizeOf<Avi.BITMAPINFOHEADER>(bihInImage);
            bihInImage.biPlanes = 1;
            bihInImage.biBitCount = 32;
            bihInImage.biWidth = CamResolution.Width;
            bihInImage.biHeight = CamResolution.Height;

            bihOutImage = new Avi.BITMAPINFOHEADER();
        }

        #region Методы

        /// <summary>
        /// Takes the width and height maxima separately; players of 640x480 and 800x360 give
        /// 800x480. Players are updated only when that size differs from the current one, and each
        /// key is cast to GroundPlayer, so any other IAMPlayer type makes the cast throw. An empty
        /// list changes nothing.
        /// </summary>
        public void UpdateMaximumSizeControl()
        {
            if (this.playerSizeList.Count > 0)
            {
                Size maxSize = new Size();
                foreach (Size playerSize in playerSizeList.Values)
                {
                    maxSize = new Size(Math.Max(maxSize.Width, playerSize.Width), Math.Max(maxSize.Height, playerSize.Height));
                }

                if (maxSize != this.MaxControlSize)
                {
                    foreach (IAMPlayer player in playerSizeList.Keys)
                    {
                        ((GroundPlayer) player).SetSrcSizeForResizer(maxSize, true);
                    }
                    this.MaxControlSize = maxSize;
                }
            }
        }

        /// <summary>
        /// The delta goes through the Zoom setter, so the result is clamped to 0.5..3.0 and a
        /// change past a bound may do nothing. On a real change, rotationLimit becomes 60 -
        /// (int)((Zoom - 1) * 10): zoom 2.0 gives 50, 3.0 gives 40, 0.5 gives 65. Tilt is then
        /// pulled inside plus or minus that limit; Pan is not adjusted here.
        /// </summary>
        public void ChangeZoomParameters(float zoomParameters)
        {
            float oldZoom = this.zoom;
            this.Zoom += zoomParameters;
            if (oldZoom != this.zoom)
            {
                this.rotationLimit = 60 - (int) ((this.Zoom - 1) * 10);
                if (this.Tilt > this.rotationLimit)
                    this.Tilt = this.rotationLimit;
                else if (this.Tilt < this.rotationLimit * -1)
                    this.Tilt = this.rotationLimit * -1;
            }
        }

        /// <summary>
        /// Resets the view direction only; zoom keeps its value.
        /// </summary>
        public void SetHomePosition()
        {
            this.Tilt = 0;
            this.Pan = 0;
        }

        /// <summary>
        /// For a wall mount, pan is inverted and a step that would take Pan beyond plus or minus
        /// rotationLimit is dropped, not clamped: Pan 55 with limit 60 and rotate_value -10 becomes
        /// +10, and 65 is refused. For other mounts, pan wraps: 350 + 20 gives 370, then 10;
        /// exactly 360 becomes 0. Tilt uses the same all-or-nothing limit check.
        /// </summary>
        public void ChangePanTiltParameters(int rotate_value, EPTZFunction direction)
        {
            if (direction == EPTZFunction.Pan)
                if (this.location == EPTZCamLocation.Wall)
                {
                    rotate_value *= -1;
                    if (Math.Abs(this.Pan + rotate_value) <= this.rotationLimit)
                        this.Pan += rotate_value;
                }
                else
                {
                    this.Pan += rotate_value;
                    if (Math.Abs(this.Pan) >= 360) this.Pan -= Math.Sign(this.Pan) * 360;
                }
            if (direction == EPTZFunction.Tilt)
                if (Math.Abs(this.Tilt + rotate_value) <= this.rotationLimit)
                    this.Tilt += rotate_value;
        }

        #region

        /// <summary>
        /// Out-of-range values are clamped to the nearest bound instead of being rejected.
        /// </summary>
        public float Zoom
        {
            get
            {
                return zoom;
            }
            set
            {
                if (value < minZoomVal)
                {
                    zoom = minZoomVal;
                    return;
                }
                else if (value > maxZoomVal)
                {
                    zoom = maxZoomVal;
                    return;
                }
                else zoom = value;
            }
        }

        public int Pan { get; set; }

        public int Tilt { get; set; }

        /// <summary>
        /// Switching on starts the transformation. Switching off only lets the loop condition fail
        /// and calls cam.ePTZEnabledChanged(false, false); a thread blocked in WaitOne stays there
        /// until another signal, which ClearEPTZFields handles with Join and then Abort.
        /// </summary>
        public bool EPTZOn
        {
            get
            {
                return this.ePtzOn;
            }
            set
            {
                if (this.ePtzOn != value)
                {
                    this.ePtzOn = value;
                    if (value)
                    {
                        // Инициируем преобразование, когда включается ePTZ
                        this.StartTransformation();
                    }
                    else
                    {
                        this.cam.ePTZEnabledChanged(false, false);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns false for a null frame or while ePTZ is off. Audio goes straight to FrameReady
        /// and returns true; video is queued only when a decoder exists and FrameSender is true,
        /// and the decoder's return value is passed back.
        /// </summary>
        public bool AddFrameToDecodeQueue(StreamFrame frame)
        {
            if (frame != null)
            {
                if (EPTZOn)
                {
                    if (frame.Type == FrameType.Audio)
                    {
                        this.OnFrameReady(frame);
                        return true;
                    }
                    if (Decoder != null && this.FrameSender)
                    {
                        return Decoder.AddFrameToDecodeQueue(frame);
                    }
                }
            }
            return false;
        }

        private void NewFrameDecoded()
        {
            re.Set();
        }

        /// <summary>
        /// Выполнение преобразования картинки fisheye в нормальный вид
        /// </summary>
        private void Dewarp_FishEyeImage()
        {
            CoreFrame frame = null;
            FrameType type = default;
            int destIntPtrLength = 0;

            // Created once and kept across thread runs, so a restarted thread reuses it.
            if (this.bufferFrame == null)
            {
                this.bufferFrame = new CoreFrame();
                this.bufferFrame.VideoFormat = StreamFormat.PELDATRO_UNION_VIDEO_FRAME;
                this.bufferFrame.frameType = "video";
            }

            try
            {
                while (EPTZOn)
                {
                    re.WaitOne();

                    frame = Decoder.ReadyFrames?.Get();

                    if (frame != null)
                    {
                        type = frame.Type;

                        // Максимальный размер выходного изображения (размер контрола кинокамеры)
                        Size outputSize = this.MaxControlSize;
                        // Длина буфера
                        int maxDestinationBufferLength = outputSize.Width * outputSize.Height * 4;


                        // destIntPtrLength is local and starts at 0, so the first frame of every
                        // thread run reallocates, freeing any block left from a previous run.
                        // After that the buffer only grows; a smaller output size keeps the larger
                        // block.
                        if (maxDestinationBufferLength > destIntPtrLength)
                        {
                            // Если необходимый размер больше, чем текущий размер буфера, то выделяем буфер
                            if(bufferFrame.ContentPtr != IntPtr.Zero)
                                Marshal.FreeHGlobal(bufferFrame.ContentPtr);
                            this.bufferFrame.ContentPtr = Marshal.AllocHGlobal(maxDestinationBufferLength);
                            destIntPtrLength = maxDestinationBufferLength;
                        }

                        // Re-checked after the possibly slow allocation, so no native call starts
                        // once ePTZ has been switched off.
                        if (!EPTZOn) break;
                        //Dewarping:
                        // В противном случае происходит обращение к уже высвобожденным ресурсам
                        try
                        {
                            lock (this.eptzDllSync)
                            {
                                // Ceiling mounts use Fisheye_Dewarp and every other location uses
                                // the wall variant. A frame with a zero content pointer is not
                                // passed to either call.
                                if (this.location == EPTZCamLocation.Ceiling && frame.ContentPtr != IntPtr.Zero)
                                {
                                    FishEyeNativeMethods.Fisheye_Dewarp(this.dll_ptz_handle, this.Pan, this.Tilt, this.zoom, ref bihInImage, frame.ContentPtr, ref bihOutImage, this.bufferFrame.ContentPtr, outputSize.Width, outputSize.Height);
                                }
                                else if (frame.ContentPtr != IntPtr.Zero)
                                {
                                    FishEyeNativeMethods.Fisheye_Wall_Dewarp(this.dll_ptz_handle, this.Pan, this.Tilt, this.zoom, ref bihInImage, frame.ContentPtr, ref bihOutImage, this.bufferFrame.ContentPtr, outputSize.Width, outputSize.Height);
                                }
                            }
                        }
                        catch (ThreadAbortException)
                        {
                            return;
                        }
                        catch (Exception e)
                        {
                            SetDewarpFishEyeImageException seE = new SetDewarpFishEyeImageException(outputSize.Width, outputSize.Height, this.Pan, this.Tilt, this.zoom, e);
                            ExceptionManager.Publish(new DewarpFrameException(conString, seE));
                        }

                        // Для того, чтобы в очередь плеера попадали рескейлированный кадры, размер которых был заранее определен, 
                        // нужно изменить длину буфера на то значение, которое передается в дллку после dewarp`a. Поэтому
                        // вводится переменная, которая будет хранить это значение
                        this.bufferFrame.Stride = outputSize.Width * 4;
                        // Length comes from biSizeImage as written by the native call, not from
                        // the allocated buffer size.
                        this.bufferFrame.ContentPtrLength = this.bufferFrame.Length = this.bihOutImage.biSizeImage;
                        // The existing resolution object is updated in place rather than replaced.
                        if (bufferFrame.FrameResolution == null)
                        {
                            bufferFrame.FrameResolution = new VideoResolution(bihOutImage.biWidth, bihOutImage.biHeight);
                        }
                        else
                        {
                            bufferFrame.FrameResolution.Width = bihOutImage.biWidth;
                            bufferFrame.FrameResolution.Height = bihOutImage.biHeight;
                        }

                        this.bufferFrame.Type = type;

                        OnFrameReady(this.bufferFrame);
                    }
                }
            }
            catch (ThreadAbortException)
            {
                return;
            }
            finally
            { 
                // On exit, disposes the frame last taken from ReadyFrames.
                if(frame != null)
                {
                    frame.Dispose();
                    frame = null;
                }
            }
        }

        #endregion

        #region Методы

        /// <summary>
        /// Teardown order: EPTZOn = false first, so the loop condition fails, then up to 200 ms for
        /// the thread to finish before Abort, and Reset drops any pending signal. Next, the decoder
        /// is stopped and unsubscribed, but it stays in the joint parameters; SetDecoderToNull
        /// removes it from there. Last, the native object is freed under the lock and the buffer
        /// frame is disposed. A failure at one stage is published and the later stages still run.
        /// </summary>
        public void ClearEPTZFields()
        {
            this.EPTZOn = false;

            #region Остановка потока деварпирования и потока декодирования

            try
            {
                if (dewarpThread != null && !dewarpThread.Join(200))
                {
                    dewarpThread.Abort();
                }
            }
            catch (Exception e)
            {
                ExceptionManager.Publish(new EPTZWrapperDisposeException(conString, e));
            }
            finally
            {
                dewarpThread = null;
                re.Reset();
            }

            if (Decoder != null)
            {
                Decoder.Stop(this);

                Decoder.newFrameDecoded -= NewFrameDecoded;

                Decoder = null;
            }
            #endregion
            try
            {
                if (dll_ptz_handle != -1)
                {
                    lock (this.eptzDllSync)
                    {
                        FishEyeNativeMethods.Fisheye_Free(this.dll_ptz_handle);
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionManager.Publish(new EPTZWrapperDisposeException(conString, e));
            }
            finally
            {
                dll_ptz_handle = -1;
                this.IsInitialized = false;
                this.ePtzOn = false;
            }

            try
            {
                bufferFrame?.Dispose();
            }
            catch (Exception e)
            {
                ExceptionManager.Publish(new EPTZWrapperDisposeException(conString, e));
            }
            finally
            {
                bufferFrame = null;
            }
        }

        /// <summary>
        /// Decoder must be non-null here. Clearing the shared slot makes the next CreateDecoder
        /// build a new decoder; this method does not stop the current one.
        /// </summary>
        public void SetDecoderToNull()
        {
            Decoder.newFrameDecoded -= this.NewFrameDecoded;
            cam.jointUseElement.Parameters.eptzDecoder = null;
        }
        #endregion

        /// <summary>
        /// The ?. call reads the delegate once, so a handler removed on another thread during the
        /// call does not cause a null dereference.
        /// </summary>
        private void OnFrameReady(BaseFrame streamFrame)
        {
            this.frameReady?.Invoke(streamFrame);
        }
    }
}
