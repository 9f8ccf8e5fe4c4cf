using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Peldatro.CameraStream;
using Peldatro.AudioVideoFormats;
using VideoSource;
using Peldatro.VideoCamRecord.FrameBuffer;
using Microsoft.ApplicationBlocks.ExceptionManagement;

using log4net;

namespace Peldatro.VideoCamRecord {
	/// <summary>
	/// Класс для записи данные от устройства.
	/// The class for recording data from the device.
	/// <para>
	/// За один раз класс может записывать основной поток видео и аудио, суб поток видео и аудио.<br/>
	/// Для этого он принимает несколько фабрик записывающих устройств.<br/>
	/// At one time, the class can record the main video stream and audio, sub video and audio stream. <br />
	/// To do this, it takes several factory recording device. <br />
	/// </para>
	/// </summary>
	public class ChannelRecorder : IStreamRecorder, IDisposable {
		private const int intervalOfPublishException = 60;//seconds

		#region IChannelRecorder Members
		#region Public Properties
		/// <summary>
		/// Контроллер устройства.
		/// <para>
		/// Создается и управляется в классе.
		/// </para>
		/// </summary>
		public IDeviceManager DeviceManager {
			get {
				return deviceManager;
			}
		}

		/// <summary>
		/// Время последнего видеометадэйта.
		/// </summary>
		public DateTime LastVideoFrameTime { get; private set; }

		/// <summary>
		/// Системное время последнего видеокадра из устройства.
		/// </summary>
		public DateTime LastVideoFrameTimeRecieved { get; private set; }

		/// <summary>
		/// Строка подключения к соответствующему устройству.
		/// </summary>
		public VideoSource.ConString ConString {
			get { return deviceManager.Device.conString; }
		}

		/// <summary>
		/// Причина последней возникшей ошибки или пустая строка, если все в норме.
		/// </summary>
		public string LastFatalErrorMessage { get; private set; }

		/// <summary>
		/// Количество записывающих задач.
		/// </summary>
		public int CountOfTaskForRecord {
			get { return taskRecorders.Count; }
		}

		/// <summary>
		/// Статусы задач связанных с записью сообщений с устройства.
		/// </summary>
		public IEnumerable<RecorderStatus> RecordersStatus {
			get {
				List<RecorderStatus> statuses = new List<RecorderStatus>();
				foreach (TaskRecorder taskRecorder in taskRecorders) {
					statuses.Add(new RecorderStatus(taskRecorder));
				}
				return statuses;
			}
		}
		#endregion

		#region IRecorderStateMachine Members
		#region Public Properties
		/// <summary>
		/// Состояние контролера источника.
		/// </summary>
		public RecorderState State {
			get {
				return state;
			}
			protected set {
				// The event is raised only on a real change, on the thread of the setter.
				if (value != state) {
					state = value;
					OnChannelRecorderStateChanged(new RecorderStateArgs(state));
				}
			}
		}

		/// <summary>
		/// <c>true</c> если идет запись с устройства, иначе <c>false</c>.
		/// </summary>
		public bool IsRecording { get; protected set; }

		/// <summary>
		/// Статистика видеокадров.
		/// </summary>
		public AverageTimeStatistic VideoFramesStatistic { get; set; }
		#endregion

		#region Public Events
		/// <summary>
		/// Происходят при изменении состояния контроллера устройства.
		/// </summary>
		public event EventHandler<RecorderStateArgs> ChannelRecorderStateChanged;
		#endregion

		#region Protected Methods
		/// <summary>
		/// Происходят при изменении состояния контроллера устройства.
		/// </summary>
		/// <param name="args">Аргументы события.</param>
		protected void OnChannelRecorderStateChanged(RecorderStateArgs args) {
			// The local copy keeps a handler removed between the check and the call from giving a
			// null.
			EventHandler<RecorderStateArgs> tmp = ChannelRecorderStateChanged;
			if (tmp != null) {
				tmp(this, args);
			}
		}
		#endregion
		#endregion
		#endregion

