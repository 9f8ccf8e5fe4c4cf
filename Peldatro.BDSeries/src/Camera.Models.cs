/*
 * Holds part of the camera driver for this device family together with its I/O-output, maintenance
 * and discovery helpers. The camera part lists the model identifiers the family knows and turns a
 * marketing model name into a production model. It does this from the firmware suffix and, for one
 * model, from the largest resolution the device reports. It also raises a stream-started
 * notification without letting handler errors escape. The I/O manager reads the output count over
 * CGI, caches it, and switches the output pin only for a fully privileged user. The maintenance
 * manager downloads and uploads the settings backup through admin CGI pages, and the finder
 * locates devices by broadcast search only.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.Camera.Components;
using Peldatro.Camera.Settings;
using Peldatro.CameraStream;
using Peldatro.FFmpegWrapper;
using Peldatro.Log4net.Extensions;
using Peldatro.MotionDetection;
using Peldatro.NVR;
using Peldatro.Player;
using Peldatro.RecordFileStreamBase;
using Peldatro.RTP;
using Peldatro.WebSourceView;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using Charset = System.Text.Encoding;

namespace Peldatro.BDSeries
{
    /// <summary>
    /// Класс описывающий поддерживаемую версию ИК
    /// </summary>
    public partial class Camera :
        BaseCamera,
        IJointUseElementProvider,
        ISerializable
    {
        /// <summary>
        /// Model identifiers for the family, mixing string literals with model constants declared
        /// elsewhere in the partial class. NV103 is listed under the DVR heading. Duplicate-free
        /// order is not required by anything shown here.
        /// </summary>
        public static readonly string[] BDSeriesModels = {
            "BD65-1",
            "BD65-5",
            "BD75-1",
            "BD75-5",
            "BD75-5P",

            // Список моделей
            BD133,
            BD133P,
            BD134P,
            BD135,
            BD135P,
            BD136P,
            BD137P,
            BD142P30,
            BD143P30,
            BD2070,
            BD2070DV,
            BD2070DVH,
            BD208R22,
            BD2570,
            BD2570DVZ,
            BD2570RVZ,
            BD3070,
            BD3170,
            BD3270,
            BD3270RVZX,
            BD3270Z,
            BD3270Z18,
            BD3370,
            BD3370DRV,
            BD3570,
            BD3570D,
            BD3570DM,
            BD3570DR,
            BD3570DRZ,
            BD3570DV,
            BD3570DVZ,
            BD3570RC,
            BD3570RCV,
            BD3570RCV2,
            BD3570RV,
            BD3570RVZ,
            BD3570RVZX,
            BD3590Z30,
            BD3595Z33,
            BD35C,
            BD3670FL, 
            BD3670FL2,
            BD3670M,
            BD3730M,
            BD3990FL2, 
            BD3990FLM,
            BD4070,
            BD4070D,
            BD4070DH,
            BD4070DV,
            BD4070H,
            BD4070R,
            BD4330,
            BD4330D,
            BD4330DH,
            BD4330DM,
            BD4330DS,
            BD4330DV,
            BD4330DVH,
            BD4330H,
            BD4330R,
            BD4330RH,
            BD4330RV,
            "BD4330RVZ",
            BD4330RVH,
            BD4330RVZH,
            BD4330RVZX,
            BD4370,
            BD4370D,
            BD4370DV,
            BD4370RV,
            BD43C, 
            BD43CW,
            BD4570,
            BD4630RC,
            BD4630RCV2,
            BD4690RV,
            BD4690RVZ,
            BD4640DM,
            BD4640DR,
            BD4640DS,
            BD4640RC,
            BD4640RCV,
            BD4640RCV2,
            BD9154640RC,
            BD4680,
            BD4680DRV,
            BD4680DRZ,
            BD4680DV,
            BD4680DVZ,
            BD4680RV,
            BD4680RVZ,
            BD4685, 
            BD4685DVZ, 
            BD4685DV,
            BD4685RVZ,
            BD4685RV,
            BV4685RVGP,
            BD4780,
            BD4780DV,
            BD4780RCV,
            BD4780RVZ,
            BVA485RAVFZ,
            BVA485RVFC,
            BD46C,
            BD5260,
            BD5260Z18,
            BD9184640DS, 

            "B89X-3218",
            "B89R-3270Z18",
            "B89R-5260Z18",
            "B89R-3595Z33",
            // DVR
            NV103
        };

        /// <summary>
        /// Matches names of the form word_digits_digits.avi without regard to case. The match is
        /// anchored only at the start, so text after ".avi" is allowed. For example,
        /// "motion_123_456.avi" gives type "motion", date "123" and time "456".
        /// </summary>
        private static Regex fileNameFromFlashTemplate = new Regex(@"^(?<type>(\w+)){1}_(?<date>(\d+)){1}_(?<time>(\d+)){1}\.avi", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Logger bound to the declaring type, found through reflection when the class is first
        /// initialised.
        /// </summary>
        [NonSerialized]
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The B89 entries of BDSeriesModels except "B89R-3595Z33". Being a public non-readonly
        /// array, its contents can be replaced by any caller.
        /// </summary>
        public static string[] B89x32xx = new[]
        {
            "B89X-3218",
            "B89R-3270Z18",
            "B89R-5260Z18"
        };

        /// <summary>
        /// Обновить производственный номер модели из маркетингового
        /// </summary>
        /// <param name="response">Ссылка на результат выполнения команды cmd=getparam,action=list,group=root.properties</param>
        private void UpdateCamModelFromMarketingModel(string deviceModelName, FirmwareVersion firmwareVersion, CameraResponse response)
        {
            // All three inputs are required, and the firmware version must have parsed
            // successfully. Otherwise ArgumentInvalidException is thrown before CamModel is
            // touched.
            if (string.IsNullOrEmpty(deviceModelName))
                throw new ArgumentInvalidException(nameof(deviceModelName));
            if (firmwareVersion == null || !firmwareVersion.IsParseSuccess)
                throw new ArgumentInvalidException(nameof(firmwareVersion));
            if (response == null)
                throw new ArgumentInvalidException(nameof(response));

            // Only the listed marketing names are remapped. For any other name, and for any
            // unlisted suffix inside a case, CamModel keeps whatever value it already had.
            switch (deviceModelName)
            {
                // For BV136PA the firmware suffix decides: NSZ maps directly, while RS needs the
                // resolution list from the root.properties response.
                case BV136PA:
                    switch (firmwareVersion.Suffix)
                    {
                        case NSZ:
                            CamModel = BD136P;
                            break;
                        // If the response lacks root.properties.image.resolution, the break leaves
                        // CamModel unchanged.
                        case RS:
                        {
                            var key = "root.properties.image.resolution";
                            if (!response.BodyLines.ContainsKey(key))
                                break;
                            // Each comma-separated entry is parsed into a width and height, and
                            // the largest pixel count picks the model. For example, a 2048x1536
                            // entry gives 3,145,728 > 3,000,000 and selects BD143P30, while a
                            // 1920x1080 maximum (2,073,600) selects BD142P30.
                            var resolutions = response.BodyLines[key].ToString().Split(',').Select(res => new BDSeriesVideoResolutionFps(res)).ToArray();
                            // Если максимальное разрешение больше трёх миллионов пикселей
                            if (resolutions.Max(res => res.Width * res.Height) > 3000000)
                            {
                                CamModel = BD143P30;
                            }
                            else
                            {
                                CamModel = BD142P30;
                            }
                            break;
                            
                        }
                    }
                    break;
                // The two suffix checks are independent ifs; a suffix other than RP or NX leaves
                // CamModel as it was.
                case BD9184680RVZ:
                    if (firmwareVersion.Suffix == RP)
                        CamModel = BD4685RVZ;
                    if (firmwareVersion.Suffix == NX)
                        CamModel = BD4780RVZ;
                    break;
                case BV4680:
                case BV4330H:
                    if (firmwareVersion.Suffix == RP)
                        CamModel = BD4685;
                    if (firmwareVersion.Suffix == NX)
                        CamModel = BD4780;
                    break;
            }
            // MarketingModel is recorded only when the resulting production model differs from the
            // name the device reported, so an unmapped name that already equals CamModel leaves
            // MarketingModel untouched.
            if (CamModel != deviceModelName)
                MarketingModel = deviceModelName;
        }

        /// <summary>
        /// Reports the stream as started with an empty message. Any exception thrown by the
        /// state-change handling is published through ExceptionManager instead of propagating, so
        /// the caller carries on.
        /// </summary>
        private void NotifyStreamResumed()
        {
            try
            {
                CameraStreamStateChanged(StreamState.Started, string.Empty);
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new OnCameraStreamStateChangedException(conString, ex));
            }
        }
    }

    /// <summary>
    /// Класс описывающий работу с входами и выходами устройства
    /// </summary>
    internal class IOControllerManagerBDSeries : IOControllerManagerBase
    {
        /// <summary>
        /// Output count cached from the last settings read. -1 means not yet queried, and the
        /// trigger methods use it to fetch settings lazily.
        /// </summary>
        private int numberOfOutputs = -1;

        public int NumberOfOutputs
        {
            get { return numberOfOutputs; }
            set { numberOfOutputs = value; }
        }

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="camera">Ссылка на камеру</param>
        public IOControllerManagerBDSeries(IAMCamera camera) : base(camera)
        { }

        /// <summary>
        /// Reads the single controller's settings over CGI, refreshes the cached output count as a
        /// side effect, and wraps the result in a one-element sequence.
        /// </summary>
        public override async Task<IEnumerable<IOControllerSettings>> GetIOControllerSettingsAsync(CancellationToken token = default)
        {
            var outputRelay =
                new CgiRequests.OutputCgiRequest(camera.conString, camera.NetworkTimeouts);
            var res = await outputRelay.GetIOControllerSettingsAsync(token).ConfigureAwait(false);
            numberOfOutputs = res.Outputs.Count();
            return new[]{ res};
        }

        /// <summary>
        /// Synchronous twin of GetIOControllerSettingsAsync with the same caching side effect.
        /// </summary>
        public override IEnumerable<IOControllerSettings> GetIOControllerSettings(CancellationToken token = default)
        {
            var outputRelay =
                new CgiRequests.OutputCgiRequest(camera.conString, camera.NetworkTimeouts);
            var res = outputRelay.GetIOControllerSettings(token);
            numberOfOutputs = res.Outputs.Count();
            return new[]{ res};
        }

        public override Task SetIOControllerSettingsAsync(IOControllerSettings controllerSettings, CancellationToken token = default)
        {
            return Task.FromResult(string.Empty);
        }

        public override void SetIOControllerSettings(IOControllerSettings controllerSettings, CancellationToken token = default)
        { }

        /// <summary>
        /// Switches the output pin, provided the user has full rights and the device has at least
        /// one output.
        /// </summary>
        protected override async Task ChangeTriggerStateAsync(bool status = true, int outputIndex = 0, int controllerIndex = 0, CancellationToken token = default)
        {
            var securityLevel = camera.SecurityLevel;
            // A security level of 0 means it has not been determined yet, so it is fetched from
            // the camera before the check.
            if (securityLevel == 0)
            {
                securityLevel = camera.GetUserSecurityLevel();
            }
            // Only a level exactly equal to 0x7FF (2047, all eleven low bits set) may switch
            // outputs; any other level raises PermissionRestrictionException.
            if ((long)securityLevel != 0x7FF)
                throw new PermissionRestrictionException(camera.conString, securityLevel);

            // The first call populates numberOfOutputs through the settings read; later calls
            // reuse the cached value.
            if (numberOfOutputs == -1)
                await GetIOControllerSettingsAsync(token).ConfigureAwait(false);
            // A device reporting no outputs is left alone without error.
            if (numberOfOutputs < 1)
                return;
            var outputRelay =
                new CgiRequests.OutputCgiRequest(camera.conString, camera.NetworkTimeouts);
            await outputRelay.SetOutputPinStateAsync(status, token).ConfigureAwait(false);
        }

        /// <summary>
        /// Synchronous twin of ChangeTriggerStateAsync with the same permission check and lazy
        /// output-count lookup.
        /// </summary>
        protected override void ChangeTriggerState(bool status = true, int outputIndex = 0, int controllerIndex = 0, CancellationToken token = default)
        {
            UserSecurityLevelType securityLevel = camera.SecurityLevel;
            if (securityLevel == 0)
            {
                securityLevel = camera.GetUserSecurityLevel();
            }
            if ((long)securityLevel != 0x7FF)
                throw new PermissionRestrictionException(camera.conString, securityLevel);
            
            if (numberOfOutputs == -1)
                GetIOControllerSettings(token);
            if (numberOfOutputs < 1)
                return;
            var outputRelay =
                new CgiRequests.OutputCgiRequest(camera.conString, camera.NetworkTimeouts);
            outputRelay.SetOutputPinState(status, token);
        }
    }

	/// <summary>
	/// Класс описывающий работу с архивом ИК
	/// </summary>
	public class MaintenanceManagerBDSeries : BaseMaintenanceManager
	{

		/// <summary>
		/// Конструктор класса
		/// </summary>
		/// <param name="camera">Ссылка на ИК/Видеорегистратор</param>
		public MaintenanceManagerBDSeries(Camera camera) : base(camera)
		{

		}

        /// <summary>
        /// Downloads the settings backup from backup.cgi and returns the response body bytes
        /// unchanged.
        /// </summary>
        protected override byte[] ExportSettingsInternal(CancellationToken cancelToken)
        {
            return HttpSource.GetCameraResponse($"/cgi-bin/admin/backup.cgi", camera.conString, camera.NetworkTimeouts, 0, null, cancelToken).RawData;
        }

        /// <summary>
        /// Uploads a backup produced by ExportSettingsInternal to restore.cgi as a multipart file
        /// field.
        /// </summary>
        protected override void ImportSettingsInternal(byte[] backup, CancellationToken cancelToken)
        {
	        const string invFileName = @"/cgi-bin/admin/restore.cgi";
	        const string boundary = "form-data; name=\"file\"; filename=\"filename\"";
	        const string contentType = "application/octet-stream";
	        const int bufferSize = 100000;
            try
            {
                var response = HttpSource.UploadFile(invFileName,
                    camera.conString,
                    new MemoryStream(backup),
                    cancelToken,
                    bufferSize,
                    boundary,
                    contentType);
                // The device reports a rejected file in the body rather than by status. The text
                // is matched case-insensitively, and newlines are flattened to spaces in the
                // exception message.
                if(response.BodyLinesStr.ToLower().Contains("invalid file"))
                    throw new CameraErrorResponseException(response.BodyLinesStr.Replace('\n',' '), response.ResponseCode);

            }catch(Exception ex)
            {
                // If any exception in the inner chain is a WebException with KeepAliveFailure or
                // ConnectionClosed status, the upload is treated as completed and nothing is
                // thrown. This also covers the CameraErrorResponseException raised above, whenever
                // such an inner exception is present.
                if(ex.CheckInnerException(iex => iex is WebException webException && webException.Status.In(
                        WebExceptionStatus.KeepAliveFailure,
                        WebExceptionStatus.ConnectionClosed)))
                {
                }
                else
                {
                    // Every other failure, including the invalid-file response, reaches the caller
                    // unchanged.
                    throw;
                }
            }
        }
    }

    /// <summary>
    /// Discovery for the BDSeries camera type, limited to a single broadcast search request.
    /// </summary>
    public class DeviceFinder : Peldatro.Camera.DeviceSearch.ManagedDeviceFinder
	{
	    public DeviceFinder() : base(CamType.BDSeries)
	    {}

	    protected override IEnumerable<Peldatro.Camera.DeviceSearch.ISearchRequest> GetSearchRequests()
	    {
            return new Peldatro.Camera.DeviceSearch.ISearchRequest[]
			{
				new DeviceSearch.BroadcastSearchRequest(),  
            };
        }
    }
}
