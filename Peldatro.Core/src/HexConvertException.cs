/*
 * Exception for a string that failed hex conversion, carrying the string in its message and the
 * underlying error as the inner exception. Its base is BaseApplicationException, so no publish
 * variant is set.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.Core;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro
{
    [Serializable]
    public class HexConvertException : BaseApplicationException
    {
        public HexConvertException(string str, Exception inner) : base(string.Format(ErrorMessages.HexConvertException, str), inner) { }
        protected HexConvertException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
