/*
 * Exception for an audio container format that is not supported. It derives from
 * BaseApplicationException and carries no publish variant.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.Camera
{
    /// <summary>
    /// Исключение, возникающее в случае неподдерживаемого формата аудио контейнера
    /// </summary>
    [Serializable()]
    public class UnsuppotedAudioFormatException : BaseApplicationException
	{
		/// <summary>
		/// format is the only argument placed into the UnsuppotedAudioFormatException template.
		/// </summary>
		public UnsuppotedAudioFormatException(string format) : base(string.Format(ErrorMessages.UnsuppotedAudioFormatException, format))
		{
		}

		public UnsuppotedAudioFormatException(string format, Exception inner) : base(string.Format(ErrorMessages.UnsuppotedAudioFormatException, format), inner)
		{
		}

		protected UnsuppotedAudioFormatException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
