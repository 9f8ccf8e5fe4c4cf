/*
 * Watches a camera's digital inputs by reading the multipart stream of
 * /cgi-bin/admin/input?monitor=1 and passes each parsed input number and level to
 * SensorDataProcess. Boundary detection and part splitting use the same buffer scheme as the
 * motion listener. WorkerThread opens the request only once: an exception is published and the
 * method returns. An empty read only sleeps and reads again until stopEvent is set. Raw chunks go
 * to signal subscribers as text.
 */
using System;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.ApplicationBlocks.ExceptionManagement;

using Peldatro.WebSourceView;
using VideoSource;

namespace Peldatro.NSeries
{
	class SensorListener : MotionDetectorListener
	{
		/// <summary>
		/// Uses the parameterless base constructor, so the connection details are stored directly
		/// in the inherited fields.
		/// </summary>
		public SensorListener(ConString connectionParameters, ushort port, NSeries.Camera camera = null)
			: 
			base()
		{
			this.connectionParameters = connectionParameters;
			this.port = port;
			this.Camera = camera;
		}

		protected override void WorkerThread()
		{
			int capacity = 512 * 1024;
			byte[] buffer = new byte[capacity];
			int read, total = 0, pos = 0, todo = 1024;
			string searchPattern = "multipart/x-mixed-replace";
			byte[] searchPatternLength = null;
			int found = 0, searchPatternLengthCount = 0;
			int detectionOffset = 0;
			string messageGroups = String.Empty;

			Regex groupsRegex;
			

			// Regex group name used to read matches; it switches to "input" once a part in that
			// format is seen and is not switched back.
			string reToken = "IO";

			VideoSource.ALARM_MSG_NOTIFY msg = new VideoSource.ALARM_MSG_NOTIFY();

			HttpWebRequest req = null;
			WebResponse resp = null;
			System.IO.Stream stream = null;
			try
			{
				// The port is appended only when it is nonzero and not 80.
				req = HttpSource.GetWebRequest("http://" + connectionParameters.ip
					+ ((connectionParameters.port > 0 && connectionParameters.port != 80) ? ":" + connectionParameters.port : "")
					+ "/cgi-bin/admin/input?monitor=1", connectionParameters, true);
				req.ProtocolVersion = HttpVersion.Version10;
				resp = req.GetResponse();
				stream = resp.GetResponseStream();
				while (!stopEvent.WaitOne(0, true))
				{
					// If the next chunk would overflow 512 KB, unparsed bytes move to the front;
					// without a known boundary by then, the stream is rejected as lacking the
					// multipart header.
					if (((total + todo) + 1) > capacity)
					{
						if (searchPatternLengthCount == 0)
						{
							throw new CameraResponseHeaderException(connectionParameters, "Content-Type: " + searchPattern);
						}
						Array.Copy(buffer, pos, buffer, 0, ((total - pos) + 1));
						total -= pos;
						pos = 0;
					}
					read = stream.Read(buffer, total, todo);
					// An empty read does not reconnect; the worker waits 5 ms and reads the same
					// stream again.
					if (read == 0)
					{
						Thread.Sleep(5);
					}
					else
					{
						if (motionDetectorSignalGetHandlers != null)
						{
							motionDetectorSignalGetHandlers(this, Encoding.Default.GetString(buffer, total, read));
						}
						total += read;
						// The boundary is learned from the Content-Type header. Header end is the
						// blank line after the match, and the text after "boundary=" up to the
						// carriage return, plus CRLF, becomes the delimiter.
						if (searchPatternLengthCount == 0)
						{
							ASCIIEncoding ascii = new ASCIIEncoding();
							found = CollectionExtensions.Find(buffer, ascii.GetBytes(searchPattern), pos, total);
							if (found != -1)
							{
								// If the blank line is not yet buffered, Find gives -1 and offset
								// drops below 4, so more data is read first.
								int offset = (CollectionExtensions.Find(buffer, new byte[] { Convert.ToByte('\r'), Convert.ToByte('\n'), Convert.ToByte('\r'), Convert.ToByte('\n') }, found + 1, total - found) + 4) - found;
								if (offset < 4)
								{
									continue;
								}
								string tmp = Encoding.Default.GetString(buffer, found, offset);
								if (tmp.IndexOf(searchPattern) < 0)
								{
									total = 0;
									continue;
								}
								pos = found + offset;
								Array.Copy(buffer, pos, buffer, 0, ((total - pos) + 1));
								total -= pos;
								pos = 0;
								found = tmp.IndexOf("boundary=", 0);
								offset = tmp.IndexOf('\r', found + 1) - found;
								searchPatternLength = ascii.GetBytes(tmp.Substring((found + 9), (offset - 9)) + '\r' + '\n');
								searchPatternLengthCount = searchPatternLength.Length;
							}
						}
						if (searchPatternLengthCount != 0)
						{
							DateTime nowTime = DateTime.Now;
							msg.alarmStatus.year = (byte)(nowTime.Year & 15);
							msg.alarmStatus.month = (byte)nowTime.Month;
							msg.alarmStatus.week = (byte)(((int)nowTime.DayOfWeek) - 1);
							msg.alarmStatus.day = (byte)nowTime.Day;
							msg.alarmStatus.hour = (byte)nowTime.Hour;
							msg.alarmStatus.minute = (byte)nowTime.Minute;
							msg.alarmStatus.second = (byte)nowTime.Second;

							// Only a boundary at pos with another boundary after it yields a
							// parsed part; pos then moves past the second boundary and the
							// remainder shifts to the front.
							detectionOffset = CollectionExtensions.Find(buffer, searchPatternLength, pos, total - pos);
							while (detectionOffset != -1)
							{
								if (detectionOffset == pos)
								{
									detectionOffset = CollectionExtensions.Find(buffer, searchPatternLength, (pos + searchPatternLengthCount) + 1, total - pos);
									if (detectionOffset <= 0)
									{
										break;
									}
									// /cgi-bin/admin/input?monitor=1
									// —boundary
									// Content-Type: text/plain
									//
									// inputs=2
									// input1:H
									// input2:L
									// —boundary

									// /cgi-bin/input.cgi?monitor=1
									// —boundary
									// Content-Type: text/plain
									//
									// IO0:H
									// IO1:L
									// IO2:L
									// IO3:L
									// —boundary
									
									messageGroups = Encoding.ASCII.GetString(buffer, pos, detectionOffset - pos);
									// The regex is chosen per part: any "input" text selects the
									// inputN:X form, otherwise IO lines are read.
									if (Regex.IsMatch(messageGroups, @"(?<input>input)"))
									{
										groupsRegex = new Regex(@"(?<input>input\d*:\S)", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);
										reToken = "input";
									}
									else
									{
										groupsRegex = new Regex(@"(?<IO>IO\d*:\S)", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);
									}
									foreach (Match match in groupsRegex.Matches(messageGroups))
									{
										// Sensor number and state are single characters:
										// "input1:H" gives "1" and "H", and "IO0:L" gives "0" and
										// "L".
										SensorDataProcess(
											match.Groups[reToken].Value.Substring(reToken.Length, 1),	// номер датчика
											match.Groups[reToken].Value.Substring(match.Groups[reToken].Value.IndexOf(":") + 1, 1),	// состояние датчика
											msg
										);
									}
									pos = detectionOffset + searchPatternLengthCount;
								}
								else
								{
									pos = detectionOffset;
								}
								Array.Copy(buffer, pos, buffer, 0, ((total - pos) + 1));
								total -= pos;
								pos = 0;
								detectionOffset = CollectionExtensions.Find(buffer, searchPatternLength, pos, total - pos);
							}
						}
					}
				}
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception ex)
			{
				// Every exception is published without throttling, and the worker then ends
				// without retrying.
				ExceptionManager.Publish(new CameraMotionDetectionSignalReceivingException(connectionParameters, ex));
			}
			finally
			{
				// Cleanup runs after a stop, a failure or an abort alike; Abort drops the request
				// before the stream and response are closed.
				if (req != null)
				{
					req.Abort();
					req = null;
				}
				if (stream != null)
				{
					stream.Close();
					stream = null;
				}
				if (resp != null)
				{
					resp.Close();
					resp = null;
				}
			}
		}
	}
}
