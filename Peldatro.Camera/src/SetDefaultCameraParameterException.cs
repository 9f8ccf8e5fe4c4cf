/*
 * Exception for a failed reset of camera settings to defaults. Its message can optionally name the
 * parameter involved.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.Camera
{
	/// <summary>
	/// Исключение, возникающее в случае неудачной попытки сброса настроек на дефолтовые
	/// </summary>
	[Serializable()]
	public class SetDefaultCameraParameterException : BaseApplicationException
	{
		/// <summary>
		/// The message has the camera ip only, in slot 0.
		/// </summary>
		public SetDefaultCameraParameterException(ConString connParams) : base(string.Format(ErrorMessages.SetDefaultCameraParameterException, connParams.ip))
		{
		}

		/// <summary>
		/// Appends a second formatted piece, Messages.OnParameter filled with instring, directly to
		/// the first message. Any spacing between the two parts must come from the templates
		/// themselves.
		/// </summary>
		public SetDefaultCameraParameterException(ConString connParams, string instring) : base( string.Format(ErrorMessages.SetDefaultCameraParameterException, connParams.ip) + string.Format(Messages.OnParameter, instring))
		{
		}

		/// <summary>
		/// Builds the base message without the parameter text and keeps the cause.
		/// </summary>
		public SetDefaultCameraParameterException(ConString connParams, Exception inner) : base(string.Format(ErrorMessages.SetDefaultCameraParameterException, connParams.ip), inner)
		{
		}

		protected SetDefaultCameraParameterException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
