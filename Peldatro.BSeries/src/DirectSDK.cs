/*
 * Holds the one log4net logger that every DirectSDK partial writes to, named after the DirectSDK
 * type.
 */
using System.Reflection;
using ILog = log4net.ILog;
using LogManager = log4net.LogManager;

namespace Peldatro.BSeries
{
  public static partial class DirectSDK
  {
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
  }
}