		#region Constructor and initialization
		/// <summary>
		/// Инициализирует новый экземпляр класса <c>ChannelRecorder</c>.
		/// </summary>
		/// <param name="deviceManager">Представляет связь между записывающим устройством и удаленным IP-устройством.</param>
		/// <param name="taskRecorders">Серия записывающих задач.</param>
		/// <param name="frameBuffer">Источник буфера кадров.</param>
		public ChannelRecorder(DeviceManager deviceManager, ICollection<TaskRecorder> taskRecorders, IDestinationFrameBuffer frameBuffer) {
			if (deviceManager == null) {
				throw new ArgumentNullException("device");
			}
			if (taskRecorders == null) {
				throw new ArgumentNullException("recordersFactory");
			}
			if (frameBuffer == null) {
				throw new ArgumentNullException("frameBuffer");
			}

			LastFatalErrorMessage = "";
			LastVideoFrameTime = DateTimeProvider.Instance.MinValue;
			LastVideoFrameTimeRecieved = DateTimeProvider.Instance.MinValue;

			operationLock = new Object();

			this.deviceManager = deviceManager;
			// Subscribed from construction; frames before StartRecording are filtered by
			// IsRecording.
			this.deviceManager.FrameRecived += deviceManager_FrameRecived;
			// Copied, so later changes to the caller's collection do not change the task set.
			this.taskRecorders = new List<TaskRecorder>(taskRecorders);
			this.frameBuffer = frameBuffer;
		}
		#endregion

		#region Private/Protected fields
		protected Exception lastAddFrameException;//To avoid a situation where we catch and publish more exceptions per unit time
		protected DateTime lastAddFrameExceptionTime;//To avoid a situation where we catch and publish more exceptions per unit time
		protected int countDroppedFrames;//Необходимо также учитывать кадры при добавлении которых вылетело исключение

		private DeviceManager deviceManager;
		private IDestinationFrameBuffer frameBuffer;
		private List<TaskRecorder> taskRecorders;

		/// <summary>
		/// Состояние контролера источника.
		/// </summary>
		protected RecorderState state;

		/// <summary>
		/// Объект синхронизации для обеспечения согласованности операций.
		/// </summary>
		private Object operationLock;

		/// <summary>
		/// Объект синхронизации между добавлением кадров и сбросом буфера.
		/// </summary>
		private readonly Object frameLock = new Object();
		#endregion

		#region Private/Protected Methods
		private void deviceManager_FrameRecived(object sender, BaseFrameEventArgs e) {
			try {
				// Frames that arrive while not recording are dropped without being counted.
				lock (frameLock) {
					if (IsRecording) {//Добавлять нужно только в случае разрешения записи
						AddFrameToBuffer(e.Frame, e.FrameAssignment);
					}
				}
			} catch (Exception ex) {
				// Keeps exceptions from going back into the device manager that raised the event.
				ExceptionManager.Publish(ex);
			}
		}
		#endregion

