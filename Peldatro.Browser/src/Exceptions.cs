/*
 * Defines the two exceptions the browser code throws, each taking its message text from
 * ErrorMessages and keeping the triggering error as the inner exception.
 */
namespace Peldatro.Browser
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class OpenUrlException : Exception
    {
        public OpenUrlException(string url, Exception inner) :
            base(string.Format(ErrorMessages.OpenUrlException, url), inner)
        {
        }

        /// <summary>
        /// Rebuilds the exception on deserialization, as [Serializable] exception types require.
        /// </summary>
        protected OpenUrlException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class EnumerateBrowsersException : Exception
    {
        public EnumerateBrowsersException(Exception inner) :
            base(ErrorMessages.EnumerateBrowsersException, inner)
        {
        }

        protected EnumerateBrowsersException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
