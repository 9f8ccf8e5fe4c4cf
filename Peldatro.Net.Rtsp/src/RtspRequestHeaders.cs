/*
 * Typed access to the headers of an RTSP request. Each property reads or writes one header by name
 * through the RtspHeaders base, using parsed values, and multi-valued headers are exposed as
 * collections created on first use and bound to this instance. General headers such as CSeq, Date
 * and Range are handled by a shared RtspGeneralHeaders helper. The static constructor builds one
 * parser table for all instances, mapping each header name to its parser; every instance registers
 * that table, along with the set of content header names, through SetConfiguration.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace Peldatro.Net.Rtsp
{
  /// <summary>
  /// Represent RTSP request headers.
  /// </summary>
  public sealed class RtspRequestHeaders : RtspHeaders
  {
    /// <summary>
    /// Both tables compare names case-insensitively, so "cseq" and "CSeq" select the same parser.
    /// </summary>
    private static readonly Dictionary<string, RtspHeaderParser> parserStore = new Dictionary<string, RtspHeaderParser>(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Filled with the content header names by the static constructor and handed with the parser
    /// table to SetConfiguration.
    /// </summary>
    private static readonly HashSet<string> invalidHeaders = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

    private RtspGeneralHeaders generalHeaders;
    private RtspHeaderValueCollection<MediaTypeWithQualityRtspHeaderValue> accept;
    private RtspHeaderValueCollection<EntityTagRtspHeaderValue> ifMatch;
    private RtspHeaderValueCollection<EntityTagRtspHeaderValue> ifNoneMatch;
    private RtspHeaderValueCollection<ProductInfoRtspHeaderValue> userAgent;
    private RtspHeaderValueCollection<StringWithQualityRtspHeaderValue> acceptEncoding;
    private RtspHeaderValueCollection<StringWithQualityRtspHeaderValue> acceptLanguage;
    private RtspHeaderValueCollection<string> require;
    private RtspHeaderValueCollection<string> proxyRequire;
    private RtspHeaderValueCollection<TransportRtspHeaderValue> transport;

    public RtspHeaderValueCollection<MediaTypeWithQualityRtspHeaderValue> Accept
    {
      get
      {
        // Created on first access and then reused; the collection is tied to the header name and
        // this instance, so its changes apply to these headers.
        if (accept == null)
        {
          accept = new RtspHeaderValueCollection<MediaTypeWithQualityRtspHeaderValue>("Accept", this);
        }

        return accept;
      }
    }

    public RtspHeaderValueCollection<StringWithQualityRtspHeaderValue> AcceptEncoding
    {
      get
      {
        if (acceptEncoding == null)
        {
          acceptEncoding = new RtspHeaderValueCollection<StringWithQualityRtspHeaderValue>("Accept-Encoding", this);
        }

        return acceptEncoding;
      }
    }

    public RtspHeaderValueCollection<StringWithQualityRtspHeaderValue> AcceptLanguage
    {
      get
      {
        if (acceptLanguage == null)
        {
          acceptLanguage = new RtspHeaderValueCollection<StringWithQualityRtspHeaderValue>("Accept-Language", this);
        }

        return acceptLanguage;
      }
    }

    public AuthenticationRtspHeaderValue Authorization
    {
      get { return (AuthenticationRtspHeaderValue)GetParsedValues("Authorization"); }
      set { SetOrRemoveParsedValue("Authorization", value); }
    }

    public long? Bandwidth
    {
      get { return (long?)GetParsedValues("Bandwidth"); }
      set
      {
        // A null value skips the check, because a comparison with null is false, and is passed on
        // to SetOrRemoveParsedValue; 0 or a negative value throws.
        if (value <= 0)
        {
          throw new ArgumentException(SR.rtsp_value_must_be_positive, "value");
        }

        SetOrRemoveParsedValue("Bandwidth", value);
      }
    }

    public int? Blocksize
    {
      get { return (int?)GetParsedValues("Blocksize"); }
      set
      {
        // Same rule as Bandwidth: 0 or a negative value throws, null is passed on.
        if (value <= 0)
        {
          throw new ArgumentException(SR.rtsp_value_must_be_positive, "value");
        }

        SetOrRemoveParsedValue("Blocksize", value);
      }
    }

    public string Conference
    {
      get { return (string)GetParsedValues("Conference"); }
      set
      {
        // An empty string is stored the same way as null.
        if (value == string.Empty)
        {
          value = null;
        }

        SetOrRemoveParsedValue("Conference", value);
      }
    }

    public string From
    {
      get { return (string)GetParsedValues("From"); }
      set
      {
        if (value == string.Empty)
        {
          value = null;
        }

        // A non-empty value must pass the e-mail address check; otherwise FormatException is
        // thrown and the header is left unchanged.
        if ((value != null) && (!HeaderUtilities.IsValidEmailAddress(value)))
        {
          throw new FormatException(SR.rtsp_headers_invalid_from_header);
        }

        SetOrRemoveParsedValue("From", value);
      }
    }

    public RtspHeaderValueCollection<EntityTagRtspHeaderValue> IfMatch
    {
      get
      {
        if (ifMatch == null)
        {
          ifMatch = new RtspHeaderValueCollection<EntityTagRtspHeaderValue>("If-Match", this);
        }

        return ifMatch;
      }
    }

    public DateTimeOffset? IfModifiedSince
    {
      // Read through HeaderUtilities rather than by a direct cast of the parsed value.
      get { return HeaderUtilities.GetDateTimeOffsetValue("If-Modified-Since", this); }
      set { SetOrRemoveParsedValue("If-Modified-Since", value); }
    }

    public RtspHeaderValueCollection<EntityTagRtspHeaderValue> IfNoneMatch
    {
      get
      {
        if (ifNoneMatch == null)
        {
          ifNoneMatch = new RtspHeaderValueCollection<EntityTagRtspHeaderValue>("If-None-Match", this);
        }

        return ifNoneMatch;
      }
    }

    public AuthenticationRtspHeaderValue ProxyAuthorization
    {
      get { return (AuthenticationRtspHeaderValue)GetParsedValues("Proxy-Authorization"); }
      set { SetOrRemoveParsedValue("Proxy-Authorization", value); }
    }

    public RtspHeaderValueCollection<string> ProxyRequire
    {
      get
      {
        if (proxyRequire == null)
        {
          // Each added value is checked by the token validator, so entries must be single tokens.
          proxyRequire = new RtspHeaderValueCollection<string>("Proxy-Require", this, HeaderUtilities.TokenValidator);
        }

        return proxyRequire;
      }
    }

    public Uri Referrer
    {
      // The property is named Referrer, but it uses the key "Referer", which is the name
      // registered in the parser table.
      get { return (Uri)GetParsedValues("Referer"); }
      set { SetOrRemoveParsedValue("Referer", value); }
    }

    public RtspHeaderValueCollection<string> Require
    {
      get
      {
        if (require == null)
        {
          require = new RtspHeaderValueCollection<string>("Require", this, HeaderUtilities.TokenValidator);
        }

        return require;
      }
    }

    public string Session
    {
      get { return (string)GetParsedValues("Session"); }
      set
      {
        if (value == string.Empty)
        {
          value = null;
        }

        if (value != null)
        {
          // A non-empty session must be a valid token; CheckValidToken is given the parameter name
          // for its error.
          HeaderUtilities.CheckValidToken(value, "value");
        }

        SetOrRemoveParsedValue("Session", value);
      }
    }

    public decimal? Timestamp
    {
      // Parsed as a decimal, so fractional timestamps are kept.
      get { return (decimal?)GetParsedValues("Timestamp"); }
      set { SetOrRemoveParsedValue("Timestamp", value); }
    }

    public RtspHeaderValueCollection<TransportRtspHeaderValue> Transport
    {
      get
      {
        if (transport == null)
        {
          // Requests may carry several transport options, so Transport is a collection here and is
          // parsed by the multiple-value transport parser.
          transport = new RtspHeaderValueCollection<TransportRtspHeaderValue>("Transport", this);
        }

        return transport;
      }
    }

    public RtspHeaderValueCollection<ProductInfoRtspHeaderValue> UserAgent
    {
      get
      {
        if (userAgent == null)
        {
          userAgent = new RtspHeaderValueCollection<ProductInfoRtspHeaderValue>("User-Agent", this);
        }

        return userAgent;
      }
    }

    // General Headers
    public CacheControlRtspHeaderValue CacheControl
    {
      // General headers are read and written through the shared helper, which was built with this
      // instance in the constructor.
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

    internal RtspRequestHeaders()
    {
      // The helper must exist before any general-header property is used; it is created first,
      // then the static tables are registered.
      generalHeaders = new RtspGeneralHeaders(this);

      SetConfiguration(parserStore, invalidHeaders);
    }

    static RtspRequestHeaders()
    {
      // Each name is mapped to exactly one parser; Dictionary.Add throws on a duplicate name,
      // including one that differs only in case.
      parserStore.Add("Accept", MediaTypeHeaderParser.MultipleValuesParser);
      parserStore.Add("Accept-Encoding", GenericHeaderParser.MultipleValueStringWithQualityParser);
      parserStore.Add("Accept-Language", GenericHeaderParser.MultipleValueStringWithQualityParser);
      parserStore.Add("Authorization", GenericHeaderParser.SingleValueAuthenticationParser);
      parserStore.Add("Bandwidth", Int64NumberHeaderParser.Parser);
      parserStore.Add("Blocksize", Int32NumberHeaderParser.Parser);
      parserStore.Add("Conference", ConferenceHeaderParser.Parser);
      parserStore.Add("From", GenericHeaderParser.MailAddressParser);
      parserStore.Add("If-Match", GenericHeaderParser.MultipleValueEntityTagParser);
      parserStore.Add("If-Modified-Since", DateHeaderParser.Parser);
      parserStore.Add("If-None-Match", GenericHeaderParser.MultipleValueEntityTagParser);
      parserStore.Add("Proxy-Authorization", GenericHeaderParser.SingleValueAuthenticationParser);
      parserStore.Add("Proxy-Require", GenericHeaderParser.TokenListParser);
      parserStore.Add("Referer", UriHeaderParser.RelativeOrAbsoluteUriParser);
      parserStore.Add("Require", GenericHeaderParser.TokenListParser);
      parserStore.Add("Session", GenericHeaderParser.TokenParser);
      parserStore.Add("Timestamp", TimestampHeaderParser.Parser);
      parserStore.Add("Transport", GenericHeaderParser.MultipleValueTransportParser);
      parserStore.Add("User-Agent", ProductInfoHeaderParser.MultipleValueParser);

      // General header parsers are added after the request headers, so a general header with the
      // same name as one above would make Add throw.
      RtspGeneralHeaders.AddParsers(parserStore);

      RtspContentHeaders.AddKnownHeaders(invalidHeaders);
    }

    /// <summary>
    /// Adds the request header names, spelled as in the parser table, to a given set.
    /// </summary>
    internal static void AddKnownHeaders(HashSet<string> headerSet)
    {
      headerSet.Add("Accept");
      headerSet.Add("Accept-Encoding");
      headerSet.Add("Accept-Language");
      headerSet.Add("Authorization");
      headerSet.Add("Bandwidth");
      headerSet.Add("Blocksize");
      headerSet.Add("Conference");
      headerSet.Add("From");
      headerSet.Add("If-Match");
      headerSet.Add("If-Modified-Since");
      headerSet.Add("If-None-Match");
      headerSet.Add("Proxy-Authorization");
      headerSet.Add("Proxy-Require");
      headerSet.Add("Referer");
      headerSet.Add("Require");
      headerSet.Add("Session");
      headerSet.Add("Timestamp");
      headerSet.Add("Transport");
      headerSet.Add("User-Agent");
    }

    internal override void AddHeaders(RtspHeaders sourceHeaders)
    {
      base.AddHeaders(sourceHeaders);

      RtspRequestHeaders sourceRequestHeaders = sourceHeaders as RtspRequestHeaders;
      // The source must be request headers, because its generalHeaders field is read directly on
      // the next line.
      System.Diagnostics.Contracts.Contract.Assert(sourceRequestHeaders != null);

      // Copy special values but do not overwrite
      generalHeaders.AddSpecialsFrom(sourceRequestHeaders.generalHeaders);
    }
  }
}
