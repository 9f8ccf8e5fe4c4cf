/*
 * Owns one Direct3D9 device that is created and reset on a dedicated worker thread. CreateDevice
 * starts the thread and blocks until creation has finished or failed. After that, the thread loops
 * and runs whatever curOperation names each time the semaphore wakes it or 200 ms pass.
 * ResetDevice and Dispose post operations by setting curOperation and releasing the semaphore.
 * ResetDevice then blocks until the worker signals and rethrows any error the worker recorded.
 */
using System;
using SlimDX.Direct3D9;
using System.Threading;
using VideoSource;
using System.Diagnostics.CodeAnalysis;

namespace Peldatro.DirectDraw
{
    public class DeviceContainer
    {
        /// <summary>
        /// Stays null if creation failed, because the error is only kept in lastException.
        /// </summary>
        public Device device;
        /// <summary>
        /// ResetDevice returns immediately while this is false.
        /// </summary>
        public bool isAllResourceReseted = true;
        /// <summary>
        /// Starts signaled. Callers take it with WaitOne and must Set it when done with the device.
        /// </summary>
        public AutoResetEvent deviceIsFree = new AutoResetEvent(true);

        private ManualResetEvent deviceCreated = new ManualResetEvent(false);
        private ManualResetEvent deviceReseted = new ManualResetEvent(false);
        /// <summary>
        /// Starts with no count, and each Release wakes the worker for one posted operation. A
        /// count above 10 makes Release throw.
        /// </summary>
        private Semaphore operationSemaphore = new Semaphore(0, 10);

        
        public bool isDeviceLost;
        /// <summary>
        /// A single slot, not a queue. A second post before the worker reads it replaces the first.
        /// </summary>
        private DeviceOperation curOperation = DeviceOperation.None;
        public PresentParameters presentParameters = new PresentParameters();
        public int adapter;

        private Thread deviceWorkThread;
        private Exception lastException;

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        public void CreateDevice()
        {
            // A second call does nothing while the thread exists.
            if (deviceWorkThread == null)
            {
                deviceWorkThread = new Thread(WorkThread);
                deviceWorkThread.Name = "поток устройства отображения видео";

                deviceWorkThread.Start();
                
                deviceCreated.WaitOne(-1, true);
            }
        }

        public SlimDX.Result TestCooperativeLevel()
        {
            if (device == null)
            {
                // Returns the default Result when there is no device, instead of calling through
                // null.
                return default(SlimDX.Result);
            }

            return device.TestCooperativeLevel();
        }

        public void ResetDevice()
        {
            if (!isAllResourceReseted)
            {
                return;
            }

            // Reset before posting, so the wait below can end only when this reset completes.
            deviceReseted.Reset();
            lastException = null;

            curOperation = DeviceOperation.Reset;
            operationSemaphore.Release();

            // The worker acts within one semaphore wake or one 200 ms poll.
            deviceReseted.WaitOne(-1, true);

            // lastException is cleared before each reset, so only an error from this reset is
            // thrown.
            if (lastException != null)
            {
                throw lastException;
            }
        }

        private void WorkThread()
        {
            try
            {
                try
                {
                    presentParameters.Windowed = true;
                    // Set the swap effect
                    presentParameters.SwapEffect = SwapEffect.Discard;
                    // Specify that we don't need VSync
                    presentParameters.PresentationInterval = PresentInterval.Immediate;
                    presentParameters.Multisample = MultisampleType.None;
                    presentParameters.PresentFlags = PresentFlags.LockableBackBuffer;

                    // Created on the desktop window. The Multithreaded flag allows calls from
                    // render threads other than this worker.
                    Device newDevice = new Device(Direct3dDevice.d3d, adapter, DeviceType.Hardware, ToolsClass.GetDesktopWindow(), CreateFlags.SoftwareVertexProcessing | CreateFlags.Multithreaded, presentParameters);
                    newDevice.SetRenderState(RenderState.Lighting, false);
                    newDevice.SetRenderState(RenderState.ZEnable, false);
                    newDevice.SetRenderState(RenderState.ZWriteEnable, false);
                    newDevice.SetRenderState(RenderState.AlphaBlendEnable, false);

                    // Published only after the render states are set, so no caller sees a
                    // half-configured device.
                    device = newDevice;                    
                }// try
                catch (ThreadAbortException)
                {
                    return;
                }
                catch (Exception ex)
                {
                    lastException = ex;
                }
            }// try
            finally
            {
                // Signaled even after a failure or abort, so CreateDevice never hangs.
                deviceCreated.Set();
            }

            while (true)
            {
                // The timeout is ignored, and curOperation is checked on every pass.
                operationSemaphore.WaitOne(200, true);

                switch (curOperation)
                {
                    // The device is disposed, and then the thread ends. Errors from Dispose are
                    // swallowed.
                    case DeviceOperation.Destroy:
                        if (device != null)
                        {
                            try
                            {
                                if (!device.Disposed)
                                {
                                    device.Dispose();
                                }
                            }
                            catch
                            { }
                            finally
                            {
                                curOperation = DeviceOperation.None;
                            }
                        }
                        return;
                    // A failure, including a null device, is stored for ResetDevice to rethrow.
                    // isDeviceLost is cleared only on success, and deviceReseted is always set so
                    // the caller wakes.
                    case DeviceOperation.Reset:
                        try
                        {
                            device.Reset(presentParameters);
                            isDeviceLost = false;
                        }
                        catch (Exception ex)
                        {
                            lastException = ex;
                        }
                        finally
                        {
                            curOperation = DeviceOperation.None;

                            deviceReseted.Set();
                        }
                        break;
                }
            }// while (true)
        }

        /// <summary>
        /// Requires a worker thread from CreateDevice. The thread gets 2 seconds to handle Destroy
        /// before it is aborted.
        /// </summary>
        public void Dispose()
        {
            curOperation = DeviceOperation.Destroy;
            operationSemaphore.Release();

            if (!deviceWorkThread.Join(2000))
            {
                deviceWorkThread.Abort();
            }

            deviceWorkThread = null;
        }
    }
}
