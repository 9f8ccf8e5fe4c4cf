/*
 * Formats the FirmwareVersionParseException resource with the source text and the target Type. It
 * stores the caller's publish variant, which defaults to Global.
 */
using System;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.Camera
{
	[Serializable]
	public class FirmwareVersionParseException : DifferentPublishException
	{
		/// <summary>
		/// type is formatted through its ToString, which gives the type's full name. A null
		/// sourceStr or type formats as empty.
		/// </summary>
		public FirmwareVersionParseException(string sourceStr, Type type, PublishVariants publishVariant = PublishVariants.Global)
			: base(string.Format(ErrorMessages.FirmwareVersionParseException, sourceStr, type))
		{
			this.publishVariant = publishVariant;
		}

		/// <summary>
		/// Same message as the first constructor, additionally keeping innerException as the cause.
		/// </summary>
		public FirmwareVersionParseException(string sourceStr, Type type, Exception innerException, PublishVariants publishVariant = PublishVariants.Global)
			: base(string.Format(ErrorMessages.FirmwareVersionParseException, sourceStr, type), innerException)
		{
			this.publishVariant = publishVariant;
		}
	}
}
