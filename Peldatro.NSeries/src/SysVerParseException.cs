using Peldatro.DifferentPublishExceptions;
using Peldatro.NSeries;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using VideoSource;

namespace Peldatro.NSeries
{
    /// <summary>
    /// Represents the conversion error of string with firmware version to a numeric format
    /// </summary>
    [Serializable()]
    public class SysVerParseException : BaseApplicationException
    {
        public SysVerParseException(ConString connectionParams, string sysVer, Exception inner) : base(string.Format(ErrorMessages.SysVerParseException, connectionParams == null ? "" : connectionParams.ip, sysVer) , inner ) { }
        protected SysVerParseException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
