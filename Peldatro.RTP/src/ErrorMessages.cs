/*
 * Exception types for RTP and RTCP receiving and depacketizing. Each builds its message by
 * formatting a localized string from the ErrorMessages resources with the details it is given,
 * such as IP address, endpoint, timestamp, sequence number or stream format. Every public
 * constructor sets publishVariant to PublishToLogging after the base constructor runs, marking the
 * exception for publishing to logging. The protected constructor taking SerializationInfo and
 * StreamingContext, together with [Serializable], supports deserialization and only passes through
 * to the base.
 */
using System;
using System.Net;
using System.Runtime.Serialization;
using Peldatro.AudioVideoFormats;
using Peldatro.DifferentPublishExceptions;
using VideoSource;

namespace Peldatro.RTP
{
  /// <summary>
  /// Ошибка разбора AAC-generic RTP пакета. Неизвестный режим.
  /// </summary>
  [Serializable]
  public class AACRTPPacketParsingException : DifferentPublishException
  {
    /// <summary>
    /// Arguments fill the resource placeholders in order: sequence number, then timestamp, then
    /// connParameters.ip. A null connParameters throws NullReferenceException while the message is
    /// being built.
    /// </summary>
    public AACRTPPacketParsingException(ConString connParameters, uint sequenceNumber, uint timestamp) :
      base(String.Format(ErrorMessages.AACRTPPacketParsingException,
        sequenceNumber, timestamp, connParameters.ip))
    {
      publishVariant = PublishVariants.PublishToLogging;
    }

    /// <summary>
    /// Same message as above, with the triggering exception kept as InnerException.
    /// </summary>
    public AACRTPPacketParsingException(ConString connParameters, uint sequenceNumber,
      uint timestamp, Exception inner) :
      base(String.Format(ErrorMessages.AACRTPPacketParsingException, sequenceNumber,
        timestamp, connParameters.ip), inner)
    {
      publishVariant = PublishVariants.PublishToLogging;
    }

    protected AACRTPPacketParsingException(SerializationInfo info, StreamingContext context) :
      base(info, context)
    {
    }
  }

  /// <summary>
  /// Ошибка начала приема RTCP-пакета.
  /// </summary>
  [Serializable]
  public class BeginReceiveRTCPPacketException : DifferentPublishException
  {
    /// <summary>
    /// server.ToString() runs before the base constructor, so a null server throws
    /// NullReferenceException instead of creating the exception.
    /// </summary>
    public BeginReceiveRTCPPacketException(IPAddress server) :
      base(String.Format(ErrorMessages.BeginReceiveRTCPPacketException, server.ToString()))
    {
      publishVariant = PublishVariants.PublishToLogging;
    }

    public BeginReceiveRTCPPacketException(IPAddress server, Exception inner) : base(
      String.Format(ErrorMessages.BeginReceiveRTCPPacketException, server.ToString()),
      inner)
    {
      publishVariant = PublishVariants.PublishToLogging;
    }

    protected BeginReceiveRTCPPacketException(SerializationInfo info,
      StreamingContext context) : base(info, context)
    {
    }
  }

  /// <summary>
  /// Ошибка начала приема RTP-пакета.
  /// </summary>
  [Serializable]
  public class BeginReceiveRTPPacketException : DifferentPublishException
  {
    public BeginReceiveRTPPacketException(IPAddress server) :
      base(String.Format(ErrorMessages.BeginReceiveRTPPacketException, server.ToString()))
    {
      publishVariant = PublishVariants.PublishToLogging;
    }

    /// <summary>
    /// Passes the IPAddress itself; String.Format calls its ToString, which gives the same text as
    /// the other constructor, and a null server leaves the placeholder empty instead of throwing.
    /// </summary>
    public BeginReceiveRTPPacketException(IPAddress server, Exception inner) : base(
      String.Format(ErrorMessages.BeginReceiveRTPPacketException, server), inner)
    {
      publishVariant = PublishVariants.PublishToLogging;
    }

    protected BeginReceiveRTPPacketException(SerializationInfo info,
      StreamingContext context) : base(info, context)
    {
    }
  }

  [Serializable]
  public class CompoundRTCPPacketParseException : DifferentPublishException
  {
    /// <summary>
    /// The offset is the only placeholder and shows where in the compound packet the header error
    /// was found.
    /// </summary>
    public CompoundRTCPPacketParseException(int offset) :
      base(String.Format(ErrorMessages.CompoundRTCPPacketParseException, offset))
    {
      publishVariant = PublishVariants.PublishToLogging;
    }

    public CompoundRTCPPacketParseException(int offset, Exception inner) : base(String.Format(
      ErrorMessages.CompoundRTCPPacketParseException, offset), inner)
    {
      publishVariant = PublishVariants.PublishToLogging;
    }

    protected CompoundRTCPPacketParseException(SerializationInfo info,
      StreamingContext context) : base(info, context)
    {
    }
  }

  /// <summary>
  /// Ошибка переноса RTCP-пакета в байтовый массив (при передаче пакета, например, через UDP).
  /// </summary>
  [Serializable]
  public class CompoundRTCPPacketToByteArrayCastException : DifferentPublishException
  {
    /// <summary>
    /// The message is the resource text alone, with no placeholders to fill.
    /// </summary>
    public CompoundRTCPPacketToByteArrayCastException() :
      base(ErrorMessages.CompoundRTCPPacketToByteArrayCastException)
    {
      publishVariant = PublishVariants.PublishToLogging;
    }

