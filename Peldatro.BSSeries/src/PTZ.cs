/*
 * Controls a camera's pan, tilt, zoom, focus, wiper and lamp by sending HTTP requests to its CGI
 * interface, taking login, password and channel from the camera's connection settings on every
 * call. Movement, zoom, focus, wiper and lamp calls only enqueue a time-stamped command and
 * release a semaphore. One background thread, started in the constructor, dequeues these commands
 * in order, spaces them at least MinCommandTime milliseconds apart, and drops any older than three
 * seconds except stop commands. Preset and speed requests bypass the queue and run synchronously
 * on the caller's thread. Dispose aborts the worker thread.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Net;
using System.Threading;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.WebSourceView;
using Peldatro.Camera;
using Peldatro.Net;
using VideoSource;

namespace Peldatro.BSSeries
{
	public class PTZ : IAMPTZ, IDisposable
	{
		/// <summary>
		/// Обработчик перехода на предустановку.
		/// </summary>
		/// <param name="sender">источник события</param>
		/// <param name="presetNum">номер предустановки</param>
		public delegate void GoPresetHandler(object sender, int presetNum);

		/// <summary>
		/// событие успешного перехода на предустановку с указанным номером
		/// </summary>
		public event GoPresetHandler goPresetHandler;
		/// <summary>
		/// возвращает текущую скорость наклона
		/// </summary>
		public int TiltSpeed
		{
			get
			{
				// Returns the stored raw value multiplied by 100/MaxSpeed and truncated. For
				// example, a stored 32 with MaxSpeed 64 reads as 50.
				return (int)(tiltSpeed * 100.0 / MaxSpeed);
			}
			private set
			{
				// Converts a percentage into the camera's range by multiplying by MaxSpeed/100 and
				// truncating. With MaxSpeed 64, 50 stores 32, and any value under 2 stores 0.
				tiltSpeed = (int)(value * MaxSpeed / 100.0);
			}
		}
		/// <summary>
		/// возвращает текущую скорость панорамирования
		/// </summary>
		public int PanSpeed
		{
			get
			{
				return (int)(panSpeed * MaxSpeed / 100.0);
			}
			// Scales the same way as the TiltSpeed setter. The stored value is what SetSpeed sends
			// as HSpeed.
			private set
			{
				panSpeed = (int)(value * MaxSpeed / 100.0);
			}
		}
		/// <summary>
		/// возвращает текущее значение минимальной скорости
		/// </summary>
		public int MinSpeed { get; private set; }
		/// <summary>
		/// возвращает текущее значение максимальной скорости
		/// </summary>
		public int MaxSpeed { get; private set; }

		/// <summary>
		/// Минимально допустимое время между 2-я последующими командами
		/// </summary>
		public ushort MinCommandTime
		{
			get
			{
				return _MinCommandTime;
			}
			set
			{
				// Every assignment is clamped, so the spacing the worker thread enforces always
				// stays between 100 and 700 ms.
				_MinCommandTime = AlignMinCommandTime(value);
			}
		}

		/// <summary>
		/// Выравнивание минимально допустимого времени относительно границ.
		/// </summary>
		/// <param name="minCommandTime">Минимально допустимое время.</param>
		/// <returns>Выровненное время.</returns>
		static ushort AlignMinCommandTime(ushort minCommandTime)
		{
			// Clamps the value to the range MinCommandTime_MinValue to MinCommandTime_MaxValue: 50
			// becomes 100, 1000 becomes 700, and 300 stays 300.
			if (minCommandTime < MinCommandTime_MinValue)
				return MinCommandTime_MinValue;
			else if (minCommandTime > MinCommandTime_MaxValue)
				return MinCommandTime_MaxValue;
			else
				return minCommandTime;
		}

		/// <summary>
		/// Минимально допустимое значение MinCommandTime.
		/// </summary>
		public static readonly ushort MinCommandTime_MinValue = 100;
		/// <summary>
		/// Максимально допустимое значение MinCommandTime.
		/// </summary>
		public static readonly ushort MinCommandTime_MaxValue = 700;

		/// <summary>
		/// Значение MinCommandTime по умолчанию.
		/// </summary>
		public static readonly ushort MinCommandTime_DefaultValue = AlignMinCommandTime(MinCommandTime_MinValue);

		// время жизни команды в секундах; просроченные команды (кроме команды остановки)
		// являются неактуальными и не передаются на вебсервер камеры.
		int commandTimeLife = 3;

		 /// <summary>
		/// очередь команд на управление PTZ-камерой
		 /// </summary>
		Queue<PTZCommandDescription> ptzCommands = new Queue<PTZCommandDescription>();
		/// <summary>
		/// Counts the commands waiting in ptzCommands. Each enqueue releases it once and the worker
		/// waits on it once per dequeue, so Dequeue never runs on an empty queue. It starts at
		/// zero, so the worker blocks until the first command arrives. More than 5000 unconsumed
		/// releases make Release throw SemaphoreFullException.
		/// </summary>
		Semaphore sendCommandSemaphore = new Semaphore(0, 5000);

		/// <summary>
		/// Static fields are initialized before any instance exists, so the default of 100 is
		/// already computed here.
		/// </summary>
		ushort _MinCommandTime = AlignMinCommandTime(MinCommandTime_DefaultValue);

		/// <summary>
		/// Raw speeds in the camera's range, as sent in HSpeed and VSpeed. They are read from the
		/// camera at construction and zeroed by Stop.
		/// </summary>
		int panSpeed, tiltSpeed;
		/// <summary>
		/// регулярное выражение для получения значения скорости панорамирования и скорости наклона
		/// </summary>
		static Regex speedTemplate = new Regex(@"^(([\S\s])+)HSpeed=(?<titlSpeed>(\d+))\sVSpeed=(?<panSpeed>(\d+))([\S\s])+",
		RegexOptions.IgnoreCase | RegexOptions.Compiled);

		/// <summary>
		/// поток исполнения PTZ-команд
		/// </summary>
		Thread ptzCommandThread = null;

		/// <summary>
		/// Supplies the connection settings and timeouts read on every request. Each queued command
		/// also carries this same device.
		/// </summary>
		readonly IAMCamera device;
		/// <summary>
		/// задает начальные значения для управления PTZ-камерой
		/// </summary>
		/// <param name="device">устройство PELDATRO</param>
		/// <param name="ptzParams">параметры для управления PTZ-камерой</param>
		public PTZ(IAMCamera device, CameraResponse ptzParams)
		{
			this.device = device;

			// инициализация скорости камеры
			if (ptzParams != null && !String.IsNullOrEmpty(ptzParams.BodyLinesStr))
			{
				// The pattern needs text before "HSpeed=" and after the VSpeed digits, with one
				// whitespace character between the two numbers. The HSpeed number goes to panSpeed
				// and the VSpeed number goes to tiltSpeed.
				Match m = speedTemplate.Match(ptzParams.BodyLinesStr);
				// A failed match leaves both speeds at zero.
				if (m != Match.Empty)
				{
					panSpeed = Convert.ToInt32(m.Groups["titlSpeed"].Value);
					tiltSpeed = Convert.ToInt32(m.Groups["panSpeed"].Value);
				}
			}

			// Sets the fixed range 1..64 that the speed properties scale against. It is set after
			// parsing, so it plays no part in reading the camera's values.
			MaxSpeed = 64;
			MinSpeed = 1;

			CreatePTZExecuteCommandThread();
		}

		/// <summary>
		/// Передвигает вверх
		/// </summary>
		/// <param name="speed">скорость для перемещения</param>
		public void Up(int speed)
		{
			// The speed argument is not part of the request; only SetSpeed sends speed values.
			PTZCommandDescription commandDesc = CreatePTZCommand(String.Format("action=Up&channel={0}&user={1}&pwd={2}",
				device.conString.channel, Uri.EscapeDataString(device.conString.login), Uri.EscapeDataString(device.conString.password)), PTZCommandType.StartMoveCommand);

			// The lock pairs with the worker's dequeue, and the Release after it lets the worker
			// take exactly this one command.
			lock (ptzCommands)
			{
				ptzCommands.Enqueue(commandDesc);
			}

			sendCommandSemaphore.Release();
		}

		/// <summary>
		/// Передвигает вниз
		/// </summary>
		/// <param name="speed">скорость для перемещения</param>
		public void Down(int speed)
		{
			PTZCommandDescription commandDesc = CreatePTZCommand(String.Format("action=Down&channel={0}&user={1}&pwd={2}",
				device.conString.channel, Uri.EscapeDataString(device.conString.login), Uri.EscapeDataString(device.conString.password)), PTZCommandType.StartMoveCommand);

			lock (ptzCommands)
			{
				ptzCommands.Enqueue(commandDesc);
			}

			sendCommandSemaphore.Release();
		}

		/// <summary>
		/// передвигает влево
		/// </summary>
		/// <param name="speed">скорость для перемещения</param>
		public void Left(int speed)
		{
			PTZCommandDescription commandDesc = CreatePTZCommand(String.Format("action=Left&channel={0}&user={1}&pwd={2}",
				device.conString.channel, Uri.EscapeDataString(device.conString.login), Uri.EscapeDataString(device.conString.password)), PTZCommandType.StartMoveCommand);

			lock (ptzCommands)
			{
				ptzCommands.Enqueue(commandDesc);
			}

			sendCommandSemaphore.Release();
		}


		/// <summary>
		/// передвигает вправо
		/// </summary>
		/// <param name="speed">скорость для перемещения</param>
		public void Right(int speed)
		{
			PTZCommandDescription commandDesc = CreatePTZCommand(String.Format("action=Right&channel={0}&user={1}&pwd={2}",
				device.conString.channel, Uri.EscapeDataString(device.conString.login), Uri.EscapeDataString(device.conString.password)), PTZCommandType.StartMoveCommand);

			lock (ptzCommands)
			{
				ptzCommands.Enqueue(commandDesc);
			}

			sendCommandSemaphore.Release();
		}

		/// <summary>
		/// останавливает PTZ-команду переключения по вертикали
		/// </summary>
		public void StopUp()
		{
			// All direction, zoom and focus stops send the same Stop request.
			Stop();
		}

		/// <summary>
		/// останавливает PTZ-команду переключения по вертикали
		/// </summary>
		public void StopDown()
		{
			Stop();
		}

		/// <summary>
		/// останавливает PTZ-команду переключения по горизонтали
		/// </summary>
		public void StopLeft()
		{
			Stop();
		}
		/// <summary>
		/// останавливает PTZ-команду переключения по горизонтали
		/// </summary>
		public void StopRight()
		{
			Stop();
		}

		/// <summary>
		/// останавливает процесс переключения по горизонтали или вертикали
		/// </summary>
		public void Stop()
		{
			// Stop commands have the type StopMoveCommand, the only type the worker still sends
			// after the three-second lifetime runs out, so a stop is never dropped as stale.
			PTZCommandDescription commandDesc = CreatePTZCommand(String.Format("action=Stop&channel={0}&user={1}&pwd={2}",
				device.conString.channel, Uri.EscapeDataString(device.conString.login), Uri.EscapeDataString(device.conString.password)), PTZCommandType.StopMoveCommand);

			lock (ptzCommands)
			{
				ptzCommands.Enqueue(commandDesc);
			}

			sendCommandSemaphore.Release();

			// Clears the cached raw speeds right away, while the stop request itself is still
			// waiting in the queue.
			panSpeed = tiltSpeed = 0;
		}

		/// <summary>
		/// Зум вверх
		/// </summary>
		public void ZoomPlus()
		{
			// Zoom and focus commands expire like moves: one that waits in the queue for more than
			// three seconds is dropped.
			PTZCommandDescription commandDesc = CreatePTZCommand(String.Format("action=ZoomAdd&channel={0}&user={1}&pwd={2}",
				device.conString.channel, Uri.EscapeDataString(device.conString.login), Uri.EscapeDataString(device.conString.password)), PTZCommandType.ZoomFocusCommand);

			lock (ptzCommands)
			{
				ptzCommands.Enqueue(commandDesc);
			}

			sendCommandSemaphore.Release();
		}

		/// <summary>
		/// Зум вниз
		/// </summary>
		public void ZoomMinus()
		{
			PTZCommandDescription commandDesc = CreatePTZCommand(String.Format("action=ZoomSub&channel={0}&user={1}&pwd={2}",
				device.conString.channel, Uri.EscapeDataString(device.conString.login), Uri.EscapeDataString(device.conString.password)), PTZCommandType.ZoomFocusCommand);

			lock (ptzCommands)
			{
				ptzCommands.Enqueue(commandDesc);
			}

			sendCommandSemaphore.Release();
		}

		/// <summary>
		/// Диафрагма вверх
		/// </summary>
		public void IrisPlus()
		{
		}

		/// <summary>
		/// Диафрагма вниз
		/// </summary>
		public void IrisMinus()
		{
		}

		/// <summary>
		/// фокусировка увеличится
		/// </summary>
		public void FocusPlus()
		{
			PTZCommandDescription commandDesc = CreatePTZCommand(String.Format("action=FocusAdd&channel={0}&user={1}&pwd={2}",
				device.conString.channel, Uri.EscapeDataString(device.conString.login), Uri.EscapeDataString(device.conString.password)), PTZCommandType.ZoomFocusCommand);

			lock (ptzCommands)
			{
				ptzCommands.Enqueue(commandDesc);
			}

			sendCommandSemaphore.Release();
		}

		/// <summary>
		/// фокусировка уменьшится
		/// </summary>
		public void FocusMinus()
		{
			PTZCommandDescription commandDesc = CreatePTZCommand(String.Format("action=FocusSub&channel={0}&user={1}&pwd={2}",
				device.conString.channel, Uri.EscapeDataString(device.conString.login), Uri.EscapeDataString(device.conString.password)), PTZCommandType.ZoomFocusCommand);

			lock (ptzCommands)
			{
				ptzCommands.Enqueue(commandDesc);
			}

			sendCommandSemaphore.Release();
		}

		/// <summary>
		/// останавливает процесс увеличения
		/// </summary>
		public void StopZoomPlus()
		{
			Stop();
		}

		/// <summary>
		/// останавливает процесс уменьшения
		/// </summary>
		public void StopZoomMinus()
		{
			Stop();
		}

		/// <summary>
		/// останавливает процесс увеличения диафрагмы
		/// </summary>
		public void StopIrisPlus()
		{
		}

		/// <summary>
		/// останавливает процесс уменьшения диафрагмы
		/// </summary>
		public void StopIrisMinus()
		{
		}

		/// <summary>
		/// останавливает процесс увеличения фокусировки
		/// </summary>
		public void StopFocusPlus()
		{
			Stop();
		}

		/// <summary>
		/// останавливает процесс фокусировки
		/// </summary>
		public void StopFocusMinus()
		{
			Stop();
		}

		/// <summary>
		/// постоянная фокусировка
		/// </summary>
		public void AutoFocus()
		{
		}

		/// <summary>
		///  сохраняет текущее положение как предустановку с указанным идентификатором
		/// </summary>
		/// <param name="id">идентификатор сохраняемой предустановки</param>
		public void FixedPreset(int id)
		{
			// {3} appears twice, so id 5 produces Title=preset5&PresetNum=5. The request runs
			// synchronously on the caller's thread, outside the queue and its spacing.
			ExecutePresetRequery(device.conString, device.NetworkTimeouts, String.Format("action=PresetSet&user={0}&pwd={1}&channel={2}&Title=preset{3}&PresetNum={3}",
				  Uri.EscapeDataString(device.conString.login), Uri.EscapeDataString(device.conString.password), device.conString.channel, id));
		}

		/// <summary>
		/// удаляет предустановку с указанным идентификатором
		/// </summary>
		/// <param name="id">идентификатор удаляемой предустановки</param>
		public void RemovePreset(int id)
		{
			// A failure is published, not thrown, and the caller gets no result.
			ExecutePresetRequery(device.conString, device.NetworkTimeouts, String.Format("action=PresetClear&user={0}&pwd={1}&channel={2}&Title=preset{3}&PresetNum={3}",
				  Uri.EscapeDataString(device.conString.login), Uri.EscapeDataString(device.conString.password), device.conString.channel, id));
		}

		/// <summary>
		/// переходит на указанную предустановку
		/// </summary>
		/// <param name="id">id предварительно настроенные для перехода</param>
		public void GoToPreset(int id)
		{
			// goPresetHandler is raised on the caller's thread, and only when the request
			// completed without an exception.
			if (ExecutePresetRequery(device.conString, device.NetworkTimeouts, String.Format("action=PresetCall&user={0}&pwd={1}&channel={2}&Title=preset{3}&PresetNum={3}",
				  Uri.EscapeDataString(device.conString.login), Uri.EscapeDataString(device.conString.password), device.conString.channel, id)))
			{
				if (goPresetHandler != null) goPresetHandler(this, id);
			}
		}

		#region Не реализованные на устройствах функции класса интерфейса IAMPTZ

		/// <summary>
		/// включить щетку
		/// </summary>
		public void BrushOn()
		{
			// Queued like move commands, with the type BrushCommand, so it is dropped if it waits
			// more than three seconds.
			PTZCommandDescription commandDesc = CreatePTZCommand(String.Format("action=BrushOn&channel={0}&user={1}&pwd={2}",
				device.conString.channel, Uri.EscapeDataString(device.conString.login), Uri.EscapeDataString(device.conString.password)), PTZCommandType.BrushCommand);

			lock (ptzCommands)
			{
				ptzCommands.Enqueue(commandDesc);
			}

			sendCommandSemaphore.Release();
		}

		/// <summary>
		/// выключить щетку
		/// </summary>
		public void BrushOff()
		{
			PTZCommandDescription commandDesc = CreatePTZCommand(String.Format("action=BrushOff&channel={0}&user={1}&pwd={2}",
				device.conString.channel, Uri.EscapeDataString(device.conString.login), Uri.EscapeDataString(device.conString.password)), PTZCommandType.BrushCommand);

			lock (ptzCommands)
			{
				ptzCommands.Enqueue(commandDesc);
			}

			sendCommandSemaphore.Release();
		}

		/// <summary>
		/// включить освещение
		/// </summary>
		public void LampOn()
		{
			PTZCommandDescription commandDesc = CreatePTZCommand(String.Format("action=LampOn&channel={0}&user={1}&pwd={2}",
				device.conString.channel, Uri.EscapeDataString(device.conString.login), Uri.EscapeDataString(device.conString.password)), PTZCommandType.LampCommand);

			lock (ptzCommands)
			{
				ptzCommands.Enqueue(commandDesc);
			}

			sendCommandSemaphore.Release();
		}

		/// <summary>
		/// выклить освещение
		/// </summary>
		public void LampOff()
		{
			PTZCommandDescription commandDesc = CreatePTZCommand(String.Format("action=LampOff&channel={0}&user={1}&pwd={2}",
				device.conString.channel, Uri.EscapeDataString(device.conString.login), Uri.EscapeDataString(device.conString.password)), PTZCommandType.LampCommand);

			lock (ptzCommands)
			{
				ptzCommands.Enqueue(commandDesc);
			}

			sendCommandSemaphore.Release();
		}

		#endregion

		/// <summary>
		/// устанавливает новую скорость для движения по горизонтали и по вертикали
		/// </summary>
		/// <param name="tiltSpeed">скорость перемещения по оси Y</param>
		/// <param name="panSpeed">скорость перемещения по оси X</param>
		public void SetSpeed(int tiltSpeed, int panSpeed)
		{
			// The properties convert percentages to raw values, and the request below sends those
			// values. For example, SetSpeed(50, 100) sends HSpeed=64&VSpeed=32.
			TiltSpeed = tiltSpeed;
			PanSpeed = panSpeed;

			string requestStr = String.Format("/cgi-bin/ptzsetting_cgi?action=set&user={0}&pwd={1}&HSpeed={2}&VSpeed={3}&channel={4}",
				Uri.EscapeDataString(device.conString.login), Uri.EscapeDataString(device.conString.password), this.panSpeed, this.tiltSpeed, device.conString.channel);

			// Runs synchronously outside the queue, so MinCommandTime does not space it. The port
			// is added to the URL only when it is positive, so port 0 leaves it out.
			try
			{
				// отправка запроса
				using (System.IO.StreamReader sr = new System.IO.StreamReader(HttpSource.GetWebRequest("http://" + device.conString.ip +
				  (device.conString.port > 0 ? ":" + device.conString.port.ToString() : "") + requestStr,
				  device.conString, device.NetworkTimeouts, true, true).GetResponse().GetResponseStream()))
				{
					// Reads and discards the body, after which the using block disposes the reader
					// and the response stream.
					sr.ReadToEnd();
				}
			}
			catch (Exception e)
			{
				// обработка ошибки выполнения PTZ-запроса
				ExceptionManager.Publish(new SendRequestException(requestStr, device.conString.ip, e));
			}
		}

		/// <summary>
		/// создает поток исполнения команд управления PTZ-камерой
		/// </summary>
		void CreatePTZExecuteCommandThread()
		{
			// The guard keeps the worker to a single thread. IsBackground lets the process exit
			// without stopping that thread.
			if (ptzCommandThread == null)
			{
				ptzCommandThread = new Thread(new ThreadStart(ExecutePTZCommand));
				ptzCommandThread.IsBackground = true;
				ptzCommandThread.Start();
			}
		}

		/// <summary>
		///  управление PTZ
		/// </summary>
		void ExecutePTZCommand()
		{
			DateTime lastCommandExecutionTime = DateTime.MinValue;
			PTZCommandDescription commandDesc = null;

			while (true)
			{
				// дождаться вхождения новой команды в очередь
				sendCommandSemaphore.WaitOne();

				// The semaphore count guarantees there is an item to take. commandDesc is never
				// null here, because only descriptions built by CreatePTZCommand are enqueued.
				lock (ptzCommands)
				{
					// выбрать первую команду в очереди
					commandDesc = ptzCommands.Dequeue();
				}

				if (commandDesc != null)
				{
					ushort minCommandTime = MinCommandTime;
					TimeSpan interval = DateTime.Now - lastCommandExecutionTime;

					// If the last request went out 40 ms ago and MinCommandTime is 100, the thread
					// sleeps 60 ms. The first command never sleeps, because the last execution
					// time starts at DateTime.MinValue.
					if (interval.TotalMilliseconds < minCommandTime)
						Thread.Sleep((int)(minCommandTime - interval.TotalMilliseconds));

					// если комманда просрочена, то она не выполняется
					if ((DateTime.Now - commandDesc.CommandTime).TotalMilliseconds > commandTimeLife * 1000)
					{
						// A command created 3.5 s ago is skipped unless it is a stop. Skipped
						// commands leave lastCommandExecutionTime unchanged, so the next command
						// is not delayed. The age is measured after the spacing sleep.
						if (commandDesc.Type != PTZCommandType.StopMoveCommand)
							continue;
					}

					// Uses the device stored in the command, which is this instance's device.
					// Errors are published inside the call, so the loop keeps running.
					ExecutePtzRequery(commandDesc.Device.conString, commandDesc.Device.NetworkTimeouts, commandDesc.Command);

					// Stamped after the request returns, so the spacing counts from the end of one
					// request to the start of the next.
					lastCommandExecutionTime = DateTime.Now;
				}
			}
		}

		/// <summary>
		/// создает команду для управления PTZ-камерой
		/// </summary>
		/// <param name="commandStr">строка запроса</param>
		/// <param name="type">тип команды</param>
		/// <returns>PTZCommand</returns>
		PTZCommandDescription CreatePTZCommand(string commandStr, PTZCommandType type)
		{
			// CommandTime is stamped when the command is enqueued, and the worker measures the
			// three-second lifetime from it.
			return new PTZCommandDescription() { Type = type, CommandTime = DateTime.Now, Command = commandStr, Device = device };
		}

		/// <summary>
		/// Выполняет PTZ-запрос к вебсерверу камеры.
		/// </summary>
		/// <param name="connectionString">параметры подключения к камере</param>
		/// <param name="requestTimeout">Таймаут запроса.</param>
		/// <param name="requestText">строка запроса</param>
		void ExecutePtzRequery(ConString connectionString, IRequestTimeout requestTimeout, string requestText)
		{
			try
			{
				// The request goes to /cgi-bin/ptz_cgi through HttpSource.SendRequestOverSocket.
				// Any exception is published instead of thrown, which keeps the worker loop alive.
				HttpSource.SendRequestOverSocket("http://" + connectionString.ip + (connectionString.port > 0 ? ":" + connectionString.port.ToString() : "") +
				  "/cgi-bin/ptz_cgi?" + requestText, connectionString, requestTimeout, false);
			}
			catch (Exception e)
			{
				// обработка ошибки выполнения PTZ-запроса
				ExceptionManager.Publish(new SendRequestException(requestText, device.conString.ip, e));
			}
		}

		/// <summary>
		/// Выполняет запрос управления предустановками к вебсерверу камеры.
		/// </summary>
		/// <param name="connectionString">параметры подключения к камере</param>
		/// <param name="requestTimeout">Таймаут запроса.</param>
		/// <param name="requestText">строка запроса</param>
		/// <returns>false, если при выполнении запроса произошла ошибка</returns>
		bool ExecutePresetRequery(ConString connectionString, IRequestTimeout requestTimeout, string requestText)
		{
			HttpWebRequest httpReq = null;
			bool success = true;

			try
			{
				// Preset requests go to /cgi-bin/domecontrol_cgi. Success means only that
				// GetResponse completed without an exception; the body is never read.
				httpReq = HttpSource.GetWebRequest("http://" + connectionString.ip + (connectionString.port > 0 ? ":" + connectionString.port.ToString() : "") +
					  "/cgi-bin/domecontrol_cgi?" + requestText, connectionString, requestTimeout, true, true);

				httpReq.GetResponse();
			}
			catch (ThreadAbortException) { }
			catch (Exception e)
			{
				// обработка ошибки выполнения PTZ-запроса
				ExceptionManager.Publish(new SendRequestException(requestText, device.conString.ip, e));
				// Only a published failure returns false. A thread abort is neither published nor
				// counted as a failure.
				success = false;
			}
			finally
			{
				// The request is aborted in every case, which ends it even though the response
				// object is not closed.
				if (httpReq != null)
					httpReq.Abort();
			}

			return success;
		}

		public void Dispose()
		{
			// Aborting the thread ends the worker even while it is blocked in WaitOne, and any
			// commands still queued are never executed.
			if (ptzCommandThread != null)
			{
				ptzCommandThread.Abort();
				ptzCommandThread = null;
			}
		}
	}
}
