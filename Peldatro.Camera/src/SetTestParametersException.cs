/*
 * Exception for a failed request to set test parameters. It has the same three shapes as the
 * default-reset exception: plain, with a parameter name, or with a cause.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.Camera
{
	/// <summary>
	/// Исключение, возникающее при ошибке в запросе установки тестовых параметров
	/// </summary>
	[Serializable()]
	public class SetTestParametersException : BaseApplicationException
	{
		public SetTestParametersException(ConString connParams) : base(string.Format(ErrorMessages.SetTestParametersException, connParams.ip))
		{
		}

		/// <summary>
		/// The message is the ip template followed, with no added separator, by
		/// Messages.OnParameter formatted with instring.
		/// </summary>
		public SetTestParametersException(ConString connParams, string instring) : base(string.Format(ErrorMessages.SetTestParametersException, connParams.ip) + string.Format(Messages.OnParameter, instring))
		{
		}

		public SetTestParametersException(ConString connParams, Exception inner) : base(string.Format(ErrorMessages.SetTestParametersException, connParams.ip), inner)
		{
		}

		protected SetTestParametersException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
