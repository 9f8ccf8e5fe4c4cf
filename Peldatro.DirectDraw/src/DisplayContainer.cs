using System;
using System.Windows.Forms;
using System.Drawing;
using SlimDX;
using SlimDX.Direct3D9;
using VideoSource;
using System.Diagnostics;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Threading;

namespace Peldatro.DirectDraw
{
    internal class DisplayContainer
    {
        /// <summary>
        /// Объект блокировки операции создания цепочки
        /// </summary>
        protected static object CreateSwapChainLockObj = new object();
        /// <summary>
        /// Сброс по событию - для указания на необходимость совершения сбросовой операции в RenderVideo в следующем кадре, если произошло DeviceLost
        /// </summary>
        protected static AutoResetEvent resetEvent = new AutoResetEvent(true);
        /// <summary>
        /// ID Дисплея
        /// </summary>
        public uint displayID;
        /// <summary>
        /// Номер адаптера, с которым зарегестрирован дисплей
        /// </summary>
        public int adapter;
        /// <summary>
        /// IntPtr-указатель на Control, на котором осуществляется отрисовка видеопотока данного дисплея
        /// </summary>
        public IntPtr displayControl = IntPtr.Zero;
        /// <summary>
        /// Видимость (отрисовки) для дисплея
        /// </summary>
        public bool isVisible;
        /// <summary>
        /// Объект безопасной блокировки операцией отрисовки
        /// </summary>
        public object displayOperationLockObject = new object();
        /// <summary>
        /// Определяем смещения (кадрирование)
        /// </summary>
        protected Rectangle srcRect;
        /// <summary>
        /// Определяем смещения (кадрирование)
        /// </summary>
        protected Rectangle dstRect;
        protected SwapChain displayChain;
        protected Surface renderTarget;
        protected PresentParameters pParams = new PresentParameters();
        private int bytePerPixel = -1;

        /// <summary>
        /// Смещения исходной картинки
        /// </summary>
        public virtual Rectangle SrcRect
        {
            get
            {
                return srcRect;
            }
            set
            {

                lock (displayOperationLockObject)
                {
                    if (srcRect != value)
                    {
                        srcRect = value;
                        CreateSwapChain();
                    }
                }
            }
        }

        /// <summary>
        /// Размеры выводимого видео
        /// </summary>
        public Rectangle DstRect
        {
            get
            {
                return dstRect;
            }
            set
            {
                dstRect = value;
            }
        }
        /// <summary>
        /// Device Container, используемый в данном дисплее для работы с адаптером
        /// </summary>
        public DeviceContainer deviceContainer;
        public int BytePerPixel
        {
            get
            {
                if (displayChain == null)
                    return 0;
                      
                if (bytePerPixel < 0)
                {
                    
                    int result;
                    lock (deviceContainer)
                    {
                        switch (displayChain.PresentParameters.BackBufferFormat)
                        {
                            case Format.A8B8G8R8:
                            case Format.X8B8G8R8:
                            case Format.A8R8G8B8:
                            case Format.X8R8G8B8:
                                bytePerPixel = 4;
                                break;
                            case Format.R5G6B5:
                                bytePerPixel = 2;
                                break;
                            case Format.R8G8B8:
                                bytePerPixel = 3;
                                break;
                            default:
                                throw new UnexpectedBackBufferFormatException(displayChain.PresentParameters.BackBufferFormat);
                        }
                        result = bytePerPixel;
                    }
                    return result;
                }
                else
                    return bytePerPixel;
            }
        }
        public DisplayContainer()
        {

        }
        /// <summary>
        /// Создание нового Display Container и регистрация
        /// </summary>
        /// <param name="displayID">Номер дисплея</param>
        /// <param name="displayControl">IntPtr-указатель на Control, на котором осуществляется отрисовка</param>       
        /// <param name="isVisible">Видимсоть дисплея</param>
        public DisplayContainer(uint displayID, IntPtr displayControl, bool isVisible)
        {
            this.displayID = displayID;
            this.displayControl = displayControl;
            this.isVisible = isVisible;
        }
        /// <summary>
        /// Загрузка картинки в UnmanagedMemory (только для YUYV видео)
        /// </summary>
        /// <param name="frame">Загружаемый кадр</param>
        public virtual void WriteDataIntoSurface(FrameContainer frame)
        {
            try
            {
                if (deviceContainer != null && deviceContainer.isDeviceLost && deviceContainer.deviceIsFree.WaitOne(0,false))
                {
                    try
                    {
                        if (deviceContainer.isDeviceLost && deviceContainer.TestCooperativeLevel() == SlimDX.Direct3D9.ResultCode.DeviceNotReset)
                        {
                            try
                            {
                                deviceContainer.ResetDevice();
                            }
                            catch (Exception ex)
                            {
                                if (ex is Direct3DDeviceResetingException)
                                {
                                    throw;
                                }
                                throw new Direct3DDeviceResetingException(ex);
                            }
                        }
                    }
                    catch (ThreadAbortException)
                    {
                    }
                    catch (Exception ex)
                    {
                        if (ex is Direct3D9Exception)
                        {
                            Direct3D9Exception d3dEx = (Direct3D9Exception)ex;
                            throw new Exception(d3dEx.Message + " Error code = " + d3dEx.ResultCode.Code.ToString());
                        }
                        throw;
                    }
                    finally
                    {
                        deviceContainer.deviceIsFree.Set();
                    }
                }
                //Если в данный момент вывода устройство Direct3D не потеряно, и цепочка не создана, то создаем цепочки
                if (deviceContainer != null && !deviceContainer.isDeviceLost && renderTarget == null && displayChain == null)
                {
                    CreateSwapChain();
                }
                //Если сцепка создана, то можно приступать к отрисовке frame
                if (displayChain != null)
                    RenderVideo(frame);
            }
            catch (NullNecessaryReferenceException e)
            {
                //тут ловим ошибку о попытке работать с отрегистрированым дисплеем            
                throw e;
            }
        }

