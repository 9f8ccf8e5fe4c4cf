/*
 * Carries the progress of an asynchronous record search for one camera: the camera, its
 * in-progress arguments and any search error. All three are independently settable and none is
 * validated.
 */
using Peldatro.Camera;
using System;

namespace Peldatro.IPVisorMultiplayer
{
    public class AsyncFileLoaderProgressArgs
    {
        private IAMCamera camera;

        public IAMCamera Camera
        {
            get { return camera; }
            set { camera = value; }
        }

        private GetFrameStreamsInProgressArgs cameraInProgressArgs;

        public GetFrameStreamsInProgressArgs CameraInProgressArgs
        {
            get { return cameraInProgressArgs; }
            set { cameraInProgressArgs = value; }
        }

        /// <summary>
        /// Stays null unless the code reporting progress assigns an exception; nothing here ties it
        /// to the other two properties.
        /// </summary>
        private Exception searchError;

        public Exception SearchError
        {
            get { return searchError; }
            set { searchError = value; }
        }
    }
}
