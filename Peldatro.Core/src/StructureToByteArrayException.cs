/*
 * Exception for a structure that could not be written into a byte array; its message holds the
 * structure type, structure size and array size, an inner cause is optional, and the Print publish
 * variant is set.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.Core;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro
{
    [Serializable]
    public class StructureToByteArrayException : DifferentPublishException
    { 
        /// <summary>
        /// The format arguments follow the parameter order: type, structure size, then byte array
        /// size.
        /// </summary>
        public StructureToByteArrayException(Type structureType, int structureSize, int byteArraySize, Exception inner = null)
            : base(string.Format(ErrorMessages.StructureToByteArrayException, structureType, structureSize, byteArraySize), inner)
        {
            publishVariant = PublishVariants.Print;
        }
        protected StructureToByteArrayException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
