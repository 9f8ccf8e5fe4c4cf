/*
 * Mirrors a native alarm-status record for marshaling. Sequential layout with Pack = 1 places
 * these fields back to back with no padding: seven date and time bytes, three status bytes, three
 * inline four-byte arrays and a final output-status byte, 23 bytes in all.
 */
using Peldatro.BSSeries.CgiRequests;
using VideoSource;

namespace Peldatro.BSSeries
{
   /// <summary>
   /// Struct for reception of message about change of condition of output pin
   /// </summary>

   [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
   public struct ALARM_STATUS_OUTPUT
   {
      public byte year;
      public byte month;
      public byte day;
      public byte week;
      public byte hour;
      public byte minute;
      public byte second;

      public byte statusSensorAlarm;
      public byte statusMotionAlarm;
      public byte statusViLoseAlarm;

      /// <summary>
      /// Field order and sizes must match the native record exactly, and each ByValArray is copied
      /// inline as four bytes rather than as a pointer.
      /// </summary>
      [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 4)]
      public byte[] SensorAlarmRec;
      [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 4)]
      public byte[] MotionAlarmRec;
      [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 4)]
      public byte[] ViLoseAlarmRec;

      public byte statusAlarmOutput;
   }
}
