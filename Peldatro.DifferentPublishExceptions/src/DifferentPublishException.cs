/*
 * An exception derived from BaseApplicationException that exposes a PublishVariants value through
 * a read-only property, while all four constructors just forward to the base class.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.DifferentPublishExceptions
{
  public class DifferentPublishException : BaseApplicationException
  {
    /// <summary>
    /// Protected, so derived exceptions can assign it; none of these constructors do, so it stays
    /// PrintAndShow, the enum member with value zero.
    /// </summary>
    protected PublishVariants publishVariant;

    public PublishVariants PublishVariant
    {
      get
      {
        return publishVariant;
      }
    }

    public DifferentPublishException()
    {
    }

    public DifferentPublishException(string message)
      : base(message)
    {
    }

    public DifferentPublishException(string message, Exception inner)
      : base(message, inner)
    {
    }

    /// <summary>
    /// Runs when the exception is deserialized, passing info and context to the base only.
    /// </summary>
    protected DifferentPublishException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }
  }
}
