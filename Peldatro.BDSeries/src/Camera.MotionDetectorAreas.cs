/*
 * Reads and writes motion-detector settings for this camera family and opens the alarm listener
 * that reacts to them. Reading walks up to four detectors in a param.cgi key table and decodes
 * each hex cell grid into merged rectangles. It also fills in schedules and alarm delays from
 * locally kept lists. Writing builds an update URL containing only what differs from
 * motionDetectorConfigListCache, either per area coordinates or a whole re-encoded grid, depending
 * on the detector type. After the request it stores the new schedules, delays and cache and
 * reconnects alarms. motionDetectorCount, set while reading, bounds the detectors considered when
 * writing, so a read must precede a write for detectors to be sent.
 */
using Peldatro.Camera;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Drawing;
using System.Net;
using System.Threading;
using System.IO;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using Schedule;
using System.Xml.Linq;
using System.Collections;
using Peldatro.Camera.Settings;
using Peldatro.MotionDetection;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using Peldatro.WebSourceView;
using Peldatro.Log4net.Extensions;
using Microsoft.Extensions.Logging;

namespace Peldatro.BDSeries
{
    //Серия устройств Peldatro BD (Камеры)
    public partial class Camera : BaseCamera, IJointUseElementProvider, ISerializable
    {
		/// <summary>
		/// Builds one MotionDetectorConfig per detector found in a param.cgi response table. It
		/// stops at the first detector whose sensitivity or detection level key is missing, so the
		/// count found becomes motionDetectorCount.
		/// </summary>
		private List<MotionDetectorConfig> GetMotionDetectorConfigListByResponseNew(Hashtable bodyLines)
		{
			List<MotionDetectorConfig> configList = new List<MotionDetectorConfig>();
			try
			{
				// Default area limit. It is raised later if the device grid decodes into more
				// areas.
				int monitoredAreaMaxCount = 10;

				UInt16 detectorsCount = 0;
				UInt16 detectorGroupCount = 4;

				for (; detectorsCount < detectorGroupCount; detectorsCount++)
				{
					// Detector 0 uses unnumbered keys and event e1, while detector n uses
					// motion{n} keys and event e{n+9}. For example, detector 2 reads
					// root.motion2.sensitivity and root.event.e11.enabled.
					string detNumStr = detectorsCount == 0 ? "" : detectorsCount.ToString();
					string eventNumStr = detectorsCount == 0 ? "1" : (detectorsCount + 9).ToString();

					MotionDetectorConfig motionDetectorConfig = new MotionDetectorConfig();
					motionDetectorConfig.IsScheduleEnabled = true;
					motionDetectorConfig.IsThresholdEnabled = true;
					motionDetectorConfig.IsThresholdShared = true;
					motionDetectorConfig.IsSensitivityShared = true;
					motionDetectorConfig.IsAlarmDelayShared = true;
					motionDetectorConfig.IsAreaIntersectPossible = false;
					motionDetectorConfig.MonitoredAreaMaxCount = monitoredAreaMaxCount;

					// region Параметры, заполняемые из cgi-интерфейса устройства

					// root.motion.sensitivity - чувствительность
					// root.motion.block - сетка детекторов и окрашенные ячейки
					// root.motion.detectionlevel - порог
					// root.event.e1.enabled - тип детектора

					int sensitivity = 0;
					// Sensitivity and threshold are device-wide per detector and are copied into
					// every decoded area.
					int threshold = 0;

					string key;
					key = string.Format("root.motion{0}.sensitivity", detNumStr);
					// A missing key ends the whole loop rather than skipping one detector, so
					// detectors after a gap are never read.
					if (!bodyLines.ContainsKey(key)) break;
					sensitivity = Convert.ToInt32(bodyLines[key]);
					key = string.Format("root.motion{0}.detectionlevel", detNumStr);
					if (!bodyLines.ContainsKey(key)) break;
					threshold = Convert.ToInt32(bodyLines[key]);

					//Определение включенности датчика типа движение
					key = string.Format("root.event.e{0}.enabled", eventNumStr);
					// Without this key the config keeps its default State. An unrecognised value
					// maps to Off, and "scheduled" is reported as On.
					if (bodyLines.ContainsKey(key))
					{
						string motionDetectorSong = (string)bodyLines[key];
						MotionDetectorState motionDetectorState = MotionDetectorState.Off;
						switch (motionDetectorSong)
						{
							case cYes:
							case "scheduled":
								motionDetectorState = MotionDetectorState.On;
								break;
							case cNo:
								motionDetectorState = MotionDetectorState.Off;
								break;
						}
						motionDetectorConfig.State = motionDetectorState;
					}

					// Получение ведущей расписания по программной записи
					List<ScheduleTask[]> motionDetectionScheduleList = cameraTypeSpecificParameters.motionDetectionScheduleList;
					// Schedules are kept locally, not in the response. A detector with no stored
					// schedule gets eight whole-day tasks (00:00:00 to 23:59:59), of which only
					// index 7 is marked used. The default is appended to the shared list so later
					// reads see it.
					if (detectorsCount >= motionDetectionScheduleList.Count)
					{
						ScheduleTask[] array = new ScheduleTask[8];
						for (int i2 = 0; i2 < 8; i2++)
						{
							array[i2] = new ScheduleTask(i2, new TimeSpan(0, 0, 0), new TimeSpan(23, 59, 59))
							{ IsUsed = i2 == 7 };
						}
						motionDetectionScheduleList.Add(array);
					}
					//Запись ведущей расписания по программной записи
					motionDetectorConfig.WeeklySchedule = new Dictionary<int, ScheduleTask>(motionDetectionScheduleList[detectorsCount].Length);
					// Clones each task so edits to the returned config cannot change the stored
					// schedule list.
					for (int i0 = 0; i0 < motionDetectionScheduleList[detectorsCount].Length; i0++)
					{
						motionDetectorConfig.WeeklySchedule[i0] = (ScheduleTask)motionDetectionScheduleList[detectorsCount][i0].Clone();
					}


					// Получения детектируемых областей и отмеченных ячеек

					key = string.Format("root.motion{0}.block", detNumStr);
					// Without a block key the detector has no areas and its row and column counts
					// stay at their defaults.
					if (bodyLines.ContainsKey(key))
					{
						string motionDetectorHall = (string)bodyLines[key];
						int monitoredRowCount = 0;
						int monitoredColCount = 0;
						List<Rectangle> detectedAreas = StringBlockToBoundAreaList(motionDetectorHall, out monitoredRowCount, out monitoredColCount);
						foreach (Rectangle detectedArea in detectedAreas)
						{
							MonitoredArea monitoredArea2 = new MonitoredArea()
							{
								Bounds = detectedArea,
								Sensitivity = sensitivity,
								Threshold = threshold
							};
							// Alarm delay also comes from a local list, indexed by detector; 2 is
							// used when nothing has been stored for this index.
							monitoredArea2.AlarmDelay = ProgramMotionDetectionDelayList.Count <= detectorsCount ? 2 : ProgramMotionDetectionDelayList[detectorsCount];
							motionDetectorConfig.MonitoredAreas.Add(monitoredArea2);
						}

						// Определение максимального количества ячеек. Нужно вначале для случая детекции ячеек интерфейсом камеры.
						if (motionDetectorConfig.MonitoredAreas.Count > motionDetectorConfig.MonitoredAreaMaxCount)
						{
							// Keeps MonitoredAreas.Count within MonitoredAreaMaxCount when the
							// device grid yields more than 10 rectangles.
							motionDetectorConfig.MonitoredAreaMaxCount = motionDetectorConfig.MonitoredAreas.Count;
						}

						motionDetectorConfig.MonitoredRowCount = monitoredRowCount;
						motionDetectorConfig.MonitoredColumnCount = monitoredColCount;
					}


					// endregion Параметры, заполняемые из cgi-интерфейса устройства

					configList.Add(motionDetectorConfig);

				} // Конец цикла по детекторам

				// On ThreadAbortException this assignment is skipped and the configs built so far
				// are returned; other failures are wrapped in CameraParamsReceptionException.
				this.motionDetectorCount = detectorsCount;
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception ex)
			{
				throw new Peldatro.Camera.CameraParamsReceptionException(conString, "GetMotionDetectionListByResponse", ex);
			}
			return configList;
		}

