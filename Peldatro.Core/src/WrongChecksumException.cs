/*
 * Exception for a checksum mismatch that takes its message from ErrorMessages and marks itself
 * with the Print publish variant.
 */
using Peldatro.Core;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Runtime.Serialization;

namespace Peldatro {
    [Serializable()]
    public class WrongChecksumException : Peldatro.DifferentPublishExceptions.DifferentPublishException {
        public WrongChecksumException(Exception inner = null)
            : base(ErrorMessages.WrongChecksumException, inner) {
            this.publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.Print;
        }

        /// <summary>
        /// The variant is restored by the base serialization constructor.
        /// </summary>
        protected WrongChecksumException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
 }
