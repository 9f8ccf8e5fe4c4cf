/*
 * Manages the device's temporary RFID registration codes through temprfid_cgi: listing them,
 * adding one, deleting one and clearing all. Each method sends one request without appending URL
 * credentials and checks the reply with ThrowExceptionIfErrorRespose. Any failure is wrapped as a
 * reception or set exception, while a ThreadAbortException is swallowed. Listing turns the indexed
 * codeN and keyN reply lines into pairs ordered by index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Peldatro.Camera;
using Peldatro.DifferentPublishExceptions;
using Peldatro.WebSourceView;
using VideoSource;

namespace Peldatro.BSeries.API
{
  internal class TemprfidCgiRequest : BSeriesCgiRequest
  {
    #region Constructor

    public TemprfidCgiRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts) : base(conString, networkTimeouts)
    {
    }

    #endregion


    #region Interface methods DoorBypassCode.cs

    public List<RfidKeyRegCodePair> ListTempRfidRegistrationCodes()
    {
      List<RfidKeyRegCodePair> regCodePairs = null;

      try
      {
        string request = "/cgi-bin/temprfid_cgi?action=list";

        CameraResponse resp = HttpSource.GetCameraResponse(request, conString, networkTimeouts, 0);
        ThrowExceptionIfErrorRespose(conString, request, resp.BodyLinesStr, resp.ResponseCode);

        regCodePairs = ParseListResponse(resp.BodyLines);
      }
      catch (System.Threading.ThreadAbortException)
      {
        // ignored
      }
      catch (System.Exception ex)
      {
        // The failure is wrapped directly, without passing through HandleCommonException.
        throw new CameraParamsReceptionException(conString, nameof(ListTempRfidRegistrationCodes), ex);
      }

      return regCodePairs;
    }


    public void AddTempRfidRegistrationCode(string code)
    {
      try
      {
        // The code is appended unescaped, so callers must pass text that is already valid in a
        // query string.
        string request = "/cgi-bin/temprfid_cgi?action=add&Code=" + code;

        CameraResponse resp = HttpSource.GetCameraResponse(request, conString, networkTimeouts, 0);
        ThrowExceptionIfErrorRespose(conString, request, resp.BodyLinesStr, resp.ResponseCode);
      }
      catch (System.Threading.ThreadAbortException)
      {
        // ignored
      }
      catch (System.Exception ex)
      {
        throw new CameraParamsSetException(conString, nameof(AddTempRfidRegistrationCode), ex);
      }
    }


    public void DeleteTempRfidRegistrationCode(string code)
    {
      try
      {
        // The code is appended unescaped here too and must match the form the device listed.
        string request = "/cgi-bin/temprfid_cgi?action=delete&Code=" + code;

        CameraResponse resp = HttpSource.GetCameraResponse(request, conString, networkTimeouts, 0);
        ThrowExceptionIfErrorRespose(conString, request, resp.BodyLinesStr, resp.ResponseCode);
      }
      catch (System.Threading.ThreadAbortException)
      {
        // ignored
      }
      catch (System.Exception ex)
      {
        throw new CameraParamsSetException(conString, nameof(DeleteTempRfidRegistrationCode), ex);
      }
    }


    public void DeleteTempRfidRegistrationCodes()
    {
      try
      {
        // Removes every temporary code in a single request instead of deleting them one by one.
        string request = "/cgi-bin/temprfid_cgi?action=clear";

        CameraResponse resp = HttpSource.GetCameraResponse(request, conString, networkTimeouts, 0);
        ThrowExceptionIfErrorRespose(conString, request, resp.BodyLinesStr, resp.ResponseCode);
      }
      catch (System.Threading.ThreadAbortException)
      {
        // ignored
      }
      catch (System.Exception ex)
      {
        throw new CameraParamsSetException(conString, nameof(DeleteTempRfidRegistrationCodes), ex);
      }
    }


    private List<RfidKeyRegCodePair> ParseListResponse(Hashtable respBodyLines)
    {
      // Indexes come only from codeN keys, and the factory never returns null, so each codeN
      // yields one pair. For example, code0, key0 and code3 give pairs for 0 and 3, and the second
      // pair has no Key because key3 is absent.
      return ParseListResponse(respBodyLines, "code", (index) =>
      {
        RfidKeyRegCodePair pair = new RfidKeyRegCodePair();

        string keyName = $"code{index}";
        if (respBodyLines.Contains(keyName))
          pair.RegCode = respBodyLines[keyName].ToString();

        keyName = $"key{index}";
        if (respBodyLines.Contains(keyName))
          pair.Key = respBodyLines[keyName].ToString();

        return pair;
      });
    }

    #endregion
  }
}