		/// <summary>
		/// Превод строки в список детектируемых областей.
		/// </summary>
		/// <param name="stringBlock">Строка.</param>
		/// <param name="monitoredRowCount">Кол-во строк матрицы детекторов.</param>
		/// <param name="monitoredColCount">Кол-во столбцов матрицы детекторов.</param>
		/// <returns></returns>
		private List<Rectangle> StringBlockToBoundAreaList(string stringBlock, out int monitoredRowCount, out int monitoredColCount)
		{
			//w - ширина
			//h - высота
			//33331FF8_FFFF800E_0FFF3FF8_FFFC0000 - детекторы
			try
			{
				// Expects "w<cols>,h<rows>,HEX_HEX_..." where the leading letters are stripped and
				// each hex group is one row. For example, "w4,h2,9_F" gives rows "1001" and
				// "1111". Any parse or index failure, including more groups than rows, is
				// published and yields an empty list with zero dimensions.
				string[] blockParts = stringBlock.Split(',');
				int detectWidth = Convert.ToInt32(blockParts[0].Remove(0, 1));
				int detectHeight = Convert.ToInt32(blockParts[1].Remove(0, 1));

				string[] matrixBin = new string[detectHeight];
				string[] tempString = blockParts[2].Split('_');

				for (int i = 0; i < tempString.Length; i++)
				{
					string tempHexRow = tempString[i];
					long t = Convert.ToInt64(tempHexRow, 16);
					// PadLeft restores the leading zero cells lost by the number conversion, but a
					// value wider than detectWidth is not truncated.
					matrixBin[i] = Convert.ToString(t, 2).PadLeft(detectWidth, '0');
				}

				monitoredRowCount = detectHeight;
				monitoredColCount = detectWidth;
				return GetDetectedAreas(matrixBin);
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(new StringBlockParseException(conString, ex));
				monitoredRowCount = 0;
				monitoredColCount = 0;
				return new List<Rectangle>();
			}
		}

