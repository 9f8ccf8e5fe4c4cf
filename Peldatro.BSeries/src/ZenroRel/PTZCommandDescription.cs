/*
 * Holds one PTZ action: its command text, when it was issued, its command type and the camera it
 * targets. Command starts as an empty string and Type as PTZCommandType.None, while the time keeps
 * its default value and the device starts as null.
 */
using Peldatro.Camera;
using System;

namespace Peldatro.BSeries.ZenroRel
{
	//класс описывает характер действия ptz
	internal class PTZCommandDescription
	{
		private string command = "";

		public string Command
		{
			get
			{
				return this.command;
			}
			set
			{
				this.command = value;
			}
		}

		private DateTime commandTime;

		public DateTime CommandTime
		{
			get
			{
				return commandTime;
			}
			set
			{
				commandTime = value;
			}
		}

		private PTZCommandType type = PTZCommandType.None;

		public PTZCommandType Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}

		private IAMCamera device;

		public IAMCamera Device
		{
			get
			{
				return device;
			}
			set
			{
				device = value;
			}
		}
	}
}
