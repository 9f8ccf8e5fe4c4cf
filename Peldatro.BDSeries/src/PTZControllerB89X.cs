/*
 * Adapts a generic PTZController for a camera model whose washer settings live in the camera's own
 * Washer parameter group. Preset, tour, button and data calls go straight to the wrapped
 * controller. Washer calls also talk to the camera over HTTP through param.cgi. Reading combines
 * the stored configuration with the camera's list response and returns it only if the camera
 * reports the washer enabled. Creating and saving store the configuration and push the delays to
 * the camera, converted from milliseconds to whole seconds, and deleting removes the stored entry
 * and switches the camera's washer off.
 */
using Peldatro.Camera;
using Peldatro.Log4net.Extensions;
using Peldatro.WebSourceView;
using System;
using System.Collections.Generic;
using System.Data;
using log4net;

namespace Peldatro.BDSeries
{
    public class PTZControllerB89X : IPTZController
    {
        /// <summary>
        /// Full parameter names in the camera's Washer group, used as keys in the update queries
        /// built by SendWasherOptionsToDevice and DellWasherOptions.
        /// </summary>
        public const string EnabledOptions = "Washer.Enabled";
        public const string WasherOnDelayOptions = "Washer.WasherOnDelay";
        public const string WashingDurationOptions = "Washer.WashingDuration";
        public const string WiperOnDelayOptions = "Washer.WiperOnDelay";

        private PTZController ptzController;
        private IAMCamera camera;
        /// <summary>
        /// One fixed instance, returned by GetWasherConfigurationOptions for any camera and passed
        /// to the wrapped controller when a configuration is created.
        /// </summary>
        private WasherConfigurationOptions washerConfigurationOptions = new WasherConfigurationOptions(true, 1, 100, 1, 1, true, 1 * 1000, 5 * 1000, 1 * 1000, 2 * 1000, true, 1 * 1000, 10 * 1000, 1 * 1000, 3 * 1000,
                                                                                                        false, 1, 1, 0, 1, false, 0, 0, 0, 0, true, 1 * 1000, 5 * 1000, 1 * 1000, 2 * 1000, false, 5 * 1000, 5 * 1000, 0, 5 * 1000);
        /// <summary>
        /// The camera given here is the one that SaveWasherOptions and DellWasherOptions update on
        /// the device, while the read and create methods use the camera passed to them.
        /// </summary>
        public PTZControllerB89X(PTZController ptzController, IAMCamera camera)
        {
            this.ptzController = ptzController;
            this.camera = camera;
        }

        public void AutorunTour(IAMCamera cam)
        {
            ptzController.AutorunTour(cam);
        }

        public string CreateWasherActionID(WasherConfiguration washerOptions)
        {
            return ptzController.CreateWasherActionID(washerOptions);
        }

        public List<int> GetAvalibleButtonForCamera(IAMCamera cam)
        {
            return ptzController.GetAvalibleButtonForCamera(cam);
        }

        public void GetData(DataSet inDS, IAMCamera cam)
        {
            ptzController.GetData(inDS, cam);
        }

        public List<PresetDescription> GetPresetNameList(IAMCamera cam)
        {
            return ptzController.GetPresetNameList(cam);
        }

        public List<TourDescription> GetTourNameList(IAMCamera cam)
        {
            return ptzController.GetTourNameList(cam);
        }

        public void GoToDefaultPreset(IAMCamera cam)
        {
            ptzController.GoToDefaultPreset(cam);
        }

        public void GoToPreset(IAMCamera cam, int PresetNum)
        {
            ptzController.GoToPreset(cam, PresetNum);
        }

        public void GoToPresetFromButton(IAMCamera cam, int ButtonNum)
        {
            ptzController.GoToPresetFromButton(cam, ButtonNum);
        }

        public void SetData(DataSet info, IAMCamera cam)
        {
            ptzController.SetData(info, cam);
        }

        public void StartDefaultTour(IAMCamera cam)
        {
            ptzController.StartDefaultTour(cam);
        }

        public void StartTour(IAMCamera cam, int tourNum)
        {
            ptzController.StartTour(cam, tourNum);
        }

        public void StopTour(IAMCamera cam)
        {
            ptzController.StopTour(cam);
        }

        public bool TourIsAvaliable(IAMCamera cam, int NumT)
        {
            return ptzController.TourIsAvaliable(cam, NumT);
        }

        public string WasherTableName
        {
            get { return ptzController.WasherTableName; }
        }

        public WasherConfiguration GetWasherConfiguration(IAMCamera cam)
        {
            // A null camera throws before anything is read or sent.
            if (cam == null)
                throw new ArgumentNullException("cam");

            WasherConfiguration options = ptzController.GetWasherConfiguration(cam);
            // Without a stored configuration, the camera is not queried at all.
            if (options == null)
            {
                return null;
            }

            // The stored WID and NumP are carried into the rebuilt configuration, while the delays
            // come from the camera.
            int wid = options.WID;

            // Lists the camera's Washer group and parses the response body lines. A null parse
            // result, or a washer not enabled on the camera, yields null even when a stored
            // configuration exists.
            B89X3218WasherOptions b89X3218WasherOptions = B89X3218WasherOptions.Parse(HttpSource.GetCameraResponse("/cgi-bin/admin/param.cgi?action=list&group=Washer", cam.conString, cam.NetworkTimeouts).BodyLines);

            if (b89X3218WasherOptions != null && b89X3218WasherOptions.Enabled == B89X3218WasherEnabled.Yes)
            {
                return this.B89X3218WasherOptionsToWasherOptions(wid, b89X3218WasherOptions, options.NumP, cam);
            }
            return null;
        }