		/// <summary>
		/// Получить список областей детекции.
		/// </summary>
		/// <param name="matrixBin"></param>
		/// <returns></returns>
		private List<Rectangle> GetDetectedAreas(string[] matrixBin)
		{
			// Merges '1' cells into rectangles in two passes: horizontal runs within each row,
			// then runs stacked with identical left and right edges. For example, rows
			// "0110","0110" give runs (1,0,2,1) and (1,1,2,1), which merge into (1,0,2,2). Rows
			// "1001","1111" stay as three rectangles because the bottom run is wider.
			List<Rectangle> detectedAreas = new List<Rectangle>();
			var rowAreas = new List<Rectangle>();
			Rectangle currentArea;
			int existedAreaIndex;
			int rowCount = 0;
			for (int row = 0; row < matrixBin.Length; row++)
			{
				var rowStr = matrixBin[row];
				for (int col = 0; col < rowStr.Length; col++)
				{
					if (rowStr[col] != '1')
					{
						continue;
					}
					currentArea = new Rectangle(col, rowCount, 1, 1);
					existedAreaIndex = -1;
					for (int i = 0; i < rowAreas.Count; i++)
					{
						// Only runs on the current row can be extended, and a cell joins a run
						// whose right edge touches the cell's left edge.
						if (rowAreas[i].Y != rowCount)
						{
							continue;
						}
						if (rowAreas[i].Right == currentArea.Left)
						{
							existedAreaIndex = i;
							break;
						}
					}
					if (existedAreaIndex == -1)
					{
						rowAreas.Add(currentArea);
					}
					else
					{
						rowAreas[existedAreaIndex] = Rectangle.Union(rowAreas[existedAreaIndex], currentArea);
					}
				}
				rowCount++;
			}
			// rowAreas is in row order, so an upper run is always placed before any run below it
			// can attach to it.
			foreach (var currentRowArea in rowAreas)
			{
				existedAreaIndex = -1;
				for (int i = 0; i < detectedAreas.Count; i++)
				{
					// Vertical merging needs the run to start exactly where an area ends and to
					// span the same columns; partial overlaps stay separate rectangles.
					if (currentRowArea.Top != detectedAreas[i].Bottom)
					{
						continue;
					}
					if (currentRowArea.Left != detectedAreas[i].Left)
					{
						continue;
					}
					if (currentRowArea.Right != detectedAreas[i].Right)
					{
						continue;
					}
					existedAreaIndex = i;
					break;
				}
				if (existedAreaIndex == -1)
				{
					detectedAreas.Add(currentRowArea);
				}
				else
				{
					detectedAreas[existedAreaIndex] = Rectangle.Union(detectedAreas[existedAreaIndex], currentRowArea);
				}
			}
			return detectedAreas;
		}

		/// <summary>
		/// Delegates to the list setter with a one-element list. Permission errors pass through,
		/// thread aborts return silently, and anything else is wrapped in CameraParamsSetException.
		/// </summary>
		public override void SetMotionDetectorConfig(MotionDetectorConfig value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			try
			{
				SetMotionDetectorConfigList(new List<MotionDetectorConfig> { value });
			}
			catch (ThreadAbortException)
			{
				return;
			}
			catch (PermissionRestrictionException ex)
			{
				throw ex;
			}
			catch (Exception ex)
			{
				throw new Peldatro.Camera.CameraParamsSetException(_conString, "SetMotionDetectorConfig", ex);
			}
		}

