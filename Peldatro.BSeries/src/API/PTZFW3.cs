using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using Peldatro.ApplicationEnviroment;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using Peldatro.WebSourceView;
using Peldatro.Camera;
using Peldatro.Net;

namespace Peldatro.BSeries.API
{
	/// <summary>
	/// Управление PTZ камер с прошивкой третьего поколения.
	/// Команды выполняются в отдельном потоке с минимальным интервалом между ними (по умолчанию 100 мс).
	/// </summary>
	public class PTZFW3 : IAMPTZ, IDisposable
	{
		#region Public methods
		private int commandTimeLife;
		private ushort minCommandTime;
		
		public PTZFW3(BSeriesBaseCamera device)
		{
			//	Инициализация параметров
			InitializeParams();
			//	Минимальное время между командами устанавливаем 100 мс
			minCommandTime = 100;

			this.device = device;
			CreatePTZCommandThread();
		}
		
		/// <summary>
		/// Минимальное время между командами в милисекундах
		/// </summary>
		public ushort MinCommandTime
		{
			set
			{
				if (value < 100)
					minCommandTime = 100;
				else
				if (value > 1000)
					minCommandTime = 1000; 
				else minCommandTime = value;
			}
			get { return minCommandTime; }
		}
		
		/// <summary>
		/// Контроль значения скорости для команды
		/// </summary>
		/// <param name="speed">Скорость</param>
		private void RegulateSpeedValue(ref int speed)
		{
			if (speed < 0)
				speed = 0;
			
			if (speed > 100)
				speed = 100;
		}
		
		private void CreatePTZCommandThread()
		{
			isRunning = true;
			ptzCommandThread = new Thread(ExecutePTZCommand);
			ptzCommandThread.Name = string.Format("{0} - {1}({2})", GetType().Name, device.conString.Host, device.conString.channel);
			ptzCommandThread.CurrentCulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;
			ptzCommandThread.CurrentUICulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;
			ptzCommandThread.IsBackground = true;
			ptzCommandThread.Start();
		}
		
		private void KillPTZCommandThread()
		{
			isRunning = false;
			sendCommandSemaphore.Release(); // чтобы идущий поток не завис на семафоре
			if (ptzCommandThread.ThreadState != System.Threading.ThreadState.Unstarted) {
				if (!ptzCommandThread.Join(MinCommandTime)) {
					ptzCommandThread.Abort();
				}
			}
			ptzCommandThread = null;
		}
		
		/// <summary>
		/// отправляем команду с контролем времени отправки
		/// </summary>
		private void ExecutePTZCommand()
		{
			try 
			{
				DateTime lastSend = DateTime.MinValue;
				PTZCommandDescription ptzCmd = null;
				while (isRunning) {
					try 
					{
						sendCommandSemaphore.WaitOne();
						if (isRunning == false) // могло измениться семафором
							return;
						
						//	Достаём команду из списка
						lock (ptzCommands) 
						{
							ptzCmd = ptzCommands.Dequeue();
						}
						if (isRunning == false) // могло измениться while
							return;
						if (ptzCmd != null) 
						{
							ushort minTime = MinCommandTime; // получаем минимальное время между командами
							
							TimeSpan execTime = DateTime.Now - lastSend;
							if (execTime.TotalMilliseconds < minTime)
								Thread.Sleep( (int) ( minTime - execTime.TotalMilliseconds ) );
							
							if (isRunning == false) // могло измениться в Sleep
								return;
	
							//	команду делаем, если для её исполнения не прошло время жизни 
							
							if ( ( (DateTime.Now - ptzCmd.CommandTime).TotalMilliseconds > commandTimeLife ) 
							    && ptzCmd.Type != PTZCommandType.StopMoveCommand)
							{
								continue;
							}
							
							ExecutePtzRequery(ptzCmd.Device.conString, ptzCmd.Device.NetworkTimeouts, ptzCmd.Command);
							
							lastSend = DateTime.Now;
						}
					} 
					catch 
					{
					}
				}
			}
			catch 
			{
			}
		}

		
		/// <summary>
		/// Подготавливает команду PTZ для запроса
		/// </summary>
		/// <param name="command">команда без пути</param>
		/// <param name="type">Тип команды</param>
		private PTZCommandDescription CreatePTZCommand(string command, PTZCommandType type)
		{
			return new PTZCommandDescription { 
				Type = type,
				CommandTime = DateTime.Now,
				Command = command,
				Device = device
			};
		}
		
