/*
 * Reports a failed camera MAC read as an application exception whose message is built from a
 * resource format and the connection's details; the protected constructor lets it be rebuilt on
 * deserialization.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using OEMResources;
using System;
using System.Runtime.Serialization;
using VideoSource;

namespace Peldatro.BSeries
{
    /// <summary>
    /// Исключение возникает при сбое получения MAC камеры
    /// (Одна из возможных причин, включенная аутентификация камеры)
    /// </summary>
    [Serializable()]
    public class FillCamMACException : BaseApplicationException
    {
        /// <summary>
        /// A null conString gives an empty detail; otherwise host cam1, port 80, channel 2 and
        /// login op give "cam1:80(2)_op".
        /// </summary>
        public FillCamMACException(ConString conString, Exception inner)
            : base(string.Format(ErrorMessages.FillCamMACException, 
                conString == null 
                ? "" 
                : conString.ip + ":" + conString.port + "(" + conString.channel + ")_" + conString.login)
                , inner) { }

        protected FillCamMACException(SerializationInfo info, StreamingContext context)
            : base(info, context) 
        { }
    }
}