		/// <summary>
		/// Sends the changed motion settings to the device, then updates local schedules, delays
		/// and the comparison cache before restarting alarm listening.
		/// </summary>
		public override void SetMotionDetectorConfigList(List<MotionDetectorConfig> configList)
		{
			if (configList == null)
			{
				throw new System.ArgumentNullException("value");
			}

			// Same lazy security-level lookup and 2047-only rule as the output trigger.
			if (this.securityLevel == 0)
			{
				this.securityLevel = GetUserSecurityLevel();
			}
			if ((long)securityLevel != 2047)
			{
				throw new PermissionRestrictionException(_conString, securityLevel);
			}

			HttpWebRequest[] wreq = null;
			try
			{
				if (IsVariableFrameBoundaries())
				{
					BDSeriesVideoResolutionFps.GetNameByResolutionFps(currentSettings.Resolution, false);
				}

				// Duplicate areas are removed from the caller's configs in place before any diff
				// is computed.
				RemoveAreasOnRepeat(configList);

				string urlString = string.Format("http://{0}/cgi-bin/admin/param.cgi?action=update", _conString.HttpHost);
				// The detector type is looked up by firmware and model. SquareMatrix devices take
				// the whole grid as a Block string, while others take individual area coordinates.
				var motionDetector = XmlParser.Instance.GetEnumCamInfo<MotionDetector>(FirmwareVersion, CamModel, MotionDetector.None);
				if (motionDetector == MotionDetector.SquareMatrix)
				{
					urlString += CheckDetectorsOnDifferencesNew(configList, motionDetectorConfigListCache);
				}
                else
                {
					urlString += CheckDetectorsOnDifferences(configList, motionDetectorConfigListCache);
				}
				// The full update URL is turned into one or more authenticated requests, each of
				// which is sent and read to the end.
				wreq = HttpSource.GetWebRequestUseCredentionals(urlString, _conString, 512, NetworkTimeouts);
				foreach (HttpWebRequest req in wreq)
				{
					string response = new StreamReader(req.GetResponse().GetResponseStream(), Encoding.UTF8).ReadToEnd();
					string[] keys = req.Address.ToString().Split('&');
					string[] values = response.Split('\n');
					Hashtable bodyLines = new Hashtable();
					if (keys.Length == values.Length && values.Length != 0)
					{
						for (int k = 0; k < values.Length - 1; k++)
						{
							bodyLines.Add(keys[k + 1], values[k]);
						}
					}
					
				}

				// Runs only after every request succeeded, so a failed update keeps the old cache
				// and the next call diffs against it again.
				cameraTypeSpecificParameters.motionDetectionScheduleList = new List<ScheduleTask[]>(configList.Count);
				for (int i = 0; i < configList.Count; i++)
				{
					var md = configList[i];
					// Each stored week has at least eight slots, and slots not supplied by the
					// config are filled with unused whole-day tasks.
					ScheduleTask[] weeklySchedule = new ScheduleTask[Math.Max(md.WeeklySchedule.Count, 8)];
					if (md.WeeklySchedule != null)
					{
						for (int k = 0; k < md.WeeklySchedule.Count; k++)
						{
							weeklySchedule[k] = (ScheduleTask)md.WeeklySchedule.ElementAt(k).Value.Clone();
						}
					}
					for (int k = md.WeeklySchedule.Count; k < 8; k++)
					{
						weeklySchedule[k] = new ScheduleTask(k, new TimeSpan(0, 0, 0), new TimeSpan(23, 59, 59))
						{ IsUsed = false };
					}
					// NoClone
					cameraTypeSpecificParameters.motionDetectionScheduleList.Add(weeklySchedule);

					// учет задержки программного влючения
					if (md.MonitoredAreas.Count != 0)
					{
						// The delay of the first area stands for the whole detector. The list
						// grows by one entry per new index and is overwritten for existing ones.
						if (ProgramMotionDetectionDelayList.Count <= i)
						{
							ProgramMotionDetectionDelayList.Add((UInt16)md.MonitoredAreas[0].AlarmDelay);
						}
						else
						{
							ProgramMotionDetectionDelayList[i] = (UInt16)md.MonitoredAreas[0].AlarmDelay;
						}
					}
				}

				// The cache becomes a deep copy, so later edits to the caller's configs do not
				// alter the baseline used by the next diff.
				settingsUpdateTimestamps["motionDetectorConfigListCache"] = DateTime.Now;
				motionDetectorConfigListCache = configList.DeepClone();

				// The listener is rebuilt after the new settings are in place.
				AlarmReconnect();

				return;
			}
			catch (ThreadAbortException)
			{
				return;
			}
			catch (Exception ex)
			{
				throw new Peldatro.Camera.CameraParamsSetException(_conString, "SetMotionDetectorConfigList", ex);
			}
			finally
			{
				// All created requests are aborted on every exit path, successful or not.
				if (wreq != null && wreq.Length != 0)
				{
					foreach (HttpWebRequest req in wreq)
					{
						req.Abort();
					}
				}
			}
		}