    public CompoundRTCPPacketToByteArrayCastException(Exception inner) :
      base(ErrorMessages.CompoundRTCPPacketToByteArrayCastException, inner)
    {
      publishVariant = PublishVariants.PublishToLogging;
    }

    protected CompoundRTCPPacketToByteArrayCastException(SerializationInfo info,
      StreamingContext context) : base(info, context)
    {
    }
  }

  /// <summary>
  /// Ошибка де-пакетизации RTP пакета
  /// </summary>
  [Serializable]
  public class DepacketizationException : DifferentPublishException
  {
    /// <summary>
    /// Placeholders are filled with the timestamp first, then connParameters.ip.
    /// </summary>
    public DepacketizationException(ConString connParameters, uint timestamp) :
      base(String.Format(ErrorMessages.DepacketizationException, timestamp, connParameters.ip))
    {
      publishVariant = PublishVariants.PublishToLogging;
    }

    public DepacketizationException(ConString connParameters, uint timestamp,
      Exception inner) : base(String.Format(ErrorMessages.DepacketizationException, timestamp,
      connParameters.ip), inner)
    {
      publishVariant = PublishVariants.PublishToLogging;
    }

    protected DepacketizationException(SerializationInfo info,
      StreamingContext context) : base(info, context)
    {
    }
  }

  /// <summary>
  /// Ошибка окончания приема RTCP-пакета.
  /// </summary>
  [Serializable]
  public class EndReceiveRTCPPacketException : DifferentPublishException
  {
    /// <summary>
    /// IPEndPoint.ToString gives both address and port, so both appear in the message.
    /// </summary>
    public EndReceiveRTCPPacketException(IPEndPoint serverEndPoint) :
      base(String.Format(ErrorMessages.EndReceiveRTCPPacketException, serverEndPoint.ToString()))
    {
      publishVariant = PublishVariants.PublishToLogging;
    }

    public EndReceiveRTCPPacketException(IPEndPoint serverEndPoint, Exception inner) :
      base(
        String.Format(ErrorMessages.EndReceiveRTCPPacketException, serverEndPoint.ToString()),
        inner)
    {
      publishVariant = PublishVariants.PublishToLogging;
    }

    protected EndReceiveRTCPPacketException(SerializationInfo info,
      StreamingContext context) : base(info, context)
    {
    }
  }

  /// <summary>
  /// Ошибка окончания приема RTP-пакета.
  /// </summary>
  [Serializable]
  public class EndReceiveRTPPacketException : DifferentPublishException
  {
    public EndReceiveRTPPacketException(IPEndPoint serverEndPoint) :
      base(String.Format(ErrorMessages.EndReceiveRTPPacketException, serverEndPoint.ToString()))
    {
      publishVariant = PublishVariants.PublishToLogging;
    }

    public EndReceiveRTPPacketException(IPEndPoint serverEndPoint, Exception inner) :
      base(
        String.Format(ErrorMessages.EndReceiveRTPPacketException, serverEndPoint.ToString()),
        inner)
    {
      publishVariant = PublishVariants.PublishToLogging;
    }

    protected EndReceiveRTPPacketException(SerializationInfo info,
      StreamingContext context) : base(info, context)
    {
    }
  }

  /// <summary>
  /// Ошибка разбора полезной нагрузки FM-пакета.
  /// </summary>
  [Serializable]
  public class FMPacketParseException : DifferentPublishException
  {
    /// <summary>
    /// Only an inner-exception constructor exists, so this type always wraps the failure that
    /// triggered it.
    /// </summary>
    public FMPacketParseException(Exception inner) : base(ErrorMessages.FMPacketParseException,
      inner)
    {
      publishVariant = PublishVariants.PublishToLogging;
    }

    protected FMPacketParseException(SerializationInfo info,
      StreamingContext context) : base(info, context)
    {
    }
  }

  /// <summary>
  /// Неизвестный формат видеопотока.
  /// </summary>
  [Serializable]
  public class FormatSpecificParametersMissingException : DifferentPublishException
  {
    /// <summary>
    /// The format is written through the enum's ToString, so the StreamFormat member name appears
    /// in the text, followed by the IP.
    /// </summary>
    public FormatSpecificParametersMissingException(ConString connParameters,
      StreamFormat format) : base(String.Format(
      ErrorMessages.FormatSpecificParametersMissingException, format, connParameters.ip))
    {
      publishVariant = PublishVariants.PublishToLogging;
    }

    protected FormatSpecificParametersMissingException(SerializationInfo info,
      StreamingContext context) : base(info, context)
    {
    }
  }

  /// <summary>
  /// Ошибка де-пакетизации RTP-пакета в видеокадр.
  /// </summary>
  [Serializable]
  public class FrameDepacketizationException : DifferentPublishException
  {
    /// <summary>
    /// Placeholders are filled with the format name, then the timestamp, then the IP; this type
    /// always wraps an inner exception.
    /// </summary>
    public FrameDepacketizationException(ConString connParameters, StreamFormat format,
      uint timestamp, Exception inner) : base(
      String.Format(ErrorMessages.FrameDepacketizationException, format, timestamp,
        connParameters.ip), inner)
    {
      publishVariant = PublishVariants.PublishToLogging;
    }

    protected FrameDepacketizationException(SerializationInfo info,
      StreamingContext context) : base(info, context)
    {
    }
  }
}
