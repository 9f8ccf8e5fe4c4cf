/*
 * Raised when hex text can't be converted to bytes. Its message is the ErrorMessages template
 * formatted with the offending text, and HexRepresentationToByte throws it with the parse error as
 * the inner exception. The protected constructor restores an instance during deserialization.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro
{
    [Serializable]
    public class HexRepresentationToByteException : BaseApplicationException
    {
        public HexRepresentationToByteException(string representation)
            : base(String.Format(ErrorMessages.HexRepresentationToByteException, representation))
        {
        }

        public HexRepresentationToByteException(string representation, Exception inner)
            : base(String.Format(ErrorMessages.HexRepresentationToByteException, representation), inner)
        {
        }

        protected HexRepresentationToByteException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }    
    }
}
