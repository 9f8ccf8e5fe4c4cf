/*
 * Exception for a failure while setting a parameter, identified by a name and a group.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.Camera
{
	/// <summary>
	/// Исключение при ошибке установки параметра
	/// </summary>
	[Serializable()]
	public class SetValueNamesException : BaseApplicationException
	{
		/// <summary>
		/// name goes into slot 0 and group into slot 1, and neither is checked; a null value is
		/// formatted as empty text.
		/// </summary>
		public SetValueNamesException(string name, string group) : base(string.Format(ErrorMessages.SetValueNamesException, name, group))
		{
		}

        public SetValueNamesException(string name, string group, Exception inner) : base(string.Format(ErrorMessages.SetValueNamesException, name, group), inner)
        {
        }

		protected SetValueNamesException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
