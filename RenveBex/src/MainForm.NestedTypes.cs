using System;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Threading;
using System.Xml.XPath;
using System.Windows;
using System.Management;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using log4net;
using VisualComponents;
using Peldatro.Core;
using EventManager;
using XCtrls;
using VideoSource;
using Peldatro.HotKeysManagement.WinFormsSupport;
using ControlInterface;
using Peldatro.Camera;
using Peldatro.CamManager;
using Peldatro.ExceptionHandling;
using Peldatro.ApplicationEnviroment;
using OEMResources;

using TrueFalseType = System.Nullable<System.Boolean>;
using Timer = System.Windows.Forms.Timer;

using System.ComponentModel.Design;
using Peldatro.DeviceSettings.WinForms;
using System.Collections.Concurrent;

namespace RenveBex
{
    /// <summary>
    /// Класс главного окна программы 
    /// </summary>
    public partial class MainForm : KeyPreviewForm, IDisposable
    {
        #region Вложенные типы

        /// <summary>
        /// Параметры для управления потоком выходного аудио
        /// </summary>
        private class OutAudioParams
        {
            /// <summary>
            /// Состояние канала выхода аудио
            /// </summary>
            public OutAudioState State;
        }

        /// <summary>
        /// Состояние канала выхода аудио
        /// </summary>
        private enum OutAudioState
        {
            /// <summary>
            /// Disabled is the zero value, so a freshly created OutAudioParams starts in this state
            /// until State is assigned.
            /// </summary>
            Disabled,
            /// <summary>
            /// The outgoing audio channel to the device is open.
            /// </summary>
            Enabled,
            /// <summary>
            /// The channel is being closed but is not yet Disabled; it is a separate value from the
            /// two settled states.
            /// </summary>
            Disabling,
            /// <summary>
            /// The channel is being opened but is not yet Enabled; a new value added above this
            /// line would shift the numeric values of the existing ones.
            /// </summary>
            Enabling,
        }

        #endregion
        #region Делегаты

        /// <summary>
        /// Делегат обработчика изменения признака показа всплывающих форм
        /// </summary>
        /// <param name="displayed">Признак показа</param>
        /// <param name="cam">Ссылка на камеру</param>
        private delegate void IsPopupFormsDisplayedInvokeHandler(bool displayed, IAMCamera cam = null);

        #endregion
    }
}
