/*
 * Gives a second listener object for a camera whose motion events already come from another
 * MotionDetectorListener. It opens no connection of its own and re-raises the parent's motion-on,
 * motion-off and raw-signal events with itself as sender. It subscribes in the constructor and
 * unsubscribes in Dispose, so it forwards events from creation until disposal.
 */
using VideoSource;

namespace Peldatro.NSeries
{
	public class MotionDetectorListenerDoubling : MotionDetectorMegapixelListener
	{
		MotionDetectorListener parentMotionDetector = null;

		public MotionDetectorListenerDoubling(MotionDetectorListener parentMotionDetector) :
			base(parentMotionDetector.Camera.conString, parentMotionDetector.Port, CameraSubtype.Megapixel, parentMotionDetector.Camera)
		{
			this.parentMotionDetector = parentMotionDetector;
			
			parentMotionDetector.MotionDetectionOffHandlers += mdListener_MotionDetectionOffHandlers;
			parentMotionDetector.MotionDetectionOnHandlers += mdListener_MotionDetectionOnHandlers;
			parentMotionDetector.MotionDetectorSignalGet += mdListener_MotionDetectorSignalGet;
		}

		private void mdListener_MotionDetectorSignalGet(object sender, object signal)
		{
			if (motionDetectorSignalGetHandlers != null)
			{
				motionDetectorSignalGetHandlers(this, signal);
			}
		}
		
		private void mdListener_MotionDetectionOnHandlers(object sender, ALARM_MSG_NOTIFY message)
		{
			if (motionDetectionOnHandlers != null)
			{ 
				motionDetectionOnHandlers(this, message);
			}
		}

		private void mdListener_MotionDetectionOffHandlers(object sender, ALARM_MSG_NOTIFY message)
		{
			OnMotionDetectionOffHandlers(this, message);
		}

		/// <summary>
		/// Left empty so this instance never reads from the camera; all of its events arrive
		/// through the parent's worker.
		/// </summary>
		protected override void WorkerThread()
		{
		}

		/// <summary>
		/// Handlers are removed from the parent before base disposal, so the parent stops calling
		/// into a disposed instance.
		/// </summary>
		public override void Dispose()
		{
			if (parentMotionDetector != null)
			{
				parentMotionDetector.MotionDetectionOffHandlers -= mdListener_MotionDetectionOffHandlers;
				parentMotionDetector.MotionDetectionOnHandlers -= mdListener_MotionDetectionOnHandlers;
				parentMotionDetector.MotionDetectorSignalGet -= mdListener_MotionDetectorSignalGet;
			}

			base.Dispose();
		}
	}
}
