/*
 * A plain holder for one queued camera request: the query text, its PTZCommandType, the time it
 * was created and the camera it targets. The worker thread reads Type and CommandTime to decide
 * whether an aged command is still sent.
 */
using System;
using Peldatro.Camera;

namespace Peldatro.BSSeries
{
	/// <summary>
	///  PTZ команда типа
	/// </summary>
	class PTZCommandDescription
	{
		string command = "";
		PTZCommandType type = PTZCommandType.None;
		DateTime commandTime = new DateTime();
		IAMCamera device = null;

		#region Properties

		/// <summary>
		/// возвращает строковую команду
		/// </summary>
		public string Command
		{
			get { return command; }
			set { command = value; }
		}
		/// <summary>
		/// возвращает время выполнения команды
		/// </summary>
		public DateTime CommandTime
		{
			get { return commandTime; }
			set { commandTime = value; }
		}
		/// <summary>
		/// возвращает тип команды
		/// </summary>
		public PTZCommandType Type
		{
			get { return type; }
			set { type = value; }
		}
		/// <summary>
		/// возвращает устройства, выполнившие команду
		/// </summary>
		public IAMCamera Device
		{
			get { return device; }
			set { device = value; }
		}

		#endregion
	}
}
