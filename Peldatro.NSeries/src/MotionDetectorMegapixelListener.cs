/*
 * Keeps an HTTP connection to a camera's motion detection CGI and turns its multipart stream into
 * per-area motion level calls. WorkerThread opens the request and learns or fixes the part
 * boundary. It then cuts buffered bytes into parts, parses group, level and threshold triples from
 * them and hands each area and level to DetectionLevelProcess. Raw chunks also go to signal
 * subscribers and refresh area thresholds through UpdateThreshold. A failure or end of stream
 * closes the connection, and the outer loop opens a new one until stopEvent is set.
 * groupStartIndex is shared by the request, the parser and UpdateThreshold to turn camera group
 * numbers into area indexes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

using Microsoft.ApplicationBlocks.ExceptionManagement;

using VideoSource;

using Peldatro.WebSourceView;

namespace Peldatro.NSeries
{
	public class MotionDetectorMegapixelListener : MotionDetectorListener
	{
		private const string tokenGroup = "group=";
		private const string tokenLevel = "level=";
		private const string tokenThreshold = "threshold=";

		private const string charSemicolon = ";";

		protected DateTime lastExceptionTime = DateTime.MinValue;
		
		private CameraSubtype cameraSubType = CameraSubtype.Megapixel;

		private bool isDebug = false;
		
		/// <summary>
		/// Recomputed at the start of every connection attempt; it is the first group number
		/// requested and is subtracted from reported group numbers to get area indexes.
		/// </summary>
		private int groupStartIndex = 0;
		private int groupStopIndex = 0;

		protected Exception lastException = null;

		/// <summary>
		/// cameraSubType picks the first group: Megapixel starts at group 0, any other subtype at
		/// group 3.
		/// </summary>
		public MotionDetectorMegapixelListener(ConString connectionParameters, ushort port, CameraSubtype cameraSubType, NSeries.Camera camera = null) :
			base(connectionParameters, port, camera)
		{
			this.cameraSubType = cameraSubType;
		}

		protected override void WorkerThread()
		{
			try
			{
				// Each pass of this loop is one connection attempt; buffer, boundary and parser
				// state are rebuilt so nothing carries over from a dropped stream.
				while (!stopEvent.WaitOne(0, true))
				{
					int capacity = 512 * 1024;
					byte[] buffer = new byte[capacity];
					int read, total = 0, pos = 0, todo = 1024;
					string searchPattern = "multipart/x-mixed-replace";
					byte[] searchPatternLength = null;
					int found = 0, searchPatternLengthCount = 0;
					int detectionOffset = 0;
					string messageGroups = String.Empty;

					Regex groupsRegex = new Regex(@"(?<group>group=\d*);(?<level>level=\d*);(?<threshold>threshold=\d*)", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);

					VideoSource.ALARM_MSG_NOTIFY msg = new VideoSource.ALARM_MSG_NOTIFY();

					HttpWebRequest req = null;
					WebResponse resp = null;
					System.IO.Stream stream = null;
					try
					{
						// Camera model groups override the subtype: N13102 starts at group 3 and
						// N37210 asks for 10 groups. Enumerable.Range below takes groupStopIndex
						// as a count, so start 0 gives "0,1,2", start 3 gives "3,4,5" and an
						// N37210 camera from 0 gives 0 through 9.
						groupStartIndex = cameraSubType == CameraSubtype.Megapixel ? 0 : 3;
						groupStopIndex = 3;

						if (this.Camera != null && this.Camera.IsN13102Group)
						{
							groupStartIndex = 3;
						}

						if (this.Camera != null && this.Camera.IsN37210Group)
						{
							groupStopIndex = 10;
						}
						
						// Load headers
						string groupsNumbers = Enumerable.Range(groupStartIndex, groupStopIndex)
							.Select(i => i.ToString())
							.Aggregate((aggregator, iterator) => aggregator + ',' + iterator);

						ushort customPort = connectionParameters.port;
						// The port is appended only when it is set and not 80: 8080 gives
						// "ip:8080", while 0 or 80 give the bare address.
						string server = connectionParameters.ip + (customPort > 0 && customPort != 80 ? ":" + customPort : "");
						string uri = "/cgi-bin/admin/detection?type=motion&group=" + groupsNumbers;
						req = HttpSource.GetWebRequest("http://" + server + uri, connectionParameters, true);
						req.ProtocolVersion = HttpVersion.Version10;
						resp = req.GetResponse();
						stream = resp.GetResponseStream();
						// A Read that gets no data for 2.5 s throws, which ends this connection
						// through the catch below and lets the outer loop reconnect.
						stream.ReadTimeout = 2500;
						
						while (!stopEvent.WaitOne(0, true))
						{
							// When the next 1024-byte chunk would not fit in 512 KB, unparsed
							// bytes from pos are moved to the front. If no boundary is known by
							// then, the stream is rejected as lacking the multipart header.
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
							// End of stream: leaving the inner loop lets the finally close this
							// response and the outer loop open a new request.
							if (read == 0)
							{
								Thread.Sleep(5);
								break;
							}
							else
							{
								// Subscribers see only the newly read chunk, decoded before it is
								// added to total; thresholds are refreshed from the same chunk,
								// and only while someone is subscribed.
								if (motionDetectorSignalGetHandlers != null)
								{
									var messageData = Encoding.Default.GetString(buffer, total, read);

									UpdateThreshold(messageData);

									motionDetectorSignalGetHandlers(this, messageData);
								}

								total += read;

								ASCIIEncoding ascii = new ASCIIEncoding();

								// These model groups use the fixed boundary "--myboundary" plus
								// CRLF, set on every read; other cameras have it read once from
								// the Content-Type header.
								if (this.Camera != null && (this.Camera.IsN37210Group || this.Camera.IsN35110Group || this.Camera.IsN13102Group))
								{
									searchPatternLength = ascii.GetBytes("--myboundary\r\n");
									searchPatternLengthCount = searchPatternLength.Length;
								}
								else if (searchPatternLengthCount == 0)
								{
									found = CollectionExtensions.Find(buffer, ascii.GetBytes(searchPattern), pos, total);
									if (found != -1)
									{
										// Header end is the first blank line after the match.
										// While that line has not arrived, Find gives -1, so
										// offset is 3 - found, below 4, and more data is read
										// first.
										int offset = CollectionExtensions.Find(buffer, ascii.GetBytes("\r\n\r\n"), found + 1, total - found) + 4 - found;
										if (offset < 4)
										{
											continue;
										}
										string tmp = System.Text.Encoding.Default.GetString(buffer, found, offset);
										// If the header block does not hold the content type, all
										// buffered bytes are dropped and the search starts over.
										if (tmp.IndexOf(searchPattern) < 0)
										{
											total = 0;
											continue;
										}
										// pos skips the headers so parsing starts at the first
										// part. The delimiter is the text between "boundary=" and
										// the next carriage return, plus CRLF; "boundary=abc"
										// becomes the 5 bytes "abc\r\n".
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
									// The alarm time is stamped from the local clock on each read;
									// the year keeps only its low four bits, so 2024 is stored as
									// 8.
									DateTime nowTime = DateTime.Now;
									msg.alarmStatus.year = (byte)(nowTime.Year & 0xf);
									msg.alarmStatus.month = (byte)(nowTime.Month);
									msg.alarmStatus.week = (byte)((int)nowTime.DayOfWeek - 1);
									msg.alarmStatus.day = (byte)(nowTime.Day);
									msg.alarmStatus.hour = (byte)(nowTime.Hour);
									msg.alarmStatus.minute = (byte)(nowTime.Minute);
									msg.alarmStatus.second = (byte)(nowTime.Second);

									// A boundary at pos yields a parsed part only once the
									// following boundary is buffered. The text between them is
									// parsed and pos moves past that following boundary. A
									// boundary found elsewhere just drops the bytes before it.
									// Either way the rest moves to the front and the search
									// repeats.
									detectionOffset = CollectionExtensions.Find(buffer, searchPatternLength, pos, total - pos);
									while (detectionOffset != -1)
									{
										if (detectionOffset == pos)
										{
											detectionOffset = CollectionExtensions.Find(buffer, searchPatternLength, pos + searchPatternLengthCount + 1, total - pos);
											if (detectionOffset <= 0)
											{
												break;
											}
											messageGroups = Encoding.ASCII.GetString(buffer, pos, detectionOffset - pos);
											foreach (Match match in groupsRegex.Matches(messageGroups))
											{
												// Group numbers become area indexes relative to
												// groupStartIndex; group=4 with start 3 is area 1.
												int area = Int32.Parse(match.Groups["group"].Value.Substring(match.Groups["group"].Value.IndexOf("=") + 1)) - this.groupStartIndex;
												int level = Int32.Parse(match.Groups["level"].Value.Substring(match.Groups["level"].Value.IndexOf("=") + 1));

												DetectionLevelProcess(area, level, msg);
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
					catch (ThreadAbortException) { }
					catch (Exception ex)
					{
						// A new exception type is published, and so is any exception more than a
						// minute after the last published one. Repeats of the same type within
						// that minute are swallowed, because lastExceptionTime moves only on
						// publish.
						if (lastException == null || lastException.GetType() != ex.GetType() || (DateTime.Now - lastExceptionTime).TotalMinutes > 1)
						{
							lastExceptionTime = DateTime.Now;
							lastException = ex;
							ExceptionManager.Publish(new CameraMotionDetectionSignalReceivingException(connectionParameters, ex));
						}

						if (ex is WebException)
						{
							// Если камера была перезагружена, мы не увидим вновь поднимающиеся события, если не будем перезапрашивать их в течение этого времени
							Thread.Sleep(2500);
						}
					}
					finally
					{
						if (req != null) { req.Abort(); req = null; }
						if (stream != null) { stream.Close(); stream = null; }
						if (resp != null) { resp.Close(); resp = null; }

						// Raised flags are cleared after every connection, so all areas start
						// unraised on the next attempt.
						thresholds.ForEach(th => th.isRaised = false);
					}
				}
			}
			catch { }	// Отключены p2p удалённым подключением
		}

		/// <summary>
		/// Reads per-area thresholds from chunk lines such as "group=4;level=10;threshold=30" and
		/// writes them into thresholds at group minus groupStartIndex. Fields are taken by
		/// position, with group first and threshold third. An empty or null list ends the method,
		/// and lines lacking either token are ignored.
		/// </summary>
		private void UpdateThreshold(string thresholdData)
		{
			if (string.IsNullOrWhiteSpace(thresholdData))
			{
				return;
			}

			string[] lines = thresholdData.Split('\n');

			IEnumerable<string> groups = (from s in lines where s.ToLower().Contains(tokenGroup)
										  where s.ToLower().Contains(tokenThreshold)
										  select s);

			foreach (var group in groups)
			{
				string[] keyValue = group.TrimEnd('\r')
					.Split(charSemicolon.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

				int? group0 = ExtractIntegerValue(keyValue[0]);

				if (group0 != null)
				{
					int? threshold2 = ExtractIntegerValue(keyValue[2]);

					if (threshold2 != null)
					{
						if (thresholds == null || thresholds.Any() == false) {
							return;
						}
						thresholds[group0.Value - groupStartIndex].monitoredArea.Threshold = threshold2.Value;
					}
				}
			}
		}

		/// <summary>
		/// Returns the integer after the first '='. It returns null when there is no '=', when
		/// nothing follows it (as in "level="), or when the rest is not a number.
		/// </summary>
		private int? ExtractIntegerValue(string rawParam)
		{
			int pos = rawParam.IndexOf('=');
			if (pos < 0 || pos >= (rawParam.Length - 1))
			{
				return null;
			}
			
			string valueInt = rawParam.Substring(pos + 1);
			try
			{
				return Convert.ToInt32(valueInt);
			}
			catch
			{
				return null;
			}
		}
	}
}