		/// <summary>
		/// Скрывает пароль в тексте запроса для журнала
		/// </summary>
		/// <param name="requestText"> Запрос без основного пути</param>
		private static string HidePassword(string requestText)
		{
			if (string.IsNullOrEmpty(requestText))
				return requestText;
			return Regex.Replace(requestText, "pwd=[^&]*", "pwd=***");
		}
		
		/// <summary>
		/// Выполняет запрос к камере
		/// </summary>
		/// <param name="connectionString"> Строка содержащая данные об устройстве, к которому идёт запрос</param>
		/// <param name="requestText"> Запрос без основного пути</param>
		private void ExecutePtzRequery(ConString connectionString, IRequestTimeout requestTimeout, string requestText)
		{
			try
			{
				if (log.IsDebugEnabled == true)
				{
					log.DebugFormat(
						LogMessages.SendingRequest,
						 "[" + device.conString.ip + "]",
						 HidePassword(requestText)
					);
				}
				
				HttpSource.SendRequestOverSocket(
					"http://" + connectionString.HttpHost + "/cgi-bin/ptz_cgi?" + requestText, 
					connectionString,
					requestTimeout,
					false);
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(new SendRequestException(HidePassword(requestText), device.conString.ip, ex));
			}
		}
		/// <summary>
		/// Выполняет запрос к камере
		/// </summary>
		/// <param name="connectionString"> Строка содержащая данные об устройстве, к которому идёт запрос</param>
		/// <param name="requestText"> Запрос без основного пути</param>
		private void ExecutePresetRequery(ConString connectionString, IRequestTimeout requestTimeout, string requestText)
		{
			HttpWebRequest req = null;
			try
			{
				if (log.IsDebugEnabled == true)
				{
					log.DebugFormat(
						LogMessages.SendingRequest,
						 "[" + device.conString.ip + "]",
						 HidePassword(requestText)
					);
				}
				
				req = HttpSource.GetWebRequest(
					"http://" + connectionString.HttpHost + "/cgi-bin/ptzconfig_cgi?" + requestText, 
					connectionString,
					requestTimeout,
					true,
					true,
					"GET");
				
				req.GetResponse();
			}
			catch (System.Threading.ThreadAbortException)
			{}
			catch (Exception ex)
			{
				ExceptionManager.Publish(new SendRequestException(HidePassword(requestText), device.conString.ip, ex));
			}
			finally
			{
				if (null != req)
					req.Abort();
			}
		}


		/// <summary>
		/// Двигает камеру вверх
		/// </summary>
		/// <param name="speed">Скорость от 1 до 100%</param>
		public void Up(int speed)
		{
			RegulateSpeedValue(ref speed);
			PTZCommandDescription ptzCmd = CreatePTZCommand(
				string.Format(
					"continuouspantilt=0,{0}&channel={1}&user={2}&pwd={3}",
						speed,
						device.conString.channel,
						Uri.EscapeDataString(device.conString.login),
						Uri.EscapeDataString(device.conString.password)
				), 
				PTZCommandType.StartMoveCommand
			);
			// добавляем в список команд новую команду
			lock (ptzCommands) 
				ptzCommands.Enqueue(ptzCmd);
			sendCommandSemaphore.Release(); // Возобновим работу потока
		}
		
		public void StopUp()
		{
			Stop();
		}


		/// <summary>
		/// Двигает камеру вниз
		/// </summary>
		/// <param name="speed">Скорость от 1 до 100%</param>
		public void Down(int speed)
		{
			RegulateSpeedValue(ref speed);
			PTZCommandDescription ptzCmd = CreatePTZCommand(
				string.Format(
					"continuouspantilt=0,{0}&channel={1}&user={2}&pwd={3}",
					-speed,
					device.conString.channel, 
					Uri.EscapeDataString(device.conString.login),
					Uri.EscapeDataString(device.conString.password)
				),
				PTZCommandType.StartMoveCommand
			);
			// добавляем в список команд новую команду
			lock (ptzCommands) 
				ptzCommands.Enqueue(ptzCmd); 
			sendCommandSemaphore.Release(); // Возобновим работу потока
		}
		
		public void StopDown()
		{
			Stop();
		}


