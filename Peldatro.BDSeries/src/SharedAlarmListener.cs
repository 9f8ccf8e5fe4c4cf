/*
 * Keeps a TCP connection open to a camera's alarm port on a background thread, splits the incoming
 * bytes into payloads at marker bytes, and turns those payloads into motion or sensor alarm
 * states. WorkerThread reads and splits the stream. The byte that ends each payload decides
 * whether ParseMotionDetectionData or ParseSensorData reads it, and the result goes to
 * RaiseMotionAlarm or RaiseSensorAlarm. Those raise AlarmOn or AlarmOff only when a state changes,
 * tracked in fields shared with the thread. A motion schedule, swapped under scheduleLock, can
 * stop motion parsing and force motion off. After a failure the connection is closed, the flags
 * are cleared and the thread reconnects.
 */
using Peldatro.Camera;
using Peldatro.CameraStream;
using Peldatro.MotionDetection;
using Peldatro.WebSourceView;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Schedule;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using VideoSource;

namespace Peldatro.BDSeries
{
	public class SharedAlarmListener : AlarmListener, IBDSharedAlarmListener
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType); 

		/// <summary>
		/// Raised motion state for each detector id. RaiseMotionAlarm adds entries when it first
		/// sees a detector, and ClearAlarmStatus empties the dictionary.
		/// </summary>
		protected Dictionary<int, bool> isDetectionRaisedDict = new Dictionary<int, bool>();
		/// <summary>
		/// TCP port the worker connects to, set by the constructor. It may differ from
		/// conString.port, which is the port the log lines print.
		/// </summary>
		protected ushort port;
		/// <summary>
		/// Sequence number for MotionDetectorPacket. It goes back to 0 before it can reach
		/// long.MaxValue.
		/// </summary>
		protected long packetNumber;

		/// <summary>
		/// True while any detector in isDetectionRaisedDict is raised.
		/// </summary>
		protected bool isDetectionRaised;
		public bool IsDetectionRaised
		{
			get { return isDetectionRaised; }
		}

		private bool isSensorRaised;
		public bool IsSensorRaised
		{
			get { return isSensorRaised; }
		}

		/// <summary>
		/// Reads the first two bytes as ASCII hex digits. A value above 100 sets the threshold to
		/// 200 minus the value (for example "96" = 150 gives 50) and leaves State None. A value up
		/// to 100 is sent to subscribers as a level packet and then compared with the threshold:
		/// with a threshold of 50, "3C" = 60 is Active and "1E" = 30 is Inactive. The threshold
		/// belongs to WorkerThread, starts at 0 for each connection and lasts until it reconnects.
		/// A parse error is published and returns State None.
		/// </summary>
		private AlarmString ParseMotionDetectionData(byte[] bank, ref int sensitivityThreshold)
		{
			AlarmString alarmString = new AlarmString((int)conString.channel, 0, AlarmType.Motion, AlarmState.None);

			try
			{
				if (bank == null || bank.Length < 2)
					return alarmString;

				int b = Convert.ToInt32(((char)bank[0]).ToString() + (char)bank[1], 16);

				if (b > 100)
				{
					sensitivityThreshold = 200 - b;
				}
				else
				{
					if (packetNumber == long.MaxValue - 1)
						packetNumber = 0;

					OnMotionDetectorSignalGet(new MotionDetectorPacket(packetNumber++, 0, b));
				}

				if (b < 101 && b > sensitivityThreshold)
					alarmString.State = AlarmState.Active;

				if (b <= sensitivityThreshold)
					alarmString.State = AlarmState.Inactive;
			}
			catch (ThreadAbortException) { }
			catch (Exception ex)
			{
				ExceptionManager.Publish(new MotionDetectionProcessingException(conString, bank, ex));
			}

			return alarmString;
		}

		/// <summary>
		/// Reads bytes 10-11 and bytes 0-1, each as two ASCII hex digits. The alarm is Active when
		/// the two values share a set bit (for example 0x05 and 0x04) and Inactive otherwise. A
		/// null bank returns State None. A bank that is too short or holds non-hex bytes throws,
		/// and the error is published with State None returned.
		/// </summary>
		protected virtual AlarmString ParseSensorData(byte[] bank)
		{
			AlarmString alarmString = new AlarmString((int)conString.channel, 0, AlarmType.Input, AlarmState.None);

			try
			{
				if (bank == null)
					return alarmString;

				byte c = Convert.ToByte(((char)bank[10]).ToString() + (char)bank[11], 16);
				byte b = Convert.ToByte(((char)bank[0]).ToString() + (char)bank[1], 16);

				if ((c & b) != 0)
					alarmString.State = AlarmState.Active;

				if ((b & c) == 0)
					alarmString.State = AlarmState.Inactive;
			}
			catch (ThreadAbortException) { }
			catch (Exception ex)
			{
				ExceptionManager.Publish(new SensorDataProcessingException(conString, ex));
			}

			return alarmString;
		}

		/// <summary>
		/// Builds a space-separated list of labels, with a trailing space, for logging. A null
		/// status gives "undefined", and a status with no field above zero gives an empty string.
		/// </summary>
		protected string GetAlarmType(AlarmStatusOutput alarmStatus)
		{
			string type = "";
			if (alarmStatus == null)
			{
				type = "undefined";
				return type;
			}

			if (alarmStatus.StatusAlarmOutput > 0)
				type += "AlarmOutput ";
			if (alarmStatus.StatusMotionAlarm > 0)
				type += "MotionAlarm ";
			if (alarmStatus.StatusSensorAlarm > 0)
				type += "SensorAlarm ";

			return type;
		}

		#region Events

		private AlarmEventHandler alarmOn;
		/// <summary>
		/// Alarm on ocurred at the camera.
		/// </summary>
		public event AlarmEventHandler AlarmOn
		{
			// Synchronized locks on the instance. Removing the handler before adding it means a
			// handler subscribed twice is still called only once.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				alarmOn -= value; // исключить двойную подписку
				alarmOn += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				alarmOn -= value;
			}
		}
		protected virtual void OnAlarmOn(AlarmStatusOutput alarmStatus)
		{
			if (log.IsDebugEnabled)
			{
				string undefined = "undefined";
				string alarmType = GetAlarmType(alarmStatus);
				string ip = (conString == null) ? undefined : conString.ip;
				string port = (conString == null) ? undefined : conString.port.ToString();
				log.DebugFormat(LogMessages.Log_AlarmOnSent, alarmType, ip, port);
			}

			// Copying the delegate to a local means a handler removed on another thread after the
			// null check cannot leave a null delegate to call.
			AlarmEventHandler alarmOnHandler = alarmOn;
			if (alarmOnHandler != null)
				alarmOnHandler(this, alarmStatus);
		}

		private AlarmEventHandler alarmOff;
		/// <summary>
		/// Alarm off ocurred at the camera.
		/// </summary>
		public event AlarmEventHandler AlarmOff
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				alarmOff -= value; // исключить двойную подписку
				alarmOff += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				alarmOff -= value;
			}
		}
		protected virtual void OnAlarmOff(AlarmStatusOutput alarmStatus)
		{
			if (log.IsDebugEnabled)
			{
				string undefined = "undefined";
				string type = GetAlarmType(alarmStatus);
				string ip = (conString == null) ? undefined : conString.ip;
				string port = (conString == null) ? undefined : conString.port.ToString();
				log.DebugFormat(LogMessages.Log_AlarmOffSent, type, ip, port);
			}

			AlarmEventHandler alarmOffHandler = alarmOff;
			if (alarmOffHandler != null)
				alarmOffHandler(this, alarmStatus);
		}

		protected AlarmEventHandler motionDetectorSignalGet;
		public event AlarmEventHandler MotionDetectorSignalGet
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				motionDetectorSignalGet -= value; // исключить двойную подписку
				motionDetectorSignalGet += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				motionDetectorSignalGet -= value;
			}
		}
		protected virtual void OnMotionDetectorSignalGet(object signal)
		{
			AlarmEventHandler handler = motionDetectorSignalGet;
			if (handler != null)
				handler(this, signal);
		}

		#endregion

		public virtual ushort Port
		{
			get { return port; }
		}

		/// <summary>
		/// Fires only on a change, per detector. AlarmOn with StatusMotionAlarm 1 is raised only
		/// when a detector goes from not raised to Active, and AlarmOff with 2 only when a raised
		/// detector goes Inactive. Repeated states and None do nothing.
		/// </summary>
		protected virtual void RaiseMotionAlarm(AlarmString alarmString)
		{
			if (alarmString == null || alarmString.Type != AlarmType.Motion)
				return;

			AlarmStatusOutput alarmStatus = new AlarmStatusOutput();
			alarmStatus.Date = DateTime.Now;
			alarmStatus.DetectorId = (byte)alarmString.Detector;

			if (!isDetectionRaisedDict.ContainsKey(alarmString.Detector))
				isDetectionRaisedDict[alarmString.Detector] = false;

			if (alarmString.State == AlarmState.Active && !isDetectionRaisedDict[alarmString.Detector])
			{
				isDetectionRaisedDict[alarmString.Detector] = true;
				isDetectionRaised = true;

				alarmStatus.StatusMotionAlarm = 1;
				OnAlarmOn(alarmStatus);
			}
			else if (alarmString.State == AlarmState.Inactive && isDetectionRaisedDict[alarmString.Detector])
			{
				isDetectionRaisedDict[alarmString.Detector] = false;
				// The overall flag stays true while any other detector is still raised.
				isDetectionRaised = isDetectionRaisedDict.Any(item => item.Value);

				alarmStatus.StatusMotionAlarm = 2;
				OnAlarmOff(alarmStatus);
			}
		}

		protected List<ScheduleTask[]> motionDetectionSchedule;
		/// <summary>
		/// WorkerThread reads only the first array. The setter locks so the worker never sees the
		/// list replaced in the middle of a check.
		/// </summary>
		public List<ScheduleTask[]> MotionDetectionSchedule { get
			{ return motionDetectionSchedule; }
			set 
			{ 
				lock(scheduleLock)
				{
					motionDetectionSchedule = value;
				}
			}
		}
		/// <summary>
		/// Starts at DateTime.MinValue, so the first schedule check in WorkerThread runs right
		/// away.
		/// </summary>
		protected DateTime lastTimeCheckSchedules;
		protected object scheduleLock = new object();
		/// <summary>
		/// Seconds between schedule lookups.
		/// </summary>
		protected ushort intervalCheckSchedules = 5;
		protected bool IsFoundSchedule(ScheduleTask[] schedule, DateTime dateTime)
		{
			ScheduleTask scheduleTask = ScheduleTask.FindFirstSheduleTask(dateTime, schedule);
			return scheduleTask != null;
		}
		/// <summary>
		/// Same change-only logic as RaiseMotionAlarm, but one flag covers all detectors. A second
		/// detector going Active while the flag is set sends nothing.
		/// </summary>
		protected virtual void RaiseSensorAlarm(AlarmString alarmString)
		{
			if (alarmString == null || alarmString.Type != AlarmType.Input)
				return;

			AlarmStatusOutput alarmStatus = new AlarmStatusOutput();
			alarmStatus.Date = DateTime.Now;
			alarmStatus.DetectorId = (byte)alarmString.Detector;

			if (alarmString.State == AlarmState.Active && !isSensorRaised)
			{
				isSensorRaised = true;

				alarmStatus.StatusSensorAlarm = 1;
				OnAlarmOn(alarmStatus);
			}
			else if (alarmString.State == AlarmState.Inactive && isSensorRaised)
			{
				isSensorRaised = false;

				alarmStatus.StatusSensorAlarm = 2;
				OnAlarmOff(alarmStatus);
			}
		}

		/// <summary>
		/// Resets the flags without raising AlarmOff, so subscribers get no off event when the
		/// connection drops.
		/// </summary>
		protected virtual void ClearAlarmStatus()
		{
			isDetectionRaisedDict.Clear();
			isDetectionRaised = false;
			isSensorRaised = false;
		}

		/// <summary>
		/// The outer loop reconnects until isRunning is false. The inner loop reads up to 24 bytes
		/// at a time, placed after any bytes left over in the 64-byte buffer.
		/// </summary>
		protected override void WorkerThread()
		{
			while (isRunning)
			{
				bool exception = false;

				TcpClient tcpClient = null;
				NetworkStream networkStream = null;
				try
				{
					bool foundSchedule = true;

					byte[] readBuffer = new byte[64];
					int bytesLeft = 24;
					int numberOfBytesReceived = 0;

					int receivedLength = 0;
					int numberBytesReceived = 0;
					int sensInd = 0;
					byte[] receivedData = null;
					char startChar = '#';

					int threshold = 0;

					tcpClient = new TcpClient(conString.ip, port);
					tcpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
					networkStream = tcpClient.GetStream();
					while (isRunning)
					{
						// Waits in 10 ms steps until data arrives, a stop is requested, or Poll
						// reports the socket readable. Poll also reports readable when the peer
						// has closed, and Read then returns 0.
						while (!networkStream.DataAvailable)
						{
							if (!isRunning)
								break;
							if (tcpClient.Client.Poll(0, SelectMode.SelectRead))
								break;
							Thread.Sleep(10);
						}

						// Outside the schedule, foundSchedule becomes false. With an empty list or
						// a null first entry it keeps its last value, and with a null list it is
						// true.
						lock(scheduleLock)
						{
							if (motionDetectionSchedule != null)
							{
								if (motionDetectionSchedule.Count > 0 && motionDetectionSchedule[0] != null)
								{
									if ((DateTime.Now - lastTimeCheckSchedules).TotalSeconds > intervalCheckSchedules)
									{
										foundSchedule = IsFoundSchedule(motionDetectionSchedule[0], DateTime.Now);
										lastTimeCheckSchedules = DateTime.Now;
									}
								}
							}
							else
							{
								foundSchedule = true;
							}
						}

						receivedLength = networkStream.Read(readBuffer, numberOfBytesReceived, bytesLeft);
						// Zero bytes means the peer closed the connection. Throwing sends this
						// through the catch, so the loop reconnects after a delay.
						if (receivedLength == 0)
							throw new SocketException((int)SocketError.ConnectionReset);
						numberOfBytesReceived += receivedLength;
						int i = 0;
						// The last received byte is not scanned in this pass. It is moved to the
						// front of the buffer for the next read.
						while (i < numberOfBytesReceived - 1)
						{
							// 0x66 counts as a marker only while startChar still holds its initial
							// '#'.
							if ((readBuffer[i] == 0x66 && startChar == '#') || readBuffer[i] == 0x24 || readBuffer[i] == 0x23)
							{
								startChar = (char)readBuffer[i];
								// A marker closes the pending payload. The closing marker, not the
								// opening one, picks the parser, and a closing 0x66 drops the
								// payload.
								if (sensInd != 0)
								{
									if (readBuffer[i] == 0x24)
									{
										if (foundSchedule)
										{
											AlarmString alarmString = ParseMotionDetectionData(receivedData, ref threshold);
											RaiseMotionAlarm(alarmString);
										}
									}
									else if (readBuffer[i] == 0x23)
									{
										AlarmString alarmString = ParseSensorData(receivedData);
										RaiseSensorAlarm(alarmString);
									}

									// Outside the schedule, each closed payload forces motion to
									// Inactive, which ends any raised motion alarm.
									if (!foundSchedule)
									{
										AlarmString alarmString = new AlarmString((int)conString.channel, 0, AlarmType.Motion, AlarmState.Inactive);
										RaiseMotionAlarm(alarmString);
									}
									// Only the length is reset. receivedData keeps its size and
									// the older bytes beyond sensInd.
									sensInd = 0;
								}
								i++;
							}
							else
							{
								// Grows the payload buffer one byte at a time as needed.
								if (receivedData == null || receivedData.Length < sensInd + 1)
									Array.Resize(ref receivedData, sensInd + 1);
								receivedData[sensInd++] = readBuffer[i++];
							}
						}
						if (i < numberOfBytesReceived)
						{
							Buffer.BlockCopy(readBuffer, i, readBuffer, 0, numberOfBytesReceived - i + 1);
							numberOfBytesReceived -= i;
						}
						else
							numberOfBytesReceived = 0;
					}
				}
				catch (ThreadAbortException) { }
				catch (Exception ex)
				{
					exception = true;
					if (IsAllowedToPublishException(ex))
						ExceptionManager.Publish(new CameraAlarmStateSignalReceivingException(conString, ex));
				}
				finally
				{
					// Close errors are ignored so cleanup always reaches ClearAlarmStatus.
					if (tcpClient != null) try { tcpClient.Close(); } catch { } finally { tcpClient = null; }
					if (networkStream != null) try { networkStream.Close(); } catch { } finally { networkStream = null; }

					ClearAlarmStatus();
				}

				// Waits 2.5 s only after a failure, not after a normal stop.
				if (isRunning && exception)
				{
					Thread.Sleep(2500);

					if (log.IsDebugEnabled)
					{
						string undefined = "undefined";
						string ip = (conString == null) ? undefined : conString.ip;
						string port = (conString == null) ? undefined : conString.port.ToString();
						log.DebugFormat(LogMessages.Log_AlarmListenerReset, this.GetType().Name, ip, port);
					}
				}
			}
		}

		public SharedAlarmListener(ConString conString, ushort port, IRequestTimeout requestTimeout)
			: base(conString, requestTimeout)
		{
			this.port = port;
		}
	}
}
