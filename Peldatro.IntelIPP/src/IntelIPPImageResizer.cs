/*
 * Resizes 8-bit images through the native resize functions wrapped by IntelIPPWrapper. It handles
 * packed RGB-family frames and planar YUV 4:2:0 or 4:2:2 frames. Init checks the sizes, releases
 * any previous setup, builds one Plane per image plane (each with a native spec, a work buffer and
 * a destination image), and picks a Transformation delegate for the interpolation and channel
 * count. Resize then runs that delegate under the dispose lock, writing into destination buffers
 * this object owns. Init must come before Resize, and calling Init again or disposing frees the
 * native memory the planes hold.
 */
using System;
using System.Drawing;
using System.Threading;
using Peldatro.AudioVideoFormats;

namespace Peldatro.IntelIPP
{
	public class IntelIPPImageResizer : CheckDisposable
	{
		#region Fields

		/// <summary>
		/// One entry per image plane, sized by the pixel format's plane count. Entries stay null
		/// when the source and destination sizes match, and Free skips null entries.
		/// </summary>
		private Plane[] planes;
		/// <summary>
		/// Chosen once per Init by GetTransformation and invoked by Resize, so it must match the
		/// way planes was built.
		/// </summary>
		private Transformation transformation;
		/// <summary>
		/// The image Resize hands back. Its Ptr and Stride arrays point into each plane's own
		/// destination buffer, so the next Resize overwrites its contents and the next Init or
		/// Dispose releases them.
		/// </summary>
		private PlanarImage dstImage;
		/// <summary>
		/// Cleared first by Free and set only at the end of a successful Init, so after a failed
		/// Init, Resize refuses to run.
		/// </summary>
		private bool isInitialized;
		#endregion
		#region Classes

		/// <summary>
		/// Native resources for resizing one plane. The spec holds the interpolation setup, the
		/// buffer is scratch memory for each resize call, and dstImage is the output memory;
		/// FreePlane releases all three.
		/// </summary>
		private class Plane
		{
			public IntelIPPWrapper.IppiSize srcSize;
			public IntelIPPWrapper.IppiSize dstSize;
			public IntPtr pSpec;
			public IntPtr pBuffer;
			public PackedImage dstImage;
		}

		/// <summary>
		/// Resizes src into dst using the per-plane resources and returns the image the caller
		/// should use, which is src itself when no resize is needed.
		/// </summary>
		private delegate PlanarImage Transformation(PlanarImage src, PlanarImage dst, Plane[] planes);
		#endregion
		#region Properties

		/// <summary>
		/// Размер исходного изображения
		/// </summary>
		public Size SrcSize { get; private set; }

		/// <summary>
		/// Размер результирующего изображения
		/// </summary>
		public Size DstSize { get; private set; }

		/// <summary>
		/// Формат пикселя
		/// </summary>
		public CommonPixelFormat PixelFormat { get; private set; }

		/// <summary>
		/// Метод интерполяции
		/// </summary>
		public IntelIPPImageResizerInterpolation Interpolation { get; private set; }

		/// <summary>
		/// Длины строк в результирующем изображении
		/// </summary>
		public int[] DstStride { get { return dstImage.Stride; } }
		#endregion

		#region Public

