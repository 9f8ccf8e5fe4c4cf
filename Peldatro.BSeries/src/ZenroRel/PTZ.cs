/*
 * Drives a camera's pan, tilt, zoom, focus, brush and lamp through HTTP CGI requests. Movement,
 * zoom, focus, brush and lamp calls each build a timestamped command, enqueue it under a lock and
 * release a semaphore once. One background thread, started in the constructor, waits on that
 * semaphore and dequeues each command. It spaces commands at least MinCommandTime ms apart, drops
 * stale ones and sends the rest to ptz_cgi. Speed changes are sent synchronously to ptzsetting_cgi
 * on the caller's thread before the move is queued, and preset calls go synchronously to
 * domecontrol_cgi. Dispose stops the worker, and request failures are published rather than
 * thrown.
 */
using Peldatro.Camera;
using Peldatro.Log4net.Extensions;
using Peldatro.Net;
using Peldatro.WebSourceView;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using VideoSource;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using log4net;

namespace Peldatro.BSeries.ZenroRel
{
	/// <summary>
	/// Provides methods to manage device's PTZ. 
	/// 
	/// IMPORTANT: set class implementation uniquely enclosed or use lock-statements in calling methods.
	/// </summary>
	public class PTZ : Peldatro.Camera.IAMPTZ, IDisposable
	{
		/// <summary>
		/// Hold the caller's unscaled speeds as last passed to SetSpeed or parsed in the
		/// constructor. Stop resets both to 0, so the next move with a nonzero speed triggers a
		/// fresh SetSpeed.
		/// </summary>
		private int panSpeed = 0, tiltSpeed = 0;
		/// <summary>
		/// The single consumer of ptzCommands; it is created once in the constructor and cleared by
		/// KillPTZCommandThread.
		/// </summary>
		private Thread ptzCommandThread = null;

		/// <summary>
		/// Loop flag for the worker thread. It is set true before the thread starts and false when
		/// shutdown begins, and the worker checks it after every wait or sleep.
		/// </summary>
		protected bool isRunning;

		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Expects at least one character before "HSpeed=", then the HSpeed digits, a single
		/// whitespace, the VSpeed digits, and at least one more character. The HSpeed digits are
		/// captured in the group named titlSpeed and the VSpeed digits in the group named panSpeed.
		/// </summary>
		private static Regex speedTemplate = new Regex("^(([\\S\\s])+)HSpeed=(?<titlSpeed>(\\d+))\\sVSpeed=(?<panSpeed>(\\d+))([\\S\\s])+", RegexOptions.IgnoreCase | RegexOptions.Compiled);

		/// <summary>
		/// Signature of goPresetHandler, which receives the preset number passed to GoToPreset.
		/// </summary>
		public delegate void GoPresetHandler(object sender, int presetNum);

		/// <summary>
		/// Устройство.
		/// </summary>
		private readonly IAMCamera device;

		/// <summary>
		/// Для предотвращения параллелизма команды ptz выполняются по очереди. 
		/// Считаем причиной параллелизма множественные запуски ptzCommandThread - 
		/// для каждой команды ptz создается свой поток, что не верно.
		/// </summary>
		private Queue<PTZCommandDescription> ptzCommands = new Queue<PTZCommandDescription>();

		/// <summary>
		/// Устанавливается после отправки команды ptz. Снимается, когда команда ptz
		/// началась исполняться.
		/// </summary>
		private Semaphore sendCommandSemaphore = new Semaphore(0, 5000);

		/// <summary>
		/// Время жизни команды ptz в секундах
		/// </summary>
		private int commandTimeLife = 3;

		/// <summary>
		/// Value ranges from 0 to 100
		/// </summary>
		public int TiltSpeed
		{
			get
			{
				return this.tiltSpeed;
			}
			private set
			{
				this.tiltSpeed = value;
			}
		}

		public int PanSpeed
		{
			get
			{
				return this.panSpeed;
			}
			private set
			{
				this.panSpeed = value;
			}
		}

