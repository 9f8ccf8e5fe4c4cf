/*
 * Exception whose message is the DeviceFindException resource text formatted with an integer error
 * code. It can optionally wrap an inner exception and is serializable like the other exceptions
 * here.
 */
using System;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.mDNS
{
    [Serializable()]
    public class DeviceFindException : BaseApplicationException
    {
        public DeviceFindException(int error) : base(string.Format(ErrorMessages.DeviceFindException, error))
        {
        }

        /// <summary>
        /// Same message, with the causing exception kept as the inner exception.
        /// </summary>
        public DeviceFindException(int error, Exception inner) : base(string.Format(ErrorMessages.DeviceFindException, error), inner)
        {
        }

        //Внутренний конструктор класса Exception - нужен для сериализации 
        protected DeviceFindException(System.Runtime.Serialization.SerializationInfo info,
                                System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
