using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;


namespace Peldatro.Camera
{
	[Serializable]
	public class GetDeviceImageException : BaseApplicationException
	{
		protected GetDeviceImageException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
