/*
 * Wraps an inner exception under a fixed ErrorMessages text and carries no details of its own
 * beyond that cause; the protected constructor serves deserialization.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro
{
    [Serializable]
    public class MailClientIsNotExistException : BaseApplicationException
    {
        public MailClientIsNotExistException(Exception inner) : base(ErrorMessages.MailClientIsNotExistException, inner)
        {
        }

        protected MailClientIsNotExistException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
