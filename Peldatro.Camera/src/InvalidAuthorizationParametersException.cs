/*
 * Reports which authorization fields are missing. The constructor formats ip, port and a
 * comma-separated list of missing field names, which the private helper derives from the
 * connection.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using System;
using System.Runtime.Serialization;

namespace Peldatro.Camera
{
    [Serializable]
    public class InvalidAuthorizationParametersException : BaseApplicationException
    {
        /// <summary>
        /// port is cast to object so the conditional's two branches share a type with the ""
        /// fallback. A null conString gives an empty ip and port.
        /// </summary>
        public InvalidAuthorizationParametersException(ConString conString)
            : base(String.Format(ErrorMessages.InvalidAuthorizationParametersException
                , (conString != null) ? conString.ip : "", (conString != null) ? (object)conString.port : "", InvalidAuthorizationParameters(conString))) { }

        protected InvalidAuthorizationParametersException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        /// <summary>
        /// Returns the names of missing credentials. For example, an empty login and password give
        /// "login, password", only a missing password gives "password", and both present give "".
        /// </summary>
        private static string InvalidAuthorizationParameters(ConString conString)
        {
            string result = "";
            // With no connection at all, both fields are reported as missing.
            if (conString == null) {
                result = "login, password";
            } else {
                if (string.IsNullOrEmpty(conString.login)) {
                    // A separator is added only when something is already listed, so a single
                    // missing field has no leading comma.
                    result = (result.Length == 0) ? "" : result + ", ";
                    result += "login";
                }
                if (string.IsNullOrEmpty(conString.password)) {
                    result = (result.Length == 0) ? "" : result + ", ";
                    result += "password";
                }
            }

            return result;
        }
    }
}