		/// <summary>
		/// Настраивает конвертор на новые размеры/параметры
		/// </summary>
		/// <param name="srcSize">Размер исходного изображения</param>
		/// <param name="dstSize">Размер результирующего изображения</param>
		/// <param name="pixelFormat">Формат пикселя</param>
		/// <param name="interpolation">Метод интерполяции</param>
		/// <exception cref="ArgumentInvalidException"/>
		/// <exception cref="ArgumentOutOfRangeException"/>
		/// <exception cref="IntelIPPImageResizerInitException"/>
		public void Init(Size srcSize, Size dstSize, CommonPixelFormat pixelFormat, IntelIPPImageResizerInterpolation interpolation, float cubicValueB = 1.0f/3.0f, float cubicValueC = 1.0f/3.0f, uint lanczosNumLobes = 2)
		{
			// The argument checks sit inside the try, so callers receive them wrapped in
			// IntelIPPImageResizerInitException like any other failure.
			try
			{
				if(srcSize.Width <= 0 || srcSize.Height <= 0)
					throw new ArgumentOutOfRangeException("srcSize");
				if(dstSize.Width <= 0 || dstSize.Height <= 0)
					throw new ArgumentOutOfRangeException("dstSize");
				// The lobe count is checked for every interpolation, although only the Lanczos
				// cases read it.
				if(lanczosNumLobes < 2 || lanczosNumLobes > 3)
					throw new ArgumentOutOfRangeException("lanczosNumLobes");

				lock(InternalDisposeLockObject)
				{
					if(IsDisposed)
						throw new ObjectDisposedException(GetType().FullName);

					// Releases the previous setup before anything new is built, so from here on a
					// thrown exception leaves the object uninitialized instead of on its old
					// settings.
					Free();

					// Zero means the format is not one this resizer handles; GetChannelCount lists
					// the accepted formats.
					uint numChannels = GetChannelCount(pixelFormat);
					if(numChannels == 0)
						throw new ArgumentInvalidException("pixelFormat");

					// These are set before the planes are built, so after a failed Init the
					// properties report the attempted settings.
					SrcSize = srcSize;
					DstSize = dstSize;
					PixelFormat = pixelFormat;
					Interpolation = interpolation;

					// Chosen before any native memory is allocated. Because numChannels is 1, 3 or
					// 4 at this point, the closing ArgumentOutOfRangeException of
					// GetTransformation is not reached from this call.
					transformation = GetTransformation(srcSize, dstSize, numChannels, interpolation);

					// The plane count comes from the pixel format; the transformations for 3- and
					// 4-channel formats read only entry 0.
					uint numPlanes = pixelFormat.GetPlaneCount();
					// The array is stored in the field before its entries are filled. If a later
					// CreatePlane throws, the planes already built stay reachable and the next
					// Free releases them.
					planes = new Plane[numPlanes];
					// Equal sizes need no native resources: the entries stay null and the identity
					// transformation returns the source image untouched.
					if(srcSize == dstSize)
					{
						dstImage = new PlanarImage(numPlanes);
						isInitialized = true;
						return;
					}
					// Plane 0 is the full-size plane: the luma plane for planar YUV, or the whole
					// packed image otherwise.
					planes[0] = CreatePlane(srcSize, dstSize, numChannels, interpolation, cubicValueB, cubicValueC, lanczosNumLobes);
					switch(pixelFormat)
					{
					case CommonPixelFormat.YUV420P:
						// In 4:2:0 both chroma planes are halved in each direction by integer
						// division, so a 641x481 source gives 320x240 chroma planes.
						planes[1] = CreatePlane(new Size(srcSize.Width/2, srcSize.Height/2), new Size(dstSize.Width/2, dstSize.Height/2), numChannels, interpolation, cubicValueB, cubicValueC, lanczosNumLobes);
						planes[2] = CreatePlane(new Size(srcSize.Width/2, srcSize.Height/2), new Size(dstSize.Width/2, dstSize.Height/2), numChannels, interpolation, cubicValueB, cubicValueC, lanczosNumLobes);
						break;

					case CommonPixelFormat.YUV422P:
						// In 4:2:2 chroma is halved only horizontally, so 1280x720 gives 640x720
						// chroma planes.
						planes[1] = CreatePlane(new Size(srcSize.Width/2, srcSize.Height), new Size(dstSize.Width/2, dstSize.Height), numChannels, interpolation, cubicValueB, cubicValueC, lanczosNumLobes);
						planes[2] = CreatePlane(new Size(srcSize.Width/2, srcSize.Height), new Size(dstSize.Width/2, dstSize.Height), numChannels, interpolation, cubicValueB, cubicValueC, lanczosNumLobes);
						break;
					}

					dstImage = new PlanarImage(numPlanes);
					// Gathers each plane's output pointer and stride into one planar image, so the
					// transformations can address plane i of dst directly.
					for(int i = 0; i < numPlanes; i++)
					{
						dstImage.Ptr[i] = planes[i].dstImage.Ptr;
						dstImage.Stride[i] = planes[i].dstImage.Stride;
					}
					isInitialized = true;
				}
			}
			catch(ThreadAbortException) {}
			catch(Exception ex)
			{
				// Init exceptions pass through unchanged; any other exception is wrapped with the
				// requested sizes and interpolation for context.
				if(!(ex is IntelIPPImageResizerInitException))
					ex = new IntelIPPImageResizerInitException(srcSize, dstSize, interpolation, ex);
				throw ex;
			}
		}

