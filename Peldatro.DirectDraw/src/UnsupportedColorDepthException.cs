/*
 * Serializable exception that carries the fixed ErrorMessages.UnsupportedColorDepthException
 * message and can wrap an inner exception.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;


namespace Peldatro.DirectDraw
{
    [Serializable]
    public class UnsupportedColorDepthException: BaseApplicationException
    {
        /// <summary>
        /// Inner defaults to null, so it can be thrown without a cause.
        /// </summary>
        public UnsupportedColorDepthException(Exception inner = null): base(ErrorMessages.UnsupportedColorDepthException, inner ) 
        {
        
        }

        /// <summary>
        /// Rebuilds the exception during deserialization from the stored info.
        /// </summary>
        protected UnsupportedColorDepthException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
