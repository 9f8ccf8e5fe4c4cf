/*
 * Parses and serializes the parts shared by RTSP requests and responses: the version, the header
 * block and the body. Reading a message goes in order: TryParseHeaders splits the header block
 * into main headers and content headers, creating the content object when any content header
 * appears, and TryParseContent then uses that object's Content-Length to cut the body from the
 * same buffer. Both byte-level methods take an index that they advance only on success, and they
 * set needMoreBytes when the buffer ends too early. HeadersToString writes the headers back out in
 * the same layout.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Text;

namespace Peldatro.Net.Rtsp
{
  /// <summary>
  /// Base-class of RTSP request and response messages.
  /// </summary>
  public class RtspMessage
  {
    protected const string crlf = "\r\n";
    protected const string rtspString = "RTSP";

    protected RtspHeaders headers;
    protected Version version;
    protected RtspContent content;

    /// <summary>
    /// Byte forms of the line terminator; the four-byte form marks the blank line that ends the
    /// header block.
    /// </summary>
    protected static readonly byte[] crlfBytes = new byte[] { 13, 10 };
    protected static readonly byte[] crlfcrlfBytes = new byte[] { 13, 10, 13, 10 };

    /// <summary>
    /// RTSP version (http://tools.ietf.org/html/rfc2326#section-3.1)
    /// </summary>
    public Version Version
    {
      get
      {
        return version;
      }
      set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }

        // A version built with two parts has Build and Revision of -1, so new Version(1, 0) is
        // accepted, while new Version(1, 0, 0) has Build 0 and throws.
        if ((value.Revision != -1) || (value.Build != -1))
        {
          throw new ArgumentOutOfRangeException("value");
        }

        version = value;
      }
    }

    /// <summary>
    /// Gets the message body content.
    /// </summary>
    public RtspContent Content
    {
      get { return content; }
      set { content = value; }
    }

    protected RtspMessage()
    {
    }

    public bool TryParseHeaders(byte[] input, ref int index, int inputLength, out bool needMoreBytes, ICollection<KeyValuePair<string, string>> invalidHeaders = null)
    {
      needMoreBytes = false;

      if (input == null) return false;
      if (inputLength < 0 || inputLength > input.Length) return false;
      if (index < 0 || index > inputLength) return false;

      // The returned position is treated as the start of the terminator, so adding its four bytes
      // below makes the decoded text include the final blank line, which the string parser
      // requires.
      int headersEnd = ArrayExtensions.FirstIndexOf(input, crlfcrlfBytes, index, inputLength);
      if (headersEnd < 0)
      {
        // No terminator within inputLength yet: the caller should read more bytes and call again
        // with the same index.
        needMoreBytes = true;
        return false;
      }

      headersEnd += crlfcrlfBytes.Length;
      var txt = Encoding.UTF8.GetString(input, index, headersEnd - index);
      if (!TryParseHeaders(txt, invalidHeaders)) return false;

      // The index moves past the blank line only after the whole block parsed, so on failure the
      // caller's position is unchanged.
      index = headersEnd;

      return true;
    }

    public bool TryParseContent(byte[] input, ref int index, int inputLength, out bool needMoreBytes)
    {
      needMoreBytes = false;

      if (input == null) return false;
      if (inputLength < 0 || inputLength > input.Length) return false;
      if (index < 0 || index > inputLength) return false;

      // A message without content headers, or with a missing or zero Content-Length, has no body;
      // this returns true and consumes nothing.
      if (content == null || (!content.Headers.ContentLength.HasValue) || (content.Headers.ContentLength == 0))
      {
        return true;
      }

      // A Content-Length larger than int.MaxValue cannot be held in the buffer, so the parse fails.
      if (content.Headers.ContentLength.Value > int.MaxValue) return false;
      int contentLength = (int)content.Headers.ContentLength.Value;
      // Example: index 10, inputLength 50 and Content-Length 30 leave 40 bytes available, so the
      // body is bytes 10 to 39 and index becomes 40; with Content-Length 45 it asks for more
      // bytes.
      if (contentLength > (inputLength - index))
      {
        needMoreBytes = true;
        return false;
      }

      // The content object built during header parsing is replaced by one that keeps the same
      // headers and holds a copy of the body bytes.
      content = new RtspContent(content.Headers, input, index, contentLength);
      index = index + contentLength;
      return true;
    }

    protected string HeadersToString()
    {
      var result = new StringBuilder();
      foreach (var header in headers)
      {
        // Main headers come first, then content headers, each written as "Name: value" plus CRLF.
        result.Append(header.Key + ": " + headers.GetHeaderString(header.Key) + crlf);
      }

      if (content != null)
      {
        foreach (var header in content.Headers)
        {
          result.Append(header.Key + ": " + content.Headers.GetHeaderString(header.Key) + crlf);
        }
      }

      // Extra empty line
      result.Append(crlf);

      return result.ToString();
    }

    protected static bool TryParseRtspVersion(string input, ref int index, out Version version)
    {
      version = null;
      var inputIndex = index;

      // The "RTSP" prefix is matched case-insensitively. Example: "rtsp/1.0 200" from index 0
      // yields version 1.0 and leaves index at 8, on the space.
      if (inputIndex + rtspString.Length > input.Length || !input.Substring(inputIndex, rtspString.Length).Equals(rtspString, StringComparison.OrdinalIgnoreCase))
      {
        return false;
      }

      inputIndex += rtspString.Length;
      if (inputIndex == input.Length || input[inputIndex] != '/') return false;

      inputIndex++;
      int majorLength = RtspRuleParser.GetNumberLength(input, inputIndex, false, false);

      if (majorLength == 0) return false;
      int major;
      // NumberStyles.None rejects signs and whitespace, so only the digit run measured above is
      // accepted.
      if (!Int32.TryParse(input.Substring(inputIndex, majorLength), NumberStyles.None, CultureInfo.InvariantCulture, out major))
      {
        return false;
      }

      inputIndex += majorLength;
      if (inputIndex == input.Length || input[inputIndex] != '.') return false;

      inputIndex++;
      int minorLength = RtspRuleParser.GetNumberLength(input, inputIndex, false, false);

      if (minorLength == 0) return false;
      int minor;
      if (!Int32.TryParse(input.Substring(inputIndex, minorLength), NumberStyles.None, CultureInfo.InvariantCulture, out minor))
      {
        return false;
      }

      inputIndex += minorLength;
      version = new Version(major, minor);
      index = inputIndex;

      return true;
    }

    private bool TryParseHeaders(string input, ICollection<KeyValuePair<string, string>> invalidHeaders)
    {
      if (input == null) return false;

      // Headers are merged into the existing content headers if there are any; otherwise a fresh
      // set is filled and kept below only if parsing succeeded and it holds at least one header.
      var actualContentHeaders = content?.Headers ?? new RtspContentHeaders();

      var res = TryParseHeaders(input, invalidHeaders, headers, actualContentHeaders);

      if (res && actualContentHeaders.Count > 0 && content == null)
      {
        content = new RtspContent(actualContentHeaders);
      }

      return res;
    }

    private static bool TryParseHeaders(String input, ICollection<KeyValuePair<string, string>> invalidHeaders, RtspHeaders mainHeaders, RtspContentHeaders contentHeaders)
    {
      if (input == null) return false;

      int inputIndex = 0;
      var list = new List<KeyValuePair<string, string>>();

      // First pass: every line is split into name and value before any header is stored, so a
      // malformed line fails the whole block without adding anything.
      while (inputIndex + crlf.Length <= input.Length && input.Substring(inputIndex, crlf.Length) != crlf)
      {
        string key;
        string value;
        if (!TryParseHeader(input, ref inputIndex, out key, out value)) return false;

        list.Add(new KeyValuePair<string, string>(key, value));
      }

      if (inputIndex + crlf.Length > input.Length) return false;
      inputIndex += crlf.Length;
      // The block must end exactly at the blank line; any text after it makes the parse fail.
      if (inputIndex != input.Length) return false;

      foreach (var element in list)
      {
        string key = element.Key;
        string value = element.Value;

        bool success;
        // Names known as content headers go to the content header set; all others go to the main
        // headers.
        if (RtspContentHeaders.KnownHeaders.Contains(key))
        {
          success = contentHeaders.TryParseAndAddValue(key, value);
        }
        else
        {
          success = mainHeaders.TryParseAndAddValue(key, value);
        }

        // If parsing fails: Ignore this header but leave it invalid. Users can look it up in .InvalidHeaders.
        if (!success && invalidHeaders != null) invalidHeaders.Add(element);
      }

      return true;
    }

    private static bool TryParseHeader(string input, ref int index, out string name, out string value)
    {
      name = null;
      value = null;
      var inputIndex = index;

      int tokenLength = RtspRuleParser.GetTokenLength(input, inputIndex);
      if (tokenLength == 0) return false;

      string headerName = input.Substring(inputIndex, tokenLength);
      inputIndex += tokenLength;

      // The name must be a non-empty token followed directly by a colon; whitespace is allowed
      // only after the colon.
      if (inputIndex == input.Length || input[inputIndex] != ':') return false;

      inputIndex++;
      inputIndex += RtspRuleParser.GetWhitespaceLength(input, inputIndex);

      int crlfIndex = inputIndex;
      do
      {
        crlfIndex = input.IndexOf(crlf, crlfIndex);
        if (crlfIndex < 0) return false;

        crlfIndex += crlf.Length;
        // A CRLF at the very end of the text fails, since a header line must be followed by at
        // least the closing blank line.
        if (crlfIndex == input.Length) return false;

      } while ((input[crlfIndex] == ' ') || (input[crlfIndex] == '\t'));

      name = headerName;
      value = input.Substring(inputIndex, crlfIndex - inputIndex - crlf.Length);
      index = crlfIndex;

      return true;
    }
  }
}
