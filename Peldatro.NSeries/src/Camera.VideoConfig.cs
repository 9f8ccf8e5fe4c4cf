/*
 * Reads frame-rate and resolution values from a camera parameter response into
 * NSeriesVideoOptions, and turns edited options into an HTTP parameter update for the camera.
 * SetVideoConfig builds a query string of changed values through VideoParamsStringNormal or
 * VideoParamsStringMegapixel and sends it to /cgi-bin/admin/param. It then decides whether to
 * raise a settings-changed event, reconnect or reboot, and copies the new options into
 * curVideoOptions. Both the fill methods and the builders compare against curVideoOptions and
 * share the NeedReconnect flag, so curVideoOptions must hold the camera's current state before
 * SetVideoConfig runs. ExtractSystemConfig copies firmware version and build date into SysOptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Net;
using AudioVideoFormats = Peldatro.AudioVideoFormats;
using AvFormats = Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.CameraStream;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.AudioVideoFormats;
using Peldatro.WebSourceView;
using VideoSource;

using System.Runtime.Serialization;


namespace Peldatro.NSeries
{
    public partial class Camera : BaseCamera, ISerializable
    {
        #region private methods
        /// <summary>
        /// Returns false when a frame-rate key required for this camera subtype is missing from the
        /// response. In the per-profile branch the result stays true.
        /// </summary>
        bool FillFps(CameraResponse response, NSeriesVideoOptions videoOptions)
        {
            bool _result = true;

            // Cameras in the N37210 group report one frame rate per stream profile. The four codec
            // lists get the same value at each index, so index i in any of them describes profile
            // i.
            if (IsN37210Group)
            {
                videoOptions.FrameRate_H264_Profiles.Clear();
                videoOptions.FrameRate_MJPEG_Profiles.Clear();
                videoOptions.FrameRate_MPEG4_Profiles.Clear();
                videoOptions.FrameRate_G3PP_Profiles.Clear();

                // Keys are read in AvaliableKeys order, and the loop stops at the first missing
                // key, so profiles after a gap are not read. For example, if only i1 and i2 exist
                // out of keys 1,2,3, each list ends up with two values before ResizeUp runs.
                foreach (var key in AvaliableKeys)
                {
                    string valueKey = "root.streamprofile.i" + key + ".video.fps";

                    if (!response.BodyLines.ContainsKey(valueKey))
                        break;

                    // Convert.ToInt32 throws on a non-numeric value, and the exception reaches the
                    // caller of FillFps.
                    int val = Convert.ToInt32(response.BodyLines[valueKey]);

                    videoOptions.FrameRate_H264_Profiles.Add(val);
                    videoOptions.FrameRate_MJPEG_Profiles.Add(val);
                    videoOptions.FrameRate_MPEG4_Profiles.Add(val);
                    videoOptions.FrameRate_G3PP_Profiles.Add(val);

                    _result = true;
                }

                // ResizeUp receives the number of profile names and a zero default, so the
                // frame-rate lists are tied to the profile-name count rather than to how many keys
                // were found.
                var nCount = videoOptions.ProfileNames.Count;

                ResizeUp(videoOptions.FrameRate_H264_Profiles, nCount, 0f);
                ResizeUp(videoOptions.FrameRate_MJPEG_Profiles, nCount, 0f);
                ResizeUp(videoOptions.FrameRate_MPEG4_Profiles, nCount, 0f);
                ResizeUp(videoOptions.FrameRate_G3PP_Profiles, nCount, 0f);
            }
            else
            {
                // The other cameras use one image source per codec: i0 for H.264, i1 for MPEG-4,
                // i2 for MJPEG and i3 for 3GPP. A missing H.264 or 3GPP entry is a failure only
                // for megapixel cameras.
                if (response.BodyLines.ContainsKey("root.image.i0.fps"))
                {
                    videoOptions.FrameRate_H264 = Convert.ToInt32(response.BodyLines["root.image.i0.fps"]);
                }
                else if (cameraSubtype == CameraSubtype.Megapixel)
                    _result = false;

                // If the per-codec source i1 is absent, the MPEG-4 rate is taken from the older
                // i0.mpeg4 key. Missing both marks failure for every subtype.
                if (response.BodyLines.ContainsKey("root.image.i1.fps"))
                {
                    videoOptions.FrameRate_MPEG4 = Convert.ToInt32(response.BodyLines["root.image.i1.fps"]);
                }
                else if (response.BodyLines.ContainsKey("root.image.i0.mpeg4.fps"))
                {
                    videoOptions.FrameRate_MPEG4 = Convert.ToInt32(response.BodyLines["root.image.i0.mpeg4.fps"]);
                }
                else _result = false;

                if (response.BodyLines.ContainsKey("root.image.i2.fps"))
                {
                    videoOptions.FrameRate_MJPEG = Convert.ToInt32(response.BodyLines["root.image.i2.fps"]);
                }
                else if (response.BodyLines.ContainsKey("root.image.i0.mjpeg.fps"))
                {
                    videoOptions.FrameRate_MJPEG = Convert.ToInt32(response.BodyLines["root.image.i0.mjpeg.fps"]);
                }
                else _result = false;

                if (response.BodyLines.ContainsKey("root.image.i3.fps"))
                {
                    videoOptions.FrameRate_G3PP = Convert.ToInt32(response.BodyLines["root.image.i3.fps"]);
                }
                else if (cameraSubtype == CameraSubtype.Megapixel)
                    _result = false;

                // The generic FrameRate follows the format in curVideoOptions, not in
                // videoOptions. For any other format, FrameRate is left unchanged.
                switch (curVideoOptions.VideoFormat)
                {
                    case AudioVideoFormats.StreamFormat.H264:
                        videoOptions.FrameRate = videoOptions.FrameRate_H264;
                        break;

                    case AudioVideoFormats.StreamFormat.MPEG4:
                        videoOptions.FrameRate = videoOptions.FrameRate_MPEG4;
                        break;

                    case AudioVideoFormats.StreamFormat.MJPEG:
                        videoOptions.FrameRate = videoOptions.FrameRate_MJPEG;
                        break;

                    case AudioVideoFormats.StreamFormat.G3PP:
                        videoOptions.FrameRate = videoOptions.FrameRate_G3PP;
                        break;
                }
            }

            return _result;
        }

        /// <summary>
        /// Resolution counterpart of FillFps with the same key layout and early stop, but it
        /// reports no success flag. A missing key simply leaves the earlier value in place.
        /// </summary>
        void FillResolution(CameraResponse response, NSeriesVideoOptions videoOptions)
        {
            if (IsN37210Group)
            {
                videoOptions.Resolution_Profiles.Clear();
                videoOptions.ResolutionRepresentation_H264_Profiles.Clear();
                videoOptions.ResolutionRepresentation_MPEG4_Profiles.Clear();
                videoOptions.ResolutionRepresentation_G3PP_Profiles.Clear();
                videoOptions.ResolutionRepresentation_MJPEG_Profiles.Clear();

                foreach (var vKey in AvaliableKeys)
                {
                    string key = "root.streamprofile.i" + vKey + ".video.resolution";

                    if (!response.BodyLines.ContainsKey(key))
                        break;

                    // Each profile's resolution is kept both as a VideoResolution built from the
                    // string and as the raw string in every codec list.
                    string value = (string)response.BodyLines[key];
                    videoOptions.Resolution_Profiles.Add(new AudioVideoFormats.VideoResolution(value));

                    videoOptions.ResolutionRepresentation_H264_Profiles.Add(value);
                    videoOptions.ResolutionRepresentation_MPEG4_Profiles.Add(value);
                    videoOptions.ResolutionRepresentation_G3PP_Profiles.Add(value);
                    videoOptions.ResolutionRepresentation_MJPEG_Profiles.Add(value);
                }
                var nCount = videoOptions.ProfileNames.Count;

                // The lists are sized against the profile-name count, with an empty
                // VideoResolution or an empty string as the default.
                ResizeUp(videoOptions.Resolution_Profiles, nCount, new AudioVideoFormats.VideoResolution());
                ResizeUp(videoOptions.ResolutionRepresentation_H264_Profiles, nCount, "");
                ResizeUp(videoOptions.ResolutionRepresentation_MPEG4_Profiles, nCount, "");
                ResizeUp(videoOptions.ResolutionRepresentation_G3PP_Profiles, nCount, "");
                ResizeUp(videoOptions.ResolutionRepresentation_MJPEG_Profiles, nCount, "");
            }
            else
            {
                // H.264 has only the i0 source key and no fallback key.
                if (response.BodyLines.ContainsKey("root.image.i0.resolution"))
                {
                    videoOptions.ResolutionRepresentation_H264 = (string)response.BodyLines["root.image.i0.resolution"];
                }

                if (response.BodyLines.ContainsKey("root.image.i1.resolution"))
                {
                    videoOptions.ResolutionRepresentation_MPEG4 = (string)response.BodyLines["root.image.i1.resolution"];
                }
                else if (response.BodyLines.ContainsKey("root.image.i0.mpeg4.resolution"))
                {
                    videoOptions.ResolutionRepresentation_MPEG4 = (string)response.BodyLines["root.image.i0.mpeg4.resolution"];
                }

                if (response.BodyLines.ContainsKey("root.image.i2.resolution"))
                {
                    videoOptions.ResolutionRepresentation_MJPEG = (string)response.BodyLines["root.image.i2.resolution"];
                }
                else if (response.BodyLines.ContainsKey("root.image.i0.mjpeg.resolution"))
                {
                    videoOptions.ResolutionRepresentation_MJPEG = (string)response.BodyLines["root.image.i0.mjpeg.resolution"];
                }

                if (response.BodyLines.ContainsKey("root.image.i3.resolution"))
                {
                    videoOptions.ResolutionRepresentation_G3PP = (string)response.BodyLines["root.image.i3.resolution"];
                }
            }

            // This selection runs for both branches. In the per-profile branch the scalar
            // per-codec fields were not set above, so it copies whatever they already held.
            if (curVideoOptions.VideoFormat == AudioVideoFormats.StreamFormat.H264)
            {
                videoOptions.ResolutionRepresentation = videoOptions.ResolutionRepresentation_H264;
            }
            else if (curVideoOptions.VideoFormat == AudioVideoFormats.StreamFormat.MPEG4)
            {
                videoOptions.ResolutionRepresentation = videoOptions.ResolutionRepresentation_MPEG4;
            }
            else if (curVideoOptions.VideoFormat == AudioVideoFormats.StreamFormat.MJPEG)
            {
                videoOptions.ResolutionRepresentation = videoOptions.ResolutionRepresentation_MJPEG;
            }
            else if (curVideoOptions.VideoFormat == AudioVideoFormats.StreamFormat.G3PP)
            {
                videoOptions.ResolutionRepresentation = videoOptions.ResolutionRepresentation_G3PP;
            }
        }

        /// <summary>
        /// Sends only the differences between opt and curVideoOptions, and returns NOT_EXIST when
        /// any step throws. The cast to NSeriesVideoOptions sits outside the try, so any other
        /// IAMVideoOptions type throws to the caller.
        /// </summary>
        public override HHERR_CODE SetVideoConfig(IAMVideoOptions opt)
        {
            NSeriesVideoOptions options = (NSeriesVideoOptions)opt;
            HHERR_CODE rc = HHERR_CODE.HHERR_NOERROR;
            bool bAudioChanged = false;
            bool bAudioFormatChanged = false;

            HttpWebRequest[] requests = null;
            try
            {
                var needUpdate = false;
                string postData = "";

                // Only the Normal subtype uses VideoParamsStringNormal; every other subtype goes
                // through VideoParamsStringMegapixel.
                if (cameraSubtype == CameraSubtype.Normal)
                    postData = VideoParamsStringNormal(options);
                else
                    postData = VideoParamsStringMegapixel(options);

                // The RTSP viewer protection for each stream (R0 to R3) is sent only when the
                // current value is known (non-null) and differs. A null new value compares as not
                // true and is sent as anonymous.
                if (curVideoOptions.ViewAuth_H264 != null && options.ViewAuth_H264 != curVideoOptions.ViewAuth_H264)
                    postData = postData + "&General.Network.RTSP.R0.ProtViewer=" + (options.ViewAuth_H264 == true ? "password" : "anonymous");

                if (curVideoOptions.ViewAuth_MPEG4 != null && options.ViewAuth_MPEG4 != curVideoOptions.ViewAuth_MPEG4)
                    postData = postData + "&General.Network.RTSP.R1.ProtViewer=" + (options.ViewAuth_MPEG4 == true ? "password" : "anonymous");

                if (curVideoOptions.ViewAuth_MJPEG != null && options.ViewAuth_MJPEG != curVideoOptions.ViewAuth_MJPEG)
                    postData = postData + "&General.Network.RTSP.R2.ProtViewer=" + (options.ViewAuth_MJPEG == true ? "password" : "anonymous");

                if (curVideoOptions.ViewAuth_G3PP != null && options.ViewAuth_G3PP != curVideoOptions.ViewAuth_G3PP)
                    postData = postData + "&General.Network.RTSP.R3.ProtViewer=" + (options.ViewAuth_G3PP == true ? "password" : "anonymous");


                // Each builder entry starts with '&', so entries can be appended directly after
                // action=update. For example, "&Image.I0.MJPEG.FPS=15" yields
                // ".../param?action=update&Image.I0.MJPEG.FPS=15". Nothing is sent when nothing
                // changed.
                if (postData.Length > 0)
                {
                    // The port is written into the URL only when it is set and is not the HTTP
                    // default of 80.
                    var portStr = conString.port > 0 && conString.port != 80 ? ":" + conString.port : "";
                    requests = HttpSource.GetWebRequestUseCredentionals("http://" + string.Format("{0}{1}/cgi-bin/admin/param?action=update{2}", conString.ip, portStr, postData), conString, 256, NetworkTimeouts);
                    GetResponse(requests, true);

                    // After the update the thread waits before continuing: 1 s for the N37210 and
                    // N13102 groups, and 3 s for N35110. If a camera matched both checks, the 3 s
                    // value would win.
                    int delay = 0;
                    if (IsN37210Group || IsN13102Group)
                        delay = 1000;
                    if (IsN35110Group)
                        delay = 3000;
                    if (delay != 0)
                        Thread.Sleep(delay);
                }

                // A change of resolution, RTSP use, video format or transport changes the stream
                // itself, so the stored connection parameters are updated and a reconnect is
                // requested. A transport change is ignored while the current protocol is
                // NET_PROTOCOL_UNSUPPORTED.
                if (options.ResolutionRepresentation != curVideoOptions.ResolutionRepresentation || options.RtspEnabled != isRTSPUsed || options.VideoFormat != curVideoOptions.VideoFormat || (options.TransportProtocolType != curVideoOptions.TransportProtocolType && curVideoOptions.TransportProtocolType != NET_PROTOCOL_TYPE.NET_PROTOCOL_UNSUPPORTED))
                {
                    if (cameraTypeSpecificParameters == null)
                        cameraTypeSpecificParameters = new CameraTypeSpecificParameters();

                    cameraTypeSpecificParameters.videoFormat = options.VideoFormat;
                    // This also updates the camera's own isRTSPUsed field, which the comparison
                    // above reads.
                    cameraTypeSpecificParameters.isRTSPUsed = isRTSPUsed = options.RtspEnabled;
                    cameraTypeSpecificParameters.transportProtocolType = options.TransportProtocolType;
                    Protocol = options.TransportProtocolType;
                    NeedReconnect = true;
                    needUpdate = true;
                }

                // On N6603 cameras a frame-rate change alone also forces a reconnect.
                if (IsN6603Group)
                {
                    if (curVideoOptions.FrameRate != options.FrameRate)
                    {
                        NeedReconnect = true;
                        needUpdate = true;
                    }
                }

                // bAudioChanged is set only when the audio format and the video format change
                // together. It is used only for the N35110 reboot rule below.
                if (curVideoOptions.AudioFormat != options.AudioFormat && curVideoOptions.VideoFormat != options.VideoFormat)
                {
                    bAudioChanged = true;
                }

                if (options.AudioFormat != curVideoOptions.AudioFormat)
                {
                    bAudioFormatChanged = true;

                    // A running talk session is restarted so it picks up the new audio format. It
                    // is given this.StreamInfo before curVideoOptions is overwritten below.
                    if (talkHandler != null && talkHandler.Started)
                    {
                        talkHandler.Stop();
                        talkHandler.Start(this.StreamInfo);
                    }

                    needUpdate = true;
                    NeedReconnect = true;
                }

                // CopyTo overwrites the whole current state, so StreamInfo and ProfileIndex are
                // saved first. ProfileIndex is always restored.
                var tmpStreamInfo = curVideoOptions.StreamInfo;
                var tmpProfileIndex = curVideoOptions.ProfileIndex;
                options.CopyTo(ref curVideoOptions);
                curVideoOptions.ProfileIndex = tmpProfileIndex;

                // The event receives curVideoOptions after the copy, so listeners see the new
                // values.
                if (needUpdate)
                    SendCameraSettingsChanged(curVideoOptions);

                // NeedReconnect is never cleared here, so a true value set by
                // VideoParamsStringNormal or left from earlier also skips this branch. Without a
                // reconnect, the old stream info is kept, given the new frame rate, and has its
                // counters reset.
                if (!NeedReconnect)
                {
                    curVideoOptions.StreamInfo = tmpStreamInfo;
                    curVideoOptions.StreamInfo.Fps = options.FrameRate;
                    curVideoOptions.StreamInfo.InitCounts();
                }

                // A reboot is requested by the NeedReboot flag, by an audio format change on
                // N13100 cameras, or by the combined audio and video change on N35110 cameras.
                if (NeedReboot || (IsN13100Group && bAudioFormatChanged) || (IsN35110Group && bAudioChanged))
                    Reboot(RebootInterval, ConnectInterval, true, true);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                // Any other failure, including a failed request or reboot, is published with the
                // connection details and reported as NOT_EXIST.
                ExceptionManager.Publish(new CameraParamsSetException(conString, "VideoParams", e));
                rc = HHERR_CODE.NOT_EXIST;
            }
            finally
            {
                // The requests are aborted on every path, including success, which releases their
                // connections.
                if (requests != null)
                    foreach (var req in requests)
                        req.Abort();
            }
            return rc;
        }

        /// <summary>
        /// sysOptions is passed by ref so a null argument is replaced by a new SysOptions. Missing
        /// keys leave the previous values untouched.
        /// </summary>
        void ExtractSystemConfig(CameraResponse response, ref SysOptions sysOptions)
        {
            if (sysOptions == null)
                sysOptions = new SysOptions();

            if (response.BodyLines.ContainsKey("root.properties.firmware.version"))
                sysOptions.SysVer = (string)response.BodyLines["root.properties.firmware.version"];

            if (response.BodyLines.ContainsKey("root.properties.firmware.builddate"))
                sysOptions.SysBuildDate = (string)response.BodyLines["root.properties.firmware.builddate"];
        }

        /// <summary>
        /// Builds the update query for Normal cameras. Each parameter is appended only when it
        /// differs from curVideoOptions. An empty string means no change, and SetVideoConfig then
        /// sends nothing.
        /// </summary>
        string VideoParamsStringNormal(NSeriesVideoOptions options)
        {
            string postData = "";

            // Both compression limits are always written under the MPEG-4 rate-control keys,
            // whatever format is selected.
            if (options.MaxCompression != curVideoOptions.MaxCompression)
                postData = postData + "&Image.I0.MPEG4.RateControl.MaxCompression=" + options.MaxCompression;

            if (options.MinCompression != curVideoOptions.MinCompression)
                postData = postData + "&Image.I0.MPEG4.RateControl.MinCompression=" + options.MinCompression;

            // For the active format the generic fields (Bitrate, RateControl, FrameRate,
            // KeyInterval, ResolutionRepresentation) are sent. For an inactive codec its own
            // suffixed fields are sent instead. Either way each key is written at most once.
            if (options.VideoFormat == AudioVideoFormats.StreamFormat.MPEG4)
            {
                if (options.Bitrate != curVideoOptions.Bitrate)
                    postData = postData + "&Image.I0.MPEG4.RateControl.TargetBitrate=" + options.Bitrate;
            }
            else if (options.Bitrate_string_MPEG4 != curVideoOptions.Bitrate_string_MPEG4)
                postData = postData + "&Image.I0.MPEG4.RateControl.TargetBitrate=" + options.Bitrate_string_MPEG4;

            if (options.VideoFormat == AudioVideoFormats.StreamFormat.MPEG4)
            {
                // The generic rate-control mode is lower-cased before sending. The per-codec
                // string is sent as it is.
                if (options.RateControl != curVideoOptions.RateControl)
                    postData = postData + "&Image.I0.MPEG4.RateControl.Mode=" + options.RateControl.ToLower();
            }
            else if (options.RateControl_MPEG4 != curVideoOptions.RateControl_MPEG4)
                postData = postData + "&Image.I0.MPEG4.RateControl.Mode=" + options.RateControl_MPEG4;

            if (options.VideoFormat == AudioVideoFormats.StreamFormat.MPEG4)
            {
                if (options.FrameRate != curVideoOptions.FrameRate)
                    postData = postData + "&Image.I0.MPEG4.FPS=" + options.FrameRate;
            }
            else if (options.FrameRate_MPEG4 != curVideoOptions.FrameRate_MPEG4)
                postData = postData + "&Image.I0.MPEG4.FPS=" + options.FrameRate_MPEG4;

            if (options.VideoFormat == AudioVideoFormats.StreamFormat.MPEG4)
            {
                if (options.KeyInterval != curVideoOptions.KeyInterval)
                    postData = postData + "&Image.I0.MPEG4.PCount=" + options.KeyInterval;
            }
            else if (options.KeyInterval_MPEG4 != curVideoOptions.KeyInterval_MPEG4)
                postData = postData + "&Image.I0.MPEG4.PCount=" + options.KeyInterval_MPEG4;

            // An MPEG-4 resolution change disconnects the stream at once and sets NeedReconnect.
            // This happens while the query is being built, before the update request is sent.
            if (options.VideoFormat == AudioVideoFormats.StreamFormat.MPEG4)
            {
                if (options.ResolutionRepresentation != curVideoOptions.ResolutionRepresentation)
                {
                    postData = postData + "&Image.I0.MPEG4.Resolution=" + options.ResolutionRepresentation;
                    Disconnect();
                    NeedReconnect = true;
                }
            }
            else if (options.ResolutionRepresentation_MPEG4 != curVideoOptions.ResolutionRepresentation_MPEG4)
            {
                postData = postData + "&Image.I0.MPEG4.Resolution=" + options.ResolutionRepresentation_MPEG4;
                Disconnect();
                NeedReconnect = true;
            }

            // CompressionLevel goes to the MJPEG compression key regardless of the selected
            // format.
            if (options.CompressionLevel != curVideoOptions.CompressionLevel)
                postData = postData + "&Image.I0.MJPEG.Compression=" + options.CompressionLevel;

            // MJPEG uses the same rule as MPEG-4: generic fields when it is the active format,
            // suffixed fields otherwise. Its resolution change does not force a disconnect.
            if (options.VideoFormat == AudioVideoFormats.StreamFormat.MJPEG)
            {
                if (options.Bitrate != curVideoOptions.Bitrate)
                    postData = postData + "&Image.I0.MJPEG.RateControl.TargetBitrate=" + options.Bitrate;
            }
            else if (options.Bitrate_string_MJPEG != curVideoOptions.Bitrate_string_MJPEG)
                postData = postData + "&Image.I0.MJPEG.RateControl.TargetBitrate=" + options.Bitrate_string_MJPEG;

            if (options.VideoFormat == AudioVideoFormats.StreamFormat.MJPEG)
            {
                if (options.RateControl != curVideoOptions.RateControl)
                    postData = postData + "&Image.I0.MJPEG.RateControl.Mode=" + options.RateControl.ToLower();
            }
            else if (options.RateControl_MJPEG != curVideoOptions.RateControl_MJPEG)
                postData = postData + "&Image.I0.MJPEG.RateControl.Mode=" + options.RateControl_MJPEG;

            if (options.VideoFormat == AudioVideoFormats.StreamFormat.MJPEG)
            {
                if (options.FrameRate != curVideoOptions.FrameRate)
                    postData = postData + "&Image.I0.MJPEG.FPS=" + options.FrameRate;
            }
            else if (options.FrameRate_MJPEG != curVideoOptions.FrameRate_MJPEG)
                postData = postData + "&Image.I0.MJPEG.FPS=" + options.FrameRate_MJPEG;

            if (options.VideoFormat == AudioVideoFormats.StreamFormat.MJPEG)
            {
                if (options.ResolutionRepresentation != curVideoOptions.ResolutionRepresentation)
                    postData = postData + "&Image.I0.MJPEG.Resolution=" + options.ResolutionRepresentation;
            }
            else if (options.ResolutionRepresentation_MJPEG != curVideoOptions.ResolutionRepresentation_MJPEG)
                postData = postData + "&Image.I0.MJPEG.Resolution=" + options.ResolutionRepresentation_MJPEG;

            if (options.Flip != curVideoOptions.Flip)
                postData = postData + "&Image.I0.Appearance.Flip=" + options.Flip;

            if (options.Mirror != curVideoOptions.Mirror)
                postData = postData + "&Image.I0.Appearance.Mirror=" + options.Mirror;

            if (options.NightMode != curVideoOptions.NightMode)
                postData = postData + "&Image.I0.Appearance.NightMode=" + options.NightMode;

            if (options.Lighting != curVideoOptions.Lighting)
                postData = postData + "&Image.I0.Appearance.Lighting=" + options.Lighting;

            if (options.WhiteBalance != curVideoOptions.WhiteBalance)
                postData = postData + "&Image.I0.Appearance.WhiteBalance=" + options.WhiteBalance;

            if (options.RtspPort != curVideoOptions.RtspPort)
                postData = postData + "&General.Network.RTSP.Port=" + options.RtspPort;

            // The RTSP enable flag is sent as 1 or 0.
            if (options.RtspEnabled != curVideoOptions.RtspEnabled)
                postData = postData + "&General.Network.RTSP.Enabled=" + (options.RtspEnabled ? "1" : "0");

            // Turning audio on sends the g711 encoding; turning it off sends Off.
            if (options.AudioOn != curVideoOptions.AudioOn)
                postData = postData + "&Audio.AudioSource.A0.AudioEncoding=" + (options.AudioOn ? "g711" : "Off");

            // The IR type is sent only when the current type is known (not -1) and the new value
            // lies between 0 and the largest value in LedIrLightingTypes. The dictionary is then
            // searched by value and its key is sent. For example, a new value of 2 sends the key
            // whose value is 2. A value with no matching entry sends nothing.
            if (curVideoOptions.LedIrLightingType != -1
                && options.LedIrLightingType > -1
                && options.LedIrLightingType <= NSeriesVideoOptions.LedIrLightingTypes.Values.Max()
                && curVideoOptions.LedIrLightingType != options.LedIrLightingType)
                foreach (var ledItem in NSeriesVideoOptions.LedIrLightingTypes)
                    if (ledItem.Value == options.LedIrLightingType)
                    {
                        postData = postData + "&ImageSource.I0.IR.Type=" + ledItem.Key;
                        break;
                    }

            // MaxFPS is optional and is sent only when it has a value that differs from the
            // current one.
            if (options.MaxFPS.HasValue && options.MaxFPS != curVideoOptions.MaxFPS)
                postData = postData + "&Image.I0.MPEG4.RateControl.MaxFPS=" + options.MaxFPS.Value;

            return postData;
        }
        #endregion

    }
}
