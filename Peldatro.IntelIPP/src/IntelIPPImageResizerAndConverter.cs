/*
 * Builds a pipeline of pixel-format converters around one resizer, then passes every image through
 * that pipeline in order. Init chooses which pixel format the resize runs in. A candidate is used
 * only if three things hold: the source can be converted to it, the resizer accepts it, and it can
 * be converted to the destination, either directly or through NV12. Each helper object is kept in
 * objectList for disposal, while transformationChain holds delegates that reach those objects by
 * index. Free clears both lists; Init calls it before rebuilding and again on failure, and Dispose
 * calls it too. Init and ResizeAndConvert share one lock, and ResizeAndConvert refuses to run
 * until an Init has succeeded.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Peldatro.AudioVideoFormats;


namespace Peldatro.IntelIPP
{
	public class IntelIPPImageResizerAndConverter : BaseImageResizerConverter
	{
		delegate PlanarImage Transformation(PlanarImage src);

		/// <summary>
		/// Used as the middle step between two formats the converter cannot join directly, and as
		/// the last format tried for resizing.
		/// </summary>
		const CommonPixelFormat IntermediatePixelFormat = CommonPixelFormat.Nv12;

		/// <summary>
		/// Chain delegates hold positions in this list, so it must only change through Free, which
		/// also empties the chain.
		/// </summary>
		List<IDisposable> objectList = new List<IDisposable>();
		List<Transformation> transformationChain = new List<Transformation>();

		bool isInitialized;
		Size srcSize;
		Size dstSize;
		CommonPixelFormat srcPixelFormat;
		CommonPixelFormat dstPixelFormat;
		IntelIPPImageResizerInterpolation interpolation;

		public Size SrcSize { get { return srcSize; } }
		public Size DstSize { get { return dstSize; } }

		public CommonPixelFormat SrcPixelFormat { get { return srcPixelFormat; } }
		public CommonPixelFormat DstPixelFormat { get { return dstPixelFormat; } }

		public IntelIPPImageResizerInterpolation Interpolation { get { return interpolation; } }

		/// <summary>
		/// Each added stage overwrites this, so after Init it holds the stride of the last stage,
		/// which is the final output.
		/// </summary>
		public int[] DstStride { get; private set; }

		public void Init(
			Size srcSize, Size dstSize, CommonPixelFormat srcPixelFormat, CommonPixelFormat dstPixelFormat,
			IntelIPPImageResizerInterpolation interpolation = IntelIPPImageResizerInterpolation.Auto,
			float cubicValueB = 0.33333334f, float cubicValueC = 0.33333334f, uint lanczosNumLobes = 2
		) {
			lock (InternalDisposeLockObject) {
				try {
					this.srcSize = srcSize;
					this.dstSize = dstSize;
					this.srcPixelFormat = srcPixelFormat;
					this.dstPixelFormat = dstPixelFormat;

					// Cubic is chosen when either dimension grows, e.g. 640x480 to 1280x720;
					// Linear is chosen otherwise, including shrinking.
					if (interpolation == IntelIPPImageResizerInterpolation.Auto) {
						interpolation =
							(dstSize.Width > srcSize.Width || dstSize.Height > srcSize.Height) ?
							IntelIPPImageResizerInterpolation.Cubic : IntelIPPImageResizerInterpolation.Linear;
					}

					this.interpolation = interpolation;

					// Releases any earlier pipeline, so Init can be called again on the same
					// instance with new settings.
					Free();

					try {
						// With no size change, only format conversion is needed and no resizer is
						// added.
						if (srcSize == dstSize) {
							AddConverterChain(srcPixelFormat, dstPixelFormat, dstSize);

							isInitialized = true;
						}
						else {
							// The resize format is picked so that conversion runs on the smaller
							// image. When enlarging, the source is converted first and then
							// resized in the destination format. When shrinking, the source is
							// resized first and the smaller result is converted.
							var resizePixelFormat = (dstSize.Width > srcSize.Width || dstSize.Height > srcSize.Height) ? dstPixelFormat : srcPixelFormat;

							// Falls back to the other end's format, then to NV12; the first
							// candidate that passes all three checks is kept.
							if (!IsChainSupported(srcPixelFormat, resizePixelFormat, dstPixelFormat))
								resizePixelFormat = resizePixelFormat == srcPixelFormat ? dstPixelFormat : srcPixelFormat;

							if (!IsChainSupported(srcPixelFormat, resizePixelFormat, dstPixelFormat))
								resizePixelFormat = IntermediatePixelFormat;

							if (!IsChainSupported(srcPixelFormat, resizePixelFormat, dstPixelFormat))
								throw new IntelIPPImageResizerAndConverterInitException(srcSize, dstSize, srcPixelFormat, dstPixelFormat, interpolation);

							// This conversion comes before the resizer, so it is built for the
							// source size.
							if (srcPixelFormat != resizePixelFormat)
								AddConverterChain(srcPixelFormat, resizePixelFormat, srcSize);

							AddResizer(srcSize, dstSize, resizePixelFormat, interpolation, cubicValueB, cubicValueC, lanczosNumLobes);

							// This conversion comes after the resizer, so it is built for the
							// destination size.
							if (resizePixelFormat != dstPixelFormat)
								AddConverterChain(resizePixelFormat, dstPixelFormat, dstSize);

							isInitialized = true;
						}
					}
					catch {
						// Disposes the stages already added, so a failed Init does not keep a
						// partial pipeline.
						Free();

						throw;
					}
				}
				catch (System.Threading.ThreadAbortException) { }
				catch (Exception e) {
					// Other errors are wrapped together with the requested settings; an init
					// exception that is already wrapped is rethrown as it is.
					if (!(e is IntelIPPImageResizerAndConverterInitException)) {
						e = new IntelIPPImageResizerAndConverterInitException(
							srcSize, dstSize, srcPixelFormat, dstPixelFormat, interpolation, e
						);
					}

					throw e;
				}
			}
		}

		public PlanarImage ResizeAndConvert(PlanarImage src)
		{
			lock (InternalDisposeLockObject) {
				try {
					if (IsDisposed)
						throw new ObjectDisposedException(GetType().FullName);

					if (!isInitialized)
						throw new ObjectNotInitializedException(GetType().FullName);

					PlanarImage image = src;
					// Each stage receives the previous stage's output, so stages run in the order
					// they were added.
					transformationChain.ForEach(t => image = t(image));

					return image;
				}
				catch (System.Threading.ThreadAbortException) {
					throw;
				}
				catch (Exception e) {
					if (!(e is IntelIPPImageResizeAndConvertException)) {
						e = new IntelIPPImageResizeAndConvertException(
							srcSize, dstSize, srcPixelFormat, dstPixelFormat, interpolation, e
						);
					}

					throw e;
				}
			}
		}

		void AddResizer(
			Size srcSize, Size dstSize, CommonPixelFormat pixelFormat, IntelIPPImageResizerInterpolation interpolation,
			float cubicValueB, float cubicValueC, uint lanczosNumLobes
		) {
			var resizer = new IntelIPPImageResizer();

			resizer.Init(srcSize, dstSize, pixelFormat, interpolation, cubicValueB, cubicValueC, lanczosNumLobes);

			DstStride = resizer.DstStride;

			objectList.Add(resizer);
			// Captures this stage's slot, so the delegate calls this resizer and not whatever
			// object is last in the list when it runs.
			var i = objectList.Count - 1;

			transformationChain.Add(src => ((IntelIPPImageResizer)objectList[i]).Resize(src));
		}

		void AddConverterChain(CommonPixelFormat srcPixelFormat, CommonPixelFormat dstPixelFormat, Size size)
		{
			// A direct conversion is preferred; otherwise two converters are chained through NV12,
			// both at the same size.
			if (IntelIPPPixelFormatConverter.IsConversionSupported(srcPixelFormat, dstPixelFormat, IntelIPPPixelFormatConversionMethod.Convert)) {
				AddConverter(srcPixelFormat, dstPixelFormat, size);
			}
			else if (
				IntelIPPPixelFormatConverter.IsConversionSupported(srcPixelFormat, IntermediatePixelFormat, IntelIPPPixelFormatConversionMethod.Convert) &&
				IntelIPPPixelFormatConverter.IsConversionSupported(IntermediatePixelFormat, dstPixelFormat, IntelIPPPixelFormatConversionMethod.Convert)
			) {
				AddConverter(srcPixelFormat, IntermediatePixelFormat, size);
				AddConverter(IntermediatePixelFormat, dstPixelFormat, size);
			}
			else {
				throw new IntelIPPPixelFormatConversionNotSupportedException(srcPixelFormat, dstPixelFormat);
			}
		}

		void AddConverter(CommonPixelFormat srcPixelFormat, CommonPixelFormat dstPixelFormat, Size size)
		{
			var converter = new IntelIPPPixelFormatConverter();

			converter.Init(srcPixelFormat, dstPixelFormat, size);

			DstStride = converter.DstStride;

			objectList.Add(converter);
			var i = objectList.Count - 1;

			transformationChain.Add(src => ((IntelIPPPixelFormatConverter)objectList[i]).Convert(src));
		}

		/// <summary>
		/// Tests the three stages Init would build, without creating any helper objects.
		/// </summary>
		static bool IsChainSupported(CommonPixelFormat srcPixelFormat, CommonPixelFormat resizePixelFormat, CommonPixelFormat dstPixelFormat)
		{
			return
				IsConversionSupported(srcPixelFormat, resizePixelFormat) &&
				IntelIPPImageResizer.IsPixelFormatSupported(resizePixelFormat) &&
				IsConversionSupported(resizePixelFormat, dstPixelFormat);
		}

		/// <summary>
		/// Uses the same direct-or-through-NV12 rule as AddConverterChain, so this check and the
		/// building step agree on which conversions are possible.
		/// </summary>
		static bool IsConversionSupported(CommonPixelFormat srcPixelFormat, CommonPixelFormat dstPixelFormat)
		{
			return
				IntelIPPPixelFormatConverter.IsConversionSupported(srcPixelFormat, dstPixelFormat, IntelIPPPixelFormatConversionMethod.Convert) ||
				(
					IntelIPPPixelFormatConverter.IsConversionSupported(srcPixelFormat, IntermediatePixelFormat, IntelIPPPixelFormatConversionMethod.Convert) &&
					IntelIPPPixelFormatConverter.IsConversionSupported(IntermediatePixelFormat, dstPixelFormat, IntelIPPPixelFormatConversionMethod.Convert)
				);
		}

		void Free()
		{
			isInitialized = false;

			// Delegates are removed before the objects they point to are disposed.
			transformationChain.Clear();

			objectList.ForEach(x => x.Dispose());
			objectList.Clear();
		}

		protected override void Dispose(bool disposing)
		{
			// The helpers are released only on the disposing path.
			if (disposing)
				Free();

			base.Dispose(disposing);
		}
	}
}
