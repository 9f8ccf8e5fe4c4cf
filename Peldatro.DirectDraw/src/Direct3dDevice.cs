/*
 * Keeps process-wide static tables that link video displays, keyed by a uint ID, to Direct3D 9
 * devices, keyed by adapter index, so displays on the same adapter share one device. Registration
 * creates or updates a display container under the displayTable lock and picks the adapter whose
 * screen overlaps the control. It then gets or creates that adapter's device outside that lock and
 * attaches it in a second locked step. Frames written by ID are passed to the display's container,
 * which renders them. Unregistering disposes the display, destroys the adapter's device once no
 * display uses it, and releases the Direct3D object when the table becomes empty; a lost device
 * makes ResetAllDisplay dispose the chains of every display on that adapter.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SlimDX.Direct3D9;
using VideoSource;
using System.Threading;
using System.Collections;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.DirectDraw
{
    /// <summary>
    /// Класс-контроллер-оболочка для интеграции DirectDraw и DirectX виртуального сервера.
    /// </summary>
    public class Direct3dDevice
    {
        //Объект Direct3d
        internal static Direct3D d3d = null;
        //Таблица диплеев DirectDraw
        private static Hashtable displayTable = new Hashtable();
        /// <summary>
        /// Maps adapter index to its shared DeviceContainer and is guarded by locking the table
        /// itself; entries are added only by CreateDevice and removed only by DestroyDevice.
        /// </summary>
        private static Hashtable deviceTable = new Hashtable();
        internal static bool isAllResourceReseted = true;
        /// <summary>
        /// Винимость всех потоков видеовывода
        /// </summary>
        public static bool Visible
        {
            // Sets isVisible on each display registered at the time of the call, under the table
            // lock; displays registered afterwards keep the visibility they were registered with.
            set
            {
                lock (displayTable)
                {
                    foreach (DisplayContainer display in displayTable.Values)
                    {
                        display.isVisible = value;
                    }
                }
            }
        }

        /// <summary>
        /// Регистрация дисплея DirectDraw
        /// </summary>
        /// <param name="displayID">ID Дисплея</param>
        /// <param name="parent">Control на который производится видеовывод</param>
        /// <param name="isVisible">Винимость дисплея</param>
        public static void RegisterDisplayObjSavingMemory(uint displayID, Control parent, bool isVisible)
        {
            // Stays 0 when parent is null, and in that case no device is attached to the display
            // at all.
            int adapter = 0;
            // Stays -1 for a newly created display, which turns off the old-device cleanup after
            // the device is attached.
            int oldAdapter = -1;

            try
            {
                lock (displayTable)
                {
                    // The shared Direct3D object is created by the first registration and released
                    // by UnregisterDisplayObj once the last display is removed.
                    if (d3d == null)
                    {
                        d3d = new Direct3D();
                    }
                    //Проверяем есть ли в таблице дисплей с указанным ID
                    DisplayContainer displayContainer = null;
                    // Re-registering an existing ID updates its window handle and visibility in
                    // place and remembers its previous adapter, so a move to another monitor can
                    // release the old device.
                    if (displayTable.ContainsKey(displayID))
                    {
                        displayContainer = (DisplayContainer)displayTable[displayID];
                        oldAdapter = displayContainer.adapter;
                        lock (displayContainer.displayOperationLockObject)
                        {
                            //Устанавливаем видимость дисплея
                            if (parent != null)
                            {
                                displayContainer.displayControl = parent.Handle;
                            }
                            else
                            {
                                // A null parent detaches the display from any window; RenderVideo
                                // returns early while displayControl is IntPtr.Zero.
                                displayContainer.displayControl = IntPtr.Zero;
                            }
                            displayContainer.isVisible = isVisible;
                        }
                    }
                    else
                    {
                        //Если дисплея в таблице нет, то создаем и регистрируем его
                        IntPtr hWin = System.IntPtr.Zero;
                        if (parent != null)
                            hWin = parent.Handle;
                        // New IDs get the memory-saving container, whose CreateSwapChain overload
                        // takes the control size further down.
                        displayContainer = new DisplayContainerSavingMemory(displayID, hWin, isVisible);
                        displayTable.Add(displayID, displayContainer);
                    }
                    //Определяем номер D3D адаптера
                    if (parent != null)
                    {
                        // Takes the first adapter index whose screen bounds overlap the control's
                        // client area in screen coordinates, pairing Screen.AllScreens entries
                        // with Direct3D adapters by position; a control straddling screens 0 and 1
                        // therefore goes to adapter 0.
                        for(adapter = 0; adapter < d3d.AdapterCount; adapter++)
                        {
                            if (Screen.AllScreens[adapter].Bounds.IntersectsWith(parent.RectangleToScreen(parent.DisplayRectangle)))
                            {
                                break;
                            }
                        }
                        // When no screen overlaps the control, for example because it is placed
                        // off-screen, the code falls back to adapter 0.
                        if (adapter == d3d.AdapterCount)
                        {
                            adapter = 0;
                        }
                        displayContainer.adapter = adapter;
                    }
                }
                // Device creation runs outside the displayTable lock, so the ID is looked up again
                // afterwards; if it was unregistered in the meantime, the device is not attached
                // to anything.
                if (parent != null)
                {
                    DeviceContainer deviceContainer = CreateDevice(adapter);
                    lock (displayTable)
                    {
                        DisplayContainer displayContainer = null;
                        if (displayTable.ContainsKey(displayID))
                        {
                            displayContainer = (DisplayContainer)displayTable[displayID];
                            lock (displayContainer.displayOperationLockObject)
                            {
                                displayContainer.deviceContainer = deviceContainer;
                                // Only the memory-saving container builds its swap chain here,
                                // sized to the control; a plain container creates its chain later,
                                // when its first frame arrives.
                                if (displayContainer is DisplayContainerSavingMemory)
                                {
                                    (displayContainer as DisplayContainerSavingMemory).CreateSwapChain(parent.Size);
                                }
                                
                            }
                        }
                        // After a monitor move, for example from adapter 1 to adapter 0, the
                        // adapter 1 device is destroyed if no display still points at it; this
                        // call needs the displayTable lock held around it.
                        if (oldAdapter != -1 && oldAdapter != adapter)
                        {
                            DestroyDeviceIfUnused(oldAdapter);
                        }
                    }
                }
            }
            catch (Direct3D9Exception ex)
            {
                // Direct3D errors get their numeric result code appended to the message before
                // they are wrapped as a registration failure.
                Exception exc = new Exception(ex.Message + " Error code = " + ex.ResultCode.Code.ToString());
                throw new DisplayRegistrationException(exc);
            }
            catch (Exception ex)
            {
                throw new DisplayRegistrationException(ex);
            }
        }
        /// <summary>
        /// Регистрация дисплея DirectDraw
        /// </summary>
        /// <param name="displayID">ID Дисплея</param>
        /// <param name="parent">Control на который производится видеовывод</param>
        /// <param name="isVisible">Винимость дисплея</param>
        public static void RegisterDisplayObj(uint displayID, Control parent, bool isVisible)
        {
            // Follows the same flow as RegisterDisplayObjSavingMemory, except that new IDs get a
            // plain DisplayContainer and no swap chain is built during registration.
            int adapter = 0;
            int oldAdapter = -1;
            try
            {
                lock (displayTable)
                {
                    if (d3d == null)
                    {
                        d3d = new Direct3D();
                    }
                    DisplayContainer displayContainer = null;
                    if (displayTable.ContainsKey(displayID))
                    {
                        displayContainer = (DisplayContainer)displayTable[displayID];
                        oldAdapter = displayContainer.adapter;
                        lock (displayContainer.displayOperationLockObject)
                        {
                            if (parent != null)
                            {
                                displayContainer.displayControl = parent.Handle;
                            }
                            else
                            {
                                displayContainer.displayControl = IntPtr.Zero;
                            }
                            displayContainer.isVisible = isVisible;
                        }
                    }
                    else 
                    {
                        IntPtr hWin = System.IntPtr.Zero;
                        if (parent != null)
                            hWin = parent.Handle;
                        // A plain container sizes its back buffer from SrcRect, not from the
                        // control, when it first builds its chain.
                        displayContainer = new DisplayContainer(displayID, hWin, isVisible);
                        displayTable.Add(displayID, displayContainer);
                    }
                    if (parent != null)
                    {
                        for(adapter = 0; adapter < d3d.AdapterCount; adapter++)
                        {
                            if (Screen.AllScreens[adapter].Bounds.IntersectsWith(parent.RectangleToScreen(parent.DisplayRectangle)))
                            {
                                break;
                            }
                        }
                        if (adapter == d3d.AdapterCount)
                        {
                            adapter = 0;
                        }
                        displayContainer.adapter = adapter;
                    }
                }
                if (parent != null)
                {
                    DeviceContainer deviceContainer = CreateDevice(adapter);
                    lock (displayTable)
                    {
                        DisplayContainer displayContainer = null;
                        if (displayTable.ContainsKey(displayID))
                        {
                            displayContainer = (DisplayContainer)displayTable[displayID];
                            lock (displayContainer.displayOperationLockObject)
                            {
                                // Only the device is attached here; the swap chain appears later,
                                // either from WriteDataIntoSurface or when SrcRect changes.
                                displayContainer.deviceContainer = deviceContainer;
                            }
                        }
                        if (oldAdapter != -1 && oldAdapter != adapter)
                        {
                            DestroyDeviceIfUnused(oldAdapter);
                        }
                    }
                }
            }
            catch (Direct3D9Exception ex)
            {
                Exception exc = new Exception(ex.Message + " Error code = " + ex.ResultCode.Code.ToString());
                throw new DisplayRegistrationException(exc);
            }
            catch (Exception ex)
            {
                throw new DisplayRegistrationException(ex);
            }
        }
        /// <summary>
        /// Returns the adapter's existing device or creates a new one. The table lock is held
        /// during creation, so two displays registering on the same adapter at once get the same
        /// instance. A device is stored only after its creation succeeds, so a failed attempt
        /// leaves no entry and the next call tries again.
        /// </summary>
        internal static DeviceContainer CreateDevice(int adapter)
        {
            lock(deviceTable)
            {               
                if(!deviceTable.ContainsKey(adapter))
                {
                    DeviceContainer deviceContainer = new DeviceContainer();
                    deviceContainer.adapter = adapter;
                    try
                    {
                        deviceContainer.CreateDevice();
                        deviceTable.Add(adapter, deviceContainer);
                        return deviceContainer;
                    }                    
                    catch(ThreadAbortException ex)
                    {
                        // Thread aborts pass through as they are, instead of being wrapped as a
                        // device creation failure.
                        throw ex;
                    }
                    catch (Exception ex)
                    {
                        if (ex is Direct3D9Exception)
                        {
                            Direct3D9Exception d3dEx = (Direct3D9Exception)ex;
                            throw new Direct3DDeviceCreatingException(new Exception(d3dEx.Message + " Error code = " + d3dEx.ResultCode.Code.ToString()));
                        }
                        throw new Direct3DDeviceCreatingException(ex);
                    }
                }
                else
                {
                    return (DeviceContainer)deviceTable[adapter];
                }
            }            
        }
        /// <summary>
        /// The device for an adapter is destroyed only when no remaining display uses that adapter.
        /// </summary>
        /// <param name="adapter">Номер адаптера</param>
        private static void DestroyDeviceIfUnused(int adapter)
        {
            // Enumerates displayTable without locking it; all three callers already hold the
            // displayTable lock when they call this.
            bool isDisplayLeave = false;
            foreach (DisplayContainer displayContainer in displayTable.Values)
            {
                if (displayContainer.adapter == adapter)
                {
                    isDisplayLeave = true;
                }
            }
            if (!isDisplayLeave)
            {
                DestroyDevice(adapter);
            }
        }
        /// <summary>
        /// Уничтожение устройства Direct3D адаптера
        /// </summary>
        /// <param name="adapter">Номер адаптера</param>
        public static void DestroyDevice(int adapter)
        {       
            // Unlike DestroyDeviceIfUnused, this does not check whether displays still reference
            // the device; an adapter with no device in the table is ignored.
            lock (deviceTable)
            {
                if (deviceTable.ContainsKey(adapter))
                {
                    DeviceContainer deviceContainer = (DeviceContainer)deviceTable[adapter];
                    deviceContainer.Dispose();
                    deviceTable.Remove(adapter);                        
                }
            }
        }

        /// <summary>
        /// Rebuilds the swap chain at the new size only for memory-saving displays; unknown IDs and
        /// plain displays are ignored, because plain displays take their chain size from SrcRect.
        /// </summary>
        public static void UpdateSize(uint displayID, Size size)
        {
            try
            {
                lock (displayTable)
                {
                    //Проверяем есть ли в таблице дисплей с указанным ID
                    DisplayContainerSavingMemory displayContainer = null;
                    if (displayTable.ContainsKey(displayID) && displayTable[displayID] is DisplayContainerSavingMemory)
                    {
                        displayContainer = (DisplayContainerSavingMemory)displayTable[displayID];
                        lock (displayContainer.displayOperationLockObject)
                        {
                            displayContainer.CreateSwapChain(size);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new UpdateSizeException(displayID, size, ex);

            }
        }
        /// <summary>
        /// Задать размеры выводимого видео
        /// </summary>
        /// <param name="displayID">ID дисплея для которого необходимо выполнить операцию</param>
        /// <param name="dstRect">Размер изображения</param>
        /// <param name="srcRect">Кадрирование разрешения исходного видео</param>
        public static void SetDisplayArea(uint displayID, Rectangle dstRect, Rectangle srcRect)
        {
            try
            {
                // A zero or negative destination size is ignored, leaving the previous rectangles
                // in effect. A changed SrcRect recreates the swap chain, while DstRect only
                // changes the target area passed to Present.
                if (dstRect.Width > 0 && dstRect.Height > 0)
                {
                    lock (displayTable)
                    {
                        DisplayContainer displayContainer = null;
                        if (displayTable.ContainsKey(displayID))
                        {
                            displayContainer = (DisplayContainer)displayTable[displayID];
                            lock (displayContainer.displayOperationLockObject)
                            {
                                displayContainer.SrcRect = srcRect;
                                displayContainer.DstRect = dstRect;
                            }
                        }
                    }
                }
            }
            catch (Direct3D9Exception ex)
            {
                Exception exc = new Exception(ex.Message + " Error code = " + ex.ResultCode.Code.ToString());
                throw new SetDisplayRectanglesException(srcRect, dstRect, exc);
            }
            catch (Exception ex)
            {
                throw new SetDisplayRectanglesException(srcRect, dstRect, ex);
            }
        }
        /// <summary>
        /// Дерегистрация дисплея DirectDraw
        /// </summary>
        /// <param name="displayID">ID Дисплея</param>
        public static void UnregisterDisplayObj(uint displayID)
        {
            DisplayContainer displayContainer = null;
            int adapter;
            try
            {
                // The container is disposed first, which releases its render target and swap chain
                // before the device they were created on can be destroyed.
                lock (displayTable)
                {
                    if (displayTable.ContainsKey(displayID))
                    {
                        // If the stored entry is null, adapter 0 is used, so the cleanup checks
                        // adapter 0 instead.
                        adapter = 0;
                        displayContainer = (DisplayContainer)displayTable[displayID];
                        if (displayContainer != null)
                        {
                            adapter = displayContainer.adapter;
                            displayContainer.Dispose();
                        }
                        displayTable.Remove(displayID);

                        DestroyDeviceIfUnused(adapter);
                    }

                    // This runs even when the ID was not registered, so any unregister call on an
                    // empty table also releases the Direct3D object.
                    if (displayTable.Count == 0 && d3d != null)
                    {
                        d3d.Dispose();
                        d3d = null;
                    }
                }
            }
            catch (Direct3D9Exception ex)
            {
                Exception exc = new Exception(ex.Message + " Error code = " + ex.ResultCode.Code.ToString());
                throw new DisplayUnRegistrationException(exc);
            }
            catch (Exception ex)
            {
                throw new DisplayUnRegistrationException(ex);
            }
        }
        /// <summary>
        /// Загрузка картинки в UnmanagedMemory (только для YUYV видео)
        /// </summary>
        /// <param name="displayID">ID Дисплея</param>
        /// <param name="framePtr">Загружаемый кадр</param>
        public static void WriteDataIntoSurface(uint displayID, IntPtr framePtr, int frameSize, int stride, VideoResolution frameResolution)
        {
            try
            {
                DisplayContainer displayContainer = null;
                // Only the lookup runs under the displayTable lock; writing and rendering use the
                // container's own locks, so the table is not held while a frame is drawn.
                lock (displayTable)
                {
                    // Hashtable returns null for a missing key, and that case is reported as
                    // DisplayNotRegisterException below.
                    displayContainer = (DisplayContainer)displayTable[displayID];
                }
                if (displayContainer != null)
                {
                    FrameContainer frame = new FrameContainer(framePtr, frameSize, stride, frameResolution);
                    displayContainer.WriteDataIntoSurface(frame);
                }
                else
                {
                    throw new DisplayNotRegisterException();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Called from RenderVideo after a DeviceLost result. Disposes the render targets and swap
        /// chains of each display on the adapter so the device can be reset; WriteDataIntoSurface
        /// rebuilds them on later frames once the device is usable again.
        /// </summary>
        internal static void ResetAllDisplay(int adapter)
        {
            lock (displayTable)
            {
                DeviceContainer deviceContainer = null;
                // Takes displayTable before deviceTable, the same order used by
                // UnregisterDisplayObj and by the cleanup after registration.
                lock (deviceTable)
                {
                    deviceContainer = (DeviceContainer)deviceTable[adapter];
                    // The device's flag stays lowered while its displays are being disposed, and
                    // the finally block restores it even if one of the disposals throws.
                    deviceContainer.isAllResourceReseted = false;
                }
                try
                {
                    foreach (DisplayContainer displayContainer in displayTable.Values)
                    {
                        // Reset only disposes the display's chain and render target; the display
                        // stays registered and keeps the same device.
                        if (displayContainer.adapter == adapter)
                            displayContainer.Reset();
                    }
                }
                finally
                {
                    if (deviceContainer != null)
                    {
                        deviceContainer.isAllResourceReseted = true;
                    }
                }
                
            }
        }
    }
}
