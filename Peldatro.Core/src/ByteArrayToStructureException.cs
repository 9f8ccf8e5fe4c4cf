/*
 * Exception for a byte array that could not be turned into a structure, reporting type, sizes and
 * flags, with an optional inner cause and the Print publish variant.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.Core;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro
{
    [Serializable]
    public class ByteArrayToStructureException : DifferentPublishException
    {
        /// <summary>
        /// The format arguments go in a different order than the parameters: structure type,
        /// structure size, byte array size, then flags.
        /// </summary>
        public ByteArrayToStructureException(int byteArraySize, Type structureType, int structureSize, ByteArrayToStructureFlags flags, Exception inner = null)
            : base(string.Format(ErrorMessages.ByteArrayToStructureException, structureType, structureSize, byteArraySize, flags), inner)
        {
            publishVariant = PublishVariants.Print;
        } 
        protected ByteArrayToStructureException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
