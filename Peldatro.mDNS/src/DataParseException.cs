/*
 * Exception raised when a received packet cannot be decoded. Its message is the ErrorMessages
 * resource text formatted with the name of the class that failed.
 */
using System;
using Microsoft.ApplicationBlocks.ExceptionManagement;


namespace Peldatro.mDNS
{
    [Serializable()]
    public class DataParseException : BaseApplicationException
    {

        public DataParseException(string objectClass) : base(string.Format(ErrorMessages.DataParseException, objectClass))
        {
        }

        /// <summary>
        /// Keeps the original failure as the inner exception, which is how Request and the record
        /// Parse methods wrap any error.
        /// </summary>
        public DataParseException(string objectClass, Exception inner)
            : base(string.Format(ErrorMessages.DataParseException, objectClass), inner)
        {
        }

        //Внутренний конструктор класса Exception - нужен для сериализации 
        protected DataParseException(System.Runtime.Serialization.SerializationInfo info,
                                System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