		/// <summary>
		/// Returns URL query fragments, each starting with '&amp;', for detectors 0 to
		/// motionDetectorCount-1. Each value is compared with the cached baseline; when there is no
		/// baseline, every value is sent.
		/// </summary>
		private string CheckDetectorsOnDifferences(List<MotionDetectorConfig> newConfigList,
			List<MotionDetectorConfig> oldConfigList)
		{
			string urlParametersList = "";

			for (int i = 0; i < motionDetectorCount; i++)
			{
				string detNumStr = i == 0 ? "" : i.ToString();
				string eventNumStr = i == 0 ? "1" : (i + 9).ToString();

				// настройки детектора
				MotionDetectorConfig motionDetectorConfig = i < newConfigList.Count ? newConfigList[i] : null;
				// настройки детектора после пересохранения при переходе через cgi-интерфейс
				MotionDetectorConfig oldMotionDetectorConfig = i < oldConfigList.Count ? oldConfigList[i] : null;

				// The first detector index with no new config gets its event and action disabled,
				// and the loop stops, leaving higher indices untouched. A one-element list from
				// SetMotionDetectorConfig therefore disables detector 1 whenever more than one
				// detector exists.
				if (motionDetectorConfig == null)
				{
					urlParametersList += string.Format("&Event.E{0}.Actions.A0.Enabled=no", eventNumStr);
					urlParametersList += string.Format("&Event.E{0}.Enabled=no", eventNumStr);
					break;
				}

				if (oldMotionDetectorConfig == null ||
					(motionDetectorConfig.IsDetectorOn != oldMotionDetectorConfig.IsDetectorOn))
				{
					if (motionDetectorConfig.IsDetectorOn != null)
					{
						urlParametersList += string.Format("&Event.E{0}.Actions.A0.Enabled={1}", eventNumStr, motionDetectorConfig.IsDetectorOn ? cYes : cNo);
					}
				}

				// The event enable state is always sent, even when it has not changed.
				string motionDetectorSong = cNo;
				switch (motionDetectorConfig.State)
				{
					case Peldatro.MotionDetection.MotionDetectorState.On:
						motionDetectorSong = cYes;
						break;
					case Peldatro.MotionDetection.MotionDetectorState.Off:
						motionDetectorSong = cNo;
						break;
					case Peldatro.MotionDetection.MotionDetectorState.Scheduled:
						motionDetectorSong = "scheduled";
						break;
				}
				urlParametersList += string.Format("&Event.E{0}.Enabled={1}", eventNumStr, motionDetectorSong);

				// Проверка на различия в областях детекции
				var newMonitoredAreas = motionDetectorConfig.MonitoredAreas;
				var oldMonitoredAreas = oldMotionDetectorConfig != null
					? oldMotionDetectorConfig.MonitoredAreas : new List<MonitoredArea>();

				int sensitivity = 1, threshold = 1;

				// Sensitivity and threshold come from the first area; a zero is raised to 1 in the
				// caller's object before sending. With no areas both default to 1.
				if (newMonitoredAreas.Count > 0)
				{
					if (newMonitoredAreas[0].Sensitivity == 0)
					{
						newMonitoredAreas[0].Sensitivity = 1;
					}
					if (newMonitoredAreas[0].Threshold == 0)
					{
						newMonitoredAreas[0].Threshold = 1;
					}
					sensitivity = newMonitoredAreas[0].Sensitivity;
					threshold = newMonitoredAreas[0].Threshold;
				}

				// An empty baseline forces both values to be sent.
				if ((oldMonitoredAreas.Count == 0) || (sensitivity != oldMonitoredAreas[0].Sensitivity))
				{
					urlParametersList += string.Format("&Motion{0}.M0.Sensitivity={1}", detNumStr, sensitivity);
				}
				if ((oldMonitoredAreas.Count == 0) || (threshold != oldMonitoredAreas[0].Threshold))
				{
					urlParametersList += string.Format("&Motion{0}.M0.DetectionLevel={1}", detNumStr, threshold);
				}

				// Iterates over every slot up to the area limit. Slots without an area are
				// explicitly disabled, so areas removed since the last write are switched off.
				for (int j = 0; j < motionDetectorConfig.MonitoredAreaMaxCount; j++)
				{
					// чтобы установить размер, ставим вначале координату Top и Left, а потом уже используем Bottom (Y) и Right (X)
					// вначале определяющий установку размера следует ставить координату Top
					if (j < newMonitoredAreas.Count)
					{
						// Rectangle is a value type, so the rotation below changes only this copy.
						// The change checks still compare the unrotated stored bounds.
						Rectangle Bounds = newMonitoredAreas[j].Bounds;

						// Корректирование координат по параметру поворота изображения
						if (currentSettings != null)
						{
							var rotation = currentSettings.VideoSettings?.Rotation;
							if (rotation != null && rotation.Value != "unsupported")
							{
								// flip mirrors rows and mirror mirrors columns; rotate applies
								// both. With 10 rows, a rectangle from row 2 to 5 becomes Y=5,
								// Height=3, covering rows 5 to 8.
								if (rotation.Value.In(new[] { "flip", "rotate" }))
								{
									var newTop = motionDetectorConfig.MonitoredRowCount - Bounds.Top;
									Bounds.Y = motionDetectorConfig.MonitoredRowCount - Bounds.Bottom;
									Bounds.Height = newTop - Bounds.Y;
								}
								if (rotation.Value.In(new[] { "mirror", "rotate" }))
								{
									var newLeft = motionDetectorConfig.MonitoredColumnCount - Bounds.Left;
									Bounds.X = motionDetectorConfig.MonitoredColumnCount - Bounds.Right;
									Bounds.Width = newLeft - Bounds.X;
								}
								// Swaps axes, with columns measured from the right. With 16
								// columns, X=2, Y=1, W=3, H=4 becomes X=1, Width=4, Y=11,
								// Height=3.
								if (rotation.Value.In(new[] { "clockwise" }))
								{
									var oldTop = Bounds.Top;
									var oldBottom = Bounds.Bottom;
									var oldLeft = motionDetectorConfig.MonitoredColumnCount - Bounds.Right;
									var oldRight = motionDetectorConfig.MonitoredColumnCount - Bounds.Left;
									Bounds.X = oldTop;
									Bounds.Width = oldBottom - Bounds.X;
									Bounds.Y = oldLeft;
									Bounds.Height = oldRight - Bounds.Y;
								}
								// The opposite swap, with rows measured from the bottom and
								// columns taken as they are.
								if (rotation.Value.In(new[] { "counterclockwise" }))
								{
									var oldTop = motionDetectorConfig.MonitoredRowCount - Bounds.Bottom;
									var oldBottom = motionDetectorConfig.MonitoredRowCount - Bounds.Top;
									var oldLeft = Bounds.Left;
									var oldRight = Bounds.Right;
									Bounds.X = oldTop;
									Bounds.Width = oldBottom - Bounds.X;
									Bounds.Y = oldLeft;
									Bounds.Height = oldRight - Bounds.Y;
								}
							}
						}

						// Enabled and each edge are sent only when new, or when different from the
						// baseline area at the same index.
						if ((j >= oldMonitoredAreas.Count) || (newMonitoredAreas[j].IsEnabled != oldMonitoredAreas[j].IsEnabled))
						{
							urlParametersList += string.Format("&Motion{0}.M{1}.Enabled={2}", detNumStr, j, newMonitoredAreas[j].IsEnabled ? cYes : cNo);
						}
						if ((j >= oldMonitoredAreas.Count) || (newMonitoredAreas[j].Bounds.Top != oldMonitoredAreas[j].Bounds.Top))
						{
							urlParametersList += string.Format("&Motion{0}.M{1}.Top={2}", detNumStr, j, Bounds.Top);
						}
						if ((j >= oldMonitoredAreas.Count) || (newMonitoredAreas[j].Bounds.Left != oldMonitoredAreas[j].Bounds.Left))
						{
							urlParametersList += string.Format("&Motion{0}.M{1}.Left={2}", detNumStr, j, Bounds.Left);
						}
						if ((j >= oldMonitoredAreas.Count) || (newMonitoredAreas[j].Bounds.Right != oldMonitoredAreas[j].Bounds.Right))
						{
							urlParametersList += string.Format("&Motion{0}.M{1}.Right={2}", detNumStr, j, Bounds.Right);
						}
						if ((j >= oldMonitoredAreas.Count) || (newMonitoredAreas[j].Bounds.Bottom != oldMonitoredAreas[j].Bounds.Bottom))
						{
							urlParametersList += string.Format("&Motion{0}.M{1}.Bottom={2}", detNumStr, j, Bounds.Bottom);
						}
					}
					else
					{
						urlParametersList += string.Format("&Motion{0}.M{1}.Enabled=no", detNumStr, j);
					}
				}
			} // Конец цикла: for (int i = 0; i < motionDetectorCount; i++)
			return urlParametersList;
		}

