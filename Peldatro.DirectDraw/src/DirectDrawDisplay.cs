/*
 * Shows video in a WinForms control through DirectDraw. A primary surface is clipped to the
 * control, and an offscreen back surface at the video resolution is what subclasses fill and
 * stretch into displayArea. SetDisplayControl detaches from the previous control, then builds the
 * surfaces and hooks Resize and Move on the control and on every ancestor. Those handlers, and the
 * VideoScale and PresetOffset setters, recompute displayArea through SetDisplayArea. The
 * isNotDisposed AutoResetEvent acts as a lock: each path takes it with WaitOne, does its surface
 * work and releases it with Set, while Dispose takes it and never releases it.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using Microsoft.ApplicationBlocks.ExceptionManagement;
using Microsoft.DirectX.DirectDraw;

using VideoSource;

namespace Peldatro.DirectDraw
{
	public class DirectDrawDisplay : IDisposable
	{
		protected VideoResolution resolution;
		protected Control displayControl;

		protected Device device;
		protected PixelFormat pixelFormat;
		protected Surface frontSurface, backSurface;
		/// <summary>
		/// Screen-coordinate rectangle the back surface is stretched into; it can be larger than
		/// the control, and the clipper crops the overflow.
		/// </summary>
		protected Rectangle displayArea;
		/// <summary>
		/// Picture offsets converted back to video pixels by dividing by the fitted scale.
		/// </summary>
		protected uint osdOffsetX, osdOffsetY;
		/// <summary>
		/// Row length in bytes of the back surface, read once when it is created; it can exceed the
		/// width.
		/// </summary>
		protected int backSurfacePitch;

		protected Color fillColor = Color.Black;
		protected Color transparentColor = Color.Gray;

		protected bool isDisposed = false;
		/// <summary>
		/// Starts signaled so the first WaitOne succeeds; after Dispose it stays unsignaled, so
		/// later waits time out and skip their work.
		/// </summary>
		protected AutoResetEvent isNotDisposed = new AutoResetEvent(true);

		/// <summary>
		/// User zoom; 1 means the picture just covers the control, and values below 1 are rejected
		/// by the setter.
		/// </summary>
		protected float videoScale = 1;
		protected bool isVisible;
		public virtual bool Visible
		{
			get { return isVisible; }
			set { isVisible = value; }
		}

		/// <summary>
		/// Size in control pixels of the picture part hidden past the control's left and top edges;
		/// 0 when the picture starts inside.
		/// </summary>
		protected uint pictureOffsetX, pictureOffsetY;
		public virtual uint PictureOffsetX { get { return pictureOffsetX; } }
		public virtual uint PictureOffsetY { get { return pictureOffsetY; } }

		public float VideoScale
		{
			get { return videoScale; }
			// Values below 1 are ignored. At exactly 1 the pan is reset; otherwise it is rescaled
			// with the zoom, e.g. presetOffsetX 40 at scale 2 becomes 40 / 2 * 3 = 60 at scale 3.
			set
			{
				if (value >= 1f)
				{
					if (value == 1f)
					{
						presetOffsetX = presetOffsetY = 0;
					}
					else
					{
						if (presetOffsetX != 0) presetOffsetX = (int)((float)presetOffsetX / videoScale * value);
						if (presetOffsetY != 0) presetOffsetY = (int)((float)presetOffsetY / videoScale * value);
					}

					videoScale = value;
					// Waits at most 250 ms for the lock; on timeout the new scale is kept but
					// displayArea stays stale until the next resize, move or setter.
					if (isNotDisposed.WaitOne(250, false))
						try
						{
							if (displayControl != null) SetDisplayArea(displayControl);
						}
						finally
						{
							isNotDisposed.Set();
						}
				}
			}
		}

		/// <summary>
		/// User pan in control pixels added to the centered position; SetDisplayArea clamps it so
		/// the picture keeps covering the control.
		/// </summary>
		protected int presetOffsetX, presetOffsetY;
		public int PresetOffsetX
		{
			get { return presetOffsetX; }
			set
			{
				// Panning applies only while zoomed and is limited to half the current displayArea
				// size, e.g. width 1600 allows -800..800; other values are dropped silently.
				if (videoScale > 1f && value >= -displayArea.Width / 2 && value <= displayArea.Width / 2)
				{
					presetOffsetX = value;
					if (isNotDisposed.WaitOne(250, false))
						try
						{
							if (displayControl != null) SetDisplayArea(displayControl);
						}
						finally
						{
							isNotDisposed.Set();
						}
				}
			}
		}
		public int PresetOffsetY
		{
			get { return presetOffsetY; }
			set
			{
				if (videoScale > 1f && value >= -displayArea.Height / 2 && value <= displayArea.Height / 2)
				{
					presetOffsetY = value;
					if (isNotDisposed.WaitOne(250, false))
						try
						{
							if (displayControl != null) SetDisplayArea(displayControl);
						}
						finally
						{
							isNotDisposed.Set();
						}
				}
			}
		}

		/// <summary>
		/// The device exists from construction, but surfaces are built only once a control is
		/// attached; pixelFormat is left for a subclass to set.
		/// </summary>
		public DirectDrawDisplay(VideoResolution resolution)
		{
			this.resolution = resolution;
			this.device = new Device();
		}

		/// <summary>
		/// Control.FromHandle gives null for a handle with no WinForms control, and the null then
		/// acts as a plain detach.
		/// </summary>
		public virtual void SetDisplayControl(IntPtr controlHandle)
		{
			try
			{
				SetDisplayControl(Control.FromHandle(controlHandle));
			}
			catch(Exception exc)
			{
				throw new ParentControlSetException("connect", exc);
			}
		}

		public virtual void SetDisplayControl(Control control)
		{
			try
			{
				// Detaches from the old control before attaching the new one. The events of a
				// disposed control are left alone, but the surfaces are still released.
				if (displayControl != null) DisconnectedFromParentControlMethod(displayControl);
			}
			catch (Exception exc)
			{
				throw new ParentControlSetException("disconnect", exc);
			}

			try
			{
				// A disposing or disposed control is not attached, which leaves the display
				// detached.
				if (control != null && !control.Disposing && !control.IsDisposed) ConnectedToParentControlMethod(control);
			}
			catch (Exception exc)
			{
				throw new ParentControlSetException("connect", exc);
			}
		}

		protected void ConnectedToParentControlMethod(Control parent)
		{
			// WaitOne(0) does not wait: if another thread holds the lock, the attach is skipped
			// silently.
			if (isNotDisposed.WaitOne(0, false))
				try { ConnectedToParentControl(parent); }
				finally { isNotDisposed.Set(); }
		}

		/// <summary>
		/// Builds the DirectDraw objects for parent; with null it only clears displayControl and
		/// resets fillColor to black.
		/// </summary>
		protected virtual void ConnectedToParentControl(Control parent)
		{
			try
			{
				if (parent != null)
				{
					device.SetCooperativeLevel(parent.Parent, CooperativeLevelFlags.Normal);

					// The clipper limits blits on the primary surface to the visible part of the
					// control.
					Clipper clipper = new Clipper(device);
					clipper.Window = parent;

					SurfaceDescription surfaceDesc = new SurfaceDescription();
					surfaceDesc.SurfaceCaps.PrimarySurface = true;

					frontSurface = new Surface(surfaceDesc, device);
					frontSurface.Clipper = clipper;

					surfaceDesc.Clear();
					surfaceDesc.Width = resolution.Width;
					surfaceDesc.Height = resolution.Height;

					surfaceDesc.PixelFormatStructure = pixelFormat;

					backSurface = new Surface(surfaceDesc, device);

					// Locking once is how the pitch is learned.
					LockedData lockedData = backSurface.Lock(LockFlags.WriteOnly);
					backSurfacePitch = lockedData.Pitch;
					backSurface.Unlock();

					// Layout is computed before events are hooked, so displayArea is valid before
					// the first frame.
					SetDisplayArea(parent);

					parent.Resize += parent_Resize;
					parent.Move += parent_Move;

					// Moving a form does not change a child's Location, so only the ancestors'
					// Move events report that the control's screen position, and so displayArea,
					// changed.
					for (Control parent_parent = parent.Parent; parent_parent != null; parent_parent = parent_parent.Parent) parent_parent.Move += parent_Move;
				}

				displayControl = parent;
				fillColor = (displayControl != null) ? displayControl.BackColor : Color.Black;
			}
			catch(Exception exc)
			{
				throw new VideoWindowSetException(exc);
			}
		}

		protected void DisconnectedFromParentControlMethod(Control parent)
		{
			if (isNotDisposed.WaitOne(0, false))
				try { DisconnectedFromParentControl(parent); }
				finally { isNotDisposed.Set(); }
		}

		protected virtual void DisconnectedFromParentControl(Control parent)
		{
			// Events are unhooked only from a live control; the surfaces are released either way
			// and nulled, which ShowFrame checks before drawing.
			if (parent != null && !parent.IsDisposed && !parent.Disposing)
			{
				parent.Resize -= parent_Resize;
				parent.Move -= parent_Move;

				for (Control parent_parent = parent.Parent; parent_parent != null; parent_parent = parent_parent.Parent) parent_parent.Move -= parent_Move;
			}

				if (frontSurface != null)
				{
					frontSurface.Dispose();
					frontSurface = null;
				}

				if (backSurface != null)
				{
					backSurface.Dispose();
					backSurface = null;
				}
		}

		protected void parent_Resize(object sender, EventArgs e)
		{
			// Waits up to 2 s; if the lock is not taken, this relayout is skipped.
			if (isNotDisposed.WaitOne(2000, false))
				try
				{
					if (displayControl != null) SetDisplayArea(displayControl);
				}
				finally
				{
					isNotDisposed.Set();
				}
		}

		protected void parent_Move(object sender, EventArgs e)
		{
			if (isNotDisposed.WaitOne(2000, false))
				try
				{
					if (displayControl != null) SetDisplayArea(displayControl);
				}
				finally
				{
					isNotDisposed.Set();
				}
		}

		protected virtual void SetDisplayArea(Control control)
		{
			SetDisplayArea(control, control.DisplayRectangle, 0);
		}

		/// <summary>
		/// Fits the video so it covers displayRectangle, cropping the overflowing side, applies
		/// zoom and clamped pan, and stores the result in screen coordinates. diff_width is left
		/// out of the fit, then added back, scaled, to the width and shifted left by half.
		/// </summary>
		protected void SetDisplayArea(Control control, Rectangle displayRectangle, int diff_width)
		{
			double displayWidth = displayRectangle.Width * videoScale;
			double displayHeight = displayRectangle.Height * videoScale;
			int renderWidth = resolution.Width - diff_width;
			int renderHeight = resolution.Height;

			// An exact aspect match at scale 1 uses the rectangle unchanged with zero offsets.
			if (videoScale > 1f || (float)displayWidth / renderWidth != (float)displayHeight / renderHeight)
			{
				// This local shadows the field: it is the fitted pixel scale, while
				// this.videoScale below is still the user zoom.
				double videoScale = 0;
				// The larger ratio wins so the picture covers the area: control 800x600 and video
				// 720x576 give 800/720 ≈ 1.111 over 600/576 ≈ 1.042, so the picture is 800x640.
				if (displayHeight / renderHeight < displayWidth / renderWidth)
				{
					videoScale = displayWidth / renderWidth;
				}
				else
				{
					videoScale = displayHeight / renderHeight;
				}

				displayWidth = videoScale * renderWidth;
				displayHeight = videoScale * renderHeight;

				// Centered left edge plus pan. A gap on the left or a right edge short of the
				// control is removed by moving the edge flush and taking the excess out of the
				// pan.
				int tmp_x = (int)Math.Round((displayRectangle.Width - displayWidth) / 2, 0) + presetOffsetX;
				if (tmp_x > 0)
				{
					presetOffsetX -= tmp_x;
					tmp_x = 0;
				}
				else if (tmp_x + displayWidth < displayRectangle.Width)
				{
					presetOffsetX += (int)(displayRectangle.Width - tmp_x - displayWidth);
					tmp_x = (int)(displayRectangle.Width - displayWidth);
				}

				tmp_x -= (int)(diff_width * this.videoScale / 2);

				// In the 800x640 example tmp_y = (600 - 640) / 2 = -20, inside both limits, so 20
				// rows are hidden above.
				int tmp_y = (int)Math.Round((displayRectangle.Height - displayHeight) / 2, 0) + presetOffsetY;
				if (tmp_y > 0)
				{
					presetOffsetY -= tmp_y;
					tmp_y = 0;
				}
				else if (tmp_y + displayHeight < displayRectangle.Height)
				{
					presetOffsetY += (int)(displayRectangle.Height - tmp_y - displayHeight);
					tmp_y = (int)(displayRectangle.Height - displayHeight);
				}

				displayRectangle = new Rectangle(displayRectangle.Left + tmp_x, displayRectangle.Top + tmp_y, (int)Math.Round(displayWidth + diff_width * this.videoScale, 0), (int)Math.Round(displayHeight, 0));

				this.pictureOffsetX = (uint)((tmp_x < 0) ? -tmp_x : 0);
				this.pictureOffsetY = (uint)((tmp_y < 0) ? -tmp_y : 0);

				// Continuing the example, 20 / 1.111 rounds to 18 video rows.
				this.osdOffsetX = (uint)Math.Round(this.pictureOffsetX / videoScale, 0);
				this.osdOffsetY = (uint)Math.Round(this.pictureOffsetY / videoScale, 0);
			}
			else
			{
				this.pictureOffsetX = this.pictureOffsetY = this.osdOffsetX = this.osdOffsetY = 0;
			}

			// PointToScreen, because the primary surface is addressed in screen coordinates.
			displayArea = new Rectangle(control.PointToScreen(displayRectangle.Location), displayRectangle.Size);
		}

		#region IDisposable Members

		/// <summary>
		/// Calls the unlocked attach and detach methods directly, since the wrappers' WaitOne(0)
		/// would fail on the lock this method holds. Failures there are published, not thrown, so
		/// the device is still disposed; a second call returns at once.
		/// </summary>
		public virtual void Dispose()
		{
			if (!isDisposed && isNotDisposed.WaitOne(-1, false))
			{
				if (displayControl != null)
				{
					try
					{
						DisconnectedFromParentControl(displayControl);
					}
					catch (Exception exc)
					{
						ExceptionManager.Publish(exc);
					}

					try
					{
						ConnectedToParentControl(null);
					}
					catch (Exception exc)
					{
						ExceptionManager.Publish(exc);
					}
				}

				if (device != null)
				{
					try
					{
						device.Dispose();
					}
					finally
					{
						device = null;
					}
				}

				isDisposed = true;
			}
		}

		#endregion IDisposable Members
	}
}
