namespace Peldatro.FilePlayer
{
    using Peldatro.DifferentPublishExceptions;
    using Microsoft.ApplicationBlocks.ExceptionManagement;
    using System;
    using System.Runtime.Serialization;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ErrorMessages
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ErrorMessages()
        {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.FilePlayer.ErrorMessages", typeof(ErrorMessages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не удалось применить изменения.
        /// </summary>
        internal static string ApplySettingsException
        {
            get
            {
                return ResourceManager.GetString("ApplySettingsException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не удалось присоединить плеер к устройству {0}.
        /// </summary>
        internal static string AttachDeviceToControllerException
        {
            get
            {
                return ResourceManager.GetString("AttachDeviceToControllerException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не удалось выполнить операцию резервного копирования в хранилище устройства {0}.
        /// </summary>
        internal static string BackupException
        {
            get
            {
                return ResourceManager.GetString("BackupException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не удалось выполнить инициализацию архива {1} на устройстве {0}.
        /// </summary>
        internal static string CameraVideoArchiveInitException
        {
            get
            {
                return ResourceManager.GetString("CameraVideoArchiveInitException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не удалось получить описание плееров устройства {0}.
        /// </summary>
        internal static string CameraVideoPanelTableGetException
        {
            get
            {
                return ResourceManager.GetString("CameraVideoPanelTableGetException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не удалось записать описание плееров устройства {0}.
        /// </summary>
        internal static string CameraVideoPanelTableSaveException
        {
            get
            {
                return ResourceManager.GetString("CameraVideoPanelTableSaveException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не удалось применить новые настройки.
        /// </summary>
        internal static string ChangeSettingsException
        {
            get
            {
                return ResourceManager.GetString("ChangeSettingsException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не удалось выполнить синхронизацию ползунка текущего времени.
        /// </summary>
        internal static string CurrentTimeTrackBarSynchronizationException
        {
            get
            {
                return ResourceManager.GetString("CurrentTimeTrackBarSynchronizationException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не удалось выполнить экспорт видеофайла с устройства {0}.
        /// </summary>
        internal static string ExportVideoClipException
        {
            get
            {
                return ResourceManager.GetString("ExportVideoClipException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не указано имя требуемого файла.
        /// </summary>
        internal static string FileNameMissingException
        {
            get
            {
                return ResourceManager.GetString("FileNameMissingException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Воспроизведение {0} завершено.
        /// </summary>
        internal static string FilePlayException
        {
            get
            {
                return ResourceManager.GetString("FilePlayException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не удалось выполнить присоединение файла {0} к плееру.
        /// </summary>
        internal static string FileStartProcessingException
        {
            get
            {
                return ResourceManager.GetString("FileStartProcessingException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не удалось получить длительность записи видеофайла {0}.
        /// </summary>
        internal static string FileTotalTimeException
        {
            get
            {
                return ResourceManager.GetString("FileTotalTimeException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не удалось сделать видеоснимок.
        /// </summary>
        internal static string FrameCaptureException
        {
            get
            {
                return ResourceManager.GetString("FrameCaptureException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не удалось распечатать видеоснимок.
        /// </summary>
        internal static string FramePrintException
        {
            get
            {
                return ResourceManager.GetString("FramePrintException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не удалось сохранить видеоснимок.
        /// </summary>
        internal static string FrameSavingException
        {
            get
            {
                return ResourceManager.GetString("FrameSavingException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Устройство не поддерживает интерфейс {0}.
        /// </summary>
        internal static string InterfaceNotSupportedException
        {
            get
            {
                return ResourceManager.GetString("InterfaceNotSupportedException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не удалось считать список архивов устройств {0}.
        /// </summary>
        internal static string LoadDevicesVideoArchiveException
        {
            get
            {
                return ResourceManager.GetString("LoadDevicesVideoArchiveException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не удалось запустить плеер устройства {0}.
        /// </summary>
        internal static string MultiPlayerDeviceStartException
        {
            get
            {
                return ResourceManager.GetString("MultiPlayerDeviceStartException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Не удалось приостановить плееры.
        /// </summary>
        internal static string MultiPlayerPauseException
        {
            get
            {
                return ResourceManager.GetString("MultiPlayerPauseException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не удалось запустить плееры.
        /// </summary>
        internal static string MultiPlayerStartException
        {
            get
            {
                return ResourceManager.GetString("MultiPlayerStartException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не удалось остановить плеры.
        /// </summary>
        internal static string MultiPlayerStopException
        {
            get
            {
                return ResourceManager.GetString("MultiPlayerStopException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не удалось выполнить запуск следующего графа обработки.
        /// </summary>
        internal static string NextGraphStartException
        {
            get
            {
                return ResourceManager.GetString("NextGraphStartException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не удалось инициализировать возможность отображения время/дата на видеопотоке.
        /// </summary>
        internal static string OSDConnectException
        {
            get
            {
                return ResourceManager.GetString("OSDConnectException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Предыдущая операция ожидания освобождения плеера устройства {0} отменена.
        /// </summary>
        internal static string PlaybackFileListNotFreeException
        {
            get
            {
                return ResourceManager.GetString("PlaybackFileListNotFreeException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не удалось выполнить установку списка видеофайлов для воспроизведения.
        /// </summary>
        internal static string PlaybackFileListSetException
        {
            get
            {
                return ResourceManager.GetString("PlaybackFileListSetException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не удалось выполнить установку списка видеофайлов для воспроизведения в граф обработки.
        /// </summary>
        internal static string PlaybackFileListToGraphSendException
        {
            get
            {
                return ResourceManager.GetString("PlaybackFileListToGraphSendException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не удалось создать плеер для устройства {0}.
        /// </summary>
        internal static string PlayerCreateException
        {
            get
            {
                return ResourceManager.GetString("PlayerCreateException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не удалось удалить плеер для устройства {0}.
        /// </summary>
        internal static string PlayerDeleteException
        {
            get
            {
                return ResourceManager.GetString("PlayerDeleteException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не удалось приостановить обработку файла {0}.
        /// </summary>
        internal static string PlayerPauseException
        {
            get
            {
                return ResourceManager.GetString("PlayerPauseException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не удалось выполнить синхронизацию плееров.
        /// </summary>
        internal static string PlayersSynchronizationException
        {
            get
            {
                return ResourceManager.GetString("PlayersSynchronizationException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не удалось запустить обработку файла {0}.
        /// </summary>
        internal static string PlayerStartException
        {
            get
            {
                return ResourceManager.GetString("PlayerStartException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не удалось остановить обработку файла {0}.
        /// </summary>
        internal static string PlayerStopException
        {
            get
            {
                return ResourceManager.GetString("PlayerStopException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не удалось сохранить изменения.
        /// </summary>
        internal static string SaveSettingsException
        {
            get
            {
                return ResourceManager.GetString("SaveSettingsException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не удалось выполнить обработку событий выбора видеопанели.
        /// </summary>
        internal static string SelectVideoPanelException
        {
            get
            {
                return ResourceManager.GetString("SelectVideoPanelException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не удалось установить количество отображаемых панелей.
        /// </summary>
        internal static string SetVisiblePanelsNumberException
        {
            get
            {
                return ResourceManager.GetString("SetVisiblePanelsNumberException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Не удалось выполнить запуск обработки отсчетов временной синхронизации в граф обработки.
        /// </summary>
        internal static string SynchronizationClockingMarkToGraphSendException
        {
            get
            {
                return ResourceManager.GetString("SynchronizationClockingMarkToGraphSendException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Истекло время ожидания завершения предыдущей операции {0}.
        /// </summary>
        internal static string TimeoutPreviousControllerPoolOperationWaitingException
        {
            get
            {
                return ResourceManager.GetString("TimeoutPreviousControllerPoolOperationWaitingException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Истекло время ожидания освобождения плеера устройства {0}.
        /// </summary>
        internal static string TimeoutPreviousDisposingWaitingException
        {
            get
            {
                return ResourceManager.GetString("TimeoutPreviousDisposingWaitingException", resourceCulture);
            }
        }
    }

    [Serializable]
    public class ApplySettingsException : BaseApplicationException
    {
        public ApplySettingsException(Exception inner) : base(ErrorMessages.ApplySettingsException, inner) { }

        protected ApplySettingsException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class AttachDeviceToControllerException : BaseApplicationException
    {
        public AttachDeviceToControllerException(string deviceName) : base(string.Format(ErrorMessages.AttachDeviceToControllerException, deviceName)) { }

        public AttachDeviceToControllerException(string deviceName, Exception inner) : base(string.Format(ErrorMessages.AttachDeviceToControllerException, deviceName), inner) { }

        protected AttachDeviceToControllerException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class ChangeSettingsException : BaseApplicationException
    {
        public ChangeSettingsException(Exception inner) : base(ErrorMessages.ChangeSettingsException, inner) { }

        protected ChangeSettingsException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class CurrentTimeTrackBarSynchronizationException : DifferentPublishException
    {
        public CurrentTimeTrackBarSynchronizationException() : base(ErrorMessages.CurrentTimeTrackBarSynchronizationException) { publishVariant = PublishVariants.OnlyFile; }

        public CurrentTimeTrackBarSynchronizationException(Exception inner) : base(ErrorMessages.CurrentTimeTrackBarSynchronizationException, inner) { publishVariant = PublishVariants.OnlyFile; }

        protected CurrentTimeTrackBarSynchronizationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class FileNameMissingException : BaseApplicationException
    {
        public FileNameMissingException() : base(ErrorMessages.FileNameMissingException) { }
        
        protected FileNameMissingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class FilePlayException : BaseApplicationException
    {
        public FilePlayException(string fileName) : base(string.Format(ErrorMessages.FilePlayException, fileName)) { }
        
        public FilePlayException(string fileName, Exception inner) : base(string.Format(ErrorMessages.FilePlayException, fileName), inner) { }
        
        protected FilePlayException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class FileStartProcessingException : BaseApplicationException
    {
        public FileStartProcessingException(string fileName) : base(string.Format(ErrorMessages.FileStartProcessingException, fileName)) { }
        public FileStartProcessingException(string fileName, Exception inner) : base(string.Format(ErrorMessages.FileStartProcessingException, fileName), inner) { }
        protected FileStartProcessingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class FileTotalTimeException : DifferentPublishException
    {
        public FileTotalTimeException(string fileName) : base(string.Format(ErrorMessages.FileTotalTimeException, fileName)) { publishVariant = PublishVariants.OnlyFile; }

        public FileTotalTimeException(string fileName, Exception inner) : base(string.Format(ErrorMessages.FileTotalTimeException, fileName), inner) { publishVariant = PublishVariants.OnlyFile; }
        protected FileTotalTimeException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class FrameCaptureException : BaseApplicationException
    {
        public FrameCaptureException() : base(ErrorMessages.FrameCaptureException) { }
        public FrameCaptureException(Exception inner) : base(ErrorMessages.FrameCaptureException, inner) { }
        protected FrameCaptureException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    [Serializable]
    public class FramePrintException : BaseApplicationException
    {
        public FramePrintException() : base(ErrorMessages.FramePrintException) { }
        public FramePrintException(Exception inner) : base(ErrorMessages.FramePrintException, inner) { }
        protected FramePrintException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class FrameSavingException : BaseApplicationException
    {
        public FrameSavingException() : base(ErrorMessages.FrameSavingException) { }
        public FrameSavingException(Exception inner) : base(ErrorMessages.FrameSavingException, inner) { }
        protected FrameSavingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class InterfaceNotSupportedException : BaseApplicationException
    {
        public InterfaceNotSupportedException(string interfaceName) : base(string.Format(ErrorMessages.InterfaceNotSupportedException, interfaceName)) { }
        public InterfaceNotSupportedException(string interfaceName, Exception inner) : base(string.Format(ErrorMessages.InterfaceNotSupportedException, interfaceName), inner) { }
        protected InterfaceNotSupportedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class NextGraphStartException : BaseApplicationException
    {
        public NextGraphStartException() : base(ErrorMessages.NextGraphStartException) { }
        public NextGraphStartException(Exception inner) : base(ErrorMessages.NextGraphStartException, inner) { }
        protected NextGraphStartException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class OSDConnectException : BaseApplicationException
    {
        public OSDConnectException() : base(ErrorMessages.OSDConnectException) { }
        public OSDConnectException(Exception inner) : base(ErrorMessages.OSDConnectException, inner) { }
        protected OSDConnectException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class PlaybackFileListNotFreeException : DifferentPublishException
    {
        public PlaybackFileListNotFreeException(string name) : base(string.Format(ErrorMessages.PlaybackFileListNotFreeException, name)) { publishVariant = PublishVariants.onlyToConsole; }
        public PlaybackFileListNotFreeException(string name, Exception inner) : base(string.Format(ErrorMessages.PlaybackFileListNotFreeException, name), inner) { publishVariant = PublishVariants.onlyToConsole; }
        protected PlaybackFileListNotFreeException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class PlaybackFileListSetException : BaseApplicationException
    {
        public PlaybackFileListSetException() : base(ErrorMessages.PlaybackFileListSetException) { }
        public PlaybackFileListSetException(Exception inner) : base(ErrorMessages.PlaybackFileListSetException, inner) { }
        protected PlaybackFileListSetException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class PlaybackFileListToGraphSendException : BaseApplicationException
    {
        public PlaybackFileListToGraphSendException() : base(ErrorMessages.PlaybackFileListToGraphSendException) { }
        public PlaybackFileListToGraphSendException(Exception inner) : base(ErrorMessages.PlaybackFileListToGraphSendException, inner) { }
        protected PlaybackFileListToGraphSendException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class PlayerPauseException : BaseApplicationException
    {
        public PlayerPauseException(string fileName) : base(string.Format(ErrorMessages.PlayerPauseException, fileName)) { }
        public PlayerPauseException(string fileName, Exception inner) : base(string.Format(ErrorMessages.PlayerPauseException, fileName), inner) { }
        protected PlayerPauseException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class PlayerStartException : BaseApplicationException
    {
        public PlayerStartException(string fileName) : base(string.Format(ErrorMessages.PlayerStartException, fileName)) { }
        public PlayerStartException(string fileName, Exception inner) : base(string.Format(ErrorMessages.PlayerStartException, fileName), inner) { }
        protected PlayerStartException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class PlayerStopException : BaseApplicationException
    {
        public PlayerStopException(string fileName) : base(string.Format(ErrorMessages.PlayerStopException, fileName)) { }
        public PlayerStopException(string fileName, Exception inner) : base(string.Format(ErrorMessages.PlayerStopException, fileName), inner) { }
        protected PlayerStopException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class SynchronizationClockingMarkToGraphSendException : BaseApplicationException
    {
        public SynchronizationClockingMarkToGraphSendException() : base(ErrorMessages.SynchronizationClockingMarkToGraphSendException) { }
        public SynchronizationClockingMarkToGraphSendException(Exception inner) : base(ErrorMessages.SynchronizationClockingMarkToGraphSendException, inner) { }
        protected SynchronizationClockingMarkToGraphSendException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class TimeoutPreviousDisposingWaitingException : DifferentPublishException
    {
        public TimeoutPreviousDisposingWaitingException(string name) : base(string.Format(ErrorMessages.TimeoutPreviousDisposingWaitingException, name)) { publishVariant = PublishVariants.onlyToConsole; }
        public TimeoutPreviousDisposingWaitingException(string name, Exception inner) : base(string.Format(ErrorMessages.TimeoutPreviousDisposingWaitingException, name), inner) { publishVariant = PublishVariants.onlyToConsole; }
        protected TimeoutPreviousDisposingWaitingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class TimeoutPreviousControllerPoolOperationWaitingException : DifferentPublishException
    {
        public TimeoutPreviousControllerPoolOperationWaitingException(string curOperationName) : base(string.Format(ErrorMessages.TimeoutPreviousControllerPoolOperationWaitingException, curOperationName)) { publishVariant = PublishVariants.onlyToConsole; }
        protected TimeoutPreviousControllerPoolOperationWaitingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class CameraVideoPanelTableGetException : BaseApplicationException
    {
        public CameraVideoPanelTableGetException() : base(ErrorMessages.CameraVideoPanelTableGetException) { }
        public CameraVideoPanelTableGetException(Exception inner) : base(ErrorMessages.CameraVideoPanelTableGetException, inner) { }
        
        protected CameraVideoPanelTableGetException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class CameraVideoPanelTableSaveException : BaseApplicationException
    {
        public CameraVideoPanelTableSaveException() : base(ErrorMessages.CameraVideoPanelTableSaveException) { }
        public CameraVideoPanelTableSaveException(Exception inner) : base(ErrorMessages.CameraVideoPanelTableSaveException, inner) { }

        protected CameraVideoPanelTableSaveException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class PlayerCreateException : BaseApplicationException
    {
        public PlayerCreateException(string deviceName) : base(string.Format(ErrorMessages.PlayerCreateException, deviceName)) { }
        public PlayerCreateException(string deviceName, Exception inner) : base(string.Format(ErrorMessages.PlayerCreateException, deviceName), inner) { }
        protected PlayerCreateException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class PlayerDeleteException : BaseApplicationException
    {
        public PlayerDeleteException(string deviceName) : base(string.Format(ErrorMessages.PlayerDeleteException, deviceName)) { }
        
        public PlayerDeleteException(string deviceName, Exception inner) : base(string.Format(ErrorMessages.PlayerDeleteException, deviceName), inner) { }

        protected PlayerDeleteException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class CameraVideoArchiveInitException : BaseApplicationException
    {
        public CameraVideoArchiveInitException(string deviceName, string sourceType) : base(string.Format(ErrorMessages.CameraVideoArchiveInitException, deviceName, sourceType)) { }
        public CameraVideoArchiveInitException(string deviceName, string sourceType, Exception inner) : base(string.Format(ErrorMessages.CameraVideoArchiveInitException, deviceName, sourceType), inner) { }

        protected CameraVideoArchiveInitException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class LoadDevicesVideoArchiveException : BaseApplicationException
    {
        public LoadDevicesVideoArchiveException() : base(ErrorMessages.LoadDevicesVideoArchiveException) { }
        public LoadDevicesVideoArchiveException(Exception inner) : base(ErrorMessages.LoadDevicesVideoArchiveException, inner) { }
        protected LoadDevicesVideoArchiveException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class SelectVideoPanelException : BaseApplicationException
    {
        public SelectVideoPanelException() : base(ErrorMessages.SelectVideoPanelException) { }
        public SelectVideoPanelException(Exception inner) : base(ErrorMessages.SelectVideoPanelException, inner) { }
        protected SelectVideoPanelException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class ExportVideoClipException: BaseApplicationException
    {
        public ExportVideoClipException(string deviceName) : base(string.Format(ErrorMessages.ExportVideoClipException, deviceName)) { }
        public ExportVideoClipException(string deviceName, Exception inner) : base(string.Format(ErrorMessages.ExportVideoClipException, deviceName), inner) { }
        protected ExportVideoClipException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class BackupException: BaseApplicationException
    {
        public BackupException(string deviceName) : base(string.Format(ErrorMessages.BackupException, deviceName)) { }
        public BackupException(string deviceName, Exception inner) : base(string.Format(ErrorMessages.BackupException, deviceName), inner) { }
        protected BackupException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class PlayersSynchronizationException: BaseApplicationException
    {
        public PlayersSynchronizationException() : base(ErrorMessages.PlayersSynchronizationException) { }
        public PlayersSynchronizationException(Exception inner) : base(ErrorMessages.PlayersSynchronizationException, inner) { }
        protected PlayersSynchronizationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class SaveSettingsException : BaseApplicationException
    {
        public SaveSettingsException(Exception inner) : base(ErrorMessages.SaveSettingsException, inner) { }

        protected SaveSettingsException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class MultiPlayerPauseException : BaseApplicationException
    {
        public MultiPlayerPauseException() : base(ErrorMessages.MultiPlayerPauseException) { }
        public MultiPlayerPauseException(Exception inner) : base(ErrorMessages.MultiPlayerPauseException, inner) { }
        protected MultiPlayerPauseException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class MultiPlayerStartException : BaseApplicationException
    {
        public MultiPlayerStartException() : base(ErrorMessages.MultiPlayerStartException) { }
        public MultiPlayerStartException(Exception inner) : base(ErrorMessages.MultiPlayerStartException, inner) { }
        protected MultiPlayerStartException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }


    [Serializable]
    public class MultiPlayerDeviceStartException : BaseApplicationException
    {
        public MultiPlayerDeviceStartException(string deviceName) : base(string.Format(ErrorMessages.MultiPlayerDeviceStartException, deviceName)) { }
        public MultiPlayerDeviceStartException(string deviceName, Exception inner) : base(string.Format(ErrorMessages.MultiPlayerDeviceStartException, deviceName), inner) { }
        protected MultiPlayerDeviceStartException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class MultiPlayerStopException : BaseApplicationException
    {
        public MultiPlayerStopException() : base(ErrorMessages.MultiPlayerStopException) { }
        public MultiPlayerStopException(Exception inner) : base(ErrorMessages.MultiPlayerStopException, inner) { }
        protected MultiPlayerStopException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class SetVisiblePanelsNumberException : BaseApplicationException
    {
        public SetVisiblePanelsNumberException() : base(ErrorMessages.SetVisiblePanelsNumberException) { }
        public SetVisiblePanelsNumberException(Exception inner) : base(ErrorMessages.SetVisiblePanelsNumberException, inner) { }
        protected SetVisiblePanelsNumberException(SerializationInfo info, StreamingContext context) : base(info, context) { }

    }
}
