/*
 * Defines an event record that carries a name, a creation time, a type, a message and an optional
 * parameter, plus the AppEvent delegate for handlers that receive it as IAMAppEvent.
 */
using System;

namespace Peldatro.ApplicationLog
{
	public delegate void AppEvent( IAMAppEvent Event );
	public interface IAMAppEvent
	{
			string      Name	   { get; }
			string		Date   { get; }
			EventType	Type   { get; }
			string		Message{ get; set;}
			object      Param  { set; get;}
	}

	public class Event : IAMAppEvent
	{
		private string		_Name="";
		/// <summary>
		/// The timestamp is fixed when the object is created, and Date formats it with
		/// DateTime.ToString, so its text follows the current culture.
		/// </summary>
		private DateTime	_Date=DateTime.Now;
		private EventType	_Type=EventType.System;
		private string		_Message="";
		private object          _Param=null;

		public string Message
		{
			get
			{
				return _Message;
			}
			set
			{
				_Message = value;
			}
		}
		public string Name
		{
			get
			{
				return _Name;
			}
		}
		public string Date
		{
			get
			{
				return _Date.ToString();
			}
		}
		public EventType Type
		{
			get
			{
				return _Type;
			}
		}

		public object Param
		{
			set
			{
				_Param = value;
			}
			get
			{
				return _Param;
			}
		}
		public Event(string message, EventType type, string name)
		{
			_Type		= type;
			_Message	= message;
			_Date		= DateTime.Now;
			_Name       = name;
			
		} // end Event

		/// <summary>
		/// Leaves the defaults: an empty name and message, EventType.System, a null Param and the
		/// creation time.
		/// </summary>
		public Event()
		{

		}
	}

} // end namespace Peldatro.ApplicationLog
