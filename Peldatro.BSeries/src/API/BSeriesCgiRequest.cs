/*
 * Base for the CGI request classes, with helpers that turn indexed response keys into ordered
 * lists, classify camera error text as typed exceptions, and map protocol-violation failures to a
 * forbidden error. Subclasses send a request, pass the reply body to ThrowExceptionIfErrorRespose
 * and then parse it. In their catch blocks they may route the exception through
 * HandleCommonException before wrapping it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Peldatro.Camera;
using Peldatro.DifferentPublishExceptions;
using Peldatro.WebSourceView;
using VideoSource;

namespace Peldatro.BSeries.API
{
  internal abstract class BSeriesCgiRequest : BaseHttpRequest
  {
    #region Constructor

    protected BSeriesCgiRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts) : base(conString, networkTimeouts)
    {
    }

    #endregion

    #region Common methods

    /// <summary>
    /// Keys come from an unordered Hashtable, so the indexes are sorted to return items in numeric
    /// order. For example, keys code3, code0 and key0 with prefix "code" call the factory for 0 and
    /// then for 3. A null from the factory drops that index, and two keys that parse to the same
    /// number, such as code1 and code01, call it twice.
    /// </summary>
    protected List<T> ParseListResponse<T>(Hashtable respBodyLines, string specialParamName, Func<int, T> createOptionsFunc)
    {
      List<T> list = new List<T>();
      List<int> indexes = new List<int>();

      var iterator = respBodyLines.GetEnumerator();
      while (iterator.MoveNext())
      {
        int index = GetIndexFromParamStr(iterator.Key.ToString(), specialParamName);
        if (index >= 0)
          indexes.Add(index);
      }

      indexes.Sort();

      foreach (int index in indexes)
      {
        T opts = createOptionsFunc(index);

        if (opts != null)
          list.Add(opts);
      }

      return list;
    }


    protected int GetIndexFromParamStr(string paramStr, string paramName)
    {
      // "code12" with "code" gives 12. "code" and "codex" give -1, and "code-3" gives -3; the
      // caller skips all three.
      if (paramStr.StartsWith(paramName) && int.TryParse(paramStr.Substring(paramName.Length), out var index))
        return index;

      return -1;
    }


    protected void ThrowExceptionIfErrorRespose(
      ConString conString, string request, string response, HttpStatusCode statusCode)
    {
      if (conString == null || string.IsNullOrEmpty(conString.ip))
        throw new ArgumentNullException(nameof(conString));

      if (string.IsNullOrEmpty(request))
        throw new ArgumentNullException(nameof(request));

      if (response == null)
        throw new ArgumentNullException(nameof(response));

      // Checks run in this order and ignore case. The credential message only counts with a 200
      // status, while the error markers count for any status.
      string responseLower = response.ToLower();

      if (statusCode == HttpStatusCode.OK && responseLower.Contains("user or password error"))
        throw new CameraForbiddenResponseException(request, conString);

      // Line breaks are flattened so the exception message stays on one line.
      if (responseLower.Contains("request failed") || responseLower.Contains("internal error") || responseLower.Contains("#error"))
        throw new CameraErrorResponseException(conString, request, response.Replace('\r', ' ').Replace('\n', ' '), statusCode);

      if (responseLower.Contains("form") && responseLower.Contains("is not defined"))
        throw new System.NotSupportedException();
    }


    protected Exception HandleCommonException(Exception ex, string request)
    {
      // When CheckInnerException reports a WebException with ServerProtocolViolation, the failure
      // is treated as an authentication refusal and wrapped. Any other exception is returned
      // unchanged for the caller to wrap.
      if (ex.CheckInnerException(item =>
      {
        var webException = item as WebException;
        return webException != null && webException.Status == WebExceptionStatus.ServerProtocolViolation;
      }))
        return new CameraForbiddenResponseException(request, conString, ex);

      return ex;
    }
    #endregion

  }
}
