using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Peldatro
{
    public partial class ExceptionWrapper
    {
        /// <summary>
        /// Turns the Data values that JSON gives back as tokens into the types that
        /// CreateSendingException put there, at each level of the received chain.
        /// </summary>
        static Exception ConvertExceptionData(Exception exception)
        {
            for (Exception level = exception; level != null; level = level.InnerException)
            {
                if (level.Data[ALL_EXCEPTIONS_TYPES_KEY_NAME] is JArray types)
                {
                    level.Data[ALL_EXCEPTIONS_TYPES_KEY_NAME] = types.ToObject<List<string>>();
                }
            }

            return exception;
        }
    }
}