		/// <summary>
		/// Same event, action, sensitivity and threshold logic as CheckDetectorsOnDifferences.
		/// Areas, however, are compared as an ordered list of bounds, and any difference sends the
		/// whole grid as one Block value. Reordering the same rectangles therefore counts as a
		/// change.
		/// </summary>
		private string CheckDetectorsOnDifferencesNew(List<MotionDetectorConfig> newConfigList, List<MotionDetectorConfig> oldConfigList)
		{
			string urlParametersList = "";

			for (int i = 0; i < motionDetectorCount; i++)
			{
				string detNumStr = i == 0 ? "" : i.ToString();
				string eventNumStr = i == 0 ? "1" : (i + 9).ToString();

				// настройки детектора
				MotionDetectorConfig motionDetectorConfig = i < newConfigList.Count ? newConfigList[i] : null;
				// настройки детектора после пересохранения при переходе через cgi-интерфейс
				MotionDetectorConfig oldMotionDetectorConfig = i < oldConfigList.Count ? oldConfigList[i] : null;

				if (motionDetectorConfig == null)
				{
					urlParametersList += string.Format("&Event.E{0}.Actions.A0.Enabled=no", eventNumStr);
					urlParametersList += string.Format("&Event.E{0}.Enabled=no", eventNumStr);
					break;
				}

				if (oldMotionDetectorConfig == null ||
					(motionDetectorConfig.IsDetectorOn != oldMotionDetectorConfig.IsDetectorOn))
				{
					if (motionDetectorConfig.IsDetectorOn != null)
					{
						urlParametersList += string.Format("&Event.E{0}.Actions.A0.Enabled={1}", eventNumStr, motionDetectorConfig.IsDetectorOn ? cYes : cNo);
					}
				}

				string motionDetectorSong = cNo;
				switch (motionDetectorConfig.State)
				{
					case Peldatro.MotionDetection.MotionDetectorState.On:
						motionDetectorSong = cYes;
						break;
					case Peldatro.MotionDetection.MotionDetectorState.Off:
						motionDetectorSong = cNo;
						break;
					case Peldatro.MotionDetection.MotionDetectorState.Scheduled:
						motionDetectorSong = "scheduled";
						break;
				}
				urlParametersList += string.Format("&Event.E{0}.Enabled={1}", eventNumStr, motionDetectorSong);

				// Проверка на различия в областях детекции
				var newMonitoredAreas = motionDetectorConfig.MonitoredAreas;
				// A missing baseline detector compares as an empty area list, so any new areas
				// trigger a Block update.
				var oldMonitoredAreas = oldMotionDetectorConfig != null
					? oldMotionDetectorConfig.MonitoredAreas
					: new List<MonitoredArea>();

				int sensitivity = 1, threshold = 1;

				if (newMonitoredAreas.Count > 0)
				{
					if (newMonitoredAreas[0].Sensitivity == 0)
					{
						newMonitoredAreas[0].Sensitivity = 1;
					}
					if (newMonitoredAreas[0].Threshold == 0)
					{
						newMonitoredAreas[0].Threshold = 1;
					}
					sensitivity = newMonitoredAreas[0].Sensitivity;
					threshold = newMonitoredAreas[0].Threshold;
				}

				if ((oldMonitoredAreas.Count == 0) || (sensitivity != oldMonitoredAreas[0].Sensitivity))
				{
					urlParametersList += string.Format("&Motion{0}.M0.Sensitivity={1}", detNumStr, sensitivity);
				}
				if ((oldMonitoredAreas.Count == 0) || (threshold != oldMonitoredAreas[0].Threshold))
				{
					urlParametersList += string.Format("&Motion{0}.M0.DetectionLevel={1}", detNumStr, threshold);
				}

				var oldBoundAreaList = oldMonitoredAreas.Select(monitoredArea => monitoredArea.Bounds).ToList();
				var newBoundAreaList = motionDetectorConfig.MonitoredAreas.Select(monitoredArea => monitoredArea.Bounds).ToList();
				bool areBoundAreaListsEqual = oldBoundAreaList.Count == newBoundAreaList.Count;
				if (areBoundAreaListsEqual)
				{
					for (var i2 = 0; i2 < newBoundAreaList.Count; i2++)
					{
						if (newBoundAreaList[i2] != oldBoundAreaList[i2])
						{
							areBoundAreaListsEqual = false;
							break;
						}
					}
				}
				if (!areBoundAreaListsEqual)
				{
					// No rotation correction is applied on this path; bounds are encoded as
					// stored.
					string toStr = BoundAreaListToStringBlock(newBoundAreaList, motionDetectorConfig.MonitoredRowCount, motionDetectorConfig.MonitoredColumnCount);
					urlParametersList += string.Format("&Motion{0}.Block={1}", detNumStr, toStr);
				}
			}
			return urlParametersList;
		}

