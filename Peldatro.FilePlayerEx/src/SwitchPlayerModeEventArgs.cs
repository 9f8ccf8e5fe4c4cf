using System;

namespace Peldatro.FilePlayerEx
{
	/// <summary>
	/// Класс-контейнер для хранения полей события переключения режима воспроизведения.
	/// </summary>
	public class SwitchPlayerModeEventArgs : EventArgs
	{
		/// <summary>
		/// -1 means no player was given.
		/// </summary>
		private int playerId = -1;
		private PlayerMode mode;

		/// <summary>
		/// Идентификатор устройства вызвавший событие или -1, если не указан.
		/// </summary>
		public int PlayerId
		{
			get { return playerId; }
			set { playerId = value; }
		}

		/// <summary>
		/// MaxValue unless set by the three-argument constructor or the setter. waitingTime stays
		/// zero with the one-argument constructor.
		/// </summary>
		private DateTime waitingFrameTime = DateTime.MaxValue;
		private TimeSpan waitingTime;

		/// <summary>
		/// Новый режим воспроизведения.
		/// </summary>
		public PlayerMode Mode
		{
			// Fixed by the constructor, since there is no setter.
			get { return mode; }
		}

		/// <summary>
		/// Количество ожидаемого прогресса во время смены режима.
		/// </summary>
		public TimeSpan WaitingTime
		{
			get { return waitingTime; }
		}

		/// <summary>
		/// Время кадра, на котором началось ожидание.
		/// </summary>
		public DateTime WaitingFrameTime
		{
			get { return waitingFrameTime; }
			set { waitingFrameTime = value; }
		}

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="mode">Режим воспроизведения.</param>
		public SwitchPlayerModeEventArgs(PlayerMode mode)
		{
			this.mode = mode;
		}

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="mode">Режим воспроизведения.</param>
		/// <param name="waitingTicks">Количество ожидаемого прогресса во время смены режима.</param>
		public SwitchPlayerModeEventArgs(PlayerMode mode, long waitingTicks)
		{
			this.mode = mode;
			// waitingTicks are TimeSpan ticks of 100 ns, so 50,000,000 gives 5 seconds.
			waitingTime = new TimeSpan(waitingTicks);
		}

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="mode">Режим воспроизведения.</param>
		/// <param name="waitingTicks">Количество ожидаемого прогресса переключения.</param>
		/// <param name="waitingFrameTime">Время кадра, на котором началось ожидание.</param>
		public SwitchPlayerModeEventArgs(PlayerMode mode, long waitingTicks, DateTime waitingFrameTime)
		{
			this.mode = mode;
			waitingTime = new TimeSpan(waitingTicks);
			this.waitingFrameTime = waitingFrameTime;
		}
	}
}
