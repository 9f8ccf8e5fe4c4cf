/*
 * Drives a pan-tilt-zoom camera through HTTP CGI calls. Move, zoom, focus, brush and lamp calls
 * build a ptz_cgi query, time-stamp it, put it on a locked queue and release a semaphore. A single
 * background thread takes the commands in order, keeps at least MinCommandTime ms between sends,
 * and drops any command older than three seconds unless it is a StopMoveCommand. Speed changes
 * (ptzsetting_cgi) and presets (domecontrol_cgi) are sent at once on the caller's thread. The
 * worker starts in the constructor and is stopped by Dispose or the finalizer.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using Peldatro.ApplicationEnviroment;
using Peldatro.Camera;
using Peldatro.Net;
using Peldatro.WebSourceView;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.BSeries.API {
	public class PTZ : IAMPTZ, IDisposable {
		public static readonly ushort MinCommandTime_MinValue = 100;
		public static readonly ushort MinCommandTime_MaxValue = 700;
		/// <summary>
		/// Static initializers run in textual order, so the min and max fields are already set when
		/// AlignMinCommandTime runs here. The default works out to 100.
		/// </summary>
		public static readonly ushort MinCommandTime_DefaultValue = AlignMinCommandTime(MinCommandTime_MinValue);

		/// <summary>
		/// Requires at least one character before HSpeed and exactly one whitespace character
		/// between the HSpeed and VSpeed pairs. The constructor shows where each captured number is
		/// stored.
		/// </summary>
		private static Regex speedTemplate = new Regex(@"^(([\S\s])+)HSpeed=(?<titlSpeed>(\d+))\sVSpeed=(?<panSpeed>(\d+))([\S\s])+", RegexOptions.IgnoreCase | RegexOptions.Compiled);
		
		private int commandTimeLife = 3;// в секундах
		/// <summary>
		/// panSpeed and tiltSpeed hold the values sent to the device. The public PanSpeed and
		/// TiltSpeed properties pass them through these scales, rounding on the way out.
		/// </summary>
		private ScaleValueD tiltScale = new ScaleValueD(1, 20, 0, 100);
		private ScaleValueD panScale = new ScaleValueD(1, 40, 0, 100);
		
		private double panSpeed;
		private double tiltSpeed;

		/// <summary>
		/// Callers and the worker thread share this queue. Every access locks the queue itself, and
		/// each Enqueue is followed by exactly one semaphore Release.
		/// </summary>
		private Queue<PTZCommandDescription> ptzCommands = new Queue<PTZCommandDescription>();
		/// <summary>
		/// Starts at zero so the worker blocks until the first command arrives. More than 5000
		/// outstanding Release counts make Release throw SemaphoreFullException.
		/// </summary>
		private Semaphore sendCommandSemaphore = new Semaphore(0, 5000);
		private Thread ptzCommandThread;	
		private bool disposed;
		protected bool isRunning;
		private readonly IAMCamera device;
		
		public int TiltSpeed {
			get {return (int)Math.Round(tiltScale.Scale(tiltSpeed));}
			set {
				tiltSpeed = tiltScale.ReverseScale(value);
			}
		}

		public int PanSpeed {
			get {return (int)Math.Round(panScale.Scale(panSpeed));}
			set {
				panSpeed = panScale.ReverseScale(value);
			}
		}

		/// <summary>
		/// Clamps the value to MinCommandTime_MinValue..MinCommandTime_MaxValue: 50 becomes 100,
		/// 900 becomes 700, and 250 stays 250.
		/// </summary>
		private static ushort AlignMinCommandTime(ushort minCommandTime) {
			if (minCommandTime < MinCommandTime_MinValue) {
				return MinCommandTime_MinValue;
			}
			if (minCommandTime > MinCommandTime_MaxValue) {
				return MinCommandTime_MaxValue;
			}

			return minCommandTime;
		}

		private ushort _MinCommandTime = AlignMinCommandTime(MinCommandTime_DefaultValue);
		public ushort MinCommandTime {
			get { return _MinCommandTime; }
			set { _MinCommandTime = AlignMinCommandTime(value); }
		}
		
		#region Constructors

		/// <summary>
		/// Reads the initial speeds only when ptzParams has body text, then starts the worker, so
		/// commands are consumed from construction on.
		/// </summary>
		public PTZ(IAMCamera device, CameraResponse ptzParams) {
			this.device = device;
			if (ptzParams != null && !string.IsNullOrEmpty(ptzParams.BodyLinesStr)) {
				Match ptzMatch = speedTemplate.Match(ptzParams.BodyLinesStr);
				// Without a match both speeds stay at 0.
				if (ptzMatch != Match.Empty) {
					// The HSpeed number is captured by the group named titlSpeed and stored in
					// panSpeed. This matches SetSpeed, which sends panSpeed as HSpeed.
					panSpeed = Convert.ToInt32(ptzMatch.Groups["titlSpeed"].Value);
					tiltSpeed = Convert.ToInt32(ptzMatch.Groups["panSpeed"].Value);
				}
			}
			CreatePTZExecuteCommandThread();
		}
		#endregion

		public void Up(int speed) {
			// A different speed is pushed to the device synchronously through SetSpeed before the
			// move is queued, keeping the current pan speed, so the device already has the speed
			// when the worker sends the move.
			if (speed != TiltSpeed) {
				SetSpeed(speed, PanSpeed);
			}

			PTZCommandDescription newCommand = CreatePTZCommand(
				string.Format(
					"action=Up&channel={0}&user={1}&pwd={2}",
					device.conString.channel,
					EscapeQueryValue(device.conString.login),
					EscapeQueryValue(device.conString.password)
				),
				PTZCommandType.StartMoveCommand
			);
			// Release comes after the lock so that the woken worker always finds the command
			// already queued.
			lock(ptzCommands) {
				ptzCommands.Enqueue(newCommand);
			}
			sendCommandSemaphore.Release();
		}
		
		public void Down(int speed) {
			if (speed != TiltSpeed) {
				SetSpeed(speed, PanSpeed);
			}
			
			PTZCommandDescription newCommand = CreatePTZCommand(
				string.Format(
					"action=Down&channel={0}&user={1}&pwd={2}",
					device.conString.channel,
					EscapeQueryValue(device.conString.login),
					EscapeQueryValue(device.conString.password)
				),
				PTZCommandType.StartMoveCommand
			);
			lock(ptzCommands) {
				ptzCommands.Enqueue(newCommand);
			}
			sendCommandSemaphore.Release();
		}
		
		public void Left(int speed) {
			// Same as Up and Down, but the speed is compared against PanSpeed and the current tilt
			// speed is kept.
			if (speed != PanSpeed) {
				SetSpeed(TiltSpeed, speed);
			}

			PTZCommandDescription newCommand = CreatePTZCommand(
				string.Format(
					"action=Left&channel={0}&user={1}&pwd={2}",
					device.conString.channel,
					EscapeQueryValue(device.conString.login),
					EscapeQueryValue(device.conString.password)
				),
				PTZCommandType.StartMoveCommand
			);
			lock(ptzCommands) {
				ptzCommands.Enqueue(newCommand);
			}
			sendCommandSemaphore.Release();
		}
		
		public void Right(int speed) {
			if (speed != PanSpeed) {
				SetSpeed(TiltSpeed, speed);
			}
			
			PTZCommandDescription newCommand = CreatePTZCommand(
				string.Format(
					"action=Right&channel={0}&user={1}&pwd={2}",
					device.conString.channel,
					EscapeQueryValue(device.conString.login),
					EscapeQueryValue(device.conString.password)
				),
				PTZCommandType.StartMoveCommand
			);
			lock(ptzCommands) {
				ptzCommands.Enqueue(newCommand);
			}
			sendCommandSemaphore.Release();
		}
		
		public void StopUp() {
			Stop();
		}
		
		public void StopDown() {
			Stop();
		}
		
		public void StopLeft() {
			Stop();
		}
		
		public void StopRight() {
			Stop();
		}

		/// <summary>
		/// Every Stop* method that does anything ends up here and queues AutoOff. The
		/// StopMoveCommand type makes the worker send it even after the three-second lifetime, so a
		/// delayed stop is not dropped.
		/// </summary>
		public void Stop() {
			PTZCommandDescription newCommand = CreatePTZCommand(
				string.Format(
					"action=AutoOff&channel={0}&user={1}&pwd={2}",
					device.conString.channel,
					EscapeQueryValue(device.conString.login),
					EscapeQueryValue(device.conString.password)
				),
				PTZCommandType.StopMoveCommand
			);
			lock(ptzCommands) {
				ptzCommands.Enqueue(newCommand);
			}
			sendCommandSemaphore.Release();
		}
		
		public void ZoomPlus() {
			PTZCommandDescription newCommand = CreatePTZCommand(
				string.Format(
					"action=ZoomAdd&channel={0}&user={1}&pwd={2}",
					device.conString.channel,
					EscapeQueryValue(device.conString.login),
					EscapeQueryValue(device.conString.password)
				),
				PTZCommandType.ZoomFocusCommand
			);
			lock(ptzCommands) {
				ptzCommands.Enqueue(newCommand);
			}
			sendCommandSemaphore.Release();
		}
		
		public void ZoomMinus() {
			PTZCommandDescription newCommand = CreatePTZCommand(
				string.Format(
					"action=ZoomSub&channel={0}&user={1}&pwd={2}",
					device.conString.channel,
					EscapeQueryValue(device.conString.login),
					EscapeQueryValue(device.conString.password)
				),
				PTZCommandType.ZoomFocusCommand
			);
			lock(ptzCommands) {
				ptzCommands.Enqueue(newCommand);
			}
			sendCommandSemaphore.Release();
		}
		
		public void IrisPlus() {}
		
		public void IrisMinus() {}
		
		public void FocusPlus() {
			PTZCommandDescription newCommand = CreatePTZCommand(
				string.Format(
					"action=FocusAdd&channel={0}&user={1}&pwd={2}",
					device.conString.channel,
					EscapeQueryValue(device.conString.login),
					EscapeQueryValue(device.conString.password)
				),
				PTZCommandType.ZoomFocusCommand
			);
			lock(ptzCommands) {
				ptzCommands.Enqueue(newCommand);
			}
			sendCommandSemaphore.Release();
		}
		
		public void FocusMinus() {
			PTZCommandDescription newCommand = CreatePTZCommand(
				string.Format(
					"action=FocusSub&channel={0}&user={1}&pwd={2}",
					device.conString.channel,
					EscapeQueryValue(device.conString.login),
					EscapeQueryValue(device.conString.password)
				),
				PTZCommandType.ZoomFocusCommand
			);
			lock(ptzCommands) {
				ptzCommands.Enqueue(newCommand);
			}
			sendCommandSemaphore.Release();
		}
		
		public void StopZoomPlus() {
			Stop();
		}
		
		public void StopZoomMinus() {
			Stop();
		}
		
		public void StopIrisPlus() {}
		
		public void StopIrisMinus() {}
		
		public void StopFocusPlus() {
			Stop();
		}
		
		public void StopFocusMinus() {
			Stop();
		}
		
		/// <summary>
		/// Queues four commands. With the default spacing they reach the camera about 100 ms apart,
		/// and both stops are sent as AutoOff.
		/// </summary>
		public void AutoFocus() {
			ZoomPlus();
			StopZoomPlus();
			ZoomMinus();
			StopZoomMinus();
		}
			
		/// <summary>
		/// Preset requests skip the queue and the throttle and block the caller until
		/// domecontrol_cgi answers or times out. Errors are published, not thrown.
		/// </summary>
		public void FixedPreset(int id) {
			ExecutePresetRequery(
				device.conString,
				device.NetworkTimeouts,
				string.Format(
					"action=PresetSet&user={0}&pwd={1}&channel={2}&Title=preset{3}&PresetNum={3}",
					EscapeQueryValue(device.conString.login), EscapeQueryValue(device.conString.password), device.conString.channel, id
				)
			);
		}
		
		public void RemovePreset(int id) {
			ExecutePresetRequery(
				device.conString,
				device.NetworkTimeouts,
				string.Format(
					"action=PresetClear&user={0}&pwd={1}&channel={2}&Title=preset{3}&PresetNum={3}",
					EscapeQueryValue(device.conString.login), EscapeQueryValue(device.conString.password), device.conString.channel, id
				)
			);
		}
		
		/// <summary>
		/// goPresetHandler is raised in finally, so subscribers get the preset number whether or
		/// not the request succeeded.
		/// </summary>
		public void GoToPreset(int id) {
			try {
				ExecutePresetRequery(
					device.conString,
					device.NetworkTimeouts,
					string.Format(
						"action=PresetCall&user={0}&pwd={1}&channel={2}&Title=preset{3}&PresetNum={3}",
						EscapeQueryValue(device.conString.login), EscapeQueryValue(device.conString.password), device.conString.channel, id
					)
				);
			} finally {
				if (goPresetHandler != null) {
					goPresetHandler(this, id);
				}
			}
		}
		
		public void BrushOn() {
			PTZCommandDescription newCommand = CreatePTZCommand(
				string.Format(
					"action=BrushOn&channel={0}&user={1}&pwd={2}",
					device.conString.channel,
					EscapeQueryValue(device.conString.login),
					EscapeQueryValue(device.conString.password)
				),
				PTZCommandType.BrushCommand
			);
			lock(ptzCommands) {
				ptzCommands.Enqueue(newCommand);
			}
			sendCommandSemaphore.Release();
		}
		
		public void BrushOff() {
			PTZCommandDescription newCommand = CreatePTZCommand(
				string.Format(
					"action=BrushOff&channel={0}&user={1}&pwd={2}",
					device.conString.channel,
					EscapeQueryValue(device.conString.login),
					EscapeQueryValue(device.conString.password)
				),
				PTZCommandType.BrushCommand
			);
			lock(ptzCommands) {
				ptzCommands.Enqueue(newCommand);
			}
			sendCommandSemaphore.Release();
		}
		
		public void LampOn() {
			PTZCommandDescription newCommand = CreatePTZCommand(
				string.Format(
					"action=LampOn&channel={0}&user={1}&pwd={2}",
					device.conString.channel, EscapeQueryValue(device.conString.login), EscapeQueryValue(device.conString.password)
				),
				PTZCommandType.LampCommand
			);
			lock(ptzCommands) {
				ptzCommands.Enqueue(newCommand);
			}
			sendCommandSemaphore.Release();
		}
		
		public void LampOff() {
			PTZCommandDescription newCommand = CreatePTZCommand(
				string.Format(
					"action=LampOff&channel={0}&user={1}&pwd={2}",
					device.conString.channel, EscapeQueryValue(device.conString.login), EscapeQueryValue(device.conString.password)
				),
				PTZCommandType.LampCommand
			);
			lock(ptzCommands) {
				ptzCommands.Enqueue(newCommand);
			}
			sendCommandSemaphore.Release();
		}

		/// <summary>
		/// Both properties are set first, so the request carries the stored device values: panSpeed
		/// goes out as HSpeed and tiltSpeed as VSpeed, each rounded to an integer.
		/// </summary>
		public void SetSpeed(int newTiltSpeed, int newPanSpeed) {
			TiltSpeed = newTiltSpeed;
			PanSpeed = newPanSpeed;
			string requestStr = string.Format(
				"/cgi-bin/ptzsetting_cgi?action=set&user={0}&pwd={1}&HSpeed={2}&VSpeed={3}&channel={4}",
				EscapeQueryValue(device.conString.login), EscapeQueryValue(device.conString.password), (int)Math.Round(panSpeed),  (int)Math.Round(tiltSpeed), device.conString.channel
			);
			try {
				HttpSource.SendRequestOverSocket("http://" + device.conString.HttpHost + requestStr, device.conString, device.NetworkTimeouts);
			} catch (ThreadAbortException) {
			} catch (Exception e) {
				ExceptionManager.Publish(new SendRequestException(HidePassword(requestStr, device.conString.password), device.conString.ip, e));
			}
		}

		/// <summary>
		/// The query holds the password escaped by EscapeQueryValue, so the escaped form is what
		/// gets replaced. For example, password "a b" appears as pwd=a%20b and becomes pwd=***.
		/// </summary>
		private static string HidePassword(string requestText, string password) {
			if (string.IsNullOrEmpty(requestText) || string.IsNullOrEmpty(password)) {
				return requestText;
			}
			return requestText.Replace("pwd=" + Uri.EscapeDataString(password), "pwd=***");
		}

		private static string EscapeQueryValue(string value) {
			// A null login or password is sent as an empty value.
			return Uri.EscapeDataString(value ?? string.Empty);
		}

		/// <summary>
		/// The thread runs in the background, so it does not keep the process alive. Its name shows
		/// the type, host and channel, and its culture follows the application culture.
		/// </summary>
		private void CreatePTZExecuteCommandThread() {
			isRunning = true;
			ptzCommandThread = new Thread(new ThreadStart(ExecutePTZCommand));
			ptzCommandThread.Name = string.Format("{0} - {1}({2})", GetType().Name, device.conString.Host, device.conString.channel);
			ptzCommandThread.CurrentCulture = ptzCommandThread.CurrentUICulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;
			ptzCommandThread.IsBackground = true;
			ptzCommandThread.Start();
		}
		
		/// <summary>
		/// Clearing isRunning and then releasing the semaphore wakes a worker blocked in WaitOne so
		/// it can see the flag and return. If it has not ended within MinCommandTime ms (for
		/// example while sleeping or mid-request), it is aborted.
		/// </summary>
		private void KillPTZCommandThread() {
			isRunning = false;
			sendCommandSemaphore.Release();
			if (ptzCommandThread.ThreadState != System.Threading.ThreadState.Unstarted) {
				if (!ptzCommandThread.Join(MinCommandTime)) {
					ptzCommandThread.Abort();
				}
			}
			ptzCommandThread = null;
		}
		
		private void ExecutePTZCommand() {
			try {
				// MinValue lets the first command go out without delay.
				DateTime lastCommandTime = DateTime.MinValue;
				PTZCommandDescription workCommand = null;
				while (isRunning) {
					try {
						sendCommandSemaphore.WaitOne();
						// isRunning is rechecked after each blocking step (the wait, the lock, the
						// sleep) so shutdown is noticed between them.
						if (!isRunning) return;
						lock(ptzCommands) {
							workCommand = ptzCommands.Dequeue();
						}
						if (!isRunning) return;
						if (workCommand != null) {
							ushort minCommandTime = MinCommandTime;// в мс
							TimeSpan curTimeDiff = DateTime.Now - lastCommandTime;
							// For example, with MinCommandTime 100 and the last send 40 ms ago,
							// the thread sleeps 60 ms before sending.
							if (curTimeDiff.TotalMilliseconds < minCommandTime) {
								Thread.Sleep((int)(minCommandTime - curTimeDiff.TotalMilliseconds));
							}
							if (!isRunning) return;
							// The limit is commandTimeLife * 1000 = 3000 ms. A move queued 3.5 s
							// ago is skipped without a send, and lastCommandTime is not updated,
							// so the skip does not delay the next command.
							if (((DateTime.Now - workCommand.CommandTime).TotalMilliseconds > commandTimeLife * 1000)
							    && (workCommand.Type != PTZCommandType.StopMoveCommand)
							) {
								continue;
							}
							ExecutePtzRequery(
								workCommand.Device.conString,
								workCommand.Device.NetworkTimeouts,
								workCommand.Command
							);
							// Taken after the request returns, so the spacing runs from the end of
							// one send to the start of the next.
							lastCommandTime = DateTime.Now;
						}
					} catch {}
				}
			} catch {}
		}
		
		/// <summary>
		/// CommandTime records when the command was queued. The worker compares it with the current
		/// time to decide whether the command has expired.
		/// </summary>
		private PTZCommandDescription CreatePTZCommand(string commandStr, PTZCommandType type) {
			return new PTZCommandDescription() {
				Type = type,
				CommandTime = DateTime.Now,
				Command = commandStr,
				Device = device
			};
		}
		
		/// <summary>
		/// Called only from the worker thread. A failed send is published with the password masked,
		/// and the loop moves on.
		/// </summary>
		private void ExecutePtzRequery(ConString connectionString, IRequestTimeout requestTimeout, string requestText) {
			try {
				HttpSource.SendRequestOverSocket("http://" + connectionString.HttpHost + "/cgi-bin/ptz_cgi?" + requestText, connectionString, requestTimeout);
			} catch (Exception ex) {
				ExceptionManager.Publish(new SendRequestException(HidePassword(requestText, connectionString.password), device.conString.ip, ex));
			}
		}
		
		/// <summary>
		/// The response is requested but never read. The Abort in finally ends the request in every
		/// case.
		/// </summary>
		private void ExecutePresetRequery(ConString connectionString, IRequestTimeout requestTimeout, string requestText) {
			HttpWebRequest request = null;
			try {
				request = HttpSource.GetWebRequest(
					"http://" + connectionString.HttpHost + "/cgi-bin/domecontrol_cgi?" + requestText,
					connectionString,
					requestTimeout
				);
				request.GetResponse();
			} catch (ThreadAbortException) {
			} catch (Exception ex) {
				ExceptionManager.Publish(new SendRequestException(HidePassword(requestText, connectionString.password), device.conString.ip, ex));
			} finally {
				if (request != null) {
					request.Abort();
				}
			}
		}

		#region IDisposable Members

		public void Dispose() {
			Dispose(true);
			// Use SupressFinalize in case a subclass
			// of this type implements a finalizer.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only the first call stops the worker. disposing is not checked, so the finalizer path
		/// stops it as well.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			// If you need thread safety, use a lock around these  
			// operations, as well as in your methods that use the resource. 
			if (!this.disposed) {
				KillPTZCommandThread();
				disposed = true;
			}
		}

		~PTZ() {
			// Do not re-create Dispose clean-up code here.
			// Calling Dispose(false) is optimal in terms of
			// readability and maintainability.
			Dispose(false);
		}
		#endregion
		
		public delegate void GoPresetHandler(object sender, int presetNum);
		public event GoPresetHandler goPresetHandler;
	}
}
