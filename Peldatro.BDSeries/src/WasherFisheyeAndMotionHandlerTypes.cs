/*
 * Declares shared types: a two-valued option enum, three motion-detection event delegates, and a
 * fisheye-correction enum.
 */
using System;
using Peldatro.Camera;
using System.Runtime.Serialization.Formatters.Binary;
using Peldatro.WebSourceView;
using Peldatro.RecordFileStream;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.DifferentPublishExceptions;
using Peldatro.Player;
using Peldatro.CameraStream;
using Peldatro.BDSeries;
using Peldatro.TemplateRepositor;
using Peldatro.RTSP;
using Peldatro.Net;
using Peldatro.SDP;
using Peldatro.WaveWrapper;
using Peldatro.AVIWrapper;
using Version = Peldatro.Camera.Version;
using Peldatro;

namespace Peldatro.BDSeries
{
    /// <summary>
    /// Has no access modifier, so it is internal. Yes is 0, so a default-initialized value reads as
    /// Yes rather than No.
    /// </summary>
    enum B89X3218WasherOptionsEnabled
    {
        Yes,
        No
    }

    /// <summary>
    /// The signal is typed object, so handlers must cast it themselves.
    /// </summary>
    public delegate void MotionDetectorSignalGetHandler(object sender, object signal);
    public delegate void MotionDetectionOffHandler(object sender, VideoSource.ALARM_MSG_NOTIFY message);
    public delegate void MotionDetectionOnHandler(object sender, VideoSource.ALARM_MSG_NOTIFY message);

    public enum FisheyeCorrection
    { 
        Back,
        Front,

        /// <summary>
        /// Undefined is 2, so a default-initialized value is Back, not Undefined.
        /// </summary>
        Undefined
    }
}
