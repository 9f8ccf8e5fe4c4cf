/*
 * Drives a camera's pan, tilt, zoom and focus over HTTP through a background worker thread. Each
 * public move, zoom or focus call builds a command, edits the shared pending list under its lock
 * so that newer requests replace stale ones, and releases the semaphore once. The worker wakes on
 * the semaphore, takes every pending command in order and sends each one, spaced by at least
 * MinCommandTime milliseconds. Preset calls skip the list and send their requests at once on the
 * caller's thread. Which axes exist comes from the camera's capability string or from explicit
 * flags, and it decides whether the worker is started at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Peldatro.Camera;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using System.Reflection;
using Peldatro.WebSourceView;
using Peldatro.Net;

namespace Peldatro.BDSeries
{
	public class PTZ : IBDPTZ
	{
		/// <summary>
		/// A capability value equal to this string makes IsPTZSupported return false.
		/// </summary>
		public const string noPtzMarc = "fixed cam";
		protected bool _isPanSupported;
		protected bool _isTiltSupported;
		protected bool _isZoomSupported;
		private bool _isFocusSupported;

		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// These two bounds are declared before the default, so static initialisation has set them
		/// by the time AlignMinCommandTime runs for the default, which becomes 250.
		/// </summary>
		public static readonly ushort MinCommandTime_MinValue = 250;
		public static readonly ushort MinCommandTime_MaxValue = 700;
		public static readonly ushort MinCommandTime_DefaultValue = AlignMinCommandTime(MinCommandTime_MinValue);


		/// <summary>
		/// Last requested speed on each axis. A move sets one axis and zeroes the other, and Stop
		/// zeroes both, so repeating the same direction and speed sends nothing.
		/// </summary>
		private int panSpeed;
		private int tiltSpeed;
		/// <summary>
		/// Milliseconds the worker sleeps after a failed stop-move command before sending the stop
		/// again.
		/// </summary>
		private uint errorCommandTimeout = 10000;
		private Thread ptzCommandThread = null;
		/// <summary>
		/// Starts true, so the first manual focus step first queues a request that turns autofocus
		/// off.
		/// </summary>
		private bool isAutoFocused = true;
		/// <summary>
		/// Pending commands shared by the callers and the worker thread. Every read and write
		/// happens inside lock (ptzCommands).
		/// </summary>
		private List<PTZCommandDescription> ptzCommands = new List<PTZCommandDescription>();
		/// <summary>
		/// Counts pending wake-ups. Each queued command adds one, and one wake-up sends the whole
		/// list, so later wake-ups may find it empty. More than 5000 unconsumed releases throw.
		/// </summary>
		private Semaphore sendCommandSemaphore = new Semaphore(0, 5000);
		private const string presetNamePrefix = "Preset_";
		private ushort _MinCommandTime = AlignMinCommandTime(MinCommandTime_DefaultValue);

		/// <summary>
		/// Models listed here send zoom and focus to the separate ptz_mot.cgi script and use the
		/// caliaf autofocus request.
		/// </summary>
		static string[] newFocusZoomRequestModels = new string[] {
			"BD3570DRZ", "BD3570DVZ", "BD3570RVZ", "BD4330RVZH",
			"BD2570DVZ", "BD2570RVZ",
			"BD3670M",
			"BD4690RVZ",
			"BD3730M",
			"BD4680DRZ", "BD4680RVZ", "BD4680DVZ", "BD4680DRV", "BD4680RV",
			"BD4685DVZ", "BD4685RVZ",
			"BVA485RAVFZ",
			"BD4780RVZ"
		};

		/// <summary>
		/// Reads the "root.properties.ptz" value from the camera response; a missing key is treated
		/// as an empty string. With no supported axis all flags stay false and no worker thread is
		/// created.
		/// </summary>
		public PTZ(IAMCamera device, CameraResponse ptzParams, bool isBrushSupported = false, bool isLampSupported = false)
		{
			this.device = device;
			this.isBrushSupported = isBrushSupported;
			this.isLampSupported = isLampSupported;
			string strPTZList = ptzParams.BodyLines.ContainsKey("root.properties.ptz") ? (string)ptzParams.BodyLines["root.properties.ptz"] : "";
			if (IsPTZSupported(strPTZList))
			{
				// The leading '/' lets the first token match too, e.g. "P/T/Z" becomes "/P/T/Z",
				// which contains "/P", "/T" and "/Z".
				strPTZList = "/" + strPTZList;
				_isPanSupported = strPTZList.IndexOf("/P") > -1;
				_isTiltSupported = strPTZList.IndexOf("/T") > -1;
				_isZoomSupported = strPTZList.IndexOf("/Z") > -1;
				// Focus also counts as supported on zoom-only cameras.
				_isFocusSupported = strPTZList.IndexOf("/F") > -1 || strPTZList.IndexOf("/Z") > -1;

				CreatePTZExecuteCommandThread();
			}
		}

		public PTZ(IAMCamera device, bool isPanSupported, bool isTiltSupported, bool isZoomSupported, bool isFocusSupported, bool isBrushSupported = false, bool isLampSupported = false)
		{
			this.device = device;
			this.isBrushSupported = isBrushSupported;
			this.isLampSupported = isLampSupported;
			this._isPanSupported = isPanSupported;
			this._isTiltSupported = isTiltSupported;
			this._isZoomSupported = isZoomSupported;
			this._isFocusSupported = isFocusSupported;
			CreatePTZExecuteCommandThread();
		}

		/// <summary>
		/// Clamps into 250..700 ms, e.g. 100 gives 250 and 900 gives 700.
		/// </summary>
		private static ushort AlignMinCommandTime(ushort minCommandTime)
		{
			if (minCommandTime < MinCommandTime_MinValue)
			{
				return MinCommandTime_MinValue;
			}
			if (minCommandTime > MinCommandTime_MaxValue)
			{
				return MinCommandTime_MaxValue;
			}
			return minCommandTime;
		}

		public ushort MinCommandTime
		{
			get { return _MinCommandTime; }
			set { _MinCommandTime = AlignMinCommandTime(value); }
		}

		#region IAMPTZ Members

		#region move commands
		public virtual void Up(int speed)
		{
			// Up(5) sends "continuouspantiltmove=0,5". The call does nothing when tilt already
			// runs at this speed, including Up(0) right after a stop.
			if (_isTiltSupported && speed != tiltSpeed)
			{
				PTZCommandDescription uppmCommand = CreatePTZCommand("continuouspantiltmove=0," + speed.ToString(), PTZCommandType.StartMoveCommand);
				lock (ptzCommands)
				{
					// A new move replaces any pending move start, move stop, zoom start or focus
					// start, so only the latest direction reaches the camera. Pending zoom and
					// focus stops are kept.
					ptzCommands.RemoveAll(c => c.Type == PTZCommandType.StartMoveCommand
											   || c.Type == PTZCommandType.StopMoveCommand
											   || c.Type == PTZCommandType.ZoomStartCommand
											   || c.Type == PTZCommandType.FocusStartCommand);
					ptzCommands.Add(uppmCommand);
				}
				sendCommandSemaphore.Release();
				// Updated after queuing, so the next call compares with this request even if it is
				// not yet sent.
				tiltSpeed = speed;
				panSpeed = 0;
			}
		}

		public virtual void Down(int speed)
		{
			// The tilt speed is stored negated, e.g. Down(5) sends "continuouspantiltmove=0,-5"
			// and records -5, so a second Down(5) is skipped.
			if (_isTiltSupported && -speed != tiltSpeed)
			{
				PTZCommandDescription downmCommand = CreatePTZCommand("continuouspantiltmove=0,-" + speed.ToString(), PTZCommandType.StartMoveCommand);
				lock (ptzCommands)
				{
					ptzCommands.RemoveAll(c => c.Type == PTZCommandType.StartMoveCommand
											   || c.Type == PTZCommandType.StopMoveCommand
											   || c.Type == PTZCommandType.ZoomStartCommand
											   || c.Type == PTZCommandType.FocusStartCommand);
					ptzCommands.Add(downmCommand);
				}
				sendCommandSemaphore.Release();
				tiltSpeed = -speed;
				panSpeed = 0;
			}
		}

		public virtual void Left(int speed)
		{
			if (_isPanSupported && panSpeed != (-speed))
			{
				// Left(4) sends "continuouspantiltmove=-4,0" and records a pan speed of -4.
				PTZCommandDescription leftmCommand = CreatePTZCommand("continuouspantiltmove=-" + speed.ToString() + ",0", PTZCommandType.StartMoveCommand);
				lock (ptzCommands)
				{
					ptzCommands.RemoveAll(c => c.Type == PTZCommandType.StartMoveCommand
											   || c.Type == PTZCommandType.StopMoveCommand
											   || c.Type == PTZCommandType.ZoomStartCommand
											   || c.Type == PTZCommandType.FocusStartCommand);
					ptzCommands.Add(leftmCommand);
				}
				sendCommandSemaphore.Release();
				panSpeed = -speed;
				tiltSpeed = 0;
			}
		}

		public virtual void Right(int speed)
		{
			if (_isPanSupported && panSpeed != speed)
			{
				PTZCommandDescription rightmCommand = CreatePTZCommand("continuouspantiltmove=" + speed.ToString() + ",0", PTZCommandType.StartMoveCommand);
				lock (ptzCommands)
				{
					ptzCommands.RemoveAll(c => c.Type == PTZCommandType.StartMoveCommand
											   || c.Type == PTZCommandType.StopMoveCommand
											   || c.Type == PTZCommandType.ZoomStartCommand
											   || c.Type == PTZCommandType.FocusStartCommand);
					ptzCommands.Add(rightmCommand);
				}
				sendCommandSemaphore.Release();
				panSpeed = speed;
				tiltSpeed = 0;
			}
		}

		public void StopUp()
		{
			if (_isTiltSupported)
			{
				Stop();
			}
		}

		public void StopDown()
		{
			if (_isTiltSupported)
			{
				Stop();
			}
		}

		public void StopLeft()
		{
			if (_isPanSupported)
			{
				Stop();
			}
		}

		public void StopRight()
		{
			if (_isPanSupported)
			{
				Stop();
			}
		}

		/// <summary>
		/// Shared by all four directional stops. It is skipped only when neither pan nor tilt is
		/// supported.
		/// </summary>
		public void Stop()
		{
			if (_isPanSupported || _isTiltSupported)
			{
				PTZCommandDescription stopmCommand = CreatePTZCommand("continuouspantiltmove=0,0", PTZCommandType.StopMoveCommand);
				lock (ptzCommands)
				{
					// The earliest pending start is kept, so a quick press and release still sends
					// that start followed by the stop. Any other pending starts and stops are
					// dropped.
					PTZCommandDescription firstMoveCommand = ptzCommands.FirstOrDefault(c => c.Type == PTZCommandType.StartMoveCommand);
					ptzCommands.RemoveAll(c => ((object)c != (object)firstMoveCommand) &&
											   (c.Type == PTZCommandType.StartMoveCommand || c.Type == PTZCommandType.StopMoveCommand));
					ptzCommands.Add(stopmCommand);
				}
				sendCommandSemaphore.Release();
				// Clearing both speeds lets the next move in any direction be queued again.
				panSpeed = tiltSpeed = 0;
			}
		}
		#endregion

		#region preset commands
		/// <summary>
		/// Stores the current position under the name "Preset_" plus the id, e.g. id 3 sends
		/// "setserverpresetname=3,Preset_3" to ptzconfig.cgi.
		/// </summary>
		public virtual void FixedPreset(int id)
		{
			ExecutePresetRequery(device.conString, device.NetworkTimeouts, "setserverpresetname=" + id.ToString() + "," + presetNamePrefix + id.ToString());
		}

		public virtual void RemovePreset(int id)
		{
			// Removal goes by the prefixed name, not by number.
			ExecutePresetRequery(device.conString, device.NetworkTimeouts, "removeserverpresetname=" + presetNamePrefix + id.ToString());
		}

		public virtual void GoToPreset(int id)
		{
			// Goes to the preset by its number on ptz.cgi. Like the other preset calls, this runs
			// on the caller's thread with no spacing against queued commands.
			ExecutePtzRequery(device.conString, device.NetworkTimeouts, "gotoserverpresetno=" + id.ToString(), "/cgi-bin/com/ptz.cgi");
		}
		#endregion

		#region zoom and focus commands
		public virtual void ZoomPlus()
		{
			if (_isZoomSupported)
			{
				// Zoom uses a fixed speed of 10. A new zoom start drops pending zoom starts and
				// stops, move starts and focus starts, but keeps a pending move stop.
				PTZCommandDescription zoompCommand = CreatePTZCommand("continuouszoommove=10", PTZCommandType.ZoomStartCommand);
				lock (ptzCommands)
				{
					ptzCommands.RemoveAll(c => c.Type == PTZCommandType.ZoomStartCommand
											   || c.Type == PTZCommandType.ZoomStopCommand
											   || c.Type == PTZCommandType.StartMoveCommand
											   || c.Type == PTZCommandType.FocusStartCommand);
					ptzCommands.Add(zoompCommand);
				}
				sendCommandSemaphore.Release();
			}
		}

		public virtual void ZoomMinus()
		{
			if (_isZoomSupported)
			{
				PTZCommandDescription zoommCommand = CreatePTZCommand("continuouszoommove=-10", PTZCommandType.ZoomStartCommand);
				lock (ptzCommands)
				{
					ptzCommands.RemoveAll(c => c.Type == PTZCommandType.ZoomStartCommand
											   || c.Type == PTZCommandType.ZoomStopCommand
											   || c.Type == PTZCommandType.StartMoveCommand
											   || c.Type == PTZCommandType.FocusStartCommand);
					ptzCommands.Add(zoommCommand);
				}
				sendCommandSemaphore.Release();
			}
		}

		public void IrisPlus()
		{
		}

		public void IrisMinus()
		{
		}

		/// <summary>
		/// When autofocus is on, the request that turns it off is queued just before the focus
		/// step, so the camera leaves autofocus before it moves focus.
		/// </summary>
		public void FocusPlus()
		{
			if (_isFocusSupported)
			{
				PTZCommandDescription autofocusCommand = null;
				if (isAutoFocused)
				{
					autofocusCommand = CreatePTZCommand("autofocus=off", PTZCommandType.FocusStartCommand);
					isAutoFocused = false;
				}

				PTZCommandDescription focuspCommand = CreatePTZCommand("continuousfocusmove=10", PTZCommandType.FocusStartCommand);
				lock (ptzCommands)
				{
					// Both commands are added after the removal, so the autofocus-off request is
					// not dropped by this call's own filter.
					ptzCommands.RemoveAll(c => c.Type == PTZCommandType.FocusStartCommand
											   || c.Type == PTZCommandType.FocusStopCommand
											   || c.Type == PTZCommandType.StartMoveCommand
											   || c.Type == PTZCommandType.ZoomStartCommand);
					if (autofocusCommand != null)
					{
						ptzCommands.Add(autofocusCommand);
					}
					ptzCommands.Add(focuspCommand);
				}
				sendCommandSemaphore.Release();
			}
		}

		public void FocusMinus()
		{
			if (_isFocusSupported)
			{
				PTZCommandDescription autofocusCommand = null;
				if (isAutoFocused)
				{
					autofocusCommand = CreatePTZCommand("autofocus=off", PTZCommandType.FocusStartCommand);
					isAutoFocused = false;
				}

				PTZCommandDescription focusmCommand = CreatePTZCommand("continuousfocusmove=-10", PTZCommandType.FocusStartCommand);
				lock (ptzCommands)
				{
					ptzCommands.RemoveAll(c => c.Type == PTZCommandType.FocusStartCommand
										    || c.Type == PTZCommandType.FocusStopCommand
											|| c.Type == PTZCommandType.StartMoveCommand
											|| c.Type == PTZCommandType.ZoomStartCommand);
					if (autofocusCommand != null)
					{
						ptzCommands.Add(autofocusCommand);
					}
					ptzCommands.Add(focusmCommand);
				}
				sendCommandSemaphore.Release();
			}
		}

		public void StopZoomPlus()
		{
			if (_isZoomSupported)
			{
				StopZoom();
			}
		}

		public void StopZoomMinus()
		{
			if (_isZoomSupported)
			{
				StopZoom();
			}
		}

		public void StopZoom()
		{
			if (_isZoomSupported)
			{
				PTZCommandDescription stopzoomCommand = CreatePTZCommand("continuouszoommove=0", PTZCommandType.ZoomStopCommand);
				lock (ptzCommands)
				{
					// As in Stop, the first pending zoom start is kept so a short press still
					// sends the start before this stop.
					PTZCommandDescription firstZoomCommand = ptzCommands.FirstOrDefault(c => c.Type == PTZCommandType.ZoomStartCommand);
					ptzCommands.RemoveAll(c => ((object)c != (object)firstZoomCommand) &&
											   (c.Type == PTZCommandType.ZoomStartCommand || c.Type == PTZCommandType.ZoomStopCommand));
					ptzCommands.Add(stopzoomCommand);
				}
				sendCommandSemaphore.Release();
			}
		}

		public void StopIrisPlus()
		{
		}

		public void StopIrisMinus()
		{
		}

		public void StopFocusPlus()
		{
			if (_isFocusSupported)
			{
				StopFocus();
			}
		}

		public void StopFocusMinus()
		{
			if (_isFocusSupported)
			{
				StopFocus();
			}
		}

		public void StopFocus()
		{
			if (_isFocusSupported)
			{
				PTZCommandDescription stopfocusCommand = CreatePTZCommand("continuousfocusmove=0", PTZCommandType.FocusStopCommand);
				lock (ptzCommands)
				{
					// Keeps the first pending focus start, which may be an autofocus-off request,
					// and drops the other focus starts and stops before adding the stop.
					PTZCommandDescription firstFocusCommand = ptzCommands.FirstOrDefault(c => c.Type == PTZCommandType.FocusStartCommand);
					ptzCommands.RemoveAll(c => ((object)c != (object)firstFocusCommand) &&
											   (c.Type == PTZCommandType.FocusStartCommand || c.Type == PTZCommandType.FocusStopCommand));
					ptzCommands.Add(stopfocusCommand);
				}
				sendCommandSemaphore.Release();
			}
		}
		#endregion

		/// <summary>
		/// Picks the request by model: listed new-style models get caliaf, two models get
		/// zoomtrigger, two get pushaf, and any other model, unknown ones included, gets
		/// autofocus=on.
		/// </summary>
		private string autofocusCommand(string camModel)
		{
			string result = "autofocus=on";
			if (IsNewFocusZoomRequestUsed(camModel))
			{
				result = "autofocus=caliaf";
			}
			else if (camModel == "BD3270Z" || camModel == "BD4330RVZX")
			{
				result = "autofocus=zoomtrigger";
			}
			else if (camModel == "BD3570RVZX" || camModel == "BD3270RVZX")
			{
				result = "manualfocus=pushaf";
			}
			return result;
		}

		public void AutoFocus()
		{
			if (_isFocusSupported)
			{
				string commandString = this.autofocusCommand(device.CamModel);
				// Queued as a zoom start, so for listed models it goes to ptz_mot.cgi, and a later
				// zoom or move command drops it if it has not been sent yet.
				PTZCommandDescription autofocusCommand = CreatePTZCommand(commandString, PTZCommandType.ZoomStartCommand);
				lock (ptzCommands)
				{
					ptzCommands.RemoveAll(c => c.Type == PTZCommandType.ZoomStartCommand
											   || c.Type == PTZCommandType.StartMoveCommand);
					ptzCommands.Add(autofocusCommand);
				}
				sendCommandSemaphore.Release();
				// Set at queue time, so the next manual focus step again queues the autofocus-off
				// request first.
				isAutoFocused = true;
			}
		}
		#endregion

		#region commands execute
		private void CreatePTZExecuteCommandThread()
		{
			// The check keeps a second call from starting a second worker on the same list.
			if (ptzCommandThread == null)
			{
				ptzCommandThread = new Thread(ExecutePTZCommand);
				// As a background thread it does not keep the process alive; the worker loop
				// itself never exits.
				ptzCommandThread.IsBackground = true;
				ptzCommandThread.Start();
			}
		}

		/// <summary>
		/// Zoom and focus commands go to ptz_mot.cgi only for models in the list. Moves, stops and
		/// every other type use com/ptz.cgi.
		/// </summary>
		private string ptzScriptPath(PTZCommandType commandType, string camModel)
		{
			const string НАПРАВЛЕНИЯ_ДВИЖЕНИЯ = "/cgi-bin/com/ptz.cgi";
			const string ФОКУС_ЗУМ        = "/cgi-bin/ptz_mot.cgi";
			switch (commandType)
			{
				case PTZCommandType.ZoomStartCommand:
				case PTZCommandType.ZoomStopCommand:
				case PTZCommandType.FocusStartCommand:
				case PTZCommandType.FocusStopCommand:
					return IsNewFocusZoomRequestUsed(camModel) ? ФОКУС_ЗУМ : НАПРАВЛЕНИЯ_ДВИЖЕНИЯ;
				default:
					return НАПРАВЛЕНИЯ_ДВИЖЕНИЯ;
			}
		}

		static bool IsNewFocusZoomRequestUsed(string camModel)
		{
			return newFocusZoomRequestModels.Contains(camModel);
		}

		private void ExecutePTZCommand()
		{
			DateTime lastSendTime = DateTime.MinValue;

			PTZCommandDescription ptzCommand = null;

			while (true)
			{
				sendCommandSemaphore.WaitOne();
				// The lock is held only while the list is copied into a local queue, so callers
				// can keep queuing while the HTTP requests are sent.
				Queue<PTZCommandDescription> sendCommands = new Queue<PTZCommandDescription>();
				lock (ptzCommands)
				{
					while (ptzCommands.Count > 0)
					{
						sendCommands.Enqueue(ptzCommands.First());
						ptzCommands.RemoveAt(0);
					}
				}

				try
				{
					while (sendCommands.Count > 0)
					{
						ptzCommand = sendCommands.Dequeue();
						if (ptzCommand != null)
						{
							// Read once per command, so a new MinCommandTime applies from the next
							// send. E.g. with 250 ms and the last send 100 ms ago, the worker
							// sleeps 150 ms. lastSendTime starts at MinValue, so the first command
							// is sent at once.
							ushort check_MinCommandTime = MinCommandTime;
							TimeSpan ts = DateTime.Now - lastSendTime;
							if (ts.TotalMilliseconds < check_MinCommandTime)
							{
								Thread.Sleep((int)(check_MinCommandTime - ts.TotalMilliseconds));
							}
							try
							{
								// Each command is sent with the camera connection stored in it
								// when it was created.
								ExecutePtzRequery(ptzCommand.Camera.conString,
												  ptzCommand.Camera.NetworkTimeouts,
												  ptzCommand.Command,
												  ptzScriptPath(ptzCommand.Type, ptzCommand.Camera.CamModel));
							}

							catch (Exception)
							{
								if (ptzCommand.Type == PTZCommandType.StopMoveCommand)
								{
									Thread.Sleep((int)errorCommandTimeout);
									PTZCommandDescription stopptzCommand;
									switch (ptzCommand.Type)
									{
										case PTZCommandType.StartMoveCommand:
										case PTZCommandType.StopMoveCommand:
										case PTZCommandType.SpeedChangeCommand:
											stopptzCommand = CreatePTZCommand(
												"continuouspantiltmove=0,0",
												PTZCommandType.StopMoveCommand);
											break;
										case PTZCommandType.ZoomStartCommand:
										case PTZCommandType.ZoomStopCommand:
											stopptzCommand = CreatePTZCommand(
												"continuousfocusmove=0",
												PTZCommandType.ZoomStopCommand);
											break;
										default:
											throw new EnumValueIsUnexpectedException<PTZCommandType>(ptzCommand.Type);
									}
									ExecutePtzRequery(stopptzCommand.Camera.conString,
													  stopptzCommand.Camera.NetworkTimeouts,
													  stopptzCommand.Command,
													  ptzScriptPath(stopptzCommand.Type, stopptzCommand.Camera.CamModel));

									throw new PtzCommandFailureException();
								}
							}
							// Spacing is measured from the end of the previous request, not from
							// its start.
							lastSendTime = DateTime.Now;
						}
					}
				}
				catch (PtzCommandFailureException ptzException)
				{
					ExceptionManager.Publish(ptzException);
				}
			}
		}

		/// <summary>
		/// CommandTime records when the command was created, and Camera binds it to this instance's
		/// device.
		/// </summary>
		private PTZCommandDescription CreatePTZCommand(string commandStr, PTZCommandType type)
		{
			PTZCommandDescription ptzCommand = new PTZCommandDescription();
			ptzCommand.Type = type;
			ptzCommand.CommandTime = DateTime.Now;
			ptzCommand.Command = commandStr;
			ptzCommand.Camera = device;
			return ptzCommand;
		}
		#endregion

		#region brush & lamp methods
		public bool isBrushSupported { get; private set; }
		public virtual void BrushOn()
		{
		}

		public void BrushOff()
		{
		}

		public bool isLampSupported { get; private set; }
		public void LampOn()
		{
		}

		public void LampOff()
		{
		}
		#endregion

		#region execute ptz requests
		/// <summary>
		/// Builds "script?request" and sends it. Every failure is published as a
		/// SendRequestException and not rethrown, so callers continue after a failed request.
		/// </summary>
		private void ExecutePtzRequery(ConString connectionString, IRequestTimeout requestTimeout, string requestText, string scriptPath = @"/cgi-bin/com/ptz.cgi")
		{
			try
			{
				if (log.IsDebugEnabled) log.DebugFormat(LogMessages.SendingRequest, "[" + device.conString.ip + "]", requestText);
				HttpSource.SendCameraWebRequest(
 					String.Format("{0}?{1}", scriptPath, requestText), connectionString, requestTimeout);
			}
			catch (Exception exception)
			{
				ExceptionManager.Publish(new SendRequestException(requestText, device.conString.ip, exception));
			}
		}

		/// <summary>
		/// Sends to ptzconfig.cgi. A ThreadAbortException is caught without publishing; other
		/// errors are published.
		/// </summary>
		private void ExecutePresetRequery(ConString connectionString, IRequestTimeout requestTimeout, string requestText)
		{
			try
			{
				if (log.IsDebugEnabled) log.DebugFormat(LogMessages.SendingRequest, "[" + device.conString.ip + "]", requestText);
				HttpSource.SendCameraWebRequest(
					"/cgi-bin/com/ptzconfig.cgi?" + requestText, connectionString, requestTimeout);
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception exception)
			{
				ExceptionManager.Publish(new SendRequestException(requestText, device.conString.ip, exception));
			}
		}
		#endregion

		/// <summary>
		/// Any of the P, T, Z or F tokens counts, e.g. "Z" alone returns true. Unlike the
		/// constructor's focus flag, here only "/F" counts for focus.
		/// </summary>
		public static bool IsPTZSupported(string param)
		{
			if (param == noPtzMarc) return false;

			string strPTZList = "/" + param;
			bool isPanSupported = strPTZList.IndexOf("/P") > -1;
			bool isTiltSupported = strPTZList.IndexOf("/T") > -1;
			bool isZoomSupported = strPTZList.IndexOf("/Z") > -1;
			bool isFocusSupported = strPTZList.IndexOf("/F") > -1;

			return isPanSupported || isTiltSupported || isZoomSupported || isFocusSupported;
		}

		#region IDisposable Members

		/// <summary>
		/// Aborting ends the worker, so commands still pending are never sent. Later calls can
		/// still queue commands and release the semaphore, but nothing consumes them.
		/// </summary>
		public void Dispose()
		{
			if (ptzCommandThread != null)
			{
				ptzCommandThread.Abort();
				ptzCommandThread = null;
			}
		}

		#endregion
		
		public bool IsPanSupported
		{
			get { return _isPanSupported; }
		}

		public bool IsTiltSupported
		{
			get { return _isTiltSupported; }
		}

		public bool IsZoomSupported
		{
			get { return _isZoomSupported; }
		}

		public bool IsFocusSupported
		{
			get { return _isFocusSupported; }
		}

		protected readonly IAMCamera device;
	}

	/// <summary>
	/// The command Type decides which pending commands a new request removes and which script it is
	/// sent to. Camera provides the connection and model used at send time.
	/// </summary>
	class PTZCommandDescription
	{
		private string command = "";
		private DateTime commandTime;
		/// <summary>
		/// Starts as None until CreatePTZCommand assigns the real type.
		/// </summary>
		private PTZCommandType type = PTZCommandType.None;
		private IAMCamera camera;

		public string Command
		{
			get { return command; }
			set { command = value; }
		}

		public DateTime CommandTime
		{
			get { return commandTime; }
			set { commandTime = value; }
		}

		public PTZCommandType Type
		{
			get { return type; }
			set { type = value; }
		}

		public IAMCamera Camera
		{
			get { return camera; }
			set { camera = value; }
		}
	}

}
