/*
 * Reads and writes one alarm input's settings for the connection's channel through sensor_cgi. A
 * SensorOptionsStandart supplied at construction decides which fields a set request includes and
 * provides the default daily schedule that parsing starts from. ParseGetResponse and
 * FillSetRequest are protected and take an optional key suffix, so a subclass can reuse them for
 * numbered inputs. The public get and set methods use no suffix.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading;
using Peldatro.BSeries.Support;
using Peldatro.Camera;
using Peldatro.WebSourceView;
using VideoSource;

namespace Peldatro.BSeries.API
{
  internal class SensorCgiRequest : UrlAuthCgiRequest
  {
    protected SensorOptionsStandart sensorOptionsStandart;


    #region Constructors

    public SensorCgiRequest(
      ConString conString, INetworkTimeoutAggregator networkTimeouts, SensorOptionsStandart sensorOptionsStandart,
      HttpAuthenticationProtocol? authProtocol = null) :
      base(conString, networkTimeouts, authProtocol)
    {
      this.sensorOptionsStandart = sensorOptionsStandart;
    }

    #endregion


    #region Interface methods

    public virtual PinOptions GetInputOptions()
    {
      string FixResponse(string responseText)
      {
        // This fixer is passed to GetCameraResponse and rewrites double spaces as CRLF, so fields
        // separated that way can be read as separate lines.
        return responseText.Replace("  ", "\r\n");
      }

      PinOptions options = null;
      string request = "";

      try
      {
        request = string.Format("/cgi-bin/sensor_cgi?action=get&channel={0}", conString.channel);
        request = AppendAuthIfNeeded(request);

        CameraResponse resp = HttpSource.GetCameraResponse(request, conString, networkTimeouts, 0, FixResponse);

        ThrowExceptionIfErrorRespose(conString, request, resp.BodyLinesStr, resp.ResponseCode);
        
        options = new PinOptions(ParseGetResponse(resp.BodyLines));
      }
      catch (System.Threading.ThreadAbortException)
      {
        // ignored
      }
      catch (System.Exception ex)
      {
        throw new CameraParamsReceptionException(conString, nameof(GetInputOptions), HandleCommonException(ex, request));
      }

      return options;
    }


    public virtual void SetInputOptions(PinOptions options)
    {
      try
      {
        string request = string.Format("/cgi-bin/sensor_cgi?action=set&channel={0}", conString.channel);
        request = AppendAuthIfNeeded(request);

        // Only the first pin is sent, and it must be a BSeriesInputPin. Any other type fails the
        // cast and surfaces as a CameraParamsSetException.
        FillSetRequest((BSeriesInputPin)options.Pins[0], ref request);

        CameraResponse resp = HttpSource.GetCameraResponse(request, conString, networkTimeouts, 0);
        ThrowExceptionIfErrorRespose(conString, request, resp.BodyLinesStr, resp.ResponseCode);
      }
      catch (System.Threading.ThreadAbortException)
      {
        // ignored
      }
      catch (System.Exception ex)
      {
        throw new CameraParamsSetException(conString, nameof(SetInputOptions), ex);
      }
    }


    #endregion

    #region Common methods

    protected BSeriesInputPin ParseGetResponse(System.Collections.Hashtable bodyLines, string requestedNumberStr = "")
    {
      BSeriesInputPin pin = new BSeriesInputPin();

      // Keys are read in lower case with the suffix appended, so suffix "2" reads detectswitch2.
      // Missing keys leave the pin's defaults in place, and only the exact value "open" counts as
      // on.
      string keyName = "detectswitch" + requestedNumberStr;
      if (bodyLines.Contains(keyName))
      {
        pin.Enabled = bodyLines[keyName].ToString() == "open" ? true : false;
      }

      keyName = "sensortype" + requestedNumberStr;
      if (bodyLines.Contains(keyName))
      {
        // Any sensor type other than normalclose, including unknown text, maps to NormalOpen.
        switch (bodyLines[keyName].ToString().ToLower())
        {
          case "normalclose":
            pin.NormalState = PinNormalState.NormalClosed;
            break;
          case "normalopen":
          default:
            pin.NormalState = PinNormalState.NormalOpen;
            break;
        }
      }

      keyName = "outputswitch" + requestedNumberStr;
      if (bodyLines.Contains(keyName))
      {
        pin.AlarmLinkage.OutputSwitch = bodyLines[keyName].ToString() == "open" ? true : false;
      }

      keyName = "outputduration" + requestedNumberStr;
      if (bodyLines.Contains(keyName))
      {
        // A non-numeric duration throws here, and the public caller wraps it as a reception error.
        pin.AlarmLinkage.OutputDuration = System.Convert.ToInt32(bodyLines[keyName].ToString());
      }

      // The default is deep-cloned so that parsing into the schedule does not change the default
      // held by the standard.
      pin.DailySchedule = sensorOptionsStandart.DailyScheduleDefault.DeepClone();
      DailyScheduleHelper.ParseGetResponse(bodyLines, pin.DailySchedule, requestedNumberStr);

      return pin;
    }


    protected void FillSetRequest(BSeriesInputPin pin, ref string requestStr)
    {
      // Each field is added only when the standard marks it supported. With every field supported,
      // an enabled normally-closed pin with output on for 10 gives
      // "&DetectSwitch=open&SensorType=NormalClose&OutputSwitch=open&OutputDuration=10". The names
      // are mixed-case, unlike the lower-case keys read back.
      if (sensorOptionsStandart.SensorOnSupported)
        requestStr += "&DetectSwitch=" + (pin.Enabled ? "open" : "close");

      if (sensorOptionsStandart.SensorTypeSupported)
        requestStr += "&SensorType=" + (pin.NormalState == PinNormalState.NormalClosed ? "NormalClose" : "NormalOpen");

      if (sensorOptionsStandart.AlarmLinkage.OutputSwitchSupported)
        requestStr += "&OutputSwitch=" + (pin.AlarmLinkage.OutputSwitch ? "open" : "close");

      if (sensorOptionsStandart.AlarmLinkage.OutputDurationSupported)
        requestStr += $"&OutputDuration={pin.AlarmLinkage.OutputDuration}";

      // The schedule is added only when the standard supports it and the pin has one.
      if (sensorOptionsStandart.DailyScheduleSupported && pin.DailySchedule != null)
        DailyScheduleHelper.FillSetRequest(pin.DailySchedule, ref requestStr);
    }


    #endregion

  }
}