		public int MinSpeed
		{
			get;
			private set;
		}

		public int MaxSpeed
		{
			get;
			private set;
		}

		public ushort MinCommandTime
		{
			get
			{
				return _MinCommandTime;
			}
			set
			{
				_MinCommandTime = AlignMinCommandTime(value);
			}
		}

		public static readonly ushort MinCommandTime_MinValue = 100;

		public static readonly ushort MinCommandTime_MaxValue = 700;

		/// <summary>
		/// Aligning the minimum value leaves it unchanged, so the default is 100 ms.
		/// </summary>
		public static readonly ushort MinCommandTime_DefaultValue = AlignMinCommandTime(MinCommandTime_MinValue);

		/// <summary>
		/// Clamps into the 100..700 range; for example, 50 becomes 100, 1000 becomes 700 and 300
		/// stays 300.
		/// </summary>
		private static ushort AlignMinCommandTime(ushort minCommandTime)
		{
			if (minCommandTime < MinCommandTime_MinValue)
				return MinCommandTime_MinValue;

			if (minCommandTime > MinCommandTime_MaxValue)
				return MinCommandTime_MaxValue;

			return minCommandTime;
		}

		/// <summary>
		/// Starts at the default of 100 ms; the worker reads it through MinCommandTime before every
		/// command.
		/// </summary>
		private ushort _MinCommandTime = AlignMinCommandTime(MinCommandTime_DefaultValue);

		public PTZ(IAMCamera device, CameraResponse ptzParams)
		{
			this.device = device;

			// Without a non-empty body, the speeds stay at 0.
			if ((ptzParams != null) && (!string.IsNullOrEmpty(ptzParams.BodyLinesStr)))
			{
				// wrapper for IP camera_ptz script
				Match match = speedTemplate.Match(ptzParams.BodyLinesStr);
				if (match != Match.Empty)
				{
					// The HSpeed value, found in the group named titlSpeed, is stored as panSpeed,
					// and the VSpeed value as tiltSpeed.
					this.panSpeed = Convert.ToInt32(match.Groups["titlSpeed"].Value);
					this.tiltSpeed = Convert.ToInt32(match.Groups["panSpeed"].Value);
					}
				}

			// These bounds are fixed here and are separate from the 0..100 input range that
			// SetSpeed scales from.
			MaxSpeed = 64;
			MinSpeed = 1;

			// The worker must exist before any command is queued; otherwise the semaphore count
			// would grow with nothing consuming it.
			CreatePTZExecuteCommandThread();
		}

		/// <summary>
		/// Moves Pan/Tilt to up.
		/// </summary>
		public void Up(int speed)
		{
			// The speed is resent only when it differs from the cached one. After Stop the cache
			// is 0, so Up(0) sends no speed request.
			if (speed != TiltSpeed)
			{
				// This runs synchronously, so the device receives the new speed before the worker
				// can send the Up command queued below.
				SetSpeed(speed, PanSpeed);
				}

			var command = CreatePTZCommand(
				string.Format("action=Up&channel={0}&user={1}&pwd={2}", device.conString.channel, device.conString.login, device.conString.password),
				PTZCommandType.StartMoveCommand);

			// The lock guards the queue against the worker's Dequeue and against callers on other
			// threads.
			lock (ptzCommands)
			{
				ptzCommands.Enqueue(command);
			}

			// Exactly one release per enqueued command keeps the semaphore count in step with the
			// queue length.
			sendCommandSemaphore.Release();
		}

		/// <summary>
		/// Moves Pan/Tilt to down.
		/// </summary>
		public void Down(int speed)
		{
			if (speed != TiltSpeed)
			{
				SetSpeed(speed, PanSpeed);
			}

			var command = CreatePTZCommand(
				string.Format("action=Down&channel={0}&user={1}&pwd={2}", device.conString.channel, device.conString.login, device.conString.password),
				PTZCommandType.StartMoveCommand);

			lock (ptzCommands)
			{
				ptzCommands.Enqueue(command);
			}

			sendCommandSemaphore.Release();
		}

