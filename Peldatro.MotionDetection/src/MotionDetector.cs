using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Xml.Serialization;
using System.Drawing;
using System.Security.Permissions;
using System.Security;

namespace Peldatro.MotionDetection
{
    /// <summary>
    /// Raises when detector's state updated.
    /// </summary>
    /// <param name="sender">Object which raised event.</param>
    /// <param name="state">Detector state.</param>
    public delegate void MotionDetectorStateHandler(object sender, MotionDetectorState state);

    /// <summary>
    /// Defines interface to motion detector's config.
    /// </summary>
    public interface IMotionDetectorConfig : ICloneable
    {
        bool IsDetectorOn { get; set; }
        bool IsSensitivityShared { get; set; }
        bool IsAlarmDelayShared { get; set; }
        bool IsAreaIntersectPossible { get; set; }

        int MonitoredAreaMaxCount { get; set; }
        int MonitoredRowCount { get; set; }
        int MonitoredColumnCount { get; set; }

        Size MinimumAreaSize { get; set; }

        /// <summary>
        /// Read-only reference; callers change the list contents rather than replacing it.
        /// </summary>
        List<MonitoredArea> MonitoredAreas { get; }
    }
}
