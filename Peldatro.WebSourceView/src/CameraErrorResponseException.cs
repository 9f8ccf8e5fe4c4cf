/*
 * Exception type for camera error responses; only the protected serialization constructor exists,
 * so only deserialization or derived types create it.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.WebSourceView
{
	[Serializable]
	public class CameraErrorResponseException : BaseApplicationException
	{
		#region Constructors

		protected CameraErrorResponseException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		#endregion

	}
}
