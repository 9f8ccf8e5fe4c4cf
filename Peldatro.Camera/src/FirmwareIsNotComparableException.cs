/*
 * Describes two firmware versions that cannot be compared, using their runtime type names and
 * String values. The caller chooses the publish variant, which defaults to Global.
 */
using System;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.Camera
{
	[Serializable]
	public class FirmwareIsNotComparableException : DifferentPublishException
	{
		/// <summary>
		/// firmware1 must be non-null. firmware2 uses ?., so a null second version leaves its type
		/// name and string empty.
		/// </summary>
		public FirmwareIsNotComparableException(FirmwareVersion firmware1, FirmwareVersion firmware2, PublishVariants publishVariant = PublishVariants.Global)
			: base(string.Format(ErrorMessages.FirmwareVersionIsNotComparableException, firmware1.GetType().FullName, firmware2?.GetType().FullName, firmware1.String, firmware2?.String))
		{
			this.publishVariant = publishVariant;
		}
	}
}
