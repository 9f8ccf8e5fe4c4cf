/*
 * Declares the contracts a client uses to drive the record service.
 * IAudioDetectorPacketSourceService is a duplex service: a client subscribes by passing an
 * IAudioDetectorPacketCallback channel, and audio detector signals for a device reach clients
 * through that callback. IControlInterface extends the audio service with device discovery,
 * configuration, recording control, archive queries, log access and audio detector management.
 * RecordServiceContext in this document obtains IControlInterface as a remoting proxy or a
 * ControlInterfaceDummy.
 */
using System;
using System.Collections.Generic;
using Peldatro.Camera;
using VideoSource;
using System.Runtime.InteropServices;
using Peldatro.ErrorHandling;
using Peldatro.AudioFilter;
using System.ServiceModel;
using System.Data;

namespace ControlInterface
{

    /// <summary>
    /// Callback contract invoked on subscribed clients. Because the operation is one-way, the
    /// caller does not wait for a reply and gets no result back.
    /// </summary>
    public interface IAudioDetectorPacketCallback
    {
        [OperationContract(IsOneWay = true)]
        void CallAudioPacketReceiveClient(ConString deviceConString, double signal);
    }

    /// <summary>
    /// CallbackContract binds this service's duplex channel to IAudioDetectorPacketCallback.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IAudioDetectorPacketCallback))]
    public interface IAudioDetectorPacketSourceService
    {
        /// <summary>
        /// The client passes its own callback channel explicitly. All three operations here are
        /// one-way, so the caller never learns whether the subscription succeeded.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SubscribeAudioPacketReceiveClient(IAudioDetectorPacketCallback channel);

        [OperationContract(IsOneWay = true)]
        void UnsubscribeAudioPacketReceiveClient(IAudioDetectorPacketCallback channel);

       
        /// <summary>
        /// Reports a signal value for the device named by deviceConString. Being one-way, the
        /// sender returns without a reply or service-side exceptions.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void AudioDetectorPacketSend(ConString deviceConString, double signal);
    }

    /// <summary>
    /// The fixed Guid gives the interface a stable COM identity. It has no ServiceContract
    /// attribute of its own; the audio operations come from the inherited service contract.
    /// </summary>
    [Guid("8957A194-5FDA-43dd-B12A-CE0D42FA06EA")]
	public interface IControlInterface : IAudioDetectorPacketSourceService
	{
        void SetSearchEnabled(bool enabled);
        bool GetSearchEnabled();
        List<Peldatro.NetworkDeviceInfo.DeviceInfo> ReceiveNewPortionDevices();


        List<Configuration> GetConfigurations();

        FailedObjects SetConfigurations(ICollection<Configuration> configurations);

        DeviceProfiles UpdateCamProfiles(string ip, UInt16 port);

        DeviceProfiles GetCamProfiles(IAMCamera cam);

        void StartAllRecord();

        void StopAllRecord();

        bool GetStatusRecording();

        IAMCamera CamQuery(IAMCamera target);

        UserMessage CheckConnectionString(ConString value);

        IAMCamera CreateDevice(ConString conString);

        void SetAppSettings(AppSettings appSettings);

        AppSettings GetAppSettings();

        void SetLogKillInterval(int newInterval);

        ContainerFormat GetContainerFormatDefault();

        List<ContainerFormat> GetContainerFormatAvailable();

        DataTable GetVideoArchive();

        /// <summary>
        /// The overloads take a camera, then a directory, then a date, each adding one more
        /// argument.
        /// </summary>
        DataTable GetVideoArchive(IAMCamera camera);

        DataTable GetVideoArchive(IAMCamera camera, string dir);

        DataTable GetDateListForCameraFromVideoArchive(IAMCamera camera);

        DataTable GetDestinationListForDateCameraFromVideoArchive(IAMCamera camera, DateTime date);

        DataTable GetVideoArchive(IAMCamera camera, string dir, DateTime date);

        string GetEventsLogName();

        TemporaryFileReader GetErrorLogReader();

        UserMessage GetNextUserMessage();

        List<RuntimeCamStatus> GetRuntimeStatus();

        HardDriveInfo GetDriveInfo(string path);

        CleaningResult ErrorLogCleanUp(DateTime dtBegin, DateTime dtEnd);

        void SendAudioFrame(string camMacAddressString, object audioFrame);

        void OnExternalEventRaise(string camMacAddressString, ExternalEventType eventType, object[] param);

        void OnExternalEventRaise(ExternalEventArgs args);

        bool CheckFolder(BRCRecordDirectorySettings rd);

        void SetAudioDetectorSettings(string configurationID, AudioDetectorSettings settings);

        AudioDetectorSettings GetAudioDetectorSettings(string configurationID);

        void ConnectAudioDetector(string configurationID);

        void DisconnectAudioDetector(string configurationID);

        bool IsDeviceSupportAudio(string configurationID);
    }
}
