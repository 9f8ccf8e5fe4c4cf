/*
 * Defines the exceptions thrown by the video display code. VideoDisplayException and
 * VideoWindowSetException derive from BaseApplicationException; the others derive from
 * DifferentPublishException and set publishVariant to OnlyPublish in each non-serialization
 * constructor. Messages come from the Messages resources, some formatted with a variable name or
 * operation. Each type has a protected serialization constructor, as [Serializable] exceptions
 * need to be rebuilt when deserialized.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;
using Microsoft.ApplicationBlocks.ExceptionManagement;


namespace Peldatro.VideoDisplay
  {
  [Serializable]
  public class VideoDisplayException : BaseApplicationException
    {
    /// <summary>
    /// Thrown by DisplayedRegion for draw, clear and resize failures; the inner exception is
    /// optional.
    /// </summary>
    public VideoDisplayException(string message, Exception inner = null) : base(message, inner) { }
    protected VideoDisplayException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }


  [Serializable]
  public class DrawTitleException : DifferentPublishException
    {
    /// <summary>
    /// Fixed resource message; the inner exception variant follows below.
    /// </summary>
    public DrawTitleException() : base(Messages.DrawTitleException)
      {
      publishVariant = PublishVariants.OnlyPublish;
      }


    public DrawTitleException(Exception inner) : base(Messages.DrawTitleException, inner)
      {
      publishVariant = PublishVariants.OnlyPublish;
      }


    protected DrawTitleException(SerializationInfo info, StreamingContext context) : base(info, context)
      { }
    }


  [Serializable]
  public class NullNecessaryReferenceException : DifferentPublishException
    {
    /// <summary>
    /// The variable name is inserted into the resource format string.
    /// </summary>
    public NullNecessaryReferenceException(string variableName) : base(String.Format(Messages.NullNecessaryReferenceException, variableName))
      {
      publishVariant = PublishVariants.OnlyPublish;
      }


    public NullNecessaryReferenceException(string variableName, Exception inner) : base(String.Format(Messages.NullNecessaryReferenceException, variableName), inner)
      {
      publishVariant = PublishVariants.OnlyPublish;
      }


    protected NullNecessaryReferenceException(SerializationInfo info, StreamingContext context) : base(info, context)
      { }
    }


  [Serializable]
  public class OSDShowException : DifferentPublishException
    {
    public OSDShowException() : base(Messages.OSDShowException)
      {
      publishVariant = PublishVariants.OnlyPublish;
      }


    public OSDShowException(Exception inner) : base(Messages.OSDShowException, inner)
      {
      publishVariant = PublishVariants.OnlyPublish;
      }


    protected OSDShowException(SerializationInfo info, StreamingContext context) : base(info, context)
      { }
    }


  [Serializable]
  public class ParentControlSetException : DifferentPublishException
    {
    /// <summary>
    /// The failed operation's name is inserted into the message.
    /// </summary>
    public ParentControlSetException(string operation) : base(String.Format(Messages.ParentControlSetException, operation))
      {
      publishVariant = PublishVariants.OnlyPublish;
      }


    public ParentControlSetException(string operation, Exception inner) : base(String.Format(Messages.ParentControlSetException, operation), inner)
      {
      publishVariant = PublishVariants.OnlyPublish;
      }


    protected ParentControlSetException(SerializationInfo info, StreamingContext context) : base(info, context)
      {
      }
    }


  [Serializable]
  public class ShowFrameException : DifferentPublishException
    {
    /// <summary>
    /// Fixed resource message, same pattern as DrawTitleException.
    /// </summary>
    public ShowFrameException() : base(Messages.ShowFrameException)
      {
      publishVariant = PublishVariants.OnlyPublish;
      }


    public ShowFrameException(Exception inner) : base(Messages.ShowFrameException, inner)
      {
      publishVariant = PublishVariants.OnlyPublish;
      }


    protected ShowFrameException(SerializationInfo info, StreamingContext context) : base(info, context)
      { }
    }


  [Serializable]
  public class VideoWindowSetException : BaseApplicationException
    {
    /// <summary>
    /// Always wraps an inner exception and sets no publish variant, since its base is
    /// BaseApplicationException.
    /// </summary>
    public VideoWindowSetException(Exception inner) : base(Messages.VideoWindowSetException, inner)
      { }


    protected VideoWindowSetException(SerializationInfo info, StreamingContext context) : base(info, context)
      { }
    }
  }
