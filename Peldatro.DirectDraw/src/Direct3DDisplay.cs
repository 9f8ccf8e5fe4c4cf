/*
 * Shows decoded video frames in a Windows Forms control through Managed DirectX Direct3D 9. When a
 * control is attached, ConnectedToParentControl picks the adapter under the control and fills
 * PresentParameters with a windowed, lockable back buffer as large as the biggest display.
 * CreateResource then creates or resets the device and makes an offscreen surface at the video's
 * resolution in the back buffer's format. ShowFrame copies one frame into that surface, stretches
 * the cropped srcRect onto the back buffer and presents it, after first recovering a device or
 * surface that an earlier call flagged as lost. One static lock object, shared by every instance,
 * guards the cached screen sizes and formats and serializes most device and surface calls across
 * displays, and each instance writes progress and error lines to its own log file.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Threading;
using System.Runtime.InteropServices;
using Peldatro.FFmpegWrapper.FFmpeg52;
using Device = Microsoft.DirectX.Direct3D.Device;
using Surface = Microsoft.DirectX.Direct3D.Surface;

namespace Peldatro.DirectDraw
{
	public class Direct3DDisplay : BaseDisplay
    {
        /// <summary>
        /// Делегат, выполняющий матетод без параметров и без возвращаемого значения (для добавления элемента в пул потоков)
        /// </summary>
        private delegate void SimpleExecuteDelegate();
        /// <summary>
        /// Counter that gives each new instance its displayID. The first display gets 0.
        /// </summary>
        private static int genID = 0;
        /// <summary>
        /// Built in ConnectedToParentControl and reused both for creating the device and for Reset
        /// in CreateResource. Its BackBufferFormat is also the format of srcSurface.
        /// </summary>
        protected PresentParameters presentParameters = null;
        /// <summary>
        /// Set by the adapter search loop in ConnectedToParentControl, which uses this field
        /// directly as its loop variable.
        /// </summary>
        protected int adapter;
        protected Device device = null;
        /// <summary>
        /// Set when ShowFrame catches DeviceLostException. A later ShowFrame call tries a reset and
        /// clears the flag only after CreateResource succeeds.
        /// </summary>
        protected bool isDeviceLost = false;
        /// <summary>
        /// Set when locking or writing srcSurface fails. The next ShowFrame rebuilds the surface
        /// through RecreateSurface, which clears the flag only on success.
        /// </summary>
        protected bool isSurfaceLost = false;
        /// <summary>
        /// Default-pool offscreen surface at the video resolution. Each frame is written here
        /// before StretchRectangle scales it onto the back buffer.
        /// </summary>
        protected Surface srcSurface = null;
        /// <summary>
        /// Part of srcSurface that is drawn. SetDisplayArea crops it to the control's aspect ratio,
        /// and SetDstRect can replace it.
        /// </summary>
        protected Rectangle srcRect;
        /// <summary>
        /// Its width and height size the drawn and presented area. A negative X or Y moves the
        /// present source window in ShowFrame.
        /// </summary>
        protected Rectangle dstRect;
        /// <summary>
        /// Last error recorded by RunTestCooperativeLevel or thrown by ShowFrame. It decides
        /// whether a device reset is attempted and suppresses repeats of the same exception type.
        /// </summary>
        protected Exception lastException = null;
        /// <summary>
        /// Managed staging copy of a frame. It starts at one byte and only ever grows, so frames of
        /// an unchanged size cause no new allocation.
        /// </summary>
        protected byte[] srcBuffer = new byte[1];
        /// <summary>
        /// Starts at MinValue, so the first error is always more than a minute old and passes the
        /// repeat check in ShowFrame.
        /// </summary>
        protected DateTime lastExceptionTime = DateTime.MinValue;
        /// <summary>
        /// Unmanaged buffer of surfacePitch * resolution.Height bytes, used when the frame stride
        /// differs from the surface pitch. It is allocated on first need and freed in Dispose.
        /// </summary>
        protected IntPtr stretched_buffer_ptr = IntPtr.Zero;
        /// <summary>
        /// Per-instance log. Every writer checks it for null, so logging stops once Dispose has
        /// closed it.
        /// </summary>
        private System.IO.FileStream fs;
        private int displayID;
        /// <summary>
        /// Static, so one lock covers every display in the process. It guards the width, height and
        /// format caches and wraps device and surface calls.
        /// </summary>
        private static object sizeLockObj = new object();
        /// <summary>
        /// Largest current display width and height over all adapters. A value of 0 means not yet
        /// measured; once set, the value is never refreshed.
        /// </summary>
        private static int width = 0;
        private static int height = 0;
        /// <summary>
        /// Per-adapter cache of the current display format for GetBackBufferFormat. Only adapter
        /// indices 0 to 9 fit in it.
        /// </summary>
        private static Microsoft.DirectX.Direct3D.Format[] formatList = new Microsoft.DirectX.Direct3D.Format[10];
        /// <summary>
        /// Формат пиксела источника
        /// </summary>
        public PixelFormat SrcPixelFormat
        {
            get
            {
                // Re-reads the first adapter's display mode on every access, so a desktop format
                // change shows up on the next read.
                return GetSupportedSourceFormat();
            }
        }

        private static int Width
        {
            get
            {
                // Measured under sizeLockObj on first use. With one screen at 1600x1200 and
                // another at 1920x1080, Width is 1920 and Height is 1200, so the back buffer is at
                // least as large as each single screen.
                lock (sizeLockObj)
                {
                    if (width == 0)
                    {
                        for (int i = 0; i < Manager.Adapters.Count; i++)
                            width = Math.Max(width, Microsoft.DirectX.Direct3D.Manager.Adapters[i].CurrentDisplayMode.Width);
                    }
                    return width;
                }
            }
        }

        private static int Height
        {
            get
            {
                // Measured on its own, independently of Width, so the pair can describe a size no
                // single screen has.
                lock (sizeLockObj)
                {
                    if (height == 0)
                    {
                        for (int i = 0; i < Manager.Adapters.Count; i++)
                            height = Math.Max(height, Manager.Adapters[i].CurrentDisplayMode.Height);
                    }
                    return height;
                }
            }
        }

        /// <summary>
        /// Создает объект вывода видеоизображения с помощью Direct3D.
        /// </summary>
        /// <param name="resolution">Разрешение выводимого видеоизображения</param>
        public Direct3DDisplay(Peldatro.AudioVideoFormats.VideoResolution resolution)
            : base(resolution)
        {
            // Numbers this instance for its log file name and log lines.
            displayID = genID++;
         
            // Relative path, so the file is created in the current working directory.
            // FileMode.Create replaces an existing file with the same name.
            fs = new System.IO.FileStream("Display_" + displayID.ToString() + ".log", System.IO.FileMode.Create);
        } 
        /// <summary>
        /// Получает поддерживаемый исходный формат
        /// </summary>
        /// <returns>Поддерживаемый исходный формат</returns>
        public static PixelFormat GetSupportedSourceFormat()
        {

            // Creates the shared SlimDX Direct3D object on first use and reads the current mode of
            // adapter 0 only.
            if (Direct3dDevice.d3d == null)
                Direct3dDevice.d3d = new SlimDX.Direct3D9.Direct3D();
            SlimDX.Direct3D9.DisplayMode dm = Direct3dDevice.d3d.Adapters[0].CurrentDisplayMode;


            SlimDX.Direct3D9.Format disFormat = dm.Format;

            // The A and X variants of each 32-bit layout map to the same pixel format. Any desktop
            // format not listed gives PIX_FMT_NONE.
            switch (disFormat)
            {
                case SlimDX.Direct3D9.Format.A8R8G8B8:
                case SlimDX.Direct3D9.Format.X8R8G8B8:
                    return PixelFormat.PIX_FMT_BGRA;
                case SlimDX.Direct3D9.Format.A8B8G8R8:
                case SlimDX.Direct3D9.Format.X8B8G8R8:
                    return PixelFormat.PIX_FMT_ABGR;
                case SlimDX.Direct3D9.Format.Yuy2:
                    return PixelFormat.PIX_FMT_YUYV422;
                case SlimDX.Direct3D9.Format.Uyvy:
                    return PixelFormat.PIX_FMT_UYVY422;
            }
            return PixelFormat.PIX_FMT_NONE;
        }

        /// <summary>
        /// Получает поддерживаемый исходный формат для указанного адаптера
        /// </summary>
        /// <param name="adapter">Номер адэптера</param>
        /// <returns>Поддерживаемый исходный формат для указанного адаптера</returns>
        public static Microsoft.DirectX.Direct3D.Format GetSupportedSourceFormat(int adapter)
        {
            // Uses the adapter's current desktop format as the conversion target.
            return GetSupportedSourceFormat(adapter, Microsoft.DirectX.Direct3D.Manager.Adapters[adapter].CurrentDisplayMode.Format);
        }
        /// <summary>
        /// Получает поддерживаемый исходный формат для указанного адаптера с учетом указанного формата на поверхности вывода видеоизображения
        /// </summary>
        /// <param name="adapter">Номер адапптера</param>
        /// <param name="displayFormat">Формат поверхности вывода видеоизображения</param>
        /// <returns>Поддерживаемый исходный формат для указанного адаптера с учетом указанного формата на поверхности вывода видеоизображения</returns>
        public static Microsoft.DirectX.Direct3D.Format GetSupportedSourceFormat(int adapter, Microsoft.DirectX.Direct3D.Format displayFormat)
        {
            // Order of preference: the first format the hardware device can convert into
            // displayFormat is returned, and Unknown is returned if none can.
            Microsoft.DirectX.Direct3D.Format[] ss = new Microsoft.DirectX.Direct3D.Format[] { 
				Microsoft.DirectX.Direct3D.Format.Yuy2, 
				Microsoft.DirectX.Direct3D.Format.Uyvy, 
				Microsoft.DirectX.Direct3D.Format.A8R8G8B8, 
				Microsoft.DirectX.Direct3D.Format.X8R8G8B8, 
				Microsoft.DirectX.Direct3D.Format.A8B8G8R8, 
				Microsoft.DirectX.Direct3D.Format.X8B8G8R8 };

            //0 - YUY2
            //1 - UYVY
            //2 - ARGB32
            //3 - XRGB32
            //4 - ABGR32
            //5 - XBGR32

            foreach (Microsoft.DirectX.Direct3D.Format sourceFormat in ss)
            {
                // формат канал должен поддерживать конвертацию источника в формат экранной поверхности
                if (Microsoft.DirectX.Direct3D.Manager.CheckDeviceFormatConversion(adapter, Microsoft.DirectX.Direct3D.DeviceType.Hardware, sourceFormat, displayFormat))
                    return sourceFormat;
            }
            return Microsoft.DirectX.Direct3D.Format.Unknown;
        }

        /// <summary>
        /// Получает формат экранной поверхности для указанного адаптера
        /// </summary>
        /// <param name="adapter">Номер адаптера</param>
        /// <returns>Формат экранной поверхности для указанного адаптера</returns>
        private static Microsoft.DirectX.Direct3D.Format GetBackBufferFormat(int adapter)
        {
            // Indices beyond the 10-entry cache get Unknown, which later makes CreateResource
            // throw UnknownSourceFormat.
            if (formatList.Length > adapter)
            {
                lock (sizeLockObj)
                {
                    // An entry still equal to Unknown is read from the adapter's current display
                    // mode and kept for later calls.
                    if (formatList[adapter] != Microsoft.DirectX.Direct3D.Format.Unknown)
                        return formatList[adapter];
                    formatList[adapter] = Microsoft.DirectX.Direct3D.Manager.Adapters[adapter].CurrentDisplayMode.Format;
                    return formatList[adapter];
                }
            }
            else
                return Microsoft.DirectX.Direct3D.Format.Unknown;
        }

        protected override void ConnectedToParentControl(Control parent)
        {
            // Attaching the control that is already attached does nothing, so the device is not
            // rebuilt.
            if (parent == displayControl) return;
            base.ConnectedToParentControl(parent);

            try
            {
                if (displayControl != null && !displayControl.IsDisposed && !displayControl.Disposing)
                {
                    // Picks the first adapter whose screen, taken from Screen.AllScreens at the
                    // same index, overlaps the control's on-screen rectangle. break leaves that
                    // index in the field.
                    for (adapter = 0; adapter < Manager.Adapters.Count; adapter++)
                    {
                        Rectangle displayRect = Screen.AllScreens[adapter].Bounds;
                        if (displayRect.IntersectsWith(parent.RectangleToScreen(parent.DisplayRectangle)))
                            break;
                    }
                    // No overlap leaves adapter equal to the adapter count, so it falls back to
                    // adapter 0.
                    if (adapter == Manager.Adapters.Count)
                        adapter = 0;

                    // The back buffer is sized from Width and Height rather than from the control.
                    // This is why parent_Resize only recomputes rectangles and never resets the
                    // device.
                    presentParameters = new PresentParameters();
                    presentParameters.Windowed = true;
                    presentParameters.SwapEffect = Microsoft.DirectX.Direct3D.SwapEffect.Discard;
                    presentParameters.MultiSample = MultiSampleType.None;
                    presentParameters.BackBufferCount = 1;
                    presentParameters.BackBufferWidth = Width;
                    presentParameters.BackBufferHeight = Height;
                    presentParameters.BackBufferFormat = GetBackBufferFormat(adapter);
                    // Windowed mode with a discard swap effect and one lockable back buffer.
                    presentParameters.PresentFlag = PresentFlag.LockableBackBuffer;

                    // CreateResource may create or reset the device, so it runs under the shared
                    // lock like every other device call here.
                    lock (sizeLockObj)
                    {
                        CreateResource();
                    }
                    // Computes srcRect and dstRect for the control's current size once the surface
                    // exists.
                    SetDisplayArea();
                }
            }
            catch (ThreadAbortException e)
            {
                // Thread aborts pass through unwrapped. Any other failure is recorded in
                // lastException and rethrown as VideoWindowSetException.
                throw e;
            }
            catch (System.Exception e)
            {
                lastException = new VideoWindowSetException(e);
                throw lastException;
            }

        }

        #region OverrideMethods
        public override void SetDisplayControl(IntPtr controlHandle)
        {
            // Resolves the handle to its managed Control and hands it to the Control overload.
            Control parent = Control.FromHandle(controlHandle);
            base.SetDisplayControl(parent);
        }

        /// <summary>
        /// Runs with sizeLockObj held, from ConnectedToParentControl and from ShowFrame's recovery
        /// path. On the first call it creates the device; on later calls it resets it. In both
        /// cases it then makes a fresh srcSurface.
        /// </summary>
        private void CreateResource()
        {

            // A default-pool surface must be released before Device.Reset can succeed, so it is
            // disposed on both paths. Errors from Dispose are ignored.
            if (srcSurface != null)
            {
                try
                {
                    srcSurface.Dispose();
                }
                catch
                { }
                finally
                {
                    srcSurface = null;
                }
            }

            //создание устройства
            if (device == null)
            {
                try
                {
                    Microsoft.DirectX.Direct3D.Device.IsUsingEventHandlers = false;
                    // Hardware device on the chosen adapter, bound to the display control.
                    // MultiThreaded asks the runtime for a thread-safe device.
                    device = new Device(adapter, Microsoft.DirectX.Direct3D.DeviceType.Hardware, displayControl, CreateFlags.SoftwareVertexProcessing | CreateFlags.MultiThreaded, presentParameters);
                    // Registers device_Disposing on the new device.
                    device.Disposing += new EventHandler(device_Disposing);
                    if (fs != null)
                    {
                        string log = "Display" + displayID.ToString() + " Handle = " + displayControl.Handle.ToString() + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss.fff") + "\r\n";
                        fs.Write(System.Text.Encoding.Default.GetBytes(log), 0, log.Length);
                        fs.Flush();
                    }
                }
                catch (ThreadAbortException e)
                {
                    if (fs != null)
                    {
                        string log = "Display" + displayID.ToString() + " ThreadAbortException\r\n";
                        fs.Write(System.Text.Encoding.Default.GetBytes(log), 0, log.Length);
                        fs.Flush();
                    }
                    throw e;

                }
                catch (System.Exception e)
                {
                    if (fs != null)
                    {
                        string log = "Display" + displayID.ToString() + " CreateResource Exception:" + e.GetType().ToString() + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss.fff") + "\r\n";
                        fs.Write(System.Text.Encoding.Default.GetBytes(log), 0, log.Length);
                        fs.Flush();
                    }

                    // Folds the DirectX error code into the message of the inner exception so it
                    // survives the wrapping.
                    if (e is DirectXException)
                    {
                        DirectXException Dex = (DirectXException)e;
                        throw new Direct3DDeviceCreatingException(new Exception(Dex.Message + " Error code = " + Dex.ErrorCode.ToString()));
                    }
                    throw new Direct3DDeviceCreatingException(e);
                }
            }
            else //если устройство было создано ранее
            {
                //восстановление устройства
                try
                {
                    if (fs != null)
                    {
                        string log = "Display" + displayID.ToString() + " Device try reset\r\n";
                        fs.Write(System.Text.Encoding.Default.GetBytes(log), 0, log.Length);
                        fs.Flush();
                    }
                    
                    // Reuses the same presentParameters. The surface disposed above is rebuilt
                    // below after the reset.
                    device.Reset(presentParameters);
                    if (fs != null)
                    {
                        string log = "Display" + displayID.ToString() + " Device is reseted\r\n";
                        fs.Write(System.Text.Encoding.Default.GetBytes(log), 0, log.Length);
                        fs.Flush();
                    }
                }
                catch (ThreadAbortException e)
                {
                    throw e;
                }
                catch (System.Exception e)
                {
                    if (fs != null)
                    {
                        string log = "Display" + displayID.ToString() + " DeviceReset Exception:" + e.GetType().ToString() + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss.fff") + "\r\n";
                        fs.Write(System.Text.Encoding.Default.GetBytes(log), 0, log.Length);
                        fs.Flush();
                    }
                    throw new Direct3DDeviceResetingException(e);
                }
            }
            //создание поверхности

            Microsoft.DirectX.Direct3D.Format sourceFormat = presentParameters.BackBufferFormat;

            // The surface shares the back buffer's format, so StretchRectangle copies between
            // surfaces of one format. Unknown stops here with UnknownSourceFormat.
            if (sourceFormat == Microsoft.DirectX.Direct3D.Format.Unknown)
                throw new UnknownSourceFormat();

            try
            {
                // Sized to the video and not the control; scaling to the control happens later in
                // StretchRectangle.
                srcSurface = device.CreateOffscreenPlainSurface(
                    resolution.Width,
                    resolution.Height,
                    sourceFormat,
                   Microsoft.DirectX.Direct3D.Pool.Default);
            }
            catch (ThreadAbortException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                throw new Direct3DSurfaceCreatingException(ex);
            }
        }

        protected override void DisconnectedFromParentControl(Control parent)
        {

            base.DisconnectedFromParentControl(parent);

            // Resources are destroyed only while the parent is alive. A null or disposed parent
            // throws DestroyResourceInvokeException after base has already run.
            if (parent != null && !parent.IsDisposed && !parent.Disposing)
            {
                lock (sizeLockObj)
                {
                    DestroyResource();
                }
            }
            else
                throw new DestroyResourceInvokeException();
        }

        private void DestroyResource()
        {
            // Releases the surface before the device it belongs to. Failures are swallowed, and
            // the fields are nulled in finally so ShowFrame skips drawing afterwards.
            if (srcSurface != null)
            {
                try
                {
                    if (srcSurface.Disposed == false)
                        srcSurface.Dispose();
                }
                catch
                { }
                finally
                {
                    srcSurface = null;
                }
            }

            if (device != null)
            {
                try
                {

                    if (device.Disposed == false)
                    {
                        // Unsubscribing first keeps device_Disposing from running for this planned
                        // disposal.
                        device.Disposing -= new EventHandler(device_Disposing);
                        device.Dispose();
                        if (fs != null)
                        {
                            string log = "Display" + displayID.ToString() + " Device destroyed\r\n";
                            fs.Write(System.Text.Encoding.Default.GetBytes(log), 0, log.Length);
                            fs.Flush();
                        }
                    }
                }
                catch
                { }
                finally
                {
                    device = null;
                }
            }
        }
        protected override void parent_Resize(object sender, EventArgs e)
        {
            // Waits up to 2 seconds. On timeout the resize is skipped and the rectangles keep
            // their old values; on success Set releases the wait handle again in finally.
            if (isNotDisposed.WaitOne(2000, false))
            {
                try
                {
                    if (displayControl != null)
                        SetDisplayArea();
                }
                finally
                {
                    isNotDisposed.Set();
                }
            }
        }

        /// <summary>
        /// Crops the source so it matches the control's aspect ratio. It trims top and bottom when
        /// the control is wider than the video, and left and right when it is narrower, by equal
        /// even amounts. The target is always the full client area.
        /// </summary>
        protected override void SetDisplayArea()
        {
            if (displayControl == null)
                return;

            Rectangle clientRect = displayControl.DisplayRectangle;

            int deltaX = 0;
            int deltaY = 0;

            double sourceAspect = (double)resolution.Width / (double)resolution.Height;
            double displayAspect = (double)clientRect.Width / (double)clientRect.Height;

            // Compares exact doubles. Equal aspects leave both deltas at 0 and draw the whole
            // frame.
            if (sourceAspect != displayAspect)
            {
                if (sourceAspect < displayAspect)
                {
                    // Despite its name, this local holds the source height that matches the
                    // display's aspect. For 720x576 video in an 800x450 client: (int)(450 * 0.9) =
                    // 405, so deltaY = Math.Round(85.5) = 86 and srcRect = (0, 86, 720, 404).
                    int width = (int)(clientRect.Height * ((double)resolution.Width / (double)clientRect.Width));
                    deltaY = (int)Math.Round((double)((resolution.Height - width) / 2f), 0);
                    // An odd offset is raised to the next even number, for example 85 becomes 86,
                    // so the crop starts on an even row.
                    if ((deltaY / 2) * 2 != deltaY)
                        deltaY++;
                }
                else
                {
                    // Holds the source width that matches the display's aspect. For 1920x1080
                    // video in a 400x400 client: 1080, so deltaX = 420 and srcRect = (420, 0,
                    // 1080, 1080).
                    int height = (int)(clientRect.Width * ((double)resolution.Height / (double)clientRect.Height));
                    deltaX = (int)Math.Round((double)((resolution.Width - height) / 2f), 0);
                    // The same even rounding, applied to columns.
                    if ((deltaX / 2) * 2 != deltaX)
                        deltaX++;
                }
            }
            // The crop is removed equally from both sides, so the remaining width or height
            // shrinks by twice the delta.
            srcRect = new Rectangle(deltaX, deltaY, resolution.Width - deltaX * 2, resolution.Height - deltaY * 2);
            // Always placed at the origin, so this method never produces the negative offsets that
            // ShowFrame's Present step handles.
            dstRect = new Rectangle(new Point(0, 0), clientRect.Size);
        }

        public override void SetDstRect(Rectangle dstRect, Rectangle srcRect)
        {
            // An empty argument keeps the current value, so a caller can replace just one
            // rectangle. Note that the destination comes first in the parameter list.
            if (!srcRect.IsEmpty)
                this.srcRect = srcRect;
            if (!dstRect.IsEmpty)
                this.dstRect = dstRect;
        }

        /// <summary>
        /// Draws one frame of resolution.Height rows, with stride bytes per row, at framePtr. A
        /// zero framePtr draws nothing unless isVisible is false, in which case the fill colour is
        /// drawn. Device loss is swallowed and recovered on a later call. Other errors are thrown
        /// as ShowFrameException, with repeats of one type limited to one per minute.
        /// </summary>
        public void ShowFrame(IntPtr framePtr, int frameSize, int stride)
        {
            Surface backBuffer = null;
            // Waits only 10 ms. If the handle is not signalled, the frame is dropped without an
            // error.
            if (isNotDisposed.WaitOne(10, false))
            {
                try
                {
                    // Until ConnectedToParentControl has created the device and surface, calls do
                    // nothing.
                    if (device != null && srcSurface != null)
                    {
                        if (isDeviceLost)
                        {
                            if (fs != null)
                            {
                                string log = "Display" + displayID.ToString() + " Устройство потеряно.\r\n";
                                fs.Write(System.Text.Encoding.Default.GetBytes(log), 0, log.Length);
                                fs.Flush();
                            }
                            // Cleared so that only the outcome of the following
                            // TestCooperativeLevel call decides whether to reset.
                            lastException = null;

                            lock (sizeLockObj)
                            {
                                RunTestCooperativeLevel();
                            }

                            if (fs != null)
                            {
                                string log = "Display" + displayID.ToString() + " Попытка восстановления устройства.\r\n";
                                fs.Write(System.Text.Encoding.Default.GetBytes(log), 0, log.Length);
                                fs.Flush();
                            }
                            // имеет смысл пытаться только если ошибка DeviceNotResetException либо если нет ошибки
                            if (lastException == null || lastException is DeviceNotResetException)
                            {

                                lock (sizeLockObj)
                                {
                                    // Resets the device with the saved parameters and rebuilds
                                    // srcSurface.
                                    CreateResource();
                                }
                                if (fs != null)
                                {
                                    string log = "Display" + displayID.ToString() + " Устройство восстановлено. " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss.fff") + "\r\n";
                                    fs.Write(System.Text.Encoding.Default.GetBytes(log), 0, log.Length);
                                    fs.Flush();
                                }
                                isDeviceLost = false;
                            }
                            else
                            {
                                if (fs != null)
                                {
                                    string log = "Display" + displayID.ToString() + " Устройство не готово для восстановления.\r\n";
                                    fs.Write(System.Text.Encoding.Default.GetBytes(log), 0, log.Length);
                                    fs.Flush();
                                }

                                // Not ready yet. isDeviceLost stays true, so the next frame tries
                                // again, and nothing is drawn now.
                                return;
                            }
                        }
                        if (isSurfaceLost)
                        {
                            lock (sizeLockObj)
                            {

                                if (fs != null)
                                {
                                    string log = "Display" + displayID.ToString() + " Попытка пересоздания сурфейса. " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss.fff") + "\r\n";
                                    fs.Write(System.Text.Encoding.Default.GetBytes(log), 0, log.Length);
                                    fs.Flush();
                                }
                                // The surface is rebuilt before BeginScene. If this throws, the
                                // outer handler treats it like any other error.
                                RecreateSurface();
                            }
                            if (fs != null)
                            {
                                string log = "Display" + displayID.ToString() + " Сурфэйс успешно пересоздан. " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss.fff") + "\r\n";
                                fs.Write(System.Text.Encoding.Default.GetBytes(log), 0, log.Length);
                                fs.Flush();
                            }
                        }

                        lock (sizeLockObj)
                        {
                            // From here on, every return closes the scene through EndOpenScene or
                            // the normal EndScene below.
                            device.BeginScene();
                            backBuffer = device.GetBackBuffer(0, 0, BackBufferType.Mono);
                        }
                        // Three cases: visible with a frame means copy and stretch; hidden means
                        // fill with fillColor; visible without a frame draws nothing but still
                        // presents.
                        if (isVisible && framePtr != IntPtr.Zero)
                        {
                            IntPtr src_ptr = IntPtr.Zero;
                            int src_size = 0;
                            try
                            {
                                GraphicsStream bytes = null;

                                int surfacePitch;
                                lock (sizeLockObj)
                                {
                                    // Locks the whole surface and returns a stream over it
                                    // together with the row pitch the driver chose.
                                    bytes = srcSurface.LockRectangle(LockFlags.None, out surfacePitch);
                                }
                                if (fs != null)
                                {
                                    string log = "Display" + displayID.ToString() + " srcSurface.LockRectangle.\r\n";
                                    fs.Write(System.Text.Encoding.Default.GetBytes(log), 0, log.Length);
                                    fs.Flush();
                                }
                                // A zero pitch or missing stream is treated as a lost surface. The
                                // scene is closed and RecreateSurface runs on the next call.
                                if (surfacePitch == 0 || bytes == null)
                                {
                                    if (fs != null)
                                    {
                                        string log = "Display" + displayID.ToString() + " Сурфейс потерян. pitch =" + surfacePitch.ToString() + "\r\n";
                                        fs.Write(System.Text.Encoding.Default.GetBytes(log), 0, log.Length);
                                        fs.Flush();
                                    }
                                    if (bytes != null)
                                    {
                                        bytes.Close();
                                        bytes = null;
                                    }

                                    isSurfaceLost = true;
                                    EndOpenScene(backBuffer);
                                    return;
                                }

                                // When the frame's row layout already matches the surface, the
                                // frame is copied as is, frameSize bytes.
                                if (surfacePitch == stride)
                                {
                                    src_ptr = framePtr;
                                    src_size = frameSize;
                                }
                                else
                                {
                                    // Otherwise the rows are re-spaced first. For 720x576 BGRA,
                                    // stride 2880 and pitch 3072 give src_size = 3072 * 576 =
                                    // 1,769,472 bytes.
                                    src_size = surfacePitch * resolution.Height;
                                    // Allocated once, on the first frame that needs it, and reused
                                    // by every later frame.
                                    if (stretched_buffer_ptr == IntPtr.Zero)
                                        stretched_buffer_ptr = Marshal.AllocHGlobal(src_size);

                                    StretchFrame(framePtr, stride, stretched_buffer_ptr, surfacePitch);
                                    src_ptr = stretched_buffer_ptr;
                                }

                                // GraphicsStream.Write takes a managed array, so the unmanaged
                                // frame is first staged into srcBuffer.
                                if (srcBuffer.Length < src_size)
                                    srcBuffer = new byte[src_size];

                                Marshal.Copy(src_ptr, srcBuffer, 0, src_size);
                                bytes.Write(srcBuffer, 0, src_size);

                                lock (sizeLockObj)
                                {
                                    srcSurface.UnlockRectangle();
                                }


                            }
                            catch (Exception ex)
                            {

                                if (fs != null)
                                {
                                    string log = "Display" + displayID.ToString() + " Сурфейс потерян SurfaceDisposedState = " +
                                   (srcSurface != null ? srcSurface.Disposed.ToString() : "null") +
                                   " Exception:" + ex.GetType().ToString() + " " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss.fff") + "\r\n";
                                    fs.Write(System.Text.Encoding.Default.GetBytes(log), 0, log.Length);
                                    fs.Flush();
                                }
                                // Any failure while filling the surface flags it as lost. The
                                // check below then closes the scene without presenting.
                                isSurfaceLost = true;
                            }
                            if (fs != null)
                            {
                                string log = "Display" + displayID.ToString() + " srcSurface.UnlockRectangle.\r\n";
                                fs.Write(System.Text.Encoding.Default.GetBytes(log), 0, log.Length);
                                fs.Flush();
                            }


                            // This return closes the scene and skips Present, so a frame whose
                            // surface or device was just lost is never shown.
                            if (isDeviceLost || isSurfaceLost)
                            {
                                EndOpenScene(backBuffer);
                                return;
                            }
                            if (fs != null)
                            {
                                string log = "Display" + displayID.ToString() + " BeginScene.\r\n";
                                fs.Write(System.Text.Encoding.Default.GetBytes(log), 0, log.Length);
                                fs.Flush();
                            }

                            if (fs != null)
                            {
                                string log = "Display" + displayID.ToString() + " StretchRectangle.\r\n";
                                fs.Write(System.Text.Encoding.Default.GetBytes(log), 0, log.Length);
                                fs.Flush();
                            }
                            // Scales srcRect with linear filtering into a rectangle of dstRect's
                            // size at the back buffer's origin, ignoring dstRect's X and Y.
                            device.StretchRectangle(srcSurface, srcRect, backBuffer, new Rectangle(0, 0, dstRect.Width, dstRect.Height), TextureFilter.Linear);

                        }
                        else if (!isVisible)
                        {
                            // A hidden display clears dstRect to fillColor; Clear uses this path.
                            device.ColorFill(backBuffer, dstRect, fillColor);
                        }
                        if (fs != null)
                        {
                            string log = "Display" + displayID.ToString() + " EndScene.\r\n";
                            fs.Write(System.Text.Encoding.Default.GetBytes(log), 0, log.Length);
                            fs.Flush();
                        }
                        lock (sizeLockObj)
                        {
                            // The back buffer reference is released every frame, because
                            // GetBackBuffer hands out a new one each time.
                            if (backBuffer != null)
                                backBuffer.Dispose();
                            device.EndScene();
                        }

                        if (fs != null)
                        {
                            string log = "Display" + displayID.ToString() + " Present.\r\n";
                            fs.Write(System.Text.Encoding.Default.GetBytes(log), 0, log.Length);
                            fs.Flush();
                        }

                        lock (sizeLockObj)
                        {
                            Rectangle source;
                            // A negative dstRect offset moves the read window into the back
                            // buffer. dstRect (-100, -50, 800, 600) presents back buffer area
                            // (100, 50, 800, 600) to window area (0, 0, 800, 600).
                            if (dstRect.X >= 0 && dstRect.Y >= 0)
                                source = new Rectangle(0, 0, dstRect.Width, dstRect.Height);
                            else
                                source = new Rectangle(Math.Abs(dstRect.X), Math.Abs(dstRect.Y), dstRect.Width, dstRect.Height);
                            // Presents into the window the device was created for.
                            device.Present(new Rectangle(0, 0, dstRect.Width, dstRect.Height), source, device.PresentationParameters.DeviceWindowHandle);
                        }

                    }
                }
                catch (ThreadAbortException ex)
                {
                    if (fs != null)
                    {
                        string log = "Display" + displayID.ToString() + " ThreadAbortException.\r\n";
                        fs.Write(System.Text.Encoding.Default.GetBytes(log), 0, log.Length);
                        fs.Flush();
                    }
                    throw ex;
                }
                catch (System.Exception e)
                {
                    if (fs != null)
                    {
                        string log = "Display" + displayID.ToString() + " SurfaceDisposedState = " +
                                 (srcSurface != null ? srcSurface.Disposed.ToString() : "null") +
                                 " Exception:" + e.GetType().ToString() + " " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss.fff") + "\r\n";
                        fs.Write(System.Text.Encoding.Default.GetBytes(log), 0, log.Length);
                        fs.Flush();
                    }
                    // A lost device is not reported to the caller; the flag starts recovery on the
                    // next call.
                    if (e is Microsoft.DirectX.Direct3D.DeviceLostException)
                        isDeviceLost = true;
                    else
                        if (lastException == null || lastException.GetType() != e.GetType() || (DateTime.Now - lastExceptionTime).TotalMinutes > 1.0d)
                        {
                            // The error is rethrown only if its type differs from the last error
                            // or the last one is more than a minute old. The same type at 0 s and
                            // 30 s is thrown once; a third at 70 s is thrown again.
                            lastExceptionTime = DateTime.Now;
                            lastException = e;
                            throw new ShowFrameException(e);
                        }

                }
                finally
                {
                    // Runs on every exit path, including the early returns, so the next ShowFrame
                    // or resize can acquire the handle.
                    isNotDisposed.Set();
                }
            }
        }

        public override void Clear()
        {
            // Runs ShowFrame in hidden mode so the display area is filled with fillColor and
            // presented. The caller's visibility is restored even if ShowFrame throws.
            bool saveVisible = isVisible;
            isVisible = false;
            try
            {
                ShowFrame(IntPtr.Zero, 0, 0);
            }
            finally
            {
                isVisible = saveVisible;
            }
        }

        /// <summary>
        /// Called by ShowFrame with sizeLockObj held. It rebuilds only the surface, in the back
        /// buffer's format, and leaves the device as it is.
        /// </summary>
        private void RecreateSurface()
        {
            if (srcSurface != null)
            {
                try
                {
                    srcSurface.Dispose();
                }
                catch
                { }
                finally
                {
                    srcSurface = null;
                }
            }
            if (fs != null)
            {
                string log = "Display" + displayID.ToString() + " Сурфейс успешно удален\r\n";
                fs.Write(System.Text.Encoding.Default.GetBytes(log), 0, log.Length);
                fs.Flush();
            }
            Microsoft.DirectX.Direct3D.Format sourceFormat = presentParameters.BackBufferFormat;

            if (sourceFormat == Microsoft.DirectX.Direct3D.Format.Unknown)
                throw new UnknownSourceFormat();

            if (fs != null)
            {
                string log = "Display" + displayID.ToString() + " Формат сурфейса - " + sourceFormat + "\r\n";
                fs.Write(System.Text.Encoding.Default.GetBytes(log), 0, log.Length);
                fs.Flush();
            }
            try
            {
                srcSurface = device.CreateOffscreenPlainSurface(
                    resolution.Width,
                    resolution.Height,
                    sourceFormat,
                    Microsoft.DirectX.Direct3D.Pool.Default);
                // Cleared only after creation succeeds. A failure keeps isSurfaceLost true, so the
                // next frame tries again.
                isSurfaceLost = false;
            }
            catch (ThreadAbortException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                throw new Direct3DSurfaceCreatingException(ex);
            }

        }

        /// <summary>
        /// Managed DirectX reports the device state by throwing, for example
        /// DeviceNotResetException once a reset can succeed. This method stores that exception in
        /// lastException instead of rethrowing it, so ShowFrame can decide what to do.
        /// </summary>
        private void RunTestCooperativeLevel()
        {
            try
            {
                device.TestCooperativeLevel();
                if (fs != null)
                {
                    string log = "Display" + displayID.ToString() + " RunTestCooperativeLevel\r\n";
                    fs.Write(System.Text.Encoding.Default.GetBytes(log), 0, log.Length);
                    fs.Flush();
                }
            }
            catch (ThreadAbortException e)
            {
                if (fs != null)
                {
                    string log = "Display" + displayID.ToString() + " ThreadAbortException\r\n";
                    fs.Write(System.Text.Encoding.Default.GetBytes(log), 0, log.Length);
                    fs.Flush();
                }
                throw e;
            }
            catch (System.Exception e)
            {
                if (fs != null)
                {
                    string log = "Display" + displayID.ToString() + " RunTestCooperativeLevel Exception:" + e.GetType().ToString() + "\r\n";
                    fs.Write(System.Text.Encoding.Default.GetBytes(log), 0, log.Length);
                    fs.Flush();
                }
                lastException = e;
                lastExceptionTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Closes a scene begun in ShowFrame on an early return, releasing the back buffer
        /// reference first, so BeginScene and EndScene stay paired.
        /// </summary>
        private void EndOpenScene(Surface backBuffer)
        {
            lock (sizeLockObj)
            {
                if (backBuffer != null)
                    backBuffer.Dispose();
                device.EndScene();
            }
        }

        /// <summary>
        /// Despite its name, this does not scale. It copies resolution.Height rows of src_stride
        /// bytes, moving the source by src_stride and the destination by dst_stride per row. With
        /// stride 2880 and pitch 3072, the last 192 bytes of each destination row are left
        /// untouched.
        /// </summary>
        private unsafe void StretchFrame(IntPtr src_ptr, int src_stride, IntPtr dst_ptr, int dst_stride)
        {
            byte* current_src_ptr = (byte*)(void*)(src_ptr);
            byte* current_dst_ptr = (byte*)(void*)(dst_ptr);

            for (int i = 0; i < resolution.Height; i++)
            {
                // Passes the destination row pointer first, then the source row and the byte
                // count.
                VideoSource.ToolsClass.memcpy((IntPtr)current_dst_ptr, (IntPtr)current_src_ptr, src_stride);
                current_src_ptr += src_stride;
                current_dst_ptr += dst_stride;
            }
        }

        #endregion//OverrideMethods

        /// <summary>
        /// Detaches itself from a device that is being disposed without going through
        /// DestroyResource, which removes the handler before its own Dispose.
        /// </summary>
        void device_Disposing(object sender, EventArgs e)
        {
            Device device = (Device)sender;
            device.Disposing -= new EventHandler(device_Disposing);
            
        }

        public override void Dispose()
        {
            // base.Dispose runs first; the native row buffer and the log are released afterwards.
            base.Dispose();

            if (stretched_buffer_ptr != IntPtr.Zero)
            {
                try
                {
                    // Zeroed in finally so a second Dispose does not free the buffer twice.
                    Marshal.FreeHGlobal(stretched_buffer_ptr);
                }
                finally
                {
                    stretched_buffer_ptr = IntPtr.Zero;
                }
            }

            if (fs != null)
            {
                // Nulling fs turns off every later log write, since all writers check it.
                fs.Close();
                fs = null;
            }
        }
    }
}
