/*
 * Builds the list of motion area settings from a camera's parameter response, whose BodyLines are
 * keyed as root.motion.m<area>.<field>. The constructor picks the area range from the camera
 * model, and CreateArea fills each ThresholdDefinition's threshold, sensitivity and bounds from
 * the same table.
 */
using Peldatro.WebSourceView;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Peldatro.NSeries
{
	internal class MotionDetectorSettings
	{
		public List<ThresholdDefinition> thresholds = new List<ThresholdDefinition>();
		private int maxAreaCount = 3;

		public int MaxAreaCount { get { return maxAreaCount; } set { maxAreaCount = value; } }

		public Camera Camera { get; set; }

		public MotionDetectorSettings(CameraResponse response, NSeries.Camera camera = null)
		{
			this.Camera = camera;

			// Areas normally run 0 to 2. An N13102 camera starts at 3, giving areas 3 to 5, and an
			// N37210 camera covers 10 areas.
			int startArea = 0;

			if (this.Camera != null && this.Camera.IsN13102Group)
			{
				startArea = 3;
			}

			if (this.Camera != null && this.Camera.IsN37210Group)
			{
				MaxAreaCount = 10;
			}

			for (int area = startArea; area < startArea + MaxAreaCount; area++)
			{
				// For N37210 every area in range is added and counts as enabled when its name key
				// exists, so list positions equal area minus startArea.
				if (this.Camera != null && this.Camera.IsN37210Group)
				{
					string enabledName = "root.motion.m" + area + ".name";
					var tdN37210 = new ThresholdDefinition();
					if (response.BodyLines.ContainsKey(enabledName))
					{
						tdN37210.IsEnabled = true;
					}
					else
					{
						tdN37210.IsEnabled = false;
					}

					CreateArea(ref tdN37210, response.BodyLines, area);
					thresholds.Add(tdN37210);

				}
				else
				{
					// Other models add an area only when its enabled key exists. "yes" and "no"
					// set IsEnabled, and any other value leaves it as created. A missing key
					// leaves no entry, so later areas shift down in the list.
					string enabledName = "root.motion.m" + area + ".enabled";
					if (response.BodyLines.ContainsKey(enabledName))
					{
						var td = new ThresholdDefinition();
						if ((String)response.BodyLines[enabledName] == "yes")
						{
							td.IsEnabled = true;
						}
						else if ((String)response.BodyLines[enabledName] == "no")
						{
							td.IsEnabled = false;
						}

						CreateArea(ref td, response.BodyLines, area);

						thresholds.Add(td);
					}
				}
			}
		}

		/// <summary>
		/// Each field is read only when its key is present, and absent coordinates stay 0. Bounds
		/// is assigned only for a nonzero width and height, so an area without coordinates keeps
		/// the bounds it already had.
		/// </summary>
		private void CreateArea(ref ThresholdDefinition thresholdDefinition, System.Collections.Hashtable parameters, int area)
		{
			string parameterName;

			string areaStr = area.ToString();
			int x0 = 0, y0 = 0, x1 = 0, y1 = 0;

			parameterName = "root.motion.m" + areaStr + ".threshold";
			if (parameters.ContainsKey(parameterName))
			{
				thresholdDefinition.MonitoredArea.Threshold = Convert.ToInt32(parameters[parameterName]);
			}

			parameterName = "root.motion.m" + areaStr + ".sensitivity";
			if (parameters.ContainsKey(parameterName))
			{
				thresholdDefinition.MonitoredArea.Sensitivity = Convert.ToInt32(parameters[parameterName]);
			}

			parameterName = "root.motion.m" + areaStr + ".top";
			if (parameters.ContainsKey(parameterName))
			{
				y0 = Convert.ToInt32(parameters[parameterName]);
			}

			parameterName = "root.motion.m" + areaStr + ".left";
			if (parameters.ContainsKey(parameterName))
			{
				x0 = Convert.ToInt32(parameters[parameterName]);
			}

			parameterName = "root.motion.m" + areaStr + ".right";
			if (parameters.ContainsKey(parameterName))
			{
				x1 = Convert.ToInt32(parameters[parameterName]);
			}

			parameterName = "root.motion.m" + areaStr + ".bottom";
			if (parameters.ContainsKey(parameterName))
			{
				y1 = Convert.ToInt32(parameters[parameterName]);
			}

			if (!((y0 == y1) || (x0 == x1)))
			{
				// Right and bottom are read as SetMotionDetectorConfig writes them (Bounds.Right and
				// Bounds.Bottom, past the last pixel); left 10 and right 20 give width 10.
				thresholdDefinition.MonitoredArea.Bounds = new Rectangle(x0, y0, x1 - x0, y1 - y0);
			}
		}
	}
}
