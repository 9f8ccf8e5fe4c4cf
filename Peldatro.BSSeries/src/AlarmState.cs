namespace Peldatro.BSSeries
{
   /// <summary>
   /// State of alarm input
   /// </summary>
   public enum AlarmState
   {
      /// <summary>
      /// The contact is open
      /// </summary>
      Inactive,

      /// <summary>
      /// Contact closed
      /// </summary>
      Active,

      /// <summary>
      /// Alarm inputs are turned off
      /// </summary>
      Disable,

      /// <summary>
      /// The condition is not defined
      /// </summary>
      None
   }
}