		/// <summary>
		/// Двигает камеру влево
		/// </summary>
		/// <param name="speed">Скорость от 1 до 100%</param>
		public void Left(int speed)
		{
			RegulateSpeedValue(ref speed);
			PTZCommandDescription ptzCmd = CreatePTZCommand(
				string.Format(
					"continuouspantilt={0},0&channel={1}&user={2}&pwd={3}",
					-speed,
					device.conString.channel,
					Uri.EscapeDataString(device.conString.login),
					Uri.EscapeDataString(device.conString.password)
				),
				PTZCommandType.StartMoveCommand
			);
			// добавляем в список команду
			lock (ptzCommands) 
				ptzCommands.Enqueue(ptzCmd);
			sendCommandSemaphore.Release(); // Возобновим работу потока
		}
		
		public void StopLeft()
		{
			Stop();
		}


		/// <summary>
		/// Двигает камеру вправо
		/// </summary>
		/// <param name="speed">Скорость от 1 до 100%</param>
		public void Right(int speed)
		{
			RegulateSpeedValue(ref speed);
			PTZCommandDescription ptzCmd = CreatePTZCommand(
				string.Format(
					"continuouspantilt={0},0&channel={1}&user={2}&pwd={3}",
					speed,
					device.conString.channel,
					Uri.EscapeDataString(device.conString.login),
					Uri.EscapeDataString(device.conString.password)
				),
				PTZCommandType.StartMoveCommand
			);
			// добавляем в список команду
			lock (ptzCommands) 
				ptzCommands.Enqueue(ptzCmd);
			sendCommandSemaphore.Release(); // Возобновим работу потока
		}
		
		public void StopRight()
		{
			Stop();
		}


		/// <summary>
		/// Останавливает камеру
		/// </summary>
		public void Stop()
		{
			PTZCommandDescription ptzCmd = CreatePTZCommand(
				string.Format(
					"continuouspantilt=0,0&channel={0}&user={1}&pwd={2}",
					device.conString.channel,
					Uri.EscapeDataString(device.conString.login),
					Uri.EscapeDataString(device.conString.password)
				),
				PTZCommandType.StopMoveCommand
			);
			// добавляем в список команду
			lock (ptzCommands) 
				ptzCommands.Enqueue(ptzCmd);
			sendCommandSemaphore.Release(); // Возобновим работу потока
		}	
		
		/// <summary>
		/// Приблизить
		/// </summary>
		public void ZoomPlus()
		{
			PTZCommandDescription ptzCmd = CreatePTZCommand(
				string.Format(
					"continuouszoom=1&channel={0}&user={1}&pwd={2}",
					device.conString.channel,
					Uri.EscapeDataString(device.conString.login),
					Uri.EscapeDataString(device.conString.password)
				),
				PTZCommandType.ZoomFocusCommand
			);
			// добавляем в список команду
			lock (ptzCommands) 
				ptzCommands.Enqueue(ptzCmd);
			sendCommandSemaphore.Release(); // Возобновим работу потока
		}
		
		public void StopZoomPlus()
		{
			StopZoom();
		}


		/// <summary>
		/// Отдалить
		/// </summary>
		public void ZoomMinus()
		{
			PTZCommandDescription ptzCmd = CreatePTZCommand(
				string.Format(
					"continuouszoom=-1&channel={0}&user={1}&pwd={2}",
					device.conString.channel,
					Uri.EscapeDataString(device.conString.login),
					Uri.EscapeDataString(device.conString.password)
				),
				PTZCommandType.ZoomFocusCommand
			);
			// добавляем в список команду
			lock (ptzCommands) 
				ptzCommands.Enqueue(ptzCmd);
			sendCommandSemaphore.Release(); // Возобновим работу потока
		}
		
		public void StopZoomMinus()
		{
			StopZoom();
		}



		/// <summary>
		/// Остановить перемещение объектива
		/// </summary>
		public void StopZoom()
		{
			PTZCommandDescription ptzCmd = CreatePTZCommand(
				string.Format(
					"continuouszoom=0&channel={0}&user={1}&pwd={2}",
					device.conString.channel,
					Uri.EscapeDataString(device.conString.login),
					Uri.EscapeDataString(device.conString.password)
				),
				PTZCommandType.StopMoveCommand
			);
			// добавляем в список команду
			lock (ptzCommands) 
				ptzCommands.Enqueue(ptzCmd);
			sendCommandSemaphore.Release(); // Возобновим работу потока
		}