		/// <summary>
		/// Moves Pan/Tilt to left.
		/// </summary>
		public void Left(int speed)
		{
			if (speed != PanSpeed)
			{
				SetSpeed(TiltSpeed, speed);
				}

			var command = CreatePTZCommand(
				string.Format("action=Left&channel={0}&user={1}&pwd={2}", device.conString.channel, device.conString.login, device.conString.password),
				PTZCommandType.StartMoveCommand);

			lock (ptzCommands)
			{
				ptzCommands.Enqueue(command);
			}

			sendCommandSemaphore.Release();
		}

		/// <summary>
		/// Moves Pan/Tilt to right.
		/// </summary>
		public void Right(int speed)
		{
			if (speed != PanSpeed)
			{
				SetSpeed(TiltSpeed, speed);
			}

			var command = CreatePTZCommand(
				string.Format("action=Right&channel={0}&user={1}&pwd={2}", device.conString.channel, device.conString.login, device.conString.password),
				PTZCommandType.StartMoveCommand);

			lock (ptzCommands)
			{
				ptzCommands.Enqueue(command);
			}

			sendCommandSemaphore.Release();
		}

		/// <summary>
		/// All the directional stops send the same AutoOff command through Stop.
		/// </summary>
		public void StopUp()
		{
			Stop();
		}

		public void StopDown()
		{
			Stop();
		}

		public void StopLeft()
		{
			Stop();
		}

		public void StopRight()
		{
			Stop();
		}

		/// <summary>
		/// Queued as StopMoveCommand, so the worker sends it even when it is older than the
		/// 3-second command lifetime.
		/// </summary>
		public void Stop()
		{
			var command = CreatePTZCommand(
				string.Format("action=AutoOff&channel={0}&user={1}&pwd={2}", device.conString.channel, device.conString.login, device.conString.password),
				PTZCommandType.StopMoveCommand);

			lock (ptzCommands)
			{
				ptzCommands.Enqueue(command);
			}

			sendCommandSemaphore.Release();
			// The cached speeds are cleared, not the device's, so the next move with a nonzero
			// speed resends them through SetSpeed.
			panSpeed = tiltSpeed = 0;
		}

		/// <summary>
		/// Zooms in.
		/// </summary>
		public void ZoomPlus()
		{
			var command = CreatePTZCommand(
				string.Format("action=ZoomAdd&channel={0}&user={1}&pwd={2}", device.conString.channel, device.conString.login, device.conString.password),
				PTZCommandType.ZoomFocusCommand);

			lock (ptzCommands)
			{
				ptzCommands.Enqueue(command);
			}

			sendCommandSemaphore.Release();
		}

		/// <summary>
		/// Zooms out.
		/// </summary>
		public void ZoomMinus()
		{
			var command = CreatePTZCommand(
				string.Format("action=ZoomSub&channel={0}&user={1}&pwd={2}", device.conString.channel, device.conString.login, device.conString.password),
				PTZCommandType.ZoomFocusCommand);

			lock (ptzCommands)
			{
				ptzCommands.Enqueue(command);
			}

			sendCommandSemaphore.Release();
		}

		public void IrisPlus()
		{
			// disabled
		}

		public void IrisMinus()
		{
			// disabled
		}

		public void FocusPlus()
		{
			var command = CreatePTZCommand(
				string.Format("action=FocusAdd&channel={0}&user={1}&pwd={2}", device.conString.channel, device.conString.login, device.conString.password),
				PTZCommandType.ZoomFocusCommand);

			lock (ptzCommands)
			{
				ptzCommands.Enqueue(command);
			}

			sendCommandSemaphore.Release();
		}

		public void FocusMinus()
		{
			var command = CreatePTZCommand(
				string.Format("action=FocusSub&channel={0}&user={1}&pwd={2}", device.conString.channel, device.conString.login, device.conString.password),
				PTZCommandType.ZoomFocusCommand);

			lock (ptzCommands)
			{
				ptzCommands.Enqueue(command);
			}

			sendCommandSemaphore.Release();
		}

