/*
 * Exception for a failure to start a preset-position tour that cannot be found.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.Camera
{
	/// <summary>
	/// Исключение, возникающее в случае неудачной попытки включения тура обзора по заранее заданой позиции
	/// </summary>
	[Serializable()]
	public class TourNotFoundException : BaseApplicationException
	{
		/// <summary>
		/// tourNum fills slot 0 as a plain integer, so tour 3 prints as 3, and the camera ip fills
		/// slot 1.
		/// </summary>
		public TourNotFoundException(int tourNum, ConString connParams) : base(string.Format(ErrorMessages.TourNotFoundException, tourNum, connParams.ip))
		{
		}

		public TourNotFoundException(int tourNum, ConString connParams, Exception inner) : base(string.Format(ErrorMessages.TourNotFoundException, tourNum, connParams.ip), inner)
		{
		}

		protected TourNotFoundException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