		/// <summary>
		/// Автофокус: кратковременное приближение и отдаление объектива
		/// </summary>
		public void AutoFocus()
		{
			ZoomPlus();
			StopZoomPlus();
			ZoomMinus();
			StopZoomMinus();
		}
		/// <summary>
		/// Отдалить фокус
		/// </summary>
		public void FocusPlus()
		{
			PTZCommandDescription ptzCmd = CreatePTZCommand(
				string.Format(
					"continuousfocus=1&channel={0}&user={1}&pwd={2}",
					device.conString.channel,
					Uri.EscapeDataString(device.conString.login),
					Uri.EscapeDataString(device.conString.password)
				),
				PTZCommandType.ZoomFocusCommand
			);
			// добавляем в список команду
			lock (ptzCommands) 
				ptzCommands.Enqueue(ptzCmd);
			sendCommandSemaphore.Release(); // Возобновим работу потока
		}
		
		public void StopFocusPlus()
		{
			StopFocus();
		}


		/// <summary>
		/// Приблизить фокус
		/// </summary>
		public void FocusMinus()
		{
			PTZCommandDescription ptzCmd = CreatePTZCommand(
				string.Format(
					"continuousfocus=-1&channel={0}&user={1}&pwd={2}",
					device.conString.channel,
					Uri.EscapeDataString(device.conString.login),
					Uri.EscapeDataString(device.conString.password)
				),
				PTZCommandType.ZoomFocusCommand
			);
			// добавляем в список команду
			lock (ptzCommands) 
				ptzCommands.Enqueue(ptzCmd);
			sendCommandSemaphore.Release(); // Возобновим работу потока
		}
		
		public void StopFocusMinus()
		{
			StopFocus();
		}


		/// <summary>
		/// Остановить перемещение фокуса
		/// </summary>
		public void StopFocus()
		{
			PTZCommandDescription ptzCmd = CreatePTZCommand(
				string.Format(
					"continuousfocus=0&channel={0}&user={1}&pwd={2}",
					device.conString.channel,
					Uri.EscapeDataString(device.conString.login),
					Uri.EscapeDataString(device.conString.password)
				),
				PTZCommandType.StopMoveCommand
			);
			// добавляем в список команду
			lock (ptzCommands) 
				ptzCommands.Enqueue(ptzCmd);
			sendCommandSemaphore.Release(); // Возобновим работу потока
		}
		/// <summary>
		/// Включить ИК подсветку
		/// </summary>
		public void LampOn()
		{
			PTZCommandDescription ptzCmd = CreatePTZCommand(
				string.Format(
					"light=on&channel={0}&user={1}&pwd={2}",
					device.conString.channel,
					Uri.EscapeDataString(device.conString.login),
					Uri.EscapeDataString(device.conString.password)
				), 
				PTZCommandType.LampCommand
			);
			// добавляем в список команду
			lock (ptzCommands) 
				ptzCommands.Enqueue(ptzCmd);
			sendCommandSemaphore.Release(); // Возобновим работу потока
		}


		/// <summary>
		/// Выключить ИК подсветку
		/// </summary>
		public void LampOff()
		{
			PTZCommandDescription ptzCmd = CreatePTZCommand(
				string.Format(
					"light=off&channel={0}&user={1}&pwd={2}",
					device.conString.channel,
					Uri.EscapeDataString(device.conString.login),
					Uri.EscapeDataString(device.conString.password)
				),
				PTZCommandType.LampCommand
			);
			// добавляем в список команду
			lock (ptzCommands) 
				ptzCommands.Enqueue(ptzCmd);
			sendCommandSemaphore.Release(); // Возобновим работу потока
		}


		/// <summary>
		/// Включить стеклоочиститель
		/// </summary>
		public void BrushOn()
		{
			PTZCommandDescription ptzCmd = CreatePTZCommand(
				string.Format(
					"wiper=on&channel={0}&user={1}&pwd={2}",
					device.conString.channel,
					Uri.EscapeDataString(device.conString.login),
					Uri.EscapeDataString(device.conString.password)
				), 
				PTZCommandType.BrushCommand
			);
			// добавляем в список команду
			lock (ptzCommands) 
				ptzCommands.Enqueue(ptzCmd);
			sendCommandSemaphore.Release(); // Возобновим работу потока
		}


