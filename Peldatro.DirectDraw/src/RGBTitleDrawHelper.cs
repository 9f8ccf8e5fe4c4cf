/*
 * Draws caption text straight into a 32-bit frame held in unmanaged memory. RGBTitleDrawParameters
 * carries the frame pointer, stride, resolution, margins and a private copy of the captions.
 * RGBTitleDrawHelper.DrawStrings wraps that memory in a GDI+ Bitmap, stacks captions 0, 1 and 4 at
 * the top left and right-aligns captions 2 and 3 at the bottom. Each caption is drawn twice, black
 * then white one pixel apart, as a shadow. A timed AutoResetEvent keeps drawing and Dispose apart.
 */
using System;
using System.Drawing;
using System.Threading;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using VisualComponents;

namespace Peldatro.DirectDraw
{
	public class RGBTitleDrawParameters
	{
		public IntPtr frameData = IntPtr.Zero;
		public int stride;
		public string[] titleStrings;
		public VideoResolution frameResolution;
		/// <summary>
		/// Margins in pixels added to the 5-pixel inset on each side.
		/// </summary>
		public uint left, right, top, bottom;

		public RGBTitleDrawParameters( IntPtr frameData, int stride, string[] titleStrings, VideoResolution frameResolution )
		{
			this.frameData = frameData;
			this.frameResolution = frameResolution;
			this.stride = stride;
			this.FillTitleStrings( titleStrings );
		}

		/// <summary>
		/// Copies the captions so later changes to the caller's array do not alter them, reusing
		/// the array when the length matches; a null argument throws.
		/// </summary>
		public void FillTitleStrings( string[] titleStrings )
		{
			if ( this.titleStrings == null || this.titleStrings.Length != titleStrings.Length )
				this.titleStrings = new string[titleStrings.Length];
			titleStrings.CopyTo( this.titleStrings, 0 );
		}
	}
	
	public class RGBTitleDrawHelper : IDisposable
	{
		Bitmap overlayBitmap1;
		Bitmap overlayBitmap2;
		RGBTitleDrawParameters lastDrawParams;
		Font font = new Font( "Arial", 9 );
		Pen borderPen = new Pen( Color.Black );
		Pen fillPen = new Pen( Color.White );
		Brush brush, shadowBrush;
		AutoResetEvent bitmapLock = new AutoResetEvent( true );

		public RGBTitleDrawParameters LastDrawParams
		{
			get
			{
				return this.lastDrawParams;
			}
		}

		public void DrawStrings( RGBTitleDrawParameters drawParameters )
		{
			// If another draw or Dispose holds the lock for over 20 ms, this frame gets no
			// captions.
			if ( bitmapLock.WaitOne( 20, false ) ) {
				try {
					// This Bitmap constructor draws on frameData in place, so the caller's frame
					// is changed and its memory must stay valid for every stride-sized row until
					// the using block ends.
					using ( Bitmap src = new Bitmap( drawParameters.frameResolution.Width, drawParameters.frameResolution.Height, drawParameters.stride, System.Drawing.Imaging.PixelFormat.Format32bppPArgb, drawParameters.frameData ) ) {
						using ( Graphics g = Graphics.FromImage( src ) ) {
							if ( brush == null )
								brush = new SolidBrush( Color.White );
							if ( shadowBrush == null )
								shadowBrush = new SolidBrush( Color.Black );
							float x = 5 + drawParameters.left;
							float y;
							// titleStrings needs at least 4 non-null entries; entry 4 is optional.
							if ( drawParameters.titleStrings[0].Length > 0 ) {
								y = 5 + drawParameters.top;
								g.DrawString( drawParameters.titleStrings[0], font, shadowBrush, x + 1, y + 1 );
								g.DrawString( drawParameters.titleStrings[0], font, brush, x, y );
							}
							if ( drawParameters.titleStrings[1].Length > 0 ) {
								y = 5 + drawParameters.top + ( drawParameters.titleStrings[0].Length > 0 ? font.Size + 4 : 0 );
								g.DrawString( drawParameters.titleStrings[1], font, shadowBrush, x + 1, y + 1 );
								g.DrawString( drawParameters.titleStrings[1], font, brush, x, y );
							}
							if ( drawParameters.titleStrings.Length > 4 && drawParameters.titleStrings[4].Length > 0 ) {
								y = 5 + drawParameters.top + ( drawParameters.titleStrings[0].Length > 0 ? font.Size + 4 : 0 ) + ( drawParameters.titleStrings[1].Length > 0 ? font.Size + 4 : 0 );
								g.DrawString( drawParameters.titleStrings[4], font, shadowBrush, x + 1, y + 1 );
								g.DrawString( drawParameters.titleStrings[4], font, brush, x, y );
							}
							if ( drawParameters.titleStrings[2].Length > 0 ) {
								// Right-aligned: the measured text width, the right margin and 5
								// pixels are taken off the frame width.
								x = drawParameters.frameResolution.Width - g.MeasureString( drawParameters.titleStrings[2], font ).Width - drawParameters.right - 5;
								// Line 2 is lifted one row above line 3 when line 3 is present.
								y = drawParameters.frameResolution.Height - drawParameters.bottom - font.Size - 9 - 5 - ( drawParameters.titleStrings[3].Length > 0 ? font.Size + 4 : 0 );
								// Here the shadow sits at (x, y) and the text one pixel up and
								// left, the same offset as the top lines.
								g.DrawString( drawParameters.titleStrings[2], font, shadowBrush, x, y );
								g.DrawString( drawParameters.titleStrings[2], font, brush, x - 1, y - 1 );
							}
							if ( drawParameters.titleStrings[3].Length > 0 ) {
								x = drawParameters.frameResolution.Width - g.MeasureString( drawParameters.titleStrings[3], font ).Width - drawParameters.right - 5;
								y = drawParameters.frameResolution.Height - drawParameters.bottom - font.Size - 9 - 5;
								g.DrawString( drawParameters.titleStrings[3], font, shadowBrush, x, y );
								g.DrawString( drawParameters.titleStrings[3], font, brush, x - 1, y - 1 );
							}
						}
						// Recorded only after a successful draw.
						lastDrawParams = drawParameters;
					}
				} catch ( ThreadAbortException ) {
				} catch ( Exception ex ) {
					// Thread aborts are not wrapped; other errors become DrawTitleException.
					throw new DrawTitleException( ex );
				} finally {
					bitmapLock.Set();
				}
			}
		}