        protected virtual void CreateSwapChain()
        {
            try
            {
                //Очищаем поверхности, цепочки и закрываем окна для повторной инициализации
                lock (CreateSwapChainLockObj)
                {
                    if (renderTarget != null)
                    {
                        renderTarget.Dispose();
                        renderTarget = null;
                    }
                    if (displayChain != null)
                    {
                        displayChain.Dispose();
                        displayChain = null;
                    }
                    if (deviceContainer == null)
                    {
                        throw new NullNecessaryReferenceException("deviceContainer");
                    }
                    if (deviceContainer.device == null)
                    {
                        throw new NullNecessaryReferenceException("deviceContainer.device");
                    }

                    pParams.DeviceWindowHandle = displayControl;
                    pParams.BackBufferWidth = srcRect.Width;
                    pParams.BackBufferHeight = srcRect.Height;
                    // backbuffer = 1 according to low-level developers
                    pParams.BackBufferCount = 1;
                    pParams.BackBufferFormat = Direct3dDevice.d3d.Adapters[adapter].CurrentDisplayMode.Format;
                    pParams.PresentationInterval = PresentInterval.Immediate; //sulper fast!!
                    pParams.PresentFlags = PresentFlags.LockableBackBuffer | PresentFlags.Video;
                    pParams.SwapEffect = SwapEffect.Discard;
                    pParams.Windowed = true;
                    pParams.MultisampleQuality = 0;
                    pParams.Multisample = MultisampleType.None;
                    pParams.EnableAutoDepthStencil = false;

                    //Создаем цепечки для отображения Direct3d 9
                    displayChain = new SwapChain(deviceContainer.device, pParams);
                    bytePerPixel = -1;
                }
            }
            catch (Direct3D9Exception ex)
            {
                Exception exc = new Exception(ex.Message + " Error code = " + ex.ResultCode.Code.ToString());
                throw new Direct3DSwapChainCreatingException(exc);
            }
            catch(ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                throw new Direct3DSwapChainCreatingException(ex);
            }
        }
        protected virtual void RenderVideo(FrameContainer frame)
        {
            lock (displayOperationLockObject)
            {
                bool isSurfaceLocked = false;
                Rectangle displayViewRect = dstRect;
                try
                {
                    if (displayChain != null)
                    {
                        if (dstRect.IsEmpty || displayControl == IntPtr.Zero)
                        {
                            return;
                        }
                        renderTarget = displayChain.GetBackBuffer(0);
                        if (renderTarget.Description.Width < srcRect.Width
                            || renderTarget.Description.Height < srcRect.Height)
                        {
                            Debug.WriteLine(frame.resolution.ToString());
                            return;
                        }
                        deviceContainer.device.SetRenderTarget(0, renderTarget);

                        // очищаем задник видеопорта
                        if (renderTarget == null)
                        {
                            return;
                        }
                        try
                        {
                            if(frame.framePtr == IntPtr.Zero)
                            {
                                Graphics g = Graphics.FromHwnd(displayControl);
                                try
                                {
                                    g.Clear(frame.colorFill);
                                    g.Dispose();
                                }
                                finally
                                {
                                    if(g != null)
                                    g.Dispose();
                                }
                                return;
                            }
                            else if(srcRect.Width*BytePerPixel > frame.stride)
                            {
                                return;
                            }

                            DataRectangle dataRect = null;
                            DataStream dstStream = null;
                            isSurfaceLocked = true;
                            dataRect = renderTarget.LockRectangle(LockFlags.None);
                            if (dataRect.Pitch < srcRect.Width * BytePerPixel)
                                return;
                            dstStream = dataRect.Data;
                            StretchFrame(frame.framePtr, frame.stride, new IntPtr((int)((int)dstStream.DataPointer + dstStream.Position)), dataRect.Pitch, srcRect);
                            renderTarget.UnlockRectangle();
                            isSurfaceLocked = false;
                        }
                        finally
                        {

                            if (isSurfaceLocked)
                            {
                                renderTarget.UnlockRectangle();
                                isSurfaceLocked = false;
                            }
                        }
                        displayChain.Present(Present.None, new Rectangle(0, 0, srcRect.Width, srcRect.Height),
                        displayViewRect ,displayControl);
                    }
                }
                catch (Direct3D9Exception ex)
                {
                    if (ex.ResultCode == SlimDX.Direct3D9.ResultCode.DeviceLost)
                    {
                        deviceContainer.isDeviceLost = true;
                        if (resetEvent.WaitOne(0, false))
                        {
                            try
                            {
                                if (displayChain != null && renderTarget != null)
                                {
                                    Direct3dDevice.ResetAllDisplay(deviceContainer.adapter);
                                }
                            }
                            finally
                            {
                                resetEvent.Set();
                            }

                        }
                    }
                    else
                    {
                        Exception exc = new Exception(ex.Message + " Error code = " + ex.ResultCode.Code.ToString());
                        ExceptionManager.Publish(new Direct3DDevicePresentException(exc));
                    }
                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(new Direct3DDevicePresentException(ex));
                }                    
            }
        }
        protected virtual unsafe void StretchFrame(IntPtr src_ptr, int src_stride, IntPtr dst_ptr, int dst_stride, Rectangle srcRect)
        {
            try
            {
                unsafe
                {
                    //Смещаем указатель на кадрированную область
                    byte* srci = (byte*)((void*)src_ptr) + ((int)src_stride * (srcRect.Y > 0 ? srcRect.Y : 0));
                    byte* dsti = (byte*)((void*)dst_ptr);
                    int offset = (BytePerPixel * (srcRect.X > 0 ? srcRect.X : 0));
                    for (int i = 0; i < srcRect.Height; i++)
                    {
#if DEBUG
                        if (src_stride < srcRect.Width * BytePerPixel || dst_stride < srcRect.Width * BytePerPixel)
                        {
                            throw new Exception(string.Format("src_stride = {0}, dst_stride = {1}, srcRect.Width = {2}",src_stride, dst_stride, srcRect.Width));
                        }
#endif
                        if (srcRect.Width * BytePerPixel > src_stride)
                        {
                            break;
                        }
                        ToolsClass.memcpy((IntPtr)dsti, (IntPtr)(srci + offset), srcRect.Width * BytePerPixel);
                        srci += src_stride;
                        dsti += dst_stride;
                    }
                }
            }
            catch(ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                throw new SurfaceFillException(ex);
            }
        }
        public void Reset()
        {
            this.Dispose();
        }
        public void Dispose()
        {
            lock (displayOperationLockObject)
            {
                //Очищаем поверхности, цепочки и закрываем окна для повторной инициализации
                if (renderTarget != null)
                {
                    renderTarget.Dispose();
                    renderTarget = null;
                }
                if (displayChain != null)
                {
                    displayChain.Dispose();
                    displayChain = null;
                }
            }
        }
    }
}
