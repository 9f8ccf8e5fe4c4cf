/*
 * Handles talk audio to the camera, the camera's user accounts, and its RTP multicast parameters.
 * StartOutAudio stops any running talk session, asks RegulateAudioOnState for full duplex, then
 * starts an RTP talk handler whose port and payload type come from the active RTSP source or from
 * the audio settings. Handler errors and captured frames are forwarded to the base camera events.
 * User accounts are read from userinfo.cgi and privacy.cgi. SetUserConfig compares the wanted list
 * with that read-back, updating changed users, adding new ones and removing those no longer
 * listed. RTP parameters are read key by key and written in a single update.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading;
using Peldatro.Camera.TalkHandler;
using Peldatro.SDP;
using Peldatro.Camera;
using Peldatro.WebSourceView;
using VideoSource;
using Peldatro.CameraStream;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.BDSeries
{
    public partial class Camera : BaseCamera, IJointUseElementProvider, ISerializable
    {
        public override ITalkHandler GetTalkHandler()
        {
            // With an RTSP source, its negotiated audio port (when nonzero) and payload type are
            // used. Otherwise the fixed talk port and the payload type of the configured audio
            // format are used.
            int port = BDSeriesConstant.talkPort;
            int payloadType = -1;

            if (cameraSource is RTSPSource)
            {
                if (((RTSPSource)cameraSource).AudioPort != 0)
                    port = ((RTSPSource)cameraSource).AudioPort;

                payloadType = ((RTSPSource)cameraSource).AudioPayloadType;
            }
            else
            {
                payloadType = AudioMedia.GetPayloadType(currentSettings.BDAudioSettings.AudioFormat);
            }

            return new TalkHandlerRTP(conString, port, payloadType);
        }

        public override int StartOutAudio(IFrameProviderFactory frameProviderFactory = null)
        {
            // A running session is stopped first, so only one talk handler exists at a time.
            if (isTalkEnabled || talkHandler != null)
            {
                StopOutAudio();
            }

            // Returns -1, with no handler created, when the camera is not connected or the device
            // cannot be put into talk-capable duplex mode.
            if (status != ConStatus.Connected || !RegulateAudioOnState(true))
            {
                return -1;
            }
            try
            {
                talkHandler = GetTalkHandler();
                talkHandler.SetFrameProviderFactory(frameProviderFactory);
                // Handlers are attached before Start, so errors and frames raised during start-up
                // are delivered.
                talkHandler.AsyncError += talkHandler_AsyncError;
                talkHandler.RawFrameReceived += talkHandler_RawFrameReceived;
                talkHandler.Start(currentSettings.StreamInfo);                
                isTalkEnabled = true;
            }
            catch (TalkInitException)
            {
                // A failed start is cleaned up. A stop error is swallowed so the start error
                // propagates, and a TalkInitException is rethrown unwrapped.
                try { StopOutAudio(); } catch (TalkStopException) { }
                throw;
            }
            catch (Exception e)
            {
                try { StopOutAudio(); } catch (TalkStopException) { }
                throw new TalkInitException(_conString, e, false);
            }


            return 0;
        }

        public override int StopOutAudio()
        {
            if (talkHandler != null)
            {
                try
                {
                    // The talk flag is cleared first, and the handler field is nulled in finally,
                    // so a failing Dispose still leaves the camera without a session. Returns 0
                    // when no session was running.
                    isTalkEnabled = false;
                    talkHandler.AsyncError -= talkHandler_AsyncError;
                    talkHandler.RawFrameReceived -= talkHandler_RawFrameReceived;
                    talkHandler.Dispose();
                }
                catch (Exception e)
                {
                    throw new TalkStopException(_conString, e);
                }
                finally
                {
                    talkHandler = null;
                }
            }

            return 0;
        }

        private void talkHandler_AsyncError(object sender, TalkHandlerErrorEventArgs e)
        {
            // Errors from the handler thread are wrapped with the connection string and reported
            // through the base async-exception event instead of being thrown.
            base.OnAsyncCallException(
                this,
                new ExceptionDescription(
                    "talkHandler_AsyncError",
                    new TalkProcessException(conString, e.Error)));
        }

        private void talkHandler_RawFrameReceived(object sender, TalkHandlerFrameEventArgs e)
        {
            // The bytes go into a new array, so subscribers keep their data even if the handler
            // later reuses its buffer.
            CapturedAudioFrame frame = new CapturedAudioFrame();
            frame.AudioData = new byte[e.Frame.Length];
            Buffer.BlockCopy(e.Frame, 0, frame.AudioData, 0, e.Frame.Length);
            base.OnCapitureAudioFrameRecived(this, frame);
        }

        public override List<UserOptions> GetUserConfig()
        {
            List<UserOptions> fakeConfigResult = new List<UserOptions>();
            try
            {
                // Read users
                CameraResponse userResponse = HttpSource.GetCameraResponse("/cgi-bin/admin/userinfo.cgi?", _conString, NetworkTimeouts);
                // Each user line of userinfo.cgi is read as name:password. Lines without ':' are
                // skipped.
                foreach (string username in userResponse.BodyLines.Keys)
                {
                    string[] parameters = username.Split(':');
                    if (parameters.Length > 1)
                    {
                        UserOptions user = new UserOptions();
                        user.Username = parameters[0];
                        user.Password = parameters[1];
                        fakeConfigResult.Add(user);
                    }
                }

                // Read levels (from privacy config actually)
                CameraResponse privacyResponse = HttpSource.GetCameraResponse("/cgi-bin/admin/privacy.cgi?", _conString, NetworkTimeouts);
                foreach (UserOptions user in fakeConfigResult)
                {
                    foreach (string privacy in privacyResponse.BodyLines.Keys)
                    {
                        // This is the header line of the privacy listing; it names the columns
                        // used below.
                        if (privacy == "Username:Dido:Camset:Talk:Listen")
                            continue;

                        string[] parameters = privacy.Split(':');
                        if (parameters[0] == user.Username)
                        {
                            user.Level = 0;
                            for (int i = 0; i < 3; i++)
                            {
                                // Columns 2, 3 and 4 (Camset, Talk, Listen) are weighted 4, 2 and
                                // 1. For example, "op:1:1:0:1" gives 4 + 0 + 1 = 5. A user without
                                // a privacy line keeps its initial level.
                                user.Level += Convert.ToInt32(parameters[i + 2]) * Convert.ToInt32(Math.Pow(2, 2 - i));
                            }
                        }
                    }
                }
                UserOptions adminToInsert = null;

                // In this device we have special case: admin - is administrator, but we
                // can't setup or get his access rights, so he always should have level 7 (all permissions)
                // and is moved to the top of the list.
                foreach (UserOptions user in fakeConfigResult)
                {
                    // Only the first "admin" or "Admin" entry is forced to level 7 and moved to
                    // the front. Breaking right after Remove stops the loop from enumerating the
                    // list it changed.
                    if (user.Username == "admin" || user.Username == "Admin")
                    {
                        user.Level = 7;
                        adminToInsert = user;
                        fakeConfigResult.Remove(user);
                        break;
                    }
                }
                if (adminToInsert != null)
                    fakeConfigResult.Insert(0, adminToInsert);

                return fakeConfigResult;
            }
            catch (ThreadAbortException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw new CameraParamsReceptionException(_conString, nameof(GetUserConfig), e);
            }
        }

        public override HHERR_CODE SetUserConfig(List<UserOptions> opt)
        {
            // Current accounts are read first; a read failure throws before any change is made.
            List<UserOptions> dbByCamera = GetUserConfig();
            HttpWebRequest search = null;
            for (int i = 0; i < opt.Count; i++)
            {
                string req = "/cgi-bin/admin/pwdgrp.cgi?";
                bool found = false;
                for (int j = 0; j < dbByCamera.Count; j++)
                {
                    if (dbByCamera[j].Username == opt[i].Username)
                    {
                        found = true;
                        // An account is updated only when its password or level differs. The group
                        // suffix is added only when the level changed, so a password-only change
                        // leaves the groups as they are.
                        if (dbByCamera[j].Password != opt[i].Password || dbByCamera[j].Level != opt[i].Level)
                        {
                            req += "action=update&user=" + Uri.EscapeDataString(opt[i].Username ?? string.Empty) + "&pwd=" + Uri.EscapeDataString(opt[i].Password ?? string.Empty);
                            if (dbByCamera[j].Level != opt[i].Level)
                            {
                                req += GetUserLevelStringFromInt(opt[i].Level);
                            }
                            try
                            {
                                // Updates go over a raw socket to the full http URL, while add and
                                // remove go through GetCameraResponse. A failure throws, and users
                                // later in the list are not processed.
                                string body = HttpSource.SendRequestOverSocket("http://" + conString.HttpHost + req, _conString, NetworkTimeouts, false);
                            }
                            catch (ThreadAbortException)
                            {
                            }
                            catch (CameraErrorResponseException e)
                            {
                                throw new CameraParamsSetException(conString, nameof(SetUserConfig), e);
                            }
                            catch (Exception e)
                            {
                                throw new CameraParamsSetException(conString, nameof(SetUserConfig), e);
                            }
                            finally
                            {
                                if (search != null)
                                {
                                    search.Abort();
                                }
                            }
                        }
                    }
                }
                try
                {
                    // A name not found on the device is added with its password and level groups.
                    if (!found)
                    {
                        req += "action=add&user=" + Uri.EscapeDataString(opt[i].Username ?? string.Empty) + "&pwd=" + Uri.EscapeDataString(opt[i].Password ?? string.Empty) + GetUserLevelStringFromInt(opt[i].Level);
                        CameraResponse response = HttpSource.GetCameraResponse(req, _conString, NetworkTimeouts);
                    }
                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception e)
                {
                    throw new CameraParamsSetException(conString, nameof(SetUserConfig), e);
                }
                finally
                {
                    if (search != null)
                    {
                        search.Abort();
                    }
                }
            }

            // Every device account whose name is absent from the wanted list is removed.
            for (int i = 0; i < dbByCamera.Count; i++)
            {
                bool need_to_delete = true;
                for (int j = 0; j < opt.Count; j++)
                {
                    if (dbByCamera[i].Username == opt[j].Username)
                    {
                        need_to_delete = false;
                        break;
                    }
                }
                if (need_to_delete)
                {
                    try
                    {
                        CameraResponse response = HttpSource.GetCameraResponse("/cgi-bin/admin/pwdgrp.cgi?action=remove&user=" + Uri.EscapeDataString(dbByCamera[i].Username), _conString, NetworkTimeouts);
                    }
                    catch (ThreadAbortException)
                    {
                    }
                    catch (Exception e)
                    {
                        throw new CameraParamsSetException(conString, nameof(SetUserConfig), e);
                    }
                    finally
                    {
                        if (search != null)
                        {
                            search.Abort();
                        }
                    }
                }
            }
            return HHERR_CODE.HHERR_NOERROR;
        }

        private string GetUserLevelStringFromInt(int level)
        {
            // Builds the group suffix from bits 4, 2 and 1. For example, level 5 gives
            // "&sgrp=dido:camctrl:listen" and level 0 gives "&sgrp=dido", because the trailing ':'
            // is always cut.
            string str = "&sgrp=dido:";
            if ((level & 4) > 0) str += "camctrl:";
            if ((level & 2) > 0) str += "talk:";
            if ((level & 1) > 0) str += "listen:";
            if (str.LastIndexOf(':') > 0) str = str.Remove(str.LastIndexOf(':'));
            return str;
        }

        public RTPOptions GetRTPConfig()
        {
            string failedToGet = "";
            try
            {
                // One request lists the RTP group and the RTSP port. A missing key leaves that
                // field at its default.
                CameraResponse search = HttpSource.GetCameraResponse("/cgi-bin/admin/param.cgi?action=list&group=Network.RTP.R0&group=Network.RTSP.Port", _conString, NetworkTimeouts);
                RTPOptions result = new RTPOptions();
                if (search.BodyLines.ContainsKey("root.network.rtp.r0.videoaddress"))
                {
                    result.VideoIP = (String)search.BodyLines["root.network.rtp.r0.videoaddress"];
                }
                else
                {
                    // Builds a comma-separated list of missing field names; for example, missing
                    // AudioPort and TTL gives "AudioPort, TTL".
                    failedToGet = (failedToGet.Length == 0) ? "" : failedToGet + ", ";
                    failedToGet += nameof(result.VideoIP);
                }

                if (search.BodyLines.ContainsKey("root.network.rtp.r0.mpegvideoport"))
                {
                    // A value that is not numeric or is outside the 16-bit range throws and is
                    // reported as a reception error for the whole call.
                    result.MpegPort = Convert.ToUInt16((String)search.BodyLines["root.network.rtp.r0.mpegvideoport"]);
                }
                else
                {
                    failedToGet = (failedToGet.Length == 0) ? "" : failedToGet + ", ";
                    failedToGet += nameof(result.MpegPort);
                }

                if (search.BodyLines.ContainsKey("root.network.rtp.r0.h264videoport"))
                {
                    result.H264Port = Convert.ToUInt16((String)search.BodyLines["root.network.rtp.r0.h264videoport"]);
                }
                else
                {
                    failedToGet = (failedToGet.Length == 0) ? "" : failedToGet + ", ";
                    failedToGet += nameof(result.H264Port);
                }

                if (search.BodyLines.ContainsKey("root.network.rtp.r0.h264videoport2"))
                {
                    result.H264Port2 = Convert.ToUInt16((String)search.BodyLines["root.network.rtp.r0.h264videoport2"]);
                }
                else
                {
                    failedToGet = (failedToGet.Length == 0) ? "" : failedToGet + ", ";
                    failedToGet += nameof(result.H264Port2);
                }

                if (search.BodyLines.ContainsKey("root.network.rtp.r0.mjpegvideoport"))
                {
                    result.MjpegPort = Convert.ToUInt16((String)search.BodyLines["root.network.rtp.r0.mjpegvideoport"]);
                }
                else
                {
                    failedToGet = (failedToGet.Length == 0) ? "" : failedToGet + ", ";
                    failedToGet += nameof(result.MjpegPort);
                }

                if (search.BodyLines.ContainsKey("root.network.rtp.r0.audioaddress"))
                {
                    result.AudioIP = (String)search.BodyLines["root.network.rtp.r0.audioaddress"];
                }
                else
                {
                    failedToGet = (failedToGet.Length == 0) ? "" : failedToGet + ", ";
                    failedToGet += nameof(result.AudioIP);
                }

                if (search.BodyLines.ContainsKey("root.network.rtp.r0.audioport"))
                {
                    result.AudioPort = Convert.ToUInt16((String)search.BodyLines["root.network.rtp.r0.audioport"]);
                }
                else
                {
                    failedToGet = (failedToGet.Length == 0) ? "" : failedToGet + ", ";
                    failedToGet += nameof(result.AudioPort);
                }

                if (search.BodyLines.ContainsKey("root.network.rtp.r0.ttl"))
                {
                    result.TTL = Convert.ToUInt16((String)search.BodyLines["root.network.rtp.r0.ttl"]);
                }
                else
                {
                    failedToGet = (failedToGet.Length == 0) ? "" : failedToGet + ", ";
                    failedToGet += nameof(result.TTL);
                }

                return result;
            }
            catch (ThreadAbortException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw new CameraParamsReceptionException(_conString, nameof(GetRTPConfig), e);
            }
        }

        public HHERR_CODE SetRTPConfig(RTPOptions options)
        {
            try
            {
                // All eight RTP fields are sent in one update whether or not they changed. Success
                // returns no error, and a thread abort is swallowed.
                CameraResponse search = HttpSource.GetCameraResponse(
                    "/cgi-bin/admin/param.cgi?action=update" +
                    "&Network.RTP.R0.VideoAddress=" + options.VideoIP +
                    "&Network.RTP.R0.MpegVideoPort=" + options.MpegPort.ToString() +
                    "&Network.RTP.R0.H264VideoPort=" + options.H264Port.ToString() +
                    "&Network.RTP.R0.H264VideoPort2=" + options.H264Port2.ToString() +
                    "&Network.RTP.R0.MjpegVideoPort=" + options.MjpegPort.ToString() +
                    "&Network.RTP.R0.AudioAddress=" + options.AudioIP +
                    "&Network.RTP.R0.AudioPort=" + options.AudioPort.ToString() +
                    "&Network.RTP.R0.TTL=" + options.TTL, _conString, NetworkTimeouts);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraParamsSetException(conString, nameof(SetRTPConfig), e);
            }
            return HHERR_CODE.HHERR_NOERROR;
        }
    }
}
