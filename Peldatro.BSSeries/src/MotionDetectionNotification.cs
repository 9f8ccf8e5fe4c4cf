using System;
using System.Runtime.InteropServices;

namespace Peldatro.BSSeries
{
   [StructLayout(LayoutKind.Sequential, Pack = 1)]
   public struct ALARM_MSG_NOTIFY
   {
      public IntPtr hLogonServer;
      public uint dwClientID;
      public uint dwServerIP;
      public uint dwServerPort;
      public ALARM_STATUS_OUTPUT alarmStatus;
   }

   /// <summary>
   /// Indicates the presence of the motion detection
   /// </summary>
   /// <param name="sender"> The object that initiated the event</param>
   /// <param name="message"> Message about the event</param>
   public delegate void MotionDetectionOnHandler(object sender, ALARM_MSG_NOTIFY message);

   /// <summary>
   /// Indicates the absence motion detection
   /// </summary>
   /// <param name="sender"> The object that initiated the event</param>
   /// <param name="message"> Message about the event</param>
   public delegate void MotionDetectionOffHandler(object sender, ALARM_MSG_NOTIFY message);

}