		/// <summary>
		/// Выполняет преобразование
		/// </summary>
		/// <param name="src">Исходное изображение</param>
		public PlanarImage Resize(PlanarImage src)
		{
			// The whole call holds the same lock that Init takes, so a resize cannot overlap an
			// Init that frees and rebuilds the planes.
			lock(InternalDisposeLockObject)
			{
				try
				{
					if(IsDisposed)
						throw new ObjectDisposedException(GetType().FullName);
					if(!isInitialized)
						throw new ObjectNotInitializedException(GetType().FullName);
					// The source must have initialized data for as many planes as Init prepared. A
					// mismatch is reported as ArgumentNullException and then wrapped.
					if(!src.IsInitialized((uint)planes.Length))
						throw new ArgumentNullException("src");

					// Returns dstImage, whose buffers belong to this resizer, or src itself when
					// the sizes are equal. Callers who need to keep the data must copy it out
					// before the next Resize.
					return transformation(src, dstImage, planes);
				}
				catch(ThreadAbortException)
				{
					// Rethrown as is, so an aborting thread is not wrapped into a resize
					// exception.
					throw;
				}
				catch(Exception ex)
				{
					// Resize exceptions pass through unchanged; any other exception is wrapped
					// with the configured sizes and interpolation.
					if(!(ex is IntelIPPImageResizeException))
						ex = new IntelIPPImageResizeException(SrcSize, DstSize, Interpolation, ex);
					throw ex;
				}
			}
		}

		/// <summary>
		/// Возвращает индикатор того, поддерживается ли преобразование между указанными форматами пикселя
		/// </summary>
		public static bool IsPixelFormatSupported(CommonPixelFormat pixelFormat)
		{
			// True for the formats GetChannelCount maps to 1, 3 or 4 channels.
			return GetChannelCount(pixelFormat) != 0;
		}
		#endregion
		#region Private

