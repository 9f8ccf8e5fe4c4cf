/*
 * Exception raised when a video file is opened with one stream type while a different one is set.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.Camera
{
    /// <summary>
    /// Исключение, возникающее в случае попытки открытия видеофайла с одним типом потока при установленном другом
    /// </summary>
    [Serializable()]
    public class UnsuppotedOptionalAudioStreamException : BaseApplicationException
	{
		/// <summary>
		/// Only the container text is formatted into the message, in slot 0. The second constructor
		/// adds the cause and leaves the message unchanged.
		/// </summary>
		public UnsuppotedOptionalAudioStreamException(string container) 
			: base(string.Format(ErrorMessages.UnsuppotedOptionalAudioStreamException, container))
		{
		}

		public UnsuppotedOptionalAudioStreamException(string container, Exception inner) 
			: base(string.Format(ErrorMessages.UnsuppotedOptionalAudioStreamException, container), inner)
		{
		}

		protected UnsuppotedOptionalAudioStreamException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
