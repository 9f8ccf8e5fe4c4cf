/*
 * Exception for a firmware type that is not recognised, with the type text in the message.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.Camera
{
	/// <summary>
	/// Исключение, возникающее в случае неизвестного типа прошивки
	/// </summary>
	[Serializable()]
	public class UnknownFirmwareTypeException : BaseApplicationException
	{
		/// <summary>
		/// type fills slot 0. The overload below keeps a cause but produces the same message.
		/// </summary>
		public UnknownFirmwareTypeException(string type) : base(string.Format(ErrorMessages.UnknownFirmwareTypeException, type))
		{
		}
		public UnknownFirmwareTypeException(string type, Exception inner) : base(string.Format(ErrorMessages.UnknownFirmwareTypeException, type), inner)
		{
		}

		protected UnknownFirmwareTypeException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
