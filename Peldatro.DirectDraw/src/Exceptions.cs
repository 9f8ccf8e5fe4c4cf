/*
 * Exception types for this display layer, each derived from BaseApplicationException with its
 * message read from the ErrorMessages resources for ErrorMessages.Culture. Apart from
 * UnexpectedBackBufferFormatException, each offers a parameterless and an inner-exception
 * constructor. That type instead takes the rejected SlimDX Direct3D9 format and puts it into its
 * message's {0} placeholder. Each has the protected serialization constructor.
 */
using System;
using System.Runtime.Serialization;

using Microsoft.ApplicationBlocks.ExceptionManagement;

using VideoSource;

namespace Peldatro.DirectDraw
{
	/// <summary>
	/// Raised when a device is used before being registered.
	/// </summary>
	[Serializable]
	public class DeviceNotRegisterException : BaseApplicationException
	{
		public DeviceNotRegisterException()
			: base(ErrorMessages.DeviceNotRegisterException)
		{
		}

		public DeviceNotRegisterException(Exception inner)
			: base(ErrorMessages.DeviceNotRegisterException, inner)
		{
		}

		/// <summary>
		/// Rebuilds the exception from SerializationInfo, which the Serializable attribute needs
		/// for deserialization.
		/// </summary>
		protected DeviceNotRegisterException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{

		}
	}

	/// <summary>
	/// Display counterpart: a display must be registered before use.
	/// </summary>
	[Serializable]
	public class DisplayNotRegisterException : BaseApplicationException
	{
		public DisplayNotRegisterException()
			: base(ErrorMessages.DisplayNotRegisterException)
		{
		}

		public DisplayNotRegisterException(Exception inner)
			: base(ErrorMessages.DisplayNotRegisterException, inner)
		{
		}

		protected DisplayNotRegisterException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{

		}
	}

	/// <summary>
	/// Wraps a failed display registration.
	/// </summary>
	[Serializable]
	public class DisplayRegistrationException : BaseApplicationException
	{
		public DisplayRegistrationException()
			: base(ErrorMessages.DisplayRegistrationException)
		{
		}

		public DisplayRegistrationException(Exception inner)
			: base(ErrorMessages.DisplayRegistrationException, inner)
		{
		}

		protected DisplayRegistrationException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{

		}
	}

	/// <summary>
	/// Wraps a failed display unregistration.
	/// </summary>
	[Serializable]
	public class DisplayUnRegistrationException : BaseApplicationException
	{
		public DisplayUnRegistrationException()
			: base(ErrorMessages.DisplayUnRegistrationException)
		{
		}

		public DisplayUnRegistrationException(Exception inner)
			: base(ErrorMessages.DisplayUnRegistrationException, inner)
		{
		}

		protected DisplayUnRegistrationException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{

		}
	}

	/// <summary>
	/// Its message reports that the ReleaseResources method failed.
	/// </summary>
	[Serializable]
	public class DestroyResourceInvokeException : BaseApplicationException
	{
		public DestroyResourceInvokeException()
			: base(ErrorMessages.DestroyResourceInvokeException)
		{
		}

		public DestroyResourceInvokeException(Exception inner)
			: base(ErrorMessages.DestroyResourceInvokeException, inner)
		{
		}

		protected DestroyResourceInvokeException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{

		}
	}

	/// <summary>
	/// Wraps a failed swap chain creation.
	/// </summary>
	[Serializable]
	public class Direct3DSwapChainCreatingException : BaseApplicationException
	{
		public Direct3DSwapChainCreatingException()
			: base(ErrorMessages.Direct3DSwapChainCreatingException)
		{
		}

		public Direct3DSwapChainCreatingException(Exception inner)
			: base(ErrorMessages.Direct3DSwapChainCreatingException, inner)
		{
		}

		protected Direct3DSwapChainCreatingException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{

		}
	}

	/// <summary>
	/// Carries the unsupported back buffer format in its message.
	/// </summary>
	[Serializable]
	public class UnexpectedBackBufferFormatException : BaseApplicationException
	{
		/// <summary>
		/// string.Format renders the format value by its ToString into the message.
		/// </summary>
		public UnexpectedBackBufferFormatException(SlimDX.Direct3D9.Format backBufferFormat)
			: base(string.Format(ErrorMessages.UnexpectedBackBufferFormatException, backBufferFormat))
		{
		}

		public UnexpectedBackBufferFormatException(SlimDX.Direct3D9.Format backBufferFormat, Exception inner)
			: base(string.Format(ErrorMessages.UnexpectedBackBufferFormatException, backBufferFormat), inner)
		{
		}

		protected UnexpectedBackBufferFormatException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{

		}
	}

	/// <summary>
	/// Raised when the format of a video source is not recognised.
	/// </summary>
	[Serializable]
	public class UnknownSourceFormat : BaseApplicationException
	{
		public UnknownSourceFormat()
			: base(ErrorMessages.UnknownSourceFormat)
		{
		}

		public UnknownSourceFormat(Exception inner)
			: base(ErrorMessages.UnknownSourceFormat, inner)
		{
		}

		protected UnknownSourceFormat(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{

		}
	}

	/// <summary>
	/// ConnectedToParentControl throws this around any failure while building the clipper, surfaces
	/// or layout.
	/// </summary>
	[Serializable]
	public class VideoWindowSetException : BaseApplicationException
	{
		public VideoWindowSetException()
			: base(ErrorMessages.VideoWindowSetException)
		{
		}

		/// <summary>
		/// The inner exception keeps the original DirectDraw or WinForms error.
		/// </summary>
		public VideoWindowSetException(Exception inner)
			: base(ErrorMessages.VideoWindowSetException, inner)
		{
		}

		protected VideoWindowSetException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{

		}
	}
}