		/// <summary>
		/// Zoom and focus stops also go through Stop and send AutoOff.
		/// </summary>
		public void StopZoomPlus()
		{
			Stop();
		}

		public void StopZoomMinus()
		{
			Stop();
		}

		public void StopIrisPlus()
		{
			// disabled
		}

		public void StopIrisMinus()
		{
			// disabled
		}

		public void StopFocusPlus()
		{
			Stop();
		}

		public void StopFocusMinus()
		{
			Stop();
		}

		/// <summary>
		/// No execute
		/// </summary>
		public void AutoFocus()
		{
		}

		/// <summary>
		/// Не работает в use-secure
		/// </summary>
		public void FixedPreset(int id)
		{
			// Sent synchronously through ExecutePresetRequery to domecontrol_cgi, bypassing the
			// queue and its spacing. The id serves as both the preset number and the suffix of its
			// title.
			ExecutePresetRequery(device.conString, device.NetworkTimeouts, String.Format(
				"action=PresetSet&user={0}&pwd={1}&channel={2}&Title=preset{3}&PresetNum={3}",
				device.conString.login, device.conString.password, device.conString.channel, id));
		}

		public void RemovePreset(int id)
		{
			ExecutePresetRequery(device.conString, device.NetworkTimeouts, String.Format(
				"action=PresetClear&user={0}&pwd={1}&channel={2}&Title=preset{3}&PresetNum={3}",
				device.conString.login, device.conString.password, device.conString.channel, id));
		}

		public event GoPresetHandler goPresetHandler;

		public void GoToPreset(int id)
		{
			// Exceptions are swallowed so that the handler below still runs.
			try
			{
				ExecutePresetRequery(device.conString, device.NetworkTimeouts, String.Format(
			"action=PresetCall&user={0}&pwd={1}&channel={2}&Title=preset{3}&PresetNum={3}",
			device.conString.login, device.conString.password, device.conString.channel, id));
			}
			catch (Exception)
			{
			}
			finally
			{
				// The handler is raised after every attempt, whether or not the request succeeded.
				if (goPresetHandler != null)
				{
					goPresetHandler(this, id);
				}
			}
		}

		/// <summary>
		/// Not available.
		/// </summary>
		public void BrushOn()
		{
			var command = CreatePTZCommand(
				string.Format("action=BrushOn&channel={0}&user={1}&pwd={2}", device.conString.channel, device.conString.login, device.conString.password),
				PTZCommandType.BrushCommand);

			lock (ptzCommands)
			{
				ptzCommands.Enqueue(command);
			}

			sendCommandSemaphore.Release();
		}

		/// <summary>
		/// Not available.
		/// </summary>
		public void BrushOff()
		{
			var command = CreatePTZCommand(
				string.Format("action=BrushOff&channel={0}&user={1}&pwd={2}", device.conString.channel, device.conString.login, device.conString.password),
				PTZCommandType.BrushCommand);

			lock (ptzCommands)
			{
				ptzCommands.Enqueue(command);
			}

			sendCommandSemaphore.Release();
		}

		/// <summary>
		/// Not available.
		/// </summary>
		public void LampOn()
		{
			var command = CreatePTZCommand(
				string.Format("action=LampOn&channel={0}&user={1}&pwd={2}", device.conString.channel, device.conString.login, device.conString.password),
				PTZCommandType.LampCommand);

			lock (ptzCommands)
			{
				ptzCommands.Enqueue(command);
			}

			sendCommandSemaphore.Release();
		}

		/// <summary>
		/// Not available.
		/// </summary>
		public void LampOff()
		{
			var command = CreatePTZCommand(
				string.Format("action=LampOff&channel={0}&user={1}&pwd={2}", device.conString.channel, device.conString.login, device.conString.password),
				PTZCommandType.LampCommand);

			lock (ptzCommands)
			{
				ptzCommands.Enqueue(command);
			}

			sendCommandSemaphore.Release();
		}