		/// <summary>
		/// Начинает запись.
		/// </summary>
		public virtual void StartRecording() {
			System.Threading.Thread.CurrentThread.CurrentCulture
				= System.Threading.Thread.CurrentThread.CurrentUICulture
					= ApplicationEnviroment.ApplicationEnviroment.AppCulture;

			// Start and stop are serialized. The frame handler does not take this lock.
			lock (operationLock) {
				LastFatalErrorMessage = "";
				List<Exception> exceptions = new List<Exception>();

				try {
					try {
						// All tasks start in parallel, and one failure does not stop the others.
						// The shared list is locked because List is not thread safe.
						Parallel.ForEach(taskRecorders, item => {
							try {
								item.Recorder.IsVideoEnabled = true;
								// Audio-in follows the device setting. Audio-out is on only for
								// talkback tasks, or for the main stream of an intercom.
								item.Recorder.IsAudioInEnabled = deviceManager.Device.IsAudioOn;
								item.Recorder.IsAudioOutEnabled
									= item.RecordType == VideoSource.RecordType.DuplexAudioOn
										|| (item.RecordType == VideoSource.RecordType.Input
											&& deviceManager.Device.IsIntercom);
								item.RecordManager.StartWork();
							} catch (Exception ex) {
								lock (exceptions) {
									exceptions.Add(ex);
								}
							}
						});

						if (exceptions.Count > 0) {
							throw new AggregateException(exceptions);
						}
					} catch (Exception ex) {
						// This also wraps anything thrown by Parallel.ForEach itself, so callers
						// always get the camera-specific exception with the message already
						// stored.
						RecordingSessionForCameraInitException exc = new RecordingSessionForCameraInitException(deviceManager.Device.conString, ex);
						LastFatalErrorMessage = exc.Message;
						throw exc;
					}
				} finally {
					// Runs even when an exception is thrown. Recording counts as on if at least
					// one task started: with 3 tasks and 2 failures it is true. With no tasks at
					// all it is false.
					IsRecording = exceptions.Count != taskRecorders.Count;
				}
			}
		}

		/// <summary>
		/// Останавливает запись.
		/// </summary>
		public virtual void StopRecording() {
			lock (operationLock) {
				LastFatalErrorMessage = "";
				List<Exception> exceptions = new List<Exception>();

				try {
					try {
						Parallel.ForEach(taskRecorders, item => {
							try {
								item.RecordManager.StopWork();
							} catch (Exception ex) {
								lock (exceptions) {
									exceptions.Add(ex);
								}
							}
						});

						if (exceptions.Count > 0) {
							throw new AggregateException(exceptions);
						}
					} catch (Exception ex) {
						RecordingSessionForCameraShutdownException exc = new RecordingSessionForCameraShutdownException(deviceManager.Device.conString, ex);
						LastFatalErrorMessage = exc.Message;
						throw exc;
					}
				} finally {
					// Done whatever the result of stopping: times go back to the "no frame yet"
					// value, statistics are cleared and buffered frames are discarded.
					lock (frameLock) {
						IsRecording = false;
						LastVideoFrameTime = DateTimeProvider.Instance.MinValue;
						LastVideoFrameTimeRecieved = DateTimeProvider.Instance.MinValue;
						if (VideoFramesStatistic != null) {
							VideoFramesStatistic.Clear();
						}
						frameBuffer.RemoveAllFrames();
					}
				}
			}
		}

		/// <summary>
		/// Добавляет кадр в буфер.
		/// </summary>
		/// <param name="frame">Кадр.</param>
		/// <param name="frameAssignment">Задача отправленного кадра.</param>
		protected virtual void AddFrameToBuffer(BaseFrame frame, FrameAssignment frameAssignment) {
			try {
				switch (frameAssignment) {
					case FrameAssignment.VideoStream:
						// Updated before the add, so frames that then fail are still counted.
						if (VideoFramesStatistic != null) {
							VideoFramesStatistic.UpdateInformation(DateTimeProvider.Instance.Now);
						}
						AddVideoFrameToBuffer(frame);
						break;
					case FrameAssignment.FirstAudioStream:
						AddInAudioFrameToBuffer(frame);
						break;
					case FrameAssignment.SecondAudioStream:
						AddOutAudioFrameToBuffer(frame);
						break;
					default:
						throw new EnumValueIsUnexpectedException<FrameAssignment>(frameAssignment);
				}
			} catch (Exception ex) {
				++countDroppedFrames;
				// Until the first publish this is measured from DateTime's default value, but the
				// null check above already covers that case.
				var timeIntervalFromLastIteration = DateTimeProvider.Instance.Now - lastAddFrameExceptionTime;
				if (lastAddFrameException == null
					|| lastAddFrameException.GetType() != ex.GetType()
					|| timeIntervalFromLastIteration.TotalSeconds > intervalOfPublishException) {
					// Worked example: the first failure at 0 s is published and the counter is
					// reset to 0. Ten more failures of the same type within 60 s raise it to 10.
					// The next one at 61 s makes it 11. If the previous failure was an
					// AddFrameToBufferException, a summary for 11 frames is published before the
					// new exception.
					if (lastAddFrameException is AddFrameToBufferException && countDroppedFrames > 1) {
						ExceptionManager.Publish(new AddRangeFramesToBufferException(ConString, countDroppedFrames, lastAddFrameException.InnerException));
					}
					lastAddFrameExceptionTime = DateTimeProvider.Instance.Now;
					lastAddFrameException = ex;
					ExceptionManager.Publish(ex);
					countDroppedFrames = 0;
				}
			}
		}

