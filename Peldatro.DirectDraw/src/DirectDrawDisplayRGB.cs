/*
 * Shows 32-bit RGB video frames through DirectDraw and can lay a text overlay onto each frame.
 * Every frame overload ends in ShowFrame(byte[], int), sometimes after its rows are repacked to
 * the back-surface pitch that CreateDisplayBuffers sets. That method writes the back surface,
 * blits the OSD surface over it with a color key, then blits the result to the front surface.
 * FillOsdBitmap renders the overlay text into osdBitmap, ShowOSD copies it into osdBuffer, and the
 * next frame uploads it to osdSurface. Two AutoResetEvents act as timed locks, and a wait that
 * times out skips the work instead of blocking.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Threading;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VisualComponents;
using VideoSource;

namespace Peldatro.DirectDraw
{
	public class DirectDrawDisplayRGB : DirectDrawDisplay
	{
		/// <summary>
		/// Captions drawn by FillOsdBitmap; only the leading run of non-empty entries is drawn.
		/// </summary>
		protected string[] osdStrings = new string[ 4 ];
		protected StringFormat osdFormat;
		protected Font osdFont;

		protected Pen osdFillPen = new Pen( Color.FromArgb( 0x8A, 0xFF, 0x79 ) );
		protected Pen osdBorderPen = new Pen( Color.FromArgb( 0x00, 0x00, 0x00 ) );

		protected Bitmap osdBitmap;
		protected Graphics osdGraphics;
		/// <summary>
		/// Rows of text the OSD bitmap is sized for; it only grows, in FillOsdBitmap, when more
		/// captions are set.
		/// </summary>
		protected int osdLineCount;
		/// <summary>
		/// Created signaled, so it works as a lock: WaitOne takes it and Set releases it. Guards
		/// osdBitmap, osdGraphics and osdLineCount.
		/// </summary>
		protected AutoResetEvent osdBitmapLock = new AutoResetEvent( true );

		protected Microsoft.DirectX.DirectDraw.Surface osdSurface;
		/// <summary>
		/// Same lock pattern; guards osdBuffer, osdArea and the swap of osdSurface while frames
		/// read them.
		/// </summary>
		protected AutoResetEvent osdBufferLock = new AutoResetEvent( true );
		protected Rectangle osdArea;
		/// <summary>
		/// Overlay pixels laid out at the back-surface pitch and filled by ShowOSD; while it is
		/// null no overlay is drawn.
		/// </summary>
		protected byte[] osdBuffer = null;

		public override bool Visible
		{
			get
			{
				return isVisible;
			}
			set
			{
				// Hiding repaints at once: with isVisible false, ShowFrame(null, 0) fills the
				// front surface with fillColor.
				isVisible = value;
				if ( !isVisible )
					ShowFrame( (byte[])null, 0 );
			}
		}

		public DirectDrawDisplayRGB( VideoResolution resolution )
			: base( resolution )
		{
			// 32 bits per pixel with red, green and blue in the low three bytes; the buffer and
			// pitch sizes in CreateDisplayBuffers assume 4 bytes per pixel.
			this.pixelFormat = new Microsoft.DirectX.DirectDraw.PixelFormat();
			pixelFormat.Rgb = true;
			pixelFormat.RgbBitCount = 32;
			pixelFormat.RBitMask = 0xFF0000;
			pixelFormat.GBitMask = 0xFF00;
			pixelFormat.BBitMask = 0xFF;

			osdFormat = StringFormat.GenericTypographic;
			osdFormat.FormatFlags = StringFormatFlags.NoClip;
			osdFormat.Trimming = StringTrimming.Word;

			osdLineCount = 2;

			CreateOsdBitmap();
		}

		protected override void CreateDisplayBuffers()
		{
			int src_line_byte_size, dst_line_byte_size, dst_bufflen;

			// Only one dimension is rounded up to a multiple of 4, width first: 350x290 becomes
			// 352x290 and the height stays unaligned. If both are aligned, resolution is left as
			// it was.
			if ( scrRect.Width % 4 != 0 || scrRect.Height % 4 != 0 ) {
				if ( scrRect.Width % 4 != 0 ) {
					resolution = new VideoResolution( scrRect.Width + 4 - scrRect.Width % 4, scrRect.Height );
				} else {
					resolution = new VideoResolution( scrRect.Width, scrRect.Height + 4 - scrRect.Height % 4 );
				}
			}
			src_line_byte_size = resolution.Width * 4;
			// Equals (Width + 1) * 4, one spare pixel per row: width 352 gives a pitch of 1412
			// bytes. Two extra rows are added to the buffer length.
			dst_line_byte_size = ( ( resolution.Width * 32 + 32 ) / 32 ) * 4;
			dst_bufflen = dst_line_byte_size * ( resolution.Height + 2 );
			backSurfacePitch = dst_line_byte_size;
			srcLine = malloc_dll.MAlloc( (IntPtr)src_line_byte_size );
			dstBuffer = malloc_dll.MAlloc( (IntPtr)dst_bufflen );
			// Rebuilt because the font size and bitmap width follow resolution, which may just
			// have changed.
			CreateOsdBitmap();
		}

		protected override void ConnectedToParentControl( Control parent )
		{
			base.ConnectedToParentControl( parent );
			// The OSD surface is created only after base has connected the parent.
			if ( parent != null )
				CreateOsdSurface();
		}

		protected override void DisconnectedFromParentControl( Control parent )
		{
			base.DisconnectedFromParentControl( parent );
			if ( this.osdSurface != null ) {
				try	{ this.osdSurface.Dispose(); }
				finally	{ this.osdSurface = null; }
			}
		}

		protected override void SetDisplayArea( Control control )
		{
			// The last argument is the padding in pixels per row, pitch / 4 - Width, which is 1
			// with the pitch CreateDisplayBuffers sets.
			SetDisplayArea( control, control.DisplayRectangle, this.backSurfacePitch / 4 - this.resolution.Width );
			if ( osdBitmap != null ) {
				// Bounded wait: if a frame holds the overlay lock for over 100 ms, osdArea keeps
				// its old value.
				if ( osdBufferLock.WaitOne( 100, false ) ) {
					// The overlay starts at the OSD offsets and is narrowed by the X offset so it
					// stays within the bitmap width.
					try	{ osdArea = new Rectangle( new Point( (int)osdOffsetX, (int)osdOffsetY ), new Size( osdBitmap.Width - (int)osdOffsetX, osdBitmap.Height ) ); }
					finally	{ osdBufferLock.Set(); }
				}
			}
		}

		public void ShowFrame( IntPtr frame_ptr, int frameLength, int stride )
		{
			if ( frame_ptr != IntPtr.Zero && frameLength > 0 ) {
				try {
					// Rows that already match the pitch are copied as one block and narrower rows
					// are repacked row by row; frames with a wider stride are dropped without
					// drawing.
					if ( stride == this.backSurfacePitch ) {
						byte[] buff = new byte[frameLength];
						Marshal.Copy( frame_ptr, buff, 0, frameLength );
						this.ShowFrame( buff, frameLength );
					} else if ( stride < this.backSurfacePitch ) {
						byte[] buff = new byte[1];
						int dst_len = ModifyBuffer2Pitch( frame_ptr, stride, this.resolution.Height, ref buff );
						this.ShowFrame( buff, dst_len );
					}
				} catch ( Exception ex ) {
					// Errors are published, not rethrown, so a bad frame does not stop the caller.
					ExceptionManager.Publish( ex );
				}
			}
		}

		public void ShowFrame( Bitmap frame )
		{
			if ( frame != null ) {
				BitmapData data = null;
				try {
					// The bits are read in the bitmap's own pixel format, so the frame must
					// already be 32 bits per pixel to match the back-surface layout.
					data = frame.LockBits( new Rectangle( 0, 0, frame.Width, frame.Height ), ImageLockMode.ReadOnly, frame.PixelFormat );
					this.ShowFrame( data.Scan0, data.Stride * data.Height, data.Stride );
				} catch ( Exception ex ) {
					ExceptionManager.Publish( ex );
				} finally {
					if ( data != null )
						frame.UnlockBits( data );
				}
			}
		}

		public void ShowFrame( byte[] frame, int frameLength, int stride )
		{
			if ( stride == this.backSurfacePitch ) {
				this.ShowFrame( frame, frameLength );
			} else if ( stride < this.backSurfacePitch ) {
				// Repacks in managed memory: each row of stride bytes lands at y *
				// backSurfacePitch, and the padding bytes stay zero. frameLength is not used on
				// this path.
				int buffSize = this.backSurfacePitch * this.resolution.Height;
				byte[] buffer = new byte[buffSize];
				int pitchDelta = this.backSurfacePitch - stride;
				for ( int y = 0; y < this.resolution.Height; y ++ ) {
					Array.Copy( frame, stride * y, buffer, ( stride + pitchDelta ) * y, stride );
				}
				this.ShowFrame( buffer, buffSize );
			}
		}

		public void ShowFrame( byte[] frame, int frameLength )
		{
			// If the display stays busy or disposed for over 10 ms the frame is dropped; finally
			// sets the event again so the next frame can enter.
			if ( isNotDisposed.WaitOne( 10, false ) ) {
				try {
					if ( isVisible && frontSurface != null ) {
						// frame.Length >= frameLength keeps Write from reading past the end of the
						// array.
						if ( backSurface != null && frame != null && frameLength > 0 && frame.Length >= frameLength ) {
							Microsoft.DirectX.DirectDraw.LockedData surfaceData;
							surfaceData = backSurface.Lock( Microsoft.DirectX.DirectDraw.LockFlags.WriteOnly );
							try	{ surfaceData.Data.Write( frame, 0, frameLength ); }
							finally { backSurface.Unlock(); }
							// The overlay is optional per frame: if ShowOSD holds the buffer lock
							// for over 5 ms, this frame is shown without it.
							if ( osdSurface != null && osdBufferLock.WaitOne( 5, false ) ) {
								try	{
									if ( osdBuffer != null ) {
										surfaceData = osdSurface.Lock( Microsoft.DirectX.DirectDraw.LockFlags.Wait );
										try	{ surfaceData.Data.Write( osdBuffer, 0, osdBuffer.Length ); }
										catch ( Exception ex ) {
											throw new OSDShowException( ex );
										} finally { osdSurface.Unlock(); }
										// KeySource skips pixels equal to the color key set in
										// CreateOsdSurface, so the video shows through everywhere
										// but the text.
										try	{ backSurface.Draw( osdArea, osdSurface, Microsoft.DirectX.DirectDraw.DrawFlags.KeySource | Microsoft.DirectX.DirectDraw.DrawFlags.Wait ); }
										catch ( Exception ex )
										{
											throw new OSDShowException( ex );
										}
									}
								} finally { osdBufferLock.Set(); }
							}
							// The overlay is composed on the back surface first, so the front
							// surface gets video and text in one blit.
							frontSurface.Draw( displayArea, backSurface, Microsoft.DirectX.DirectDraw.DrawFlags.Wait );
						}
					} else if ( frontSurface != null ) {
						frontSurface.ColorFill( fillColor );
					}
				} finally {
					isNotDisposed.Set();
				}
			}
		}
		/// <summary>
		/// Copies height rows of stride bytes from unmanaged memory so each row starts at a
		/// multiple of backSurfacePitch, and replaces buff through ref when it is too small.
		/// Returns pitch * height, e.g. 1412 * 288 = 406656 for a stride of 1408. Padding bytes
		/// keep whatever buff held.
		/// </summary>
		private int ModifyBuffer2Pitch( IntPtr src_ptr, int stride, int height, ref byte[] buff )
		{
			int dstBufferLength = this.backSurfacePitch * height;
			if ( buff.Length < dstBufferLength )
				buff = new byte[dstBufferLength];
			IntPtr box = src_ptr;
			int pitch_delta = this.backSurfacePitch - stride;
			for ( int j = 0; j < height; j++ ) {
				Marshal.Copy( box, buff, ( stride + pitch_delta ) * j, stride );
				box = new IntPtr( box.ToInt64() + stride );
			}
			return dstBufferLength;
		}
		public void ClearOSD()
		{
			for ( int i = 0; i < this.osdStrings.Length; i++ ) {
				// Empty strings, not null; FillOsdBitmap then counts zero captions and returns
				// without redrawing, so the bitmap keeps its last text.
				this.osdStrings[i] = "";
			}
		}
		protected virtual void CreateOsdBitmap()
		{
			if ( this.osdFont != null )
				this.osdFont.Dispose();
			// Font height in pixels is Width / 40 by integer division: a frame 352 wide gives 8
			// px.
			this.osdFont = new Font( "Areal", (float)( this.resolution.Width / 40 ), FontStyle.Bold, GraphicsUnit.Pixel );
			// The throwaway bitmap only supplies a Graphics for measuring line height.
			using ( Bitmap bitmap = new Bitmap( this.resolution.Width, this.resolution.Height, PixelFormat.Format32bppArgb ) ) {
				using ( Graphics graphics = Graphics.FromImage( bitmap ) ) {
					if ( this.osdBitmap != null ) {
						this.osdBitmap.Dispose();
						this.osdBitmap = null;
					}
					// One measured line height for each of the osdLineCount rows; the width
					// matches the frame.
					this.osdBitmap = new Bitmap( this.resolution.Width, (int)this.osdFont.GetHeight( graphics ) * this.osdLineCount, PixelFormat.Format32bppArgb );
				}
			}
			if ( this.osdGraphics != null ) {
				this.osdGraphics.Dispose();
				this.osdGraphics = null;
			}
			// osdGraphics must draw on the new bitmap, so it is recreated after every bitmap
			// change.
			this.osdGraphics = Graphics.FromImage( this.osdBitmap );
			this.osdGraphics.SmoothingMode = SmoothingMode.AntiAlias;
		}
		protected void FillOsdBitmap()
		{
			#region nStringsCount
			int nStringsCount = 0;
			for ( int i = 0; i < this.osdStrings.Length; i++ ) {
				// Counting stops at the first empty string, so captions after a gap are never
				// drawn. Null entries count as empty.
				if ( this.osdStrings[i] == null || this.osdStrings[i].Length <= 0 ) {
					break;
				}
				nStringsCount++;
			}
			if ( nStringsCount == 0 ) {
				return;
			}
			#endregion
			// Set when the bitmap was rebuilt, so the OSD surface, which is sized from the bitmap,
			// is rebuilt too.
			bool grown = false;
			if ( this.osdBitmapLock.WaitOne( 25, false ) ) {
				try {
					if ( this.osdLineCount < nStringsCount ) {
						this.osdLineCount = nStringsCount;
						this.CreateOsdBitmap();
						grown = true;
					}
					if ( this.osdGraphics != null ) {
						// Cleared to transparentColor, the color key of osdSurface, so everything
						// but the text is see-through.
						this.osdGraphics.Clear( this.transparentColor );
						using ( GraphicsPath stringPath = new GraphicsPath() ) {
							using ( GraphicsPath borderPath = new GraphicsPath() ) {
								float textheight = this.osdFont.GetHeight( this.osdGraphics );
								for ( int i = 0; i < nStringsCount; i++ ) {
									// Each caption goes one font height lower, line i at y = i *
									// height, with glyphs at the font size less 4.
									stringPath.AddString( this.osdStrings[i], this.osdFont.FontFamily, (int)this.osdFont.Style, this.osdFont.Size - 4.0f, new Point( 0, (int)( i * textheight ) ), this.osdFormat );
									// The border copy is shifted one pixel right and down and is
									// filled first, so the fill paints over it as a drop shadow.
									borderPath.AddString( this.osdStrings[i], this.osdFont.FontFamily, (int)this.osdFont.Style, this.osdFont.Size - 4.0f, new Point( 1, (int)( i * textheight ) + 1 ), this.osdFormat );
								}
								using ( Brush borderBrush = this.osdBorderPen.Brush ) {
									this.osdGraphics.FillPath( borderBrush, borderPath );
								}
								using ( Brush fillBrush = this.osdFillPen.Brush ) {
									this.osdGraphics.FillPath( fillBrush, stringPath );
								}
							}
						}
					}
				} finally {
					this.osdBitmapLock.Set();
				}
			}
			// Runs after osdBitmapLock is released because CreateOsdSurface takes that lock
			// itself; the unbounded wait keeps frames off the surface while it is swapped.
			if ( grown && this.osdSurface != null && this.osdBufferLock.WaitOne( Timeout.Infinite, false ) ) {
				try	{ this.CreateOsdSurface(); }
				finally	{ this.osdBufferLock.Set(); }
			}
		}
		public void ShowOSD()
		{
			this.FillOsdBitmap();
			// Copies the rendered bitmap into osdBuffer for ShowFrame; if the buffer lock is busy
			// for 10 ms the copy is skipped and the previous overlay stays.
			if ( this.osdBitmap != null && this.osdBufferLock.WaitOne( 10, false ) ) {
				BitmapData data = null;
				try {
					data = this.osdBitmap.LockBits( new Rectangle( 0, 0, this.osdBitmap.Width, this.osdBitmap.Height ), ImageLockMode.ReadOnly, this.osdBitmap.PixelFormat );
					// A 32-bit bitmap's stride is Width * 4, narrower than the pitch (Width + 1) *
					// 4, so the repack branch is the usual one.
					if ( data.Stride == this.backSurfacePitch ) {
						// Allocated once, at the size of the first copy.
						if(this.osdBuffer == null)
							this.osdBuffer = new byte[data.Stride * data.Height];
						Marshal.Copy( data.Scan0, this.osdBuffer, 0, this.osdBuffer.Length );
					} else if ( data.Stride < this.backSurfacePitch ) {
						if ( this.osdBuffer == null )
							this.osdBuffer = new byte[1];
						this.ModifyBuffer2Pitch( data.Scan0, data.Stride, data.Height, ref this.osdBuffer );
					}
				} catch ( Exception ex ) {
					ExceptionManager.Publish( ex );
				} finally {
					if ( data != null )
						this.osdBitmap.UnlockBits( data );
					this.osdBufferLock.Set();
				}
			}
		}
		protected void CreateOsdSurface()
		{
			// If the bitmap lock is busy for over 25 ms, the surface is not recreated.
			if ( this.osdBitmapLock.WaitOne( 25, false ) ) {
				try {
					if ( this.osdBitmap != null ) {
						// Low and high values are equal, so only transparentColor itself is keyed
						// out.
						Microsoft.DirectX.DirectDraw.ColorKey ck = new Microsoft.DirectX.DirectDraw.ColorKey();
						ck.ColorSpaceLowValue = this.transparentColor.ToArgb();
						ck.ColorSpaceHighValue = this.transparentColor.ToArgb();
						if ( osdSurface != null ) {
							try	{ osdSurface.Dispose(); }
							finally		{ this.osdSurface = null; }
						}
						Microsoft.DirectX.DirectDraw.SurfaceDescription description = new Microsoft.DirectX.DirectDraw.SurfaceDescription();
						description.Width = this.osdBitmap.Width;
						description.Height = this.osdBitmap.Height;
						description.PixelFormatStructure = this.pixelFormat;
						// Same size as osdBitmap, in the display's 32-bit pixel format.
						osdSurface = new Microsoft.DirectX.DirectDraw.Surface( description, this.device );
						// The SourceDraw key is the one the KeySource flag in ShowFrame reads.
						this.osdSurface.SetColorKey( Microsoft.DirectX.DirectDraw.ColorKeyFlags.SourceDraw, ck );
					}
				} finally {
					this.osdBitmapLock.Set();
				}
			}
		}

		public override void Dispose()
		{
			// A second call does nothing; base.Dispose runs before the OSD resources are released.
			if (!this.isDisposed) {
				base.Dispose();
				// The lock is taken and never set again, so later waits on osdBitmapLock time out
				// and FillOsdBitmap and CreateOsdSurface then do nothing.
				if ( this.osdBitmapLock.WaitOne( Timeout.Infinite, false ) ) {
					if ( this.osdBitmap != null ) {
						try	{ this.osdBitmap.Dispose(); }
						finally { this.osdBitmap = null; }
					}
					if ( this.osdFont != null ) {
						try	{ this.osdFont.Dispose(); }
						finally { this.osdFont = null; }
					}
					if ( this.osdFillPen != null ) {
						try	{ this.osdFillPen.Dispose(); }
						finally { this.osdFillPen = null; }
					}
					if ( this.osdBorderPen != null ) {
						try	{ this.osdBorderPen.Dispose(); }
						finally { this.osdBorderPen = null; }
					}
					if ( this.osdGraphics != null ) {
						try	{ this.osdGraphics.Dispose(); }
						finally { this.osdGraphics = null; }
					}
					if ( this.osdFormat != null ) {
						try	{ this.osdFormat.Dispose(); }
						finally { this.osdFormat = null; }
					}
				}
			}
		}
	}
}
