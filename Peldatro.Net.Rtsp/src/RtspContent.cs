using System;
using System.Text;

namespace Peldatro.Net.Rtsp
{
  /// <summary>
  /// This holds a message body together with its content headers. The bytes are copied when the
  /// object is built and never change afterwards.
  /// </summary>
  public class RtspContent
  {
    private static readonly Encoding DefaultStringEncoding = Encoding.UTF8;
    /// <summary>
    /// These encodings are tried in this order to match a byte order mark. UTF-8's 3-byte mark is
    /// tested before the 4-byte UTF-32 mark. The UTF-32 mark FF FE 00 00 also starts with the
    /// UTF-16 mark FF FE, so UTF-32 must be tested before Unicode, or a UTF-32 body would be read
    /// as UTF-16.
    /// </summary>
    private static readonly Encoding[] EncodingsWithBom = new Encoding[] { Encoding.UTF8, Encoding.UTF32, Encoding.Unicode, Encoding.BigEndianUnicode };

    private readonly byte[] content;
    private readonly RtspContentHeaders headers;

    /// <summary>
    /// Gets the RTSP content headers.
    /// </summary>
    public RtspContentHeaders Headers
    {
      get { return headers; }
    }

    public RtspContent(string content, string mediaType, Encoding encoding = null)
      : this(GetContentByteArray(content, encoding), mediaType)
    {
      // The charset is recorded only when the caller passed an encoding. Otherwise the body is
      // UTF-8 but the Content-Type header states no charset.
      if (encoding != null)
      {
        headers.ContentType.CharSet = encoding.WebName;
      }
    }

    public RtspContent(byte[] content, string mediaType) : this(content, new MediaTypeRtspHeaderValue(mediaType))
    {
    }

    public RtspContent(byte[] content, MediaTypeRtspHeaderValue mediaType) : this(content, 0, content.Length, mediaType)
    {
    }

    public RtspContent(byte[] content, int offset, int count, string mediaType) : this(content, offset, count, new MediaTypeRtspHeaderValue(mediaType))
    {
    }

    /// <summary>
    /// Content-Length is set from count, the number of bytes copied, not from the length of the
    /// source array.
    /// </summary>
    public RtspContent(byte[] content, int offset, int count, MediaTypeRtspHeaderValue mediaType) : this(new RtspContentHeaders(), content, offset, count)
    {
      headers.ContentLength = count;
      headers.ContentType = mediaType;
    }

    internal RtspContent(RtspContentHeaders headers) : this(headers, new byte[0]) { }

    internal RtspContent(RtspContentHeaders headers, byte[] content) :
      this(headers, content, 0, content.Length)
    {
    }

    internal RtspContent(RtspContentHeaders headers, byte[] content, int offset, int count)
    {
      if (headers == null)
      {
        throw new ArgumentNullException("headers");
      }
      if (content == null)
      {
        throw new ArgumentNullException("content");
      }
      // An offset equal to content.Length is allowed, but only together with count 0, which gives
      // an empty body.
      if (offset < 0 || offset > content.Length)
      {
        throw new ArgumentOutOfRangeException("offset");
      }
      if (count < 0 || count > (content.Length - offset))
      {
        throw new ArgumentOutOfRangeException("count");
      }

      this.headers = headers;
      this.content = new byte[count];
      // The data is copied, so later changes to the caller's buffer do not affect this body.
      Buffer.BlockCopy(content, offset, this.content, 0, count);
    }

    public override string ToString()
    {
      try
      {
        return ToStringThrowOnError();
      }
      catch
      {
        return "Invalid character set";
      }
    }

    public string ToStringThrowOnError()
    {
      if (content.Length == 0)
      {
        return string.Empty;
      }

      Encoding encoding = null;

      // Note that if the charset property is present on the Content-Type header,
      // it will always override the endianness in the BOM.
      int preambleLength = -1;

      if (Headers.ContentType?.CharSet != null)
      {
        try
        {
          // Encoding.GetEncoding throws ArgumentException for an unknown name. That is reported as
          // InvalidOperationException, and ToString turns it into the placeholder text.
          encoding = Encoding.GetEncoding(Headers.ContentType.CharSet);
        }
        catch (ArgumentException e)
        {
          throw new InvalidOperationException(SR.rtsp_content_invalid_charset, e);
        }
      }

      if (encoding == null)
      {
        // We don't have an encoding in the content type: Try to find the encoding by looking at the first few bytes of
        // content, e.g. look at the byte order mark (BOM).
        foreach (Encoding testEncoding in EncodingsWithBom)
        {
          byte[] preamble = testEncoding.GetPreamble();
          if (ByteArrayHasPrefix(content, content.Length, preamble))
          {
            encoding = testEncoding;
            preambleLength = preamble.Length;
            break;
          }
        }
      }

      // If we do not have encoding information, use the default encoding.
      encoding = encoding ?? DefaultStringEncoding;

      // A value of -1 means no mark matched during detection. This happens either because the
      // charset came from the header or because no known mark was present.
      if (preambleLength == -1)
      {
        // Since we didn't find any of the known preambles, strip off the
        // preamble of the chosen encoding if we see it.
        byte[] encodingPreamble = encoding.GetPreamble();
        if (ByteArrayHasPrefix(content, content.Length, encodingPreamble))
        {
          preambleLength = encodingPreamble.Length;
        }
        else
        {
          preambleLength = 0;
        }
      }

      // Example: for a UTF-8 body EF BB BF 41, preambleLength is 3, so only the single byte 41 is
      // decoded.
      return encoding.GetString(content, preambleLength, content.Length - preambleLength);
    }

    /// <summary>
    /// Returns the content as a byte array.
    /// </summary>
    /// <returns>The content of this RTSP message.</returns>
    public byte[] ToByteArray()
    {
      // This returns the internal array, not a copy. Any change a caller makes to it changes this
      // body.
      return content;
    }

    private static bool ByteArrayHasPrefix(byte[] byteArray, int dataLength, byte[] prefix)
    {
      // An empty prefix counts as no match. This keeps an encoding with no preamble from matching
      // every body.
      if (prefix == null || byteArray == null || prefix.Length > dataLength || prefix.Length == 0)
      {
        return false;
      }

      for (int i = 0; i < prefix.Length; i++)
      {
        if (prefix[i] != byteArray[i])
        {
          return false;
        }
      }
      return true;
    }

    private static byte[] GetContentByteArray(string content, Encoding encoding)
    {
      if (content == null)
      {
        throw new ArgumentNullException("content");
      }

      if (encoding == null)
      {
        encoding = DefaultStringEncoding;
      }

      return encoding.GetBytes(content);
    }
  }
}
