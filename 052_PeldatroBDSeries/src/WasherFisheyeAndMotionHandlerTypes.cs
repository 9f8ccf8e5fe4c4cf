using System;
using PELDATRO.Camera;
using System.Runtime.Serialization.Formatters.Binary;
using PELDATRO.WebSourceView;
using PELDATRO.RecordFileStream;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.DifferentPublishExceptions;
using PELDATRO.Player;
using PELDATRO.CameraStream;
using Peldatro.BDSeries;
using PELDATRO.TemplateRepositor;
using PELDATRO.RTSP;
using PELDATRO.Net;
using PELDATRO.SDP;
using PELDATRO.WaveWrapper;
using PELDATRO.AVIWrapper;
using Version = PELDATRO.Camera.Version;
using PELDATRO;

namespace Peldatro.BDSeries
{
    /// <summary>
    /// Yes is declared first, so it holds the value zero and is what a default-initialized field
    /// holds.
    /// </summary>
    enum B89X3218WasherOptionsEnabled
    {
        Yes,
        No
    }

    /// <summary>
    /// The signal is passed as a bare object, so handlers must cast it themselves.
    /// </summary>
    public delegate void MotionDetectorSignalGetHandler(object sender, object signal);
    /// <summary>
    /// Off and On handlers share one signature, so a method written for either can be attached to
    /// the other without a compile error.
    /// </summary>
    public delegate void MotionDetectionOffHandler(object sender, VideoSource.ALARM_MSG_NOTIFY message);
    public delegate void MotionDetectionOnHandler(object sender, VideoSource.ALARM_MSG_NOTIFY message);

    public enum FisheyeCorrection
    { 
        Back,
        Front,

        /// <summary>
        /// Undefined comes last, so it is not the default; a default-initialized field holds Back.
        /// </summary>
        Undefined
    }
}