		/// <summary>
		/// Builds the text from OsdCharacter rectangles at height 9, advancing by each glyph width
		/// plus one and skipping characters with no glyph. MiddleLeft moves the path to (x, y),
		/// MiddleRight puts its right end x pixels from the right of the clip bounds, and other
		/// alignments leave it at the origin. A copy shifted by (1, 1) is filled with the border
		/// color first, then the text over it.
		/// </summary>
		private void DrawStringWithBorder( string text, Graphics g, uint x, uint y, ContentAlignment textAlignment )
		{
			if ( g == null || text == "" ) {
				return;
			}
			using ( System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath() ) {
				int sx = 0, sy = 0;
				if ( text.Length > 0 ) {
					sx = 0;
					sy = 0;
					foreach ( char curChar in text ) {
						OsdCharacter ch = OsdCharacter.GetCharacter( curChar, sx, sy, 9 );
						if ( ch != null ) {
							foreach ( Rectangle chRect in ch.Rectangles ) {
								path.AddRectangle( chRect );
							}
							sx += ch.Width + 1;
						}
					}
					int width = sx;
					if ( textAlignment == ContentAlignment.MiddleLeft ) {
						if ( x > 0 || y > 0 ) {
							using ( System.Drawing.Drawing2D.Matrix m = new System.Drawing.Drawing2D.Matrix() ) {
								m.Translate( x, y );
								path.Transform( m );
							}
						}
					} else if ( textAlignment == ContentAlignment.MiddleRight ) {
						using ( System.Drawing.Drawing2D.Matrix m = new System.Drawing.Drawing2D.Matrix() ) {
							m.Translate( g.VisibleClipBounds.Width - x - width, y );
							path.Transform( m );
						}
					}
					using ( System.Drawing.Drawing2D.GraphicsPath region1Path = (System.Drawing.Drawing2D.GraphicsPath)path.Clone() ) {
						using ( System.Drawing.Drawing2D.Matrix m = new System.Drawing.Drawing2D.Matrix() ) {
							m.Translate( 1, 1 );
							region1Path.Transform( m );
							using ( Region region2 = new Region( path ) ) {
								using ( Region region1 = new Region( region1Path ) ) {
									if ( region1 != null )
										g.FillRegion( borderPen.Brush, region1 );
									if ( region2 != null )
										g.FillRegion( fillPen.Brush, region2 );
								}
							}
						}
					}
				}
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			// If drawing holds the lock for over 50 ms, nothing is disposed.
			if ( bitmapLock.WaitOne( 50, false ) ) {
				try {
					if ( overlayBitmap1 != null ) {
						try {
							// Errors while disposing the overlay bitmaps are ignored so the rest
							// is still released.
							try { overlayBitmap1.Dispose(); } catch {; }
						} finally { overlayBitmap1 = null; }
					}
					if ( overlayBitmap2 != null ) {
						try {
							try { overlayBitmap2.Dispose(); } catch {; }
						} finally { overlayBitmap2 = null; }
					}
					if ( this.brush != null ) {
						this.brush.Dispose();
						this.brush = null;
					}
					if ( this.shadowBrush != null ) {
						this.shadowBrush.Dispose();
						this.shadowBrush = null;
					}
					this.font.Dispose();
					this.borderPen.Dispose();
					this.fillPen.Dispose();
				} finally {
					bitmapLock.Set();
				}
			}
		}

		#endregion
	}
}
