/*
 * Exception for a failed attempt to parse a template file for a camera.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.Camera
{
	/// <summary>
	/// Исключение неудачной попытки разбора файла шаблона
	/// </summary>
	[Serializable()]
	public class TemplateFileCompatibilityCheckException : BaseApplicationException
	{
		/// <summary>
		/// The message comes from the UnableToCheckTemplate resource, not from one named after the
		/// class. fileName fills slot 0 and the ip fills slot 1.
		/// </summary>
		public TemplateFileCompatibilityCheckException(string fileName, ConString connectionParams) : base(string.Format(ErrorMessages.UnableToCheckTemplate, fileName, connectionParams.ip))
		{
		}

		public TemplateFileCompatibilityCheckException(string fileName, ConString connectionParams, Exception inner) : base(string.Format(ErrorMessages.UnableToCheckTemplate, fileName, connectionParams.ip),inner)
		{
		}

		protected TemplateFileCompatibilityCheckException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
