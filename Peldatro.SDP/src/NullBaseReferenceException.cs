using System;
using System.Runtime.Serialization;

namespace Peldatro.SDP
{
	/// <summary>
	/// Summary description for NullBaseReferenceException.
	/// </summary>
	[Serializable]
	public class NullBaseReferenceException : Microsoft.ApplicationBlocks.ExceptionManagement.BaseApplicationException
	{
		//
		// For guidelines regarding the creation of new exception types, see
		//    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpgenref/html/cpconerrorraisinghandlingguidelines.asp
		// and
		//    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/dncscol/html/csharp07192001.asp
		//

		public NullBaseReferenceException() : base( ErrorMessages.NullBaseReferenceException )
		{
		}

        /// <inheritdoc/>
        public NullBaseReferenceException(Exception inner) : base(ErrorMessages.NullBaseReferenceException, inner)
		{
		}

		/// <inheritdoc/>
		protected NullBaseReferenceException(SerializationInfo info,
            StreamingContext context) : base(info, context)
		{
		}
	}
}