		/// <summary>
		/// Stores the unscaled values first, so TiltSpeed and PanSpeed report what the caller
		/// passed rather than what the device receives.
		/// </summary>
		public void SetSpeed(int tiltSpeed, int panSpeed)
		{
			TiltSpeed = tiltSpeed;
			PanSpeed = panSpeed;

			// no need to parse vertical and horizontal limits because we already know those limits (0 100)

			var vScale = new ScaleValue(0, 100, 1, 20);
			// Built with (0, 100, 1, 20) for vertical and (0, 100, 1, 40) for horizontal; the
			// results of their Scale calls, not the raw 0..100 values, go into the request.
			var hScale = new ScaleValue(0, 100, 1, 40);

			panSpeed = hScale.Scale(panSpeed);
			tiltSpeed = vScale.Scale(tiltSpeed);

			string requestString = string.Format(
				"/cgi-bin/ptzsetting_cgi?action=set&user={0}&pwd={1}&HSpeed={2}&VSpeed={3}&channel={4}",
					device.conString.login, device.conString.password, panSpeed, tiltSpeed, device.conString.channel);

			try
			{
				Console.WriteLine($"p{panSpeed}:t{tiltSpeed}");

				// Blocks the calling thread until the socket request finishes or fails.
				HttpSource.SendRequestOverSocket("http://" + device.conString.HttpHost + requestString, device.conString, device.NetworkTimeouts);
			}
			catch (ThreadAbortException)
			{
				// A thread abort leaves the method without publishing anything.
				return;
			}
			catch (Exception ex)
			{
				// The password is masked before the request text is published.
				ExceptionManager.Publish(new SendRequestException(HideCredentials(requestString), device.conString.ip, ex));
			}
		}

		private void CreatePTZExecuteCommandThread()
		{
			isRunning = true;
			// A background thread, so it does not keep the process alive. It is named after the
			// host and channel so that it can be identified.
			ptzCommandThread = new Thread(new ThreadStart(ExecutePTZCommand))
			{
				Name = string.Format("{0} - {1}({2})", GetType().Name, device.conString.Host, device.conString.channel),
				CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture,
				CurrentUICulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture,
				IsBackground = true
			};

			ptzCommandThread.Start();
		}

		private void KillPTZCommandThread()
		{
			// The flag is cleared before the release, so the woken worker returns instead of
			// dequeuing from a possibly empty queue.
			isRunning = false;
			sendCommandSemaphore.Release();

			// wait until it ends its work
			if (ptzCommandThread.ThreadState != System.Threading.ThreadState.Unstarted)
			{
				// Waits at most MinCommandTime ms (100..700) and then aborts the worker if it is
				// still busy, for example while blocked in a slow request.
				if (!ptzCommandThread.Join(MinCommandTime))
				{
					ptzCommandThread.Abort();
				}
			}

			ptzCommandThread = null;
		}

		private void ExecutePTZCommand()
		{
			try
			{
				// Starting at MinValue makes the elapsed time huge, so the first command never
				// waits.
				DateTime lastCommandTime = DateTime.MinValue;
				PTZCommandDescription command = null;

				while (isRunning)
				{
					try
					{
						// wait notify that new command appeared
						sendCommandSemaphore.WaitOne();

						// A wake-up caused by shutdown returns here before touching the queue.
						if (isRunning == false)
							return;

						// take new command
						lock (ptzCommands)
						{
							command = ptzCommands.Dequeue();
						}

						if (isRunning == false)
							return;

						if (command != null)
						{
							// global minimum timeout between commands

							ushort currentMinCommandTime = MinCommandTime;
							// Example: with MinCommandTime at 300 and the last send 120 ms ago,
							// the worker sleeps for 180 ms.
							TimeSpan timePassedAfterLastCommand = DateTime.Now - lastCommandTime;
							if (timePassedAfterLastCommand.TotalMilliseconds < currentMinCommandTime)
							{
								Thread.Sleep((int)(currentMinCommandTime - timePassedAfterLastCommand.TotalMilliseconds));
							}

							// A shutdown during the sleep drops the dequeued command.
							if (isRunning == false)
								return;

							// skip ptz commands older than some milliseconds
							if ((DateTime.Now - command.CommandTime).TotalMilliseconds > (commandTimeLife * 1000) && command.Type != PTZCommandType.StopMoveCommand)
							{
								// A skipped command does not update lastCommandTime, so the next
								// command is not delayed by it.
								continue;
							}

							ExecutePtzRequery(command.Device.conString, command.Device.NetworkTimeouts, command.Command);
							// This updates even when the request failed, because ExecutePtzRequery
							// publishes errors instead of throwing.
							lastCommandTime = DateTime.Now;
						}
					}
					catch
					{
						// thread is not destroyed
					}
				}
			}
			catch
			{
				// thread is not destroyed
			}
		}

