/*
 * Typed access to the headers of an RTSP response, built the same way as the request headers:
 * properties read or write named headers through the RtspHeaders base, multi-valued headers are
 * collections created on first use, and general headers go through a shared RtspGeneralHeaders
 * helper. One static parser table, keyed case-insensitively, maps each response header name to its
 * parser, and each instance registers it, along with the content header names, through
 * SetConfiguration.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace Peldatro.Net.Rtsp
{
  /// <summary>
  /// Represent RTSP response headers.
  /// </summary>
  public sealed class RtspResponseHeaders : RtspHeaders
  {
    private static readonly Dictionary<string, RtspHeaderParser> parserStore = new Dictionary<string, RtspHeaderParser>(StringComparer.OrdinalIgnoreCase);
    private static readonly HashSet<string> invalidHeaders = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

    private RtspGeneralHeaders generalHeaders;

    private RtspHeaderValueCollection<string> allow;
    private RtspHeaderValueCollection<AuthenticationRtspHeaderValue> wwwAuthenticate;
    private RtspHeaderValueCollection<AuthenticationRtspHeaderValue> proxyAuthenticate;
    private RtspHeaderValueCollection<string> _public;
    private RtspHeaderValueCollection<RtpInfoRtspHeaderValue> rtpInfo;
    private RtspHeaderValueCollection<ProductInfoRtspHeaderValue> server;
    private RtspHeaderValueCollection<string> unsupported;
    private RtspHeaderValueCollection<string> vary;

    public RtspHeaderValueCollection<string> Allow
    {
      get
      {
        if (allow == null)
        {
          // Allow entries are checked by the token validator, so each must be a single token such
          // as a method name.
          allow = new RtspHeaderValueCollection<string>("Allow", this, HeaderUtilities.TokenValidator);
        }

        return allow;
      }
    }

    public Uri Location
    {
      get { return (Uri)GetParsedValues("Location"); }
      set
      {
        // Only absolute URIs are accepted, in line with the absolute-only parser registered for
        // Location; null is passed on without a check.
        if ((value != null) && (!value.IsAbsoluteUri))
        {
          throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, SR.rtsp_headers_uri_must_be_absolute,
            "Location"));
        }

        SetOrRemoveParsedValue("Location", value);
      }
    }

    public RtspHeaderValueCollection<AuthenticationRtspHeaderValue> ProxyAuthenticate
    {
      get
      {
        if (proxyAuthenticate == null)
        {
          // Created on first access and reused afterwards, bound to the "Proxy-Authenticate" name
          // and this instance.
          proxyAuthenticate =
            new RtspHeaderValueCollection<AuthenticationRtspHeaderValue>("Proxy-Authenticate", this);
        }

        return proxyAuthenticate;
      }
    }

    public RtspHeaderValueCollection<string> Public
    {
      get
      {
        if (_public == null)
        {
          _public = new RtspHeaderValueCollection<string>("Public", this, HeaderUtilities.TokenValidator);
        }

        return _public;
      }
    }

    public RetryConditionRtspHeaderValue RetryAfter
    {
      get { return (RetryConditionRtspHeaderValue)GetParsedValues("Retry-After"); }
      set { SetOrRemoveParsedValue("Retry-After", value); }
    }

    public RtspHeaderValueCollection<RtpInfoRtspHeaderValue> RtpInfo
    {
      get
      {
        if (rtpInfo == null)
        {
          rtpInfo = new RtspHeaderValueCollection<RtpInfoRtspHeaderValue>("RTP-Info", this);
        }

        return rtpInfo;
      }
    }

    public RtspHeaderValueCollection<ProductInfoRtspHeaderValue> Server
    {
      get
      {
        if (server == null)
        {
          server = new RtspHeaderValueCollection<ProductInfoRtspHeaderValue>("Server", this);
        }

        return server;
      }
    }

    public SessionWithTimeoutRtspHeaderValue Session
    {
      // Unlike the request form, which is a token string, the response Session is a value that
      // also holds a timeout, parsed by the session-with-timeout parser.
      get { return (SessionWithTimeoutRtspHeaderValue)GetParsedValues("Session"); }
      set { SetOrRemoveParsedValue("Session", value); }
    }

    public TimestampWithDelayRtspHeaderValue Timestamp
    {
      // The response Timestamp is a value that also holds a delay, not the plain decimal used in
      // requests.
      get { return (TimestampWithDelayRtspHeaderValue)GetParsedValues("Timestamp"); }
      set { SetOrRemoveParsedValue("Timestamp", value); }
    }

    public TransportRtspHeaderValue Transport
    {
      // Responses carry one transport, so this is a single value parsed by the single-value
      // transport parser rather than a collection.
      get { return (TransportRtspHeaderValue)GetParsedValues("Transport"); }
      set { SetOrRemoveParsedValue("Transport", value); }
    }

    public RtspHeaderValueCollection<string> Unsupported
    {
      get
      {
        if (unsupported == null)
        {
          unsupported = new RtspHeaderValueCollection<string>("Unsupported", this, HeaderUtilities.TokenValidator);
        }

        return unsupported;
      }
    }

    public RtspHeaderValueCollection<string> Vary
    {
      get
      {
        if (vary == null)
        {
          vary = new RtspHeaderValueCollection<string>("Vary", this, HeaderUtilities.TokenValidator);
        }

        return vary;
      }
    }

    public RtspHeaderValueCollection<AuthenticationRtspHeaderValue> WwwAuthenticate
    {
      get
      {
        if (wwwAuthenticate == null)
        {
          wwwAuthenticate = new RtspHeaderValueCollection<AuthenticationRtspHeaderValue>("WWW-Authenticate", this);
        }

        return wwwAuthenticate;
      }
    }

    // General Headers
    public CacheControlRtspHeaderValue CacheControl
    {
      // General headers are read and written through the shared helper created in the constructor.
      get { return generalHeaders.CacheControl; }
      set { generalHeaders.CacheControl = value; }
    }

    public RtspHeaderValueCollection<string> Connection
    {
      get { return generalHeaders.Connection; }
    }

    public bool? ConnectionClose
    {
      get { return generalHeaders.ConnectionClose; }
      set { generalHeaders.ConnectionClose = value; }
    }

    public int? CSeq
    {
      get { return generalHeaders.CSeq; }
      set { generalHeaders.CSeq = value; }
    }

    public DateTimeOffset? Date
    {
      get { return generalHeaders.Date; }
      set { generalHeaders.Date = value; }
    }

    public BaseRangeRtspHeaderValue Range
    {
      get { return generalHeaders.Range; }
      set { generalHeaders.Range = value; }
    }

    public double? Scale
    {
      get { return generalHeaders.Scale; }
      set { generalHeaders.Scale = value; }
    }

    public double? Speed
    {
      get { return generalHeaders.Speed; }
      set { generalHeaders.Speed = value; }
    }

    public RtspHeaderValueCollection<ViaRtspHeaderValue> Via
    {
      get { return generalHeaders.Via; }
    }

    internal RtspResponseHeaders()
    {
      // The helper must be created before any general-header property is used.
      generalHeaders = new RtspGeneralHeaders(this);

      SetConfiguration(parserStore, invalidHeaders);
    }

    static RtspResponseHeaders()
    {
      // Dictionary.Add throws on a duplicate name, so each header name, compared without case,
      // appears only once here and in the general parsers added below.
      parserStore.Add("Allow", GenericHeaderParser.TokenListParser);
      parserStore.Add("Location", UriHeaderParser.AbsoluteUriParser);
      parserStore.Add("Proxy-Authenticate", GenericHeaderParser.MultipleValueAuthenticationParser);
      parserStore.Add("Public", GenericHeaderParser.TokenListParser);
      parserStore.Add("Retry-After", GenericHeaderParser.RetryConditionParser);
      parserStore.Add("RTP-Info", GenericHeaderParser.MultipleValueRtpInfoParser);
      parserStore.Add("Server", ProductInfoHeaderParser.MultipleValueParser);
      parserStore.Add("Session", GenericHeaderParser.SessionWithTimeoutParser);
      parserStore.Add("Timestamp", GenericHeaderParser.TimestampWithDelayParser);
      parserStore.Add("Transport", GenericHeaderParser.SingleValueTransportParser);
      parserStore.Add("Unsupported", GenericHeaderParser.TokenListParser);
      parserStore.Add("Vary", GenericHeaderParser.TokenListParser);
      parserStore.Add("WWW-Authenticate", GenericHeaderParser.MultipleValueAuthenticationParser);

      RtspGeneralHeaders.AddParsers(parserStore);

      // Content header names go into the set passed to SetConfiguration, the same as for request
      // headers.
      RtspContentHeaders.AddKnownHeaders(invalidHeaders);
    }

    /// <summary>
    /// Adds the response header names, spelled as in the parser table, to a given set.
    /// </summary>
    internal static void AddKnownHeaders(HashSet<string> headerSet)
    {
      headerSet.Add("Allow");
      headerSet.Add("Location");
      headerSet.Add("Proxy-Authenticate");
      headerSet.Add("Public");
      headerSet.Add("Retry-After");
      headerSet.Add("RTP-Info");
      headerSet.Add("Server");
      headerSet.Add("Session");
      headerSet.Add("Timestamp");
      headerSet.Add("Transport");
      headerSet.Add("Unsupported");
      headerSet.Add("Vary");
      headerSet.Add("WWW-Authenticate");
    }

    internal override void AddHeaders(RtspHeaders sourceHeaders)
    {
      base.AddHeaders(sourceHeaders);

      RtspResponseHeaders sourceResponseHeaders = sourceHeaders as RtspResponseHeaders;
      // The source must be response headers, because its generalHeaders field is read directly on
      // the next line; in a release build the assertion is dropped and a source of another type
      // would fail with a null reference there.
      Debug.Assert(sourceResponseHeaders != null);

      // Copy special values but do not overwrite
      generalHeaders.AddSpecialsFrom(sourceResponseHeaders.generalHeaders);
    }
  }
}
