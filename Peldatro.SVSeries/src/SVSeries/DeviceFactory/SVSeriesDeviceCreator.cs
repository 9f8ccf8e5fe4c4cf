/*
 * Identifies an SV-series camera and builds its camera object. Unless the caller already gives the
 * SV-series type, both entry points ask the device for its system information over HTTP.
 * ParseResponse turns that reply into SysOptions, and CreateDevice builds the camera from it. The
 * sync and async paths differ only in how the request is sent.
 */
using System;

using Peldatro.Camera;
using Peldatro.SVSeries;
using VideoSource;
using Peldatro.WebSourceView;
using Peldatro.Camera.DeviceFactory;
using System.Threading;
using System.Threading.Tasks;

namespace Peldatro.SVSeries.DeviceFactory;

public class SVSeriesDeviceCreator : BaseDeviceCreator
{
	public override int Priority { get; set; } = 60;

	protected override IAMCamera DoCreateDevice(ConString conString, CancellationToken token = default, string model = null, CamType type = CamType.Unknown, bool createGeneralizedDevice = false)
	{
		SysOptions sysOptions = null;
        // When the caller already gives the SV-series type, no request is made and the camera is
        // built from the given model alone.
        if (type != CamType.Peldatro_SV_SERIES)
        {
            var response = WebSourceView.HttpSource.GetCameraResponse(@"/cgi-bin/admin/admin.cgi?action=get.system.information&format=inf", conString, networkTimeouts, 0, null, token);
            sysOptions = ParseResponse(response);
        }

        return CreateDevice(conString, model, type, sysOptions);
	}

    protected override async Task<IAMCamera> DoCreateDeviceAsync(ConString conString, CancellationToken token = default, string model = null, CamType type = CamType.Unknown, bool createGeneralizedDevice = false)
    {
        SysOptions sysOptions = null;
        if (type != CamType.Peldatro_SV_SERIES)
        {
            // Same query as the sync path, but sent as an absolute http URI built from the
            // connection's HttpHost.
            var response = await WebSourceView.HttpSource.GetResponseAsync(new Uri("http://" + conString.HttpHost + "/cgi-bin/admin/admin.cgi?action=get.system.information&format=inf"), conString, networkTimeouts, null, null, token).ConfigureAwait(false);
            sysOptions = ParseResponse(response);
        }

        return CreateDevice(conString, model, type, sysOptions);
    }

    private Camera CreateDevice(ConString conString, string model, CamType type, SysOptions sysOptions)
    {
        // A non-null sysOptions means the reply had at least one of the three known fields. The
        // model falls back from the reply, to the given model, to an empty string; name and
        // firmware come from the reply even when they are null.
        if (sysOptions != null)
        {
            return new Camera(sysOptions.SysModel ?? model ?? String.Empty)
            {
                conString = conString,
                DeviceName = sysOptions.SysName,
                FirmwareVersion = new SVFirmwareVersion(sysOptions.SysVer),
            };
        }
        else if (type == CamType.Peldatro_SV_SERIES)
        {
            return new Camera(model ?? String.Empty)
            {
                conString = conString
            };
        }
        // Neither the reply nor the given type identifies the device, so no camera is made.
        return null;
    }

    private SysOptions ParseResponse(CameraResponse response)
    {
        // The options object is created when the first field is found, so the result is null only
        // when none of the three keys is present.
        SysOptions sysOptions = null;

        var fieldName = "system_software_version";
        if (response.BodyLines.Contains(fieldName))
        {
            sysOptions = new SysOptions();
            sysOptions.SysVer = response.BodyLines[fieldName].ToString();
        }
        fieldName = "model";
        if (response.BodyLines.Contains(fieldName))
        {
            if (sysOptions == null) sysOptions = new SysOptions();
            sysOptions.SysModel = response.BodyLines[fieldName].ToString();
        }
        fieldName = "system_misc_devicename";
        if (response.BodyLines.Contains(fieldName))
        {
            if (sysOptions == null) sysOptions = new SysOptions();
            // The device name is turned back into bytes with the system default encoding and then
            // decoded again as UTF-8.
            sysOptions.SysName = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.Default.GetBytes(response.BodyLines[fieldName].ToString()));
        }
        return sysOptions;
    }
}
