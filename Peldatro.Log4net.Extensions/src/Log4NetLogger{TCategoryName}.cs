/*
 * Names the wrapped log4net logger after TCategoryName's full type name.
 */
using Microsoft.Extensions.Logging;

namespace Peldatro.Log4net.Extensions
{
    class Log4NetLogger<TCategoryName> : Log4NetLogger, ILogger<TCategoryName>
    {
        public Log4NetLogger()
            : base(typeof(TCategoryName).FullName)
        {
        }
    }
}
