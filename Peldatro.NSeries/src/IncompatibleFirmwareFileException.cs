using Peldatro.DifferentPublishExceptions;
using Peldatro.NSeries;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;


namespace Peldatro.NSeries
{
    /// <summary>
    /// Исключение, выводимое при обновлении прошивки, при неудачной попытке идентификации устройства,
    /// с которым устанавливаеться связь, как устройства, которое может быть обновлено предоставляемой прошивкой 
    /// </summary>
    [Serializable()]
    public class IncompatibleFirmwareFileException : DifferentPublishException
    {
        public IncompatibleFirmwareFileException(System.String ip) : base(string.Format(ErrorMessages.IncompatibleFirmwareFileException, ip)) { }
        protected IncompatibleFirmwareFileException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