		/// <summary>
		/// Builds the native resources for one plane. It maps the interpolation to a native type
		/// and antialiasing flag, queries the spec and init buffer sizes, and initializes the spec
		/// with the matching init function. It then allocates the per-call work buffer and the
		/// plane's destination image. On any failure, FreePlane releases whatever was already
		/// allocated before the exception is rethrown.
		/// </summary>
		private static Plane CreatePlane(Size srcSize, Size dstSize, uint numChannels, IntelIPPImageResizerInterpolation interpolation, float cubicValueB, float cubicValueC, uint lanczosNumLobes)
		{
			Plane plane = new Plane();
			plane.srcSize = new IntelIPPWrapper.IppiSize(srcSize);
			plane.dstSize = new IntelIPPWrapper.IppiSize(dstSize);

			try
			{
				IntelIPPWrapper.IppiInterpolationType interpolationType;
				// Set to 1 for the three antialiasing variants, which also change the size query
				// and the init function used below.
				uint antialiasing = 0;
				switch(interpolation)
				{
				case IntelIPPImageResizerInterpolation.Nearest:
					interpolationType = IntelIPPWrapper.IppiInterpolationType.ippNearest;
					break;

				case IntelIPPImageResizerInterpolation.Linear:
					interpolationType = IntelIPPWrapper.IppiInterpolationType.ippLinear;
					break;

				case IntelIPPImageResizerInterpolation.LinearWithAntialiasing:
					interpolationType = IntelIPPWrapper.IppiInterpolationType.ippLinear;
					antialiasing = 1;
					break;

				case IntelIPPImageResizerInterpolation.Cubic:
					interpolationType = IntelIPPWrapper.IppiInterpolationType.ippCubic;
					break;

				case IntelIPPImageResizerInterpolation.CubicWithAntialiasing:
					interpolationType = IntelIPPWrapper.IppiInterpolationType.ippCubic;
					antialiasing = 1;
					break;

				case IntelIPPImageResizerInterpolation.Lanczos:
					interpolationType = IntelIPPWrapper.IppiInterpolationType.ippLanczos;
					break;

				case IntelIPPImageResizerInterpolation.LanczosWithAntialiasing:
					interpolationType = IntelIPPWrapper.IppiInterpolationType.ippLanczos;
					antialiasing = 1;
					break;

				case IntelIPPImageResizerInterpolation.Super:
					interpolationType = IntelIPPWrapper.IppiInterpolationType.ippSuper;
					break;

				default:
					throw new EnumValueIsUnexpectedException<IntelIPPImageResizerInterpolation>(interpolation);
				}
				IntelIPPWrapper.IppStatus status;
				int speLength, bufLength;
				// Native status values below ippStsNoErr are errors. Zero and positive values,
				// which the library uses for success and warnings, let execution continue.
				status = IntelIPPWrapper.ippiResizeGetSize_8u(plane.srcSize, plane.dstSize, interpolationType, antialiasing, out speLength, out bufLength);
				if(status < IntelIPPWrapper.IppStatus.ippStsNoErr)
					throw new IntelIPPFunctionFailedException("ippiResizeGetSize_8u", status);

				// pSpec is stored in the plane at once, so the outer catch can free it if a later
				// step fails.
				plane.pSpec = IntelIPPCommon.Malloc(speLength);
				// The init buffer is needed only while the spec is initialized, and the finally
				// block releases it whether or not initialization succeeds. The Nearest, Linear
				// and Super init calls do not receive it.
				IntPtr pInitBuf = IntelIPPCommon.Malloc(bufLength);
				try
				{
					switch(interpolation)
					{
					case IntelIPPImageResizerInterpolation.Nearest:
						status = IntelIPPWrapper.ippiResizeNearestInit_8u(plane.srcSize, plane.dstSize, plane.pSpec);
						if(status < IntelIPPWrapper.IppStatus.ippStsNoErr)
							throw new IntelIPPFunctionFailedException("ippiResizeNearestInit_8u", status);
						break;

					case IntelIPPImageResizerInterpolation.Linear:
						status = IntelIPPWrapper.ippiResizeLinearInit_8u(plane.srcSize, plane.dstSize, plane.pSpec);
						if(status < IntelIPPWrapper.IppStatus.ippStsNoErr)
							throw new IntelIPPFunctionFailedException("ippiResizeLinearInit_8u", status);
						break;

					case IntelIPPImageResizerInterpolation.LinearWithAntialiasing:
						status = IntelIPPWrapper.ippiResizeAntialiasingLinearInit(plane.srcSize, plane.dstSize, plane.pSpec, pInitBuf);
						if(status < IntelIPPWrapper.IppStatus.ippStsNoErr)
							throw new IntelIPPFunctionFailedException("ippiResizeAntialiasingLinearInit", status);
						break;

					case IntelIPPImageResizerInterpolation.Cubic:
						// Cubic init takes the B and C filter parameters passed to Init, which
						// default to one third each.
						status = IntelIPPWrapper.ippiResizeCubicInit_8u(plane.srcSize, plane.dstSize, cubicValueB, cubicValueC, plane.pSpec, pInitBuf);
						if(status < IntelIPPWrapper.IppStatus.ippStsNoErr)
							throw new IntelIPPFunctionFailedException("ippiResizeCubicInit_8u", status);
						break;

					case IntelIPPImageResizerInterpolation.CubicWithAntialiasing:
						status = IntelIPPWrapper.ippiResizeAntialiasingCubicInit(plane.srcSize, plane.dstSize, cubicValueB, cubicValueC, plane.pSpec, pInitBuf);
						if(status < IntelIPPWrapper.IppStatus.ippStsNoErr)
							throw new IntelIPPFunctionFailedException("ippiResizeAntialiasingCubicInit", status);
						break;

					case IntelIPPImageResizerInterpolation.Lanczos:
						status = IntelIPPWrapper.ippiResizeLanczosInit_8u(plane.srcSize, plane.dstSize, lanczosNumLobes, plane.pSpec, pInitBuf);
						if(status < IntelIPPWrapper.IppStatus.ippStsNoErr)
							throw new IntelIPPFunctionFailedException("ippiResizeLanczosInit_8u", status);
						break;

					case IntelIPPImageResizerInterpolation.LanczosWithAntialiasing:
						status = IntelIPPWrapper.ippiResizeAntialiasingLanczosInit(plane.srcSize, plane.dstSize, lanczosNumLobes, plane.pSpec, pInitBuf);
						if(status < IntelIPPWrapper.IppStatus.ippStsNoErr)
							throw new IntelIPPFunctionFailedException("ippiResizeAntialiasingLanczosInit", status);
						break;

					case IntelIPPImageResizerInterpolation.Super:
						status = IntelIPPWrapper.ippiResizeSuperInit_8u(plane.srcSize, plane.dstSize, plane.pSpec);
						if(status < IntelIPPWrapper.IppStatus.ippStsNoErr)
							throw new IntelIPPFunctionFailedException("ippiResizeSuperInit_8u", status);
						break;

					default:
						throw new EnumValueIsUnexpectedException<IntelIPPImageResizerInterpolation>(interpolation);
					}
				}
				finally
				{
					IntelIPPCommon.Free(pInitBuf);
				}

				int szBufSize;
				// The work buffer size depends on the initialized spec, the destination size and
				// the channel count, so it can only be queried once the spec is ready.
				status = IntelIPPWrapper.ippiResizeGetBufferSize_8u(plane.pSpec, plane.dstSize, numChannels, out szBufSize);
				if(status < IntelIPPWrapper.IppStatus.ippStsNoErr)
					throw new IntelIPPFunctionFailedException("ippiResizeGetBufferSize_8u", status);
				plane.pBuffer = IntelIPPCommon.Malloc(szBufSize);

				// Each plane owns an output image sized to that plane's own destination size.
				plane.dstImage = IntelIPPImage.Malloc(dstSize, numChannels);

				return plane;
			}
			catch
			{
				// FreePlane checks each pointer, so a plane that failed partway releases only what
				// was actually allocated.
				FreePlane(plane);
				throw;
			}
		}

