/*
 * Presents planar YUV 4:2:0 frames as YV12. The constructor sets the back surface format, and
 * ShowFrame copies the three planes row by row into the locked back surface, then stretches it
 * into displayArea. Hiding the display blanks the front surface instead. Each frame waits at most
 * 10 ms for the base lock and is dropped if it does not get it.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Microsoft.DirectX.DirectDraw;

using VideoSource;

namespace Peldatro.DirectDraw
{
	public class DirectDrawDisplayYUV : DirectDrawDisplay
	{
		/// <summary>
		/// Staging buffer reused across frames, grown to pitch × height only when too small; both
		/// chroma planes fit inside that size.
		/// </summary>
		private byte[] picture = new byte[0];

		public override bool Visible
		{
			get { return isVisible; }
			set
			{
				isVisible = value;
				if (!isVisible) ShowFrame(null, null);
			}
		}

		public DirectDrawDisplayYUV(VideoResolution resolution)
			: base(resolution)
		{
			pixelFormat = new PixelFormat();

			pixelFormat.Yuv = true;
			// With 12 bits per pixel, 8 are luma, and each of the V and U samples, shared by a 2x2
			// block, adds 2.
			pixelFormat.FourCC = AudioVideoFormats.FourCC.MmioStringToFOURCC("YV12", 0);
			pixelFormat.FourCcIsValid = true;
			pixelFormat.YuvBitCount = 12;
		}

		protected override void SetDisplayArea(Control control)
		{
			SetDisplayArea(control, control.DisplayRectangle, 0);
		}

		public void ShowFrame(IntPtr[] data, int[] lineSize)
		{
			if (isNotDisposed.WaitOne(10, false))
				try
				{
					// data holds three plane pointers and lineSize their strides in bytes; when
					// hidden or given null data, the front surface is filled with fillColor
					// instead.
					if (isVisible && data != null && frontSurface != null)
					{
						// копирование буферов
						if (backSurface != null)
						{
							LockedData lockedData = backSurface.Lock(LockFlags.WriteOnly);
							try
							{
								// Each row copies the smaller of pitch and source stride into its
								// pitch-aligned slot, and the whole luma plane is then written.
								int count = Math.Min(lockedData.Pitch, lineSize[0]), length = lockedData.Pitch * resolution.Height;
								if (picture.Length < length) picture = new byte[length];
								IntPtr data_0 = data[0];
								for (int i = 0; i < resolution.Height; i++)
								{
									Marshal.Copy(data_0, picture, lockedData.Pitch * i, count);
									data_0 = new IntPtr(data_0.ToInt64() + lineSize[0]);
								}
								// Each Write advances the locked stream, so the planes land one
								// after another.
								lockedData.Data.Write(picture, 0, length);

								count = Math.Min(lockedData.Pitch / 2, lineSize[2]);
								// Chroma planes are half the pitch wide and ceil(height / 2) rows
								// tall: height 576 and pitch 768 give 288 rows of 384 bytes.
								length = lockedData.Pitch / 2 * (int)Math.Ceiling(resolution.Height / (double)2);
								// Plane 2 goes before plane 1, so a Y, U, V source ends up in
								// YV12's Y, V, U order.
								data_0 = data[2];
								for (int i = 0; i < (int)Math.Ceiling(resolution.Height / (double)2); i++)
								{
									Marshal.Copy(data_0, picture, lockedData.Pitch / 2 * i, count);
									data_0 = new IntPtr(data_0.ToInt64() + lineSize[2]);
								}
								lockedData.Data.Write(picture, 0, length);

								count = Math.Min(lockedData.Pitch / 2, lineSize[1]);
								data_0 = data[1];
								for (int i = 0; i < (int)Math.Ceiling(resolution.Height / (double)2); i++)
								{
									Marshal.Copy(data_0, picture, lockedData.Pitch / 2 * i, count);
									data_0 = new IntPtr(data_0.ToInt64() + lineSize[1]);
								}
								// Reuses the chroma length computed for plane 2.
								lockedData.Data.Write(picture, 0, length);
							}
							finally
							{
								backSurface.Unlock();
							}

							// DrawFlags.Wait blocks until the blit can be queued.
							frontSurface.Draw(displayArea, backSurface, DrawFlags.Wait);
						}
					}
					else
						if (frontSurface != null) frontSurface.ColorFill(fillColor);
				}
				finally
				{
					isNotDisposed.Set();
				}
		}
	}
}
