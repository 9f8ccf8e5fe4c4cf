/*
 * Keeps a set of frame-presenting players, keyed by integer id, on one shared presented time and
 * sends group commands out to them. A background thread advances the shared time in PoolContext by
 * wall-clock time scaled by the play rate. A second thread stops and disposes the players queued
 * by the delete methods, so their teardown happens off the caller's thread. Most public members
 * check the boxed isDisposed flag under its lock, then take poolAccessible with a timeout and
 * release it in finally, which serializes group operations. Player callbacks are folded into
 * pool-wide events that report when all players are in position, or when they have all switched
 * between running and waiting.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Threading;
using System.Data;
using System.Linq;
using Peldatro.RecordFileStreamBase;
using VideoSource;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.RecordFileStream;
using Peldatro.RecordStorage;
using Peldatro.FilePlayer;
using Peldatro.Camera;
using Peldatro.WaveWrapper;
using log4net;
using Peldatro.ApplicationEnviroment;


namespace Peldatro.FilePlayerEx
{
	/// <summary>
	/// Заставляет плееры в FramePresentControllerPool прокручивать представляемое время
	/// </summary>
	public class FramePresentControllerPool : System.IDisposable
	{
		/// <summary>
		/// Shared logger; every message in this class is written at debug level, behind an
		/// IsDebugEnabled check so the format strings are built only when needed.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(typeof(FramePresentControllerPool));

		/// <summary>
		/// Отдельный поток для удаления плееров. Чтобы не тормозился интерфейс
		/// </summary>
		private System.Threading.Thread deletedControllerThread;
		/// <summary>
		/// Признак того, что поток для удаления плееров завершил работу
		/// </summary>
		private bool isDeletedControllerThreadEnded;
		/// <summary>
		/// Очередь удаляемых плееров
		/// </summary>
		private System.Collections.Generic.Queue<FramePresentController> deletedControllerQueue = new System.Collections.Generic.Queue<FramePresentController>();
		/// <summary>
		/// Семафор для очереди на удаление
		/// </summary>
		private System.Threading.Semaphore deletedControllerQueueSemaphore = new System.Threading.Semaphore(0, 1000);
		/// <summary>
		/// Флаг удаления текущих объектов
		/// </summary>
		private object isDisposed = false;

		/// <summary>
		/// Отдельный поток для прокрутки представляемого в контроллерах время. Чтобы не тормозились элементы управления
		/// </summary>
		private System.Threading.Thread poolContextTimerThread;
		/// <summary>
		/// Признак того, что представляемое пулом время наращивается
		/// </summary>
		private bool poolContextTimerActive;
		/// <summary>
		/// Контекст пула плееров
		/// </summary>
		private PoolContext poolContext;

		/// <summary>
		/// Пул плееров-представителей
		/// </summary>
		private System.Collections.Generic.Dictionary<int, FramePresentControllerDescription> pool = new System.Collections.Generic.Dictionary<int, FramePresentControllerDescription>();
		/// <summary>
		/// Объект для безопасного доступа к пулу
		/// </summary>
		private System.Threading.AutoResetEvent poolAccessible = new System.Threading.AutoResetEvent(true);
		
		/// <summary>
		/// Команда переключения режима просмотра
		/// </summary>
		protected SwitchPlayerModeDelegate switchPlayerMode;
		/// <summary>
		/// Коллекция подписчиков группового события о переключении плеера из одного режима работы в другой
		/// </summary>
		public event SwitchPlayerModeDelegate OnSwitchPlayerMode
		{
			// Synchronized locks on the pool instance, so the add and remove accessors of all
			// three events run one at a time; the per-controller wiring below also holds
			// poolAccessible.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				// Removing before adding means a repeated subscription of the same handler leaves
				// only one entry in the invocation list.
				this.switchPlayerMode -= 
					value;
				this.switchPlayerMode += 
					value;
				// controller_OnSwitchPlayerMode serves both this event and
				// AllPlayersSwitchPlayerMode, so it is attached to the controllers only when the
				// first subscriber of either one appears; if the other event already has
				// subscribers, the controllers are wired already.
				if (this.switchPlayerMode.GetInvocationList().Length == 1 && this.allPlayersSwitchPlayerMode == null)
				{
					// Waits up to one second for a running group operation; on timeout the
					// subscriber has already been stored in the delegate, but no controller has
					// been wired.
					if (!this.poolAccessible.WaitOne(1000, false))
					{
						throw new TimeoutPreviousControllerPoolOperationWaitingException(Messages.SwitchPlayerModeProcessingOperation);
					}
					try 
					{
						// The placeholder at key -1 has no controller and is skipped; players
						// created later are wired in CreatePlayer when either delegate is
						// non-null.
						foreach	(FramePresentControllerDescription controllerDescription in this.pool.Values)
						{
							if (controllerDescription.Controller != null)
							{
								controllerDescription.Controller.OnSwitchPlayerMode += new SwitchPlayerModeDelegate(this.controller_OnSwitchPlayerMode);
							}
						}
					}
					finally
					{
						this.poolAccessible.Set();
					}
				}
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				this.switchPlayerMode -= 
					value;
				// Controllers are detached only when neither this event nor
				// AllPlayersSwitchPlayerMode has a subscriber left, mirroring the condition used
				// on add.
				if (this.switchPlayerMode == null && this.allPlayersSwitchPlayerMode == null)
				{
					if (!this.poolAccessible.WaitOne(1000, false))
					{
						throw new TimeoutPreviousControllerPoolOperationWaitingException(Messages.SwitchPlayerModeProcessingOperation);
					}
					try 
					{
						foreach	(FramePresentControllerDescription controllerDescription in this.pool.Values)
						{
							if (controllerDescription.Controller != null)
							{
								controllerDescription.Controller.OnSwitchPlayerMode -= new SwitchPlayerModeDelegate(this.controller_OnSwitchPlayerMode);
							}
						}
					}
					finally
					{
						this.poolAccessible.Set();
					}
				}
			}
		}

		/// <summary>
		/// Событие, происходящее когда все плееры установлены в заданную позицию
		/// </summary>
		public event AllPlayersInPositionHandler AllPlayersInPosition
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				// Same remove-then-add step as OnSwitchPlayerMode, so each subscriber appears
				// once.
				this.allPlayersInPosition -= value;
				this.allPlayersInPosition += value;
				// Controller_SetTimeComplete is attached to every existing controller only for the
				// first subscriber; CreatePlayer attaches it to new players while
				// allPlayersInPosition is non-null.
				if	(this.allPlayersInPosition.GetInvocationList().Length == 1)
				{
					if (!this.poolAccessible.WaitOne(1000, false))
					{
						throw new TimeoutPreviousControllerPoolOperationWaitingException(Messages.AllPlayersInPositionHandler);
					}
					try 
					{
						foreach	(FramePresentControllerDescription controllerDescription in this.pool.Values)
						{
							if (controllerDescription.Controller != null)
							{
								controllerDescription.Controller.SetTimeComplete += new FramePresentController.SetTimeCompleteHandler(Controller_SetTimeComplete);
							}
						}
					}
					finally
					{
						this.poolAccessible.Set();
					}
				}
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				this.allPlayersInPosition -= value;
				// Once the last subscriber leaves, controllers stop reporting SetTimeComplete to
				// the pool, so the per-player completion times are no longer updated.
				if	(this.allPlayersInPosition == null)
				{
					if (!this.poolAccessible.WaitOne(1000, false))
					{
						throw new Peldatro.FilePlayer.TimeoutPreviousControllerPoolOperationWaitingException(Messages.SwitchPlayerModeProcessingOperation);
					}
					try 
					{
						foreach	(FramePresentControllerDescription controllerDescription in this.pool.Values)
						{
							if (controllerDescription.Controller != null)
							{
								controllerDescription.Controller.SetTimeComplete -= new FramePresentController.SetTimeCompleteHandler(Controller_SetTimeComplete);
							}
						}
					}
					finally
					{
						this.poolAccessible.Set();
					}
				}
			}
		}
		/// <summary>
		/// Backing delegate for AllPlayersInPosition; CreatePlayer and OnAllPlayersInPosition read
		/// it directly.
		/// </summary>
		protected AllPlayersInPositionHandler allPlayersInPosition;

		/// <summary>
		/// Событие, происходящее когда закончится ожидание у всех плееров включенное/отключенное
		/// </summary>
		public event AllPlayersSwitchPlayerModeHandler AllPlayersSwitchPlayerMode
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				this.allPlayersSwitchPlayerMode -= value;
				this.allPlayersSwitchPlayerMode += value;
				// Attached only for the first subscriber and only while OnSwitchPlayerMode has
				// none, because both events share one controller handler.
				if (this.allPlayersSwitchPlayerMode.GetInvocationList().Length == 1 && this.switchPlayerMode == null)
				{
					if (!this.poolAccessible.WaitOne(1000, false))
					{
						throw new TimeoutPreviousControllerPoolOperationWaitingException(Messages.SwitchPlayerModeProcessingOperation);
					}
					try 
					{
						foreach (FramePresentControllerDescription controllerDescription in this.pool.Values)
						{
							if (controllerDescription.Controller != null)
							{
								controllerDescription.Controller.OnSwitchPlayerMode += new SwitchPlayerModeDelegate(this.controller_OnSwitchPlayerMode);
							}
						}
					}
					finally
					{
						this.poolAccessible.Set();
					}
				}
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				this.allPlayersSwitchPlayerMode -= value;
				// Detaches from the controllers only when both switch-mode delegates are empty.
				if (this.allPlayersSwitchPlayerMode == null && this.switchPlayerMode == null)
				{
					if (!this.poolAccessible.WaitOne(1000, false))
					{
						throw new TimeoutPreviousControllerPoolOperationWaitingException(Messages.SwitchPlayerModeProcessingOperation);
					}
					try 
					{
						foreach (FramePresentControllerDescription controllerDescription in this.pool.Values)
						{
							if (controllerDescription.Controller != null)
							{
								controllerDescription.Controller.OnSwitchPlayerMode -= new SwitchPlayerModeDelegate(this.controller_OnSwitchPlayerMode);
							}
						}
					}
					finally
					{
						this.poolAccessible.Set();
					}
				}
			}
		}
		/// <summary>
		/// Backing delegate for AllPlayersSwitchPlayerMode; while it is non-null, CreatePlayer
		/// wires new players and controller_OnSwitchPlayerMode does its work even if
		/// OnSwitchPlayerMode has no subscriber.
		/// </summary>
		protected AllPlayersSwitchPlayerModeHandler allPlayersSwitchPlayerMode;


		/// <summary>
		/// Raises AllPlayersSwitchPlayerMode; it is called from a thread-pool work item queued in
		/// controller_OnSwitchPlayerMode.
		/// </summary>
		private void OnAllPlayersSwitchPlayerMode(object sender, AllPlayersSwitchPlayerModeArgs e)
		{
			// Copied to a local so a concurrent remove cannot make it null between the check and
			// the loop.
			AllPlayersSwitchPlayerModeHandler handlers = this.allPlayersSwitchPlayerMode;
			if (handlers != null)
			{
				// Each handler is called separately, so an exception from one subscriber is
				// published and the remaining ones still run.
				foreach (AllPlayersSwitchPlayerModeHandler Handle in 
						handlers.GetInvocationList())
				{
					try
					{
						Handle(sender, e);
					}
					catch (System.Exception E)
					{
						ExceptionManager.Publish(new AllPlayersSwitchPlayerModeSubscriberException(Handle.Method.Name, E));
					}
				}
			}
		}

		/// <summary>
		/// Признак того, что поток для удаления плееров завершил работу
		/// </summary>
		public bool IsDeletedControllerThreadEnded
		{
			get
			{
				return this.isDeletedControllerThreadEnded;
			}
		}
		/// <summary>
		/// Представляемое пулом время
		/// </summary>
		public System.DateTime PresentTime
		{
			get
			{
				// Read without locking poolContext, while the time thread may write it every few
				// milliseconds.
				return this.poolContext.currentTime;
			}
		}

		/// <summary>
		/// Скорость воспроизведения
		/// </summary>
		private double playRate = 1.0;
		/// <summary>
		/// Скорость воспроизведения
		/// </summary>
		public double PlayRate
		{
			get
			{
				return this.playRate;
			}
			set
			{
				// Waits only 10 ms for poolAccessible; if a group operation holds it longer, the
				// setter returns without storing the value and the getter keeps returning the
				// previous rate.
				if (this.poolAccessible.WaitOne(10, false))
				{
					try 
					{
						this.playRate = value;
						// Every live controller gets the rate, and one that throws is skipped
						// silently so the rest still receive it. The time thread reads playRate on
						// its next tick, so the shared clock changes speed at the same moment.
						foreach (FramePresentControllerDescription controllerDescription in this.pool.Values)
						{
							try
							{
								if (controllerDescription.Controller != null)
								{
									controllerDescription.Controller.PlayRate = this.playRate;
								}
							}
							catch {}
						}
					}
					finally
					{
						this.poolAccessible.Set();
					}
				}
			}
		}
		/// <summary>
		/// Громкость плееров
		/// </summary>
		private int volume = Peldatro.WaveWrapper.DirectSoundPlayer.VolumeMin;
		/// <summary>
		/// Громкость плееров
		/// </summary>
		public int Volume
		{
			get
			{
				return this.volume;
			}
			set
			{
				// Same 10 ms pattern as PlayRate: on timeout the new volume is dropped.
				// CreatePlayer copies this field into each new player.
				if (this.poolAccessible.WaitOne(10, false))
				{
					try 
					{
						this.volume = value;
						foreach (FramePresentControllerDescription controllerDescription in this.pool.Values)
						{
							try
							{
								if (controllerDescription.Controller != null)
								{
									controllerDescription.Controller.Volume = this.volume;
								}
							}
							catch {}
						}
					}
					finally
					{
						this.poolAccessible.Set();
					}
				}
			}
		}
		/// <summary>
		/// OSD включены
		/// </summary>
		private bool isOsdOn = false;
		/// <summary>
		/// OSD включены
		/// </summary>
		public bool IsOsdOn
		{
			get
			{
				return this.isOsdOn;
			}
			set
			{
				if (this.poolAccessible.WaitOne(10, false))
				{
					try 
					{
						// Stored first so players created later by CreatePlayer start with the
						// same OSD setting.
						this.isOsdOn = value;

						foreach (FramePresentControllerDescription controllerDescription in this.pool.Values)
						{
							try
							{
								if (controllerDescription.Controller != null)
								{
									controllerDescription.Controller.IsOsdOn = this.isOsdOn;
								}
							}
							catch {}
						}
					}
					finally
					{
						this.poolAccessible.Set();
					}
				}
			}
		}

		private Peldatro.WaveWrapper.AudioDeviceInfo audioRenderDevice;
		public Peldatro.WaveWrapper.AudioDeviceInfo AudioRenderDevice
		{
			get { return this.audioRenderDevice; }
			set
			{
				// The device is pushed to the players only when it differs from the stored one and
				// poolAccessible is obtained within 10 ms; otherwise nothing changes.
				if (this.audioRenderDevice != value && this.poolAccessible.WaitOne(10, false))
				{
					try
					{
						this.audioRenderDevice = value;

						foreach (FramePresentControllerDescription videoControllerDescription in this.pool.Values)
						{
							try
							{
								if (videoControllerDescription.Controller != null)
									videoControllerDescription.Controller.AudioRenderDevice = this.audioRenderDevice;
							}
							catch {}
						}
					}
					finally
					{
						this.poolAccessible.Set();
					}
				}
			}
		}

		/// <summary>
		/// Builds the shared clock over the same dictionary as the pool, then starts both worker
		/// threads and inserts the placeholder entry.
		/// </summary>
		public FramePresentControllerPool()
		{
			this.poolContext = new PoolContext(this.pool);

			#region Поток для прокрутки представляемого времени

			// The time thread is not marked as background, and its loop has no exit of its own;
			// Dispose ends it with Abort.
			this.poolContextTimerThread = new System.Threading.Thread(new System.Threading.ThreadStart(this.poolContextTimerThread_WorkMethod));
			this.poolContextTimerThread.Name = "наращивание представляемого времени в многоканальном файловом плеере";
			this.poolContextTimerThread.Start();
			#endregion

			#region Поток для удаления плееров

			// The deletion thread is background, so it does not keep the process alive; it leaves
			// its loop by itself once the pool is disposed and emptied.
			this.deletedControllerThread = new System.Threading.Thread(new System.Threading.ThreadStart(this.deletedControllerThread_WorkMethod));
			this.deletedControllerThread.Name = "удаление плееров";
			this.deletedControllerThread.IsBackground = true;
			this.deletedControllerThread.Start();
			#endregion

			#region Добавление фиктивной пары в пул, используемой для счета только синхронизированных плееров

			// Участвует в обновлении представляемого времени, но не создает плеер
			FramePresentControllerPool.FramePresentControllerDescription fake = new FramePresentControllerDescription(null);
			// The placeholder's completion time starts at MaxValue; SetPresentTime overwrites it
			// with each target, and Controller_SetTimeComplete reads it as the time every player
			// has to report.
			fake.SetTimeCompleteTime = System.DateTime.MaxValue;
			// Key -1 is not handed out as a player id, because the id search in CreatePlayer
			// reuses keys whose value is null or counts up from 0.
			pool.Add(-1, fake);
			#endregion
		}

		public int CreatePlayer(ConString conString, System.IntPtr hWnd, Peldatro.RecordStorage.RecordStorage recordStorage)
		{
			// Shortest form: storage records with a default TimeSpanBound, no file table or frame
			// streams, monitor 0.
			return CreatePlayer(conString, hWnd, recordStorage, new TimeSpanBound(), null, null, 0);
		}

		public int CreatePlayer(ConString conString, System.IntPtr hWnd, Peldatro.RecordStorage.RecordStorage recordStorage, TimeSpanBound timeScope)
		{
			return CreatePlayer(conString, hWnd, recordStorage, timeScope, null, null, 0);
		}

		public int CreatePlayer(ConString conString, System.IntPtr hWnd, System.Data.DataTable files, List<FrameStream> frameStreams)
		{
			// Passing null storage sends CreatePlayer to the file-table branch, with frame streams
			// if the list is non-null.
			return CreatePlayer(conString, hWnd, null, null, files, frameStreams, 0);
		}

		/// <summary>
		/// Создание плеера для воспроизведения файлов из хранилища файлового воспроизведения
		/// </summary>
		/// <param name="conString">Строка соединения</param>
		/// <param name="hWnd">Хэндл редера, на котором будет производиться отображение. 
		/// Его значение можно установить позже с помощью SetPlayWnd</param>
		/// <param name="recordStorage">Хранилище файлового воспроизведения</param>
		/// <param name="timeScope">Время начала  и конца воспроизведения файла. Если время начала задано
		/// как минимальная дата, воспроизведение будет начато с первого файла. Если датавремя конца указано
		/// как максимальная дата, то воспроизведение не остановится пока не воспроизведет все файлы из списка.
		/// Если timeScope == null, по умолчанию значение времени начала задано как минимальная дата, а времени конца - мак-
		/// симальная дата.
		/// </param>
		/// <param name="files">Список файлов, который следует воспроизвести:
		/// ~(#PATH_COLUMN, #PREVIEW_COLUMN, #BEGIN_TIME_COLUMN, #END_TIME_COLUMN)</param>
		/// <param name="frameStreams">Потоки архива</param>
		/// <param name="monitorNumber">Номер монитора, на котором будет производится отображение</param>
		/// <param name="maxParallelLoadCount">Максимальное число параллельно загружаемых потоков</param>
		public int CreatePlayer(ConString conString, System.IntPtr hWnd, Peldatro.RecordStorage.RecordStorage recordStorage, TimeSpanBound timeScope, DataTable files, List<FrameStream> frameStreams, int monitorNumber, int maxParallelLoadCount = -1)
		{
			// Stays -1 until an id is chosen, so the catch block can tell whether anything was put
			// into the pool.
			int playerId = -1;
			lock (this.isDisposed)
			{
				if (((bool) this.isDisposed))
				{
                    throw new DisposedObjectOperationException();
				}
			}

			if (!this.poolAccessible.WaitOne(1000, false))
			{
				throw new TimeoutPreviousControllerPoolOperationWaitingException(Messages.CreationPlayersOperation);
			}
			try 
			{
				#region Определение идентификатора нового плеера

				// First reuses a key whose description is null; otherwise takes the smallest free
				// non-negative key. Example: keys -1, 0, 1 and 3 with no null values give id 2;
				// with only the placeholder, the first player gets 0.
				foreach	(int id in pool.Keys)
				{
					if (pool[id] == null)
					{
						playerId = id;
						break;
					}
				}
				if (playerId == -1)
				{
					playerId = 0;
					while (pool.ContainsKey(playerId)) playerId ++;
				}

				#endregion

				#region Создание и инициализация контроллера

				// The controller receives poolContext, so it works from the same shared time; the
				// audio device is copied from the pool.
				FramePresentControllerDescription controllerDescription = 
					new FramePresentControllerDescription(new FramePresentController(hWnd, monitorNumber, this.poolContext) { AudioRenderDevice = this.AudioRenderDevice });
				// The dictionary write is locked because the deletion thread and the controller
				// callbacks lock the pool without holding poolAccessible.
				lock (this.pool)
				{
					this.pool[playerId] = controllerDescription;
				}
				// Pool-wide settings are copied into the new controller. Audio starts off, and
				// SwitchAudio later turns it on for one player at a time.
				this.pool[playerId].Controller.PlayRate = this.PlayRate;
				this.pool[playerId].Controller.IsImageCropEnabled = false;
				this.pool[playerId].Controller.IsAudioOn = false;
				this.pool[playerId].Controller.Volume = this.volume;
				this.pool[playerId].Controller.IsOsdOn = this.isOsdOn;
				this.pool[playerId].Controller.IsCyclicPresentation = false;
				this.pool[playerId].Controller.SourceStream = new SourceStream();
				// Each handler is removed before it is added, so the source stream and the
				// controller hold at most one copy of it.
				this.pool[playerId].Controller.SourceStream.ChangeFrameStream -= new ChangeFrameStreamEventHandler(SourceStream_ChangeFrameStream);
				this.pool[playerId].Controller.SourceStream.ChangeFrameStream += new ChangeFrameStreamEventHandler(SourceStream_ChangeFrameStream);


				this.pool[playerId].Controller.HighBoundAutoPresentReached -= new FramePresentController.HighBoundAutoPresentReachedDelegate(Controller_HighBoundAutoPresentReached);
				this.pool[playerId].Controller.HighBoundAutoPresentReached += new FramePresentController.HighBoundAutoPresentReachedDelegate(Controller_HighBoundAutoPresentReached);

				// Three sources are checked in this order: storage records addressed by the
				// connection string, a file table with frame streams, or a bare file table. With
				// none of them, the player keeps an empty SourceStream.
				if (recordStorage != null && conString != null)
				{
					this.pool[playerId].Controller.SourceStream.RecordStorage = recordStorage;

					// A null scope is replaced by a default TimeSpanBound.
					TimeSpanBound bound = timeScope == null ? new TimeSpanBound() : timeScope;
					this.pool[playerId].Controller.SourceStream.LoadFileList(conString.GetRegistrationIP(), (int)conString.channel, bound, conString.port);
				}
				else if (frameStreams != null)
					this.pool[playerId].Controller.SourceStream.LoadFileList(files, frameStreams, maxParallelLoadCount);
				else if(files != null)
					this.pool[playerId].Controller.SourceStream.LoadFileList(files);
				#region Подписка на события переключения плееров из режима воспроизведения в режим ожидания

				// New players join the switch-mode tracking only if either switch-mode event has a
				// subscriber; the event accessors wire players that already exist when the first
				// subscriber arrives.
				if (this.switchPlayerMode != null || this.allPlayersSwitchPlayerMode != null)
				{
					this.pool[playerId].Controller.OnSwitchPlayerMode += new SwitchPlayerModeDelegate(this.controller_OnSwitchPlayerMode);
				}
				#endregion
				if ( this.allPlayersInPosition != null )
				{
					this.pool[playerId].Controller.SetTimeComplete += new FramePresentController.SetTimeCompleteHandler(Controller_SetTimeComplete);
				}
				
				#endregion Создание и инициализация контроллера
				// Moves the new player to the shared time before returning, so it lines up with
				// the players already present; the group seek and start paths pass true as the
				// second argument instead.
				this.pool[playerId].Controller.SetPresentTime(this.poolContext.currentTime, false , PositionSeekType.Previous);
			}
			catch (System.Threading.ThreadAbortException ThreadAbort)
			{
				// Thread aborts pass through without being wrapped.
				throw ThreadAbort;
			}
			catch (System.Exception exception)
			{
				// If the failure happened after the description was stored, the entry is removed
				// and its controller is handed to the deletion thread, so the failed id is not
				// left in the pool.
				if (playerId != -1 && this.pool.ContainsKey(playerId))
				{
					FramePresentControllerDescription failedDescription = this.pool[playerId];
					lock (this.pool)
					{
						this.pool.Remove(playerId);
					}
					if (failedDescription != null && failedDescription.Controller != null)
					{
						lock (this.deletedControllerQueue)
						{
							this.deletedControllerQueue.Enqueue(failedDescription.Controller);
						}
						this.deletedControllerQueueSemaphore.Release();
					}
				}
				// Any other failure reaches the caller as CreationPlayerException carrying the
				// connection string.
				throw new CreationPlayerException(conString, exception);
			}
			finally
			{
				this.poolAccessible.Set();
			}
			return playerId;
		}

		/// <summary>
		/// Runs when a controller reaches its high bound. For each pool entry with a current file
		/// name, RepairFrameStreamPosition resets that file's stream from -1 to 0. The
		/// placeholder's name resolves to an empty string through the null-conditional chain and is
		/// skipped. The method returns false in every case.
		/// </summary>
		private bool Controller_HighBoundAutoPresentReached()
		{
			ExtensionMethods.ForAll(pool, item =>
			{
				var filename = item.Value?.Controller?.SourceStream?.FileFullName ?? "";
				if (filename != "")
				{
					RepairFrameStreamPosition(item.Value?.Controller?.SourceStream?.GetFrameStream(filename));
				}
			});

			return false;
		}

		private void SourceStream_ChangeFrameStream(object sender, ChangeFrameStreamEventArgs args)
		{
	        // On a file switch, the stream of the file just left is repaired, so it is left at
	        // position 0 rather than -1.
	        RepairFrameStreamPosition(((SourceStream)sender).GetFrameStream(args.PreviousFileName));
		}

		private static void RepairFrameStreamPosition(IFrameStream oldStream)
		{
			if (oldStream != null)
			{
				// Only position -1 is changed; any other position, and a null stream, are left as
				// they are.
				if (oldStream.StreamPosition == -1)
				{
					oldStream.StreamPosition = 0;
				}
			}
		}

		public int CreatePlayerWithStart(ConString conString, System.IntPtr hWnd, Peldatro.RecordStorage.RecordStorage recordStorage)
		{
			return CreatePlayerWithStart(conString, hWnd, recordStorage, new TimeSpanBound(), null, null, 0);
		}

		public int CreatePlayerWithStart(ConString conString, System.IntPtr hWnd, Peldatro.RecordStorage.RecordStorage recordStorage, TimeSpanBound timeScope)
		{
			return CreatePlayerWithStart(conString, hWnd, recordStorage, timeScope, null, null, 0);
		}

		public int CreatePlayerWithStart(ConString conString, System.IntPtr hWnd, System.Data.DataTable files, List<FrameStream> frameStreams)
		{
			return CreatePlayerWithStart(conString, hWnd, null, null, files, frameStreams, 0);
		}

		public int CreatePlayerWithStart(ConString conString, System.IntPtr hWnd, Peldatro.RecordStorage.RecordStorage recordStorage, TimeSpanBound timeScope, DataTable files, List<FrameStream> frameStreams, int monitorNumber, int maxParallelLoadCount = -1)
		{
            // Creates the player, then starts it with isResetTime true, so playback begins from
            // the shared time.
            int playerId = CreatePlayer(conString, hWnd, recordStorage, timeScope, files, frameStreams, monitorNumber, maxParallelLoadCount);
			if (playerId != -1)
			{
				this.StartPlayer(playerId);
			}
			return playerId;
		}

		/// <summary>
		/// Старт воспроизведения находящихся в пуле плееров 
		/// </summary>
		public void StartPlayers()
		{
			// The whole operation runs inside lock(isDisposed), so Dispose cannot mark the pool
			// disposed midway.
			lock (this.isDisposed)
			{
				if (((bool) this.isDisposed))
				{
					return;
				}

				if (!this.poolAccessible.WaitOne(1000, false))
				{
					throw new TimeoutPreviousControllerPoolOperationWaitingException(Messages.StartPlayersOperation);
				}
				try 
				{
					// The shared clock is switched on before any controller starts, so the time
					// they read is already advancing as they begin.
					this.poolContextTimerActive = true;
					foreach (FramePresentControllerDescription controllerDescription in this.pool.Values)
					{
						try
						{
							// Disposed controllers are left alone; a failure in one player is
							// published and the loop continues with the next one.
							if (controllerDescription.Controller != null && controllerDescription.Controller.PlayerStatus != PlayerStatus.Disposed)
							{
								controllerDescription.Controller.Start();
							}
						}
						catch (System.Threading.ThreadAbortException) {}
						catch (System.Exception exception)
						{
							ExceptionManager.Publish(new GroupOperationExecuteException(Messages.StartPlayersOperation, exception));
						}
					}
				}
				finally
				{
					this.poolAccessible.Set();
				}
			}
		}

		/// <summary>
		/// Старт воспроизведения находящихся в пуле плееров с установкой начального представляемого времени
		/// </summary>
		/// <param name="initTime">Установка начального времени для представляемых в плеерах кадров.
		/// Плееры начнут воспроизведение со времени, ближайшего к заданному initTime</param>
		public void StartPlayers(System.DateTime initTime)
		{
			// The seek comes first so every controller starts from initTime rather than from where
			// it was paused.
			this.SetPresentTime(initTime);
			this.StartPlayers();
		}
		/// <summary>
		/// Запуск плеера на воспроизведение
		/// </summary>
		/// <param name="playerId">Идентификатор плеера</param>
		public void StartPlayer(int playerId)
		{
			this.StartPlayer(playerId, true);
		}
		/// <summary>
		/// Запуск плеера на воспроизведение
		/// </summary>
		/// <param name="playerId">Идентификатор плеера</param>
		/// <param name="isResetTime">Установить плееру представляемое пулом время</param>
        public void StartPlayer(int playerId, bool isResetTime)
        {
            lock (this.isDisposed)
            {
                if (((bool) this.isDisposed))
                {
                    return;
                }

                if (!this.poolAccessible.WaitOne(1000, false))
                {
                    throw new TimeoutPreviousControllerPoolOperationWaitingException(Messages.StartPlayersOperation);
                }
                try
                {
                    if (this.pool.ContainsKey(playerId))
                    {
                        if (this.pool[playerId].Controller.PlayerStatus != PlayerStatus.Disposed)
                        {
                            #region Начало воспроизведения

                            // With isResetTime false, the pool follows the player instead: the
                            // player's present time becomes the shared time. A player that has not
                            // presented anything yet (MinValue) is still moved to the shared time.
                            if (isResetTime || this.pool[playerId].Controller.PresentTime == System.DateTime.MinValue)
                            {
                                this.pool[playerId].Controller.SetPresentTime(this.poolContext.currentTime, true, PositionSeekType.Previous);
                            }
                            else
                            {
                                lock (this.poolContext)
                                {
                                    this.poolContext.currentTime = this.pool[playerId].Controller.PresentTime;
                                }
                            }
                            this.pool[playerId].Controller.Start();

                            // The shared clock is marked running after this single start, whatever
                            // state the other players are in.
                            this.poolContextTimerActive = true;
                            #endregion
                        }
                    }
                    else
                    {
                        throw new PlayerNotContainedInCollectionException(playerId);
                    }
                }
                finally
                {
                    this.poolAccessible.Set();
                }
            }
        }

		/// <summary>
		/// Приостановка воспроизведения всех плееров, находящихся в пуле
		/// </summary>
		public void PausePlayers()
		{
			lock (this.isDisposed)
			{
				if (((bool) this.isDisposed))
				{
					return;
				}

				if (!this.poolAccessible.WaitOne(1000, false))
				{
					throw new Peldatro.FilePlayer.TimeoutPreviousControllerPoolOperationWaitingException(Messages.PausePlayersOperation);
				}
				try
				{
					// The clock is stopped first so the shared time does not run ahead while the
					// controllers pause one by one.
					this.poolContextTimerActive = false;
					foreach (FramePresentControllerDescription controllerDescription in this.pool.Values)
					{
						try
						{
							if (controllerDescription.Controller != null)
							{
								controllerDescription.Controller.Pause();
							}
						}
						catch (System.Threading.ThreadAbortException) {}
						catch (System.Exception exception)
						{
							ExceptionManager.Publish(new GroupOperationExecuteException(Messages.PausePlayersOperation, exception));
						}
					}
				}
				finally
				{
					this.poolAccessible.Set();
				}
			}
		}

		/// <summary>
		/// Пауза плеера пула по id
		/// </summary>
		/// <param name="playerId">Идентификатор плеера</param>
		public void PausePlayer(int playerId)
		{
			lock (this.isDisposed)
			{
				if (((bool) this.isDisposed))
				{
					return;
				}

				if (!this.poolAccessible.WaitOne(1000, false))
				{
					throw new Peldatro.FilePlayer.TimeoutPreviousControllerPoolOperationWaitingException(Messages.PausePlayersOperation);
				}
				try
				{
					// Only this player pauses and the shared clock keeps running. Unlike
					// PausePlayers, a failure is thrown to the caller, wrapped in
					// GroupOperationExecuteException.
					if (this.pool.ContainsKey(playerId) && this.pool[playerId].Controller != null)
					{
						try
						{
							this.pool[playerId].Controller.Pause();
						}
						catch (System.Threading.ThreadAbortException) 
						{
							throw;
						}
						catch (System.Exception exception)
						{
							throw new GroupOperationExecuteException(Messages.PausePlayersOperation, exception);
						}
					}
				}
				finally
				{
					this.poolAccessible.Set();
				}
			}
		}

		/// <summary>
		/// Остановка воспроизведения всех плееров, находящихся в пуле
		/// </summary>
		public void StopPlayers()
		{
			
			lock (this.isDisposed)
			{
				if (((bool) this.isDisposed))
				{
					return;
				}
				if (!this.poolAccessible.WaitOne(1000, false))
				{
					throw new Peldatro.FilePlayer.TimeoutPreviousControllerPoolOperationWaitingException(Messages.StopPlayersOperation);
				}
				
				try 
				{
					this.poolContextTimerActive = false;

					foreach (FramePresentControllerDescription controllerDescription in this.pool.Values)
					{
						try
						{
							if (controllerDescription.Controller != null)
							{
								controllerDescription.Controller.Stop();
							}
						}
						catch (System.Threading.ThreadAbortException) {}
						catch (System.Exception exception)
						{
							ExceptionManager.Publish(new GroupOperationExecuteException(Messages.StopPlayersOperation, exception));
						}
					}
				}
				finally
				{
					this.poolAccessible.Set();
				}
			}
		}

		/// <summary>
		/// Установка представляемого всеми плеерами пула времени
		/// </summary>
		/// <param name="presentTime">Представляемое время</param>
		public void SetPresentTime(System.DateTime presentTime)
		{
			// A cheap check without the lock comes first; it is repeated under the lock because
			// the flag can change in between.
			if (((bool) this.isDisposed))
			{
				return;
			}
			lock (this.isDisposed)
			{
				if (((bool) this.isDisposed))
				{
					return;
				}
				if (!this.poolAccessible.WaitOne(1000, false))
				{
					throw new Peldatro.FilePlayer.TimeoutPreviousControllerPoolOperationWaitingException(Messages.SetPresentTimeOperation);
				}
				try
				{
					bool isNeedWork;
                    lock (this.poolContext)
                    {
                        // No seek is done when the shared time already equals the target; the
                        // return still goes through finally, which releases poolAccessible.
                        isNeedWork = this.poolContext.currentTime != presentTime;
                    }
					if(!isNeedWork)
                        return;

					if (log.IsDebugEnabled)
					{
						log.Debug(string.Format(Messages.Log_PoolSetPresentTime, presentTime.ToString("HH:mm:ss.fff (yyyy-MM-dd)")));
                    }
                    lock (this.pool)
                    {
                        // The placeholder carries the target time; Controller_SetTimeComplete
                        // raises AllPlayersInPosition once every entry's completion time equals
                        // it.
                        this.pool[-1].SetTimeCompleteTime = presentTime;
                    }
					#region Всем плеерам выставляется новое представляемое время

					foreach (FramePresentControllerDescription controllerDescription in this.pool.Values)
					{
						try
						{
							if (controllerDescription.Controller != null)
							{
								// The completion time is cleared before the seek, so a report for
								// an earlier position does not count. Example: seeking to 12:00:00
								// sets the placeholder to 12:00:00 and every player to MinValue;
								// if each controller then reports 12:00:00, the last report makes
								// all entries equal and the event is raised.
								controllerDescription.SetTimeCompleteTime = System.DateTime.MinValue;
								controllerDescription.Controller.SetPresentTime(presentTime, true, PositionSeekType.Previous);
							}
						}
						catch (System.Threading.ThreadAbortException) {}
						catch (System.Exception exception)
						{
							ExceptionManager.Publish(new GroupOperationExecuteException(Messages.SetPresentTimeOperation, exception));
						}
					}
					#endregion
					lock (this.poolContext)
					{
						// The shared time is set only after every controller has been told to
						// seek, and this replaces whatever the time thread added in the meantime.
						this.poolContext.currentTime = presentTime;
					}
				}
				finally
				{
					this.poolAccessible.Set();
				}
			}
		}

		/// <summary>
		/// Получение представляемого плеером времени
		/// </summary>
		/// <param name="playerId">Идентификатор плеера</param>
		/// <returns>Представляемое плеером время</returns>
		public System.DateTime GetPresentTime(int playerId)
		{
			lock (this.isDisposed)
			{
				if (((bool) this.isDisposed))
				{
					return System.DateTime.MinValue;
				}
				if (!this.poolAccessible.WaitOne(1000, false))
				{
					throw new Peldatro.FilePlayer.TimeoutPreviousControllerPoolOperationWaitingException(Messages.GetPresentTimeOperation);
				}
				try
				{
					if (this.pool.ContainsKey(playerId))
					{
						// Returns the player's own time, which can differ from the pool's
						// PresentTime.
						return this.pool[playerId].Controller.PresentTime;
					}
					else
					{
						throw new PlayerNotContainedInCollectionException(playerId);
					}
				}
				finally
				{
					this.poolAccessible.Set();
				}
			}
		}

		/// <summary>
		/// Дополнение источника, из которого плеер будет читать кадры для представления
		/// </summary>
		/// <param name="playerId">Идентификатор плеера</param>
		/// <param name="archive">Таблица файлов архива</param>
		/// <param name="frameStreams">Потоки архива</param>
		public void AddFrameStreams(int playerId, System.Data.DataTable archive, List<FrameStream> frameStreams)
		{
			lock (this.isDisposed)
			{
				if (((bool) this.isDisposed))
				{
					return;
				}
				if (!this.poolAccessible.WaitOne(1000, false))
				{
					throw new Peldatro.FilePlayer.TimeoutPreviousControllerPoolOperationWaitingException(Messages.AddFrameStreamsOperation);
				}
				try
				{
					if (this.pool.ContainsKey(playerId))
					{
						if (this.pool[playerId].Controller.SourceStream != null)
						{
							// Appends to the player's source with -1 as the parallel-load limit; a
							// player without a SourceStream is left unchanged.
							this.pool[playerId].Controller.SourceStream.LoadFileList(archive, frameStreams, -1);
						}
					}
					else
					{
						throw new PlayerNotContainedInCollectionException(playerId);
					}
				}
				finally
				{
					this.poolAccessible.Set();
				}
			}
		}

		/// <summary>
		/// Получить статус плеера
		/// </summary>
		/// <param name="playerId">Идентификатор плеера</param>
		/// <returns></returns>
		public VideoSource.PlayerStatus GetPlayerStatus(int playerId)
		{
			lock (this.isDisposed)
			{
				if (((bool) this.isDisposed))
				{
					// After Dispose, Stop is returned instead of an exception.
					return VideoSource.PlayerStatus.Stop;
				}
				if (!this.poolAccessible.WaitOne(1000, false))
				{
					throw new Peldatro.FilePlayer.TimeoutPreviousControllerPoolOperationWaitingException(Messages.GetPlayerStatusOperation);
				}
				try
				{
					if (this.pool.ContainsKey(playerId))
					{
						return this.pool[playerId].Controller.PlayerStatus;
					}
					else
					{
						throw new PlayerNotContainedInCollectionException(playerId);
					}
				}
				finally
				{
					this.poolAccessible.Set();
				}
			}
		}
		/// <summary>
		/// Поток, из которого плеер с данным Id получает кадры
		/// </summary>
		/// <param name="playerId">Id плеера</param>
		/// <returns></returns>
		public Peldatro.RecordFileStream.SourceStream GetPlayerSourceStream(int playerId)
		{
			lock (this.isDisposed)
			{
				if (((bool) this.isDisposed))
				{
					return null;
				}
				// Unlike most accessors, this does not take poolAccessible, only the isDisposed
				// lock.
				if (this.pool.ContainsKey(playerId))
				{
					return this.pool[playerId].Controller.SourceStream;
				}
				else
				{
					throw new PlayerNotContainedInCollectionException(playerId);
				}
			}
		}

		/// <summary>
		/// Наименьшая нижняя граница времени из всех плееров
		/// </summary>
		/// <param name="minTime">Время, относительно которого высчитывается минимальная ближайшая граница времени</param>
		/// <returns>Наименьшая нижняя граница времени из всех плееров</returns>
		public System.DateTime GetPlayersMinLowTimeBound(System.DateTime minTime)
		{
			lock (this.isDisposed)
			{
				if (((bool) this.isDisposed) || this.pool.Keys.Count == 0)
				{
					return System.DateTime.MinValue;
				}
				// The placeholder counts as MaxValue, so it does not lower the result. Example:
				// players with low bounds 09:00 and 08:30 give 08:30; with only the placeholder in
				// the pool, the result is MaxValue.
				return pool.Min(p => { return p.Value.Controller == null ? System.DateTime.MaxValue : p.Value.Controller.SourceStream.LowTimeBound; });
			}
		}

		/// <summary>
		/// Установка представляемого всеми плеерами пула времени с одновременной перерисовкой
		/// </summary>
		/// <param name="presentTime">Представляемое время</param>
		public void SetPresentTimeWithPaint(System.DateTime presentTime)
		{
			// Differs from SetPresentTime: there is no check for an unchanged time, the shared
			// time is set before the players, and the players seek through the asynchronous paint
			// call.
			if (((bool) this.isDisposed))
			{
				return;
			}

			lock (this.isDisposed)
			{
				if (((bool) this.isDisposed))
				{
					return;
				}
				if (!this.poolAccessible.WaitOne(1000, false))
				{
					throw new Peldatro.FilePlayer.TimeoutPreviousControllerPoolOperationWaitingException(Messages.SetPresentTimeOperation);
				}

				if (log.IsDebugEnabled)
				{
					log.Debug(string.Format(Messages.Log_PoolSetPresentTimeAsync, presentTime.ToString("HH:mm:ss.fff (yyyy-MM-dd)")));
				}
				try
				{
                    lock(this.pool)
                    {
                        this.pool[-1].SetTimeCompleteTime = presentTime;
                    }
					lock (this.poolContext)
					{
						// Set before the loop, so a controller that reads the shared time while
						// seeking already sees the target.
						this.poolContext.currentTime = presentTime;
					}
					#region Всем плеерам выставляется новое представляемое время

					foreach (FramePresentControllerDescription controllerDescription in this.pool.Values)
					{
						try
						{
							if (controllerDescription.Controller != null)
							{
								controllerDescription.SetTimeCompleteTime = System.DateTime.MinValue;
								controllerDescription.Controller.SetPresentTimeWithPaintAsync(presentTime);
							}
						}
						catch (System.Threading.ThreadAbortException) {}
						catch (System.Exception exception)
						{
							ExceptionManager.Publish(new GroupOperationExecuteException(Messages.SetPresentTimeOperation, exception));
						}
					}
					#endregion
				}
				finally
				{
					this.poolAccessible.Set();
				}
			}
		}

		/// <summary>
		/// Установка представляемого плеером времени с одновременной перерисовкой
		/// </summary>
		/// <param name="presentTime">Представляемое время</param>
		/// <param name="playerId">Идентификатор плеера</param>
		public void SetPresentTimeWithPaint(System.DateTime presentTime, int playerId)
		{
			if (((bool) this.isDisposed))
			{
				return;
			}

			lock (this.isDisposed)
			{
				if (((bool) this.isDisposed))
				{
					return;
				}
				if (!this.poolAccessible.WaitOne(1000, false))
				{
					throw new Peldatro.FilePlayer.TimeoutPreviousControllerPoolOperationWaitingException(Messages.SetPresentTimeOperation);
				}

				if (log.IsDebugEnabled)
				{
					log.Debug(string.Format(Messages.Log_PlayerSetPresentTimeAsync, playerId, presentTime.ToString("HH:mm:ss.fff (yyyy-MM-dd)")));
				}
				try
				{
					if (this.pool.ContainsKey(playerId))
					{
						// Seeking one player also moves the shared time, so the pool clock, and a
						// later StartPlayer that resets time, follow this player.
						this.pool[playerId].Controller.SetPresentTimeWithPaintAsync(presentTime);
						lock (this.poolContext)
						{
							this.poolContext.currentTime = presentTime;
						}
					}
					else
					{
						throw new PlayerNotContainedInCollectionException(playerId);
					}
				}
				finally
				{
					this.poolAccessible.Set();
				}
			}
		}

		/// <summary>
		/// Покадровое смещение представляемого времени всех плееров пула
		/// </summary>
		/// <param name="stepNum">Величина смещения времени</param>
		public void FrameStep(int stepNum)
		{
			lock (this.isDisposed)
			{
				// Unlike the seek and start methods, frame stepping after Dispose throws instead
				// of returning quietly.
				if (((bool) this.isDisposed))
				{
					throw new VideoSource.DisposedObjectOperationException();
				}
				if (!this.poolAccessible.WaitOne(1000, false))
				{
					throw new Peldatro.FilePlayer.TimeoutPreviousControllerPoolOperationWaitingException(Messages.FrameStepOperation);
				}
				try
				{
					foreach (FramePresentControllerDescription controllerDescription in this.pool.Values)
					{
						try
						{
							if (controllerDescription.Controller != null)
							{
								// Only the sign of stepNum matters: any positive value steps one
								// frame forward, any negative value one frame back, and 0 steps
								// nothing but still copies the time.
								if (stepNum > 0)
								{
									controllerDescription.Controller.PresentNextAsync();
								}
								else if (stepNum < 0)
								{
									controllerDescription.Controller.PresentPreviousAsync();
								}
								lock (this.poolContext)
								{
									// The shared time is copied from each controller in turn, so
									// after the loop it holds the time of the last one enumerated.
									this.poolContext.currentTime = controllerDescription.Controller.PresentTime;
								}
							}
						}
						catch (System.Threading.ThreadAbortException) {}
						catch (System.Exception exception)
						{
							ExceptionManager.Publish(new GroupOperationExecuteException(Messages.FrameStepOperation, exception));
						}
					}
				}
				finally
				{
					this.poolAccessible.Set();
				}
			}
		}

		/// <summary>
		/// Покадровое смещение представляемого времени одного плеера
		/// </summary>
		/// <param name="playerId">Id плеера</param>
		/// <param name="stepNum">Значение, на которое нужно продвинуть плеер</param>
		public void FrameStep(int playerId, int stepNum)
		{
            lock (this.isDisposed)
            {
                if (((bool) this.isDisposed))
                {
                    throw new VideoSource.DisposedObjectOperationException();
                }
                if (!this.poolAccessible.WaitOne(1000, false))
                {
                    throw new Peldatro.FilePlayer.TimeoutPreviousControllerPoolOperationWaitingException(Messages.FrameStepOperation);
                }
                try
                {
                    if (this.pool.ContainsKey(playerId))
                    {
                        if (stepNum > 0)
                        {
                            // Synchronous steps, whereas the pool-wide FrameStep uses the
                            // asynchronous calls.
                            this.pool[playerId].Controller.PresentNext();
                        }
                        else if (stepNum < 0)
                        {
                            this.pool[playerId].Controller.PresentPrevious();
                        }
                        lock (this.poolContext)
                        {
                            this.poolContext.currentTime = this.pool[playerId].Controller.PresentTime;
                        }
                    }
                    else
                    {
                        throw new PlayerNotContainedInCollectionException(playerId);
                    }
                }
                finally
                {
                    this.poolAccessible.Set();
                }
            }
        }

		/// <summary>
		/// Перерисовка текущего кадра во всех плеерах пула
		/// </summary>
		public void PresentCurrentFrame()
		{
			lock (this.isDisposed)
			{
				if (((bool) this.isDisposed))
				{
					return;
				}

				if (!this.poolAccessible.WaitOne(1000, false))
				{
					throw new Peldatro.FilePlayer.TimeoutPreviousControllerPoolOperationWaitingException(Messages.PresentCurrentFrameOperation);
				}
				try
				{
					foreach (FramePresentControllerDescription controllerDescription in this.pool.Values)
					{
						try
						{
							if (controllerDescription.Controller != null)
							{
								controllerDescription.Controller.PresentCurrentAsync();
							}
						}
						catch (System.Threading.ThreadAbortException) {}
						catch (System.Exception exception)
						{
							ExceptionManager.Publish(new GroupOperationExecuteException(Messages.PresentCurrentFrameOperation, exception));
						}
					}
				}
				finally
				{
					this.poolAccessible.Set();
				}
			}
		}

		/// <summary>
		/// Перерисовка текущего кадра в плеере по id
		/// </summary>
		/// <param name="playerId">Id плеера</param>
		public void PresentCurrentFrame(int playerId)
		{
			if (((bool) this.isDisposed))
			{
				return;
			}
			lock (this.isDisposed)
			{
				if (((bool) this.isDisposed))
				{
					return;
				}
				if (!this.poolAccessible.WaitOne(1000, false))
				{
                    throw new Peldatro.FilePlayer.TimeoutPreviousControllerPoolOperationWaitingException(Messages.PresentCurrentFrameOperation); 
				}
				try
				{
					// A missing id, or an id whose controller is null such as -1, throws
					// PlayerNotContainedInCollectionException.
					if (this.pool.ContainsKey(playerId) && this.pool[playerId].Controller != null)
					{
						// Redraws only when the player is within
						// MAX_DISPLAYED_FRAMETIME_DEVIATION_SECOND of the shared time. Example: if
						// that limit were 1 s, a player at 10:00:00.5 with shared time 10:00:01.2
						// differs by 0.7 s and is redrawn, while one at 10:00:03 is not.
						if (System.Math.Abs( (this.pool[playerId].Controller.PresentTime - this.poolContext.currentTime).TotalSeconds) <= FramePresentController.MAX_DISPLAYED_FRAMETIME_DEVIATION_SECOND )
							this.pool[playerId].Controller.PresentCurrent();
					}
					else
					{
                        throw new PlayerNotContainedInCollectionException(playerId);
					}
				}
				finally
				{
					this.poolAccessible.Set();
				}
			}
		}

		/// <summary>
		/// Покадровое сохранение изображения
		/// </summary>
		/// <param name="playerId">Идентификатор плеера</param>
		public void CapturePicture(int playerId)
		{
			// Passes an empty folder and no printing to the full overload.
			this.CapturePicture(playerId, "", false);
		}

		/// <summary>
		/// Покадровое сохранение изображения
		/// </summary>
		/// <param name="playerId">Идентификатор плеера</param>
		/// <param name="captureFrameFolder">Папка сохранения покадрового снимка</param>
		/// <param name="isDefaultPrinterUsed">Печатать снимок на принтере по умолчанию</param>
		public void CapturePicture(int playerId, string captureFrameFolder, bool isDefaultPrinterUsed)
		{
			lock (this.isDisposed)
			{
				if (((bool) this.isDisposed))
				{
					throw new VideoSource.DisposedObjectOperationException();
				}
				if (!this.poolAccessible.WaitOne(1000, false))
				{
					throw new Peldatro.FilePlayer.TimeoutPreviousControllerPoolOperationWaitingException(Messages.CapturePictureOperation);
				}
				try
				{
					if (this.pool.ContainsKey(playerId))
					{
						this.pool[playerId].Controller.CapturePicture(captureFrameFolder, isDefaultPrinterUsed);
					}
					else
					{
						throw new PlayerNotContainedInCollectionException(playerId);
					}
				}
				finally
				{
					this.poolAccessible.Set();
				}
			}
		}


		/// <summary>
		/// Экспорт записи плеера
		/// </summary>
		/// <param name="playerId">Идентификатор плеера</param>
		public void Export(int playerId)
		{
			Export(playerId, null);
		}
		public void Export(int playerId, TimeSpanBound timeBound)
		{
			lock (this.isDisposed)
			{
				if (((bool) this.isDisposed))
				{
					throw new VideoSource.DisposedObjectOperationException();
				}
				if (!this.poolAccessible.WaitOne(1000, false))
				{
					throw new Peldatro.FilePlayer.TimeoutPreviousControllerPoolOperationWaitingException(Messages.ExportOperation);
				}
				try
				{
					if (this.pool.ContainsKey(playerId))
					{
						// A null bound calls the parameterless Export; otherwise only the given
						// span is exported.
						if (timeBound != null)
							this.pool[playerId].Controller.Export(timeBound);
						else
							this.pool[playerId].Controller.Export();
					}
					else
					{
						throw new PlayerNotContainedInCollectionException(playerId);
					}
				}
				finally
				{
					this.poolAccessible.Set();
				}
			}
		}


		/// <summary>
		/// Returns null after Dispose; an unknown id throws.
		/// </summary>
		public System.Drawing.Bitmap GetPicture(int playerId)
		{
			lock (this.isDisposed)
			{
				if (((bool) this.isDisposed))
				{
					return null;
				}
				if (!this.poolAccessible.WaitOne(1000, false))
				{
					throw new Peldatro.FilePlayer.TimeoutPreviousControllerPoolOperationWaitingException(Messages.GetPictureOperation);
				}
				try
				{
					if (this.pool.ContainsKey(playerId))
					{
						return this.pool[playerId].Controller.GetPicture();
					}
					else
					{
						throw new PlayerNotContainedInCollectionException(playerId);
					}
				}
				finally
				{
					this.poolAccessible.Set();
				}
			}
		}

		/// <summary>
		/// Включение/отключение воспроизведения звука для плеера
		/// </summary>
		/// <param name="playerId">Идентификатор плеера</param>
		/// <param name="onoff">Да - включить, Нет - отключить</param>
		public void SwitchAudio(int playerId, bool onoff)
		{
			lock (this.isDisposed)
			{
				if (((bool) this.isDisposed))
				{
					return;
				}
				if (!this.poolAccessible.WaitOne(1000, false))
				{
					throw new Peldatro.FilePlayer.TimeoutPreviousControllerPoolOperationWaitingException(Messages.SwitchAudioOperation);
				}
				try
				{
					if (this.pool.ContainsKey(playerId))
					{
						// Nothing happens when the player is already in the requested state.
						if (this.pool[playerId].Controller.IsAudioOn != onoff)
						{
							if (onoff == true)
							{
								// Turning audio on is exclusive: the chosen player gets audio and
								// every other player is muted. Example: players 0, 1 and 2 with
								// audio on 0; SwitchAudio(2, true) leaves only 2 on. Turning audio
								// off affects only the given player.
								foreach (FramePresentControllerDescription controllerDescription in this.pool.Values)
								{
									if (controllerDescription.Controller != null)
									{
										controllerDescription.Controller.IsAudioOn = (controllerDescription.Controller == this.pool[playerId].Controller);
									}
								}
							}
							else
							{
								this.pool[playerId].Controller.IsAudioOn = onoff;
							}
						}
					}
					else
					{
						throw new PlayerNotContainedInCollectionException(playerId);
					}
				}
				finally
				{
					this.poolAccessible.Set();
				}
			}
		}

		/// <summary>
		/// Удаление всех плееров находящихся в пуле
		/// </summary>
		public void DeletePlayers()
		{
			// No disposed check here, because Dispose calls this after setting the flag.
			lock (this.isDisposed)
			{
				if (!this.poolAccessible.WaitOne(1000, false))
				{
					throw new Peldatro.FilePlayer.TimeoutPreviousControllerPoolOperationWaitingException(Messages.DeletePlayersOperation);
				}

				try
				{
					// Each real player is taken off screen and detached from the pool's handlers
					// here, on the caller's thread; stopping and disposal are left to the deletion
					// thread.
					foreach (FramePresentControllerDescription description in this.pool.Values)
					{
						try
						{
							if (description != null && description.Controller != null)
							{
								#region Убрать плеер с экрана

								description.Controller.HighBoundAutoPresentReached -= new FramePresentController.HighBoundAutoPresentReachedDelegate(Controller_HighBoundAutoPresentReached);
								description.Controller.Visible = false;
								description.Controller.SetPlayWnd(IntPtr.Zero);
								if (description.Controller.SourceStream != null)
								{
									description.Controller.SourceStream.ChangeFrameStream -= new ChangeFrameStreamEventHandler(SourceStream_ChangeFrameStream);
									description.Controller.SourceStream.DisposeExternalStreams();
								}
								#endregion
							}
							else
								// Не нужно удалять фиктивную пару
								continue;
						}
						catch (System.Exception exception)
						{
							// A failure while detaching is published, and the controller is still
							// queued below.
							ExceptionManager.Publish(exception);
						}
						lock (this.deletedControllerQueue)
						{
							this.deletedControllerQueue.Enqueue(description.Controller);
						}
						// One release per queued controller, so the deletion thread wakes once for
						// each; the semaphore allows at most 1000 pending releases.
						this.deletedControllerQueueSemaphore.Release();
					}
					lock (this.pool)
					{
						// After Dispose the placeholder is not restored, and that empty dictionary
						// is part of the deletion thread's exit condition.
						this.pool.Clear();
						if (!((bool) this.isDisposed))
						{
							FramePresentControllerDescription fake = new FramePresentControllerDescription(null);
							fake.SetTimeCompleteTime = System.DateTime.MaxValue;
							this.pool.Add(-1, fake);
						}
					}
				}
				finally
				{
					this.poolAccessible.Set();
				}
			}
		}
		/// <summary>
		/// Удаление плеера из пула
		/// </summary>
		/// <param name="playerId">Идентификатор плеера в пуле</param>
		public void DeletePlayer(int playerId)
		{
			lock (this.isDisposed)
			{
				if (!this.poolAccessible.WaitOne(1000, false))
				{
					throw new Peldatro.FilePlayer.TimeoutPreviousControllerPoolOperationWaitingException(Messages.DeletePlayersOperation);
				}
				try
				{
					if (this.pool.ContainsKey(playerId))
					{
						#region Убрать плеер с экрана

						try
						{
							this.pool[playerId].Controller.Visible = false;
							this.pool[playerId].Controller.SetPlayWnd(System.IntPtr.Zero);
						}
						catch (System.Exception exception)
						{
							ExceptionManager.Publish(exception);
						}
						#endregion
						// Queued before removal from the dictionary and signalled afterwards; the
						// deletion thread does the rest.
						lock (this.deletedControllerQueue)
						{
							this.deletedControllerQueue.Enqueue(this.pool[playerId].Controller);
						}
						lock (this.pool)
						{
							this.pool.Remove(playerId);
						}
						this.deletedControllerQueueSemaphore.Release();
					}
				}
				finally
				{
					this.poolAccessible.Set();

					try
					{
						// Re-evaluates the pool-wide switch state without the removed player. With
						// a null sender no single-player event is sent; when no real player
						// remains, the aggregate is reported as running with MaxValue as the
						// nearest time. Any exception here is swallowed.
						controller_OnSwitchPlayerMode(null, null);
					}
					catch { }
				}
				
			}
		}

		/// <summary>
		/// Поток для удаления неиспользуемых плееров
		/// </summary>
		private void deletedControllerThread_WorkMethod()
		{
			// Loops until the pool is disposed and both the queue and the dictionary are empty;
			// otherwise it blocks on the semaphore and tears down one controller per release.
			bool isThreadExiting = false;
			while (true)
			{
				try
				{
					if	(this.deletedControllerQueue.Count == 0)
					{
						lock (this.pool)
						{
                            // Normally the placeholder keeps the dictionary non-empty;
                            // DeletePlayers leaves it empty once the pool is disposed.
                            if (this.pool.Count == 0)
							{
								lock (this.isDisposed)
								{
									if (((bool) this.isDisposed))
									{
										isThreadExiting = true;
										// break leaves the loop through the finally block, which
										// marks the thread as ended.
										break;
									}
								}
							}
						}
					}

					// Dispose releases once more after DeletePlayers, so a thread already waiting
					// here wakes up and re-checks the exit condition.
					this.deletedControllerQueueSemaphore.WaitOne();
					
					FramePresentController controller = null;
					lock (this.deletedControllerQueue)
					{
						// The queue can be empty after a wake-up, as with the extra release from
						// Dispose; then nothing is torn down.
						if (this.deletedControllerQueue.Count > 0)
						{
							controller = this.deletedControllerQueue.Dequeue();
						}
					}
					if	(controller != null)
					{
						// Stopping and unsubscribing first keeps the controller from calling back
						// into the pool while its source is disposed.
						controller.Stop();
						controller.OnSwitchPlayerMode -= new SwitchPlayerModeDelegate(this.controller_OnSwitchPlayerMode);
						if (controller.SourceStream != null) 
						{
							try
							{
								SourceStream sourceStream = controller.SourceStream;
								// The controller's reference is cleared before disposal, and the
								// stream is locked so other code locking the same object does not
								// use it while it is disposed.
								controller.SourceStream = null;
								lock (sourceStream)
								{
									sourceStream.DisposeExternalStreams();
									sourceStream.Dispose();
								}
							}
							catch {}
						}

						controller.Dispose();
					}
				}
				catch (System.Threading.ThreadAbortException)
				{
				}
				catch (System.Exception ex)
				{
					// Any other failure is published, and the loop moves on to the next
					// controller.
					ExceptionManager.Publish(new DeletingPlayerException(ex));
				}
				finally
				{
					if (isThreadExiting)
					{
						this.isDeletedControllerThreadEnded = true;
					}
				}
			}
		}

		/// <summary>
		/// Поток для прокрутки представляемого в плеере времени
		/// </summary>
		private void poolContextTimerThread_WorkMethod()
		{
			// В мс интервал сна потока
			int idleTime = 5;
			int elapsed_time;
			System.DateTime lastTimestamp = System.DateTime.Now;
			while (true)
			{
				// The stamp is taken before the sleep, so the measured time covers the sleep plus
				// any wait for the poolContext lock.
				lastTimestamp = System.DateTime.Now;
				System.Threading.Thread.Sleep(idleTime);
				if (this.poolContextTimerActive)
				{
					// Each tick adds the elapsed whole milliseconds, at least idleTime, times
					// playRate. Example: a sleep that actually took 15.7 ms at rate 2.0 adds 15 ×
					// 2 = 30 ms; at rate 1.0 a 5 ms sleep adds 5 ms. While inactive, the time does
					// not move.
					lock (this.poolContext)
					{
						// Время, прошедшее с момента предыдущего наращивания
						elapsed_time = (int)System.Math.Max(idleTime, (System.DateTime.Now - lastTimestamp).TotalMilliseconds);
						// The stamp is taken again at the top of the next loop, so each tick
						// measures from just before its own sleep.
						lastTimestamp = System.DateTime.Now;
						// Наращиваем представляемое время с учетом скорости воспроизведения
						poolContext.currentTime = poolContext.currentTime.AddMilliseconds(elapsed_time * this.playRate);
					}
				}
			}
		}

		/// <summary>
		/// Обработчик переключения режима работы плеера
		/// </summary>
		/// <param name="sender">Плеер, переключивший режим</param>
		/// <param name="args">Параметры события</param>
		private void controller_OnSwitchPlayerMode(object sender, SwitchPlayerModeEventArgs args)
		{
			// Наименьшее время, в котором происходит ожидание у плеера
			DateTime nearWaitingTime;
			// Combines one player's switch report with the last known state of all others. It
			// sends the single-player event, then decides whether all players are running or all
			// are waiting.
			bool isAllPlayersRunning;
			// Проверка, что вообще кто-то подписался на это событие
			if (this.switchPlayerMode != null || this.allPlayersSwitchPlayerMode != null)
			{
				int playerId = -1;
				// Приняв значение true, разрешает вызов события AllPlayersSwitchPlayerMode
				bool isSwitchAllPlayersSwitchPlayerMode = true;
				
				isAllPlayersRunning = true;
				nearWaitingTime = System.DateTime.MaxValue;

				if (log.IsDebugEnabled)
				{
					if (args != null)
						log.Debug(string.Format("Вызвано событие controller_OnSwitchPlayerMode для плеера {0}: args.Mode={1}, args.WaitingFrameTime={2}",
												sender.GetHashCode(), args.Mode, args.WaitingFrameTime.ToString("HH:mm:ss.fff (yyyy-MM-dd)")));
					else
						log.Debug(string.Format("Вызвано событие controller_OnSwitchPlayerMode с пустым списком параметров"));
				}
				lock (this.pool)
				{
					foreach (int tempPlayerId in this.pool.Keys)
					{
						if (tempPlayerId != -1)
						{
							// Определение id плеера с controller == sender
							if (this.pool[tempPlayerId].Controller == (FramePresentController)sender)
							{
								playerId = tempPlayerId;

								// A waiting player stores the time of the frame it waits for, and
								// a running one stores MinValue; the other players keep the values
								// set by their last event or by Controller_SetTimeComplete.
								this.pool[tempPlayerId].NearTimeAfterDataMissing = args.Mode == PlayerMode.Waiting ? args.WaitingFrameTime : System.DateTime.MinValue;
							}
							// nearWaitingTime ends as the minimum over all real players, so one
							// running player makes it MinValue.
							if (this.pool[tempPlayerId].NearTimeAfterDataMissing < nearWaitingTime)
							{
								nearWaitingTime = this.pool[tempPlayerId].NearTimeAfterDataMissing;
							}
							// A running player rules out the all-waiting event, and a waiting one
							// rules out the all-running event.
							if (this.pool[tempPlayerId].NearTimeAfterDataMissing == System.DateTime.MinValue)
							{
								isSwitchAllPlayersSwitchPlayerMode = false;
							}
							else
							{
								isAllPlayersRunning = false;
							}
						}
					}
					// The all-waiting event is also held back when the nearest awaited frame is
					// already behind the shared time. Example: players waiting for 10:05 and 10:03
					// with shared time 10:00 give 10:03, and the event goes out as Waiting with
					// 10:03; at shared time 10:04 it is not raised.
					if (nearWaitingTime < this.poolContext.currentTime)
					{
						isSwitchAllPlayersSwitchPlayerMode = false;
					}
				}
				if (playerId != -1)
				{
					// PlayerId is filled in so subscribers learn which pool id switched; the pool
					// itself is passed as sender.
					args.PlayerId = playerId;
					SwitchPlayerModeDelegate switchPlayerModeHandler = this.switchPlayerMode;
					// Отправка подписчикам статуса одного плеера из пула
					if (switchPlayerModeHandler != null)
					{
						switchPlayerModeHandler(this, args);
					}
				}
				// Raised on a thread-pool thread, so subscriber code does not run on the
				// controller's thread or inside this call.
				if (isAllPlayersRunning == true || isSwitchAllPlayersSwitchPlayerMode)
				{
					System.Threading.ThreadPool.QueueUserWorkItem((_) =>
					{
						this.OnAllPlayersSwitchPlayerMode(this, new AllPlayersSwitchPlayerModeArgs(nearWaitingTime, isAllPlayersRunning ? PlayerMode.Running : PlayerMode.Waiting));
					}
					);
				}
			}
		}

		/// <summary>
		/// Обработчик завершения установки представляемого времени плеером
		/// </summary>
		/// <param name="sender">Источник события - файловый плеер</param>
		/// <param name="args">Параметры события</param>
		private void Controller_SetTimeComplete(object sender, SetTimeCompleteEventArgs args)
		{
			// Records one player's finished seek and, when every entry matches the placeholder's
			// target time, raises AllPlayersInPosition.
			System.DateTime completeTime = System.DateTime.MinValue;

			bool isAllPlayersComplete = false;
			bool isUpdated = false;

			lock (this.pool)
			{
				// The placeholder's time is the target every entry must match.
				completeTime = this.pool[-1].SetTimeCompleteTime;

				foreach (int currentPlayerId in this.pool.Keys)
				{
					if (this.pool[currentPlayerId].Controller == (FramePresentController)sender)
					{
						// A repeated report of the same position is ignored, and no event is
						// considered.
						isUpdated = this.pool[currentPlayerId].SetTimeCompleteTime != args.SetTimePosition;
						if(!isUpdated)
							break;
						this.pool[currentPlayerId].SetTimeCompleteTime = args.SetTimePosition;
						// A player that finishes its seek while waiting records the position as
						// its awaited time; otherwise it is marked running with MinValue, which
						// controller_OnSwitchPlayerMode later takes into account.
						this.pool[currentPlayerId].NearTimeAfterDataMissing = this.pool[currentPlayerId].Controller.ControllerPlayMode == PlayerMode.Waiting ? args.SetTimePosition : System.DateTime.MinValue;
						break;
					}
				}

				// Если ни один плеер не обновлялся, то обновлять другие нет смысла
				isAllPlayersComplete = isUpdated && !this.pool.Any(c => c.Value.SetTimeCompleteTime != completeTime);
				if (log.IsDebugEnabled)
				{
					log.Debug(string.Format("Вызвано событие SetTimeComplete для плеера {0}: SetTime={1}, ActualTime={2}, completeTime={3}, isAllPlayersComplete={4}",
						sender.GetHashCode(),
						args.SetTimePosition.ToString("HH:mm:ss.fff (yyyy-MM-dd)"),
						args.ActualTimePosition.ToString("HH:mm:ss.fff (yyyy-MM-dd)"),
						completeTime.ToString("HH:mm:ss.fff (yyyy-MM-dd)"),
						isAllPlayersComplete));
				}
				// The check includes the placeholder, which matches completeTime by definition;
				// one player still at MinValue or at another position keeps the event back.
				if (isAllPlayersComplete)
				{
					// Queued to the thread pool with the target time, so subscriber code runs on
					// another thread rather than inside this lock.
					System.Threading.ThreadPool.QueueUserWorkItem((_) =>
					{
						this.OnAllPlayersInPosition(this, new AllPlayersInPositionArgs(completeTime));
					}
					);
				}
			}
		}

		/// <summary>
		/// Уведомление подписчиков о том, что все плееры установлены в позицию
		/// </summary>
		/// <param name="sender">Источник события</param>
		/// <param name="e">Параметры события</param>
		private void OnAllPlayersInPosition(object sender, AllPlayersInPositionArgs e)
		{
			// Each handler is called separately, so an exception from one subscriber is published
			// and the rest still run.
			if (this.allPlayersInPosition != null)
			{
				foreach (AllPlayersInPositionHandler Handle in this.allPlayersInPosition.GetInvocationList())
				{
					try
					{
						Handle(sender, e);
					}
					catch (System.Exception E)
					{
						ExceptionManager.Publish(new AllPlayersInPositionSubscriberException(Handle.Method.Name, E));
					}
				}
			}
		}

		/// <summary>
		/// Marks the pool disposed under lock, deletes every player, wakes the deletion thread once
		/// more and aborts the time thread; a second call returns at once.
		/// </summary>
		public void Dispose()
		{
			lock (this.isDisposed)
			{
				if (((bool) this.isDisposed))
				{
					return;
				}

				// Assigning true stores a new boxed value in the field, and later lock statements
				// lock on that new object.
				this.isDisposed = true;
			}
			// Runs after the flag is set, so DeletePlayers does not restore the placeholder and
			// the deletion thread can exit.
			this.DeletePlayers();
			// Чтобы дойти до чтения семафора deletedControllerQueue
			this.deletedControllerQueueSemaphore.Release();
			if (this.poolContextTimerThread != null)
			{
				// Abort is how the time loop ends, since it has no exit condition of its own.
				this.poolContextTimerThread.Abort();
				this.poolContextTimerThread = null;
			}
		}

		/// <summary>
		/// Класс, формализующий взаимодействующие переменные для расчета общего времени пула плееров
		/// </summary>
		public class PoolContext
		{
			/// <summary>
			/// Пул плееров
			/// </summary>
			private System.Collections.Generic.Dictionary<int, FramePresentControllerDescription> pool;

			/// <summary>
			/// Число плееров в пуле с ненулевой ссылкой на FramePresentController
			/// </summary>
			public int PlayersTotal
			{
				// Counts entries that have a controller, so the placeholder is excluded. Example:
				// the placeholder plus three players gives 3.
				get 
				{
					int playersTotal = 0;
					if (this.pool != null)
					{
                        playersTotal = this.pool.Values.Where(desc => desc.Controller != null).Count();
					}
					return playersTotal;
				}
			}

			/// <summary>
			/// Число плееров в пуле с ControllerPlayMode == PlayerMode.Running
			/// </summary>
			public int PlayControllersTotal
			{
				get 
				{
					int playControllersTotal = 0;
					if (this.pool != null)
					{
                        // Counts only players whose play mode is Running; waiting players and
                        // other modes are left out.
                        playControllersTotal = this.pool.Values.Where( desc => ( (desc.Controller != null) && ( desc.Controller.ControllerPlayMode == PlayerMode.Running) ) ).Count();
					}
					return playControllersTotal;
				}
			}


			/// <summary>
			/// Представляемое пулом контроллеров время
			/// </summary>
			public System.DateTime currentTime = System.DateTime.MinValue;

			/// <summary>
			/// Keeps a reference to the pool's own dictionary, so both counts follow players as
			/// they are added and removed.
			/// </summary>
			public PoolContext(System.Collections.Generic.Dictionary<int, FramePresentControllerDescription> pool)
			{
				this.pool = pool;
			}
		}

		/// <summary>
		/// Класс, формализующий поле в пуле, которое содержит указатели на объекты
		/// </summary>
		public class FramePresentControllerDescription
		{
			/// <summary>
			/// Контроллер представления
			/// </summary>
			private FramePresentController controller;
			/// <summary>
			/// Контроллер представления
			/// </summary>
			public FramePresentController Controller
			{
				get
				{
					return this.controller;
				}
				set
				{
					this.controller = value;
				}
			}

			/// <summary>
			/// Время, в которое плеер завершил установку представляемого времени
			/// </summary>
			private System.DateTime setTimeCompleteTime = System.DateTime.MaxValue;
			/// <summary>
			/// MaxValue until set. SetPresentTime clears it to MinValue before a seek, and
			/// Controller_SetTimeComplete stores the reported position.
			/// </summary>
			public System.DateTime SetTimeCompleteTime
			{
				get
				{
					return this.setTimeCompleteTime;
				}
				set
				{
					this.setTimeCompleteTime = value;
				}
			}

			/// <summary>
			/// Время ближайшего кадра, ожидаемого плеером после отсутствия данных
			/// </summary>
			private System.DateTime nearTimeAfterDataMissing = System.DateTime.MinValue;
			/// <summary>
			/// MinValue means running; any other value is the frame time a waiting player expects,
			/// set by controller_OnSwitchPlayerMode and Controller_SetTimeComplete.
			/// </summary>
			public System.DateTime NearTimeAfterDataMissing
			{
				get
				{
					return this.nearTimeAfterDataMissing;
				}
				set
				{
					this.nearTimeAfterDataMissing = value;
				}
			}
			
			/// <summary>
			/// Конструктор
			/// </summary>
			public FramePresentControllerDescription(FramePresentController controller)
			{
				// The controller is null only for the placeholder at key -1, which the constructor
				// and DeletePlayers create.
				this.controller = controller;
			}
		}
	}
}