		/// <summary>
		/// Returns the resize delegate for an interpolation and channel count. One-channel
		/// delegates loop over every plane, so planar YUV resizes luma and both chroma planes, each
		/// with its own spec and size. Three- and four-channel delegates resize only plane 0 as a
		/// packed image. Equal sizes yield a delegate that returns src without touching dst or
		/// planes.
		/// </summary>
		private static Transformation GetTransformation(Size srcSize, Size dstSize, uint numChannels, IntelIPPImageResizerInterpolation interpolation)
		{
			if(srcSize == dstSize)
			{
				return (src, dst, planes) =>
					   {
						   return src;
					   };
			}
			switch(interpolation)
			{
			case IntelIPPImageResizerInterpolation.Nearest:
				switch(numChannels)
				{
				case 1:
					return (src, dst, planes) =>
						   {
							   for(int i = 0; i < planes.Length; i++)
							   {
								   // Each call fills the whole destination plane from offset zero,
								   // using that plane's own spec and work buffer.
								   IntelIPPWrapper.IppStatus status = IntelIPPWrapper.ippiResizeNearest_8u_C1R(src.Ptr[i], src.Stride[i], dst.Ptr[i], dst.Stride[i], IntelIPPWrapper.IppiPoint.Zero, planes[i].dstSize, planes[i].pSpec, planes[i].pBuffer);
								   if(status < IntelIPPWrapper.IppStatus.ippStsNoErr)
									   throw new IntelIPPFunctionFailedException("ippiResizeNearest_8u_C1R", status);
							   }
							   return dst;
						   };

				case 3:
					return (src, dst, planes) =>
						   {
							   IntelIPPWrapper.IppStatus status = IntelIPPWrapper.ippiResizeNearest_8u_C3R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], IntelIPPWrapper.IppiPoint.Zero, planes[0].dstSize, planes[0].pSpec, planes[0].pBuffer);
							   if(status < IntelIPPWrapper.IppStatus.ippStsNoErr)
								   throw new IntelIPPFunctionFailedException("ippiResizeNearest_8u_C3R", status);
							   return dst;
						   };

				case 4:
					return (src, dst, planes) =>
						   {
							   IntelIPPWrapper.IppStatus status = IntelIPPWrapper.ippiResizeNearest_8u_C4R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], IntelIPPWrapper.IppiPoint.Zero, planes[0].dstSize, planes[0].pSpec, planes[0].pBuffer);
							   if(status < IntelIPPWrapper.IppStatus.ippStsNoErr)
								   throw new IntelIPPFunctionFailedException("ippiResizeNearest_8u_C4R", status);
							   return dst;
						   };
				}
				break;

			case IntelIPPImageResizerInterpolation.Linear:
				switch(numChannels)
				{
				case 1:
					return (src, dst, planes) =>
						   {
							   for(int i = 0; i < planes.Length; i++)
							   {
								   // Border pixels are handled by replicating the source edge; no
								   // border value is supplied, so a zero pointer is passed.
								   IntelIPPWrapper.IppStatus status = IntelIPPWrapper.ippiResizeLinear_8u_C1R(src.Ptr[i], src.Stride[i], dst.Ptr[i], dst.Stride[i], IntelIPPWrapper.IppiPoint.Zero, planes[i].dstSize, IntelIPPWrapper.IppiBorderType.ippBorderRepl, IntPtr.Zero, planes[i].pSpec, planes[i].pBuffer);
								   if(status < IntelIPPWrapper.IppStatus.ippStsNoErr)
									   throw new IntelIPPFunctionFailedException("ippiResizeLinear_8u_C1R", status);
							   }
							   return dst;
						   };

				case 3:
					return (src, dst, planes) =>
						   {
							   IntelIPPWrapper.IppStatus status = IntelIPPWrapper.ippiResizeLinear_8u_C3R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], IntelIPPWrapper.IppiPoint.Zero, planes[0].dstSize, IntelIPPWrapper.IppiBorderType.ippBorderRepl, IntPtr.Zero, planes[0].pSpec, planes[0].pBuffer);
							   if(status < IntelIPPWrapper.IppStatus.ippStsNoErr)
								   throw new IntelIPPFunctionFailedException("ippiResizeLinear_8u_C3R", status);
							   return dst;
						   };

				case 4:
					return (src, dst, planes) =>
						   {
							   IntelIPPWrapper.IppStatus status = IntelIPPWrapper.ippiResizeLinear_8u_C4R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], IntelIPPWrapper.IppiPoint.Zero, planes[0].dstSize, IntelIPPWrapper.IppiBorderType.ippBorderRepl, IntPtr.Zero, planes[0].pSpec, planes[0].pBuffer);
							   if(status < IntelIPPWrapper.IppStatus.ippStsNoErr)
								   throw new IntelIPPFunctionFailedException("ippiResizeLinear_8u_C4R", status);
							   return dst;
						   };
				}
				break;

			case IntelIPPImageResizerInterpolation.Cubic:
				switch(numChannels)
				{
				case 1:
					return (src, dst, planes) =>
						   {
							   for(int i = 0; i < planes.Length; i++)
							   {
								   IntelIPPWrapper.IppStatus status = IntelIPPWrapper.ippiResizeCubic_8u_C1R(src.Ptr[i], src.Stride[i], dst.Ptr[i], dst.Stride[i], IntelIPPWrapper.IppiPoint.Zero, planes[i].dstSize, IntelIPPWrapper.IppiBorderType.ippBorderRepl, IntPtr.Zero, planes[i].pSpec, planes[i].pBuffer);
								   if(status < IntelIPPWrapper.IppStatus.ippStsNoErr)
									   throw new IntelIPPFunctionFailedException("ippiResizeCubic_8u_C1R", status);
							   }
							   return dst;
						   };

				case 3:
					return (src, dst, planes) =>
						   {
							   IntelIPPWrapper.IppStatus status = IntelIPPWrapper.ippiResizeCubic_8u_C3R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], IntelIPPWrapper.IppiPoint.Zero, planes[0].dstSize, IntelIPPWrapper.IppiBorderType.ippBorderRepl, IntPtr.Zero, planes[0].pSpec, planes[0].pBuffer);
							   if(status < IntelIPPWrapper.IppStatus.ippStsNoErr)
								   throw new IntelIPPFunctionFailedException("ippiResizeCubic_8u_C3R", status);
							   return dst;
						   };

				case 4:
					return (src, dst, planes) =>
						   {
							   IntelIPPWrapper.IppStatus status = IntelIPPWrapper.ippiResizeCubic_8u_C4R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], IntelIPPWrapper.IppiPoint.Zero, planes[0].dstSize, IntelIPPWrapper.IppiBorderType.ippBorderRepl, IntPtr.Zero, planes[0].pSpec, planes[0].pBuffer);
							   if(status < IntelIPPWrapper.IppStatus.ippStsNoErr)
								   throw new IntelIPPFunctionFailedException("ippiResizeCubic_8u_C4R", status);
							   return dst;
						   };
				}
				break;

			case IntelIPPImageResizerInterpolation.Lanczos:
				switch(numChannels)
				{
				case 1:
					return (src, dst, planes) =>
						   {
							   for(int i = 0; i < planes.Length; i++)
							   {
								   IntelIPPWrapper.IppStatus status = IntelIPPWrapper.ippiResizeLanczos_8u_C1R(src.Ptr[i], src.Stride[i], dst.Ptr[i], dst.Stride[i], IntelIPPWrapper.IppiPoint.Zero, planes[i].dstSize, IntelIPPWrapper.IppiBorderType.ippBorderRepl, IntPtr.Zero, planes[i].pSpec, planes[i].pBuffer);
								   if(status < IntelIPPWrapper.IppStatus.ippStsNoErr)
									   throw new IntelIPPFunctionFailedException("ippiResizeLanczos_8u_C1R", status);
							   }
							   return dst;
						   };

				case 3:
					return (src, dst, planes) =>
						   {
							   IntelIPPWrapper.IppStatus status = IntelIPPWrapper.ippiResizeLanczos_8u_C3R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], IntelIPPWrapper.IppiPoint.Zero, planes[0].dstSize, IntelIPPWrapper.IppiBorderType.ippBorderRepl, IntPtr.Zero, planes[0].pSpec, planes[0].pBuffer);
							   if(status < IntelIPPWrapper.IppStatus.ippStsNoErr)
								   throw new IntelIPPFunctionFailedException("ippiResizeLanczos_8u_C3R", status);
							   return dst;
						   };

				case 4:
					return (src, dst, planes) =>
						   {
							   IntelIPPWrapper.IppStatus status = IntelIPPWrapper.ippiResizeLanczos_8u_C4R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], IntelIPPWrapper.IppiPoint.Zero, planes[0].dstSize, IntelIPPWrapper.IppiBorderType.ippBorderRepl, IntPtr.Zero, planes[0].pSpec, planes[0].pBuffer);
							   if(status < IntelIPPWrapper.IppStatus.ippStsNoErr)
								   throw new IntelIPPFunctionFailedException("ippiResizeLanczos_8u_C4R", status);
							   return dst;
						   };
				}
				break;

			case IntelIPPImageResizerInterpolation.Super:
				switch(numChannels)
				{
				case 1:
					return (src, dst, planes) =>
						   {
							   for(int i = 0; i < planes.Length; i++)
							   {
								   IntelIPPWrapper.IppStatus status = IntelIPPWrapper.ippiResizeSuper_8u_C1R(src.Ptr[i], src.Stride[i], dst.Ptr[i], dst.Stride[i], IntelIPPWrapper.IppiPoint.Zero, planes[i].dstSize, planes[i].pSpec, planes[i].pBuffer);
								   if(status < IntelIPPWrapper.IppStatus.ippStsNoErr)
									   throw new IntelIPPFunctionFailedException("ippiResizeSuper_8u_C1R", status);
							   }
							   return dst;
						   };

				case 3:
					return (src, dst, planes) =>
						   {
							   IntelIPPWrapper.IppStatus status = IntelIPPWrapper.ippiResizeSuper_8u_C3R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], IntelIPPWrapper.IppiPoint.Zero, planes[0].dstSize, planes[0].pSpec, planes[0].pBuffer);
							   if(status < IntelIPPWrapper.IppStatus.ippStsNoErr)
								   throw new IntelIPPFunctionFailedException("ippiResizeSuper_8u_C3R", status);
							   return dst;
						   };

				case 4:
					return (src, dst, planes) =>
						   {
							   IntelIPPWrapper.IppStatus status = IntelIPPWrapper.ippiResizeSuper_8u_C4R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], IntelIPPWrapper.IppiPoint.Zero, planes[0].dstSize, planes[0].pSpec, planes[0].pBuffer);
							   if(status < IntelIPPWrapper.IppStatus.ippStsNoErr)
								   throw new IntelIPPFunctionFailedException("ippiResizeSuper_8u_C4R", status);
							   return dst;
						   };
				}
				break;

			// All three antialiasing modes run the same native call; the filter that tells them
			// apart was fixed in the spec by CreatePlane.
			case IntelIPPImageResizerInterpolation.LinearWithAntialiasing:
			case IntelIPPImageResizerInterpolation.CubicWithAntialiasing:
			case IntelIPPImageResizerInterpolation.LanczosWithAntialiasing:
				switch(numChannels)
				{
				case 1:
					return (src, dst, planes) =>
						   {
							   for(int i = 0; i < planes.Length; i++)
							   {
								   IntelIPPWrapper.IppStatus status = IntelIPPWrapper.ippiResizeAntialiasing_8u_C1R(src.Ptr[i], src.Stride[i], dst.Ptr[i], dst.Stride[i], IntelIPPWrapper.IppiPoint.Zero, planes[i].dstSize, IntelIPPWrapper.IppiBorderType.ippBorderRepl, IntPtr.Zero, planes[i].pSpec, planes[i].pBuffer);
								   if(status < IntelIPPWrapper.IppStatus.ippStsNoErr)
									   throw new IntelIPPFunctionFailedException("ippiResizeAntialiasing_8u_C1R", status);
							   }
							   return dst;
						   };

				case 3:
					return (src, dst, planes) =>
						   {
							   IntelIPPWrapper.IppStatus status = IntelIPPWrapper.ippiResizeAntialiasing_8u_C3R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], IntelIPPWrapper.IppiPoint.Zero, planes[0].dstSize, IntelIPPWrapper.IppiBorderType.ippBorderRepl, IntPtr.Zero, planes[0].pSpec, planes[0].pBuffer);
							   if(status < IntelIPPWrapper.IppStatus.ippStsNoErr)
								   throw new IntelIPPFunctionFailedException("ippiResizeAntialiasing_8u_C3R", status);
							   return dst;
						   };

				case 4:
					return (src, dst, planes) =>
						   {
							   IntelIPPWrapper.IppStatus status = IntelIPPWrapper.ippiResizeAntialiasing_8u_C4R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], IntelIPPWrapper.IppiPoint.Zero, planes[0].dstSize, IntelIPPWrapper.IppiBorderType.ippBorderRepl, IntPtr.Zero, planes[0].pSpec, planes[0].pBuffer);
							   if(status < IntelIPPWrapper.IppStatus.ippStsNoErr)
								   throw new IntelIPPFunctionFailedException("ippiResizeAntialiasing_8u_C4R", status);
							   return dst;
						   };
				}
				break;

			default:
				throw new EnumValueIsUnexpectedException<IntelIPPImageResizerInterpolation>(interpolation);
			}
			// Reached only when the channel count is not 1, 3 or 4.
			throw new ArgumentOutOfRangeException("numChannels");
		}

		/// <summary>
		/// Returns the number of interleaved 8-bit channels per pixel in one plane. The planar YUV
		/// formats give 1, because their planes are resized separately. Packed formats give 3 or 4,
		/// and every other format gives 0, which Init and IsPixelFormatSupported treat as
		/// unsupported.
		/// </summary>
		private static uint GetChannelCount(CommonPixelFormat pixelFormat)
		{
			switch(pixelFormat)
			{
			case CommonPixelFormat.YUV420P:
			case CommonPixelFormat.YUV422P:
				return 1;

			case CommonPixelFormat.BGR24:
			case CommonPixelFormat.RGB24:
				return 3;

			case CommonPixelFormat.ARGB32:
			case CommonPixelFormat.XRGB32:
			case CommonPixelFormat.RGBA32:
			case CommonPixelFormat.RGBX32:
				return 4;
			}
			return 0;
		}

		/// <summary>
		/// Marks the resizer uninitialized and releases every plane's native memory. Calling it
		/// again does nothing more, since planes is set to null after release. The transformation
		/// field is left as is; the cleared flag is what stops Resize.
		/// </summary>
		private void Free()
		{
			isInitialized = false;

			if(planes != null)
			{
				Array.ForEach(planes, p => FreePlane(p));
				planes = null;
			}
		}

		/// <summary>
		/// Releases one plane's spec, work buffer and destination image, and zeroes the spec and
		/// buffer pointers after release. It accepts null planes and zero pointers so that partly
		/// built planes can be passed in.
		/// </summary>
		private static void FreePlane(Plane plane)
		{
			if(plane == null)
				return;

			if(plane.pSpec != IntPtr.Zero)
			{
				IntelIPPCommon.Free(plane.pSpec);
				plane.pSpec = IntPtr.Zero;
			}

			if(plane.pBuffer != IntPtr.Zero)
			{
				IntelIPPCommon.Free(plane.pBuffer);
				plane.pBuffer = IntPtr.Zero;
			}
			// The destination image is released only when it was allocated, which covers planes
			// that failed before IntelIPPImage.Malloc ran.
			if(plane.dstImage.Ptr != IntPtr.Zero)
				IntelIPPImage.Free(plane.dstImage);
		}
		#endregion
		#region CheckDisposable

		/// <summary>
		/// Frees the planes' native memory whatever the disposing flag is.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			Free();
		}
		#endregion
	}
}