		/// <summary>
		/// Удаление повторяющихся областей детекции.
		/// </summary>
		/// <param name="configList"></param>
		private void RemoveAreasOnRepeat(List<MotionDetectorConfig> configList)
		{
			// Enumerates a deep clone so that removing from the real list does not break the loop.
			// An area present three times is removed twice, leaving one copy. This relies on
			// MonitoredArea.Equals matching the cloned copies.
			foreach (var motionDetectorConfig in configList)
			{
				foreach (var area in motionDetectorConfig.MonitoredAreas.DeepClone())
				{
					if (motionDetectorConfig.MonitoredAreas.Count(item => item.Equals(area)) > 1)
					{
						motionDetectorConfig.MonitoredAreas.Remove(area);
					}
				}
			}
		}

		/// <summary>
		/// Вернуть строку в формате "w{0},h{1},33331FF8_FFFF800E_0FFF3FF8_FFFC0000"
		/// </summary>
		/// <param name="boundAreaList"></param>
		/// <param name="monitoredRowCount"></param>
		/// <param name="monitoredColCount"></param>
		/// <returns></returns>
		private string BoundAreaListToStringBlock(List<Rectangle> boundAreaList, int monitoredRowCount, int monitoredColCount)
		{
			// Inverse of StringBlockToBoundAreaList. Each row's bits become an uppercase hex group
			// left-padded to 10 digits, joined by '_'. For example, 4 columns and rows
			// "1001","1111" give "w4,h2,0000000009_000000000F".
			string[] matrixBin = GetMatrixBin(boundAreaList, monitoredRowCount, monitoredColCount);
			var sb = new StringBuilder();
			sb.Append(string.Format("w{0},h{1},", monitoredColCount, monitoredRowCount));
			for (var i = 0; i < matrixBin.Length; i++)
			{
				long lBin = Convert.ToInt64(matrixBin[i], 2);
				sb.Append(Convert.ToString(lBin, 16).PadLeft(10, '0').ToUpper());
				if (i < matrixBin.Length - 1)
				{
					sb.Append("_");
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Starts from an all-zero rows x columns grid and sets every cell covered by a rectangle.
		/// Scanning columns from 0 up to Right, only cells inside the rectangle intersect.
		/// </summary>
		private string[] GetMatrixBin(List<Rectangle> setAreas, int rowCount, int colCount)
		{
			var matrixBin = new string[rowCount];
			for (var i = 0; i < matrixBin.Length; i++)
			{
				matrixBin[i] = new string('0', colCount);
			}
			foreach (Rectangle setArea in setAreas)
			{
				for (int row = setArea.Top; row < setArea.Bottom; row++)
				{
					var formerRow = matrixBin[row].ToCharArray();
					for(int col = 0; col <setArea.Right; col++)
					{
						if (setArea.IntersectsWith(new Rectangle(col, row, 1, 1)))
						{
							formerRow[col] = '1';
						}
					}
					matrixBin[row] = new string(formerRow);
				}
			}
			return matrixBin;
		}

		/// <summary>
		/// Alarms object for this family, logging through a log4net-backed logger factory.
		/// </summary>
		protected override DeviceAlarms CreateAlarmsImpl()
		{
			return new BDSeriesAlarms(this, new Log4NetLoggerFactory().CreateLogger<DeviceAlarms>());
		}

		/// <summary>
		/// Attaches this camera to an alarm listener, either reusing one shared through
		/// jointParameters or creating and starting a new one. Success clears the AlarmConnect flag
		/// in currentJointCommand. Failures are wrapped in AlarmOnException and leave the flag set,
		/// while thread aborts are rethrown.
		/// </summary>
		protected override void AlarmConnect()
		{
			try
			{
				lock (this.lockAlarmListener)
				{
					this.alarms.CreateAlarmListeners();
					// A listener already attached means nothing more is needed beyond clearing the
					// pending command flag.
					if (alarmListener != null)
					{
						currentJointCommand = currentJointCommand.RemoveFlag(BDJointCommandsMessage.AlarmConnect);
						return;
					}

					if ((this.jointParameters != null) && (this.jointParameters.AlarmListener != null))
					{
						// A shared listener is taken under the joint lock and its user count
						// incremented. It is not started again here.
						lock (this.jointUseElementLock)
						{
							this.jointParameters.CountAlarmListener++;
							alarmListener = this.jointParameters.AlarmListener;
						}
						alarmListener.AlarmOn += alarmOnOff;
						alarmListener.AlarmOff += alarmOnOff;
						alarmListener.MotionDetectorSignalGet += motionDetector_MotionDetectorSignalGet;
					}
					else
					{
						bool isMotionOn = false;
						if (IsMotionDetectorSupport)
						{
							try
							{
								// Refreshes the motion config cache as a side effect. A failure is
								// published and treated as motion off.
								this.motionDetectorConfigListCache = GetMotionDetectorConfigList();
								isMotionOn = this.motionDetectorConfigListCache.Any(m => m.IsDetectorOn);
							}
							catch (ThreadAbortException)
							{
							}
							catch (Exception ex)
							{
								ExceptionManager.Publish(new MotionDetectorOnException(_conString, ex));
							}
						}

						bool isSensorOn = false;
						if (IsSensorSupport)
						{
							try
							{
								inputOptionsCache = GetInputOptions(null);
								// Same pattern for sensor inputs: any enabled input counts as on,
								// and errors leave it off.
								isSensorOn = inputOptionsCache.EnabledAny;
							}
							catch (Exception ex)
							{
								ExceptionManager.Publish(new SensorOnException(_conString, ex));
							}
						}

						bool isAlarmRegimeOn = isMotionOn | isSensorOn;
						if (isAlarmRegimeOn)
						{
							// With motion or sensors on, the listener variant depends on the
							// detector count read earlier. With both off, an empty listener
							// holding only the detector port is created.
							if (this.motionDetectorCount > 1)
							{
								alarmListener = new SharedAlarmListener_bw20120902NSA(_conString, cameraTypeSpecificParameters.detectorPort, NetworkTimeouts, this.motionDetectorCount);
							}
							else
							{
								alarmListener = new SharedAlarmListener(_conString, cameraTypeSpecificParameters.detectorPort, NetworkTimeouts);
							}
						}
						else
						{
							alarmListener = new SharedAlarmListenerEmpty(cameraTypeSpecificParameters.detectorPort);
						}
						alarmListener.MotionDetectionSchedule = cameraTypeSpecificParameters.motionDetectionScheduleList;

						alarmListener.AlarmOn += alarmOnOff;
						alarmListener.AlarmOff += alarmOnOff;
						alarmListener.MotionDetectorSignalGet += motionDetector_MotionDetectorSignalGet;
						// Handlers are subscribed before Start so no early alarm is missed. The
						// new listener is then published for joint use and counted.
						alarmListener.Start();
						if (this.jointParameters != null)
						{
							lock (this.jointUseElementLock)
							{
								this.jointParameters.AlarmListener = alarmListener;
								this.jointParameters.CountAlarmListener++;
							}
						}
					}
				}
			}
			catch (ThreadAbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new AlarmOnException(_conString, ex);
			}
			currentJointCommand = currentJointCommand.RemoveFlag(BDJointCommandsMessage.AlarmConnect);
		}
	}
}
