using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace LogViewer
{
    /// <summary>
    /// Исключение при показе окна полного отображения лога
    /// </summary>
    [Serializable]
    public class LogViewerShowException : BaseApplicationException
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса
        /// </summary>
        public LogViewerShowException() : base(ErrorMessages.LogViewerShowException) { }
        /// <summary>
        /// Инициализирует новый экземпляр класса указанным сообщением
        /// </summary>
        /// <param name="inner">Системное исключение вызвашее данное исключение</param>
        public LogViewerShowException(Exception inner) : base(ErrorMessages.LogViewerShowException, inner) { }

        /// <summary>
        /// Инициализирует новый экземпляр класса и замещает их значениями параметров объекта System.Runtime.Serialization.SerializationInfo
        /// </summary>
        protected LogViewerShowException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    /// <summary>
    /// Исключение при экспорте логов
    /// </summary>
    [Serializable]
    public class ExportLogException : BaseApplicationException
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса
        /// </summary>
        public ExportLogException() : base(ErrorMessages.ExportLogException) { }
        /// <summary>
        /// Инициализирует новый экземпляр класса указанным сообщением
        /// </summary>
        /// <param name="inner">Системное исключение вызвашее данное исключение</param>
        public ExportLogException(Exception inner) : base(ErrorMessages.ExportLogException, inner) { }

        /// <summary>
        /// Инициализирует новый экземпляр класса и замещает их значениями параметров объекта System.Runtime.Serialization.SerializationInfo
        /// </summary>
        protected ExportLogException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    /// <summary>
    /// Исключение если на машине не установлен Excel
    /// </summary>
    [Serializable]
    public class ExcelNotFoundException : BaseApplicationException
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса
        /// </summary>
        public ExcelNotFoundException() : base(ErrorMessages.ExportLogException + " " + ErrorMessages.ExcelNotFoundException) { }
        /// <summary>
        /// Инициализирует новый экземпляр класса указанным сообщением
        /// </summary>
        /// <param name="inner">Системное исключение вызвашее данное исключение</param>
        public ExcelNotFoundException(Exception inner) : base(ErrorMessages.ExportLogException + " " + ErrorMessages.ExcelNotFoundException, inner) { }

        /// <summary>
        /// Инициализирует новый экземпляр класса и замещает их значениями параметров объекта System.Runtime.Serialization.SerializationInfo
        /// </summary>
        protected ExcelNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }


    /// <summary>
    /// Исключение при инициализации LogViewer
    /// </summary>
    [Serializable]
    public class LogViewerInitException : BaseApplicationException
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса
        /// </summary>
        public LogViewerInitException() : base(ErrorMessages.LogViewerInitException) { }
        /// <summary>
        /// Инициализирует новый экземпляр класса указанным сообщением
        /// </summary>
        /// <param name="inner">Системное исключение вызвашее данное исключение</param>
        public LogViewerInitException(Exception inner) : base(ErrorMessages.LogViewerInitException, inner) { }

        /// <summary>
        /// Инициализирует новый экземпляр класса и замещает их значениями параметров объекта System.Runtime.Serialization.SerializationInfo
        /// </summary>
        protected LogViewerInitException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    /// <summary>
    /// Исключение при инициализации Сообщений LogViewer
    /// </summary>
    [Serializable]
    public class LogViewerInitMessageTypeException : BaseApplicationException
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса
        /// </summary>
        public LogViewerInitMessageTypeException() : base(ErrorMessages.LogViewerInitMessageTypeException) { }
        /// <summary>
        /// Инициализирует новый экземпляр класса указанным сообщением
        /// </summary>
        /// <param name="inner">Системное исключение вызвашее данное исключение</param>
        public LogViewerInitMessageTypeException(Exception inner) : base(ErrorMessages.LogViewerInitMessageTypeException, inner) { }

        /// <summary>
        /// Инициализирует новый экземпляр класса и замещает их значениями параметров объекта System.Runtime.Serialization.SerializationInfo
        /// </summary>
        protected LogViewerInitMessageTypeException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }


    /// <summary>
    /// Исключение при инициализации LogViewer
    /// </summary>
    [Serializable]
    public class LogViewerInitLogKeeperSettingsException : BaseApplicationException
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса
        /// </summary>
        public LogViewerInitLogKeeperSettingsException() : base(ErrorMessages.LogViewerInitLogKeeperSettingsException) { }
        /// <summary>
        /// Инициализирует новый экземпляр класса указанным сообщением
        /// </summary>
        /// <param name="inner">Системное исключение вызвашее данное исключение</param>
        public LogViewerInitLogKeeperSettingsException(Exception inner) : base(ErrorMessages.LogViewerInitLogKeeperSettingsException, inner) { }

        /// <summary>
        /// Инициализирует новый экземпляр класса и замещает их значениями параметров объекта System.Runtime.Serialization.SerializationInfo
        /// </summary>
        protected LogViewerInitLogKeeperSettingsException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    /// <summary>
    /// Исключение при инициализации LogViewer
    /// </summary>
    [Serializable]
    public class LogViewerInitCamListException : BaseApplicationException
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса
        /// </summary>
        public LogViewerInitCamListException() : base(ErrorMessages.LogViewerInitCamListException) { }
        /// <summary>
        /// Инициализирует новый экземпляр класса указанным сообщением
        /// </summary>
        /// <param name="inner">Системное исключение вызвашее данное исключение</param>
        public LogViewerInitCamListException(Exception inner) : base(ErrorMessages.LogViewerInitCamListException, inner) { }

        /// <summary>
        /// Инициализирует новый экземпляр класса и замещает их значениями параметров объекта System.Runtime.Serialization.SerializationInfo
        /// </summary>
        protected LogViewerInitCamListException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
