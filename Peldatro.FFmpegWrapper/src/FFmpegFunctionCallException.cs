/*
 * Reports a failed call to a named function, keeping that name in FunctionName and inserting it
 * into the ErrorMessages.FFmpegFunctionCallException template.
 */
using System;
using System.Runtime.Serialization;

using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.FFmpegWrapper
{
    [Serializable]
    public class FFmpegFunctionCallException : BaseApplicationException
    {
        public string FunctionName { get; }
        /// <summary>
        /// Because inner defaults to null, callers can raise this with or without an underlying
        /// cause.
        /// </summary>
        public FFmpegFunctionCallException(string functionName, Exception inner = default)
            : base(string.Format(ErrorMessages.FFmpegFunctionCallException, functionName), inner) => FunctionName = functionName;
        protected FFmpegFunctionCallException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
