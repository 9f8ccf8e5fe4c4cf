/*
 * Defines an application exception that carries a PublishVariants value alongside its message. The
 * value survives serialization as an int stored under the name "PublishVariant".
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Runtime.Serialization;

namespace Peldatro.DifferentPublishExceptions {
    public enum PublishVariants {
        PrintAndShow,
        Print,
        Show,
    }

    public class DifferentPublishException : BaseApplicationException {
        /// <summary>
        /// Protected so subclasses can choose a variant; the public constructors leave it at
        /// PrintAndShow, the enum's zero value.
        /// </summary>
        protected PublishVariants publishVariant;
        public PublishVariants PublishVariant { get { return publishVariant; } }

        public DifferentPublishException() : base() { }
        public DifferentPublishException(string message) : base(message) { }
        public DifferentPublishException(string message, Exception inner) : base(message, inner) { }
        protected DifferentPublishException(SerializationInfo info, StreamingContext context) : base(info, context) {
            publishVariant = (PublishVariants)info.GetInt32("PublishVariant");
        }

        /// <summary>
        /// Writes the variant before delegating to the base, pairing with the serialization
        /// constructor that reads the same name back.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            info.AddValue("PublishVariant", (int)publishVariant);
            base.GetObjectData(info, context);
        }
    }
}
