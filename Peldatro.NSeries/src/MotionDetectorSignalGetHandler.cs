/*
 * Callback for raw listener data; shown listeners pass decoded stream chunks as strings.
 */
using System;

namespace Peldatro.NSeries
{
	public delegate void MotionDetectorSignalGetHandler(object sender, Object signal);
}
