/*
 * Wraps a failure to create an implementation of an interface from a class type, with the cause
 * kept as the inner exception.
 */
using Peldatro.DifferentPublishExceptions;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordFileStreamBase
{
  [Serializable]
  public class CreateInterfaceImplementationException : DifferentPublishException
  {
    /// <summary>
    /// classType must not be null, because classType.Name is read while the base message is built;
    /// Name gives the simple type name without its namespace.
    /// </summary>
    public CreateInterfaceImplementationException(Type classType, Type interfaceType, Exception inner)
      : base(string.Format(ErrorMessages.CreateInterfaceImplementationException, classType.Name), inner)
    {
      this.publishVariant = PublishVariants.WriteExceptionEventLog;
    }

    #region Serializable

    protected CreateInterfaceImplementationException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
