/*
 * Wraps an inner exception under a fixed resource message and marks it with the Web publish
 * variant.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.DirectDraw
{
	[Serializable]
	public class SlimDXDirect3D9DeviceCreatingException : DifferentPublishException
	{
		public SlimDXDirect3D9DeviceCreatingException(Exception inner)
			: base(ErrorMessages.SlimDXDirect3D9DeviceCreatingException, inner)
		{
			publishVariant = PublishVariants.Web;
		}

		/// <summary>
		/// Serialization constructor, so the serializable exception can be rebuilt from serialized
		/// data.
		/// </summary>
		protected SlimDXDirect3D9DeviceCreatingException(SerializationInfo info,
			StreamingContext context) : base(info, context) { }
	}
}
