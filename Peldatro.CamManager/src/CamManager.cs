/*
 * Maps camera model strings to a series type and builds the matching IAMCamera object for that
 * series. GetCamTypeByModel turns a model into a VideoSource.CamType. Either CreateCam overload
 * then constructs the device, from a connection string plus model or from a discovered DeviceInfo.
 * Series built into referenced assemblies are created with new, while ATSeries, SM_Series and
 * RKSeries devices are found at run time by scanning plugin assemblies through TypeLoader and are
 * created by reflection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using log4net;
using Peldatro.ApplicationEnviroment;
using Peldatro.BDSeries;
using Peldatro.BSeries;
using Peldatro.NSeries;
using Peldatro.NetworkDeviceInfo;
using Peldatro.Camera;
using Peldatro.NVR;
using VideoSource;
using System.Reflection;

namespace Peldatro.CamManager
{
    public class CamManager
    {
        /// <summary>
        /// Off by default. When set to true, CreateCam reuses a joint-use element from
        /// CamConnectionPool for EPTZ-capable BDSeries cameras; being static, the setting affects
        /// every later creation in the process.
        /// </summary>
        public static bool UseEptzJointElementCacheForBD { get; set; } = false;

        public static List<DeviceInfo> LastFoundDevices { get; set; }
        public static ConString LastManualAddedCameraConString { get; set; }
        /// <summary>
        /// TypeLoader receives this logger, so plugin-loading messages are reported under this
        /// class's name.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Tests the model against each series in a fixed order and returns the first match, or
        /// CamType.Unknown when no test accepts it. If two series accept the same model, the
        /// earlier check wins, so reordering these lines can change results. ATSeries, SM_Series
        /// and RKSeries are never returned here.
        /// </summary>
        public static VideoSource.CamType GetCamTypeByModel(string model)
        {
            VideoSource.CamType res = VideoSource.CamType.Unknown;
            if (Peldatro.BDSeries.Camera.IsBDSeriesModel(model)) res = VideoSource.CamType.BDSeries;
            else if (BCamModels.IsBSeriesModel(model)) res = VideoSource.CamType.BSeries;
            else if (Peldatro.NSeries.Camera.IsNSeriesModel(model)) res = VideoSource.CamType.NSeries;
            else if (Peldatro.NVR.NVRProvider.IsNVRModel(model)) res = VideoSource.CamType.NVR;
            else if (Peldatro.BSSeries.Camera.IsBSSeriesModel(model)) res = VideoSource.CamType.BSSeries;
            else if (Peldatro.SVSeries.Camera.IsSVSeriesModel(model)) res = VideoSource.CamType.Peldatro_SV_SERIES;
            return res;
        }

        /// <summary>
        /// Builds a device from a connection string and a model. Most series constructors take only
        /// the model, so conString is assigned afterwards; B900Cam receives it in its constructor.
        /// Types without a case, such as CamType.Unknown, return null, so callers must handle a
        /// null result.
        /// </summary>
        public static IAMCamera CreateCam(VideoSource.CamType type, ConString conString, string camModel = "")
        {
            IAMCamera res = null;

            switch (type)
            {
                case VideoSource.CamType.BSeries:
                    res = new B900Cam(conString, camModel);
                    break;
                case VideoSource.CamType.NSeries:
                    res = new NSeries.Camera(camModel);
                    res.conString = conString;
                    break;
                case VideoSource.CamType.BDSeries:
                    res = new BDSeries.Camera(camModel);
                    res.conString = conString;
                    // The pool is consulted only when the static flag is on and the new camera
                    // reports EPTZ support. The element is applied only when GetJointElementForBD
                    // returns true.
                    if (UseEptzJointElementCacheForBD && res.isEPTZSupported &&
                        CamConnectionPool.instance.GetJointElementForBD(conString, out BDSeries.JointUseElement jointUseElement))
                    {
                        ((BDSeries.Camera)res).SetJointUseElement(jointUseElement);
                    }
                    break;
                case VideoSource.CamType.BSSeries:
                    res = new Peldatro.BSSeries.Camera(camModel);
                    res.conString = conString;
                    break;
                case VideoSource.CamType.NVR:
                    res = Peldatro.NVR.NVRProvider.CreateNvr(camModel);
                    res.conString = conString;
                    res.CamModel = camModel;
                    break;
                case VideoSource.CamType.Peldatro_SV_SERIES:
                    res = new Peldatro.SVSeries.Camera(camModel);
                    res.conString = conString;
                    break;
                case VideoSource.CamType.ATSeries:
                    {
                        // The AT class is picked from the loaded plugin types by full name and
                        // built with its parameterless constructor. The loop does not stop at a
                        // match, so the last matching type wins. res stays null when no AT plugin
                        // assembly is present.
                        foreach (Type type1 in GetInterfaceImplementsTypes(typeof(IAMCamera).FullName))
                        {
                            if (type1.FullName == "Peldatro.ATSeries.DeviceAT")
                            {
                                res = Activator.CreateInstance(type1) as IAMCamera;
                                res.conString = conString;
                                res.CamModel = camModel;
                            }
                        }
                    }
                    break;
                case VideoSource.CamType.SM_Series:
                    // SM and RK devices are also plugins; they are created through
                    // CreateDeviceFromAssembly with the model passed to their constructor.
                    res = CreateDeviceFromAssembly("Peldatro.SMSeries.DeviceSM", conString, camModel);
                    break;
                case VideoSource.CamType.RKSeries:
                    res = CreateDeviceFromAssembly("Peldatro.RKSeries.DeviceRK", conString, camModel);
                    break;
            }

            return res;
        }

        /// <summary>
        /// Builds a device from discovery data, choosing the class by deviceInfo.Series. The
        /// B-series and BS-series constructors also receive deviceInfo.Channel. ATSeries has no
        /// case here, so it yields null, like any other unlisted type.
        /// </summary>
        public static IAMCamera CreateCam(DeviceInfo deviceInfo)
        {
            IAMCamera res = null;

            switch (deviceInfo.Series)
            {
                case VideoSource.CamType.BSeries:
                    {
                        B900Cam cam;
                        res = cam = new B900Cam(deviceInfo, deviceInfo.Channel);
                        return cam;
                    }

                case VideoSource.CamType.NSeries:
                    {
                        NSeries.Camera cam;
                        res = cam = new NSeries.Camera(deviceInfo);
                        return cam;
                    }
                case VideoSource.CamType.BDSeries:
                    {
                        BDSeries.Camera cam;
                        res = cam = new BDSeries.Camera(deviceInfo);
                        return cam;
                    }
                case VideoSource.CamType.BSSeries:
                    {
                        Peldatro.BSSeries.Camera cam;
                        res = cam = new Peldatro.BSSeries.Camera(deviceInfo, deviceInfo.Channel);
                        return cam;
                    }
                case VideoSource.CamType.NVR:
                    {
                        Peldatro.NVR.IAMNVR cam;
                        res = cam = Peldatro.NVR.NVRProvider.CreateNvr(deviceInfo);
                        return cam;
                    }
                case VideoSource.CamType.Peldatro_SV_SERIES:
                    {
                        Peldatro.SVSeries.Camera cam;
                        res = cam = new Peldatro.SVSeries.Camera(deviceInfo);
                        return cam;
                    }
                case VideoSource.CamType.SM_Series:
                    return CreateDeviceFromAssembly("Peldatro.SMSeries.DeviceSM", deviceInfo);
                case VideoSource.CamType.RKSeries:
                    return CreateDeviceFromAssembly("Peldatro.RKSeries.DeviceRK", deviceInfo);
            }

            return res;
        }

        /// <summary>
        /// Scans the IAMCamera implementations found in the selected plugin assemblies and
        /// instantiates the first type whose full name equals classFullName. The model is passed as
        /// the single constructor argument, and the connection string is set afterwards. Returns
        /// null when no loaded type matches.
        /// </summary>
        private static IAMCamera CreateDeviceFromAssembly(string classFullName, ConString conString, string camModel)
        {
            foreach (Type type1 in GetInterfaceImplementsTypes(typeof(IAMCamera).FullName))
            {
                if (type1.FullName == classFullName)
                {
                    var res = Activator.CreateInstance(type1, new object[] { camModel }) as IAMCamera;
                    res.conString = conString;
                    return res;
                }
            }
            return null;
        }

        /// <summary>
        /// Same lookup as the overload above, but the matching type is constructed with the
        /// DeviceInfo as its only argument, and no connection string is assigned here.
        /// </summary>
        private static IAMCamera CreateDeviceFromAssembly(string classFullName, DeviceInfo deviceInfo)
        {
            foreach (Type type1 in GetInterfaceImplementsTypes(typeof(IAMCamera).FullName))
            {
                if (type1.FullName == classFullName) return Activator.CreateInstance(type1, new object[] { deviceInfo }) as IAMCamera;
            }
            return null;
        }

        #region Plugins
        /// <summary>
        /// Filter passed to TypeLoader that decides which assemblies are scanned for plugin types.
        /// </summary>
        private class AssemblySelector : Peldatro.TypeLoader.IAssemblySelector
        {
            public bool IsAssemblySuitable(string assemblyName)
            {
                // Lowercasing first makes the test independent of the case used in the assembly
                // name. A true result from ContainsAny for the three lowercase markers admits the
                // assembly.
                string lowerCaseAssemblyName = assemblyName.ToLowerInvariant();
                if (lowerCaseAssemblyName.ContainsAny("atseries", "smseries", "rkseries")) return true;
                return false;
            }
        }

        /// <summary>
        /// Asks TypeLoader for the types implementing the named interface. It uses the application
        /// culture when none is given and creates a fresh AssemblySelector on each call; the
        /// ATSeries case and both CreateDeviceFromAssembly overloads depend on this for plugin
        /// discovery.
        /// </summary>
        private static List<Type> GetInterfaceImplementsTypes(string interfaceName, CultureInfo culture = null)
        {
            return Peldatro.TypeLoader.GetInterfaceImplementsTypes(interfaceName, culture ?? ApplicationEnviroment.ApplicationEnviroment.AppCulture, new AssemblySelector(), log);
        }

        #endregion Plugins
    }
}
