using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;


namespace Peldatro.Camera
{
	[Serializable]
	public class CameraConnectParamsInvalidException : BaseApplicationException
	{
		protected CameraConnectParamsInvalidException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
