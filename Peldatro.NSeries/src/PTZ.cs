/*
 * Drives a camera's pan, tilt, zoom, focus, iris and presets by sending CGI HTTP requests to the
 * device. Move, zoom, iris and focus calls become command records that go into a locked queue and
 * are counted on a semaphore. One background thread, started by the constructor, takes them in
 * order, keeps requests at least 250 ms apart and drops any non-stop command that waited too long.
 * Pan and tilt speeds are cached, so a speed request is queued only when the caller's speed
 * differs, just ahead of its move. Preset calls skip the queue and block the caller, and Dispose
 * aborts the worker thread.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;

using VideoSource;
using Peldatro.Camera;
using Peldatro.Net;
using Peldatro.WebSourceView;

namespace Peldatro.NSeries
{
    /// <summary>
    /// Every request this class sends uses the connection data of the device passed to the
    /// constructor.
    /// </summary>
    public class PTZ : IAMPTZ, IDisposable
    {
        #region fields

        /// <summary>
        /// Preset ids become camera-side names with this prefix, so id 3 is sent as "Preset_3" in
        /// set, remove and go-to requests.
        /// </summary>
        private const string presetNamePrefix="Preset_";
        private readonly IAMCamera device;

        /// <summary>
        /// Cached speeds. Up and Down compare the caller's speed with tiltSpeed, and Left and Right
        /// with panSpeed, to decide whether a speed request must come before the move. The other
        /// speeds are only assigned in the constructor.
        /// </summary>
        private int panSpeed = 0;
        private int tiltSpeed = 0;
        private int zoomSpeed = 0;
        private int focusesSpeed = 0;
        private int irisSpeed = 0;
        private int autoPanSpeed = 0;

        /// <summary>
        /// The worker compares this with a command's age when it reaches the command. At the value
        /// 3, a non-stop command older than 3000 ms is discarded.
        /// </summary>
        private int commandTimeLife = 3; //время жизни команды движения, с

        private Thread ptzCommandThread = null;
        /// <summary>
        /// Caller threads enqueue and the worker thread dequeues, so every access takes a lock on
        /// the queue itself.
        /// </summary>
        private Queue<PTZCommandDescription> ptzCommands = new Queue<PTZCommandDescription>();
        /// <summary>
        /// Counts queued commands. Each enqueue is followed by one Release and the worker does one
        /// WaitOne per Dequeue, so Dequeue never meets an empty queue. It starts at zero, and a
        /// Release that would push the count past 5000 throws SemaphoreFullException.
        /// </summary>
        private Semaphore sendCommandSemaphore = new Semaphore(0, 5000);

        #endregion
        #region constructors
        /// <summary>
        /// A missing key leaves its speed at 0. A value that Convert.ToInt32 cannot parse throws
        /// here, before the worker thread is created.
        /// </summary>
        public PTZ(IAMCamera device, CameraResponse ptzParams)
        {
            this.device = device;

            if (ptzParams.BodyLines.ContainsKey("root.ptz.speed.panspeed"))
                this.panSpeed = Convert.ToInt32(ptzParams.BodyLines["root.ptz.speed.panspeed"]);
            if (ptzParams.BodyLines.ContainsKey("root.ptz.speed.tiltspeed"))
                this.tiltSpeed = Convert.ToInt32(ptzParams.BodyLines["root.ptz.speed.tiltspeed"]);
            if (ptzParams.BodyLines.ContainsKey("root.ptz.speed.zoomspeed"))
                this.zoomSpeed = Convert.ToInt32(ptzParams.BodyLines["root.ptz.speed.zoomspeed"]);
            if (ptzParams.BodyLines.ContainsKey("root.ptz.speed.focusesspeed"))
                this.focusesSpeed = Convert.ToInt32(ptzParams.BodyLines["root.ptz.speed.focusesspeed"]);
            if (ptzParams.BodyLines.ContainsKey("root.ptz.speed.irisspeed"))
                this.irisSpeed = Convert.ToInt32(ptzParams.BodyLines["root.ptz.speed.irisspeed"]);
            if (ptzParams.BodyLines.ContainsKey("root.ptz.speed.autopanspeed"))
                this.autoPanSpeed = Convert.ToInt32(ptzParams.BodyLines["root.ptz.speed.autopanspeed"]);

            // Starts the only consumer of ptzCommands; without it, queued commands would never be
            // sent.
            CreatePTZExecuteCommandThread();
        }
        #endregion

        #region Press/Release

        #region Up

        /// <summary>
        /// Example: with tiltSpeed at 0, Up(5) queues "tiltSpeed=5" and then
        /// "move=up&amp;move=repeat", releasing the semaphore twice; a second Up(5) queues only the
        /// move. The FIFO queue and single worker make the camera get the speed before the move.
        /// </summary>
        public void Up(int speed)
        {
            // The cached value changes before the request is sent, so it keeps the new speed even
            // if the camera request later fails.
            if (speed != tiltSpeed)
            {
                tiltSpeed = speed;
                PTZCommandDescription pCommand = CreatePTZCommand("tiltSpeed=" + tiltSpeed.ToString(), PTZCommandType.SpeedChangeCommand);
	            lock (ptzCommands) //Исполнялось BeginInvoke => как минимум 2 потока
		            ptzCommands.Enqueue(pCommand);
	            sendCommandSemaphore.Release();
            }
            // StartMoveCommand is subject to the worker's expiry check, unlike stop requests.
            PTZCommandDescription command = CreatePTZCommand("move=up&move=repeat", PTZCommandType.StartMoveCommand);
            lock (ptzCommands) //Исполнялось BeginInvoke => как минимум 2 потока
	            ptzCommands.Enqueue(command);
            sendCommandSemaphore.Release();
        }
        #endregion

        #region Down
        /// <summary>
        /// Shares tiltSpeed with Up, so Up(3) followed by Down(3) sends the speed request only
        /// once.
        /// </summary>
        public void Down(int speed)
        {
            if (speed != tiltSpeed)
            {
                tiltSpeed = speed;
                PTZCommandDescription pCommand = CreatePTZCommand("tiltSpeed=" + tiltSpeed.ToString(), PTZCommandType.SpeedChangeCommand);
			    lock (ptzCommands) //Исполнялось BeginInvoke => как минимум 2 потока
				    ptzCommands.Enqueue(pCommand);
                sendCommandSemaphore.Release();
            }
            PTZCommandDescription command = CreatePTZCommand("move=down&move=repeat", PTZCommandType.StartMoveCommand);
            lock (ptzCommands) //Исполнялось BeginInvoke => как минимум 2 потока
	            ptzCommands.Enqueue(command);
            sendCommandSemaphore.Release();
        }
        #endregion

        #region Left
        /// <summary>
        /// Pan counterpart of Up: it compares against and updates panSpeed, which Right shares.
        /// </summary>
        public void Left(int speed)
        {
            if (speed != panSpeed)
            {
                panSpeed = speed;
                PTZCommandDescription pCommand = CreatePTZCommand("panSpeed=" + panSpeed.ToString(), PTZCommandType.SpeedChangeCommand);
			    lock (ptzCommands) //Исполнялось BeginInvoke => как минимум 2 потока
				    ptzCommands.Enqueue(pCommand);
                sendCommandSemaphore.Release();
            }
            PTZCommandDescription command = CreatePTZCommand("move=left&move=repeat", PTZCommandType.StartMoveCommand);
            lock (ptzCommands) //Исполнялось BeginInvoke => как минимум 2 потока
	            ptzCommands.Enqueue(command);
            sendCommandSemaphore.Release();
        }
        #endregion

        #region Right
        /// <summary>
        /// Same sequence as Left, with a rightward move.
        /// </summary>
        public void Right(int speed)
        {
            if (speed != panSpeed)
            {
                panSpeed = speed;
                PTZCommandDescription pCommand = CreatePTZCommand("panSpeed=" + panSpeed.ToString(), PTZCommandType.SpeedChangeCommand);
                lock (ptzCommands) //Исполнялось BeginInvoke => как минимум 2 потока
	                ptzCommands.Enqueue(pCommand);
                sendCommandSemaphore.Release();
            }
            PTZCommandDescription command = CreatePTZCommand("move=right&move=repeat", PTZCommandType.StartMoveCommand);
            lock (ptzCommands) //Исполнялось BeginInvoke => как минимум 2 потока
	            ptzCommands.Enqueue(command);
            sendCommandSemaphore.Release();
        }
        #endregion

        #region StopUp
        /// <summary>
        /// All five stop methods queue the identical "move=stop" request as a StopMoveCommand. The
        /// worker sends it even after the command lifetime has passed, so a backlog does not
        /// swallow it.
        /// </summary>
        public void StopUp()
        {
            PTZCommandDescription command = CreatePTZCommand("move=stop", PTZCommandType.StopMoveCommand);
            lock (ptzCommands) //Исполнялось BeginInvoke => как минимум 2 потока
	            ptzCommands.Enqueue(command); ;
            sendCommandSemaphore.Release();
        }
        #endregion

        #region StopDown
        public void StopDown()
        {
            PTZCommandDescription command = CreatePTZCommand("move=stop", PTZCommandType.StopMoveCommand);
            lock (ptzCommands) //Исполнялось BeginInvoke => как минимум 2 потока
	            ptzCommands.Enqueue(command); ;
            sendCommandSemaphore.Release();
        }
        #endregion

        #region StopLeft
        public void StopLeft()
        {
            PTZCommandDescription command = CreatePTZCommand("move=stop", PTZCommandType.StopMoveCommand);
            lock (ptzCommands) //Исполнялось BeginInvoke => как минимум 2 потока
	            ptzCommands.Enqueue(command); ;
            sendCommandSemaphore.Release();
        }
        #endregion

        #region StopRight
        public void StopRight()
        {
            PTZCommandDescription command = CreatePTZCommand("move=stop", PTZCommandType.StopMoveCommand);
            lock (ptzCommands) //Исполнялось BeginInvoke => как минимум 2 потока
	            ptzCommands.Enqueue(command); ;
            sendCommandSemaphore.Release();
        }
        #endregion

        #region Stop
        public void Stop()
        {
            PTZCommandDescription command = CreatePTZCommand("move=stop", PTZCommandType.StopMoveCommand);
            lock (ptzCommands) //Исполнялось BeginInvoke => как минимум 2 потока
	            ptzCommands.Enqueue(command); ;
            sendCommandSemaphore.Release();
        }
        #endregion

        #region FixedPreset
        /// <summary>
        /// Sent synchronously on the caller's thread through the ptzconfig CGI, outside the queue
        /// and the 250 ms spacing. Failures are published, not thrown.
        /// </summary>
        public void FixedPreset(int id)
        {
            ExecutePresetRequery(device.conString, device.NetworkTimeouts, "setserverpresetname=" + presetNamePrefix + id.ToString());
        }
        #endregion

        #region RemovePreset
        /// <summary>
        /// Like FixedPreset, it goes straight to ptzconfig and blocks the caller until the camera
        /// answers or the timeout passes.
        /// </summary>
        public void RemovePreset(int id)
        {
            ExecutePresetRequery(device.conString, device.NetworkTimeouts, "removeserverpresetname=" + presetNamePrefix + id.ToString());
        }
        #endregion

        #region GoToPreset
        /// <summary>
        /// Uses ptzset like the queued commands but is sent directly, so it can reach the camera
        /// ahead of moves still waiting in the queue.
        /// </summary>
        public void GoToPreset(int id)
        {
            ExecutePtzRequery(device.conString, device.NetworkTimeouts, "gotoserverpresetname=" + presetNamePrefix + id.ToString());
        }
        #endregion

        #region ZoomPlus
        /// <summary>
        /// Zoom, iris and focus requests carry 1 for plus and 0 for minus. They are queued as
        /// ZoomFocusCommand, so they expire after the command lifetime like moves do.
        /// </summary>
        public void ZoomPlus()
        {
            PTZCommandDescription command = CreatePTZCommand("zoom=1", PTZCommandType.ZoomFocusCommand);
            lock (ptzCommands) //Исполнялось BeginInvoke => как минимум 2 потока
	            ptzCommands.Enqueue(command);
            sendCommandSemaphore.Release();
        }
        #endregion

        #region ZoomMinus
        public void ZoomMinus()
        {
            PTZCommandDescription command = CreatePTZCommand("zoom=0", PTZCommandType.ZoomFocusCommand);
            lock (ptzCommands) //Исполнялось BeginInvoke => как минимум 2 потока
	            ptzCommands.Enqueue(command);
            sendCommandSemaphore.Release();
        }
        #endregion

        #region IrisPlus
        public void IrisPlus()
        {
            PTZCommandDescription command = CreatePTZCommand("iris=1", PTZCommandType.ZoomFocusCommand);
            lock (ptzCommands) //Исполнялось BeginInvoke => как минимум 2 потока
	            ptzCommands.Enqueue(command);
            sendCommandSemaphore.Release();
        }
        #endregion

        #region IrisMinus
        public void IrisMinus()
        {
            PTZCommandDescription command = CreatePTZCommand("iris=0", PTZCommandType.ZoomFocusCommand);
            lock (ptzCommands) //Исполнялось BeginInvoke => как минимум 2 потока
	            ptzCommands.Enqueue(command);
            sendCommandSemaphore.Release();
        }
        #endregion

        #region FocusPlus
        public void FocusPlus()
        {
            PTZCommandDescription command = CreatePTZCommand("focus=1", PTZCommandType.ZoomFocusCommand);
            lock (ptzCommands) //Исполнялось BeginInvoke => как минимум 2 потока
	            ptzCommands.Enqueue(command);
            sendCommandSemaphore.Release();
        }
        #endregion

        #region FocusMinus
        public void FocusMinus()
        {
            PTZCommandDescription command = CreatePTZCommand("focus=0", PTZCommandType.ZoomFocusCommand);
            lock (ptzCommands) //Исполнялось BeginInvoke => как минимум 2 потока
	            ptzCommands.Enqueue(command);
            sendCommandSemaphore.Release();
        }
        #endregion

        #region StopZoomPlus
        public void StopZoomPlus()
        {
        }
        #endregion

        #region StopZoomMinus
        public void StopZoomMinus()
        {
        }
        #endregion

        #region StopIrisPlus
        public void StopIrisPlus()
        {
        }
        #endregion

        #region StopIrisMinus
        public void StopIrisMinus()
        {
        }
        #endregion

        #region StopFocusPlus
        public void StopFocusPlus()
        {
        }
        #endregion

        #region StopFocusMinus
        public void StopFocusMinus()
        {
        }
        #endregion

        #region AutoFocus
        public void AutoFocus()
        {
        }
        #endregion

        #endregion

        #region Execute PTZ Command

        /// <summary>
        /// The null check stops a second call from starting another worker. IsBackground lets the
        /// process exit while the thread waits on the semaphore.
        /// </summary>
        private void CreatePTZExecuteCommandThread()
        {
            if (ptzCommandThread == null)
            {
                ptzCommandThread = new Thread(ExecutePTZCommand);
                ptzCommandThread.IsBackground = true;
                ptzCommandThread.Start();
            }
        }

        /// <summary>
        /// The single consumer loop; it has no exit condition and runs until Dispose aborts the
        /// thread.
        /// </summary>
        private void ExecutePTZCommand()
        {
            //Минимальный интервал между запросами, мсек
            const int intervalBetweenRequests = 250;
            //Время отправки последнего запроса
            DateTime lastSendTime = DateTime.MinValue;
            PTZCommandDescription command = null;

            while (true)
            {
                // Blocks until a command has been counted; one permit stands for one queued item.
                sendCommandSemaphore.WaitOne();
                lock (ptzCommands)
                {
                    // Dequeues under the same lock the producers use for Enqueue.
                    command = ptzCommands.Dequeue();
                }
                if (command != null)
                {
                    // Example: if the last request went out 100 ms ago, the thread sleeps 150 ms.
                    // Math.Max keeps the wait from going negative when the clock moves between the
                    // two readings.
                    if ((DateTime.Now - lastSendTime).TotalMilliseconds < intervalBetweenRequests)
                        Thread.Sleep(Math.Max(0, (int)(intervalBetweenRequests - (DateTime.Now - lastSendTime).TotalMilliseconds)));
                    // Age counts from creation, so time spent behind other commands and in the
                    // sleep above adds to it. Example: a move created 3.2 s ago is skipped, while
                    // a stop that old is still sent.
                    if ((DateTime.Now - command.CommandTime).TotalMilliseconds > this.commandTimeLife * 1000)
                    {
                        // continue leaves lastSendTime unchanged, so a dropped command does not
                        // delay the next one.
                        if (command.Type != PTZCommandType.StopMoveCommand) continue;
                    }
                    // Blocks the worker until the response arrives or times out, which holds back
                    // every later command in the queue.
                    ExecutePtzRequery(command.Camera.conString, device.NetworkTimeouts, command.Command);
                    lastSendTime = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Stamps the creation time that the worker's expiry check uses and ties the command to
        /// this object's device.
        /// </summary>
        PTZCommandDescription CreatePTZCommand(string commandStr, PTZCommandType type)
        {
            PTZCommandDescription command = new PTZCommandDescription();
            command.Type = type;
            command.CommandTime = DateTime.Now;
            command.Command = commandStr;
            command.Camera = device;
            return command;
        }

        #endregion

        #region IAMPTZ Members


        /// <summary>
        /// Brush and lamp control are not offered through this class; all four methods throw
        /// NotSupportedException.
        /// </summary>
        public void BrushOn()
		{
			throw new NotSupportedException();
		}

		public void BrushOff()
		{
			throw new NotSupportedException();
		}

		public void LampOn()
		{
			throw new NotSupportedException();
		}

		public void LampOff()
		{
			throw new NotSupportedException();
		}

		#endregion

		#region ExecutePtzRequestByCGI
		
		/// <summary>
		/// Метод выполняет ptz-запрос по cgi
		/// </summary>
		/// <param name="requestText">ptz-запрос</param>
		private void ExecutePtzRequery(ConString connectionString, IRequestTimeout requestTimeout, string requestText)
		{

			HttpWebRequest request = null;
			// A ThreadAbortException raised by Dispose is caught without publishing. The runtime
			// raises it again at the end of the catch block, so the worker still ends.
			try
			{
                request = HttpSource.GetWebRequest("http://" + connectionString.ip + "/cgi-bin/operator/ptzset?" + requestText, connectionString, requestTimeout);
				request.GetResponse();
			}
			catch (ThreadAbortException )
			{
                
			}
			catch (Exception ex)
			{
				//Логирование
				ExceptionManager.Publish(new SendRequestException(requestText, device.conString.ip, ex));
			}
			finally
			{
				// Runs whether GetResponse succeeded or threw. It is skipped only when
				// GetWebRequest failed and left request null.
				if (request != null) request.Abort();
			}
		}

        /// <summary>
        /// Метод выполняет ptz-запрос по cgi
        /// </summary>
        /// <param name="requestText">ptz-запрос</param>
        private void ExecutePresetRequery(ConString connectionString, IRequestTimeout requestTimeout, string requestText)
        {

            // The ptzconfig counterpart, used by FixedPreset and RemovePreset, with the same error
            // and abort handling.
            HttpWebRequest request = null;
            try
            {
                request = HttpSource.GetWebRequest("http://" + connectionString.ip + "/cgi-bin/operator/ptzconfig?" + requestText, connectionString, requestTimeout);
                request.GetResponse();
            }
            catch (ThreadAbortException )
            {
                
            }
            catch (Exception ex)
            {
                //Логирование
                ExceptionManager.Publish(new SendRequestException(requestText, device.conString.ip, ex));
            }
            finally
            {
                if (request != null) request.Abort();
            }
        }
		#endregion

        #region IDisposable Members

        /// <summary>
        /// Aborts the worker thread, and commands still in the queue are never sent. Clearing the
        /// field makes a second Dispose do nothing.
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
    }
}