		/// <summary>
		/// Добавляет видеокадр в буфер.
		/// </summary>
		/// <param name="frame">Видеокадр.</param>
		protected virtual void AddVideoFrameToBuffer(BaseFrame frame) {
			frameBuffer.AddFrame(frame);

			// Frame times change only after a successful add, and only for frames marked as video.
			if (frame.IsVideo) {
				LastVideoFrameTime = frame.FrameTime;
				LastVideoFrameTimeRecieved = DateTimeProvider.Instance.Now;
			}
		}

		/// <summary>
		/// Добавляет аудиокадр из устройства в буфер.
		/// </summary>
		/// <param name="frame">Аудиокадр из устройства.</param>
		protected virtual void AddInAudioFrameToBuffer(BaseFrame frame) {
			// Swaps the two bytes of every 16-bit sample in place, so the caller's frame content
			// is changed. Bytes 0x12 0x34 become 0x34 0x12. With an odd length the last byte is
			// left as is.
			if (frame.Type == FrameType.Audio && frame.EncodingType == Peldatro.AudioVideoFormats.StreamFormat.PCM) {
				//На случай прокачивания старых устройств, у которых натсройки меняются без рестарта. Т.е. при перезагрузке они все равно 16 бит
				int intCount = frame.Content.Length / 2;
				for (int i = 0; i < intCount; i++) {
					byte tmp = frame.Content[i * 2];
					frame.Content[i * 2] = frame.Content[i * 2 + 1];
					frame.Content[i * 2 + 1] = tmp;
				}
			}
			frameBuffer.AddFrame(frame);
		}

		/// <summary>
		/// Добавляет аудиокадр из пк в буфер.
		/// </summary>
		/// <param name="frame">Аудиокадр из пк.</param>
		protected virtual void AddOutAudioFrameToBuffer(BaseFrame frame) {
			frameBuffer.AddFrame(frame);
		}


		#region IDisposable Members
		private bool disposed = false;

		/// <summary>
		/// Освобождает все ресурсы занятые <see cref="VideoCamRecord.ChannelRecorder"/>.
		/// </summary>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Освобождает ресурсы, занятые объектом.
		/// </summary>
		/// <param name="disposing"><c>true</c> для освобождения управляемых ресурсов; <c>false</c> - только неуправляемых</param>
		protected virtual void Dispose(bool disposing) {
			// Repeated calls do nothing.
			if (disposed) {
				return;
			}

			if (disposing) {
				try {
					try {
						// Errors from stopping are published, not rethrown, so task disposal still
						// runs.
						StopRecording();
					} catch (Exception ex) {
						ExceptionManager.Publish(ex);
					}
				} finally {
					// Every task is disposed even if others fail; their errors are ignored.
					Parallel.ForEach(taskRecorders, item => {
						try {
							item.Dispose();
						} catch { }
					});
				}
				try {
					deviceManager.Dispose();
				} catch { }
			}

			disposed = true;
		}

		/// <summary>
		/// Выполняет задачи, определяемые приложением, связанные с удалением, высвобождением или сбросом неуправляемых ресурсов.
		/// </summary>
		~ChannelRecorder() {
			// The finalizer path touches no managed objects.
			Dispose(false);
		}
		#endregion

		private ILog log = LogManager.GetLogger(typeof(DirectoryRecorder));
	}
}
