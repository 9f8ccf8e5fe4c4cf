/*
 * Holds the settings and live state of one motion detection zone: its detector state, the isRaised
 * flag that the motion listener sets and clears, a schedule flag and a list of monitored areas
 * with a maximum count. Clone gives an independent copy.
 */
using System;
using System.Collections.Generic;
using Peldatro.MotionDetection;

namespace Peldatro.BDSeries
{
   public class ThresholdDefinition : ICloneable
   {
      public MotionDetectorState State
      {
         get 
         { 
            return state;
         }
         set
         {
            if (state == MotionDetectorState.Scheduled)
            {
               isSheduleEnabled = true;
            }
            state = value;
         }
      }

      public bool isRaised;
      public bool isSheduleEnabled;
      
      
      /// <summary>
      /// Returns the live list, so callers add or remove areas in place; nothing here checks
      /// MonitoredAreaMaxCount.
      /// </summary>
      public List<MonitoredArea> MonitoredAreas
      {
         get { return monitoredAreas;}
      }
      private List<MonitoredArea> monitoredAreas = new List<MonitoredArea>();
      private int monitoredAreaMaxCount;
      public int MonitoredAreaMaxCount
      {
         get
         {
            return monitoredAreaMaxCount;
         }
         set
         {
            monitoredAreaMaxCount = value;
         }
      }


      private MotionDetectorState state = MotionDetectorState.On;

      public ThresholdDefinition(){}

     /// <summary>
     /// Copies each field and clones every monitored area, so changing the areas of the copy leaves
     /// this instance untouched.
     /// </summary>
     public object Clone()
     {
       ThresholdDefinition clonedInstance = new ThresholdDefinition();
       clonedInstance.state = state;
       clonedInstance.isRaised = isRaised;
       clonedInstance.isSheduleEnabled = isSheduleEnabled;
       clonedInstance.monitoredAreaMaxCount = monitoredAreaMaxCount;
       for (int i = 0; i < monitoredAreas.Count; i++)
       {
          clonedInstance.monitoredAreas.Add((MonitoredArea)monitoredAreas[i].Clone());
       }

       return clonedInstance;
     }
   }
}