        public void DellWasherOptions(WasherConfiguration opt)
        {
            if (opt == null)
                throw new ArgumentNullException("opt");

            // The stored entry is removed first, then the camera's Washer.Enabled is set to no.
            ptzController.DellWasherOptions(opt);

            HttpSource.GetCameraResponse(String.Format("/cgi-bin/admin/param.cgi?action=update&{0}=no", EnabledOptions), camera.conString, camera.NetworkTimeouts);
        }

        public WasherConfiguration CreateNewWasherOptions(IAMCamera cam)
        {
            // the defaults of washerConfigurationOptions: the camera takes whole seconds
            return this.CreateNewWasherOptions(cam, 1, 2000, 3000, 1, 0, 2000, 5000);
        }

        /// <summary>
        /// The delay and duration arguments are in milliseconds. Only WasherDelay, WasherDuration
        /// and BrushDelay reach the camera; the rest go only into the stored configuration.
        /// </summary>
        public WasherConfiguration CreateNewWasherOptions(IAMCamera cam, int NumP, int WasherDelay, int WasherDuration, int WasherQuanto, int WasherInterval, int BrushDelay, int BrushDuration)
        {
            if (cam == null)
                throw new ArgumentNullException("cam");

            // The camera is updated before the configuration is stored, always with Enabled set to
            // yes.
            SendWasherOptionsToDevice(cam, B89X3218WasherEnabled.Yes, WasherDelay, WasherDuration, BrushDelay);

            return ptzController.CreateNewWasherOptions(cam, NumP, WasherDelay, WasherDuration, WasherQuanto, WasherInterval, BrushDelay, BrushDuration, GetWasherConfigurationOptions(cam));
        }

        public void SaveWasherOptions(WasherConfiguration opt)
        {
            if (opt == null)
                throw new ArgumentNullException("opt");

            ptzController.SaveWasherOptions(opt);
            // The stored copy is written first, then the camera receives the new delays.
            SendWasherOptionsToDevice(camera, B89X3218WasherEnabled.Yes, opt.WasherDelay, opt.WasherDuration, opt.BrushDelay);
        }

        public WasherConfigurationOptions GetWasherConfigurationOptions(IAMCamera cam)
        {
            return washerConfigurationOptions;
        }

        private WasherConfiguration B89X3218WasherOptionsToWasherOptions(int wid, B89X3218WasherOptions b89X3218WasherOptions, int numP, IAMCamera cam)
        {
            // Camera values are whole seconds, so each is multiplied by 1000: a WashingDuration of
            // 3 becomes 3000 ms. Quanto, interval and brush duration have no camera counterpart
            // and are fixed at 1, 0 and 0. The MAC is formatted with dashes, and the channel comes
            // from the connection string.
            return new WasherConfiguration(
                wid,
                numP,
                b89X3218WasherOptions.WasherOnDelay * 1000,  // WasherDelay
                b89X3218WasherOptions.WashingDuration * 1000, // WasherDuration 
                1,
                0,
                b89X3218WasherOptions.WiperOnDelay * 1000, // BrushDelay
                0, //brushDuration
                MACAddress.MacAddressToString(cam.MacAddress, "-"),
                (int)cam.conString.channel);
        }

        /// <summary>
        /// Maps to the yes/no words used in the param.cgi update query, and any other enum value
        /// throws.
        /// </summary>
        private string B89X3218WasherOptionsEnabledToRequestString(B89X3218WasherEnabled enabled)
        {
            switch (enabled)
            {
                case B89X3218WasherEnabled.Yes:
                    return "yes";
                case B89X3218WasherEnabled.No:
                    return "no";
            }
            throw new EnumValueIsUnexpectedException<B89X3218WasherEnabled>(enabled);
        }

        /// <summary>
        /// The same mapping, but to 1 and 0 instead of yes and no.
        /// </summary>
        private string B89X3218WasherOptionsEnabledToRequestStringNoAPI(B89X3218WasherEnabled enabled)
        {
            switch (enabled)
            {
                case B89X3218WasherEnabled.Yes:
                    return "1";
                case B89X3218WasherEnabled.No:
                    return "0";
            }
            throw new EnumValueIsUnexpectedException<B89X3218WasherEnabled>(enabled);
        }

        private void SendWasherOptionsToDevice(IAMCamera cam, B89X3218WasherEnabled Enabled, int WasherOnDelay, int WashingDuration, int WiperOnDelay)
        {
            // Integer division truncates to whole seconds, so delays of 2000, 3500 and 999 ms are
            // sent as 2, 3 and 0. With the defaults, the query reads
            // Washer.Enabled=yes&Washer.WasherOnDelay=2&Washer.WashingDuration=3&Washer.WiperOnDelay=2.
            HttpSource.GetCameraResponse(String.Format("/cgi-bin/admin/param.cgi?action=update&{0}={1}&{2}={3}&{4}={5}&{6}={7}",
                                                        EnabledOptions, B89X3218WasherOptionsEnabledToRequestString(Enabled),
                                                        WasherOnDelayOptions, WasherOnDelay / 1000,
                                                        WashingDurationOptions, WashingDuration / 1000,
                                                        WiperOnDelayOptions, WiperOnDelay / 1000
                                                      ),
                                         cam.conString, cam.NetworkTimeouts);
        }

        /// <summary>
        /// Holds one parsed washer option set in a settable property.
        /// </summary>
        class OptionsCache
        {
            public B89X3218WasherOptions Options { get; set; }

            public OptionsCache(B89X3218WasherOptions options)
            {
                Options = options;
            }
        }
    }
}