		/// <summary>
		/// Выключить стеклоочиститель
		/// </summary>
		public void BrushOff()
		{
			PTZCommandDescription ptzCmd = CreatePTZCommand(
				string.Format(
					"wiper=off&channel={0}&user={1}&pwd={2}",
					device.conString.channel,
					Uri.EscapeDataString(device.conString.login),
					Uri.EscapeDataString(device.conString.password)
				), 
				PTZCommandType.BrushCommand
			);
			// добавляем в список команду
			lock (ptzCommands) 
				ptzCommands.Enqueue(ptzCmd);
			sendCommandSemaphore.Release(); // Возобновим работу потока
		}

		/// <summary>
		/// Открыть диафрагму
		/// </summary>
		public void IrisPlus()
		{
		}
		
		public void StopIrisPlus()
		{
		}


		/// <summary>
		/// Закрыть диафрагму
		/// </summary>
		public void IrisMinus()
		{
		}
		
		public void StopIrisMinus()
		{
		}


		/// <summary>
		/// Сканирование по фиксированным областям
		/// </summary>
		/// <param name="id">Номер области, в которой делается фиксация</param>
		public void FixedPreset(int id)
		{
			//Команда выполняется сразу, минуя очередь команд
			ExecutePresetRequery(device.conString, device.NetworkTimeouts, string.Format("setpresetno={0}&user={1}&pwd={2}&channel={3}", id, Uri.EscapeDataString(device.conString.login), Uri.EscapeDataString(device.conString.password), device.conString.channel));
		}


		/// <summary>
		/// Удалить фиксированную область
		/// </summary>
		/// <param name="id">Номер области, которая будет удаляться из списка таблицы</param>
		public void RemovePreset(int id)
		{
			//Команда выполняется сразу, минуя очередь команд
			ExecutePresetRequery(device.conString, device.NetworkTimeouts, string.Format("removepresetno={0}&user={1}&pwd={2}&channel={3}", id, Uri.EscapeDataString(device.conString.login), Uri.EscapeDataString(device.conString.password), device.conString.channel));
		}


		/// <summary>
		/// Перейти к фиксированной области
		/// </summary>
		/// <param name="id"> Номер области, в которую выполняется переход</param>
		public void GoToPreset(int id)
		{
			PTZCommandDescription ptzCmd = CreatePTZCommand(
				string.Format(
					"gotopresetno={0}&channel={1}&user={2}&pwd={3}",
					id,
					device.conString.channel,
					Uri.EscapeDataString(device.conString.login),
					Uri.EscapeDataString(device.conString.password)
				),
				PTZCommandType.StartMoveCommand
			);
			// добавляем в список команду
			lock (ptzCommands) 
				ptzCommands.Enqueue(ptzCmd);
			sendCommandSemaphore.Release(); // Возобновим работу потока
		}
		#endregion
		#region IDisposable implementation
		public void Dispose()
		{
            Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		protected virtual void Dispose(bool disposing)
		{
			if (disposed)
				return;
			
			KillPTZCommandThread();
			
			disposed = true;
		}
		
		~PTZFW3()
		{
			Dispose(false);
		}
		
		protected void InitializeParams()
		{
			//	Жизнь команды 3 секунды
			//	нужно для того, чтобы отбросить старые команды, которые по какой-то причине залежались
			commandTimeLife = 3000;
			
			//	Минимальное время между командами устанавливаем 100 мс
			minCommandTime = 100;	
			
			//	Команды на PTZ
			//	список команд на выполнение
			ptzCommands = new Queue<PTZCommandDescription>();
			//	семафор, чтобы передавать команды в другой поток
			sendCommandSemaphore = new Semaphore(0, 5000);
		}
		#endregion
		#region Private fields
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Очередь команд камере на выполнение
		/// </summary>
		private Queue<PTZCommandDescription>	ptzCommands;
		/// <summary>
		/// Поток для выполнения команд PTZ
		/// </summary>
		private Thread ptzCommandThread;        			// поток для выполнения команд управления камерой
		private Semaphore sendCommandSemaphore;       	// Для уведомления о добавлении в очередь новой команды
		/// <summary>
		/// устройство
		/// </summary>
		private readonly IAMCamera device;
		private bool disposed;
		/// <summary>
		/// Флаг работы потока команд
		/// </summary>
		protected bool isRunning;
		#endregion
	}
}
