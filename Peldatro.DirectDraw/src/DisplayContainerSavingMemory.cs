/*
 * Renders frames by copying the source rectangle row by row, without scaling, into the lockable
 * back buffer of a per-window Direct3D9 swap chain, then presenting it to the window. Every byte
 * around the copied block is zeroed. CreateSwapChain builds the chain for a given size and must
 * run before anything is drawn. WriteDataIntoSurface first tries to reset a lost device, then
 * calls RenderVideo. RenderVideo checks sizes, locks the back buffer, calls StretchFrame and
 * presents; on DeviceLost it flags the device and triggers Direct3dDevice.ResetAllDisplay, and it
 * publishes other errors instead of throwing.
 */
using System;
using System.Threading;
using log4net;
using SlimDX.Direct3D9;
using System.Drawing;
using VideoSource;
using DifferentPublishExceptions;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.DirectDraw
{
    class DisplayContainerSavingMemory : DisplayContainer
    {
        /// <summary>
        /// Assigned only when the value differs. Nothing is rebuilt here; RenderVideo reads the new
        /// rectangle on the next frame.
        /// </summary>
        public override Rectangle SrcRect
        {
            get { return srcRect;}
            set
            {
                if (srcRect != value)
                {
                    srcRect = value;
                }
            }
        }

        public DisplayContainerSavingMemory(uint displayID, IntPtr displayControl, bool isVisible)
            : base(displayID, displayControl, isVisible)
        {
        }

        /// <summary>
        /// Each output row is laid out as dstRect.X zero pixels, then srcRect.Width copied pixels,
        /// then zeros up to videoPanelWidth pixels. Pitch padding beyond that is not touched. For
        /// example, with 4 bytes per pixel, X=10, width 100 and panel width 200, bytes 0-39 are
        /// zero, 40-439 are copied and 440-799 are zero. Negative X or Y makes the zeroing loops
        /// skip, so the block starts at 0.
        /// </summary>
        protected unsafe void StretchFrame(IntPtr src_ptr, int src_stride, IntPtr dst_ptr, int dst_stride, 
            Rectangle srcRect, Rectangle dstRect, byte* endPtr, int videoPanelWidth)
        {
            try
            {
                byte* src_row = (byte*)src_ptr + srcRect.Y * src_stride;
                byte* dst_row = (byte*)dst_ptr;
                byte* dst_top_end = (byte*)dst_ptr + dst_stride * dstRect.Y;

                // Clears the dstRect.Y full pitch rows above the picture.
                for (; dst_row < dst_top_end; dst_row++)
                {
                    *dst_row = 0;
                }

                int lineSizeForCopy = srcRect.Width * BytePerPixel;

                int stretchImageLineSize = BytePerPixel * videoPanelWidth;

                for (int i = 0; i < srcRect.Height; i++)
                {
                    byte* dst_row_end = dst_row + (BytePerPixel * dstRect.X);
                    byte* dst_row_end2 = dst_row + stretchImageLineSize;

                    byte* nextLine = dst_row + dst_stride;

                    while (dst_row < dst_row_end)
                    {
                        *dst_row = 0;
                        dst_row++;
                    }

                    ToolsClass.memcpy((IntPtr)dst_row, (IntPtr)(src_row + srcRect.X * BytePerPixel), lineSizeForCopy);
                    src_row += src_stride;
                    dst_row += lineSizeForCopy;

                    while (dst_row < dst_row_end2)
                    {
                        *dst_row = 0;
                        dst_row++;
                    }

                    dst_row = nextLine;
                }

                // Zeroes the rows below the picture down to endPtr, the end of the locked data.
                while(dst_row < endPtr)
                {
                    byte* dst_row_end = dst_row + stretchImageLineSize;
                    byte* nextLine = dst_row + dst_stride;

                    while (dst_row < dst_row_end)
                    {
                        *dst_row = 0;
                        dst_row++;
                    }

                    dst_row = nextLine;
                }
            }
            catch (ThreadAbortException)
            { }
            catch (Exception ex)
            {
                // The message carries every size and offset so that an access fault can be traced
                // to its geometry.
                throw new SurfaceFillException(ex, string.Format(" Src_stride={0}  dst_stride={1} videoPanelWidth={2} srcRect.Width={3} srcRect.Height={4} dstRect.Width={5} dstRect.Height={6} BytePerPixel={7} dstRect.X={8} dstRect.Y={9} srcRect.X={10} srcRect.Y={11}", src_stride, dst_stride, videoPanelWidth, srcRect.Width, srcRect.Height, dstRect.Width, dstRect.Height, BytePerPixel, dstRect.X, dstRect.Y, srcRect.X, srcRect.Y));
            }
        }

        /// <summary>
        /// The old render target and chain are disposed before the checks. A failure therefore
        /// leaves no chain, and drawing is skipped until a later call succeeds. The back buffer
        /// uses the adapter's current display format and is lockable, so StretchFrame can write
        /// into it directly.
        /// </summary>
        public void CreateSwapChain(Size size)
        {
            try
            {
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
                    pParams.BackBufferWidth = size.Width;
                    pParams.BackBufferHeight = size.Height;
                    pParams.BackBufferCount = 1;
                    pParams.BackBufferFormat = Direct3dDevice.d3d.Adapters[adapter].CurrentDisplayMode.Format;
                    pParams.PresentationInterval = PresentInterval.Immediate;
                    pParams.PresentFlags = PresentFlags.LockableBackBuffer | PresentFlags.Video;
                    pParams.SwapEffect = SwapEffect.Discard;
                    pParams.Windowed = true;
                    pParams.MultisampleQuality = 0;
                    pParams.Multisample = MultisampleType.None;
                    pParams.EnableAutoDepthStencil = false;

                    displayChain = new SwapChain(deviceContainer.device, pParams);
                }// lock (CreateSwapChainLockObj)
            }
            catch (Direct3D9Exception ex)
            {
                // Direct3D errors are rewrapped with their result code in the message.
                Exception exx = new Exception(ex.Message + " Error code = " + ex.ResultCode.Code);

                throw new Direct3DSwapChainCreatingException(exx);
            }
            catch (ThreadAbortException)
            { }
            catch (Exception ex)
            {
                throw new Direct3DSwapChainCreatingException(ex);
            }
        }

        /// <summary>
        /// WaitOne(0) does not block. If another thread holds the device, this frame skips the
        /// reset and goes straight to rendering. Reset failures come out as
        /// Direct3DDeviceResetingException, and other Direct3D errors become a plain Exception
        /// carrying the code. Either one propagates and skips rendering for this frame.
        /// </summary>
        public override void WriteDataIntoSurface(FrameContainer frame)
        {

            if (deviceContainer != null)
            {

                if (deviceContainer.isDeviceLost)
                {
                    if (deviceContainer.deviceIsFree.WaitOne(0, false))
                    {
                        try
                        {
                            // Checked again after taking the event, because the previous holder
                            // may have reset the device already.
                            if (deviceContainer.isDeviceLost)
                            {
                                if (deviceContainer.TestCooperativeLevel() == ResultCode.DeviceNotReset)
                                {
                                    try
                                    {
                                        deviceContainer.ResetDevice();
                                    }
                                    catch (Exception resetException)
                                    {
                                        if (resetException is Direct3DDeviceResetingException)
                                        {
                                            throw;
                                        }
                                        else
                                        {
                                            throw new Direct3DDeviceResetingException(resetException);
                                        }
                                    }
                                }
                            }
                        }
                        catch (ThreadAbortException)
                        { }
                        catch (Exception ex)
                        {
                            if (ex is Direct3D9Exception)
                            {
                                Direct3D9Exception d3dEx = (Direct3D9Exception)ex;
                                throw new Exception(d3dEx.Message + " Error code = " + d3dEx.ResultCode.Code);
                            }
                            else
                            {
                                throw;
                            }
                        }
                        finally
                        {
                            deviceContainer.deviceIsFree.Set();
                        }
                    }// if (deviceContainer.deviceIsFree.WaitOne(0, false))
                }// if (deviceContainer.isDeviceLost)
            }
            
            // Also runs while the device is still lost. RenderVideo's catch handles a DeviceLost
            // error from Present.
            if(displayChain != null )
            {
                RenderVideo(frame);
            }
        }

        protected override unsafe void RenderVideo(FrameContainer frame)
        {
            // Serializes rendering with other users of displayOperationLockObject.
            lock (displayOperationLockObject)
            {
                bool unlock = false;

                try
                {
                    if (displayChain != null)
                    {
                        // An empty destination or a missing window draws nothing and presents
                        // nothing.
                        if (dstRect.IsEmpty || displayControl == IntPtr.Zero)
                            return;

                        renderTarget = displayChain.GetBackBuffer(0);

                        // The back buffer must hold the whole source rectangle at its destination
                        // offset, otherwise the row copy would run past it.
                        if (renderTarget.Description.Width < Math.Max(dstRect.X, 0) + srcRect.Width || renderTarget.Description.Height < Math.Max(dstRect.Y, 0) + srcRect.Height)
                        {
                            return;
                        }

                        // Set before the null check, so a null back buffer would fail here and
                        // reach the general catch.
                        deviceContainer.device.SetRenderTarget(0, renderTarget);

                        if (renderTarget == null)
                        {
                            return;
                        }

                        try
                        {

                            // A zero frame pointer means a fill request. The window is cleared
                            // through GDI with frame.colorFill, and the swap chain is bypassed.
                            if (frame.framePtr == IntPtr.Zero)
                            {
                                using (Graphics graph = Graphics.FromHwnd(displayControl))
                                {
                                    graph.Clear(frame.colorFill);

                                    return;
                                }
                            }

                            // A source row must fit in one frame row. For example, width 704 at 4
                            // bytes needs a stride of at least 2816.
                            if (srcRect.Width * BytePerPixel > frame.stride)
                            {
                                return;
                            }


                            SlimDX.DataRectangle rect = null;
                            SlimDX.DataStream stream = null;
                            
                            // Set before locking, so the finally unlocks on every exit from here
                            // on, including the early return for a small pitch.
                            unlock = true;
                            rect = renderTarget.LockRectangle(LockFlags.None);

                            if (rect.Pitch < srcRect.Width * BytePerPixel)
                            {
                                return;
                            }

                            stream = rect.Data;

                            // Both start and end pointers come from the locked stream, which
                            // bounds the trailing zero fill. The back buffer width is used as the
                            // panel width.
                            StretchFrame(frame.framePtr, frame.stride, new IntPtr((long)stream.DataPointer + stream.Position), rect.Pitch, srcRect, dstRect, (byte*)(stream.DataPointer.ToInt64() + stream.Length), renderTarget.Description.Width);
                            
                            renderTarget.UnlockRectangle();
                            // Cleared after the explicit unlock, so the finally does not unlock
                            // twice.
                            unlock = false;
                        }
                        finally
                        {
                            if (unlock)
                            {
                                renderTarget.UnlockRectangle();
                            }

                            unlock = false;
                        }
                        
                        // The whole back buffer is presented to the whole window area.
                        Rectangle pSourceRectangle = new Rectangle(0, 0, renderTarget.Description.Width, renderTarget.Description.Height);
                        displayChain.Present(0, pSourceRectangle, pSourceRectangle, displayControl);
                    }//if (displayChain != null)
                }
                catch (Direct3D9Exception ex)
                {
                    if (ex.ResultCode == ResultCode.DeviceLost)
                    {
                        deviceContainer.isDeviceLost = true;

                        // The non-blocking wait lets only one thread at a time call
                        // ResetAllDisplay. Other threads only mark the device lost.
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
                    }// if (ex.ResultCode == ResultCode.DeviceLost)
                    else
                    {
                        // Published rather than thrown, so one failed frame does not stop the
                        // caller's frame loop.
                        ExceptionManager.Publish(new Direct3DDevicePresentException(new Exception(ex.Message + " Error code = " + ex.ResultCode.Code)));
                    }
                }
                catch (ThreadAbortException)
                { }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(new Direct3DDevicePresentException(ex));
                }
            }
        }
    }
}
