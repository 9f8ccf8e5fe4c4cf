using System;
using System.Runtime.Serialization;
using Peldatro.CameraStream;
using Peldatro.AudioVideoFormats;
using VideoSource;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.VideoCamRecord
{
    ///<summary>
    /// Фіксується з флагом rethrow. Буде проброшено.
    ///</summary>
    [Serializable]
    public class AddFrameToBufferException : DifferentPublishException
    {
        /// <summary>
        /// В даний момент не можна додати фрейм до буфера.
        /// </summary>
        public AddFrameToBufferException(object sourceId, BaseFrame frame)
            : base(string.Format(ErrorMessages.AddFrameToBufferException,
            sourceId, frame.Type, frame.FrameTime))
        {
            // The frame is dereferenced for Type and FrameTime while the base arguments are built,
            // so a null frame throws NullReferenceException before this constructor body runs.
            // This assignment runs after the base constructor, and it is what marks the instance
            // for rethrow after publishing.
            this.publishVariant = PublishVariants.rethrow;
        }

        /// <summary>
        /// В даний момент не можна додати фрейм до буфера.
        /// </summary>
        public AddFrameToBufferException(object sourceId, BaseFrame frame, Exception inner)
            : base(string.Format(ErrorMessages.AddFrameToBufferException,
            sourceId, frame.Type, frame.FrameTime), inner)
        {
            // The template gets {0} source, {1} frame type and {2} frame time. As in the other
            // overload, a null frame fails before the inner exception is attached.
            this.publishVariant = PublishVariants.rethrow;
        }

        /// <summary>
        /// This constructor is needed so the [Serializable] exception can be rebuilt on
        /// deserialization. It only forwards to the base and sets no publishVariant, so the rethrow
        /// mark survives only if the base stores and restores it.
        /// </summary>
        protected AddFrameToBufferException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    ///<summary>
    /// Фіксується з флагом rethrow. Буде проброшено.
    ///</summary>
    [Serializable]
    public class AddRangeFramesToBufferException : DifferentPublishException
    {
        /// <summary>
        /// В даний момент не можна додати пакет фреймів до буфера.
        /// </summary>
        public AddRangeFramesToBufferException(object sourceId, int countFrames)
            : base(string.Format(ErrorMessages.AddRangeFramesToBufferException, sourceId, countFrames))
        {
            // countFrames is formatted as given, so zero or a negative count appears in the
            // message unchanged.
            this.publishVariant = PublishVariants.rethrow;
        }

        /// <summary>
        /// В даний момент не можна додати пакет фреймів до буфера.
        /// </summary>
        public AddRangeFramesToBufferException(object sourceId, int countFrames, Exception inner)
            : base(string.Format(ErrorMessages.AddRangeFramesToBufferException, sourceId, countFrames), inner)
        {
            this.publishVariant = PublishVariants.rethrow;
        }

        protected AddRangeFramesToBufferException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    ///<summary>
    /// Фіксується з флагом rethrow. Буде проброшено.
    ///</summary>
    [Serializable]
    public class ExecuteIOCommandException : DifferentPublishException
    {
        /// <summary>
        /// За вказаним шляхом не вдалось виконати IO команду.
        /// </summary>
        public ExecuteIOCommandException(TaskIO.TaskIOType type, object sourceId, string directoryPath)
            : base(string.Format(ErrorMessages.ExecuteIOCommandException, type, (sourceId ?? ""), (directoryPath ?? "")))
        {
            // A null sourceId or directoryPath becomes an empty string, so the message keeps a
            // blank in its place. The template may use only indexes {0} to {2}.
            this.publishVariant = PublishVariants.rethrow;
        }

        /// <summary>
        /// За вказаним шляхом не вдалось виконати IO команду.
        /// </summary>
        public ExecuteIOCommandException(TaskIO.TaskIOType type, object sourceId, string directoryPath, Exception inner)
            : base(string.Format(ErrorMessages.ExecuteIOCommandException, type, (sourceId ?? ""), (directoryPath ?? "")), inner)
        {
            this.publishVariant = PublishVariants.rethrow;
        }

        protected ExecuteIOCommandException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    ///<summary>
    /// Фіксується з флагом rethrow. Буде проброшено.
    ///</summary>
    [Serializable]
    public class AttemptCreateDuplicateThreadException : DifferentPublishException
    {
        /// <summary>
        /// Спроба створити новий потік з ім'ям, яке вже виконується.
        /// </summary>
        public AttemptCreateDuplicateThreadException(string name)
            : base(string.Format(ErrorMessages.AttemptCreateDuplicateThreadException, (name ?? "")))
        {
            // A null thread name is printed as an empty string, so the message still formats but
            // names no thread.
            this.publishVariant = PublishVariants.rethrow;
        }

        /// <summary>
        /// Спроба створити новий потік з ім'ям, яке вже виконується.
        /// </summary>
        public AttemptCreateDuplicateThreadException(string name, Exception inner)
            : base(string.Format(ErrorMessages.AttemptCreateDuplicateThreadException, (name ?? "")), inner)
        {
            this.publishVariant = PublishVariants.rethrow;
        }

        protected AttemptCreateDuplicateThreadException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    ///<summary>
    /// Фіксується з флагом rethrow. Буде проброшено.
    ///</summary>
    [Serializable]
    public class ThreadDestroyException : DifferentPublishException
    {
        /// <summary>
        /// Не вдалось зупинити потік з старим ім'ям та створити новий для перезапуску.
        /// </summary>
        public ThreadDestroyException(string name)
            : base(string.Format(ErrorMessages.TreadDestroyException, (name ?? "")))
        {
            // The same null-to-empty rule applies to the thread name here. Rethrow is set after
            // the base constructor has built the message.
            this.publishVariant = PublishVariants.rethrow;
        }

        /// <summary>
        /// Не вдалось зупинити потік з старим ім'ям та створити новий для перезапуску.
        /// </summary>
        public ThreadDestroyException(string name, Exception inner)
            : base(string.Format(ErrorMessages.TreadDestroyException, (name ?? "")), inner)
        {
            this.publishVariant = PublishVariants.rethrow;
        }

        protected ThreadDestroyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    ///<summary>
    /// Фіксується з флагом rethrow. Буде проброшено.
    ///</summary>
    [Serializable]
    public class InvalidDateTimeForFileException : DifferentPublishException
    {
        /// <summary>
        /// Невірна дата для файлу запису.
        /// </summary>
        public InvalidDateTimeForFileException(object sourceId, string filePath, DateTime dt)
            : base(string.Format(ErrorMessages.InvalidDateTimeForFileException, sourceId ?? "", filePath ?? "", dt))
        {
            // dt is formatted with the current culture's default date and time pattern, so the
            // logged text depends on the culture of the recording process.
            this.publishVariant = PublishVariants.rethrow;
        }

        /// <summary>
        /// Невірна дата для файлу запису.
        /// </summary>
        public InvalidDateTimeForFileException(object sourceId, string filePath, DateTime dt, Exception inner)
            : base(string.Format(ErrorMessages.InvalidDateTimeForFileException, sourceId ?? "", filePath ?? "", dt), inner)
        {
            this.publishVariant = PublishVariants.rethrow;
        }

        protected InvalidDateTimeForFileException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    ///<summary>
    /// Фіксується з флагом rethrow. Буде проброшено.
    ///</summary>
    [Serializable]
    public class NotOpenedFileException : DifferentPublishException
    {
        /// <summary>
        /// Файл не був відкритий.
        /// </summary>
        public NotOpenedFileException(object sourceId, string directoryPath)
            : base(string.Format(ErrorMessages.NotOpenedFileException, sourceId ?? "", directoryPath ?? ""))
        {
            // A null sourceId or directoryPath is printed as an empty string. The template takes
            // {0} source and {1} directory.
            this.publishVariant = PublishVariants.rethrow;
        }

        /// <summary>
        /// Файл не був відкритий.
        /// </summary>
        public NotOpenedFileException(object sourceId, string directoryPath, Exception inner)
            : base(string.Format(ErrorMessages.NotOpenedFileException, sourceId ?? "", directoryPath ?? ""), inner)
        {
            this.publishVariant = PublishVariants.rethrow;
        }

        protected NotOpenedFileException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    ///<summary>
    /// Фіксується з флагом rethrow. Буде проброшено.
    ///</summary>
    [Serializable]
    public class NotClosedFileException : DifferentPublishException
    {
        /// <summary>
        /// Файл не був закритий.
        /// </summary>
        public NotClosedFileException(object sourceId, string fileName, int countNotClosed)
            : base(string.Format(ErrorMessages.NotClosedFileException, sourceId ?? "", fileName ?? "", countNotClosed))
        {
            // countNotClosed is formatted as given and is not checked, so zero is reported as is.
            this.publishVariant = PublishVariants.rethrow;
        }

        /// <summary>
        /// Файл не був закритий.
        /// </summary>
        public NotClosedFileException(object sourceId, string fileName, int countNotClosed, Exception inner)
            : base(string.Format(ErrorMessages.NotClosedFileException, sourceId ?? "", fileName ?? "", countNotClosed), inner)
        {
            this.publishVariant = PublishVariants.rethrow;
        }

        protected NotClosedFileException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    ///<summary>
    /// Фіксується з флагом rethrow. Буде проброшено.
    ///</summary>
    [Serializable]
    public class NotWrittenFrameException : DifferentPublishException
    {
        /// <summary>
        /// Фрейм не вдалось записати до файлу.
        /// </summary>
        public NotWrittenFrameException(object sourceId, FrameType type, string fileName)
            : base(string.Format(ErrorMessages.NotWrittenFrameException, sourceId ?? "", type, fileName ?? ""))
        {
            // The frame type is passed by value, and only sourceId and fileName are
            // null-coalesced.
            this.publishVariant = PublishVariants.rethrow;
        }

        /// <summary>
        /// Фрейм не вдалось записати до файлу.
        /// </summary>
        public NotWrittenFrameException(object sourceId, FrameType type, string fileName, Exception inner)
            : base(string.Format(ErrorMessages.NotWrittenFrameException, sourceId ?? "", type, fileName ?? ""), inner)
        {
            this.publishVariant = PublishVariants.rethrow;
        }

        protected NotWrittenFrameException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    ///<summary>
    /// Фіксується з флагом rethrow. Буде проброшено.
    ///</summary>
    [Serializable]
    public class HungIOCommandException : DifferentPublishException
    {
        /// <summary>
        /// Команду виконати не вдалось. Таймаут виконання.
        /// </summary>
        public HungIOCommandException()
            : base(ErrorMessages.HungIOCommandSlimException)
        {
            // This overload formats nothing, so the HungIOCommandSlimException text is used
            // exactly as stored and carries no command type, source or path.
            this.publishVariant = PublishVariants.rethrow;
        }

        /// <summary>
        /// Команду виконати не вдалось. Таймаут виконання.
        /// </summary>
        public HungIOCommandException(TaskIO.TaskIOType type, object sourceId, string directoryPath)
            : base(string.Format(ErrorMessages.HungIOCommandException, type, (sourceId ?? ""), (directoryPath ?? "")))
        {
            // The HungIOCommandException template may reference only {0} command type, {1} source
            // and {2} path. A higher index makes string.Format throw FormatException while this
            // exception is being built.
            this.publishVariant = PublishVariants.rethrow;
        }

        /// <summary>
        /// Команду виконати не вдалось. Таймаут виконання.
        /// </summary>
        public HungIOCommandException(TaskIO.TaskIOType type, object sourceId, string directoryPath, Exception inner)
            : base(string.Format(ErrorMessages.HungIOCommandException, type, (sourceId ?? ""), (directoryPath ?? "")), inner)
        {
            this.publishVariant = PublishVariants.rethrow;
        }

        protected HungIOCommandException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Фіксується без флагу rethrow. НЕ буде проброшено.
    /// </summary>
    [Serializable]
    public class StartRecordOnCamEventException : DifferentPublishException
    {
        /// <summary>
        /// Не вдалось почати запис за подією камери.
        /// </summary>
        public StartRecordOnCamEventException(string ip, ushort port, string typeName, Exception inner)
            : base(string.Format(ErrorMessages.StartRecordOnCamEventException, ip, port, typeName), inner)
        { }

        /// <summary>
        /// No constructor of this class assigns publishVariant, so it keeps the value the base
        /// gives it. The class summary relies on that value meaning the exception is not rethrown.
        /// This constructor is required for deserialization and only forwards to the base.
        /// </summary>
        protected StartRecordOnCamEventException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }


    /// <summary>
    /// Фіксується без флагу rethrow. НЕ буде проброшено.
    /// </summary>
    [Serializable]
    public class StopRecordOnCamEventException : DifferentPublishException
    {
        /// <summary>
        /// Не вдалось зупинити запис за подією камери.
        /// </summary>
        public StopRecordOnCamEventException(string ip, ushort port, string typeName, Exception inner)
            : base(string.Format(ErrorMessages.StopRecordOnCamEventException, ip, port, typeName), inner)
        { }

        /// <summary>
        /// Like StartRecordOnCamEventException, this class leaves publishVariant at the base value.
        /// Its only other constructor requires an inner exception.
        /// </summary>
        protected StopRecordOnCamEventException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Фіксується без флагу rethrow. НЕ буде проброшено.
    /// </summary>
    [Serializable]
    public class CamEventHandlingException : DifferentPublishException
    {
        /// <summary>
        /// Помилка обробки події камери.
        /// </summary>
        public CamEventHandlingException(string ip, ushort port, string typeName, Exception inner)
            : base(string.Format(ErrorMessages.CamEventHandlingException, ip, port, typeName), inner)
        { }

        /// <summary>
        /// publishVariant is left at the base value. The ip, port and typeName values go into {0},
        /// {1} and {2} of the template.
        /// </summary>
        protected CamEventHandlingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Фіксується без флагу rethrow. НЕ буде проброшено.
    /// </summary>
    [Serializable]
    public class StartRecordFatalException : DifferentPublishException
    {
        /// <summary>
        /// Критична помилка при запуску запису відеопотоку.
        /// </summary>
        public StartRecordFatalException(object sourceId, Exception inner)
            : base(string.Format(ErrorMessages.StartRecordFatalException, sourceId), inner)
        { }

        /// <summary>
        /// publishVariant is left at the base value. sourceId is passed to string.Format without
        /// coalescing.
        /// </summary>
        protected StartRecordFatalException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Фіксується без флагу rethrow. НЕ буде проброшено.
    /// </summary>
    [Serializable]
    public class ThreadCreateException : DifferentPublishException
    {
        /// <summary>
        /// Не вдалось створити потік.
        /// </summary>
        public ThreadCreateException(string threadName,Exception inner)
            : base(string.Format(ErrorMessages.ThreadCreateException, threadName), inner)
        { }

        /// <summary>
        /// publishVariant is left at the base value. This is the only thread-related exception here
        /// that is not marked for rethrow.
        /// </summary>
        protected ThreadCreateException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Фіксується без флагу rethrow. НЕ буде проброшено.
    /// </summary>
    [Serializable]
    public class ProcessRecordFatalException : DifferentPublishException
    {
        /// <summary>
        /// Критичні помилки у сеансі запису відеопотоку.
        /// </summary>
        public ProcessRecordFatalException(object sourceId, Exception inner)
            : base(string.Format(ErrorMessages.ProcessRecordFatalException, sourceId), inner)
        { }

        /// <summary>
        /// publishVariant is left at the base value, and this exception is always built with an
        /// inner exception.
        /// </summary>
        protected ProcessRecordFatalException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
