/*
 * Presents RGB frames through a shared static Direct3dDevice that does the rendering; each
 * instance is only a handle identified by displayID. Connecting to a control registers that ID
 * with the control, disconnecting registers it again with null, and Dispose unregisters it.
 * Frames, clears and display rectangles are all forwarded by ID. ShowFrame throttles errors so a
 * repeating failure is rethrown at most once a minute.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Peldatro.FFmpegWrapper.FFmpeg52;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using SlimDX.Direct3D9;
using VideoSource;

namespace Peldatro.DirectDraw
{
	public class RGBDirect3DDisplay : BaseDisplay
	{
		/// <summary>
		/// Shared counter for displayID; it is incremented under genIDLocker so concurrent
		/// constructors get distinct IDs.
		/// </summary>
		private static uint genID = 0;
		private static object genIDLocker = new object();
		protected uint displayID;

		protected Rectangle srcRect;
		protected Rectangle dstRect;
		protected Exception lastException = null;

		public override bool Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{
				// Visibility is also pushed to the shared device, and hiding paints the fill
				// color.
				base.Visible = value;
				Direct3dDevice.Visible = value;
				if ( value == false )
					Clear();
			}
		}

		protected DateTime lastExceptionTime = DateTime.MinValue;

		public RGBDirect3DDisplay( VideoResolution resolution )
			: base( resolution )
		{
			lock ( genIDLocker ) {
				displayID = RGBDirect3DDisplay.genID++;
			}
		}

		public static PixelFormat GetDisplayPixelFormat( int adapter )
		{
			// Direct3D is created on first use, so this can be called before any display exists.
			if ( Direct3dDevice.d3d == null )
				Direct3dDevice.d3d = new Direct3D();
			DisplayMode mode = Direct3dDevice.d3d.Adapters[adapter].CurrentDisplayMode;
			// Maps the adapter's current display format to a pixel format; any format not listed
			// gives NONE.
			switch ( mode.Format ) {
				case Format.R8G8B8: {
					return PixelFormat.BGR24;
				}
				case Format.A8R8G8B8:
				case Format.X8R8G8B8: {
					return PixelFormat.BGRX32;
				}
				case Format.R5G6B5: {
					return PixelFormat.RGB565;
				}
				case Format.A8B8G8R8:
				case Format.X8B8G8R8: {
					return PixelFormat.RGBX32;
				}
				case (Format)842094169: { //YV12
					return PixelFormat.YUV420P;
				}
				case (Format)842094158: { //NV12
					return PixelFormat.NV12;
				}
				default: {
					return PixelFormat.NONE;
				}
			}
		}

		protected override void ConnectedToParentControl( Control parent )
		{
			// Reconnecting to the same control is ignored, so the ID is not registered twice.
			if ( parent == displayControl )
				return;
			base.ConnectedToParentControl( parent );
			Direct3dDeviceRegisterDisplayObj( displayID, this.displayControl, Visible );
			this.SetDisplayArea();
		}

		protected virtual void Direct3dDeviceRegisterDisplayObj( uint displayID, Control displayControl, bool Visible )
		{
			Direct3dDevice.RegisterDisplayObj( displayID, displayControl, this.Visible );
		}

		protected override void DisconnectedFromParentControl( Control parent )
		{
			base.DisconnectedFromParentControl( parent );
			// Registers the ID with no control rather than removing it; removal happens only in
			// Dispose.
			Direct3dDeviceRegisterDisplayObj( displayID, null, isVisible );
		}

		public void ShowFrame( IntPtr framePtr, int frameSize, int stride )
		{
			// A 0x0 resolution is passed when the caller gives none.
			this.ShowFrame( framePtr, frameSize, stride, new VideoResolution( 0, 0 ) );
		}

		private delegate void SimpleExecuteDelegate();

		public void ShowFrame( IntPtr framePtr, int frameSize, int stride, VideoResolution frameResolution )
		{
			if ( isNotDisposed.WaitOne( 10, false ) ) {
				try {
					Direct3dDevice.WriteDataIntoSurface( this.displayID, framePtr, frameSize, stride, frameResolution );
				} catch ( ThreadAbortException ex ) {
					throw ex;
				} catch ( Exception ex ) {
					// Throws only for the first error, a different exception type, or more than a
					// minute after the last thrown error; repeats inside that minute are
					// swallowed. The same error at 0:00, 0:30 and 1:10 is thrown at 0:00 and at
					// 1:10.
					if ( lastException == null || lastException.GetType() != ex.GetType() || DateTime.Now.Subtract( lastExceptionTime ).TotalMinutes > 1 ) {
						lastExceptionTime = DateTime.Now;
						lastException = ex;
						throw new ShowFrameException( ex );
					}
				} finally {
					isNotDisposed.Set();
				}
			}
		}

		public override void Clear()
		{
			// Passes a null pointer, the fill color's ARGB value in the size argument, and a zero
			// stride.
			this.ShowFrame( IntPtr.Zero, this.fillColor.ToArgb(), 0 );
		}
		
		public override void SetDstRect( Rectangle dstRect, Rectangle srcRect )
		{
			Direct3dDevice.SetDisplayArea( this.displayID, dstRect, srcRect );
		}

		public override void Dispose()
		{
			base.Dispose();
			Direct3dDevice.UnregisterDisplayObj( displayID );
		}
	}
}