		private PTZCommandDescription CreatePTZCommand(string commandStr, PTZCommandType type)
		{
			// CommandTime is taken at enqueue time, and the worker measures the 3-second staleness
			// limit from it.
			var command = new PTZCommandDescription()
			{
				Type = type,
				CommandTime = DateTime.Now,
				Command = commandStr,
				Device = this.device
			};

			return command;
		}

		private static string HideCredentials(string requestText)
		{
			// Masks only the password value up to the next '&'; for example,
			// "user=a&pwd=xyz&channel=1" becomes "user=a&pwd=***&channel=1".
			return requestText == null ? null : Regex.Replace(requestText, "pwd=[^&]*", "pwd=***");
		}

		private void ExecutePtzRequery(ConString connectionString, IRequestTimeout requestTimeout, string requestText)
		{
			try
			{
				if (log.IsDebugEnabled)
				{
					log.DebugFormat(LogMessages.SendingRequest, "[" + device.conString.ip + "]", HideCredentials(requestText));
				}

				// Every queued command is appended to the ptz_cgi path as its query string.
				HttpSource.SendRequestOverSocket(
					"http://" + connectionString.HttpHost + "/cgi-bin/ptz_cgi?" + requestText, connectionString, requestTimeout);
			}
			catch (Exception e)
			{
				ExceptionManager.Publish(new SendRequestException(HideCredentials(requestText), device.conString.ip, e));
			}
		}

		/// <summary>
		/// PresetSet/PresetCall запросы на новом движке отличаются от ptz запросов
		/// </summary>
		private void ExecutePresetRequery(ConString connectionString, IRequestTimeout requestTimeout, string requestText)
		{
			HttpWebRequest webRequest = null;

			try
			{
				if (log.IsDebugEnabled)
				{
					log.DebugFormat(LogMessages.SendingRequest, "[" + device.conString.ip + "]", HideCredentials(requestText));
				}

				// Uses a GET web request to domecontrol_cgi instead of the raw socket sender used
				// for queued commands.
				webRequest = HttpSource.GetWebRequest(
					"http://" + connectionString.HttpHost + "/cgi-bin/domecontrol_cgi?" + requestText, connectionString, requestTimeout, true, true, "GET");
				// Only whether the exchange succeeds matters; the response object is not used.
				webRequest.GetResponse();
			}
			catch (ThreadAbortException)
			{
				return;
			}
			catch (Exception e)
			{
				ExceptionManager.Publish(new SendRequestException(HideCredentials(requestText), device.conString.ip, e));
			}
			finally
			{
				// The request is aborted on both success and failure to end the exchange.
				if (webRequest != null)
					webRequest.Abort();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private bool disposed = false;

		/// <summary>
		/// IMPLEMENTATION OF STANDARD DISPOSE PATTERN
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			// The guard keeps a second Dispose, or the finalizer after a missed Dispose, from
			// running KillPTZCommandThread again after ptzCommandThread has been set to null.
			if (disposed)
				return;

			// The worker is stopped whether disposing is true or false, so a finalized instance
			// still shuts its thread down.
			KillPTZCommandThread();

			disposed = true;
		}

		~PTZ()
		{
			Dispose(false);
		}
	}
}
