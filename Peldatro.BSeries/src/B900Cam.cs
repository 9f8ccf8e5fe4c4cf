/*
 * Wraps one B-series device object behind the IAMCamera interface, forwards every call and
 * property to it, and re-raises its events with the wrapper as sender. The constructors pick which
 * device class to build (SDK, API, ZenroRel, DK103M, DKS or TFR) from a model string, a machine
 * type or a live request to /cgi-bin/systeminfo_cgi. The reply is parsed into BSeriesSystemOptions
 * and mapped to a DeviceType. Each constructor that creates a device subscribes
 * device_DeviceTypeChange to it. When the device later reports a type change, that handler builds
 * the new class, copies state into it, reconnects it and disposes the old one, so the private
 * device field is the one piece of shared state that every member reads. Static factories build
 * slim ZenroRel objects from a model name, and Dispose detaches the type-change handler before
 * disposing the device.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.IO;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Net;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.Camera;
using Peldatro.NetworkDeviceInfo;
using Peldatro.WebSourceView;
using VideoSource;
using Peldatro.Log4net.Extensions;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.BSeries.Support;
using Peldatro.AudioVideoFormats;
using Peldatro.MotionDetection;
using Peldatro.RecordFileStreamBase;
using Peldatro.AudioFilter;
using Peldatro.CameraStream;
using Peldatro.Player;
using Peldatro.Net;
using Peldatro.BSeries.API;

namespace Peldatro.BSeries
{
	/// <summary>
	/// Камера серии B-900.
	/// </summary>
	[Serializable]
	public class B900Cam: IAMCamera, IDisposable, ICloneable
	{
		/// <summary>
		/// Static logger for the declaring type; in this class it is written only when a device
		/// type change replaces the inner device.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Current inner implementation that every member reads at call time.
		/// device_DeviceTypeChange can replace it with an object of another class and dispose the
		/// previous one, so a reference taken earlier from here can point to a disposed device.
		/// </summary>
		private BSeriesBaseCamera device;

		/// <summary>
		/// Handles a type-change report from the inner device. It recomputes the DeviceType from
		/// the reported system options, and only CameraSDK, CameraAPI and CameraZenroRel can cause
		/// a swap. Every path ends by setting the old device's DeviceTypeChangeWaitHandle, so code
		/// waiting on that handle is released whether or not the device was replaced.
		/// </summary>
		private void device_DeviceTypeChange(object sender, DeviceTypeChangeEventArgs e)
		{
			// Keeps the old device so it can still be logged, copied from, unsubscribed and
			// disposed after the field points at the new one.
			BSeriesBaseCamera oldDevice = device;
			BSeriesBaseCamera newCamera = null;

			// For example, options whose model is ZenroRel-compatible with ZenroRelEnabled true
			// map to CameraZenroRel. If the current object is a CameraSDK, a new CameraZenroRel is
			// created and swapped in.
			switch (GetDeviceTypeBySystemOptions(e.SystemOptions))
			{
				case DeviceType.CameraSDK:
				{
					// Compares exact runtime types, so a subclass of the target class still counts
					// as different and would be replaced.
					if (oldDevice.GetType() != typeof(SDK.CameraSDK))
					{
						// The (string)null cast selects the string-taking constructor overload.
						// Connection data reaches the new object through CopyToNewSeries rather
						// than through this constructor.
						newCamera = new SDK.CameraSDK((string)null);
					}

					break;
				}

				case DeviceType.CameraAPI:
				{
					if (oldDevice.GetType() != typeof(API.CameraAPI))
					{
						newCamera = new API.CameraAPI((string)null);
					}

					break;
				}

				case DeviceType.CameraZenroRel:
				{
					if (oldDevice.GetType() != typeof(ZenroRel.CameraZenroRel))
					{
						newCamera = new ZenroRel.CameraZenroRel((string)null);
					}

					break;
				}

				default:
				{
					// DK103M, DKS, TFR and any other type are never switched to here. The current
					// device stays in place and only the wait handle is released.
					oldDevice.DeviceTypeChangeWaitHandle.Set();
					return;
				}
			}

			if (newCamera != null)
			{
				// The log line shows the old IP or "---" when there is no connection string. It
				// also shows the MAC joined with ":" or "---", then the old and new class names.
				if (log.IsInfoEnabled)
				{
					log.InfoFormat
					(
						LogMessages.Log_DeviceTypeChanged,
						oldDevice.conString != null ? oldDevice.conString.ip : "---",
						oldDevice.MacAddress != null ? MACAddress.MacAddressToString(oldDevice.MacAddress, ":") : "---",
						oldDevice.GetType(),
						newCamera.GetType()
					);
				}

				// State is copied before the new object becomes the current device and before it
				// connects, so the connect call below already has the old connection parameters.
				BSeriesBaseCamera.CopyToNewSeries(oldDevice, newCamera);

				// From this point every forwarded member and property of the wrapper goes to the
				// new object.
				device = newCamera;
				// Subscribing the new device keeps later type changes flowing back into this same
				// handler.
				device.DeviceTypeChange += device_DeviceTypeChange;
				// TimeSpan(0, 1, 20) is 1 minute 20 seconds, that is an 80 second connect timeout,
				// with no additional connect functions requested.
				device.ConnectWithAdditionalFunction(ConnectAdditionalFunction.None, new TimeSpan(0, 1, 20));

				// Waits at most 90000 ms, that is 90 seconds, for the new device's reconnect
				// event. The boolean result is not examined, so after the timeout the swap
				// continues either way.
				device.AwaitReconnectEvent.Wait(90000);
				// The old device's handle is released only after the new device had its chance to
				// reconnect, so a waiter resumes with the replacement already in place.
				oldDevice.DeviceTypeChangeWaitHandle.Set();

				// The handler is detached before Dispose so the disposed object can no longer call
				// back into this wrapper.
				oldDevice.DeviceTypeChange -= device_DeviceTypeChange;
				oldDevice.Dispose();
			}
			else
			{
				// Same type as already in use: nothing is replaced, and the waiter is simply
				// released.
				oldDevice.DeviceTypeChangeWaitHandle.Set();
			}
		}

		/// <summary>
		/// Because the class is [Serializable], the subscriber delegates are marked NonSerialized
		/// and are left out of serialized data, so a deserialized copy starts with no subscribers.
		/// </summary>
		[NonSerialized]
		protected AlarmStatusChangedHandler motionDetectorAlarm;
		/// <summary>
		/// Событие о изменении состояния датчика видеодетектора
		/// </summary>
		public event AlarmStatusChangedHandler MotionDetectorAlarm
		{
			// MethodImplOptions.Synchronized on an instance accessor locks on this instance, so
			// concurrent add and remove calls on any of these events are serialized against each
			// other.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				// Removing before adding keeps a handler that is subscribed twice in the list only
				// once, so it is invoked once per alarm.
				this.motionDetectorAlarm -= value;
				this.motionDetectorAlarm += value;

				// Each add also subscribes the relay method to the current device's event, which
				// is how device alarms reach the wrapper's subscribers.
				this.device.MotionDetectorAlarm += device_MotionDetectorAlarm;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.motionDetectorAlarm -= value;

				// The relay is detached from the device only when the last wrapper subscriber has
				// gone.
				if (this.motionDetectorAlarm == null)
				{
					this.device.MotionDetectorAlarm -= device_MotionDetectorAlarm;
				}
			}
		}

		private void device_MotionDetectorAlarm(object sender, AlarmStatusChangedArgs args)
		{
			// Copies the delegate to a local, so a removal on another thread between the null
			// check and the call cannot leave a null delegate to invoke.
			AlarmStatusChangedHandler handler = this.motionDetectorAlarm;
			if (handler != null)
			{
				// The device's sender is replaced with this wrapper, so subscribers see the object
				// they subscribed to even after the inner device has been swapped.
				handler(this, args);
			}
		}

		[NonSerialized]
		protected AlarmStatusChangedHandler pirDetectorAlarm;
		/// <summary>
		/// Событие о изменении состояния датчика PIR детектора
		/// </summary>
		public event AlarmStatusChangedHandler PirDetectorAlarm
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.pirDetectorAlarm -= value;
				this.pirDetectorAlarm += value;

				this.device.PirDetectorAlarm += device_PirDetectorAlarm;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.pirDetectorAlarm -= value;

				if (this.pirDetectorAlarm == null)
				{
					this.device.PirDetectorAlarm -= device_PirDetectorAlarm;
				}
			}
		}

		private void device_PirDetectorAlarm(object sender, AlarmStatusChangedArgs args)
		{
			// Same relay written with ?.Invoke, which also reads the delegate only once before
			// calling it.
			pirDetectorAlarm?.Invoke(this, args);
		}

		[NonSerialized]
		protected AlarmStatusChangedHandler inputAlarm;
		/// <summary>
		/// Событие о изменении состояния сенсора тревоги
		/// </summary>
		public event AlarmStatusChangedHandler InputAlarm
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.inputAlarm -= value;
				this.inputAlarm += value;

				this.device.InputAlarm += device_InputAlarm;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.inputAlarm -= value;

				if (this.inputAlarm == null)
				{
					this.device.InputAlarm -= device_InputAlarm;
				}
			}
		}

		private void device_InputAlarm(object sender, AlarmStatusChangedArgs args)
		{
			AlarmStatusChangedHandler handler = this.inputAlarm;
			if (handler != null)
			{
				handler(this, args);
			}
		}

		[NonSerialized]
		protected AlarmStatusChangedHandler audioDetectorAlarm;

		/// <summary>
		/// Audio detector alarm uses the same dedupe-then-subscribe pattern as the motion, PIR and
		/// input alarms above.
		/// </summary>
		public event AlarmStatusChangedHandler AudioDetectorAlarm
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.audioDetectorAlarm -= value;
				this.audioDetectorAlarm += value;

				device.AudioDetectorAlarm += device_AudioDetectorAlarm;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.audioDetectorAlarm -= value;

				if (this.audioDetectorAlarm == null)
				{
					this.device.AudioDetectorAlarm -= device_AudioDetectorAlarm;
				}
			}
		}

		private void device_AudioDetectorAlarm(object sender, AlarmStatusChangedArgs args)
		{
			var handler = audioDetectorAlarm;
			if (handler != null)
			{
				handler(this, args);
			}
		}

		[NonSerialized]
		protected FrameRecivedHandler frameRecived;

		public event FrameRecivedHandler FrameRecived
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.frameRecived -= value;
				this.frameRecived += value;

				this.device.FrameRecived += device_FrameRecived;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.frameRecived -= value;

				if (this.frameRecived == null)
				{
					this.device.FrameRecived -= device_FrameRecived;
				}
			}
		}

		/// <summary>
		/// Frame payload is passed through untouched as object; only the sender is replaced by the
		/// wrapper.
		/// </summary>
		private void device_FrameRecived(object sender, object frameData)
		{
			var handler = frameRecived;
			if (handler != null)
			{
				handler(this, frameData);
			}
		}

		[NonSerialized]
		protected PostprocessImageHandler postprocessImage;
		/// <summary>
		/// Follows the same subscription pattern, but see the relay below for a difference in the
		/// sender.
		/// </summary>
		public event PostprocessImageHandler PostprocessImage
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.postprocessImage -= value;
				this.postprocessImage += value;

				this.device.PostprocessImage += device_PostprocessImage;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.postprocessImage -= value;

				if (this.postprocessImage == null)
				{
					this.device.PostprocessImage -= device_PostprocessImage;
				}
			}
		}

		private void device_PostprocessImage(object sender, PostprocessImageEventArgs args)
		{
			// Unlike the other relays, this passes the original sender through, so
			// PostprocessImage handlers receive the inner device object rather than the wrapper.
			postprocessImage?.Invoke(sender, args);
		}

		/// <summary>
		/// Answered entirely by the current inner device.
		/// </summary>
		public virtual bool IsNeedCloseVideoStream()
		{
			return device.IsNeedCloseVideoStream();
		}

		[NonSerialized]
		protected StreamStateChangedHandler streamStateChanged;
		public event StreamStateChangedHandler StreamStateChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				streamStateChanged -= value;
				streamStateChanged += value;

				this.device.StreamStateChanged += device_StreamStateChanged;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				streamStateChanged -= value;

				if (streamStateChanged == null)
				{
					this.device.StreamStateChanged -= device_StreamStateChanged;
				}
			}
		}

		/// <summary>
		/// Re-raises stream state changes with the wrapper as the IAMCamera sender instead of the
		/// inner device.
		/// </summary>
		void device_StreamStateChanged(IAMCamera sender, StreamState state)
		{
			StreamStateChangedHandler handler = streamStateChanged;
			if (handler != null)
			{
				handler(this, state);
			}
		}

		[NonSerialized]
		protected AsyncCallExceptionHandler asyncCallException;
		/// <summary>
		/// Virtual, like most later events. A subclass overriding it must also keep the relay
		/// subscription to the device if it still wants device exceptions.
		/// </summary>
		public virtual event AsyncCallExceptionHandler AsyncCallException
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				asyncCallException -= value;
				asyncCallException += value;

				this.device.AsyncCallException += device_AsyncCallException;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.asyncCallException -= value;

				if (this.asyncCallException == null)
				{
					this.device.AsyncCallException -= device_AsyncCallException;
				}
			}
		}

		void device_AsyncCallException(IAMCamera sender, ExceptionDescription description)
		{
			var handler = asyncCallException;
			if (handler != null)
			{
				handler(this, description);
			}
		}

		/// <summary>
		/// Status is forwarded as an untyped object exactly as the device produced it.
		/// </summary>
		[NonSerialized]
		protected VideoSource.StatusChanged camStatusChanged;
		public virtual event VideoSource.StatusChanged CamStatusChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				camStatusChanged -= value;
				camStatusChanged += value;

				this.device.CamStatusChanged += device_CamStatusChanged;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				camStatusChanged -= value;

				if (camStatusChanged == null)
				{
					this.device.CamStatusChanged -= device_CamStatusChanged;
				}
			}
		}

		void device_CamStatusChanged(object sender, object status)
		{
			var handler = camStatusChanged;
			if (handler != null)
			{
				handler(this, status);
			}
		}

		[NonSerialized]
		protected CameraSettingsChangedHandler cameraSettingsChanged;
		/// <summary>
		/// Возникает при записи параметров в камеру.
		/// </summary>
		public virtual event CameraSettingsChangedHandler CameraSettingsChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.cameraSettingsChanged -= value;
				this.cameraSettingsChanged += value;

				this.device.CameraSettingsChanged += device_CameraSettingsChanged;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.cameraSettingsChanged -= value;

				if (this.cameraSettingsChanged == null)
				{
					this.device.CameraSettingsChanged -= device_CameraSettingsChanged;
				}
			}
		}

		/// <summary>
		/// The list of changed settings items is handed on as the same list instance the device
		/// raised.
		/// </summary>
		private void device_CameraSettingsChanged(IAMCamera sender, List<SettingsItemDescription> settings)
		{
			var handler = cameraSettingsChanged;
			if (handler != null)
			{
				handler(this, settings);
			}
		}

		[NonSerialized]
		protected PlayerTypeChangedHandler playerTypeChanged;
		public virtual event PlayerTypeChangedHandler PlayerTypeChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				playerTypeChanged -= value;
				playerTypeChanged += value;

				this.device.PlayerTypeChanged += device_PlayerTypeChanged;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				playerTypeChanged -= value;

				if (playerTypeChanged == null)
				{
					this.device.PlayerTypeChanged -= device_PlayerTypeChanged;
				}
			}
		}

		/// <summary>
		/// This handler takes only a sender, so the relay has nothing to forward but the wrapper
		/// itself.
		/// </summary>
		private void device_PlayerTypeChanged(IAMCamera sender)
		{
			var handler = playerTypeChanged;
			if (handler != null)
			{
				handler(this);
			}
		}

		[NonSerialized]
		protected FileUploadFinishedHandler fileUploadFinished;
		public virtual event FileUploadFinishedHandler FileUploadFinished
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				fileUploadFinished -= value;
				fileUploadFinished += value;

				this.device.FileUploadFinished += device_FileUploadFinished;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				fileUploadFinished -= value;

				if (fileUploadFinished == null)
				{
					this.device.FileUploadFinished -= device_FileUploadFinished;
				}
			}
		}

		/// <summary>
		/// Path and success flag of an upload are passed through unchanged.
		/// </summary>
		void device_FileUploadFinished(IAMCamera sender, string path, bool status)
		{
			var handler = fileUploadFinished;
			if (handler != null)
			{
				handler(this, path, status);
			}
		}

		[NonSerialized]
		protected FileUploadInProgressHandler fileUploadInProgress;
		public virtual event FileUploadInProgressHandler FileUploadInProgress
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				fileUploadInProgress -= value;
				fileUploadInProgress += value;

				this.device.FileUploadInProgress += device_FileUploadInProgress;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				fileUploadInProgress -= value;

				if (fileUploadInProgress == null)
				{
					this.device.FileUploadInProgress -= device_FileUploadInProgress;
				}
			}
		}

		/// <summary>
		/// Progress percent is forwarded as received, with no range check here.
		/// </summary>
		void device_FileUploadInProgress(IAMCamera sender, string path, int percent)
		{
			var handler = fileUploadInProgress;
			if (handler != null)
			{
				handler(this, path, percent);
			}
		}

		[NonSerialized]
		protected MotionDetectorPacketReceivedHandler motionDetectorPacketReceived;
		public virtual event MotionDetectorPacketReceivedHandler MotionDetectorPacketReceived
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				motionDetectorPacketReceived -= value;
				motionDetectorPacketReceived += value;

				this.device.MotionDetectorPacketReceived += device_MotionDetectorPacketReceived;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				motionDetectorPacketReceived -= value;

				if (motionDetectorPacketReceived == null)
				{
					this.device.MotionDetectorPacketReceived -= device_MotionDetectorPacketReceived;
				}
			}
		}

		/// <summary>
		/// Motion detector packets are relayed with the wrapper as sender.
		/// </summary>
		private void device_MotionDetectorPacketReceived(object sender, MotionDetectorPacketReceivedArgs args)
		{
			motionDetectorPacketReceived?.Invoke(this, args);
		}

		[NonSerialized]
		protected PirDetectorPacketReceivedHandler pirDetectorPacketReceived;
		public virtual event PirDetectorPacketReceivedHandler PirDetectorPacketReceived
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				pirDetectorPacketReceived -= value;
				pirDetectorPacketReceived += value;

				this.device.PirDetectorPacketReceived += device_PirDetectorPacketReceived;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				pirDetectorPacketReceived -= value;

				if (pirDetectorPacketReceived == null)
				{
					this.device.PirDetectorPacketReceived -= device_PirDetectorPacketReceived;
				}
			}
		}

		private void device_PirDetectorPacketReceived(object sender, PirDetectorPacketReceivedArgs args)
		{
			pirDetectorPacketReceived?.Invoke(this, args);
		}

		[NonSerialized]
		protected GetFrameStreamsInProgressHandler getFrameStreamsInProgress;
		public virtual event GetFrameStreamsInProgressHandler GetFrameStreamsInProgress
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.getFrameStreamsInProgress -= value;
				this.getFrameStreamsInProgress += value;

				this.device.GetFrameStreamsInProgress += device_GetFrameStreamsInProgress;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.getFrameStreamsInProgress -= value;

				if (this.getFrameStreamsInProgress == null)
				{
					this.device.GetFrameStreamsInProgress -= device_GetFrameStreamsInProgress;
				}
			}
		}

		private void device_GetFrameStreamsInProgress(IAMCamera sender, GetFrameStreamsInProgressArgs args)
		{
			var handler = this.getFrameStreamsInProgress;
			if (handler != null)
			{
				handler(this, args);
			}
		}

		[NonSerialized]
		protected TemplateLoadingFinishedHandler templateLoadingFinished;
		public virtual event TemplateLoadingFinishedHandler TemplateLoadingFinished
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				templateLoadingFinished -= value;
				templateLoadingFinished += value;

				this.device.TemplateLoadingFinished += device_TemplateLoadingFinished;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				templateLoadingFinished -= value;

				if (templateLoadingFinished == null)
				{
					this.device.TemplateLoadingFinished -= device_TemplateLoadingFinished;
				}
			}
		}

		private void device_TemplateLoadingFinished(IAMCamera sender, bool status)
		{
			var handler = templateLoadingFinished;
			if (handler != null)
			{
				handler(this, status);
			}
		}

		[NonSerialized]
		protected TemplateLoadingInProgressHandler templateLoadingInProgress;
		public virtual event TemplateLoadingInProgressHandler TemplateLoadingInProgress
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				templateLoadingInProgress -= value;
				templateLoadingInProgress += value;

				this.device.TemplateLoadingInProgress += device_TemplateLoadingInProgress;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				templateLoadingInProgress -= value;

				if (templateLoadingInProgress == null)
				{
					this.device.TemplateLoadingInProgress -= device_TemplateLoadingInProgress;
				}
			}
		}

		private void device_TemplateLoadingInProgress(IAMCamera sender, int percent)
		{
			var handler = templateLoadingInProgress;
			if (handler != null)
			{
				handler(this, percent);
			}
		}

		[NonSerialized]
		protected FrameRecivedHandler сaptureAudioFrameRecived;
		/// <summary>
		/// Public event name and device event use the spelling CapitureAudioFrameRecived; the
		/// backing field and relay method have their own names, shown as they stand.
		/// </summary>
		public virtual event FrameRecivedHandler CapitureAudioFrameRecived
        {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.сaptureAudioFrameRecived -= value;
				this.сaptureAudioFrameRecived += value;

				this.device.CapitureAudioFrameRecived += device_CaptureAudioFrameRecived;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.сaptureAudioFrameRecived -= value;

				if (this.сaptureAudioFrameRecived == null)
				{
					this.device.CapitureAudioFrameRecived -= device_CaptureAudioFrameRecived;
				}
			}
		}

		private void device_CaptureAudioFrameRecived(object sender, object frameData)
		{
			var handler = сaptureAudioFrameRecived;
			if (handler != null)
			{
				handler(this, frameData);
			}
		}

		[NonSerialized]
		protected ExternalEventRaiseHandler externalEventRaise;
		public virtual event ExternalEventRaiseHandler ExternalEventRaise
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				externalEventRaise -= value;
				externalEventRaise += value;

				this.device.ExternalEventRaise += device_ExternalEventRaise;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				externalEventRaise -= value;

				if (externalEventRaise == null)
				{
					this.device.ExternalEventRaise -= device_ExternalEventRaise;
				}
			}
		}

		/// <summary>
		/// External events keep their type and parameter array and are re-raised with the wrapper
		/// as sender.
		/// </summary>
		private void device_ExternalEventRaise(object sender, ExternalEventType eventType, object[] param)
		{
			var handler = externalEventRaise;
			if (handler != null)
			{
				handler(this, eventType, param);
			}
		}

		/// <summary>
		/// Backing delegate for the tour-start event; the relay below forwards the tour number
		/// reported by the device.
		/// </summary>
		protected TourStartedHandler tourStartedHandlers;
		/// <summary>
		/// Возникает при начале проигрывания тура.
		/// </summary>
		public virtual event TourStartedHandler TourStartedHandlers
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				tourStartedHandlers -= value;
				tourStartedHandlers += value;

				this.device.TourStartedHandlers += device_TourStartedHandlers;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				tourStartedHandlers -= value;

				if (tourStartedHandlers == null)
				{
					this.device.TourStartedHandlers -= device_TourStartedHandlers;
				}
			}
		}

		private void device_TourStartedHandlers(IAMCamera sender, int tourNum)
		{
			var handler = tourStartedHandlers;
			if (handler != null)
			{
				handler(this, tourNum);
			}
		}

		[NonSerialized]
		protected TourStopedHandler tourStopedHandlers;
		/// <summary>
		/// Возникает при окончании проигрывания тура.
		/// </summary>
		public virtual event TourStopedHandler TourStopedHandlers
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				tourStopedHandlers -= value;
				tourStopedHandlers += value;

				this.device.TourStopedHandlers += device_TourStopedHandlers;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				tourStopedHandlers -= value;

				if (tourStopedHandlers == null)
				{
					this.device.TourStopedHandlers -= device_TourStopedHandlers;
				}
			}
		}

		/// <summary>
		/// Tour stop carries no data, so only the wrapper is passed.
		/// </summary>
		private void device_TourStopedHandlers(IAMCamera sender)
		{
			var handler = this.tourStopedHandlers;
			if (handler != null)
			{
				handler(this);
			}
		}

		[NonSerialized]
		protected AudioDetectorSignalGetHandler audioDetectorPacketReceived;
		public virtual event AudioDetectorSignalGetHandler AudioDetectorPacketReceived
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				audioDetectorPacketReceived -= value;
				audioDetectorPacketReceived += value;

				this.device.AudioDetectorPacketReceived += device_AudioDetectorPacketReceived;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				audioDetectorPacketReceived -= value;

				if (audioDetectorPacketReceived == null)
				{
					this.device.AudioDetectorPacketReceived -= device_AudioDetectorPacketReceived;
				}
			}
		}

		private void device_AudioDetectorPacketReceived(object sender, AudioDetectionSignalGetArgs signal)
		{
			var handler = audioDetectorPacketReceived;
			if (handler != null)
			{
				handler(this, signal);
			}
		}

		/// <summary>
		/// The properties from here on read and write straight through to whichever device object
		/// is current at the moment of the call.
		/// </summary>
		public SupportFunctions CamSupportFunctions
		{
			get { return device.CamSupportFunctions; }
		}

		public Peldatro.Camera.ICapabilities Capabilities
		{
			get { return device.Capabilities; }
		}

		public IDeviceAlarms Alarms
		{
			get { return device.Alarms; }
		}

		/// <summary>
		/// The setter writes into the current device, so a value set before a type change lives on
		/// only if CopyToNewSeries carries it over.
		/// </summary>
		public VideoSource.PTZAction ActionOnPTZEvent
		{
			get
			{
				return device.ActionOnPTZEvent;
			}

			set
			{
				device.ActionOnPTZEvent = value;
			}
		}

		public FirmwareVersion ActivexVersion
		{
			get
			{
				return device.ActivexVersion;
			}
		}

		public bool IsHardwareTitleUsing
		{
			get
			{
				return device.IsHardwareTitleUsing;
			}
		}

		public AudioDetectorSettings AudioDetectorSettings
		{
			get
			{
				return device.AudioDetectorSettings;
			}

			set
			{
				device.AudioDetectorSettings = value;
			}
		}

		public DeviceProfiles Profiles
		{
			get
			{
				return device.Profiles;
			}

			set
			{
				device.Profiles = value;
			}
		}

		public IEnumerable<MotionDetectorState> AvailableStates
		{
			get
			{
				return device.AvailableStates;
			}
		}

		/// <summary>
		/// Returns the current device's event, so after a swap this property yields the new
		/// device's event rather than the one waited on before.
		/// </summary>
		public ManualResetEventSlim AwaitReconnectEvent
		{
			get { return device.AwaitReconnectEvent; }
		}

		public bool Brush
		{
			get { return device.Brush; }
			set { device.Brush = value; }
		}

		public int CameraID
		{
			get { return device.CameraID; }
			set { device.CameraID = value; }
		}

		/// <summary>
		/// Held on the wrapper rather than the device, so it is unaffected by device swaps. Only
		/// the DeviceInfo constructor assigns it.
		/// </summary>
		public string DeviceUUID { get; private set; }

		public string CameraTitle
		{
			get { return device.CameraTitle; }
		}

		public object CamID
		{
			get { return device.CamID; }
			set { device.CamID = value; }
		}

		public string CamModel
		{
			get { return device.CamModel; }
			set { device.CamModel = value; }
		}

		public string MarketingModel
		{
			get { return device.MarketingModel; }
		}

		public VideoResolution CamResolution
		{
			get { return device.CamResolution; }
		}

		public string ChannelName
		{
			get { return device.ChannelName; }
			set { device.ChannelName = value; }
		}

		public uint ChannelNum
		{
			get { return device.ChannelNum; }
			set { device.ChannelNum = value; }
		}

		public DVS_MACHINE_TYPE ChineseDeviceType
		{
			get { return device.ChineseDeviceType; }
			set { device.ChineseDeviceType = value; }
		}

		public ConString conString
		{
			get { return device.conString; }
			set { device.conString = value; }
		}

		public string DeviceGroup
		{
			get { return device.DeviceGroup; }
		}

		public string DeviceName
		{
			get { return device.DeviceName; }
			set { device.DeviceName = value; }
		}

		public string DisplayOnMultyScreenProfileKey
		{
			get { return device.DisplayOnMultyScreenProfileKey; }
			set { device.DisplayOnMultyScreenProfileKey = value; }
		}

		public string DisplayOnFullScreenProfileKey
		{
			get { return device.DisplayOnFullScreenProfileKey; }
			set { device.DisplayOnFullScreenProfileKey = value; }
		}

		public bool EnableGetMacByARP
		{
			get { return device.EnableGetMacByARP; }
			set { device.EnableGetMacByARP = value; }
		}

		public FirmwareVersion FirmwareVersion
		{
			get { return device.FirmwareVersion; }
			set { device.FirmwareVersion = value; }
		}

		public string FirmwareVersionRaw
		{
			get { return device.FirmwareVersionRaw; }
			set { device.FirmwareVersionRaw = value; }
		}

		public int FPS
		{
			get { return device.FPS; }
		}

		public bool IsAudioDetectorEnable
		{
			get { return device.IsAudioDetectorEnable; }
			set { device.IsAudioDetectorEnable = value; }
		}

		public bool IsAudioOn
		{
			get { return device.IsAudioOn; }
			set { device.IsAudioOn = value; }
		}

		public bool IsAudioEnabled
		{
			get { return device.IsAudioEnabled; }
		}

		/// <summary>
		/// Comes from Capabilities.Ptz instead of a dedicated device flag like the neighbouring
		/// support properties.
		/// </summary>
		public bool IsAutoStopPTZBrush
		{
			get { return this.Capabilities.Ptz.AutoStopBrushSupported; }
		}

		public bool IsZenrorelEnabled
		{
			get { return device.IsZenrorelEnabled; }
		}

		public bool isCameraMoving
		{
			get { return device.isCameraMoving; }
			set { device.isCameraMoving = value; }
		}

		public bool IsCamModelEmpty
		{
			get { return device.IsCamModelEmpty; }
		}

		public bool IsFirmwareVersionCheck
		{
			get { return device.IsFirmwareVersionCheck; }
			set { device.IsFirmwareVersionCheck = value; }
		}

		public bool IsIntercom
		{
			get { return device.IsIntercom; }
		}

		public IIntercom Intercom
		{
			get
			{
				return device.Intercom;
			}
		}

		public bool IsMaxResolution
		{
			get { return device.IsMaxResolution; }
		}

		public bool IsPictureCapturingOn
		{
			get { return device.IsPictureCapturingOn; }
			set { device.IsPictureCapturingOn = value; }
		}

		public bool IsTalkOn
		{
			get { return device.IsTalkOn; }
			set { device.IsTalkOn = value; }
		}

		public bool IsTalkEnabled
		{
			get { return device.IsTalkEnabled; }
		}

		public bool IsAudioSupported
		{
			get { return device.IsAudioSupported; }
		}

		public bool isBrushSupported
		{
			get { return device.isBrushSupported; }
		}

		public bool isFocusSupported
		{
			get { return device.isFocusSupported; }
		}

		public bool isAutoFocusSupported
		{
			get { return device.isAutoFocusSupported; }
		}

		public bool isLampSupported
		{
			get { return device.isLampSupported; }
		}

		public bool IsMotionDetectorSupport
		{
			get { return device.IsMotionDetectorSupport; }
		}

		public bool IsOutAudioSupported
		{
			get { return device.IsOutAudioSupported; }
		}

		public bool isPanSupported
		{
			get { return device.isPanSupported; }
		}

		public bool IsSensorSupport
		{
			get { return device.IsSensorSupport; }
		}

		public bool IsOutputSensorSupported
		{
			get { return device.IsOutputSensorSupported; }
		}

		public bool isTiltSupported
		{
			get { return device.isTiltSupported; }
		}

		public bool IsUpdatePTZProtocolSupported
		{
			get { return device.IsUpdatePTZProtocolSupported; }
		}

		public bool isZoomSupported
		{
			get { return device.isZoomSupported; }
		}

		/// <summary>
		/// Constant false for every inner device type.
		/// </summary>
		public bool isEPTZSupported
		{
			get { return false; }
		}

		public bool Lamp
		{
			get { return device.Lamp; }
			set { device.Lamp = value; }
		}

		public DateTime LastMotionDetectionAlarmTime
		{
			get { return device.LastMotionDetectionAlarmTime; }
		}

		public DateTime LastInputDetectionAlarmTime
		{
			get { return device.LastInputDetectionAlarmTime; }
		}

		public byte[] MacAddress
		{
			get { return device.MacAddress; }
			set { device.MacAddress = value; }
		}

		public bool IsMotionDetectionAlarmOnRaised
		{
			get { return device.IsMotionDetectionAlarmOnRaised; }
		}

		/// <summary>
		/// Plain auto-property stored on the wrapper and not forwarded to the device.
		/// </summary>
		public bool IsMotionDetectorHandlerNeeded { get; set; }

		public bool NeedReboot
		{
			get { return device.NeedReboot; }
		}

		public bool NeedReconnect
		{
			get { return device.NeedReconnect; }
			set { device.NeedReconnect = value; }
		}

		public CameraNetworkSettings NetworkSettings
		{
			get { return device.NetworkSettings; }
		}

		public CameraNote Note
		{
			get { return device.Note; }
		}

		public IOutputContactProgram[] OutputContactProgramList
		{
			get { return device.OutputContactProgramList; }
		}

		public ProfileInfoSearchParams PreferredProfileSearchParams
		{
			get { return device.PreferredProfileSearchParams; }
			set { device.PreferredProfileSearchParams = value; }
		}

		public DataSet PresetConfig
		{
			get { return device.PresetConfig; }
			set { device.PresetConfig = value; }
		}

		public NET_PROTOCOL_TYPE Protocol
		{
			get { return device.Protocol; }
			set { device.Protocol = value; }
		}

		public ConnectionMethods ConnectionMethod
		{
			get { return device.ConnectionMethod; }
		}

		public IPTZController PtzController
		{
			get { return device.PtzController; }
			set
			{
				device.PtzController = value;
			}
		}

		public IAMPTZ ptzCtrl
		{
			get { return device.ptzCtrl; }
		}

		public TimeSpan RebootInterval
		{
			get
			{
				return device.RebootInterval;
			}
		}

		public TimeSpan ConnectInterval
		{
			get
			{
				return device.ConnectInterval;
			}
		}

		public UserSecurityLevelType SecurityLevel
		{
			get
			{
				return device.SecurityLevel;
			}
		}

		public INetworkTimeoutAggregator NetworkTimeouts
		{
			get { return device.NetworkTimeouts;}
			set { device.NetworkTimeouts = value; }
		}

		public bool IsInputDetectionAlarmOnRaised
		{
			get { return device.IsInputDetectionAlarmOnRaised; }
		}

		public CameraSpecialParams SpecialParams
		{
			get
			{
				return device.SpecialParams;
			}

			set
			{
				device.SpecialParams = value;
			}
		}

		public ConStatus status
		{
			get { return device.status; }
			set { device.status = value; }
		}

		public StreamInfo StreamInfo
		{
			get { return device.StreamInfo; }
		}

		public int TourStarted
		{
			get { return device.TourStarted; }
		}

		public CamType type
		{
			get { return device.type; }
		}

		public bool UserDisconnectedFlag
		{
			get
			{
				return device.UserDisconnectedFlag;
			}

			set
			{
				device.UserDisconnectedFlag = value;
			}
		}

		public DateTime UserPTZLastTimeAction
		{
			get
			{
				return device.UserPTZLastTimeAction;
			}

			set
			{
				device.UserPTZLastTimeAction = value;
			}
		}

		public StreamState VideoStreamState
		{
			get
			{
				return device.VideoStreamState;
			}
		}

		public WasherConfiguration WasherConfiguration
		{
			get { return device.WasherConfiguration; }
		}

		public FirmwareVersion WebServerVersion
		{
			get
			{
				return device.WebServerVersion;
			}

			set
			{
				device.WebServerVersion = value;
			}
		}
		
		public bool IsAutoRebootAfterDefaultReset
		{
			get
			{
				return device.IsAutoRebootAfterDefaultReset;
			}
		}

		public bool IsDefaultNetworkSettingsSupported
		{
			get
			{
				return device.IsDefaultNetworkSettingsSupported;
			}
		}

		/// <summary>
		/// Text comes from the inner device, so it changes after a type swap.
		/// </summary>
		public override string ToString()
		{
			return device.ToString();
		}

		#region Функции для работы с камерами серии B900

		/// <summary>
		/// Считывает системные опции в новый экземпляр класса
		/// </summary>
		/// <param name="conString">Параметры подключения</param>
		/// <param name="insertAuthParamsIntoRequestString">При true в строку запроса добавляются логин и пароль</param>
		/// <returns>Объект, содержащий системные настройки, или null при неудаче</returns>
		public static BSeriesSystemOptions GetSystemInfo(ConString conString, bool insertAuthParamsIntoRequestString, CancellationToken token = default)
		{
			// Makes up to two attempts. Each attempt first checks that the HTTP port is reachable
			// and then requests system info, parsing a successful reply. If the host is
			// unreachable on both attempts it throws HostUnreachableException. An authorization
			// failure is not retried and is thrown at once wrapped in
			// CameraParamsReceptionException. Any other error is retried once and then wrapped the
			// same way. In this code the method returns parsed options or throws; it does not
			// return null.
			CameraResponse response = null;
			var systemInfo = new BSeriesSystemOptions();

			// The reachability timeout is looked up per IP from the default timeout aggregator.
			int timeout = NetworkTimeoutAggregator.Default.GetHostAccessibleTimeoutByIP(conString.ip);
			//Повторить запрос указанное кол-во раз в случае ошибки
			int tryCount = 2;
			// Trace: on attempt i=0 the request throws a generic exception, which is not an
			// authorization error and not the last attempt, so it continues. On i=1 the request
			// succeeds, the reply is parsed, and break leaves the loop.
			for (int i = 0; i < tryCount; i++)
			{
				// A closed port on the first pass just moves to the second pass; only the last
				// pass turns it into HostUnreachableException.
				if (!ConString.IsHostAndPortAccessible(conString.ip, conString.HttpPort, timeout, AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp, false))
				{
					if (i == tryCount - 1)
					{
						throw new VideoSource.HostUnreachableException(conString.ip, conString.HttpPort);
					}

					continue;
				}

				try
				{
					// When the flag is set, login and password are inserted into the query string
					// as they are. Otherwise the bare CGI path is requested.
					response = HttpSource.GetCameraResponse
					(
						insertAuthParamsIntoRequestString ? "/cgi-bin/systeminfo_cgi?user=" + conString.login + "&pwd=" + conString.password : "/cgi-bin/systeminfo_cgi",
						conString,
						NetworkTimeoutAggregator.Default,
						0,
						null,
						token
					);

					// A non-200 status, or a body that contains the text "Request failed", is
					// treated as a camera error. Newlines in the body are replaced by spaces so
					// the exception message stays on one line.
					if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf("Request failed") >= 0)
					{
						throw new CameraErrorResponseException(conString, response.BodyLinesStr.Replace('\n', ' '), response.ResponseCode);
					}

					systemInfo = ParseSystemOptions(response.BodyLines);
				}
				catch (ThreadAbortException)
				{
					throw;
				}
				catch (Exception e)
				{
					// If the failure is or contains a CameraUnauthorizedResponseException, as
					// tested by CheckInnerException, a second attempt cannot help, so it throws
					// immediately; on the last attempt any failure throws.
					if (e.CheckInnerException(x => x is CameraUnauthorizedResponseException) || (i == tryCount - 1))
					{
						throw new CameraParamsReceptionException(conString, "GetSystemInfo", e);
					}

					continue;
				}

				// Reached only after a successful parse, ending the retry loop.
				break;
			}

			return systemInfo;
		}

		/// <summary>
		/// Асинхронно считывает системные опции в новый экземпляр класса
		/// </summary>
		/// <param name="conString">Параметры подключения</param>
		/// <param name="insertAuthParamsIntoRequestString">При true в строку запроса добавляются логин и пароль</param>
		/// <param name="cancelToken">Токен отмены</param>
		/// <returns>Объект, содержащий системные настройки, или null при неудаче</returns>
		public static async Task<BSeriesSystemOptions> GetSystemInfoAsync(ConString conString, bool insertAuthParamsIntoRequestString, CancellationToken cancelToken = default)
		{
			try
			{
				// Single attempt with no reachability pre-check. The URL is built from HttpHost,
				// and credentials are added to the query only when the flag is set.
				string reqStr = insertAuthParamsIntoRequestString ? "http://" + conString.HttpHost + "/cgi-bin/systeminfo_cgi?user=" + conString.login + "&pwd=" + conString.password : "http://" + conString.HttpHost + "/cgi-bin/systeminfo_cgi";

				// The HttpClient is created per call and disposed with the using block.
				using (var httpClient = HttpSource.GetHttpClient(conString, NetworkTimeoutAggregator.Default))
				{
					// ConfigureAwait(false) lets the rest of the method continue on any thread,
					// which avoids waiting for a UI context when a caller blocks on the task.
					CameraResponse response = await CameraResponse.FromHttpClientAsync(httpClient, reqStr, null, null, null, cancelToken).ConfigureAwait(false);

					// Unlike the synchronous version, the HTTP status code is not checked here;
					// only the "Request failed" text in the body marks an error.
					if (response.BodyLinesStr.IndexOf("Request failed") >= 0)
					{
						throw new CameraErrorResponseException(conString, response.BodyLinesStr.Replace('\n', ' '), response.ResponseCode);
					}

					return ParseSystemOptions(response.BodyLines);
				}
			}
			catch (Exception e)
			{
				// Every failure, cancellation included, reaches the caller as
				// CameraParamsReceptionException with the original exception inside.
				throw new CameraParamsReceptionException(conString, "GetSystemInfoAsync", e);
			}
		}

		/// <summary>
		/// Преобразует ответ камеры в объект системных параметров
		/// </summary>
		/// <param name="response">Ответ камеры</param>
		/// <returns>Системные опции</returns>
		private static BSeriesSystemOptions ParseSystemOptions(Hashtable response)
		{
			// Reads a Hashtable of lowercase keys from the CGI reply. Each key is optional, and a
			// missing one leaves that field at the default of a fresh BSeriesSystemOptions.
			string param = string.Empty;

			//Возвращаемый класс
			var systemOptions = new BSeriesSystemOptions();

			param = "softwareversion";
			// Contains and the indexer look keys up exactly, so the keys must match the lowercase
			// spelling used here.
			if (response.Contains(param))
			{
				systemOptions.SysVer = response[param].ToString();
			}

			param = "devicemodel";
			if (response.Contains(param))
			{
				systemOptions.SysModel = BCamModels.ConvertDeviceModelToMarketingAlias(response[param].ToString());
			}

			param = "hostname";
			if (response.Contains(param))
			{
				systemOptions.SysName = response[param].ToString();
			}

			param = "channelnum";
			if (response.Contains(param))
			{
				// Convert.ToByte throws on non-numeric text or values above 255, for example
				// "300". In GetSystemInfo that exception counts as a failed attempt.
				systemOptions.SysInputNum = Convert.ToByte(response[param]);
			}

			param = "standard";
			if (response.Contains(param))
			{
				TVSystem parsedTvSystem = TVSystem.NONE;
				// Case-insensitive parse whose boolean result is ignored; on failure TryParse sets
				// the out value to the enum's default value.
				Enum.TryParse(response[param].ToString(), true, out parsedTvSystem);
				systemOptions.SysStandart = parsedTvSystem;
			}

			param = "deviceid";
			if (response.Contains(param))
			{
				systemOptions.SysID = Convert.ToUInt32(response[param]);
			}

			param = "zenrorel";
			if (response.Contains(param))
			{
				// Only the exact text "1" enables ZenroRel; "true", "01" or any other value means
				// false.
				systemOptions.ZenroRelEnabled = response[param].ToString() == "1" ? true : false;
			}

			// Fallback model: a reply with channelnum=8 and no usable devicemodel gets SysModel
			// "B-1018". Any other channel count leaves the model empty.
			if(String.IsNullOrEmpty(systemOptions.SysModel) && systemOptions.SysInputNum == 8)
			{
				systemOptions.SysModel = "B-1018";
			}

			return systemOptions;
		}

		/// <summary>
		/// Converts the model string to a machine type with CalculateDeviceType and then applies
		/// the machine-type rules below.
		/// </summary>
		private DeviceType GetDeviceType(ConString conString, string camModel, out BSeriesSystemOptions sysOpts)
		{
			DVS_MACHINE_TYPE deviceType = BSeriesBaseCamera.CalculateDeviceType(camModel);
			return GetDeviceType(conString, deviceType, out sysOpts);
		}

		/// <summary>
		/// Chooses between offline and online detection. With an empty login no request is made and
		/// the machine type alone decides. With a known machine type, a request is made only for
		/// ZenroRel-compatible types, and only a non-SDK answer from that request is used. With an
		/// unknown machine type the camera is always asked.
		/// </summary>
		private DeviceType GetDeviceType(ConString conString, DVS_MACHINE_TYPE deviceType, out BSeriesSystemOptions sysOpts)
		{
			sysOpts = null;

			// No login means the camera cannot be queried with credentials, so the result relies
			// entirely on the machine type.
			if (String.IsNullOrEmpty(conString.login))
			{
				return GetDeviceTypeByMachineType(deviceType);
			}

			//Если известен какой-то дифференциатор, то можно запрашивать параметры только в спорных случаях, когда не достаточно данных, заложенных ранее
			if (deviceType != DVS_MACHINE_TYPE.unknown)
			{
				// Firmware can turn such a device into an SDK one, so it is queried on every
				// construction instead of trusting the stored machine type.
				if(BCamModels.IsDeviceZenroRelCompatible(deviceType))
				{
					//ZenroRel в обновлении может замениться на SDK, поэтому запрашиваем каждый раз
					try
					{
						// If the request answers CameraSDK, execution falls through to the
						// machine-type mapping. sysOpts keeps the queried options and the
						// constructors still apply them with UpdateParams.
						var type = GetDeviceTypeByRequest(conString, out sysOpts);
						if (type != DeviceType.CameraSDK)
						{
							return type;
						}
					}
					catch (ThreadAbortException)
					{
						throw;
					}
					catch(HostUnreachableException e)
					{
						// An unreachable host is only published through the exception manager, and
						// the type then comes from the machine type. Other exceptions propagate to
						// the constructor.
						ExceptionManager.Publish(e);
					}
				}

				//если модель не вызвала проблем при инициализации, то тип не требует уточнения
				return GetDeviceTypeByMachineType(deviceType);
			}

			//Если нет какого-либо дифференциатора, то узнаем тип устройства по запросу параметров
			return GetDeviceTypeByRequest(conString, out sysOpts);
		}

		/// <summary>
		/// Defaults to CameraSDK. A CameraParamsReceptionException is swallowed and leaves sysOpts
		/// null with the SDK default, while an unreachable host is rethrown. After that, a
		/// connection whose HttpPort equals its data port is rejected with ArgumentException unless
		/// the queried model is SM series.
		/// </summary>
		private DeviceType GetDeviceTypeByRequest(ConString conString, out BSeriesSystemOptions sysOpts)
		{
			sysOpts = null;
			var type = DeviceType.CameraSDK;

			// A null connection string or an empty IP fails before any network access.
			if (conString == null || String.IsNullOrEmpty(conString.ip))
			{
				throw new ArgumentNullException("connectionString");
			}

			// The request always includes credentials in the query string.
			try
			{
				sysOpts = GetSystemInfo(conString, true);
				type = GetDeviceTypeBySystemOptions(sysOpts);
			}
			catch (ThreadAbortException)
			{
				throw;
			}
			catch(HostUnreachableException)
			{
				// Rethrowing lets GetDeviceType decide how to treat an unreachable host; the
				// reception failure below is swallowed instead.
				throw;
			}
			catch (CameraParamsReceptionException)
			{ }

			//Если HttpPort равен port (сразу после сброса), то SDK-команды не работают => нужно перевести камеру в ZenroRel и протестировать
			if (conString.HttpPort == conString.port)
			{
				// This check also runs after a swallowed reception failure; then sysOpts is null
				// and IsSMSeries receives null.
				if (!BCamModels.IsSMSeries(sysOpts?.SysModel))
				{
					throw new ArgumentException(ErrorMessages.EqualPortException);
				}
			}

			return type;
		}

		/// <summary>
		/// The order of checks decides the result. A ZenroRel model, or a compatible model with
		/// ZenroRelEnabled, gives CameraZenroRel. An empty model with 0 or 4 inputs gives
		/// CameraSDK. The names "DK103M", DKS and TFR give their own types. Everything else,
		/// including an empty model with another input count, gives CameraAPI. Null options throw
		/// ArgumentNullException, which is outside the try.
		/// </summary>
		internal static DeviceType GetDeviceTypeBySystemOptions(BSeriesSystemOptions systemOptions)
		{
			if (systemOptions == null)
			{
				throw new ArgumentNullException(nameof(systemOptions));
			}

			try
			{
				//..по ZenroRel
				if
				(
					BCamModels.IsDeviceZenroRel(systemOptions.SysModel)

					|| (

						BCamModels.IsDeviceZenroRelCompatible(systemOptions.SysModel, false)
						&& systemOptions.ZenroRelEnabled

					)
				)
				{
					// Example: SysModel ZenroRel-compatible with ZenroRelEnabled false skips this
					// branch and, if it is not DK103M, DKS or TFR, ends up as CameraAPI.
					return DeviceType.CameraZenroRel;
				}


				//..по количеству каналов (припаздывает выключение ZenroRel)
				if(String.IsNullOrEmpty(systemOptions.SysModel))
				{
					// Example: SysModel empty with SysInputNum 4 returns CameraSDK, while SysModel
					// empty with SysInputNum 2 falls through to CameraAPI. An input count of 8
					// never arrives here with an empty model, because the parser fills in
					// "B-1018".
					if (systemOptions.SysInputNum == 0 || systemOptions.SysInputNum == 4)
					{
						return DeviceType.CameraSDK;
					}
				}

				//Отдельные случаи
				else
				{
					//..или по модели устройства (отдельно или по семейству)
					if (systemOptions.SysModel == "DK103M")
					{
						// Exact, case-sensitive match on "DK103M"; the other families are tested
						// through BCamModels.
						return DeviceType.DeviceDK103M;
					}

					if (BCamModels.IsDKSSeries(systemOptions.SysModel))
					{
						return DeviceType.DeviceDKS;
					}

					if (BCamModels.IsTFRSeries(systemOptions.SysModel))
					{
						return DeviceType.DeviceTFR;
					}
				}

				// Default for any non-empty model not matched above, and for an empty model whose
				// input count is not 0 or 4.
				return DeviceType.CameraAPI;
			}
			catch (ThreadAbortException)
			{
				throw;
			}
			catch
			{
				// Any exception thrown while classifying, other than a thread abort, makes the
				// result CameraSDK.
				return DeviceType.CameraSDK;
			}
		}

		/// <summary>
		/// Определяет тип устройства по его дифференциаторам и модели
		/// </summary>
		/// <param name="deviceType">Дифференциатор сети</param>
		/// <returns>Тип устройства</returns>
		private static DeviceType GetDeviceTypeByMachineType(DVS_MACHINE_TYPE deviceType)
		{
			// Mapping without network access, checked in order: DK103M, then TFR, then DKS, then
			// API or ZenroRel-compatible, then ZenroRel.
			if (deviceType == DVS_MACHINE_TYPE.DK103M_MachineType)
			{
				return DeviceType.DeviceDK103M;
			}

			if (BCamModels.IsTFRSeries(deviceType))
			{
				return DeviceType.DeviceTFR;
			}

			if (BCamModels.IsDKSSeries(deviceType))
			{
				return DeviceType.DeviceDKS;
			}

			// A ZenroRel-compatible machine type maps to CameraAPI here, while the options-based
			// rules can send the same device to CameraZenroRel when ZenroRelEnabled is set.
			if (BCamModels.IsDeviceAPI(deviceType) || BCamModels.IsDeviceZenroRelCompatible(deviceType))
			{
				return DeviceType.CameraAPI;
			}

			if (BCamModels.IsDeviceZenroRel(deviceType))
			{
				return DeviceType.CameraZenroRel;
			}

			// Any machine type not matched above, unknown included, is treated as CameraSDK.
			return DeviceType.CameraSDK;
		}

		/// <summary>
		/// Asks BSeriesBaseCamera for the account's level over the given connection; only the exact
		/// value Viewer returns true.
		/// </summary>
		private bool IsUserSecurityLevelViewer(ConString conString)
		{
			return BSeriesBaseCamera.TryGetUserSecurityLevel(conString) == UserSecurityLevelType.Viewer;
		}

		#endregion /Функции для работы с камерами серии B900

		#region Generated

		/// <summary>
		/// Each forwarding method below calls whichever device is current at the time of the call,
		/// so after a type change the same wrapper method runs on the new class.
		/// </summary>
		public int StartAudio()
		{
			return device.StartAudio();
		}

		public int StopAudio()
		{
			return device.StopAudio();
		}

		public int StartOutAudio(Camera.TalkHandler.IFrameProviderFactory frameProviderFactory = null)
		{
			return device.StartOutAudio(frameProviderFactory);
		}

		public int StopOutAudio()
		{
			return device.StopOutAudio();
		}

		public Camera.TalkHandler.ITalkHandler GetTalkHandler()
		{
			return device.GetTalkHandler();
		}

		public AudioVideoStreamParameters GetCapitureAudioSettings()
		{
			return device.GetCapitureAudioSettings();
		}

		public IAMTextOverlay GetOSDConfig()
		{
			return device.GetOSDConfig();
		}

		public HHERR_CODE SetOSDConfig(IAMTextOverlay opt)
		{
			return device.SetOSDConfig(opt);
		}

		public bool CheckTitle(string title, ref string allowRule, ref string restrictedChar)
		{
			return device.CheckTitle(title, ref allowRule, ref restrictedChar);
		}

		public void RefreshAvailableProfiles()
		{
			device.RefreshAvailableProfiles();
		}

		public bool FindAndSetCurrentProfile(ProfileInfoSearchParams parameters, bool matchAllParameters = false)
		{
			return device.FindAndSetCurrentProfile(parameters, matchAllParameters);
		}

		public VideoProfileInfo FindProfileByParameters(ProfileInfoSearchParams parameters, bool matchAllParameters = false)
		{
			return device.FindProfileByParameters(parameters, matchAllParameters);
		}

		public IAMCamera GetCopyForProfile(int profile)
		{
			return device.GetCopyForProfile(profile);
		}

		public IAMVideoOptions GetVideoConfig()
		{
			return device.GetVideoConfig();
		}

		public HHERR_CODE SetVideoConfig(IAMVideoOptions opt)
		{
			return device.SetVideoConfig(opt);
		}

		public IAMImageOptions GetImageOptions()
		{
			return device.GetImageOptions();
		}

		public void SetImageOptions(IAMImageOptions opt)
		{
			device.SetImageOptions(opt);
		}

		public IAMImageOptions GetDefaultImageOptions()
		{
			return device.GetDefaultImageOptions();
		}

		public IAMImageOptions SetDefaultImageSet()
		{
			return device.SetDefaultImageSet();
		}

		public IAMNetworkOptions GetNetworkConfig()
		{
			return device.GetNetworkConfig();
		}

		public void SetNetworkConfig(IAMNetworkOptions opt)
		{
			device.SetNetworkConfig(opt);
		}

		public MotionDetectorConfig GetMotionDetectorConfig()
		{
			return device.GetMotionDetectorConfig();
		}

		public List<MotionDetectorConfig> GetMotionDetectorConfigList()
		{
			return device.GetMotionDetectorConfigList();
		}

		public void SetMotionDetectorConfig(MotionDetectorConfig config)
		{
			device.SetMotionDetectorConfig(config);
		}

		public void SetMotionDetectorConfigList(List<MotionDetectorConfig> config)
		{
			device.SetMotionDetectorConfigList(config);
		}

		public PinOptions GetSensorConfig()
		{
			return device.GetSensorConfig();
		}

		public HHERR_CODE SetSensorConfig(PinOptions opt)
		{
			return device.SetSensorConfig(opt);
		}

		public IAMSysOptions GetSysConfig()
		{
			return device.GetSysConfig();
		}

		public void SetSysConfig(IAMSysOptions opt)
		{
			device.SetSysConfig(opt);
		}

		public DateTime GetDateTime()
		{
			return device.GetDateTime();
		}

		public HHERR_CODE SetDateTime(DateTime dt)
		{
			return device.SetDateTime(dt);
		}

		public List<UserOptions> GetUserConfig()
		{
			return device.GetUserConfig();
		}

		public HHERR_CODE SetUserConfig(List<UserOptions> opt)
		{
			return device.SetUserConfig(opt);
		}

		public UserSecurityLevelType GetUserSecurityLevel()
		{
			return device.GetUserSecurityLevel();
		}

		public IMaintenanceManager Maintenance
		{
			get { return device.Maintenance; }
		}

		public INetworkManager Network
		{
			get { return device.Network; }
		}

		public ISipOptionsManager SipOptionsManager
		{
			get { return device.SipOptionsManager; }
		}

		public ICloudSettingsManager CloudSettingsManager
		{
			get { return device.CloudSettingsManager; }
		}

		public IAccessControlSettingsManager AccessControlSettingsManager
		{
			get { return device.AccessControlSettingsManager; }
		}

		public IDateTimeSettingsManager DateTimeSettingsManager
		{
			get { return device.DateTimeSettingsManager; }
		}

		public IAccessEventManager AccessEventManager
		{
			get { return device.AccessEventManager; }
		}

		public IIOControllerManager IOControllerManager
		{
			get { return device.IOControllerManager; }
		}

		public ILicensePlatesManager LicensePlatesManager
		{
			get { return device.LicensePlatesManager; }
		}

		public Camera.IAudioSettingsManager AudioSettings
		{
			get { return device.AudioSettings; }
		}

		public static void GetFirmwareVersionByWeb(ConString connectionString, out BSeriesFirmwareVersion kernelVersion, out BSeriesFirmwareVersion webVersion)
		{
			BSeriesBaseCamera.GetFirmwareVersionByWeb(connectionString, out kernelVersion, out webVersion);
		}

		public static BSeriesFirmwareVersion GetActivexVersion(ConString conString)
		{
			return BSeriesBaseCamera.GetActivexVersion(conString);
		}

		public void UpdateActivexVersion()
		{
			device.UpdateActivexVersion();
		}

		public CheckFirmwareStates CheckFirmwareVersion(string file)
		{
			return device.CheckFirmwareVersion(file);
		}

		public CheckFirmwareStates CheckFirmwareFile(string file)
		{
			return device.CheckFirmwareFile(file);
		}

		public void UpdateFirmware(string file, CancellationTokenSource cancelSource = null, bool checkFirmware = true)
		{
			device.UpdateFirmware(file, cancelSource, checkFirmware);
		}

		public FirmwareFileType[] GetFirmwareFileTypes()
		{
			return device.GetFirmwareFileTypes();
		}

		public CheckFirmwareStates CheckFirmwareModel(string file)
		{
			return device.CheckFirmwareModel(file);
		}

		public PTZProtocolConfig GetPTZProtocolConfig()
		{
			return device.GetPTZProtocolConfig();
		}

		public HHERR_CODE SetPTZProtocolConfig(PTZProtocolConfig data)
		{
			return device.SetPTZProtocolConfig(data);
		}

		public void StartTour(DataRow[] inPresetOpt, int number)
		{
			device.StartTour(inPresetOpt, number);
		}

		public void StopTour()
		{
			device.StopTour();
		}

		public void BreakTour()
		{
			device.BreakTour();
		}

		public void StartWasherAndBrush()
		{
			device.StartWasherAndBrush();
		}

		public void SaveWasherOptions()
		{
			device.SaveWasherOptions();
		}

		public void DellWasherOptions()
		{
			device.DellWasherOptions();
		}

		public void CreateNewWasherOptions(int NumP, int WasherDelay, int WasherDuration, int WasherQuanto, int WasherInterval, int BrushDelay,	int BrushDuration)
		{
			device.CreateNewWasherOptions(NumP, WasherDelay, WasherDuration, WasherQuanto, WasherInterval, BrushDelay, BrushDuration);
		}

		public HHERR_CODE UploadPTZProtocol(string path)
		{
			return device.UploadPTZProtocol(path);
		}

		public HHERR_CODE GetVideoStream()
		{
			return device.GetVideoStream();
		}

		public void CloseVideoStream()
		{
			device.CloseVideoStream();
		}

		public void GetVideoStreamWithConnect(TimeSpan timeout)
		{
			device.GetVideoStreamWithConnect(timeout);
		}

		public Bitmap GetPicture()
		{
			return device.GetPicture();
		}

		public void ConfigureVideo(object settings)
		{
			device.ConfigureVideo(settings);
		}

		public HHERR_CODE ConfigureSensor(IntPtr parent)
		{
			return device.ConfigureSensor(parent);
		}

		public bool TryGetForm(SettingsCategory type, out ISettingsChangedNotifier form)
		{
			return device.TryGetForm(type, out form);
		}

		public void ReadCameraTypeParameters(MemoryStream stream)
		{
			device.ReadCameraTypeParameters(stream);
		}

		public void WriteCameraTypeParameters(MemoryStream stream)
		{
			device.WriteCameraTypeParameters(stream);
		}

		public HHERR_CODE LoadTemplate(List<SettingsItemDescription> template)
		{
			return device.LoadTemplate(template);
		}

		public List<SettingsItemDescription> GetTemplate()
		{
			return device.GetTemplate();
		}

		public Player.IAMPlayer GetVideoPlayer()
		{
			return device.GetVideoPlayer();
		}

		public IAMRecorder GetRecorder()
		{
			return device.GetRecorder();
		}

		public IAMDefaultConnectOptions GetDefaultConnectOptions()
		{
			return device.GetDefaultConnectOptions();
		}

		public void SetDefaultParameter(bool saveNetworkSettings = false, bool waitForAvialability = true)
		{
			device.SetDefaultParameter(saveNetworkSettings, waitForAvialability);
		}

		public int GetUploadProgress(string path)
		{
			return device.GetUploadProgress(path);
		}

		public HHERR_CODE FillCamInfo()
		{
			return device.FillCamInfo();
		}

		public bool IsAccessibleCamera(bool throwException = false)
		{
			return device.IsAccessibleCamera(throwException);
		}

		public HHERR_CODE Connect(ConString conString)
		{
			return device.Connect(conString);
		}

		public HHERR_CODE Connect()
		{
			return device.Connect();
		}

		public void ConnectWithAdditionalFunction(ConnectAdditionalFunction functions, TimeSpan timeout)
		{
			device.ConnectWithAdditionalFunction(functions, timeout);
		}

		public HHERR_CODE Disconnect()
		{
			return device.Disconnect();
		}

		public void Reboot(TimeSpan rebootInterval, TimeSpan connectInterval, bool sendRequestToDevice = true, bool waitForAvialability = true)
		{
			device.Reboot(rebootInterval, connectInterval, sendRequestToDevice, waitForAvialability);
		}

		public void ReconnectCam(int delay)
		{
			device.ReconnectCam(delay);
		}

		public virtual void ReconnectVideoStream(TimeSpan timeout)
		{
			device.ReconnectVideoStream(timeout);
		}

		/// <summary>
		/// Returns true without looking at the arguments or the device, so throwException has no
		/// effect here.
		/// </summary>
		public virtual bool AuthorizationParamValidate(ConString conStr, bool throwException = false)
		{
			return true;
		}

		#endregion

		#region IAMCamera interface

		/// <summary>
		/// The copy gets a clone of the inner device and its own type-change subscription, but none
		/// of this instance's event subscribers.
		/// </summary>
		public object Clone()
		{
			return new B900Cam(this);
		}

		/// <summary>
		/// Builds a fresh wrapper around the device's per-channel copy. When this wrapper has no
		/// device, the returned wrapper has none either.
		/// </summary>
		public IAMCamera GetCopyForChannel(uint channel)
		{
			var copy = new B900Cam();

			if (device != null)
			{
				copy.device = (BSeriesBaseCamera) device.GetCopyForChannel(channel);
				// The copy's own handler is attached, so a type change on the channel copy swaps
				// the copy's device and not this one.
				copy.device.DeviceTypeChange += copy.device_DeviceTypeChange;
			}

			return copy;
		}

		public void RestoreFromRepository(DataRow camInfo)
		{
			device.RestoreFromRepository(camInfo);
		}

		#endregion /IAMCamera interface

		#region Overridable methods

		/// <summary>
		/// The type-change handler is detached first so a pending swap does not run against a
		/// device that is being disposed.
		/// </summary>
		public void Dispose()
		{
			device.DeviceTypeChange -= device_DeviceTypeChange;
			device.Dispose();
		}
		#endregion /Overridable methods

		/// <summary>
		/// Leaves device null; the other constructors chain here and must assign device before any
		/// forwarding member is used.
		/// </summary>
		protected B900Cam()
		{
		}

		/// <summary>
		/// Clones the source's device with its Clone method and subscribes this instance to it; a
		/// source without a device yields a copy without one.
		/// </summary>
		protected B900Cam(B900Cam value): this()
		{
			if(value.device != null)
			{
				if (device != null)
				{
					device.DeviceTypeChange -= device_DeviceTypeChange;
				}
				device = (BSeriesBaseCamera) value.device.Clone();
				device.DeviceTypeChange += device_DeviceTypeChange;
			}
		}

		/// <summary>
		/// Производит конструирование без проверки подключения к камере.
		/// </summary>
		public B900Cam(BSeriesBaseCamera value)
		{
			// Wraps the given device as it is, with no type detection or network access; the
			// caller's object becomes the swappable inner device.
			this.device = value;
			device.DeviceTypeChange += device_DeviceTypeChange;
		}

		public B900Cam(ConString connectionString, string camModel = "")
			: this()
		{
			//Определяем тип устройства
			BSeriesSystemOptions sysOpts;
			// Detection may query the camera, so this can throw HostUnreachableException or
			// ArgumentException before any device is created.
			var type = GetDeviceType(connectionString, camModel, out sysOpts);

			switch (type)
			{
				case DeviceType.CameraSDK:
					device = new SDK.CameraSDK(connectionString);
					break;
				case DeviceType.CameraAPI:
					device = new API.CameraAPI(connectionString);
					break;
				case DeviceType.CameraZenroRel:
					device = new ZenroRel.CameraZenroRel(connectionString);
					break;
				case DeviceType.DeviceDK103M:
					device = new API.DeviceDK103M(connectionString);
					break;
				case DeviceType.DeviceDKS:
					device = new API.DeviceDKS(connectionString);
					break;
				case DeviceType.DeviceTFR:
					device = new TFR.DeviceTFR(connectionString);
					break;
			}

			// Options read from the camera take priority. Only when nothing was read does a
			// non-empty camModel get written to both CamModel and NetworkSettings.CameraModel.
			if (sysOpts != null)
			{
				device.UpdateParams(sysOpts);
			}
			else
			{
				// An empty camModel with no queried options leaves the model as the device
				// constructor set it.
				if(!String.IsNullOrEmpty(camModel))
				{
					device.CamModel = camModel;
					device.NetworkSettings.CameraModel = camModel;
				}
			}

			// The subscription is attached after the parameters are applied, so the handler is
			// live only for a fully set-up device.
			device.DeviceTypeChange += device_DeviceTypeChange;
		}

		public B900Cam(DeviceInfo deviceInfo, uint channel)
			: this()
		{
			// Validation comes before ConStringFactory touches the DeviceInfo.
			if (deviceInfo == null)
			{
				throw new ArgumentNullException("deviceInfo");
			}

			// TFR and SM series use the web port as the data port, and all others use DataPort;
			// HttpPort is always the web port. The (ushort) casts run unchecked by default, so a
			// value above 65535 wraps, for example 65536 becomes 0.
			var connectionString = ConStringFactory.FromDeviceInfo(deviceInfo);
			//..т.к. ConStringFactory не знает об особенностях камер (
			if (BCamModels.IsTFRSeries(deviceInfo.Model) || BCamModels.IsSMSeries(deviceInfo.Model))
			{
				connectionString.port = (ushort)deviceInfo.WebPort;
			}
			else
			{
				connectionString.port = (ushort)deviceInfo.DataPort;
			}
			connectionString.HttpPort = (ushort)deviceInfo.WebPort;

			// Null credentials become empty strings. An empty login then means GetDeviceType
			// decides from the machine type without contacting the camera.
			connectionString.login = deviceInfo.Login ?? "";
			connectionString.password = deviceInfo.Password ?? "";

			// Only a BSeriesDeviceInfo gets a device and a type-change subscription; for any other
			// DeviceInfo the rest is skipped and device stays null.
			var bDeviceInfo = deviceInfo as BSeriesDeviceInfo;
			if (bDeviceInfo != null)
			{
				//Если тип не определен, то вычисляем его по модели
				if (bDeviceInfo.DeviceType == null && !String.IsNullOrEmpty(deviceInfo.Model))
				{
					// The machine type is derived from the model only when none is stored. If both
					// are missing, DeviceType.Value below throws InvalidOperationException, so
					// callers must supply one of the two.
					bDeviceInfo.DeviceType = BSeriesBaseCamera.CalculateDeviceType(deviceInfo.Model);
				}

				// The UUID is copied onto the wrapper here, which is the only place it is set.
				this.DeviceUUID = bDeviceInfo.DeviceUUID;

				//Определяем тип устройства
				BSeriesSystemOptions sysOpts;
				// Uses the stored or derived machine type, going to the network only under
				// GetDeviceType's rules.
				var type = GetDeviceType(connectionString, bDeviceInfo.DeviceType.Value, out sysOpts);

				//"Идём" в камеру только в случае, если устройства "нетипичные", и если у пользователя только "Viewer"
				if(!type.In(DeviceType.CameraSDK, DeviceType.CameraZenroRel, DeviceType.DeviceTFR) && IsUserSecurityLevelViewer(connectionString))
				{
					try
					{
						BSeriesSystemOptions requestSysOpts;
						// Re-queries the camera with credentials for a Viewer account when the
						// type is not CameraSDK, CameraZenroRel or DeviceTFR. The options from
						// this request are discarded, and sysOpts from the first detection is what
						// gets applied below.
						type = GetDeviceTypeByRequest(connectionString, out requestSysOpts);
					}
					catch (WebException)
					{
						// A WebException during the re-query forces CameraSDK; a swallowed
						// reception failure inside GetDeviceTypeByRequest also yields CameraSDK.
						type = DeviceType.CameraSDK;
					}
				}

				// Each class is built from the DeviceInfo and channel rather than from the
				// connection string assembled above.
				switch (type)
				{
					case DeviceType.CameraSDK:
						device = new SDK.CameraSDK(deviceInfo, channel);
						break;
					case DeviceType.CameraAPI:
						device = new API.CameraAPI(deviceInfo, channel);
						break;
					case DeviceType.CameraZenroRel:
						device = new ZenroRel.CameraZenroRel(deviceInfo, channel);
						break;
					case DeviceType.DeviceDK103M:
						device = new API.DeviceDK103M(deviceInfo, channel);
						break;
					case DeviceType.DeviceDKS:
						device = new API.DeviceDKS(deviceInfo, channel);
						break;
					case DeviceType.DeviceTFR:
						device = new TFR.DeviceTFR(deviceInfo, channel);
						break;
				}

				// Options are applied only when detection actually read them; otherwise the device
				// keeps what its DeviceInfo constructor set.
				if(sysOpts != null)
				{
					device.UpdateParams(sysOpts);
				}

				// Same rule as in the other constructors: the subscription is attached last.
				device.DeviceTypeChange += device_DeviceTypeChange;
			}
		}

		/// <summary>
		/// Конструирует объекты специфичные для устройства, при этом не пытаясь определить модель устройства (устройство считается ZenroRel*).
		/// </summary>
		public static IAMCamera CreateDeviceWithMacSpecifics(ConString conString, bool ignoreModel = false)
		{
			// Argument errors are thrown before the try and are not wrapped.
			if (conString == null || String.IsNullOrEmpty(conString.ip))
			{
				throw new ArgumentNullException(nameof(conString));
			}

			IAMCamera camera = null;

			try
			{
				// With ignoreModel set, nothing is requested and the device is assumed to be a
				// slim ZenroRel object.
				if (ignoreModel)
				{
						camera = new ZenroRel.CameraZenroRelSlim(conString);
				}
				else
				{
					// Queries without credentials in the query string. Trace: if SysModel comes
					// back empty, the model overload throws ArgumentNullException, which the catch
					// below wraps in ObjectCreatingException.
					BSeriesSystemOptions systemOptions = GetSystemInfo(conString, false);
					camera = CreateDeviceWithMacSpecifics(conString, systemOptions.SysModel);
				}
			}
			catch (ObjectCreatingException)
			{
				// An ObjectCreatingException from the model overload is passed on as it is, so it
				// is not wrapped twice.
				throw;
			}
			catch (Exception e)
			{
				// Any other failure, such as HostUnreachableException or
				// CameraParamsReceptionException from GetSystemInfo, is wrapped with the
				// connection string as source.
				throw new ObjectCreatingException("IAMCamera", conString.ToString(), e);
			}

			return camera;
		}

		/// <summary>
		/// Конструирует объекты специфичные для устройства
		/// </summary>
		public static IAMCamera CreateDeviceWithMacSpecifics(ConString conString, string model)
		{
			// Maps a model name to a slim class without contacting the camera. Null and empty
			// arguments throw ArgumentNullException directly, since those checks come before the
			// try.
			if (conString == null || String.IsNullOrEmpty(conString.ip))
			{
				throw new ArgumentNullException(nameof(conString));
			}

			if (String.IsNullOrEmpty(model))
			{
				throw new ArgumentNullException(nameof(model));
			}

			IAMCamera camera = null;

			try
			{
				// DKS is checked first, so a DKS model gets the DKS slim class even if it would
				// also pass the ZenroRel tests.
				if (BCamModels.IsDKSSeries(model))
				{
					camera = new ZenroRel.DeviceDKSZenroRelSlim(conString);
				}
				else if (BCamModels.IsDeviceZenroRel(model) || BCamModels.IsDeviceZenroRelCompatible(model, false) || BCamModels.IsSMSeries(model))
				{
					// ZenroRel models, models compatible under IsDeviceZenroRelCompatible with
					// false passed, and SM series all share CameraZenroRelSlim.
					camera = new ZenroRel.CameraZenroRelSlim(conString);
				}
				else
				{
					// Thrown inside the try, so callers receive it wrapped in
					// ObjectCreatingException.
					throw new DeviceModelNotSupportedException(model);
				}

				// The raw model text passed in is stored on the camera, not a converted alias.
				camera.CamModel = model;
			}
			catch (Exception e)
			{
				// Here the source text in the exception includes the model as well as the
				// connection string.
				string sourceInfo = $"conString={conString}, model={model}";
				throw new ObjectCreatingException("IAMCamera", sourceInfo, e);
			}

			return camera;
		}

		/// <summary>
		/// Асинхронно создаёт реализацию IAMCamera, специфичную для устройства
		/// </summary>
		/// <param name="conString">Параметры подключения к камере</param>
		/// <param name="ignoreModel">true - при попытке определить тип устройства камера не запрашивается</param>
		/// <returns>Асинхронная задача с результатом в виде наследника IAMCamera</returns>
		public static async Task<IAMCamera> CreateDeviceWithMacSpecificsAsync(ConString conString, bool ignoreModel = false)
		{
			// Mirrors the synchronous factory but awaits GetSystemInfoAsync, which makes one
			// attempt without a reachability pre-check and wraps all failures.
			if (conString == null || String.IsNullOrEmpty(conString.ip))
			{
				throw new ArgumentNullException(nameof(conString));
			}

			IAMCamera camera = null;

			try
			{
				if (ignoreModel)
				{
						camera = new ZenroRel.CameraZenroRelSlim(conString);
				}
				else
				{
					// The await resumes without the captured context, and the model overload then
					// runs synchronously on that thread.
					BSeriesSystemOptions systemOptions = await GetSystemInfoAsync(conString, false).ConfigureAwait(false);
					camera = CreateDeviceWithMacSpecifics(conString, systemOptions.SysModel);
				}
			}
			catch (ObjectCreatingException)
			{
				throw;
			}
			catch (Exception e)
			{
				// Cancellation and network errors reach the caller as ObjectCreatingException
				// carrying the CameraParamsReceptionException from the async query.
				throw new ObjectCreatingException("IAMCamera", conString.ToString(), e);
			}

			return camera;
		}

		/// <summary>
		/// Static pass-through that needs no wrapper instance.
		/// </summary>
		public static string CalculateCamModel(DVS_MACHINE_TYPE dvsType, ConString conString, uint channelNum)
		{
			return BSeriesBaseCamera.CalculateCamModel(dvsType, conString, channelNum);
		}

		/// <summary>
		/// The descriptor table is produced by the device through the out parameter.
		/// </summary>
		public List<FrameStream> GetFrameStreams(TimeSpanBound interval, out DataTable descriptor, bool snapshot)
		{
			return device.GetFrameStreams(interval, out descriptor, snapshot);
		}

		/// <summary>
		/// Открывает браузер с домашней страницей камеры
		/// </summary>
		public void OpenWithIE()
		{
			device.OpenWithIE();
		}

		/// <summary>
		/// Выполняет действия в соответствии с событием, получившие выполнение при интеграции данного объекта в другой проект
		/// </summary>
		/// <param name="sender">Отправитель</param>
		/// <param name="eventType">Событие</param>
		/// <param name="param">Параметры события</param>
		public object OnExternalEventRaise(object sender, ExternalEventType eventType, object[] param)
		{
			return device.OnExternalEventRaise(sender, eventType, param);
		}

		/// <summary>
		/// Awaits the current device's image task with ConfigureAwait(false), so the result is
		/// returned without returning to the caller's context.
		/// </summary>
		public async Task<byte[]> GetImageAsync(ImageFormat imageFormat = null, VideoResolution resolution = null, int timeout = -1, CancellationToken cancelToken = default)
		{
			return await device.GetImageAsync(imageFormat, resolution, timeout, cancelToken).ConfigureAwait(false);
		}

		/// <summary>
		/// Applies the value to the current device only; a later type swap relies on
		/// CopyToNewSeries to carry it over.
		/// </summary>
		public void UpdateParams(object value)
		{
			device.UpdateParams(value);
		}
	}
}
